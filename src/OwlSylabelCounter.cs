/*
 * Runs a syllable-counting game: a word is shown and the player pops the balloon whose position
 * gives the word's syllable count. putQ picks a word, resets the owl and tweens every balloon from
 * its bottom to its middle position. A correct click floats the chosen balloon to the top, removes
 * the others and calls putQ again once every tween has stopped. A wrong click hides that balloon
 * and costs a life. After toAsk words the game ends with die(1), and with no lives left it ends
 * with die(0).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EduUtils.GameUtil;
using System;
using EduUtils.Events;
using DG.Tweening;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Sound;

public class OwlSylabelCounter : MainGameScript
{
    public EduUtils.Visual.ObjectSequence owl;
    public EduUtils.Visual.ObjectSequence words;
    public GameObject[] baloons;
    public Transform[] bottomPositions;
    public Transform[] middlePositions;
    public Transform[] topPositions;
    public EduUtils.Events.ParticleSystemEvent badEffectPrefab;

    public AudioClip goodFX;
    public AudioClip badFX;

    public LifeHUD lifeHud;
    /// <summary>
    /// Number of words asked; once asked holds this many indices, putQ ends the game.
    /// </summary>
    public int toAsk = 6;

    private Randomizer wordRandom;
    /// <summary>
    /// Syllable count of the previous word, -1 before the first word.
    /// </summary>
    private int lastAsked = -1;
    private bool canClick;
    /// <summary>
    /// Balloons already answered wrongly for the current word, reset by putQ.
    /// </summary>
    private List<int> badClicks;
    private List<int> asked = new List<int>();
    private EduUtils.Visual.TimeCalculator tCalc = new EduUtils.Visual.TimeCalculator(1f, 0.1f);

    SoundManager sManager;

    SoundClip goodFXClip = null;
    SoundClip badFXClip = null;

	// Use this for initialization
	void Start ()
    {
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        this.goodFXClip = this.sManager.addSound(this.goodFX, "SFX");
        this.badFXClip = this.sManager.addSound(this.badFX, "SFX");

        wordRandom = new Randomizer(words.children, false);
        foreach (GameObject baloon in baloons)
        {
            baloon.AddComponent<EduUtils.Events.MouseEventSystem>().MouseEvent += this.doBaloonClick;
        }

        putQ();
	}

    private void doBaloonClick(GameObject target, EduUtils.Events.MouseEventType type)
    {
        // A balloon that is still moving cannot be clicked.
        if(type == MouseEventType.CLICK && canClick && !DOTween.IsTweening(target.transform))
        {
            int index = Array.IndexOf(baloons, target);
            // Balloon i stands for i + 1 syllables; for a word whose name starts with "3", only
            // the third balloon (index 2) is correct.
            if(index + 1 == getCount(words.CurrentChild.name))
            {
                canClick = false;
                float t;
                // The correct balloon rises to the top while every other balloon disappears with
                // an effect.
                for(int i = 0; i < baloons.Length; i++)
                {
                    if(i == index)
                    {
                        t = this.tCalc.calcTime(middlePositions[i].position, topPositions[i].position);
                        baloons[i].transform.DOMove(topPositions[i].position, t).SetEase(Ease.Linear);
                    }
                    else
                    {
                        baloons[i].SetActive(false);
                        Instantiate(this.badEffectPrefab, baloons[i].transform.position, Quaternion.identity);
                    }
                }
                owl.setCurrentChildIndex(2);
                // The next word comes only after every balloon tween has stopped.
                StartCoroutine(waitForAllTweens());

                Debug.Log("good click");
                this.sManager.Play(this.goodFXClip);
            }
            else if (!badClicks.Contains(index))
            {
                owl.setCurrentChildIndex(1);

                badClicks.Add(index);
                Debug.Log("bad click");
                this.sManager.Play(this.badFXClip);

                // Lives ran out: clicks stop and coroutines are cancelled before the game ends, so
                // no later putQ can start.
                if(this.lifeHud.decreaseLifes() <= 0)
                {
                    this.canClick = false;
                    this.StopAllCoroutines();
                    this.die(0);
                    return;
                }

                target.SetActive(false);
                Instantiate(this.badEffectPrefab, target.transform.position, Quaternion.identity);
            }
        }   
    }

    IEnumerator waitForAllTweens()
    {
        bool good = false;
        // Checks all balloons once per frame until none is tweening.
        while (!good)
        {
            good = true;
            foreach (GameObject baloon in baloons)
            {
                if (good && DOTween.IsTweening(baloon.transform))
                {
                    good = false;
                    break;
                }
            }
            if (!good)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        yield return new WaitForSeconds(0.5f);
        this.putQ();
    }

    void putQ()
    {
        // For example, with toAsk 6 the seventh call ends the game.
        if(asked.Count >= toAsk)
        {
            this.canClick = false;
            Debug.Log("end game good!");
            
            this.die(1);

            return;
        }

        owl.setCurrentChildIndex(0);
        
        badClicks = new List<int>();
        int index = -1;
        // Draws until an unasked word is found whose count differs from the last one; if every word
        // has been asked or all remaining share lastAsked's count, this loop never ends, so toAsk
        // must stay below the word count. A word passed over stays in the pool for later.
        while(!isGoodIndex(index))
        {
            index = wordRandom.getRandom(false);
        }
        lastAsked = getCount(words.children[index].name);
        words.setCurrentChildIndex(index);

        // Each balloon starts from its bottom position, and its matching middle position receives
        // it.
        for (int i = 0; i < baloons.Length; i++)
        {
            baloons[i].transform.position = bottomPositions[i].position;
            baloons[i].SetActive(true);
            float t = this.tCalc.calcTime(bottomPositions[i].position, middlePositions[i].position);
            // Clicking is enabled again as soon as any one balloon reaches the middle; the tween
            // check keeps balloons that are still moving unclickable.
            baloons[i].transform.DOMove(middlePositions[i].position, t).SetEase(Ease.Linear).OnComplete(() => 
            {
                this.canClick = true;
            });
        }
        Debug.Log(words.CurrentChild.name[0].ToString());
        asked.Add(index);
    }

    private bool isGoodIndex(int index)
    {
        if (index == -1)
            return false;

        // lastAsked is the syllable count of the word asked before.
        return this.getCount(words.children[index].name) != this.lastAsked && !asked.Contains(index);
    }

    int getCount(string name)
    {
        // The first character of the word object's name is read as the syllable count, so only one
        // digit, 1 to 9, is possible.
        return int.Parse(name[0].ToString());
    }
}
