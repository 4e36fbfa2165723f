/*
 * Holds one integer index on a GameObject for other scripts.
 */
using UnityEngine;

public class SentenceIndex : MonoBehaviour {
  
    public int index;
}
