using UnityEngine;
using EduUtils.Interface;
using EduUtils.Events;
using System.Collections.Generic;
using EduUtils.Visual;
using EduUtils.Utils;
using DG.Tweening;
using UnityEngine.SceneManagement;
using EduUtils.Sound;

/// <summary>
/// Player launches planes at a grid that moves left; groups of three or more of the same kind pop
/// and fill the progress bar.
/// </summary>
public class BirdLaunchinPlanes : MainGameScript
{
	/// <summary>
	/// Player launch velocity.
	/// </summary>
	public float launchVelocity = 500f; 

	/// <summary>
	/// The distance from plane to target planes to delete along.
	/// </summary>
	public float nearbyPlanesRadius = 5f;

	/// <summary>
	/// The good FX.
	/// </summary>
	public AudioClip goodFX;

	/// <summary>
	/// The click FX.
	/// </summary>
	public AudioClip clickFX;

	/// <summary>
	/// The pop FX.
	/// </summary>
	public AudioClip popFX;


	/// <summary>
	/// The good effect prefab.
	/// </summary>
	public ParticleSystemCleaner goodEffectPrefab;

	/// <summary>
	/// The poof effect prefab.
	/// </summary>
	public ParticleSystemCleaner poofEffectPrefab;

	/// <summary>
	/// The progress bar fill.
	/// </summary>
	public Transform progressBarFill; 

	/// <summary>
	/// The plane prefab.
	/// </summary>
	public GameObject planePrefab;

	/// <summary>
	/// The first spawn points.
	/// </summary>
	public Transform[] firstSpawnPoints;

	/// <summary>
	/// The second spawn points.
	/// </summary>
	public Transform[] secondSpawnPoints;

	/// <summary>
	/// The static planes.
	/// </summary>
	public ObjectSequence[] staticPlanes;

	/// <summary>
	/// The plane spawn point.
	/// </summary>
	public Transform planeSpawnPoint; 

	/// <summary>
	/// The launch target.
	/// </summary>
	public Transform launchTarget;

	/// <summary>
	/// Can player click?
	/// </summary>
	public bool canClick;

	/// <summary>
	/// The current plane.
	/// </summary>
	private GameObject currentPlane;

	/// <summary>
	/// The static planes list.
	/// </summary>
	private List<ObjectSequence> staticPlanesList;

	/// <summary>
	/// The same planes as launched plane.
	/// </summary>
	private List<ObjectSequence> samePlanesAsLaunchedPlane;

	/// <summary>
	/// The new row index.
	/// </summary>
	private int newRowIndex;

	/// <summary>
	/// player needs this amount of same planes in row to win
	/// </summary>
	public int planesNeededForWin = 50;

	/// <summary>
	/// Row move amount (X axsis only).
	/// </summary>
	public float rowMoveAmountX = -1.5f;

	/// <summary>
	/// The row move speed.
	/// </summary>
	public float rowMoveSpeed = 0.5f;

	/// <summary>
	/// The row spawn time.
	/// </summary>
	public float rowMoveTime = 20f;

	/// <summary>
	/// The progress bar fill amount.
	/// </summary>
	private float progressBarFillAmount;

	/// <summary>
	/// Determines if is end.
	/// </summary>
	private bool isEnd;

	/// <summary>
	/// The sound manager.
	/// </summary>
	private SoundManager sManager;

	/// <summary>
	/// The good FX clip.
	/// </summary>
	private SoundClip goodFXClip;

	/// <summary>
	/// The click FX clip.
	/// </summary>
	private SoundClip clickFXClip;

	/// <summary>
	/// The pop FX clip.
	/// </summary>
	private SoundClip popFXClip;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		SoundManager.reset();
		sManager = SoundManager.getInstance();
		goodFXClip = sManager.addSound(goodFX,"SFX");
		clickFXClip = sManager.addSound(clickFX,"SFX");
		popFXClip = sManager.addSound(popFX,"SFX");

		// Each popped plane adds this much to the bar. For example, 50 planes needed gives 0.02
		// per plane.
		progressBarFillAmount = 1f / planesNeededForWin;

		staticPlanesList = new List<ObjectSequence>();
		foreach (var plane in staticPlanes) {
			staticPlanesList.Add(plane);
		}
		// Every rowMoveTime seconds a new row is added and every row shifts left.
		InvokeRepeating("SpawnNewPlanes", rowMoveTime, rowMoveTime); 


