/*
 * Plays a series of MazeRunner levels and handles their sounds, lives and ending. showLevel
 * replaces the current level instance with a new copy of levels[currentLevelIndex] and subscribes
 * to its events. A failed level is rebuilt at the same index with the holes saved through
 * UpdateMissingPieces, while a solved one moves to the next index. Wrong answers reported through
 * DoSound cost a life, and the game ends with die(0) when lives run out or with die(1) after the
 * last level.
 */
using UnityEngine;
using System.Collections.Generic;
using EduUtils.Events;
using DG.Tweening;
using EduUtils.Interface;
using EduUtils.GameUtil;
using EduUtils.Sound;

public class MazeRunnerLevelManager : MainGameScript
{
    public LifeHUD lifeHUD;
    public MazeRunner[] levels;
    public int currentLevelIndex;

    public AudioClip goodFX;
    public AudioClip clickFX;
    public AudioClip badFX;

    public GameObject replayButton;

    /// <summary>
    /// Holes of the current level, kept so that a retry or replay rebuilds the same puzzle; null
    /// means the next level picks new ones.
    /// </summary>
    private List<int> missingPieces;

    SoundManager sManager;

    SoundClip goodFXClip = null;
    SoundClip clickFXClip = null;
    SoundClip badFXClip = null;

    private MazeRunner currentLevel;

	// Use this for initialization
	void Start ()
    {
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        this.goodFXClip = this.sManager.addSound(this.goodFX, "SFX");
        this.clickFXClip = this.sManager.addSound(this.clickFX, "SFX");
        this.badFXClip = this.sManager.addSound(this.badFX, "SFX");

        this.replayButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += this.ReplayLevel;

        this.showLevel();
	}

    private void ReplayLevel(GameObject target, MouseEventType type)
    {
        if(type == MouseEventType.CLICK)
        {
            this.sManager.Play(this.clickFXClip);
            this.showLevel();
        }
    }

    void showLevel()
    {
        if (this.currentLevel != null)
        {
            // Destroying the old instance first means only one level exists at a time.
            Destroy(this.currentLevel.gameObject);
            this.currentLevel = null;
        }

        currentLevel = Instantiate(levels[this.currentLevelIndex]);
        currentLevel.LevelDone += levelDone;
        currentLevel.DoSound += this.DoSound;
        currentLevel.UpdateMissingPieces += this.UpdateMissingPieces;
        // Set right after Instantiate, before the level's Start runs, so Start can decide whether
        // to reuse the holes.
        currentLevel.missingPieces = this.missingPieces;
        currentLevel.gameObject.SetActive(true);
    }

    void UpdateMissingPieces(List<int> missPieces)
    {
        if(missPieces == null)
        {
            missingPieces = null;
        }
        else
        {
            // Copies the values so the saved holes stay valid after the level that sent them is
            // destroyed.
            missingPieces = new List<int>();
            foreach (int i in missPieces)
            {
                missingPieces.Add(i);
            }
        }
    }

    void levelDone(int index)
    {
        // 1 advances to the next level; 0 keeps the index, so the same level is shown again.
        if(index == 1)
        {
            this.currentLevelIndex++;
        }

        if(currentLevelIndex < levels.Length)
        {
            showLevel();
        }
        else
        {
            Debug.Log("End game good!");
            
            this.die(1);
        }
    }

    void DoSound(int soundType)
    {
        // 0 is a wrong answer and costs a life, 1 is a correct answer, and 2 is a placed piece.
        if(soundType == 0)
        {
            this.sManager.Play(this.badFXClip);
            if(this.lifeHUD.decreaseLifes() <= 0)
            {
                Debug.Log("END GAME BAD");

                this.die(0);
            }
        }
        else if(soundType == 1)
        {
            this.sManager.Play(this.goodFXClip);
        }
        else if(soundType == 2)
        {
            this.sManager.Play(this.clickFXClip);
        }
    }
}
