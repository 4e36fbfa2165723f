/*
 * Sways this object 0.5 units to each side of its spawn x, with a random duration per leg, and
 * destroys it once y reaches 6.5.
 */
using UnityEngine;
using DG.Tweening;

public class StarsDestroer : MonoBehaviour {
	private float swingTime;
	private float startX;

	void Start () {
		swingTime = Random.Range(0.3f,0.9f);
		startX = transform.position.x;
		DoZigZagAnim();
	}

	void Update () {
		if(transform.position.y >= 6.5f) {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Dos the zig zag animation.
	/// </summary>
	private void DoZigZagAnim() {
		var rightX = startX + 0.5f;
		var leftX = startX - 0.5f;
		transform.DOMoveX(rightX, swingTime).SetEase(Ease.Linear).OnComplete(() => {
			// Finishing the left leg calls DoZigZagAnim again, so the sway loops until
			// destruction.
			transform.DOMoveX(leftX,swingTime).SetEase(Ease.Linear).OnComplete(DoZigZagAnim);
		});
	}
}
