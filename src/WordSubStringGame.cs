/*
 * Runs a word-picking quiz in rounds. Each round picks one of four letter groups and fills two
 * random slots with words containing it. Every other slot gets a word holding a different group
 * not yet used that round. SetLacatGroup then asks for the queued groups one at a time by
 * selecting a TypeSequence child and the matching letter in each position. Clicking a word that
 * contains the asked group hides its first child, disables it and moves on after a second; a wrong
 * click costs a life and disables that word. Once the queue is empty, DoEndGame counts the round
 * and starts another or ends the game after ToAsk rounds.
 */
using UnityEngine;
using System.Collections.Generic;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.Sound;

public class WordSubStringGame : MainGameScript
{
    public LifeHUD lifeHud;
    public AudioClip GoodFX;
    public AudioClip BadFX;

    public ObjectSequence[] Words;
    private Randomizer WordRandom;

    private Randomizer WordSlotRandom;

    /// <summary>
    /// Matched against lowercased word names; SetLacatGroup maps each entry to a TypeSequence
    /// child.
    /// </summary>
    private string[] LetterGroups = { "che", "chi", "ghe", "ghi" };
    private List<string> ThisWord = new List<string>();

    /// <summary>
    /// Slots already holding the round's group; the fill loop skips them.
    /// </summary>
    private List<int> UsedIndexes = new List<int>();
    /// <summary>
    /// Groups already placed in the other slots this round, so each of those slots gets a different
    /// group.
    /// </summary>
    private List<string> UsedStrings = new List<string>();
    public ObjectSequence TypeSequence;
    private ObjectSequence[] LacatLetterSequence;

    public ParticleSystemCleaner StarsFX;

    private int WordIndex;
    private int groupIndex;
    private int slotIndex;

    private string WordStringName;
    private string NeededString;
    private string lastString;

    /// <summary>
    /// Groups still to ask this round: the round group twice, then one entry per other slot.
    /// SetLacatGroup removes each group it asks.
    /// </summary>
    private  List<string> LacatLetters = new List<string>();
    private int lacatIndex;
    /// <summary>
    /// The group being asked; a word is accepted when its lowercased name contains it.
    /// </summary>
    private string lacatString;

    /// <summary>
    /// Rounds finished so far, compared against ToAsk in DoEndGame.
    /// </summary>
    [ReadOnly]
    public int Asked;
    public int ToAsk;

    private int colorIndex;
    public bool canClick = true;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private int idx;
    /// <summary>
    /// Words answered correctly this round; SetLacatGroup leaves their colliders disabled.
    /// </summary>
    private List<GameObject> ClickedObjects = new List<GameObject>();
    public int x ;

    private  void Start()
    {

        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");

        WordRandom = new Randomizer(0, 44, true);
        WordSlotRandom = new Randomizer(0, Words.Length - 1, true);


        foreach (ObjectSequence word in Words)
        {
            // Every word sequence routes its clicks to WordHasClicked.
            word.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += WordHasClicked;
        }

        PutQ();
    }

    private void PutQ()
    {
        idx = 0;
        LacatLetters.Clear();
        UsedStrings.Clear();
        UsedIndexes.Clear();
        ThisWord.Clear();
        groupIndex = Random.Range(0, LetterGroups.Length);
       
        ThisWord.Add(LetterGroups[groupIndex].ToLower());


        // WordSlotRandom starts full each round and draws without repeats, so the two slots differ.
        WordSlotRandom.randomRule.Reset();
        for (int i = 0; i < 2; i++)
        {
            // The loop redraws until the slot's word name contains the round group.
            slotIndex = WordSlotRandom.getRandom();
            do
            {
                WordIndex = WordRandom.getRandom(false);
                Words[slotIndex].setCurrentChildIndex(WordIndex);
                WordStringName = Words[slotIndex].CurrentChild.name.ToLower();
                NeededString = LetterGroups[groupIndex].ToLower();
            }
            while (!Exist(WordStringName, NeededString));


            Words[slotIndex].setCurrentChildIndex(WordIndex);
            UsedIndexes.Add(slotIndex);
            LacatLetters.Add(NeededString);
        }

        // For each remaining slot, a word is redrawn until it lacks the round group and its group
        // is not yet used. Its group is the last of the four found in its name.
        for (int i = 0; i < Words.Length; i++)
        {
            if (!UsedIndexes.Contains(i))
            {
            
                string wordName;
                string roundGroup;
                do
                {
                    WordIndex = WordRandom.getRandom(false);
                    Words[i].setCurrentChildIndex(WordIndex);
                    wordName = Words[i].CurrentChild.name.ToLower();
                    roundGroup = LetterGroups[groupIndex].ToLower();
                    for (int j = 0; j < LetterGroups.Length; j++)
                    {
                        if (wordName.Contains(LetterGroups[j]))
                        {
                            lastString = LetterGroups[j].ToLower();

                        }

                    }
                }
                while (wordName.Contains(roundGroup) || UsedStrings.Contains(lastString));
                UsedStrings.Add(lastString);
                LacatLetters.Add(lastString);
            }

            // Every slot, used or not, has its first child shown and its collider enabled again
            // for the new round.
            Words[i].CurrentChild.transform.GetChild(0).gameObject.SetActive(true);
            Words[i].GetComponent<BoxCollider2D>().enabled = true;

        }

        SetLacatGroup();
        ClickedObjects.Clear();
    }

