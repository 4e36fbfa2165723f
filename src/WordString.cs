/*
 * Holds one string, wString, on a GameObject for other scripts.
 */
using UnityEngine;

public class WordString : MonoBehaviour {

    public string wString;
}
