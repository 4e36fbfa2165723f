/*
 * Runs a letter-matching round: three bushes are spawned, each showing a different random child,
 * and the player picks a mushroom and a bush in either order. Each pick stores the lowercased name
 * of the chosen object's current child, and once both are set CheckAnswer compares the two names.
 * A match locks that bush and counts toward the three needed for the round. A mismatch costs a
 * life. After three matches a centered star effect's completion event drives DoNext, which either
 * ends the game or clears the bushes and calls DoStart again.
 */
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Sound;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class SimpleWordSequence : MainGameScript
{
    public LifeHUD lifeHud;
    public AudioClip ClickFX;
    public AudioClip GoodFX;
    public AudioClip BadFX;
    public ObjectSequence[] MushRooms;
    public ObjectSequence LetterBushes;
    public ParticleSystemCleaner StarFX;
    private string MushRoomString;
    private string BushesLetterString;
    private ObjectSequence BusheSequence;
    private Randomizer WordRandom;
    private int WordIndex;
    private bool MushRoomsSelected;
    private bool BusheSelected;
    public Transform[] Positions;
    public bool canClick = true;
    /// <summary>
    /// Number of bushes matched so far in the current round; three ends the round, and Resset sets
    /// it back to 0.
    /// </summary>
    private int maxIndex;
    private List<int> UsedWords = new List<int>();
    private List<string> Letters = new List<string>();
    /// <summary>
    /// Rounds completed, compared against ToAsk in DoNext.
    /// </summary>
    [ReadOnly]
    public int Asked;
    public int ToAsk;
    SoundManager sManager;
    SoundClip clickFXClip;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    public bool isEquals;
    /// <summary>
    /// True until the first bush click of a round, so BushTransform can seed lastTarget instead of
    /// comparing against a stale object.
    /// </summary>
    private bool firstClick = true;
    /// <summary>
    /// Index of the last clicked mushroom, scaled back to 1 by CheckAnswer and MushRoomTransform;
    /// starts at 0.
    /// </summary>
    private int lastIndex;
    /// <summary>
    /// Last clicked bush collider object, whose fade CheckAnswer restores.
    /// </summary>
    private GameObject lastTarget;
    /// <summary>
    /// Root objects of the spawned bushes, destroyed by Resset or by a DoStart rebuild.
    /// </summary>
    private List<GameObject> ActivedBushes = new List<GameObject>();

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        clickFXClip = sManager.addSound(ClickFX, "SFX");
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");
        foreach (ObjectSequence s in MushRooms)
        {
            // SequenceMouseEvent hands the clicked ObjectSequence to the handler, which
            // DoMushRoomsClick looks up in MushRooms.
            s.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += DoMushRoomsClick;
        }

        // Created once, so every DoStart round draws from the same randomizer.
        WordRandom = new Randomizer(0, 28, true);
        DoStart();
    }

    /// <summary>
    /// Asign component to each child in the sequence
    /// </summary>
    void DoStart()
    {
        // Both lists are per round, so a rebuild draws a fresh set of three.
        UsedWords.Clear();
        Letters.Clear();
        for (int i = 0; i < 3; i++)
        {
            // Positions needs at least three entries, one per bush.
            ObjectSequence bushSequence = Instantiate(LetterBushes, Positions[i].position, Quaternion.identity);
            // Redraws until the index was not used this round, so the three bushes get three
            // different child indices; their letters can still repeat, which AreTheSame handles.
            do
            {
                WordIndex = WordRandom.getRandom(false);
            } while (UsedWords.Contains(WordIndex));
            UsedWords.Add(WordIndex);
            bushSequence.setCurrentChildIndex(WordIndex);
            WordLetter wordLetter = bushSequence.CurrentChild.GetComponent<WordLetter>();
            Letters.Add(wordLetter.Letter);
            PolygonCollider2D bushCollider = bushSequence.CurrentChild.transform.GetComponentInChildren<PolygonCollider2D>();
            // Clicks land on the collider inside the bush's current child, so that collider object
            // is what DoBushesClick receives as target.
            bushCollider.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoBushesClick;
            ActivedBushes.Add(bushSequence.gameObject);
        }
        canClick = true;
        // If all three letters are equal, for example three children whose WordLetter is "b", the
        // bushes are destroyed and the round is rebuilt from scratch.
        if (AreTheSame(Letters))
        {
            foreach (GameObject bush in ActivedBushes)
            {
                Destroy(bush);
            }
            DoStart();
        }       
    }


    /// <summary>
    /// Checks if the letters are the same
    /// </summary>
    /// <param name="MyLetters"></param>
    /// <returns></returns>
    private bool AreTheSame(List<string> MyLetters)
    {
        // Reads only indices 0 to 2, so the list must hold at least three letters; "a","a","a"
        // gives true and "a","a","b" gives false.
        return MyLetters[0].Equals(MyLetters[1]) && MyLetters[1].Equals(MyLetters[2]);
    }

    /// <summary>
    /// Selects the clicked bush and checks it against the selected mushroom
    /// </summary>
    /// <param name="target"></param>
    /// <param name="type"></param>
    void DoBushesClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN)
        {
            if (canClick)
            {
                // The ObjectSequence sits below the clicked collider object, and its current
                // child's name is the letter to compare.
                ObjectSequence CurrentSequence = target.GetComponentInChildren<ObjectSequence>();
                target.GetComponent<SpriteRenderer>().DOFade(0.6f, 0.1f);
                
                BushTransform(target);

                // Lowercased, as the mushroom name is, so case differences never cause a mismatch.
                BushesLetterString = CurrentSequence.CurrentChild.name.ToLower();
                BusheSequence = CurrentSequence;
                sManager.Play(clickFXClip);
                BusheSelected = true;
                // Only checks when a mushroom is already picked; otherwise the bush choice waits
                // for the mushroom click.
                if (MushRoomsSelected)
                {
                    CheckAnswer();
                }
            }
        }
    }

    /// <summary>
    /// Checks if the mushroom clicked has the same letter
    /// </summary>
    /// <param name="target"></param>
    /// <param name="type"></param>
    void DoMushRoomsClick(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN)
        {
            if (canClick)
            {
                // Finds which mushroom fired so it can be enlarged and remembered as lastIndex.
                int index = System.Array.IndexOf(MushRooms, target);
                MushRoomString = MushRooms[index].CurrentChild.name.ToLower();               
                MushRoomTransform(index);
                sManager.Play(clickFXClip);
                MushRoomsSelected = true;
                if (BusheSelected)
                {
                    CheckAnswer();
                }
            }
        }
    }

    void CheckLetterEquality()
    {
        // Sets isEquals from the two lowercased child names stored by the click handlers.
        if (BushesLetterString.Equals(MushRoomString))
        {
            isEquals = true;
        }
        else
        {
            isEquals = false;
        }
    }

    /// <summary>
    /// Runs once both a mushroom and a bush are selected, whichever was clicked first, and then
    /// clears both selections, for right and wrong pairs alike.
    /// </summary>
    void CheckAnswer()
    {
        CheckLetterEquality();
        if (isEquals)
        {
            BusheSequence.transform.DOScale(1, 0.2f);
            // Removes the collider on the clicked bush object, the sequence's parent, so a matched
            // bush cannot be picked again.
            Destroy(BusheSequence.transform.parent.GetComponent<PolygonCollider2D>());
            maxIndex++;
            Debug.Log("Good!");
            // Restores the bush fade and, after 0.3 s, the mushroom scale that the clicks changed.
            lastTarget.GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
            MushRooms[lastIndex].transform.DOScale(1, 0.2f).SetDelay(0.3f);
            sManager.Play(goodFXClip);
            Instantiate(StarFX, BusheSequence.transform.position, Quaternion.identity);
            MushRoomsSelected = false;
            BusheSelected = false;
            // After the third match clicks stop and firstClick resets, so the next round's first
            // bush does not compare with a destroyed one.
            if (maxIndex >= 3)
            {
                firstClick = true;
                canClick = false;
                // The effect's ParticleSystemDone event calls DoNext once the particles finish.
                Instantiate(StarFX, Vector2.zero, Quaternion.identity).ParticleSystemDone += DoNext;
            }           
        }else
        {
            MushRoomsSelected = false;
            BusheSelected = false;
            Debug.Log("Bad!");
            lastTarget.GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
            MushRooms[lastIndex].transform.DOScale(1, 0.2f).SetDelay(0.3f);
            sManager.Play(badFXClip);
            // Loses a life and ends the game with die(0) once the returned count is zero or less.
            if (lifeHud.decreaseLifes() <= 0)
            {
                die(0);
            }           
        }
    }

    void DoNext(ParticleSystemEvent target)
    {
        Asked += 1;
        if (Asked >= ToAsk)
        {
            Invoke("DoEndGame", 0.5f);
        }else
        {
            // Resset destroys the old bushes at 0.5 s, before DoStart spawns new ones at 1 s, so
            // the two sets never overlap.
            StartCoroutine(Resset());
            Invoke("DoStart", 1f);
        }
    }

    IEnumerator Resset()
    {
        yield return new WaitForSeconds(0.5f);      
        foreach (GameObject bush in ActivedBushes)
        {
            Destroy(bush);
        }
        maxIndex = 0;
    }

    void DoEndGame()
    {
        Debug.Log("END GAME GOOD!");
        die(1);
    }

    void MushRoomTransform(int index)
    {
        // Enlarges the picked mushroom to 1.1 and shrinks the previous one back, so only one looks
        // selected; re-clicking the same one leaves it enlarged.
        MushRooms[index].transform.DOScale(1.1f, 0.3f);
        if (index != lastIndex)
        {
            MushRooms[lastIndex].transform.DOScale(1, 0.2f);
        }
        lastIndex = index;
    }

    void BushTransform(GameObject target)
    {
        target.GetComponent<SpriteRenderer>().DOFade(0.7f,0.2f);
        // On the first bush click of a round lastTarget is seeded with the target, so the
        // comparison below skips the fade reset.
        if (firstClick)
        {
            lastTarget = target;
            firstClick = false;
        }
        if (target != lastTarget)
        {
            lastTarget.GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
        }
        lastTarget = target;
    }
}
