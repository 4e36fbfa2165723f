/*
 * Runs a fill-in-the-letter game on leaves: a word is spread over a group of leaf objects, one
 * letter per leaf, and each n or m is hidden for the player to name with a button. PutQ builds
 * every round, and lvlIndex picks the mode. Up to 4, one button press answers the recorded hidden
 * letter in ButtonClick; above 4, the player picks a leaf and a button in either order and Check
 * compares them. A correct single answer raises lvlIndex, so with the default of 4 only the first
 * word comes from the m or n lists. Two finished mixed words end the game.
 */
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Events;
using DG.Tweening;
using EduUtils.Visual;
using System.Collections.Generic;
using EduUtils.Interface;
using EduUtils.Sound;

public class LeavesAndWordsGame : MainGameScript {

    public LifeHUD lifeHud;

    public AudioClip ClickFX;
    public AudioClip GoodFX;
    public AudioClip BadFX;

    public ObjectSequence Leaves;
    /// <summary>
    /// Leaves of the current word in letter order, rebuilt by PutQ; Check reaches a leaf's letter
    /// through the leaf's current child.
    /// </summary>
    private ObjectSequence[] LeavesSequence;

    public ParticleSystemCleaner StarsFX;

    public GameObject[] Buttons;

    public ObjectSequence LetterSequence;

    private Randomizer WordRandom;
    private Randomizer ListRandom;
    private int WordIndex;

    private Vector3 SpawnPosition;

    public float yValue;

    private int LeaveIndex;
    /// <summary>
    /// Position of the last clicked button in Buttons; 0 stands for n and 1 for m, the same coding
    /// as letterIndex.
    /// </summary>
    private int TargetIndex;

    /// <summary>
    /// Correct leaf picks in the current mixed word; reset to 0 after two.
    /// </summary>
    public int idx;
    /// <summary>
    /// Letter the player must name: 0 for n, 1 for m.
    /// </summary>
    private int letterIndex;

    /// <summary>
    /// Mode switch: 4 or less means one button answers a word from the m or n list, above 4 a leaf
    /// and a button are picked for words from the mixed list.
    /// </summary>
    public int lvlIndex = 4;

    private string N = "n";
    private string M = "m";

    private GameObject HiddenLetter;
    /// <summary>
    /// Leaf that covers HiddenLetter in single-answer mode; it is turned to frame 1 when the right
    /// button is pressed.
    /// </summary>
    private ObjectSequence BadLeaf;

    /// <summary>
    /// Cleared while a correct answer plays out, so clicks during the one-second wait before the
    /// next round are ignored.
    /// </summary>
    private bool canClick = true;
    private ObjectSequence ThisTarget;

    private string[] M_Letters = new string[]{ "împărat", "porumb", "timp", "îmbrăcat", "îmbujorat", "scump",
    "sâmbure", "limbă", "strâmb", "strâmt", "plimbare", "umbrelă", "cumpără", "îmbietor", "umplut"};
    private string[] N_Letters = new string[]{ "undeva", "încă", "întors", "înapoi", "înot", "îndată", "cântec",
    "înverzit", "îndoit"};
    private string[] MN_Letters = new string[]{ "întâmplare", "bomboană", "anotimp", "campion", "întins", "interesant",
    "înainte"};

    private string Word;
    /// <summary>
    /// Two-step flags: Check runs only once both a leaf and a button have been picked since the
    /// last check.
    /// </summary>
    private bool LeaveHasClicked;
    private bool BtnHasClicked;

    List<string> UsedWords = new List<string>();
    List<GameObject> SpawnedLetters = new List<GameObject>();

    private SoundManager sManager;
    private SoundClip clickFXClip;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private string btnString;

    private string leaveString;

    /// <summary>
    /// Button currently enlarged; starts at 0.
    /// </summary>
    private int lastTargetIndex;
    /// <summary>
    /// Mixed words finished; reaching 2 ends the game.
    /// </summary>
    private int maxIndex;

    // Use this for initialization
    void Start() {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        clickFXClip = sManager.addSound(ClickFX, "SFX");
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");

        foreach (GameObject btn in Buttons) {
            btn.GetOrAddComponent<MouseEventSystem>().MouseEvent += ButtonClick;
        }

        // Chooses between the m and n lists each round in single-answer mode.
        ListRandom = new Randomizer(0, 1, true);

        PutQ();
    }

