/*
 * Runs a singular-or-plural quiz: each round picks one of two word groups and an unused word
 * inside it, and the player clicks the matching basket. A right answer slides the covered word off
 * screen, while a wrong one disables that basket and costs a life. Both paths reach DoComplete,
 * which hides the cover and restarts the "moveOut" tween. RessetComponents restores the cover and
 * baskets, then ends the game or starts the next round. Basket clicks count only while canClick is
 * set, SetActive sets it, and each click clears it.
 */
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class WordGenreSelector : MainGameScript {

    /// <summary>
    /// Wraps a word name so UsedNames can check repeats; struct equality compares the stored string
    /// by value.
    /// </summary>
    public struct Index
    {
        public string WordName;
    }

    public LifeHUD lifeHUD;
    public AudioClip GoodFX;
    public AudioClip BadFX;
    public ObjectSequence WordsSequence;
    public ObjectSequence CoverSequence;
    private Randomizer WordChildRandom;
    public ParticleSystemCleaner PoofFX;
    public ParticleSystemCleaner StarsFX;
    public int WordIndex;
    private int WordChildIndex;
    private Randomizer WordRandom;
    public GameObject SingularBasket;
    public GameObject PluralBasket;
    public bool isSingular;
    private Vector3 CoverInitPosition;
    public bool canClick;
    [ReadOnly]
    public int Asked;
    public int ToAsk;
    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;

    /// <summary>
    /// Persists across rounds, so each word name is asked at most once per game.
    /// </summary>
    private List<Index> UsedNames = new List<Index>();

    private void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");

        // Draws which of the two word groups is used; group 1 means singular.
        WordRandom = new Randomizer(0, 1, true);
        SingularBasket.GetOrAddComponent<MouseEventSystem>().MouseEvent += SingularBasketClicked;
        PluralBasket.GetOrAddComponent<MouseEventSystem>().MouseEvent += PluralBasketClicked;
        CoverSequence.gameObject.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += MaskInteract;
        CoverInitPosition = CoverSequence.transform.localPosition;
        DoStart();
    }

    /// <summary>
    /// Do start animation
    /// </summary>
    void DoStart()
    {
        WordIndex = WordRandom.getRandom(false);
        WordsSequence.setCurrentChildIndex(WordIndex);
        // Ranges over every child of the chosen group, which is recreated each round because
        // groups can differ in size.
        WordChildRandom = new Randomizer(0, WordsSequence.CurrentChild.transform.childCount - 1, true);
        Index TempName;
        ObjectSequence CurrentSequence = WordsSequence.CurrentChild.GetComponent<ObjectSequence>();
        // Redraws until the word's name has not been asked in an earlier round.
        do
        {          
            WordChildIndex = WordChildRandom.getRandom(false);
            CurrentSequence.setCurrentChildIndex(WordChildIndex);
           TempName = new Index() { WordName = CurrentSequence.CurrentChild.name };             
        } while (UsedNames.Contains(TempName));

        UsedNames.Add(TempName);
        if (WordIndex == 1)
        {
            isSingular = true;
        }else
        {
            isSingular = false;
        }      
        // Restarts the tween with id "moveIn".
        DOTween.Restart("moveIn");
    }

    void MaskInteract(ColliderEventSystem eventTarget, Collider2D other)
    {
        // Once something enters the cover's trigger, it switches to child 1 for singular or child
        // 2 for plural; CreateInstance restores child 0.
        if (isSingular)
        {
            CoverSequence.setCurrentChildIndex(1);
        }else
        {
            CoverSequence.setCurrentChildIndex(2);
        }
    }

    void PluralBasketClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN)
        {
            if (canClick)
            {
                // Cleared at once so a second click cannot be scored before the round resets.
                canClick = false;
                if (!isSingular)
                {
                    // Only correct answers advance Asked, so the game ends after ToAsk right
                    // answers.
                    Asked += 1;
                    sManager.Play(goodFXClip);
                    Debug.Log("Good!");
                    Instantiate(StarsFX, CoverSequence.transform.position, Quaternion.identity);
                    DoCoverAnimation();
                }
                else
                {
                    // Disables the wrong basket until CreateInstance re-enables it.
                    target.GetComponent<BoxCollider2D>().enabled = false;
                    sManager.Play(badFXClip);
                    if (lifeHUD.decreaseLifes() <= 0)
                    {
                        die(0);
                    }
                    else
                    {
                        Debug.Log("Bad!");
                        Instantiate(PoofFX, CoverSequence.transform.position, Quaternion.identity);
                        // Skips the cover animation and finishes the round after one second.
                        Invoke("DoComplete", 1f);
                    }
                }
            }
        }
    }

    void SingularBasketClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN)
        {
            if (canClick)
            {
                canClick = false;
                if (isSingular)
                {
                    Asked += 1;
                    Debug.Log("Good!");
                    sManager.Play(goodFXClip);
                    Instantiate(StarsFX, CoverSequence.transform.position, Quaternion.identity);
                    DoCoverAnimation();
                }
                else
                {
                    target.GetComponent<BoxCollider2D>().enabled = false;
                    sManager.Play(badFXClip);
                    if (lifeHUD.decreaseLifes() <= 0)
                    {
                        die(0);
                    }
                    else
                    {
                        Debug.Log("Bad!");
                        Instantiate(PoofFX, CoverSequence.transform.position, Quaternion.identity);
                        Invoke("DoComplete", 1f);
                    }
                }
            }
        }
    }



    void DoCoverAnimation()
    {
        if (isSingular)
        {
            // Slides the cover sideways to a fixed X for its genre, then down to -8 over one
            // second, then calls DoComplete.
            CoverSequence.transform.DOLocalMoveX(-5.736f, 0.5f).OnComplete(() =>
            {
                CoverSequence.transform.DOLocalMoveY(-8f, 1f).OnComplete(DoComplete);
            });
        }else
        {
            CoverSequence.transform.DOLocalMoveX(4.773f, 0.5f).OnComplete(() =>
            {
                CoverSequence.transform.DOLocalMoveY(-8f, 1f).OnComplete(DoComplete);
            });
        }       
    }

    void DoComplete()
    {
        CoverSequence.gameObject.SetActive(false);
        DOTween.Restart("moveOut");
    }

    public void SetActive()
    {
        canClick = true;
    }

    public void RessetComponents()
    {
        StartCoroutine(CreateInstance());
    }

    /// <summary>
    /// Waits 0.2 s, puts the cover back at its starting local position showing child 0, and
    /// re-enables both baskets.
    /// </summary>
    IEnumerator CreateInstance()
    {
        yield return new WaitForSeconds(0.2f);
        CoverSequence.transform.localPosition = CoverInitPosition;
        CoverSequence.gameObject.SetActive(true);
        CoverSequence.setCurrentChildIndex(0);
        SingularBasket.GetComponent<BoxCollider2D>().enabled = true;
        PluralBasket.GetComponent<BoxCollider2D>().enabled = true;
        // Ends with die(1) when enough answers are right; otherwise the next round starts 0.2 s
        // later.
        if (Asked >= ToAsk)
        {
            canClick = false;
            Debug.Log("END GAME GOOD!");
            die(1);
        }else
        {
            Invoke("DoStart", 0.2f);
        }  
    }
}
