/*
 * Runs one shooting level: the hippo aims at the mouse and fires a bullet on a click or Space,
 * then waits out a cooldown before the next shot. Pentagons on frame 0 are the targets to clear. A
 * bullet destroys frame 0 and frame 1 pentagons and leaves higher frames untouched. Each good
 * pentagon that is hit or falls lowers the count; at zero the level plays a celebration and raises
 * LevelDone with 1. Sounds are requested through DoSound: 0 for a hit, 1 for the level end, 2 for
 * a shot.
 */
using UnityEngine;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.MathUtil;
using UnityEngine.Events;

public class ShootPentagons : MonoBehaviour {
    public float bulletVelocity = 500f;

    public ParticleSystemCleaner goodEffectPrefab;
    public ParticleSystemCleaner poofEffectPrefab;

    public GameObject bulletPrefab;

    public Transform hipoTransform;

    public ObjectSequence hipoHead;

    public float bulletCooldown = 0.3f;

    public ObjectSequence[] pentagons;

    public Transform bulletLaunchPoint;
    public Transform bulletLaunchTarget;

    public bool canClick;

    [HideInInspector]
    public int goodPentagons;

    /// <summary>
    /// Seconds left before the next shot is allowed.
    /// </summary>
    private float bulletCooldownContor;

    private Vector3 mousePos;

    public event UnityAction<int> LevelDone;

    private bool isEndLevel;

    public event UnityAction<int> DoSound;

    private void Start() {
        foreach(ObjectSequence p in pentagons) {
            // Frames 2 and above are neither counted nor given a hit handler.
            if (p.CurrentChildIndex >= 2)
                continue;

            if (p.CurrentChildIndex == 0)
                goodPentagons++;

            p.gameObject.AddComponent<ColliderEventSystem>().ColliderEntered += PentagonColliderEntered;
        }

        canClick = true;
    }

    private void PentagonColliderEntered(ColliderEventSystem eventTarget, Collider2D other) {
        if (other.tag == "bullet") {
            // Unsubscribing first keeps a second bullet in the same pentagon from counting it
            // again.
            eventTarget.ColliderEntered -= PentagonColliderEntered;

            if (eventTarget.gameObject.GetComponent<ObjectSequence>().CurrentChildIndex == 0) {
                RemoveGoodPentagons();
            }

            if (DoSound != null)
                DoSound(0);

            Instantiate(poofEffectPrefab, eventTarget.transform.position, Quaternion.identity);
            Destroy(eventTarget.gameObject);
        }
    }

    void Update() {
        // Once the level is won, aiming and shooting stop.
        if (isEndLevel)
            return;

        // aim towards mouse position
        mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0;

        // lock the looking in a certain zone
        if (mousePos.x > -5f)
            hipoTransform.LookAt2D(mousePos);

        // check if we can click and shoot
        if (canClick) {
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space)) {
                // canClick stays false until the cooldown below runs out; with the default 0.3,
                // the next shot is allowed about 0.3 seconds later.
                canClick = false;

                bulletCooldownContor = bulletCooldown;

                if (DoSound != null)
                    DoSound(2);

                GameObject bullet = Instantiate(bulletPrefab, bulletLaunchPoint.position, Quaternion.identity);

                // Parented to the level, so it is destroyed along with the level when the manager
                // replaces it.
                bullet.transform.parent = transform;

                // launch bullet
                Geom.launchObj(bullet, bullet.transform.position, bulletLaunchTarget.position, bulletVelocity);
            }
        }
        else if (bulletCooldownContor > 0f) {
            bulletCooldownContor -= Time.deltaTime;

            if (bulletCooldownContor <= 0) {
                canClick = true;
            }
        }
    }

    /// <summary>
    /// The level ends once, when the good count reaches zero; the level-done event fires only after
    /// the celebration particles finish.
    /// </summary>
    public void RemoveGoodPentagons() {
        goodPentagons--;

        if (goodPentagons <= 0 && !isEndLevel) {
            isEndLevel = true;

            hipoHead.setCurrentChildIndex(1);

            if (DoSound != null)
                DoSound(1);

            Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity).ParticleSystemDone += GoodEffectDone;
        }
    }

    private void GoodEffectDone(ParticleSystemEvent target) {
        // Runs when the celebration particles report done; 1 tells the manager to move to the next
        // level.
        Debug.Log("CHANGE LEVEL");

        if (LevelDone != null)
            LevelDone(1);
    }
}
