/*
 * Runs a fill-in-the-symbol word game over rounds: each round shows one randomly chosen sentence
 * per entry of Sentences, and the player pairs a blank spot with a symbol button. DoStart resets
 * the rows, picks sentences, gathers the blank spots into EmptySnails and slides the rows in. The
 * two click handlers record a selection in either order and call CheckAnswer once both exist. A
 * match stamps a symbol on the spot and slides a row out once its count reaches the sentence's
 * limit; filling every blank ends the round, ToAsk rounds win the game, and wrong pairs cost
 * lives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EduUtils.Visual;
using EduUtils.Animation;
using DG.Tweening;
using UnityEngine.UI;
using System;
using EduUtils.RemoteConfig;
using EduUtils.Interface;
using System.Linq;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Events;

public class SnailWordGame : MainGameScript
{
    [Header("GameController")]
    public LifeHUD lifeHud;

    public AudioClip GoodFX;
    public AudioClip BadFX;
    public AudioClip ClickFX;
    public ObjectSequence[] Sentences;
    public GameObject[] Buttons;
    Randomizer SnailSentenceRandom;

    public ParticleSystemCleaner StarsFX;
    public ObjectSequence SimbolPrefab;
   

    Randomizer SnailRandom;
    int sentenceIndex;

    bool selectedButton;
    bool selectedSnail;
    /// <summary>
    /// Index in Buttons of the last clicked button; on a match it also selects which child the
    /// stamped symbol shows.
    /// </summary>
    int targetIndex;
    GameObject Snail;
    /// <summary>
    /// Sentence indices shown, unique across rounds until the randomizer's pool refills; then only
    /// the current round's stay.
    /// </summary>
    List<int> UsedNumbers = new List<int>();
    public bool CanClick = true;
    /// <summary>
    /// Correct answers in the current round, compared with EmptySnails.Count to detect the round's
    /// end.
    /// </summary>
    int SimbolIndex;
    int snailIndex;
    /// <summary>
    /// Blank spots of the current round, recognised by a SnailIndex component and cleared when the
    /// round ends.
    /// </summary>
    List<GameObject> EmptySnails = new List<GameObject>();
    List<GameObject> SpawnedSimbols = new List<GameObject>();
    /// <summary>
    /// Row positions saved in Start, so every round starts each row from where the scene placed it
    /// before it slides to x 0.
    /// </summary>
    private Vector3[] SnailInitialPositions;
    /// <summary>
    /// Rounds completed; the game ends after ToAsk of them.
    /// </summary>
    [ReadOnly] public int Asked;
    public int ToAsk;

    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;
    SoundClip clickFXClip;

    /// <summary>
    /// Button and spot currently enlarged, scaled back when another is picked or after an answer.
    /// </summary>
    int lastTargetIndex;
    GameObject lasTarget;
    /// <summary>
    /// Reset each round so the first spot clicked does not try to shrink a spot from the previous
    /// round.
    /// </summary>
    bool firstUse = true;
    /// <summary>
    /// Correct answers in the row whose SentenceIndex is 0, and in any other row.
    /// </summary>
    public int upIndex;
    public int downIndex;


    void Start ()
    {
        SoundManager.reset ();
        sManager = SoundManager.getInstance ();
        goodFXClip = sManager.addSound (GoodFX, "SFX");
        badFXClip = sManager.addSound (BadFX, "SFX");
        clickFXClip = sManager.addSound (ClickFX, "SFX");

        SnailInitialPositions = new Vector3[Sentences.Length];
        for (int i = 0; i < Sentences.Length; i++)
        {
            SnailInitialPositions[i] = Sentences[i].transform.position;

        }
        // Both randomizers are created once, so sentence choices carry across rounds.
        SnailSentenceRandom = new Randomizer(0, 12, true);
        SnailRandom = new Randomizer(0, 1, true);

        foreach (GameObject button in Buttons)
        {
            // Buttons are subscribed once here; spots change every round and are subscribed in
            // DoStart.
            button.GetOrAddComponent<MouseEventSystem>().MouseEvent += ButtonHasClicked;
        }

        DoStart();
    }

    private void DoStart()
    {
        upIndex = 0;
        downIndex = 0;
        foreach (GameObject simbol in SpawnedSimbols)
        {
            Destroy(simbol);
        }

        for (int i = 0; i < Sentences.Length; i++)
        {
            Sentences[i].transform.position = SnailInitialPositions[i];

            // One variant index per row, applied below to the first grandchild of every child of
            // the shown sentence.
            snailIndex = SnailRandom.getRandom();

            do
            {
                if (!SnailSentenceRandom.randomRule.hasNumbersLeft())
                {
                    // Keeps only the last i entries: if UsedNumbers holds 13 entries while filling
                    // row i = 1, RemoveRange(0, 12) leaves only row 0's pick, so the two rows
                    // still differ; at i = 0 the list empties.
                    UsedNumbers.RemoveRange(0, UsedNumbers.Count - i);
                }
                sentenceIndex = SnailSentenceRandom.getRandom();
            }
            while (UsedNumbers.Contains(sentenceIndex));

            UsedNumbers.Add(sentenceIndex);

            Sentences[i].setCurrentChildIndex(sentenceIndex);

            for (int j = 0; j < Sentences[i].CurrentChild.transform.childCount; j++)
            {
                
                // Only children with SnailIndex are blanks, but every child needs a child 0 with
                // an ObjectSequence for the variant step.
                if (Sentences[i].CurrentChild.transform.GetChild(j).GetComponent<SnailIndex>() != null)
                {
                    EmptySnails.Add(Sentences[i].CurrentChild.transform.GetChild(j).gameObject);
                    
                }
                Sentences[i].CurrentChild.transform.GetChild(j).GetChild(0).GetComponent<ObjectSequence>().setCurrentChildIndex(snailIndex);

            }
            
        }

        CanClick = true;

        foreach (GameObject EmptySnail in EmptySnails)
        {
            // Blank spots come from freshly chosen sentence children each round, so the handler is
            // added to the new set; a line shown again takes clicks again, with one handler.
            EmptySnail.GetComponent<BoxCollider2D>().enabled = true;
            EmptySnail.GetOrAddComponent<MouseEventSystem>().MouseEvent -= SnailHasClicked;
            EmptySnail.GetOrAddComponent<MouseEventSystem>().MouseEvent += SnailHasClicked;
        }

        firstUse = true;
        // Rows slide to x 0 one after another, 0.2 s apart.
        StartCoroutine(DisplaySnails());
    }


    IEnumerator DisplaySnails()
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < Sentences.Length; i++)
        {
            Sentences[i].transform.DOMoveX(0, 1f);
            yield return new WaitForSeconds(0.2f);

        }
    }


    void SnailHasClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && CanClick)
        {
            sManager.Play (clickFXClip);
            PancardTransform(target);
            Snail = target;
            selectedSnail = true;

            // Either selection may come first; whichever completes the pair calls CheckAnswer.
            if (selectedButton)
            {
                CheckAnswer();
            }
        }
    }

    void ButtonHasClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && CanClick)
        {
            // Array.IndexOf maps the clicked object back to its slot, so button order must match
            // the symbol prefab's child order.
            targetIndex = Array.IndexOf(Buttons, target);
            sManager.Play (clickFXClip);
            ButtonTransform();
            selectedButton = true;
            if (selectedSnail)
            {
                CheckAnswer();
            }


        }
    }

    private void CheckAnswer()
    {
        // Spot and button match when their SnailIndex simbol strings are equal.
        SnailIndex compareSimbol = Snail.GetComponent<SnailIndex>();
        SnailIndex buttonSimbol = Buttons[targetIndex].GetComponent<SnailIndex>();
        string simbolString = compareSimbol.simbol;
        string buttonString = buttonSimbol.simbol;
        if (simbolString.Equals(buttonString))
        {
            Debug.Log("GOOD!");

            // A SentenceIndex on the spot's grandparent with index 0 counts toward upIndex; any
            // other value counts toward downIndex.
            SentenceIndex snailSentence = Snail.transform.parent.parent.GetComponent<SentenceIndex>();

            if (snailSentence.index == 0)
            {
                upIndex++;
            }
            else
            {
                downIndex++;
            }


            lasTarget.transform.DOScale(1, .3f).SetDelay(.3f);
            // Disabling the collider keeps a solved spot from being clicked again.
            Snail.GetComponent<BoxCollider2D>().enabled = false;
            sManager.Play (goodFXClip);
            Buttons[lastTargetIndex].transform.DOScale(1, .2f).SetDelay(.3f);
            SimbolIndex++;
            ObjectSequence simbol = Instantiate(SimbolPrefab, Snail.transform.position, Quaternion.identity);
            simbol.setCurrentChildIndex(targetIndex);
            // Parented to the spot so the symbol moves out with its row.
            simbol.transform.parent = Snail.transform;
            SpawnedSimbols.Add(simbol.gameObject);
            Instantiate(StarsFX, Snail.transform.position, Quaternion.identity);
            selectedButton = false;
            selectedSnail = false;
            // Only the clicked spot's own sentence is compared with its parent's maxIndex.
            MaxHiddenLettersIndex maxIndex = Snail.transform.parent.GetComponent<MaxHiddenLettersIndex>();

            // A finished row leaves to x -21; only Sentences[0] and Sentences[1] are moved here.
            if (snailSentence.index == 0 && upIndex >= maxIndex.maxIndex)
            {
                Sentences[0].transform.DOMoveX(-21, 1f).SetDelay(.5f).SetEase(Ease.InOutBack);
            }

            if (snailSentence.index != 0 && downIndex >= maxIndex.maxIndex)
            {
                Sentences[1].transform.DOMoveX(-21, 1f).SetDelay(.5f).SetEase(Ease.InOutBack);
            }

            // With 5 blanks the fifth correct answer ends the round; with ToAsk 3, rounds one and
            // two restart through DoStart after 1.5 s, and the third ends the game after 2 s;
            // Invoke finds both methods by name.
            if (SimbolIndex >= EmptySnails.Count)
            {
                CanClick = false;
                Asked++;
                SimbolIndex = 0;
                EmptySnails.Clear();
                if(Asked >= ToAsk)
                    Invoke("DoEndGame", 2);
                else
                    Invoke("DoStart", 1.5f);
            }
        }
        else
        {
            selectedButton = false;
            selectedSnail = false;
            sManager.Play (badFXClip);
            // On the last life the method returns before the highlights are scaled back.
            if (lifeHud.decreaseLifes () <= 0) {
				Debug.Log ("END GAME BAD!");
				die (0);
				return;
			}
            Debug.Log("BAD!");
            lasTarget.transform.DOScale(1, .3f).SetDelay(.3f);
            Buttons[lastTargetIndex].transform.DOScale(1, .2f).SetDelay(.3f);
        }
    }

    private void DoEndGame()
    {
        CanClick = false;
        Debug.Log("END GAME GOOD!");
        die (1);
    }


    /// <summary>
    /// Waits 0.2 s, then slides one row to the same x -21 used when a row is finished.
    /// </summary>
    IEnumerator UndisplaySnails(int index)
    {
        yield return new WaitForSeconds(0.2f);
        Sentences[index].transform.DOMoveX(-21, 1f);
    }

    void ButtonTransform()
    {
       
        Buttons[targetIndex].transform.DOScale(1.1f, .3f);
        // lastTargetIndex starts at 0, so the first pick is compared against button 0.
        if (targetIndex != lastTargetIndex)
        {
            Buttons[lastTargetIndex].transform.DOScale(1f, .2f);
        }
        lastTargetIndex = targetIndex;
    }

    void PancardTransform(GameObject target)
    {
        
        target.transform.DOScale(1.05f, .3f);
        // For the first spot of a round, lasTarget becomes the clicked spot itself, so nothing is
        // shrunk.
        if (firstUse)
        {
            lasTarget = target;
            firstUse = false;
        }
        if (target != lasTarget)
        {
            lasTarget.transform.DOScale(1f, .3f);
        }
        lasTarget = target;
    }
}
