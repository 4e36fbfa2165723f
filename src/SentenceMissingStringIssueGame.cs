using UnityEngine;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using DG.Tweening;

public class SentenceMissingStringIssueGame : MainGameScript {
	/// <summary>
	/// The life hud.
	/// </summary>
	public LifeHUD lifeHud;

	/// <summary>
	/// The click FX.
	/// </summary>
	public AudioClip ClickFX;

	/// <summary>
	/// The good FX.
	/// </summary>
	public AudioClip GoodFX;

	/// <summary>
	/// The bad FX.
	/// </summary>
	public AudioClip BadFX;

	/// <summary>
	/// The missing strings.
	/// </summary>
	private SentenceBoxes MissingStrings;

	/// <summary>
	/// The stars FX.
	/// </summary>
	public ParticleSystemCleaner StarsFX;

	/// <summary>
	/// The text sequence.
	/// </summary>
	public ObjectSequence TextSequence;

	/// <summary>
	/// The button sequence.
	/// </summary>
	public ObjectSequence[] BtnSequence;

	/// <summary>
	/// The text random.
	/// </summary>
	private Randomizer TextRandom;

	/// <summary>
	/// Is the up button selected?
	/// </summary>
	private bool upSelected;

	/// <summary>
	/// Is the down button selected?
	/// </summary>
	private bool downSelected;

	/// <summary>
	/// The w string.
	/// </summary>
	private string wString;

	/// <summary>
	/// The button string.
	/// </summary>
	private string bString;

	/// <summary>
	/// The index of the target.
	/// </summary>
	private int targetIndex;

	/// <summary>
	/// The index of the button.
	/// </summary>
	private int btnIndex;

	/// <summary>
	/// The index of the current.
	/// </summary>
	public int CurrentIndex;

	/// <summary>
	/// The index of the last target.
	/// </summary>
	private int lastTargetIndex;

	/// <summary>
	/// The index of the last cadru target.
	/// </summary>
	private int lastCadruTargetIndex;

	/// <summary>
	/// The manager.
	/// </summary>
	private SoundManager sManager;

	/// <summary>
	/// The click FX clip.
	/// </summary>
	private SoundClip clickFXClip;

	/// <summary>
	/// The good FX clip.
	/// </summary>
	private SoundClip goodFXClip;

	/// <summary>
	/// The bad FX clip.
	/// </summary>
	private SoundClip badFXClip;

	public bool canClick = true;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		SoundManager.reset();
		sManager = SoundManager.getInstance();
		clickFXClip = sManager.addSound(ClickFX, "SFX");
		goodFXClip = sManager.addSound(GoodFX, "SFX");
		badFXClip = sManager.addSound(BadFX, "SFX");

		// Buttons are wired once here; the sentence boxes are wired in DoStart.
		foreach(ObjectSequence button in BtnSequence) {
			button.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += ButtonHasClicked;
		}

		// Picks the sentence shown in DoStart.
		TextRandom = new Randomizer(0,4,true);