		PutQ ();
	}

	/// <summary>
	/// Spawns the new planes.
	/// </summary>
	private void SpawnNewPlanes ()
	{
		// If a launch is still in progress, the row advance is postponed: the timer restarts and
		// tries again 1 s later.
		if (!canClick) {
			CancelInvoke();
			InvokeRepeating("SpawnNewPlanes", 1, rowMoveTime);
			return;
		}

		// Alternates between the two sets of spawn points, so new rows are offset from one
		// another.
		var spawnPoints = newRowIndex == 0 ? firstSpawnPoints : secondSpawnPoints;
		newRowIndex = newRowIndex == 0 ? 1 : 0;

		for(int i = 0; i < spawnPoints.Length; i++) {
			GameObject plane = Instantiate(planePrefab, spawnPoints[i].position, Quaternion.identity);
			// New row planes are set up the same way as a plane that has just landed: kinematic,
			// mirrored and a trigger.
			plane.GetComponent<Rigidbody2D>().isKinematic = true;
			plane.transform.localScale = new Vector3(-1, 1, 1);
			plane.GetComponent<CircleCollider2D>().isTrigger = true;
			ObjectSequence sequence = plane.GetComponent<ObjectSequence>();
			sequence.setCurrentChildIndex(Random.Range(0,sequence.children.Length));
			staticPlanesList.Add(sequence);
		}

		canClick = false;


		// Destroyed planes remain in the list as null entries and are skipped here.
		foreach (var plane in staticPlanesList) {
			if(plane == null) continue;
			plane.transform.DOMoveX(plane.transform.position.x + rowMoveAmountX, rowMoveSpeed).SetEase(Ease.InOutQuad);
		}

		// Input returns only after the shift finishes, and only if no plane has passed the loss
		// line.
		Invoke("CanClick", rowMoveSpeed);
	}

	/// <summary>
	/// Cans the click.
	/// </summary>
	void CanClick() {
		if(CheckEndGameBad()) {
			CancelInvoke();
			isEnd = true;
			EndGame(0);
			return;
		}

		canClick = true;

	}

	/// <summary>
	/// Ends the game.
	/// </summary>
	/// <param name="index">Index.</param>
	private void EndGame(int index) {
		if(index == 0) {
			Debug.Log ("END GAME BAD");
			this.die(0);
		}
		else {
			Debug.Log ("END GAME GOOD");
			this.die(1);
		}

	}

	/// <summary>
	/// Checks if it is end game.
	/// </summary>
	/// <returns><c>true</c>, if end game bad was checked, <c>false</c> otherwise.</returns>
	private bool CheckEndGameBad() {
		foreach (var plane in staticPlanesList) {
			if(plane == null) continue;
			// The game is lost once any plane reaches x = -4.5 or further left.
			if(plane.transform.position.x <= -4.5f) {
				return true;
			}	
		}

		return false;
	}

	/// <summary>
	/// Puts the queue.
	/// </summary>
	private void PutQ() {
		// A plane is spawned before input is unlocked, so a launch always has a plane ready.
		SpawnPlane (); 
		canClick = true;
	}

	/// <summary>
	/// Spawns the plane.
	/// </summary>
	private void SpawnPlane ()
	{
		// The waiting plane is parented to the spawn point so it follows the launcher's rotation
		// until it is fired.
		currentPlane = Instantiate (planePrefab, planeSpawnPoint.position, Quaternion.identity);
		currentPlane.transform.parent = planeSpawnPoint;
		currentPlane.transform.rotation = planeSpawnPoint.parent.rotation;
		ObjectSequence planeSequence = currentPlane.GetComponent<ObjectSequence>();
		planeSequence.setCurrentChildIndex(Random.Range(0,planeSequence.children.Length)); 
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		if (isEnd)
			return;

		if (!canClick)
			return;

		
		// Pressing Space counts as well as clicking; canClick drops right away, so each plane
		// launches only once, and a held Space does not launch the next one.
		if ((Input.GetMouseButtonDown (0) || Input.GetKeyDown (KeyCode.Space)) ) {
			canClick = false;
			LaunchPlane ();
		}
		
	}

	/// <summary>
	/// Launchs the plane.
	/// </summary>
	private void LaunchPlane() {

		if (currentPlane == null) {
			SpawnPlane ();
		}
		sManager.Play(clickFXClip);
		// The plane is detached before launch, so the launcher's movement no longer affects it.
		currentPlane.transform.parent = null;
		currentPlane.AddComponent<ColliderEventSystem> ().TriggerEntered += PlaneColliderEntered;
		currentPlane.GetComponent<ColliderEventSystem> ().ColliderEntered += WallHit;
		Geom.launchObj(currentPlane, currentPlane.transform.position, launchTarget.position, launchVelocity);
	}

	/// <summary>
	/// Walls the hit.
	/// </summary>
	/// <param name="eventTarget">Event target.</param>
	/// <param name="other">Other.</param>
	private void WallHit(ColliderEventSystem eventTarget, Collider2D other) {
		if (isEnd)
			return;

		if (other.tag == "wall") {
			// Mirrors the z rotation when the plane hits a wall, so its nose points along the
			// bounce.
			eventTarget.transform.eulerAngles = new Vector3 (eventTarget.transform.eulerAngles.x, eventTarget.transform.eulerAngles.y, -1 * (eventTarget.transform.eulerAngles.z));
		}
	}
	/// <summary>
	/// Planes the collider entered.
	/// </summary>
	/// <param name="eventTarget">Event target.</param>
	/// <param name="other">Other.</param>
	private void PlaneColliderEntered(ColliderEventSystem eventTarget, Collider2D other) {
		if (isEnd)
			return;

		if (other.tag == "plane") {
			// Handlers are removed first so later contacts during setup cannot trigger a second
			// landing.
			eventTarget.TriggerEntered -= PlaneColliderEntered;
			eventTarget.ColliderEntered -= WallHit;
			Rigidbody2D thisPlane = eventTarget.gameObject.GetComponent<Rigidbody2D> ();
			thisPlane.velocity = Vector2.zero;
			thisPlane.angularVelocity = 0f;
			thisPlane.isKinematic = true;

			eventTarget.transform.rotation = Quaternion.identity;
			eventTarget.transform.localScale = new Vector3 (-1, 1, 1);
			eventTarget.gameObject.GetComponent<CircleCollider2D>().isTrigger = true;

			CheckSamePlanesNearby ();
			// Destroys only the event component; the landed plane stays in the grid.
			Destroy(eventTarget);
		}
	}

	/// <summary>
	/// Checks the same planes nearby.
	/// </summary>
	private void CheckSamePlanesNearby() {
		samePlanesAsLaunchedPlane = new List<ObjectSequence>();
		ObjectSequence plane = currentPlane.GetComponent<ObjectSequence> ();
		// The landed plane joins the grid list, so it counts toward future matches and the loss
		// line.
		staticPlanesList.Add(plane);
		samePlanesAsLaunchedPlane.Add(plane);
		samePlanesAsLaunchedPlane = GetSamePlanes (samePlanesAsLaunchedPlane, plane);
		// The bar's current x scale is the running progress, from 0 to 1.
		float progress = progressBarFill.localScale.x;
		if (samePlanesAsLaunchedPlane.Count >= 3) {
			sManager.Play(popFXClip);
			foreach (var p in samePlanesAsLaunchedPlane) {
				if(staticPlanesList.Contains(p))
					staticPlanesList.Remove(p);
				Instantiate (poofEffectPrefab, p.transform.position, Quaternion.identity); //play poof effect
				Destroy (p.gameObject);
				progress += progressBarFillAmount;

			}
			// 0.99 allows for float rounding when summing steps. For example, fifty steps of 0.02
			// can land just under 1.
			if (progress >= 0.99f) { //show good effect
				CancelInvoke();
				isEnd = true;
				canClick = false;
				sManager.Play(goodFXClip);
				progressBarFill.localScale = Vector3.one;
				var effect = Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity);
				effect.ParticleSystemDone  += GoodEffectDone;
				return;	
			}
			progressBarFill.localScale =  new Vector3(progress,1,1);
		} 

		// A landed plane that did not pop can itself cross the loss line.
		if (CheckEndGameBad ()) {
			CancelInvoke();
			canClick = false;
			isEnd = true;
			EndGame(0);
			return;
		} 

		PutQ ();
	}

	/// <summary>
	/// Goods the effect done.
	/// </summary>
	/// <param name="target">Target.</param>
	private void GoodEffectDone(ParticleSystemEvent target) {
		EndGame(1);
	}

	/// <summary>
	/// Gets the same planes.
	/// </summary>
	/// <returns>The same planes.</returns>
	/// <param name="samePlanesAsLaunchedPlane">Same planes as launched plane.</param>
	/// <param name="plane">Plane.</param>
	private List<ObjectSequence> GetSamePlanes(List<ObjectSequence> samePlanesAsLaunchedPlane,ObjectSequence plane)
	{
		List<ObjectSequence> targetPlanes = new List<ObjectSequence> ();
		// Searches again from each newly matched plane, so a chain of same-kind planes, each
		// within the radius of the next, all count as one group.
		var colliders = Physics2D.OverlapCircleAll(plane.transform.position, nearbyPlanesRadius);
		foreach(Collider2D col in colliders)
		{
			// Skips colliders identified by name; every other collider in range must have an
			// ObjectSequence.
			if(col.name.Contains("Wall") || col.name.Contains("CloseButton"))
				continue;
			var p = col.gameObject.GetComponent<ObjectSequence> ();
			// The shared list prevents a plane from being added or revisited twice, which ends the
			// recursion.
			if(!samePlanesAsLaunchedPlane.Contains(p) && plane.CurrentChildIndex == p.CurrentChildIndex)
			{
				samePlanesAsLaunchedPlane.Add (p);
				targetPlanes.Add (p);
			}
		}
		foreach (var p in targetPlanes) {
			samePlanesAsLaunchedPlane = GetSamePlanes (samePlanesAsLaunchedPlane, p);
		}

		return samePlanesAsLaunchedPlane;
	}
}