    void PutQ() {
        // Clears the letters of the previous round before new ones are spawned.
        Resset();

        // 0 takes the m list, any other value the n list.
        int listIndex = ListRandom.getRandom();

        if (lvlIndex <= 4) {
            WordRandom = listIndex == 0 ? new Randomizer(0, M_Letters.Length - 1, true) :
                new Randomizer(0, N_Letters.Length - 1, true);
        } else {
            WordRandom = new Randomizer(0, MN_Letters.Length - 1, true);
        }

        // Draws again until the word has not been shown before, so no word repeats.
        do {
            WordIndex = WordRandom.getRandom();
            if (lvlIndex <= 4) {
                Word = listIndex == 0 ? M_Letters[WordIndex].ToLower() : N_Letters[WordIndex].ToLower();

            } else {
                Word = MN_Letters[WordIndex].ToLower();
            }

        } while (UsedWords.Contains(Word));

        UsedWords.Add(Word);

        // Picks the leaf group sized for the word: lengths 4 to 10 map to groups 0 to 6, so
        // "porumb" with 6 letters uses group 2; any other length keeps the previous group.
        switch (Word.Length) {

            case 4:
                LeaveIndex = 0;
                break;

            case 5:
                LeaveIndex = 1;
                break;

            case 6:
                LeaveIndex = 2;
                break;

            case 7:
                LeaveIndex = 3;
                break;
            case 8:
                LeaveIndex = 4;
                break;
            case 9:
                LeaveIndex = 5;
                break;
            case 10:
                LeaveIndex = 6;
                break;

            default:
                break;
        }

        Leaves.setCurrentChildIndex(LeaveIndex);

        // The chosen group is expected to hold exactly as many leaves as the word has letters: the
        // loop below fills by child count and the next one reads by letter count.
        LeavesSequence = new ObjectSequence[Word.Length];


        for (int i = 0; i < Leaves.CurrentChild.transform.childCount; i++) {
            LeavesSequence[i] = Leaves.CurrentChild.transform.GetChild(i).GetComponent<ObjectSequence>();
        }

        for (int j = 0; j < Word.Length; j++) {
            SpawnPosition = new Vector3(LeavesSequence[j].transform.position.x, LeavesSequence[j].transform.position.y, 0);
            ObjectSequence HipoLetter = Instantiate(LetterSequence, SpawnPosition, Quaternion.identity);
            SpawnedLetters.Add(HipoLetter.gameObject);

            // Re-enables every leaf collider, since Check turns off the colliders of leaves
            // already answered.
            for (int a = 0; a < Leaves.CurrentChild.transform.childCount; a++) {
                Leaves.CurrentChild.transform.GetChild(a).GetComponent<PolygonCollider2D>().enabled = true;
            }

            // Shows the letter child whose name equals this character; if no child matches, the
            // sequence keeps its current child.
            for (int i = 0; i < HipoLetter.transform.childCount; i++) {
                if (HipoLetter.transform.GetChild(i).name == Word[j].ToString()) {
                    HipoLetter.setCurrentChildIndex(i);
                    break;
                }
            }

            // Drops the handler of an earlier word: a leaf answers once a click, and only while hidden.
            LeavesSequence[j].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent -= LeaveClicked;
            // Only n and m become questions: their leaf takes clicks and shows frame 0, and the
            // letter is shrunk to nothing at once. If a word holds several, HiddenLetter and
            // BadLeaf keep the last one.
            if (HipoLetter.CurrentChild.name == N || HipoLetter.CurrentChild.name == M) {

                LeavesSequence[j].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += LeaveClicked;
                LeavesSequence[j].setCurrentChildIndex(0);
                HipoLetter.CurrentChild.transform.DOScale(0, 0);
                HiddenLetter = HipoLetter.CurrentChild.gameObject;
                BadLeaf = LeavesSequence[j];
                if (lvlIndex <= 4) {
                    switch (HipoLetter.CurrentChild.name) {
                        case "n":
                            letterIndex = 0;
                            break;

                        case "m":
                            letterIndex = 1;
                            break;
                    }
                }
            }

            // Parented under the leaf's current child so that Check finds it as that child's first
            // child; it is then moved yValue lower in the leaf's space.
            HipoLetter.transform.parent = LeavesSequence[j].CurrentChild.transform;
            HipoLetter.transform.localPosition = new Vector3(0, HipoLetter.transform.localPosition.y - yValue, 0);
        }

        // Re-enables buttons turned off by wrong answers in the previous round.
        foreach (GameObject btn in Buttons) {
            btn.GetComponent<CircleCollider2D>().enabled = true;
        }

        canClick = true;

        BtnHasClicked = false;
        LeaveHasClicked = false;
    }

    void Resset() {
        // Destroys the letters spawned so far and the hidden letter, which may have been moved
        // under a leaf.
        foreach (GameObject letter in SpawnedLetters) {
            Destroy(letter);
        }
        Destroy(HiddenLetter);
    }

