/*
 * Stores an editor-filled float array named yPosition, with no behaviour.
 */
using UnityEngine;

public class WordPositions : MonoBehaviour
{
    public float[] yPosition;
}
