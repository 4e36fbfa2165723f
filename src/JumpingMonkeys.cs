/*
 * Runs a one-tap climbing game in which a spawned monkey patrols left and right until a click or
 * Space makes it spin upward and then drop with its collider live. Start registers the sound clips
 * and calls PutQ, which spawns a monkey and reopens input. Update starts the jump, and
 * MonkeyColliderEntered reacts to bananas and to landing on an object tagged monkey. A landing
 * cancels the fall tween, may move the camera, and calls PutQ again, while a fall that runs its
 * tween to the end costs a life. Passing camera height 32, losing the last life or taking the last
 * banana ends the game.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.GameUtil;
using UnityEngine;
using EduUtils.Sound;

public class JumpingMonkeys : MainGameScript
{
#region editor_fields

    [Header("Game controler")]
    public LifeHUD lifeHUD;

	/// <summary>
	/// First camera rise in world units; after the first landing above y 1 it is overwritten with
	/// half the height gained by each jump.
	/// </summary>
	public float cameraMoveUpAmmount = 4f;
	public float cameraMoveUpSpeed = 1f;
	public float monkeyMoveMinX = -8f;
	public float monkeyMoveMaxX = 9f;
	/// <summary>
	/// Passed to DOMoveX as the duration in seconds of one patrol leg, so a larger value moves the
	/// monkey slower.
	/// </summary>
	public float monkeyMoveSpeed = 2f;
	public float monkeyJumpDistance = 4f;
	/// <summary>
	/// Duration of the rise; the fall that follows takes 1.5 times as long.
	/// </summary>
	public float monkeyJumpSpeed = 0.5f;

	public AudioClip goodFX;
	public AudioClip clickFX;
	public AudioClip badFX;

	public ParticleSystemCleaner goodEffectPrefab;
	public GameObject monkeyPrefab;
	public Transform monkeySpwnPoint;
	public Transform cameraTransform;

	/// <summary>
	/// Cleared when a jump starts and set again only by PutQ, so a second jump cannot begin while a
	/// monkey is in the air.
	/// </summary>
	public bool canClick;

#endregion

    private GameObject currentMonkey;
    private float moveMonkeyX;
    private bool isEnd;
    private int bananasCollected;
	private bool firstTimeJump = true;
	/// <summary>
	/// Monkey y when the jump began, read on landing to size the camera move.
	/// </summary>
	private float monkeyJumpY;
	/// <summary>
	/// Raised before each spawn, so the first monkey draws at order 2 and each later one above
	/// those already resting.
	/// </summary>
	private int monkeySortingOrder = 1;
	
	private SoundManager sManager;
	private SoundClip goodFXClip;
	private SoundClip clickFXClip;
	private SoundClip badFXClip;

    // Use this for initialization
    void Start()
    {
		SoundManager.reset ();
		sManager = SoundManager.getInstance ();
		goodFXClip = sManager.addSound (goodFX, "SFX");
		clickFXClip = sManager.addSound (clickFX, "SFX");
		badFXClip = sManager.addSound (badFX, "SFX");

        PutQ();
    }

    private void PutQ()
    {
        SpawnMonkey();

        canClick = true;
    }

    private void SpawnMonkey()
    {
		// Each new monkey first heads to the minimum x, then MoveMonkey alternates between the two
		// ends.
		moveMonkeyX = monkeyMoveMinX;
        currentMonkey = Instantiate(monkeyPrefab, new Vector3(monkeySpwnPoint.position.x, monkeySpwnPoint.position.y, 0), Quaternion.identity);
		monkeySortingOrder++;
		// Only direct children are set, and each of them needs a SpriteRenderer.
		foreach (Transform t in currentMonkey.transform) {
			SpriteRenderer s = t.gameObject.GetComponent<SpriteRenderer> ();
			s.sortingOrder = monkeySortingOrder;
		}
        MoveMonkey();
    }

	void MoveMonkey()
	{
        // A missing monkey is replaced by spawning, which calls back here to start the patrol.
        if (currentMonkey == null)
        {
            SpawnMonkey();
            return;
        }
		currentMonkey.transform.DOMoveX (moveMonkeyX, monkeyMoveSpeed).SetEase(Ease.Linear).OnComplete (()=>{
			// moveMonkeyX only ever holds the minimum or maximum, so exact equality picks the
			// other end: with the defaults the legs go to -8, 9, -8 and so on; negating the x
			// scale mirrors the sprite, and y and z scale are forced to 1.
			moveMonkeyX = (moveMonkeyX == monkeyMoveMinX) ? monkeyMoveMaxX : monkeyMoveMinX;
			currentMonkey.transform.localScale = new Vector3 (-1 * currentMonkey.transform.localScale.x, 1f, 1f);
			MoveMonkey ();
		});
	}
		
	// Update is called once per frame
	void Update()
	{
        if (isEnd)
        {
            return;
        }

        if (!canClick)
        {
            return;
        }
		if (currentMonkey != null)
        {
			// Like the click, Space counts when pressed, not while held, so a held key does not make
			// the next monkey jump.
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
			{
				canClick = false;
				
				// Stops the patrol tween so its completion callback cannot restart movement in the
				// middle of the jump.
				currentMonkey.transform.DOKill ();
				float monkeyInitialY = currentMonkey.transform.position.y;

				currentMonkey.GetComponent<ObjectSequence> ().setCurrentChildIndex (0);

				sManager.Play (clickFXClip);

				monkeyJumpY = currentMonkey.transform.position.y;

				currentMonkey.transform.DORotate (new Vector3 (0, 0, -360f), monkeyJumpSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear);
				// With the defaults the monkey rises 4 units in 0.5 s while turning once; only at
				// the top are the collider and physics switched on, so contacts count only on the
				// way down.
				currentMonkey.transform.DOMoveY (currentMonkey.transform.position.y + monkeyJumpDistance, monkeyJumpSpeed).SetEase(Ease.OutQuad).OnComplete (()=>{
					currentMonkey.GetComponent<PolygonCollider2D> ().enabled = true;
					currentMonkey.GetComponent<Rigidbody2D> ().isKinematic = false;
					// A new ColliderEventSystem is added for each jump and unsubscribed on landing
					// or after a fall.
					ColliderEventSystem currentMonkeyColliderEventSystem = currentMonkey.AddComponent<ColliderEventSystem> ();
					currentMonkeyColliderEventSystem.ColliderEntered += MonkeyColliderEntered;

					currentMonkey.GetComponent<ObjectSequence> ().setCurrentChildIndex (2);

					// Drops to 4 below the starting y, taking 0.75 s with the defaults; a landing
					// calls DOKill, so this completion runs only when no object tagged monkey was
					// hit.
					currentMonkey.transform.DOMoveY (monkeyInitialY - 4f, monkeyJumpSpeed*1.5f).SetEase(Ease.InQuad).OnComplete (()=>{
						// A monkey that took the last banana falls after the game is won, at no cost.
						if (isEnd) return;
						Debug.Log ("MONKEY FELL");

                        sManager.Play(badFXClip);

                        // A result at or below zero takes the losing path and leaves the fallen
                        // monkey in place.
                        if (lifeHUD.decreaseLifes() <= 0)
                        {
                            isEnd = true;
                            Debug.Log ("END GAME BAD");
							die (0);
                            return;
                        }

                        currentMonkeyColliderEventSystem.ColliderEntered -= MonkeyColliderEntered;
                        Destroy(currentMonkey);
                        currentMonkey = null;
                        PutQ();
					});

				});
			}
		}

		
	}

    /// <summary>
    /// Bananas are counted and destroyed wherever the monkey touches them, and the handler stays
    /// attached, so one fall can collect several.
    /// </summary>
    void MonkeyColliderEntered(ColliderEventSystem eventTarget, Collider2D other)
    {
        if (other.tag == "lastBanana")
        {
            // Setting isEnd here keeps the landing branch from calling PutQ and the fall callback
            // from costing a life; the win itself comes from GoodEffectDone once the particle
            // effect reports done.
            isEnd = true;
            
            sManager.Play(goodFXClip);

            bananasCollected++;
            Instantiate(goodEffectPrefab, other.transform.position, Quaternion.identity).ParticleSystemDone += GoodEffectDone;
            Destroy(other.gameObject);
        }
        else if (other.tag == "banana")
        {
            sManager.Play(goodFXClip);

            bananasCollected++;
            Instantiate(goodEffectPrefab, other.transform.position, Quaternion.identity);
            Destroy(other.gameObject);
        }
        
        if(other.tag == "monkey")
        {
            // Detached first so later contacts of the resting monkey are ignored; DOKill then
            // cancels the fall tween and kinematic mode freezes the monkey as a platform.
            eventTarget.ColliderEntered -= MonkeyColliderEntered;

            currentMonkey.transform.DOKill();
            currentMonkey.GetComponent<Rigidbody2D>().isKinematic = true;

            currentMonkey.GetComponent<ObjectSequence>().setCurrentChildIndex(1);

            if (!isEnd)
            {
                // Landings at y 1 or lower leave the camera still and go straight to the next
                // monkey.
                if (currentMonkey.transform.position.y > 1)
                {
					if (firstTimeJump) {
						firstTimeJump = false;
					} else {
						// For a jump from y 2 that lands at y 5 the camera rises (5 - 2) * 0.5 =
						// 1.5; a landing below the start gives a negative amount and lowers it.
						cameraMoveUpAmmount = (currentMonkey.transform.position.y - monkeyJumpY) * 0.5f;
					}
                    
                    cameraTransform.DOMoveY(cameraTransform.position.y + cameraMoveUpAmmount, cameraMoveUpSpeed).SetEase(Ease.InOutQuad).OnComplete(()=>{
                        // Winning needs at least one banana once the camera passes 32; otherwise
                        // the bad sound plays and the loss follows a second later.
                        if (cameraTransform.position.y > 32)
                        {
                            isEnd = true;
							canClick = false;
                            if (bananasCollected <= 0)
                            {
								sManager.Play (badFXClip);
                                Debug.Log("TOP REACHED WITHOUT BANANA, END GAME BAD");
								// Invoke finds EndGameBad by name, so renaming that method breaks
								// this path.
								Invoke ("EndGameBad", 1f);
                                return;
                            }

                            Debug.Log("TOP REACHED WITH AT LEAST 1 BANANA, END GAME GOOD");
							die (1);
                            return;
                        }

                        PutQ();
                    });
                }
                else
                {
                    PutQ();
                }
            }
        }
    }

	//We call die from another function due to problems with physics2d since this code is called from there.
	void EndGameBad(){
		die (0);
	}

    /// <summary>
    /// Subscribed only to the effect spawned for the last banana, so this is the banana win path.
    /// </summary>
    void GoodEffectDone(ParticleSystemEvent target)
    {
        Debug.Log("END GAME GOOD");
		die (1);
    }
}
