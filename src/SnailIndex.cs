/*
 * Holds one string, simbol, on a GameObject for other scripts.
 */
using UnityEngine;

public class SnailIndex : MonoBehaviour {
  
    public string simbol;
}
