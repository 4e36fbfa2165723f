/*
 * Runs a matching round: each couch slot shows a randomly chosen child that carries a missing
 * letter, and the player pairs a top tangle with a couch placeholder in either order. When both
 * sides are picked, CheckForGoodAnswer compares the couch child's letter with the name of the top
 * tangle's shown child. A match flies a copy into the placeholder; a mismatch spawns a bad tangle
 * and costs a life. Clicks stay locked after each check until ReturnHead runs, either after a good
 * placement or when something enters the Head trigger. Once every slot is filled, the exit tweens
 * start, and DoNext either ends the game or resets the top tangles and builds a new round.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EduUtils.Interface;
using DG.Tweening;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.GameUtil;

public class MisingLetterGameMainScript : MainGameScript {

	public AudioClip clickFX;
	public AudioClip goodFX;
	public AudioClip badFX;
	public LifeHUD lifeHud;
	public ObjectSequence[] Couch;
	public GameObject Cadru;
	public ParticleSystemCleaner StarsFX;
	public GameObject tangle;
	public ObjectSequence[] TanglesSequence;
	public ObjectSequence BadTanglePrefab;
	private ObjectSequence TangleInstance;
	public ObjectSequence Head;
	public Transform SpawnPosition;
	private List<int> UsedNames = new List<int>();
	private Randomizer CouchNameRandom;
	private int couchIndex;
	/// <summary>
	/// Placeholders, indexed like Couch: each is the first child of that slot's shown child, and
	/// its parent holds the MisingLetterScript used to check the answer.
	/// </summary>
	private GameObject[] CouchTangles;
	public bool canClick = true;
	/// <summary>
	/// clickedUp and clickedDown record which side has a pending pick, so the second click of a
	/// pair triggers the check whichever side it is on; both are cleared after a good placement and
	/// after a wrong answer that leaves lives.
	/// </summary>
	private bool clickedUp = false;
	private bool clickedDown = false;
	private int upTargetIndex;
	private int downTargetIndex;
	/// <summary>
	/// Captured once in Start so RessetAllTangles can move the top tangles back after a round.
	/// </summary>
	private Vector3[] TanglesInitPositions;
	/// <summary>
	/// Incremented once per completed round and compared against ToAsk in CreateInstance.
	/// </summary>
	[ReadOnly]
	public int Asked;
	public int ToAsk;
	private SoundManager sManager;
	private SoundClip clickFXClip;
	private SoundClip goodFXClip;
	private SoundClip badFXClip;
	
	public struct Letter
	{
		public string letter;
	}
	private List<Letter> usedLetter = new List<Letter>();
	public bool isEquals = true;
	/// <summary>
	/// Gets one entry per correct placement; when its count reaches Couch.Length the round is
	/// complete. DoStart clears it.
	/// </summary>
	private List<int> UsedIndexes = new List<int>();
	private int lastTargetIndex = 0;
	private int lastDownTargetIndex = 0;

	void Start () {
		SoundManager.reset();
		sManager = SoundManager.getInstance();
		clickFXClip = sManager.addSound(clickFX,"SFX");
		goodFXClip = sManager.addSound(goodFX,"SFX");
		badFXClip = sManager.addSound(badFX,"SFX");
		CouchNameRandom = new Randomizer (0, 8, true);
		TanglesInitPositions = new Vector3[TanglesSequence.Length];
		CouchTangles = new GameObject[Couch.Length];
		foreach(ObjectSequence tangleSequence in TanglesSequence){
			// Top tangles are hooked once here, while the couch placeholders are looked up again
			// and hooked in every DoStart.
			tangleSequence.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += UpTangleClicked;
		}
		for(int i=0;i<TanglesSequence.Length;i++){
			TanglesInitPositions[i] = TanglesSequence[i].transform.position;
		}
		
		// Any collider entering the Head trigger is destroyed, and the head returns through
		// ReturnHead, which also reopens clicks.
		Head.gameObject.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += TangleHitTheHead;
		DoStart ();
	}
	/// <summary>
	/// Hooking must come after BuildGoodGame, because that is where CouchTangles gets the current
	/// round's placeholders.
	/// </summary>
	void DoStart(){
		UsedIndexes.Clear ();
		BuildGoodGame ();
		foreach(GameObject couchTangle in CouchTangles){
			couchTangle.GetOrAddComponent<MouseEventSystem>().MouseEvent+= CouchTangleClicked;
		}
	}
	
	void BuildGoodGame(){
		usedLetter.Clear();
		for (int i = 0; i < Couch.Length; i++) {
			// The random value picks which child of the slot is shown, which fixes both the letter
			// to match and the placeholder object.
			couchIndex = CouchNameRandom.getRandom();
			Couch [i].setCurrentChildIndex (couchIndex);
			MisingLetterScript missingLetter = Couch [i].CurrentChild.GetComponent<MisingLetterScript>();
			Letter chosenLetter = new Letter() { letter = missingLetter.Letter };
			UsedNames.Add (couchIndex);
			usedLetter.Add(chosenLetter);
			CouchTangles[i]=Couch [i].CurrentChild.transform.GetChild(0).gameObject;
		}
		// Restarts every tween tagged with these ids, including their delays, and leaves the delay
		// values unchanged.
		DOTween.Restart("movein",true,-1);
		DOTween.Restart("move-in",true,-1);
	}
	private void TangleHitTheHead(ColliderEventSystem eventTarget, Collider2D other){
		Destroy (other.gameObject);
		Head.setCurrentChildIndex(2);
		Head.transform.DOMoveY(0.5f,0.1f);
		StartCoroutine(ReturnHead());
	}
	/// <summary>
	/// After a check, this is the only place that sets canClick back to true.
	/// </summary>
	IEnumerator ReturnHead(){
		yield return new WaitForSeconds(1f);
		Head.setCurrentChildIndex(0);
		Head.transform.DOMoveY(0.76f,0.05f);
		canClick = true;
	}
	
	private void UpTangleClicked(ObjectSequence target, MouseEventType type){
		if(type == MouseEventType.Up && canClick){
			for (int i = 0; i < TanglesSequence.Length; i++) {
				// Shrinks every top tangle back to size 1 so only the new pick stays enlarged.
				TanglesSequence [i].transform.DOScale (1f, 0.01f);
			}
			upTargetIndex = Array.IndexOf(TanglesSequence,target);
			UpTangleTransform (upTargetIndex);
			clickedUp = true;
			sManager.Play(clickFXClip);
			if (clickedDown) {
				CheckForGoodAnswer (upTargetIndex, downTargetIndex);
			}
		}
	}
	private void CouchTangleClicked(GameObject target, MouseEventType type){
		if(type == MouseEventType.Up && canClick){
			downTargetIndex = Array.IndexOf(CouchTangles,target);
			DownTangleTransform (downTargetIndex);
			clickedDown = true;
			sManager.Play(clickFXClip);
			if (clickedUp) {
				CheckForGoodAnswer (upTargetIndex, downTargetIndex);
			}
		}
	}
	
	/// <summary>
	/// Locks clicks at once and reads both strings, then decides only after the placeholder's 0.2 s
	/// scale back to 1 finishes.
	/// </summary>
	private void CheckForGoodAnswer(int upTargetIndex, int downTargetIndex){
		lastTargetIndex = 0;
		lastDownTargetIndex = 0;
		canClick = false;
		MisingLetterScript missingLetter = CouchTangles [downTargetIndex].transform.parent.GetComponent<MisingLetterScript>();
		string downString = missingLetter.Letter;
		// The top side's answer is the name of its shown child, and it must match the couch
		// child's Letter exactly, since string.Equals compares ordinally and case-sensitively.
		string upString = TanglesSequence [upTargetIndex].CurrentChild.name;
		CouchTangles [downTargetIndex].transform.DOScale (1f, 0.2f).OnComplete(()=>{
			
			for (int i = 0; i < TanglesSequence.Length; i++) {
				TanglesSequence [i].transform.DOScale (1f, 0.01f);
			}
			if(downString.Equals(upString)){
				isEquals = true;
			} else {
				isEquals = false;
			}
			if(isEquals){
				// The copy starts at the chosen top tangle and shows the same child, so the tile
				// that flies in looks like the pick.
				GameObject placedTangle = Instantiate(tangle, TanglesSequence[upTargetIndex].transform.position, Quaternion.identity);
				placedTangle.GetComponent<ObjectSequence>().setCurrentChildIndex(TanglesSequence[upTargetIndex].CurrentChildIndex);
				
				Head.setCurrentChildIndex(1);
				placedTangle.transform.DOMove (CouchTangles [downTargetIndex].transform.position, 0.1f).OnComplete(()=>
				{
					// Reparenting makes the tile part of the couch slot, and hiding the
					// placeholder keeps it from being clicked again.
					placedTangle.transform.parent = CouchTangles [downTargetIndex].transform.parent;
					placedTangle.transform.DOScale (0.76f, 0.3f);
					CouchTangles [downTargetIndex].SetActive (false);
					UsedIndexes.Add (upTargetIndex);
					clickedDown = false;
					clickedUp = false;
					Instantiate (StarsFX, Vector3.zero, Quaternion.identity);
					Debug.Log ("Good!");
					sManager.Play(goodFXClip);
					StartCoroutine(ReturnHead());
					// Example: with three couch slots, the third correct placement brings the
					// count to 3, so Asked goes up and the exit tweens play.
					if (UsedIndexes.Count >= Couch.Length) {
						Asked++;
						DOTween.Restart("moveout",true,-1);
						DOTween.Restart("move-out",true,-1);
					}
				});
			} else {
				// The bad tangle shows the same child as the wrong pick; clicks stay locked until
				// a collider reaches the Head trigger.
				TangleInstance = Instantiate(BadTanglePrefab,SpawnPosition.position, Quaternion.identity);
				TangleInstance.setCurrentChildIndex(TanglesSequence[upTargetIndex].CurrentChildIndex);
				Debug.Log ("Bad");
				// On the last life the game ends here, and the pick flags are left set.
				if (lifeHud.decreaseLifes() <= 0) {
					die (0);
					return;
				}
				else{
					sManager.Play(badFXClip);
				}
				clickedDown = false;
				clickedUp = false;
			}
		});
	}
	/// <summary>
	/// Waits 0.2 s, then calls die(1) once Asked reaches ToAsk, or otherwise prepares a new round.
	/// </summary>
	public void DoNext(){
		StartCoroutine(CreateInstance());
	}
	IEnumerator CreateInstance(){
		yield return new WaitForSeconds(0.2f);
		if (Asked >= ToAsk) {
			canClick = false;
			// Cancels pending invokes and coroutines on this component before die(1).
			CancelInvoke ();
			StopAllCoroutines ();
			Debug.Log ("END GAME GOOD!");
			die (1);
		} else {
			RessetAllTangles ();
		}
	}
	/// <summary>
	/// Undoes what the round changed on the top tangles (position, scale, collider and parent),
	/// then builds the next round.
	/// </summary>
	private void RessetAllTangles(){
		for (int i = 0; i < TanglesSequence.Length; i++) {
			TanglesSequence [i].transform.position = TanglesInitPositions[i];
			TanglesSequence [i].transform.DOScale (1f, 0f);
			TanglesSequence [i].GetComponent<CircleCollider2D>().enabled = true;
			TanglesSequence [i].transform.parent = Cadru.transform;
		}
		DoStart ();
	}
	
	/// <summary>
	/// The 1.08 scale marks the pick; the next up click or CheckForGoodAnswer shrinks it back to 1.
	/// </summary>
	private void UpTangleTransform(int targetIndex){
		TanglesSequence [targetIndex].transform.DOScale (1.08f, 0.3f);
		lastTargetIndex = targetIndex;
	}

	
	private void DownTangleTransform(int targetIndex){
		CouchTangles [targetIndex].transform.DOScale (1.08f, 0.3f);
		lastDownTargetIndex = targetIndex;
	}
}