		DoStart();
	}

	/// <summary>
	/// Dos the start.
	/// </summary>
	void DoStart() {
		TextSequence.setCurrentChildIndex(TextRandom.getRandom());

		// The chosen child must have a SentenceBoxes component, and each of its boxes a BoxString.
		MissingStrings = TextSequence.CurrentChild.GetComponent<SentenceBoxes>();

		foreach(var box in MissingStrings.MissingStrings) {
			box.GetOrAddComponent<MouseEventSystem>().MouseEvent += ClickCadru;
		}
	}

	/// <summary>
	/// Buttons has clicked.
	/// </summary>
	/// <param name="target">button target.</param>
	/// <param name="type">Type of mouse event.</param>
	void ButtonHasClicked(ObjectSequence target, MouseEventType type) {
		if(type == MouseEventType.CLICK && canClick) {
			// The button index is stored for DoCheck and for resetting its scale later.
			btnIndex = System.Array.IndexOf(BtnSequence, target);
			ButtonsTransform (btnIndex);
			sManager.Play(clickFXClip);
			// The child's GameObject name is the answer text, so renaming it in the scene changes
			// which box it matches.
			bString = BtnSequence[btnIndex].CurrentChild.name;
			downSelected = true;
			
			// A check runs only once both a button and a box have been chosen, in either order.
			if(upSelected) {
				DoCheck(wString, bString);
			}
		}
	}

	/// <summary>
	/// Clicks the cadru.
	/// </summary>
	/// <param name="target">cadru target.</param>
	/// <param name="type">Type of mouse event.</param>
	private void ClickCadru(GameObject target, MouseEventType type) {
		if(type == MouseEventType.CLICK && canClick) {
			targetIndex = System.Array.IndexOf(MissingStrings.MissingStrings, target);
			CadruTransform();
			sManager.Play(clickFXClip);
			BoxString word = MissingStrings.MissingStrings[targetIndex].GetComponent<BoxString>();
			wString = word.str;
			
			
			upSelected = true; 
			if(downSelected) {
				DoCheck(wString, bString);
			}
		}
	}

	/// <summary>
	/// Dos the check.
	/// </summary>
	/// <param name="wordString">Word string.</param>
	/// <param name="BtnString">Button string.</param>
	private void DoCheck(string wordString, string BtnString) {
		// Input is locked until the 0.3 s delay and the fade back finish and the result is known.
		canClick = false;
        BtnSequence[btnIndex].transform.parent.DOScale(1f,.3f).SetDelay(0.3f);
        MissingStrings.MissingStrings[targetIndex].GetComponent<SpriteRenderer>().DOColor(Color.white,0.3f).SetDelay(0.3f).OnComplete(() => {
			if(CheckStrings(wordString, BtnString)) {
				Debug.Log("Good!");
				sManager.Play(goodFXClip);
				Instantiate(StarsFX, MissingStrings.MissingStrings[targetIndex].transform.position, Quaternion.identity);
				// Removing the event component and shrinking the box to zero makes a solved box
				// unclickable.
				Destroy(MissingStrings.MissingStrings[targetIndex].GetComponent<MouseEventSystem>());
				MissingStrings.MissingStrings[targetIndex].transform.DOScale(0f,0f);
				upSelected = false;
				downSelected = false;
				canClick = true;
				CurrentIndex ++;
				// The game is won once the number of correct matches equals the number of boxes in
				// the sentence.
				if(CurrentIndex >= MissingStrings.MissingStrings.Length) {
					Debug.Log("END GAME GOOD!");
					canClick = false;
					Invoke("DoEnd",3f);
				}
			}
			else {
				sManager.Play(badFXClip);
				// A wrong pair clears both choices, so the player must pick a box and a button
				// again.
				upSelected = false;
				downSelected = false;
				canClick = true;
				Debug.Log("Bad!");
				if(lifeHud.decreaseLifes() <= 0) {
					this.die(0);
					return;
				}
			}
		});
	}

	/// <summary>
	/// Dos the end.
	/// </summary>
	private void DoEnd() {
		this.die(1);
	}

	/// <summary>
	/// Checks if the strings are identical.
	/// </summary>
	/// <returns><c>true</c>, if strings was checked, <c>false</c> otherwise.</returns>
	/// <param name="wordString">Word string.</param>
	/// <param name="BtnString">Button string.</param>
	private bool CheckStrings(string wordString, string BtnString) { 
		return wordString.Equals (BtnString);

	}

	/// <summary>
	/// Buttons the transform.
	/// </summary>
	/// <param name="targetIndex">Target index.</param>
	private void ButtonsTransform(int targetIndex) {
		BtnSequence[targetIndex].transform.parent.DOScale(1.1f,0.3f);
		// Returns the previously chosen button to normal size, so at most one button stays
		// enlarged.
		if(targetIndex != lastTargetIndex) {
			BtnSequence[lastTargetIndex].transform.parent.DOScale(1,0.3f);
		}
		lastTargetIndex = targetIndex;

	}

	/// <summary>
	/// Cadrus the transform.
	/// </summary>
	private void CadruTransform() {
		MissingStrings.MissingStrings[targetIndex].GetComponent<SpriteRenderer>().DOColor(Color.red,0.3f);
		// Turns the previously chosen box back to white, so at most one box stays red.
		if(targetIndex != lastCadruTargetIndex) {
			MissingStrings.MissingStrings[lastCadruTargetIndex].GetComponent<SpriteRenderer>().DOColor(Color.white,0.3f);
		}
		lastCadruTargetIndex = targetIndex;

	}
}
