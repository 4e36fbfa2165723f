/*
 * Holds the word that a sentence box compares with a chosen button's name.
 */
using UnityEngine;

public class BoxString : MonoBehaviour {
	public string str;
}
