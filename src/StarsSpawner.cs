/*
 * After half a second, spawns a Star every half second, without end, at a random x between minX
 * and maxX at height minY.
 */
using UnityEngine;
using System.Collections;

public class StarsSpawner : MonoBehaviour {
	private Vector3 spawnPosition;
	public GameObject Star;
	public float minX;
	public float maxX;
	public float minY;

	void Start () {
		StartCoroutine(this.SpawnStarts());
	}


	IEnumerator SpawnStarts() {
		yield return new WaitForSeconds(0.5f);
		while(true) {
			spawnPosition = new Vector3(Random.Range(minX,maxX),minY);
			Instantiate(Star,spawnPosition,Quaternion.identity);
			yield return new WaitForSeconds(0.5f);
		}
	}
}
