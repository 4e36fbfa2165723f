/*
 * Runs the hedgehog game across levels. It registers three sound clips, makes one syllable
 * randomizer and spawns the level prefab at currentLevelIndex, subscribing to its events. The
 * stored syllable pair is handed to every spawned level, so replay rebuilds the level with the
 * same question, while a win clears the pair and moves to the next prefab. A wrong apple costs a
 * life. Running out of lives ends the game with die(0), and finishing the last level ends it with
 * die(1).
 */
using UnityEngine;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.GameUtil;

public class HedgehogFindSylabesLevelManager : MainGameScript {

    public LifeHUD lifeHUD;
    public AudioClip goodFX;
    public AudioClip clickFX;
    public AudioClip badFX;
    public GameObject replayButton;
    public HedgehogFindSylabes[] levels;
    private Randomizer rndSylabe;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip clickFXClip;
    private SoundClip badFXClip;

    public int currentLevelIndex;

    private HedgehogFindSylabes currentLevel;
    private int lastSylabeIndex = -1;
    private int goodSylabeIndex = -1;
    private int goodSylabeSequenceIndex = -1;

    void Start () {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        badFXClip = sManager.addSound(badFX, "SFX");

        // This one instance is assigned to every level that showLevel spawns.
        rndSylabe = new Randomizer (0, 3, true);

        replayButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += ReplayLevel;

        showLevel ();
    }

    /// <summary>
    /// Replay destroys and respawns the current level without clearing the stored pair, so the new
    /// instance shows the same syllable.
    /// </summary>
    private void ReplayLevel (GameObject target, MouseEventType type) {
        if (type == MouseEventType.onMouseUp) {
            sManager.Play(clickFXClip);

            showLevel();
        }
    }

    private void showLevel () {
        if (currentLevel != null) {
            Destroy(currentLevel.gameObject);

            currentLevel = null;
        }

        // The fields below are assigned right after Instantiate, before the instance's Start runs
        // PutQ and reads them.
        currentLevel = Instantiate (levels[currentLevelIndex]);

        currentLevel.LevelDone += levelDone;
        currentLevel.DoSound += DoSound;
        currentLevel.UpdateSylabeIndex += UpdateSylabeIndex;

        currentLevel.lastSylabeIndex = lastSylabeIndex;
        currentLevel.rndSylabe = rndSylabe;

        currentLevel.goodSylabeIndex = goodSylabeIndex;
        currentLevel.goodSylabeSequenceIndex = goodSylabeSequenceIndex;

        currentLevel.gameObject.SetActive(true);
    }

    private void UpdateSylabeIndex (int sylabeIndex, int sylabeSequenceIndex) {
        goodSylabeIndex = sylabeIndex;
        goodSylabeSequenceIndex = sylabeSequenceIndex;
    }

    /// <summary>
    /// Only index 1 advances the level. The syllable just used becomes lastSylabeIndex so the next
    /// level avoids it, and reaching levels.Length ends the game.
    /// </summary>
    private void levelDone (int index, int lastSylIndex) {
        lastSylabeIndex = lastSylIndex;

        if (index == 1) {
            currentLevelIndex ++;
        }

        if (currentLevelIndex < levels.Length) {
            showLevel();
        } else {
            Debug.Log ("End game good!");

            die (1);
        }
    }

    /// <summary>
    /// Case 0 plays the bad sound and removes a life, calling die(0) when the returned count is
    /// zero or less. Cases 1 and 2 only play sounds, and any other value does nothing.
    /// </summary>
    private void DoSound (int soundType) {
        switch (soundType) {
            case 0:
                sManager.Play(badFXClip);

                if (lifeHUD.decreaseLifes() <= 0) {
                    Debug.Log ("END GAME BAD");

                    die (0);
                }

                break;

            case 1:
                sManager.Play(goodFXClip);
                break;

            case 2:
                sManager.Play(clickFXClip);
                break;
        }
    }
}
