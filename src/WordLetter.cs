/*
 * Holds the letter string that SimpleWordSequence compares across bushes.
 */
using UnityEngine;

public class WordLetter : MonoBehaviour {

    public string Letter;

}