    bool Exist(string wordString, string NeededString)
    {
        return wordString.Contains(NeededString);
    }

    /// <summary>
    /// Picks a random queued group and shows it through TypeSequence: chi selects child 0, ghe 1,
    /// che 2, ghi 3. It then sets each letter position and re-enables words not yet answered.
    /// </summary>
    private void SetLacatGroup()
    {
        canClick = true;      
         // Random.Range with ints excludes the upper bound, so any entry of LacatLetters can be drawn.
         lacatIndex = Random.Range(0, LacatLetters.Count);
         lacatString = LacatLetters[lacatIndex];
                if(lacatString == "ghe")
                {
                    Debug.Log("Enter ghe");
                    TypeSequence.setCurrentChildIndex(1);
                }                  
                if(lacatString == "chi")
                {
                    Debug.Log("Enter chi");
                    TypeSequence.setCurrentChildIndex(0);
                }
        if (lacatString == "che")
        {
            Debug.Log("Enter che");
            TypeSequence.setCurrentChildIndex(2);
        }
        if (lacatString == "ghi")
        {
            Debug.Log("Enter Ghi");
            TypeSequence.setCurrentChildIndex(3);
        }
                


        // Each child of the chosen type must carry an ObjectSequence, and the first
        // lacatString.Length of them are set.
        LacatLetterSequence = new ObjectSequence[TypeSequence.CurrentChild.transform.childCount];
        for (int i = 0; i < LacatLetterSequence.Length; i++)
        {
            LacatLetterSequence[i] = TypeSequence.CurrentChild.transform.GetChild(i).GetComponent<ObjectSequence>();
        }
        for (int i = 0; i < lacatString.Length; i++)
        {
            for (int j = 0; j < LacatLetterSequence[i].transform.childCount; j++)
            {
                // For "che", position 0 selects its child named "c", position 1 "h" and position 2
                // "e".
                if (lacatString[i].ToString() == LacatLetterSequence[i].transform.GetChild(j).name)
                {
                    LacatLetterSequence[i].setCurrentChildIndex(j);
                }

            }
        }
        // Removes the asked group so it is not asked again. A second copy of the round group stays
        // queued for the other matching slot.
        LacatLetters.Remove(LacatLetters[lacatIndex]);
        // Wrong clicks disable a word's collider. Re-enabling here gives those words another
        // chance for the new request, while correct answers stay disabled.
        for (int i = 0; i < Words.Length; i++)
        {
            if (!ClickedObjects.Contains(Words[i].gameObject))
            {
                Words[i].gameObject.GetComponent<BoxCollider2D>().enabled = true;
            }
            
        }       
    }

    void WordHasClicked(ObjectSequence target, MouseEventType type)
    {        
        if (type == MouseEventType.onMouseUp && canClick)
        {
            string CurrentValue = target.CurrentChild.name.ToLower();
            // Clicks stay blocked after a correct answer until SetLacatGroup runs again through
            // Invoke or PutQ.
            canClick = false;
            if (CurrentValue.Contains(lacatString))
            {
                Debug.Log("Good!");
                sManager.Play(goodFXClip);
                Instantiate(StarsFX, target.transform.position, Quaternion.identity);
                target.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
                target.GetComponent<BoxCollider2D>().enabled = false;
                ClickedObjects.Add(target.gameObject);
                // The current group has already been removed from the queue, so a count of zero
                // means it was the last one.
                if (LacatLetters.Count != 0)
                {
                    idx++;
                    Invoke("SetLacatGroup", 1f);
                }
                else
                {
                    Invoke("DoEndGame", 1f);
                }

            }
            else
            {
                // A wrong answer re-allows clicks at once. At zero lives, die(0) is called and the
                // method returns before the word is disabled.
                canClick = true;
                sManager.Play(badFXClip);
                if (lifeHud.decreaseLifes() <= 0)
                {
                    die(0);
                    return;
                }
                target.GetComponent<BoxCollider2D>().enabled = false;
                Debug.Log("Bad!");
               
            }
           
        }
    }

    private void DoEndGame()
    {
        // One round is counted per emptied queue; the next round starts after a one-second delay
        // until ToAsk is reached.
        Asked++;
        canClick = false;
        if (Asked >= ToAsk)
        {

            Debug.Log("END GAME GOOD!");
            canClick = false;
            die(1);

        }
        else
        {
            Invoke("PutQ", 1f);
        }
    }
}
