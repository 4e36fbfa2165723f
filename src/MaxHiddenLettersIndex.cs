/*
 * Holds one integer, maxIndex, for other scripts to read.
 */
using UnityEngine;

public class MaxHiddenLettersIndex : MonoBehaviour {

    public int maxIndex;
}
