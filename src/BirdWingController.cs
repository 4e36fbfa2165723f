/*
 * Each frame, aims this object at the mouse unless the cursor lies left of x -7.3.
 */
using UnityEngine;

public class BirdWingController : MonoBehaviour {
	private Vector3 mousePos;

	void Update () {

		mousePos =  Camera.main.ScreenToWorldPoint(Input.mousePosition);
		mousePos.z = 0;

		if(mousePos.x > -7.3f)
			transform.LookAt2D(mousePos);
		
	}
}
