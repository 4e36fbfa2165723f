/*
 * Runs a letter-and-word matching duel between two swinging cats. Each swing bobs between
 * downSwingY and upSwingY, and Space or a press on objectForClicking jabs the player's swing
 * sideways. A pushed goodBrick that falls is checked against the prompted target: a match scores
 * for the player, and a miss lets the enemy swing push the target brick off and score. Reaching
 * scoreToWin calls die(1) or die(0); otherwise MoveBricks brings in a round built by SetupWords
 * and restarted by PutQ. DOTween completion callbacks chain these steps, and canClick gates input
 * between them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using EduUtils.Interface;
using EduUtils.GenericObject;
using EduUtils.GameUtil;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Text;
using EduUtils.Visual;


using EduUtils.Sound;

/// <summary>
/// sounds[i][j] is the prompt clip for letter-or-word group i, variant j, and Start copies each one
/// into soundFXClips with the same indices.
/// </summary>
[Serializable]
public class MultiDimensionalSoundArray : MultiDimensionalArray<AudioClip>{
    public MultiDimensionalSoundArray (int size) : base(size){
		
	} 
}


public class CatsSwinging : MainGameScript {
    /// <summary>
    /// A score is the current child index of scoreNumbers, and reaching this value ends the game.
    /// </summary>
    public int scoreToWin=7;
    public AudioClip clickFX;
    public AudioClip goodFX;
    public AudioClip badFX;
    public MultiDimensionalSoundArray[] sounds;
    public ParticleSystemCleaner goodEffectPrefab;
    public ParticleSystemCleaner poofEffectPrefab;
    public GameObject objectForClicking;
    /// <summary>
    /// While the player's score is below this, targets come from rndLetter, built on bounds 0 and
    /// 4; from then on they come from rndWord, built on 5 and the last group index.
    /// </summary>
    public int changeFromLettersToWordsAtScore = 3;
    public ObjectSequence[] words;
    public MultiDimensionalSpriteArray[] lettersAndWords;
    public GameObject[] bricks;
    public ObjectSequence[] catSequences;
    public GameObject[] swings;
    public ObjectSequence[] scoreNumbers;
    public GameObject[] seats;
    public float upSwingY = 13.0f;
    public float downSwingY = 4.5f;
    public float timeCalcSpeed  = 0.3f;
    public float brickFallY = -4.82f;
    public Transform bricksParent;
    public float bricksMoveSpeed = 1.0f;
    public GameObject relistenButton;

    private TimeCalculator timeCalc;
    private Vector3[] brickOriginalPositions;
    private float[] nextSwingY= new float[2];
    private float[] swingsOriginalXPositions = new float[2];
    /// <summary>
    /// Delays the enemy swing's first bob by one second; PutQ zeroes it after the first round.
    /// </summary>
    private float initialEnemyDelay = 1.0f;
    private int goodLetterOrWordIndex;
    private int currentLetterOrWord;
    private Randomizer rndLetter;
    private Randomizer rndWord;
    /// <summary>
    /// Keys of the form group_variant, such as "3_1", that were already used as targets; the list
    /// is never cleared, so no target repeats within a game.
    /// </summary>
    private List<string> usedLetterAndWordCombinations;
    private int goodBrickIndex;
    public bool canClick=false;
    private bool canPlaySound=true; 

    private SoundManager sManager;
    private SoundClip clickFXClip;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip[][] soundFXClips;
    private AudibleSound playingSound;

    void Start(){
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        clickFXClip = sManager.addSound(clickFX, "SFX");
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");

        soundFXClips = new SoundClip[sounds.Length][];
        for(int i=0;i<sounds.Length;i++){
            soundFXClips[i] = new SoundClip[sounds[i].elements.Length];
            for(int j=0;j<sounds[i].elements.Length;j++){
                soundFXClips[i][j] = sManager.addSound(sounds[i][j], "SFX");
            }
        }
	objectForClicking.AddComponent<MouseEventSystem>().MouseEvent += ObjectForClickingClicked;
        usedLetterAndWordCombinations = new List<string>();
        initialEnemyDelay = 1.0f;
        // Local positions are recorded once so SetupWords can put each brick back every round.
        brickOriginalPositions = new Vector3[bricks.Length];
        for(int i=0;i<brickOriginalPositions.Length;i++){
            brickOriginalPositions[i] = bricks[i].transform.localPosition;
        }
        rndLetter = new Randomizer(0, 4, true);
        rndWord = new Randomizer(5, lettersAndWords[0].elements.Length-1, true);
        
        timeCalc = new TimeCalculator(1.0f, timeCalcSpeed);

        nextSwingY[0] = downSwingY;
        swingsOriginalXPositions[0] = swings[0].transform.position.x; 
        nextSwingY[1] = downSwingY;
        swingsOriginalXPositions[1] = swings[1].transform.position.x; 
        
        // Only the player's seat reports collisions; the enemy's pushes are driven entirely by
        // tweens in EnemyTurn.
        seats[0].GetOrAddComponent<ColliderEventSystem>().ColliderEntered += SeatColliderEntered;
        relistenButton.GetOrAddComponent<MouseEventSystem>().MouseEvent+= RelistenButtonClicked;

        SetupWords();
        PutQ();
    }

    private void RelistenButtonClicked(GameObject target, MouseEventType type){
        if(type == MouseEventType.DOWN && canClick && canPlaySound){
            StartCoroutine(SaySound());
        }
    }

    /// <summary>
    /// Plays the current target's clip and blocks replays for the clip's length.
    /// </summary>
    private IEnumerator SaySound(){
        canPlaySound = false;
        playingSound = sManager.Play(soundFXClips[currentLetterOrWord][goodLetterOrWordIndex]);
        yield return new WaitForSeconds(playingSound.Length);
        canPlaySound = true;
    }

    /// <summary>
    /// Both brick tags stop the push from MoveCat and return the swing to its stored X over 0.2 s
    /// before bobbing and input resume. A goodBrick is also pushed 1.5 units right: from x 1.6 it
    /// reaches 3.1, at least 2.99, and falls to be scored; from 0.5 it stops at 2.0 and stays.
    /// </summary>
    private void SeatColliderEntered(ColliderEventSystem eventTarget, Collider2D other){
        if(other.tag == "badBrick"){
            swings[0].transform.DOKill();
            swings[0].transform.DOMoveX(swingsOriginalXPositions[0], 0.2f).SetEase(Ease.Linear).OnComplete(()=>{
                MoveSwing(0, 0.0f);
                canClick = true;
            });
        }else if(other.tag == "goodBrick"){
            swings[0].transform.DOKill();
            sManager.Play(clickFXClip);
            swings[0].transform.DOMoveX(swingsOriginalXPositions[0], 0.2f).SetEase(Ease.Linear).OnComplete(()=>{
                MoveSwing(0, 0.0f);
                canClick = true;
            });
            other.transform.DOMoveX(other.transform.position.x+1.5f, 0.2f).SetEase(Ease.Linear).OnComplete(()=>{
                if(other.transform.position.x>=2.99f){
                    canClick = false;
                    // The fall takes half the time TimeCalculator derives from the distance.
                    float brickFallTime = timeCalc.calcTime(other.transform.position, new Vector3(other.transform.position.x, brickFallY));
                    other.transform.DOMoveY(brickFallY, brickFallTime*0.5f).SetEase(Ease.Linear).OnComplete(()=>{GiveScoreToPlayer(other.gameObject);});
                }
            });
        }
    }

    private void GiveScoreToPlayer(GameObject brickToHide){
        brickToHide.SetActive(false);
        Instantiate(poofEffectPrefab, brickToHide.transform.position, Quaternion.identity);
        canClick = false;

        // The brick's fourth child holds its label, and the variant index of the group it
        // currently shows is compared with the target.
        ObjectSequence brickWord = brickToHide.transform.GetChild(3).gameObject.GetComponent<ObjectSequence>();
        if(brickWord.CurrentChild.GetComponent<ObjectSequence>().CurrentChildIndex==goodLetterOrWordIndex){
            sManager.Play(goodFXClip);
            // The side that scores shows cat pose 1 and the other pose 2; EnemyTurn swaps them and
            // MoveBricks resets both to 0.
            catSequences[0].setCurrentChildIndex(1);
            catSequences[1].setCurrentChildIndex(2);
            // The score is clamped to the last number sprite: with 8 children, index 7 plus one
            // stays 7.
            int playerScore=(int)scoreNumbers[0].CurrentChildIndex + 1;
            if(playerScore>=scoreNumbers[0].children.Length){
                playerScore=scoreNumbers[0].children.Length-1;
            }
            scoreNumbers[0].setCurrentChildIndex(playerScore);
            
            if(playerScore>=scoreToWin){
                swings[0].transform.DOKill();
                swings[1].transform.DOKill();
                Debug.Log("END GAME GOOD");
                die(1);                
            }else{
                MoveBricks();
            }
        }else{
            sManager.Play(badFXClip);
            EnemyTurn();
        }
    }

    /// <summary>
    /// Stops the enemy's bob, moves it to the target brick's height, then jabs it 2 units left and
    /// back over 0.25 s each before it resumes bobbing. As it swings back, the target brick slides
    /// to x -3, falls, and is scored by GiveScoreToEnemy.
    /// </summary>
    private void EnemyTurn(){
        swings[1].transform.DOKill();
        
        catSequences[0].setCurrentChildIndex(2);
        catSequences[1].setCurrentChildIndex(1);
        
        float brickYPos = bricks[goodBrickIndex].transform.position.y;
        Debug.Log("goodYPos: "+brickYPos);
        float swingMoveTime = timeCalc.calcTime(swings[1].transform.position, new Vector3(swings[1].transform.position.x, brickYPos));
        swings[1].transform.DOMoveY(brickYPos, swingMoveTime).SetEase(Ease.Linear).OnComplete(()=>{
            swings[1].transform.DOMoveX(swings[1].transform.position.x-2.0f, 0.25f).SetEase(Ease.Linear).OnComplete(()=>{
                swings[1].transform.DOMoveX(swings[1].transform.position.x+2.0f, 0.25f).SetEase(Ease.Linear).OnComplete(()=>{
                    MoveSwing(1,0);
                });

                float brickMoveTime = timeCalc.calcTime(bricks[goodBrickIndex].transform.position, new Vector3(-3.0f, bricks[goodBrickIndex].transform.position.y));
                // The collider stays off until GiveScoreToEnemy turns it back on for a following
                // round.
                bricks[goodBrickIndex].GetComponent<BoxCollider2D>().enabled=false;
                bricks[goodBrickIndex].transform.DOMoveX(-3.0f, brickMoveTime*0.5f).SetEase(Ease.Linear).OnComplete(()=>{

                    float brickFallTime = timeCalc.calcTime(bricks[goodBrickIndex].transform.position, new Vector3(bricks[goodBrickIndex].transform.position.x, brickFallY));
                    bricks[goodBrickIndex].transform.DOMoveY(brickFallY, brickFallTime*0.5f).SetEase(Ease.Linear).OnComplete(()=>{GiveScoreToEnemy(bricks[goodBrickIndex]);});
                });

            });
        });
    }

    private void GiveScoreToEnemy(GameObject brickToHide){
        brickToHide.SetActive(false);
        Instantiate(poofEffectPrefab, brickToHide.transform.position, Quaternion.identity);
        
        int enemyScore= (int)scoreNumbers[1].CurrentChildIndex + 1;
        if(enemyScore>=scoreNumbers[1].children.Length){
            enemyScore=scoreNumbers[1].children.Length-1;
        }
        scoreNumbers[1].setCurrentChildIndex(enemyScore);
        
        if(enemyScore>=scoreToWin){
            swings[0].transform.DOKill();
            swings[1].transform.DOKill();
            Debug.Log("END GAME BAD");
            die(0);
        }else{
            // SetupWords reactivates bricks but leaves their colliders alone, so the one disabled
            // in EnemyTurn is re-enabled here.
            brickToHide.GetComponent<BoxCollider2D>().enabled=true;
            MoveBricks();
        }
    }

    /// <summary>
    /// Slides the bricks down to y -10, jumps them to y 11, sets up a new target and resets the
    /// cats, then slides them back to 0; only then are both swings stopped and restarted by PutQ.
    /// </summary>
    private void MoveBricks(){
        bricksParent.DOMoveY(-10.0f, bricksMoveSpeed).SetEase(Ease.Linear).OnComplete(()=>{
            bricksParent.position = new Vector3(0.0f, 11.0f, 0.0f);
            SetupWords();
            catSequences[0].setCurrentChildIndex(0);
            catSequences[1].setCurrentChildIndex(0);
            bricksParent.DOMoveY(0.0f, bricksMoveSpeed).SetEase(Ease.Linear).OnComplete(()=>{
                swings[0].transform.DOKill();
                swings[1].transform.DOKill();
                PutQ();
            });
        });
        
    }

    private void PutQ(){
        MoveSwing(0,0);
        MoveSwing(1,initialEnemyDelay);
        initialEnemyDelay = 0.0f;
        canClick = true;
    }

    /// <summary>
    /// Reactivates and repositions every brick and draws a group and variant pair not used before.
    /// It then plays its prompt and puts the target on one random position, while each other
    /// position gets a distinct wrong variant of the same group.
    /// </summary>
    private void SetupWords(){
        for(int i=0;i<brickOriginalPositions.Length;i++){
            bricks[i].transform.localPosition = brickOriginalPositions[i];
            if(!bricks[i].activeSelf){
                bricks[i].SetActive(true);
            }
        }

        string combination=string.Empty;
        do{
            if(scoreNumbers[0].CurrentChildIndex<changeFromLettersToWordsAtScore){
                currentLetterOrWord = rndLetter.getRandom(false);
            }else{
                currentLetterOrWord = rndWord.getRandom(false);
            }
            // The variant count comes from position 0's sequence for the chosen group.
            goodLetterOrWordIndex = UnityEngine.Random.Range(0, lettersAndWords[0][currentLetterOrWord].children.Length);
            combination = currentLetterOrWord.ToString()+"_"+goodLetterOrWordIndex.ToString();
        }while(usedLetterAndWordCombinations.Contains(combination));

        usedLetterAndWordCombinations.Add(combination);
        int goodPosition = UnityEngine.Random.Range(0, words.Length);
        Debug.Log("good position: "+goodPosition);
        StartCoroutine(SaySound());
        // Seeding the list with the target keeps wrong answers apart from it and from each other:
        // with 4 variants, target 1 and three positions, the two wrong ones are drawn from 0, 2
        // and 3.
        List<int> usedLetterWordIndexes = new List<int>();
        usedLetterWordIndexes.Add(goodLetterOrWordIndex);
        for(int i=0;i<words.Length;i++){
            words[i].setCurrentChildIndex(currentLetterOrWord);
            if(i==goodPosition){
                lettersAndWords[i][currentLetterOrWord].setCurrentChildIndex(goodLetterOrWordIndex);
                // The target's brick is found as the parent of this position's word object.
                goodBrickIndex = Array.IndexOf(bricks, words[i].transform.parent.gameObject);
            }else{
                int localLetterOrWordIndex;
                do{
                    localLetterOrWordIndex = UnityEngine.Random.Range(0, lettersAndWords[i][currentLetterOrWord].children.Length);
                }while(usedLetterWordIndexes.Contains(localLetterOrWordIndex));
                usedLetterWordIndexes.Add(localLetterOrWordIndex);
                lettersAndWords[i][currentLetterOrWord].setCurrentChildIndex(localLetterOrWordIndex);
            }
        }
    }

    /// <summary>
    /// Tweens the swing to its next target over a distance-based time, then flips the target and
    /// calls itself, so each swing bobs until its tweens are killed; arriving at 4.5 sets 13.0 as
    /// the next target.
    /// </summary>
    private void MoveSwing(int index, float waitTime =0.0f){
        float swingMoveTime = timeCalc.calcTime(swings[index].transform.position, new Vector3(swings[index].transform.position.x, nextSwingY[index]));
        swings[index].transform.DOMoveY(nextSwingY[index], swingMoveTime).SetDelay(waitTime).SetEase(Ease.Linear).OnComplete(()=>{
            nextSwingY[index] = nextSwingY[index]==downSwingY ? upSwingY : downSwingY;
            MoveSwing(index, 0);
        });
    }

    void Update(){
        if(!canClick){
            return;
        }
        if(Input.GetKeyDown(KeyCode.Space))
        {
            MoveCat();
        }
    }

    /// <summary>
    /// Swings the cat 4 units right and back over 0.25 s each with input closed; if the seat hits a
    /// brick first, SeatColliderEntered kills this tween and handles the return.
    /// </summary>
    private void MoveCat(){
        canClick = false;
        swings[0].transform.DOKill();
        swings[0].transform.DOMoveX(swings[0].transform.position.x+4.0f, 0.25f).SetEase(Ease.Linear).OnComplete(()=>{
            swings[0].transform.DOMoveX(swings[0].transform.position.x-4.0f, 0.25f).SetEase(Ease.Linear).OnComplete(()=>{
                MoveSwing(0, 0);
                canClick = true;
            });
        });
    }

    private void ObjectForClickingClicked(GameObject target, MouseEventType type){
        if(type == MouseEventType.DOWN && canClick){
            MoveCat();
        }
    }
}
