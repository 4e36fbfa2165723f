/*
 * Runs a platform level in which each platform shows a sign, and landing on it rates the sign.
 * DoStart gives every active sign a distinct random child. The character's trigger entries then
 * rate each platform once, with good signs earning stars and bad ones costing a life. A solid
 * collision with an object tagged Finish ends the game with die(1).
 */
using System;
using System.Collections.Generic;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.Interface;
using EduUtils.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VestorMainGameScript : MainGameScript
{

    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip badFX;
    public VestorCotroller character;
    private Randomizer EmptyPlatformRandom;
    public ParticleSystemCleaner StarsFX;
    private int platformIndex;
    private int emptyIndex;
    private Randomizer IndexRandom;
    private int index;
    public GameObject[] Grounds;
    private ObjectSequence[] GroundSequence;
    private List<GameObject> CollidedGrounds = new List<GameObject>();
    private List<int> UsedIndexes = new List<int>();
    [ReadOnly]
    public int Collected;
    [ReadOnly]
    public int ToCollect;
    SoundManager sManager;
    SoundClip goodFXClip;
    SoundClip badFXClip;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");
        // Trigger entries rate platforms, while solid collisions are only checked for the finish.
        character.gameObject.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += startHit;
        character.gameObject.GetOrAddComponent<ColliderEventSystem>().ColliderEntered += HitLastPlatform;
        IndexRandom = new Randomizer(0, 19, true);
        // Init runs before DoStart so the controller's input table exists before any physics step.
        character.Init();
        DoStart();
    }

    /// <summary>
    /// Sets the sequences
    /// </summary>
    void DoStart()
    {
        GroundSequence = new ObjectSequence[Grounds.Length];
        for (int i = 0; i < Grounds.Length; i++)
        {
            // Only grounds whose third child is active get a sign sequence.
            if (Grounds[i].transform.GetChild(2).gameObject.activeSelf)
            {
                GroundSequence[i] = Grounds[i].transform.GetChild(2).GetChild(0).GetComponent<ObjectSequence>();
            }
        }

        for (int j = 0; j < GroundSequence.Length; j++)
        {
            // Each sign's current child is itself a sequence, and that one receives the random
            // index.
            ObjectSequence CurrentSequence = GroundSequence[j].CurrentChild.GetComponent<ObjectSequence>();
            do
            {
                index = IndexRandom.getRandom(false);
            } while (UsedIndexes.Contains(index));
            // UsedIndexes keeps any two signs from showing the same child index.
            UsedIndexes.Add(index);
            CurrentSequence.setCurrentChildIndex(index);
        }
     }

    void HitLastPlatform(ColliderEventSystem eventTarget, Collider2D other)
    {
        if (other.tag == "Finish")
        {
            Debug.Log("END GAME GOOD!");
            die(1);
        }
    }

    /// <summary>
    /// Check if the hit ground was already hit and rate it
    /// </summary>
    /// <param name="other"></param>
    void startHit(ColliderEventSystem eventTarget, Collider2D other)
    {
        // Platforms whose parent name contains "first" are never rated, and a trigger already in
        // CollidedGrounds is ignored.
        if (other.transform.parent.name.Contains("first") || CollidedGrounds.Contains(other.gameObject)) return;
        ObjectSequence CurrentSequence = other.transform.parent.GetChild(2).GetChild(0).GetComponent<ObjectSequence>();
        if (CurrentSequence.CurrentChild.name.Contains("good"))
        {
            Debug.Log("Good!");
            sManager.Play(goodFXClip);
            Instantiate(StarsFX, other.transform.position, Quaternion.identity);
            // Recorded before Destroy, which is deferred to the end of the frame, so a second
            // entry in the same frame is caught by the list.
            CollidedGrounds.Add(other.gameObject);
            Destroy(other.gameObject);
            // Both outcomes remove the trigger and the sign, so every platform is rated at most
            // once.
            Destroy(CurrentSequence.transform.parent.gameObject);
        }else
        {
            CollidedGrounds.Add(other.gameObject);
            Destroy(other.gameObject);
            Destroy(CurrentSequence.transform.parent.gameObject);
            Debug.Log("Bad!");
            sManager.Play(badFXClip);
            // Ends the game with die(0) once the remaining lives count is zero or less.
            if (lifeHUD.decreaseLifes() <= 0)
            {
                Debug.Log("END GAME BAD");
                die(0);
            }
        }
    }

    void DoEndGame()
    {
        Debug.Log("END GAME GOOD!");
        die(1);
    }  
}
