/*
 * Holds the letter a couch child expects from the matching top tangle.
 */
using UnityEngine;

public class MisingLetterScript : MonoBehaviour {
	public string Letter;
}
