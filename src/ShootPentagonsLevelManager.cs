/*
 * Plays the shooting levels in order. Each level is a fresh copy of a prefab, and the manager
 * listens to its events, turning sound codes into clips and a finished level into the next one.
 * The replay button rebuilds the current level from its prefab. After the last level the game ends
 * as won.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Sound;

public class ShootPentagonsLevelManager : MainGameScript
{

    public AudioClip goodFX;
    public AudioClip clickFX;
    public AudioClip popFX;

    public GameObject replayButton;

    public ShootPentagons[] levels;
    /// <summary>
    /// Index into levels of the level being played.
    /// </summary>
    public int currentLevelIndex;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip clickFXClip;
    private SoundClip popFXClip;

    private ShootPentagons currentLevel;

    void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(goodFX, "SFX");
        clickFXClip = sManager.addSound(clickFX, "SFX");
        popFXClip = sManager.addSound(popFX, "SFX");

        replayButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += ReplayLevel;

        showLevel();
    }

    private void ReplayLevel(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.Clicked)
        {
            sManager.Play(clickFXClip);

            showLevel();
        }
    }

    void showLevel()
    {
        // destroy current level if exist
        if (currentLevel != null)
        {
            Destroy(currentLevel.gameObject);
            currentLevel = null;
        }

        currentLevel = Instantiate<ShootPentagons>(levels[currentLevelIndex]);
        currentLevel.LevelDone += levelDone;
        currentLevel.DoSound += DoSound;
        currentLevel.gameObject.SetActive(true);
    }

    private void levelDone(int index)
    {
        // Only 1 advances; any other value rebuilds the same level.
        if (index == 1)
            currentLevelIndex++;

        if (currentLevelIndex < levels.Length)
            showLevel();
        else
        {
            Debug.Log("End game good!");
            die(1);
        }
    }

    /// <summary>
    /// Codes come from ShootPentagons: 0 hit, 1 level won, 2 shot; other values play nothing.
    /// </summary>
    private void DoSound(int soundType)
    {
        if (soundType == 0)
        {
            sManager.Play(popFXClip);
        }
        else if (soundType == 1)
        {
            sManager.Play(goodFXClip);
        }
        else if (soundType == 2)
        {
            sManager.Play(clickFXClip);
        }
    }
}
