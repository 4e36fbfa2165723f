/*
 * Runs a two-level fill-in game: words are laid out at random, and the player picks a word gap and
 * an answer button in either order, the second pick triggering the check. In the first level each
 * word has one gap and DoFirstLevelCheck counts correct answers until every word is done, then
 * RessetWords hides the words and DoStart builds the second level. In the second level two words
 * carry two gaps each and the rest one, and DoSecondLevelCheck with DoEndGame count answers until
 * MaxIndex is reached. A button is right when its position in Buttons equals the current child
 * index of the gap's answer sequence. The shared flags btnSelected, wordSelected and canClick,
 * plus the level flags, decide which check runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using DG.Tweening;

using EduUtils.Sound;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Interface;

public class WordsAndMusicalNotesGame : MainGameScript
{
    /// <summary>
    /// RandomWord and RandomWord_1 pick single-gap words from two index ranges,
    /// MultipliMissingWordRandom picks two-gap words, SwingRandom chooses between the first two,
    /// and WordsRandom chooses word slots.
    /// </summary>
    private Randomizer RandomWord;
    private Randomizer RandomWord_1;
    private Randomizer SwingRandom;
    private Randomizer MultipliMissingWordRandom;
    private Randomizer WordsRandom;

    /// <summary>
    /// Slots chosen in the second level to hold two-gap words.
    /// </summary>
    private List<int> ThisWordIndex = new List<int>();

    private int WordIndex;

    /// <summary>
    /// CheckFirstLevel and CheckSecondLevel route a completed selection to the matching check;
    /// DoFirstLevelCheck swaps them once the first level is done.
    /// </summary>
    private bool CheckFirstLevel = true;

    /// <summary>
    /// Current child objects of each word in the first level, used to turn a clicked target into
    /// its word slot.
    /// </summary>
    private GameObject[] MissingLetterSequence;
    private GameObject[] MissingMultipliLetters;

    private SoundManager sManager;
    private SoundClip clickFXClip;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;

    public LifeHUD lifeHud;

    public AudioClip GoodFX;
    public AudioClip BadFX;
    public AudioClip ClickFX;

    public GameObject[] Buttons;
    /// <summary>
    /// btnSelected and wordSelected record half a selection, so whichever click comes second runs
    /// the check.
    /// </summary>
    private bool btnSelected;
    private bool wordSelected;

    private bool CheckSecondLevel;
    private bool MultipliWordSelected;

    /// <summary>
    /// btnIndex is the chosen answer, targetIndex the first level word slot, lastIndex the button
    /// currently enlarged.
    /// </summary>
    private int btnIndex;
    private int targetIndex;
    private int lastIndex;
    /// <summary>
    /// Correct answers this level, compared with MaxIndex, the number of gaps the level holds.
    /// </summary>
    public int CorrectedIndex;
    public int MaxIndex;

    private int LevelIndex;

    public ObjectSequence[] Words;

    /// <summary>
    /// The word or gap object picked in the second level, read by DoSecondLevelCheck.
    /// </summary>
    private GameObject MyLetter;
    /// <summary>
    /// Last enlarged single word and last chosen two-gap target, shrunk back when another is picked
    /// or a check ends.
    /// </summary>
    private GameObject lastTarget, lastWordTarget;

    public ParticleSystemCleaner StarsFX;

    private Vector3[] WordsInitPosition;

    /// <summary>
    /// Counts single-gap words set up in the second level; only the first of them takes an index
    /// from RandomWord.
    /// </summary>
    private int singleWordCount;

    public bool canClick = true;

    void Start()
    {
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");
        clickFXClip = sManager.addSound(ClickFX, "SFX");

        foreach (GameObject btn in Buttons)
        {
            // Every answer button reports to the same handler, which finds its position in
            // Buttons.
            btn.GetOrAddComponent<MouseEventSystem>().MouseEvent += ClickedButtonEvent;
        }

        RandomWord = new Randomizer(0, 11);
        RandomWord_1 = new Randomizer(12, 27);
        SwingRandom = new Randomizer(0, 1);
        MultipliMissingWordRandom = new Randomizer(28, 32);
        WordsRandom = new Randomizer(0, Words.Length -1);

        // Start positions are restored by RessetWords before the next level lays the words out
        // again.
        WordsInitPosition = new Vector3[Words.Length];

        for(int i = 0; i < Words.Length; i++)
        {
            WordsInitPosition[i] = Words[i].transform.position;
        }

        DoStart();
    }

    private void DoStart()
    {
       for(int i = 0; i < Words.Length; i++)
        {
            Words[i].gameObject.SetActive(true);

            // Each word gets a random x between -4 and 2 and one of the first five heights listed
            // in its WordPositions, so that list needs at least five entries.
            float xPosition = UnityEngine.Random.Range(-4f, 2f);
            float yPosition = Words[i].GetComponent<WordPositions>().yPosition[UnityEngine.Random.Range(0, 5)];
            Vector3 pos = new Vector3(xPosition, yPosition, 0);
            Words[i].transform.position = pos;
        }

        if(LevelIndex == 0)
        {
            // One gap per word in the first level, so it ends after Words.Length correct answers.
            MaxIndex = Words.Length;

            MissingLetterSequence = new GameObject[Words.Length];

            for (int i = 0; i < Words.Length; i++)
            {
                // Coin toss between the two single-gap index ranges for each word.
                int swing = SwingRandom.getRandom();

                if (swing == 0)
                {
                    WordIndex = RandomWord.getRandom();
                }
                else
                {
                    WordIndex = RandomWord_1.getRandom();
                }

                Words[i].setCurrentChildIndex(WordIndex);
                // The chosen child, not the word itself, receives the clicks, so clicked targets
                // are looked up in this array.
                MissingLetterSequence[i] = Words[i].CurrentChild.gameObject;
            }

            foreach (GameObject seq in MissingLetterSequence)
            {
                seq.GetOrAddComponent<MouseEventSystem>().MouseEvent += WordHasClicked;
            }
        }
        else
        {
            // Two slots hold two-gap words and the rest one gap; with 5 words and two different
            // slots that is 3 + 2 × 2 = 7 = 5 + 2.
            MaxIndex = Words.Length + 2;
            for (int i = 0; i < 2; i++)
            {
                ThisWordIndex.Add(WordsRandom.getRandom());
            }
            for (int i = 0; i < Words.Length; i++)
            {
                if (!(ThisWordIndex.Contains(i)))
                {
                        if (singleWordCount == 0)
                        {
                            Words[i].setCurrentChildIndex(RandomWord.getRandom());
                        }
                        else
                        {
                            Words[i].setCurrentChildIndex(RandomWord_1.getRandom());
                        }
                        singleWordCount++;
                    Words[i].CurrentChild.GetOrAddComponent<MouseEventSystem>().MouseEvent += SingleWordClicked;
                }
                else
                {
                    Words[i].setCurrentChildIndex(MultipliMissingWordRandom.getRandom());
                    for (int j = 0; j < 2; j++)
                    {
                        // Each two-gap word has two parts, and the clickable gap is child 1 of
                        // each part.
                        Words[i].CurrentChild.transform.GetChild(j).GetChild(1).gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += MultipliWordClicked;
                    }
                }
            }
        }

        // Resets the first-click markers so the highlight helpers adopt the next target instead of
        // shrinking one from the earlier level.
        firsUse = true;
        HasFirstClick = true;
        canClick = true;
    }

    /// <summary>
    /// Selects a single-gap word in the second level and runs the check if a button was already
    /// picked.
    /// </summary>
    void SingleWordClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_CLICK && canClick)
        {
            wordSelected = true;
            MultipliWordSelected = false;

            WordTransform(target);

            sManager.Play(clickFXClip);

            MyLetter = target;
            if (btnSelected == true)
            {
                DoSecondLevelCheck();
            }
        }
    }

    /// <summary>
    /// Selects one gap of a two-gap word and runs the check if a button was already picked.
    /// </summary>
    void MultipliWordClicked(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.MOUSE_CLICK && canClick)
        {
            wordSelected = true;
            MultipliWordSelected = true;

            MultipliWordTransform(target);

            sManager.Play(clickFXClip);

            MyLetter = target;
            if (btnSelected == true)
            {
                DoSecondLevelCheck();
            }
        }
    }

    /// <summary>
    /// Blocks input, then checks the picked gap against btnIndex; a correct answer reopens clicks
    /// only through DoEndGame one second later, a wrong one reopens them at once.
    /// </summary>
    void DoSecondLevelCheck()
    {
        canClick = false;
        if (MultipliWordSelected)
        {
            ObjectSequence gap = MyLetter.GetComponent<ObjectSequence>();
            // For a two-gap target the gap itself holds the answer sequence.
            int rightMatch = (int)gap.CurrentChildIndex;

            if (btnIndex == rightMatch)
            {
                CorrectedIndex++;
                Debug.Log("Good!");
                // Shrinks the highlighted part back once the check is resolved.
                lastWordTarget.transform.parent.GetChild(0).DOScale(1f, 0.3f).SetDelay(0.3f);

                MyLetter.GetComponent<BoxCollider2D>().enabled = false;
                sManager.Play(goodFXClip);
                Instantiate(StarsFX, MyLetter.transform.position, Quaternion.identity);

                // Hides child 0 of the part and fades in the gap's current answer sprite.
                MyLetter.transform.parent.GetChild(0).gameObject.SetActive(false);
                gap.CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
                Buttons[btnIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f);
                MyLetter.GetComponent<BoxCollider2D>().enabled = false;
                wordSelected = false;
                btnSelected = false;
                Invoke("DoEndGame", 1f);

            }
            else
            {
                canClick = true;
                Buttons[btnIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f);
                Debug.Log("Bad");
                lastWordTarget.transform.parent.GetChild(0).DOScale(1f, 0.3f).SetDelay(0.3f);
                sManager.Play(badFXClip);
                // Losing the last life ends the game as lost.
                if (lifeHud.decreaseLifes() <= 0)
                {
                    die(0);
                    return;
                }
                wordSelected = false;
                btnSelected = false;
            }
        }
        else
        {
            // A single-gap word keeps its answer sequence in child 1.
            ObjectSequence rightMatchSequence = MyLetter.transform.GetChild(1).GetComponent<ObjectSequence>();
            int rightMatch = (int)rightMatchSequence.CurrentChildIndex;

            if (btnIndex == rightMatch)
            {
                CorrectedIndex ++;
                Debug.Log("Good!");
                lastTarget.transform.DOScale(1f, 0.3f).SetDelay(0.3f);
                sManager.Play(goodFXClip);
                MyLetter.GetComponent<BoxCollider2D>().enabled = false;
                Instantiate(StarsFX, MyLetter.transform.position, Quaternion.identity);

                // Hides child 0 of the word and pops its answer sequence in.
                MyLetter.transform.GetChild(0).gameObject.SetActive(false);

                rightMatchSequence.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBounce);
                MissingLetterSequence[targetIndex].GetComponent<BoxCollider2D>().enabled = false;
                Buttons[btnIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f);
                wordSelected = false;
                btnSelected = false;
                Invoke("DoEndGame", 1f);

            }
            else
            {
                canClick = true;
                Buttons[btnIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f);
                wordSelected = false;
                btnSelected = false;
                Debug.Log("Bad!");
                lastTarget.transform.DOScale(1f, 0.3f).SetDelay(0.3f);
                sManager.Play(badFXClip);
                if (lifeHud.decreaseLifes() <= 0)
                {
                    die(0);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Called after each correct second-level answer: wins once every gap is filled, otherwise lets
    /// input resume.
    /// </summary>
    void DoEndGame()
    {
        if (CorrectedIndex >= MaxIndex)
        {
            canClick = false;
            Debug.Log("END GAME GOOD!");
            die(1);
        }
        else
        {
            canClick = true;
        }
    }

    /// <summary>
    /// Selects a first-level word, noting its slot, and runs the check if a button was already
    /// picked and the first level is active.
    /// </summary>
    void WordHasClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_CLICK && canClick)
        {
            targetIndex = Array.IndexOf(MissingLetterSequence, target);
            wordSelected = true;

            WordTransform(target);
            sManager.Play(clickFXClip);

            if (btnSelected == true && CheckFirstLevel)
            {
                DoFirstLevelCheck();
            }
        }
    }

    /// <summary>
    /// Notes the picked button, highlights it, and runs the check of the active level if a word was
    /// already picked.
    /// </summary>
    void ClickedButtonEvent(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_CLICK && canClick)
        {
            btnIndex = Array.IndexOf(Buttons, target);
            ButtonTransform(btnIndex);
            sManager.Play(clickFXClip);
            btnSelected = true;

            if (wordSelected == true && CheckFirstLevel)
            {
                DoFirstLevelCheck();
            }
            if(wordSelected == true && CheckSecondLevel)
            {
                DoSecondLevelCheck();
            }
        }
    }

    /// <summary>
    /// Checks the picked first-level word against btnIndex; on a correct answer it reveals the
    /// word, disables it and counts it, and on a wrong one costs a life.
    /// </summary>
    void DoFirstLevelCheck()
    {
        ObjectSequence rightMatchSequence = MissingLetterSequence[targetIndex].transform.GetChild(1).GetComponent<ObjectSequence>();

        int rightMatch = (int)rightMatchSequence.CurrentChildIndex;

        if (btnIndex == rightMatch)
        {
            CorrectedIndex ++;
            Debug.Log("Good!");
            sManager.Play(goodFXClip);

            Instantiate(StarsFX, rightMatchSequence.transform.position, Quaternion.identity);

            MissingLetterSequence[targetIndex].transform.GetChild(0).gameObject.SetActive(false);
            rightMatchSequence.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBounce);
            MissingLetterSequence[targetIndex].GetComponent<BoxCollider2D>().enabled = false;
            Buttons[btnIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f);
            btnSelected = false;
            wordSelected = false;
            lastTarget.transform.DOScale(1f, 0.3f).SetDelay(0.3f);

            // When all first-level words are done, clicks stop, the counter resets and the level
            // flags swap so later clicks go to the second-level check.
            if(CorrectedIndex >= MaxIndex)
            {
                canClick = false;
                LevelIndex++;
                CorrectedIndex = 0;
                CheckFirstLevel = false;
                CheckSecondLevel = true;
                Debug.Log("END FIRST LEVEL!!!, LOAD NEXT...");
                // RessetWords hides the words after one second and DoStart shows them again at 1.2
                // seconds; in the reverse order the coroutine would hide the new level.
                StartCoroutine(RessetWords());
                Invoke("DoStart", 1.2f);
            }

        }
        else
        {
            btnSelected = false;
            wordSelected = false;
            Buttons[btnIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.3f);
            Debug.Log("Bad!");
            lastTarget.transform.DOScale(1f, 0.3f).SetDelay(0.3f);
            sManager.Play(badFXClip);
            if (lifeHud.decreaseLifes() <= 0)
            {
                die(0);
                return;
            }
        }
    }
    /// <summary>
    /// After one second hides every word and moves it back to its start position.
    /// </summary>
    IEnumerator RessetWords()
    {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < Words.Length; i++)
        {
            Words[i].gameObject.SetActive(false);
            Words[i].transform.position = WordsInitPosition[i];
        }
    }
    /// <summary>
    /// Enlarges the picked button and shrinks the previous one; lastIndex starts at 0, so button 0
    /// counts as the previous one at first.
    /// </summary>
    void ButtonTransform(int index)
    {
        Buttons[index].transform.DOScale(1.05f, 0.3f).SetEase(Ease.OutBack);
        if(index != lastIndex)
        {
            Buttons[lastIndex].transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        }

        lastIndex = index;
    }

    /// <summary>
    /// Enlarges the picked word and shrinks the last one; after each DoStart the first pick becomes
    /// lastTarget so there is always an earlier target to compare.
    /// </summary>
    void WordTransform(GameObject target)
    {
        target.transform.DOScale(1.05f, 0.3f);
        if (firsUse == true)
        {
            lastTarget = target;
            firsUse = false;
        }
        if(target != lastTarget)
        {
            lastTarget.transform.DOScale(1f, 0.3f);
        }
        lastTarget = target;
    }

    /// <summary>
    /// Same as WordTransform for two-gap words, scaling child 0 of the gap's parent and tracking
    /// lastWordTarget.
    /// </summary>
    void MultipliWordTransform(GameObject target)
    {
        target.transform.parent.GetChild(0).DOScale(1.05f, 0.3f);
        if(HasFirstClick == true)
        {
            lastWordTarget = target;
            HasFirstClick = false;
        }
        if(target != lastWordTarget)
        {
            lastWordTarget.transform.parent.GetChild(0).DOScale(1f, 0.3f);
        }
        lastWordTarget = target;
    }

    /// <summary>
    /// Both flags are set again by DoStart, so each level starts with no earlier highlighted
    /// target.
    /// </summary>
    private bool firsUse = true;
    private bool HasFirstClick = true;
}
