/*
 * Runs the TrapTheMouse levels in order, one instance at a time, and turns their events into
 * sounds and lost lives. A won level moves on to the next index after levelDelay seconds. An
 * escape costs a life and creates the same level again, or calls die(0) when no lives remain. Once
 * every level is done, addNextLevel calls die(1).
 */
using EduUtils.Interface;
using EduUtils.Sound;
using EduUtils.Events;
using UnityEngine;
using DG.Tweening;
using EduUtils.Visual;
using EduUtils.GameUtil;
public class TrapTheMouseLevelManager : MainGameScript{
	public TrapTheMouse[] levels;
	public AudioClip clickFX;
	public AudioClip goodFX;
	public AudioClip badFX;
	public float levelDelay = 1f;
	public LifeHUD lifeHud;
	[ReadOnly]
	public bool canClick = true;
	[ReadOnly]
	public TrapTheMouse currentLevel;
	public int currentLevelIndex;
	private SoundManager sManager;
	private SoundClip clickFXClip;
	private SoundClip goodFXClip;
	private SoundClip badFXClip;
	void Start(){
		SoundManager.reset();
		sManager = SoundManager.getInstance();
		clickFXClip = sManager.addSound(clickFX,"SFX");
		goodFXClip = sManager.addSound(goodFX,"SFX");
		badFXClip = sManager.addSound(badFX,"SFX");
		addNextLevel();
	}
	void addNextLevel(){
		if(currentLevelIndex >= levels.Length){
			Debug.Log("End game good!");
			die (1);
			return;
		}
		if(currentLevel != null){
			Destroy(currentLevel.gameObject);
		}
		// The old instance is destroyed and a new copy of the prefab is made, so a replayed level
		// starts from the prefab's grid.
		currentLevel = Instantiate(levels[currentLevelIndex]);
		currentLevel.gameObject.SetActive(true);
		currentLevel.TrapTheMouseLevelDone+=levelDone;
		currentLevel.DoSound+=DoSound;
		canClick = true;
	}
	
	void levelDone(int index){
		canClick = false;
		if(index == 1){
			Debug.Log("LEVEL DONE");
			currentLevelIndex++;
			// Invoke looks the method up by name, so renaming addNextLevel breaks these calls
			// without a compile error.
			Invoke("addNextLevel",levelDelay);
		}
		else{
			Debug.Log("MOUSE ESCAPED, RELOAD LEVEL");
			if(lifeHud.decreaseLifes() > 0){
				Invoke("addNextLevel",levelDelay);
			}
			else{
				Debug.Log("end game bad");
				die (0);
			}
		}
	}
	
	/// <summary>
	/// Codes 1 and 0 play the good and bad clips, and any other code plays the click.
	/// </summary>
	private void DoSound(int soundType){
		if(soundType == 1){
			sManager.Play(goodFXClip);
		}
		else if (soundType == 0){
			sManager.Play(badFXClip);
		}
		else{
			sManager.Play(clickFXClip);
		}
	}
}
