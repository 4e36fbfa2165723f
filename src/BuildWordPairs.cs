/*
 * Runs a spelling game in which the player hears a recorded word pair and builds both words letter
 * by letter, checking each with an OK button. PutQ picks a pair, rebuilds the slot lists for its
 * two words and plays its sound. LeterClicked fills the next slot of the active word and
 * EraserClicked steps back one, both moving letterAskedIndex. OkButtonClicked compares the built
 * word with the pair object's name through IsWordGood, then moves from the first word to the
 * second or calls PutQ for the next pair. A wrong check costs a life, and running out of lives
 * ends the game with die(0).
 */
using UnityEngine;
using System.Collections;
using EduUtils.Events;
using EduUtils.GameUtil;
using System.Collections.Generic;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Sound;

public class BuildWordPairs : MainGameScript
{
    public LifeHUD lifeHUD;
    
    public AudioClip goodFX;
    public AudioClip clickFX;
    public AudioClip badFX;
    public AudioClip[] sounds;

    public ParticleSystemCleaner goodEffectPrefab;

    public GameObject relistenBtn;
    public GameObject[] lettersToClick;
    public GameObject[] okButtons;
    public GameObject[] words;
    public MultiDimensionalGameObjectArray[] wordParts;
    public GameObject eraser;

    /// <summary>
    /// Number of pairs asked before the game is won. PutQ counts up before it checks, so with 3 the
    /// fourth call ends the game with die(1).
    /// </summary>
    public int toAsk = 3;

    /// <summary>
    /// Gates every click handler; cleared while a correct answer is processed and when the game
    /// ends.
    /// </summary>
    public bool canClick;

    private Randomizer rndPair;

    /// <summary>
    /// Index of the current pair in words, wordParts and sounds.
    /// </summary>
    private int pairIndex;
    private List<GameObject> firstWordLetters;
    private List<GameObject> secondWordLetters;

    /// <summary>
    /// Slot in the active word that the next letter fills: 0 when the word is empty, equal to the
    /// slot count when it is full.
    /// </summary>
    private int letterAskedIndex;
    private bool isFirstWordActive;
    /// <summary>
    /// Cleared after a wrong OK so that pressing OK again on the same wrong word costs no further
    /// life; any letter or erase sets it again.
    /// </summary>
    private bool canOkButtonsClick = true;
    /// <summary>
    /// False while SaySound is playing, so the relisten button cannot start a second copy over the
    /// first.
    /// </summary>
    private bool canPlaySound = true;

    private int asked;

    private SoundManager sManager;

    private SoundClip goodFXClip = null;
    private SoundClip clickFXClip = null;
    private SoundClip badFXClip = null;
    private SoundClip[] soundFXClips;

    private AudibleSound playingSound = null;

    // Use this for initialization
    void Start ()
    {
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        this.goodFXClip = this.sManager.addSound(this.goodFX, "SFX");
        this.clickFXClip = this.sManager.addSound(this.clickFX, "SFX");
        this.badFXClip = this.sManager.addSound(this.badFX, "SFX");
        this.soundFXClips = new SoundClip[sounds.Length];
        for (int i = 0; i < this.sounds.Length; i++)
        {
            this.soundFXClips[i] = this.sManager.addSound(this.sounds[i], "SFX");
        }

        relistenBtn.GetOrAddComponent<MouseEventSystem>().MouseEvent += this.RelistenButtonClicked;

        foreach (GameObject okBtn in okButtons)
        {
            okBtn.GetOrAddComponent<MouseEventSystem>().MouseEvent += this.OkButtonClicked;
        }
        foreach (GameObject letter in lettersToClick)
        {
            letter.GetOrAddComponent<MouseEventSystem>().MouseEvent += this.LeterClicked;
        }
        eraser.GetOrAddComponent<MouseEventSystem>().MouseEvent += this.EraserClicked;

        rndPair = new Randomizer(words, true);
        PutQ();	
	}

