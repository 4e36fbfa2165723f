/*
 * Records a cell's starting sequence frame and rotation, which MazeRunner.AllGoodPiecesFound
 * treats as the correct answer.
 */
using UnityEngine;

public class MazeCellController : MonoBehaviour
{
    public uint originalSequenceIndex;
    public Quaternion originalRotation;

	// Use this for initialization
	void Start ()
    {
        originalSequenceIndex = gameObject.GetComponent<EduUtils.Visual.ObjectSequence>().CurrentChildIndex;
        originalRotation = this.transform.rotation;
	}	
}
