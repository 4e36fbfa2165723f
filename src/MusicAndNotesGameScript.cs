using UnityEngine;
using System.Collections;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;

public class MusicAndNotesGameScript :  MainGameScript {
	/// <summary>
	/// The life hud.
	/// </summary>
	public LifeHUD lifeHUD;

	/// <summary>
	/// The good FX.
	/// </summary>
	public AudioClip goodFX;

	/// <summary>
	/// The bad FX.
	/// </summary>
	public AudioClip badFX;

	/// <summary>
	/// The note.
	/// </summary>
	public ObjectSequence Note;

	/// <summary>
	/// The numbers.
	/// </summary>
	public ObjectSequence[] Numbers;

	/// <summary>
	/// The index of the note.
	/// </summary>
	private int NoteIndex;

	/// <summary>
	/// The stars FX.
	/// </summary>
	public ParticleSystemCleaner StarsFX;

	/// <summary>
	/// The minimum x.
	/// </summary>
	public float minX;

	/// <summary>
	/// The max x.
	/// </summary>
	public float maxX;

	/// <summary>
	/// The minimum y.
	/// </summary>
	public float minY;

	/// <summary>
	/// The spawn position.
	/// </summary>
	private Vector3 spawnPosition;

	/// <summary>
	/// The number.
	/// </summary>
	public int Number;

	/// <summary>
	/// The manager.
	/// </summary>
	private SoundManager sManager;

	/// <summary>
	/// The good FX clip.
	/// </summary>
	private SoundClip goodFXClip;

	/// <summary>
	/// The bad FX clip.
	/// </summary>
	private SoundClip badFXClip;

	/// <summary>
	/// The maximum index of the good.
	/// </summary>
	public int maxGoodIndex;

	/// <summary>
	/// Determines if can click.
	/// </summary>
	private bool canClick = true;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		// Resetting first clears clips registered by a previous scene, so the three clips below
		// are the only ones this game adds.
		SoundManager.reset();
		sManager = SoundManager.getInstance();
		goodFXClip = sManager.addSound(goodFX,"SFX");
		badFXClip = sManager.addSound(badFX,"SFX");

		StartCoroutine(this.SpawnNote());
	}

	/// <summary>
	/// Spawns a note.
	/// </summary>
	/// <returns>The note.</returns>
	IEnumerator SpawnNote() {
		yield return new WaitForSeconds(0.5f);

		while(true) {
			// Notes start at minY with a random x in [minX, maxX); NotesDestroyer then moves them
			// upward.
			spawnPosition = new Vector3(Random.Range(minX,maxX),minY);
			ObjectSequence thisNote = Instantiate(Note, spawnPosition, Quaternion.identity);
			// Counts spawns so that every fourth note uses child 0; the other three use child 1,
			// the one that scores.
			maxGoodIndex ++;

			if(maxGoodIndex >= 4) {
				maxGoodIndex = 0;
				thisNote.setCurrentChildIndex(0);
			}
			else {
				thisNote.setCurrentChildIndex(1);
			}

			thisNote.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += ClickedNote;

			// The int overload of Random.Range excludes its upper bound, so this waits 0 or 1
			// second and never a fraction.
			yield return new WaitForSeconds(Random.Range(0,2));
		}
	}

	/// <summary>
	/// Clickeds the note.
	/// </summary>
	/// <param name="target">target note.</param>
	/// <param name="type">Type of mouse event.</param>
	private void ClickedNote(ObjectSequence target,MouseEventType type) {
		if(type == MouseEventType.CLICK && canClick) {
			// Only child 1 scores; clicking any other note costs a life.
			if(target.CurrentChildIndex == 1) {
				Debug.Log("Good!");
				sManager.Play(goodFXClip);
				Number ++;
				Destroy(target.gameObject);
				SetNumber();
				// canClick goes false before the delayed end, so clicks made in the 0.5 s wait can
				// neither score nor cost a life.
				if(IsOver()) {
					canClick = false;
					Invoke("DoEndGame",0.5f);
				}
				Instantiate(StarsFX,target.transform.position,Quaternion.identity);
			}
			else {
				sManager.Play(badFXClip);

				// The losing click leaves its note in place; only a click that still leaves lives
				// destroys it.
				if(lifeHUD.decreaseLifes() <= 0) {
					this.die(0);
				}
				else {
					Destroy(target.gameObject);
					Debug.Log("Bad!");
				}
			}
		}
	}

	/// <summary>
	/// Sets the number.
	/// </summary>
	private void SetNumber() {
		// Fills the two digit displays from left to right. For example, 25 sets Numbers[0] to 2
		// and Numbers[1] to 5.
		string num = Number.ToString();
		char[] digits = num.ToCharArray();

		if(Number >= 10) {
			for(int i = 0; i < num.Length; i++) {
				int n = int.Parse(digits[i].ToString());
				Numbers[i].setCurrentChildIndex(n);
			}
		}
		else {
			// Below 10 only the right digit is set, so Numbers[0] keeps whatever it already shows.
			Numbers[1].setCurrentChildIndex(Number);
		}
	}

	/// <summary>
	/// Dos the end game.
	/// </summary>
	private void DoEndGame() {
		Debug.Log("END GAME GOOD!");
		// Stops the spawning coroutine so no more notes appear after the win.
		StopAllCoroutines();
		this.die(1);
	}

	/// <summary>
	/// Determines if is over.
	/// </summary>
	/// <returns><c>true</c> if is over; otherwise, <c>false</c>.</returns>
	private bool IsOver() {
		// The player wins when the score reaches 31.
		return Number >= 31;
	}
	
}