    void LeaveClicked(ObjectSequence target, MouseEventType type) {
        // Leaf clicks count only in two-step mode; the leaf is stored, and Check runs if a button
        // is already picked.
        if (type == MouseEventType.Clicked && canClick) {
            if (lvlIndex > 4) {
                sManager.Play(clickFXClip);
                ThisTarget = target;
                LeaveHasClicked = true;

                if (BtnHasClicked) {
                    Check();
                }
            }
        }
    }

    void ButtonClick(GameObject target, MouseEventType type) {
        if (type == MouseEventType.Clicked && canClick) {
            TargetIndex = System.Array.IndexOf(Buttons, target);

            if (lvlIndex > 4) {

                // In two-step mode the button is highlighted, and Check waits for a leaf if none
                // is picked yet.
                BtnTransform();
                sManager.Play(clickFXClip);

                BtnHasClicked = true;

                if (LeaveHasClicked) {
                    Check();
                }
            } else if (TargetIndex == letterIndex) {
                lvlIndex++;

                canClick = false;
                Debug.Log("Good!");
                Instantiate(StarsFX, HiddenLetter.transform.position, Quaternion.identity);
                sManager.Play(goodFXClip);
                HiddenLetter.transform.DOScale(1, 0.2f);
                BadLeaf.setCurrentChildIndex(1);
                HiddenLetter.transform.parent = BadLeaf.transform;

                Invoke("PutQ", 1);
            } else {
                sManager.Play(badFXClip);
                Debug.Log("Bad!");

                // A wrong button is disabled for the rest of this word so it can't be pressed
                // again; at zero lives the game ends as lost.
                target.GetComponent<CircleCollider2D>().enabled = false;
                canClick = true;

                if (lifeHud.decreaseLifes() <= 0) {
                    die(0);
                    return;
                }
            }
        }
    }

    void Check() {
        string letterName;
        GameObject hipoLetter;
        // The spawned letter object sits first under the leaf's current child (see PutQ), and its
        // current child is the letter shown.
        GameObject hipoLetterComplete = ThisTarget.CurrentChild.transform.GetChild(0).gameObject;

        hipoLetter = ThisTarget.CurrentChild.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChild.gameObject;

        letterName = ThisTarget.CurrentChild.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChild.name.ToLower();

        // Any letter other than n counts as m.
        if (letterName == N) {
            letterIndex = 0;
        } else {
            letterIndex = 1;
        }

        if (letterIndex == TargetIndex) {
            Debug.Log("Good!");
            Instantiate(StarsFX, ThisTarget.transform.position, Quaternion.identity);
            // Disabling the leaf keeps a solved letter from being scored twice.
            ThisTarget.GetComponent<PolygonCollider2D>().enabled = false;
            idx++;
            sManager.Play(goodFXClip);
            hipoLetter.transform.DOScale(1, 0.2f);
            Buttons[lastTargetIndex].transform.DOScale(1, 0.2f);
            ThisTarget.setCurrentChildIndex(1);

            // Leaf frame 1 is a different child, so the letter is moved under it to stay visible.
            hipoLetterComplete.transform.parent = ThisTarget.CurrentChild.transform;

            BtnHasClicked = false;
            LeaveHasClicked = false;

            // Two correct picks finish a mixed word; two finished words end the game after one
            // second, otherwise a new word follows.
            if (idx >= 2) {
                canClick = false;
                idx = 0;
                maxIndex++;
                if (maxIndex >= 2) {
                    Invoke("DoEndGame", 1);
                } else {
                    Invoke("PutQ", 1);
                }
            }

        } else {
            // A wrong pair clears both picks and unhighlights the button, then costs a life.
            BtnHasClicked = false;
            LeaveHasClicked = false;

            Buttons[lastTargetIndex].transform.DOScale(1, 0.2f);

            sManager.Play(badFXClip);
            Debug.Log("Bad!");
            canClick = true;

            if (lifeHud.decreaseLifes() <= 0) {
                die(0);
                return;
            }
        }
    }

    void DoEndGame() {
        Debug.Log("END GAME GOOD!");
        die(1);
    }

    /// <summary>
    /// Enlarges the picked button and shrinks the one picked before, so at most one stays enlarged.
    /// </summary>
    void BtnTransform() {
        Buttons[TargetIndex].transform.DOScale(1.1f, 0.2f);

        if (TargetIndex != lastTargetIndex) {
            Buttons[lastTargetIndex].transform.DOScale(1, 0.2f);
        }

        lastTargetIndex = TargetIndex;
    }
}