    private void RelistenButtonClicked(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.CLICK && this.canClick && this.canPlaySound)
        {
            StartCoroutine(SaySound());
        }
    }

    /// <summary>
    /// Holds canPlaySound false for the clip's length, then releases it.
    /// </summary>
    IEnumerator SaySound()
    {
        this.canPlaySound = false;
        this.playingSound = this.sManager.Play(soundFXClips[pairIndex]);
        yield return new WaitForSeconds(playingSound.Length);
        this.canPlaySound = true;
    }

    private void EraserClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            // An empty word has nothing to erase, so no click sound plays either.
            if (letterAskedIndex == 0)
                return;

            this.sManager.Play(this.clickFXClip);

            List<GameObject> wordLetters;

            if (isFirstWordActive)
            {
                wordLetters = firstWordLetters;
            }
            else
            {
                wordLetters = secondWordLetters;
            }

            // Full word, for example 3 slots with index 3: step back to 2 and hide only the
            // letter, leaving slot 2 visible so it can be filled again.
            if (letterAskedIndex >= wordLetters.Count)
            {
                letterAskedIndex--;
                wordLetters[letterAskedIndex].transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                // Partly filled, for example index 1 of 3: hide the empty slot 1, step back to 0
                // and hide the letter in slot 0, which becomes the slot to fill next.
                wordLetters[letterAskedIndex].SetActive(false);
                letterAskedIndex--;
                if (letterAskedIndex < 0)
                    letterAskedIndex = 0;
                wordLetters[letterAskedIndex].transform.GetChild(0).gameObject.SetActive(false);
            }

            canOkButtonsClick = true;
        }
    }

    private void LeterClicked(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.CLICK && canClick)
        {
            // The clicked button's position in lettersToClick becomes the child index of the
            // slot's ObjectSequence, so both must list letters in the same order.
            int index = System.Array.IndexOf(lettersToClick, target);
            if(isFirstWordActive)
            {
                if(letterAskedIndex < firstWordLetters.Count)
                {
                    this.canOkButtonsClick = true;
                    this.sManager.Play(this.clickFXClip);
                    GameObject letter = firstWordLetters[letterAskedIndex].transform.GetChild(0).gameObject;
                    letter.GetComponent<ObjectSequence>().setCurrentChildIndex(index);
                    letter.SetActive(true);
                    letterAskedIndex++;
                    // Shows the next empty slot; after the last slot nothing new appears and later
                    // letter clicks are ignored until an erase.
                    if(letterAskedIndex < firstWordLetters.Count)
                    {
                        firstWordLetters[letterAskedIndex].SetActive(true);
                    }
                }
            }
            else
            {
                if(letterAskedIndex < secondWordLetters.Count)
                {
                    this.canOkButtonsClick = true;
                    this.sManager.Play(this.clickFXClip);
                    GameObject letter = secondWordLetters[letterAskedIndex].transform.GetChild(0).gameObject;
                    letter.GetComponent<ObjectSequence>().setCurrentChildIndex(index);
                    letter.SetActive(true);
                    letterAskedIndex++;
                    if(letterAskedIndex < secondWordLetters.Count)
                    {
                        secondWordLetters[letterAskedIndex].SetActive(true);
                    }
                }
            }
        }
    }

    private void OkButtonClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick && this.canOkButtonsClick)
        {
            if (this.IsWordGood())
            {
                // Clicks stay blocked while the result is handled and are enabled again by the
                // first-word branch or by PutQ.
                this.canClick = false;
                this.canOkButtonsClick = true;
                Debug.Log("GOOD CLICK");
                this.sManager.Play(this.goodFXClip);
                Instantiate(this.goodEffectPrefab, target.transform.position, Quaternion.identity);
                if (isFirstWordActive)
                {
                    // The second word starts from its first slot, and the first word's OK button
                    // is swapped for the second word's.
                    this.isFirstWordActive = false;
                    this.letterAskedIndex = 0;
                    this.secondWordLetters[letterAskedIndex].SetActive(true);
                    target.SetActive(false);
                    this.okButtons[1].SetActive(true);

                    this.canClick = true;
                }
                else
                {
                    Debug.Log("WORD MATCH DONE, LOAD NEXT WORDS");
                    // Hides the finished pair before PutQ shows the next one.
                    words[pairIndex].SetActive(false);

                    this.PutQ();
                }
            }
            else
            {
                this.canOkButtonsClick = false;
                Debug.Log("BAD CLICK");
                this.sManager.Play(this.badFXClip);
                // decreaseLifes returns the lives that are left, so reaching zero ends the game.
                if (this.lifeHUD.decreaseLifes() <= 0)
                {
                    Debug.Log("END GAME BAD");
                    
                    this.die(0);
                }
            }
        }
    }

    private bool IsWordGood()
    {
        bool haveLetters = true;
        string formedWord = string.Empty;
        // The pair object's name holds both answers split by '-', for example "cat-hat" gives
        // "cat" for the first word and "hat" for the second.
        string[] wordSplit = words[pairIndex].name.Split('-');
        string wordToBeComposed = string.Empty;
        List<GameObject> wordLetters;

        if (isFirstWordActive)
        {
            wordLetters = firstWordLetters;
            wordToBeComposed = wordSplit[0];
        }
        else
        {
            wordLetters = secondWordLetters;
            wordToBeComposed = wordSplit[1];
        }

        for (int i = 0; i < wordLetters.Count; i++)
        {
            GameObject letter = wordLetters[i].transform.GetChild(0).gameObject;
            // Any slot still without a visible letter makes the word incomplete, so the check
            // fails without comparing text.
            if (letter.activeSelf == false)
            {
                haveLetters = false;
                break;
            }
            else
            {
                // Each letter adds the name of its shown child, so the child objects must be named
                // after the letters they display.
                formedWord += letter.GetComponent<ObjectSequence>().CurrentChild.name;
            }
        }

        if (haveLetters && formedWord != wordToBeComposed)
        {
            haveLetters = false;
        }

        return haveLetters;
    }

    void PutQ()
    {
        this.asked++;
        // Ends the game before any pair is shown, so the pair count never goes past toAsk.
        if(this.asked > this.toAsk)
        {
            this.canClick = false;
            Debug.Log("END GAME GOOD");
            
            this.die(1);

            return;
        }

        // Only the first word's OK button is shown at the start of a pair.
        this.okButtons[0].SetActive(true);
        this.okButtons[1].SetActive(false);

        pairIndex = rndPair.getRandom(false);
        words[pairIndex].SetActive(true);

        firstWordLetters = new List<GameObject>();
        // Each child of the first word's part is a slot, and the slot's first child is the letter
        // object that holds the ObjectSequence.
        foreach (Transform child in wordParts[pairIndex][0].transform)
        {
            firstWordLetters.Add(child.gameObject);
            // A pair asked again starts with its slots and letters hidden.
            child.gameObject.SetActive(false);
            child.GetChild(0).gameObject.SetActive(false);
        }

        secondWordLetters = new List<GameObject>();
        foreach (Transform child in wordParts[pairIndex][1].transform)
        {
            secondWordLetters.Add(child.gameObject);
            child.gameObject.SetActive(false);
            child.GetChild(0).gameObject.SetActive(false);
        }

        letterAskedIndex = 0;

        // Only the first slot is shown, so letters are placed strictly from left to right.
        firstWordLetters[letterAskedIndex].SetActive(true);

        Debug.Log("Words asked: " + words[pairIndex].name);

        StartCoroutine(SaySound());

        // Set after SaySound starts, which is fine as the coroutine only reads pairIndex.
        isFirstWordActive = true;

        this.canOkButtonsClick = true;

        canClick = true;
    }
}
