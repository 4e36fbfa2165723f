/*
 * Lists the clickable blank boxes of one sentence, for the missing-word game.
 */
using UnityEngine;

public class SentenceBoxes : MonoBehaviour {
	public GameObject[] MissingStrings;
}
