using UnityEngine;
using DG.Tweening;

/// <summary>
/// Drives one note upward, shaking it, and removes it near the top of the screen.
/// </summary>
public class NotesDestroyer : MonoBehaviour {
	private float moveTime;

	void Start () {
		// Each note gets its own travel time of 5 to 8 seconds, so notes rise at different speeds.
		moveTime = Random.Range(5f,8f);
		MoveThisNote();
	}

	/// <summary>
	/// Moves the this note.
	/// </summary>
	private void MoveThisNote() {
		transform.DOMoveY(7, moveTime);
		transform.DOShakeRotation(moveTime,25,2,90f,true);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		// The tween target is y = 7, so this threshold is reached before the tween ends and
		// removes the note.
		if(transform.position.y >= 6.5f) {
			Destroy(this.gameObject);
		}
	}

}
