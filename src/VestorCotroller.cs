/*
 * Drives a 2D platformer character from mapped arrow or WASD keys and an on-screen up button, all
 * merged into the pressed table. FixedUpdate reads that table each physics step for ground checks,
 * jumping, ramped horizontal movement and animation. It also probes above the head for breakable
 * objects and below the feet for enemies, reporting them through events. Init must run before
 * FixedUpdate, since it fills the pressed entries that FixedUpdate indexes.
 */
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class VestorCotroller : MonoBehaviour
{

    public Animator anim;
    public Rigidbody2D rBody;
    public Transform feet;
    public Transform head;
    public SpriteRenderer sRenderer;
    public GameObject upArrow;
    public float accelaration = 0.1f;
    public float moveSpeed = 10f;
    public float jumpForce = 400f;
    [ReadOnly]
    public bool grounded;
    [ReadOnly]
    public bool moving;
    public LayerMask groundLayer;
    public LayerMask breakableLayer;
    public LayerMask enemyLayer;
    public event UnityEngine.Events.UnityAction<GameObject> HitBreakableWithHead;
    public event UnityEngine.Events.UnityAction<Collider2D> StompedEnemy;
    public event UnityEngine.Events.UnityAction<Collider2D> Landed;
    public event UnityEngine.Events.UnityAction JumpSound;
    KeyboardEventSystem kBoard;
    /// <summary>
    /// Held state per logical key; A, W and D arrive already mapped to the arrow keys.
    /// </summary>
    Dictionary<KeyCode, bool> pressed = new Dictionary<KeyCode, bool>();
    private float moveAxis;
    public bool isImune = true;
    bool doLastBlink;
    bool firstInit = true;
    Vector3 lastGroundedPosition;
    bool mouseUsed;
    public void Init()
    {
        // Keyboard wiring runs once, since adding the keys to pressed a second time would throw on
        // duplicate keys; later calls only reset state.
        if (firstInit)
        {
            kBoard = gameObject.AddComponent<KeyboardEventSystem>();
            kBoard.addKey(KeyCode.RightArrow);
            kBoard.addKey(KeyCode.LeftArrow);
            kBoard.addKey(KeyCode.UpArrow);
            kBoard.addMap(KeyCode.A, KeyCode.LeftArrow);
            kBoard.addMap(KeyCode.W, KeyCode.UpArrow);
            kBoard.addMap(KeyCode.D, KeyCode.RightArrow);
            pressed.Add(KeyCode.LeftArrow, false);
            pressed.Add(KeyCode.RightArrow, false);
            pressed.Add(KeyCode.UpArrow, false);
            kBoard.KeyBoardEvent += KBoard_KeyBoardEvent;
            upArrow.GetOrAddComponent<MouseEventSystem>().MouseEvent += doUpArrowClick;
            firstInit = false;
        }
        // The only place the respawn point is recorded, so ResetToGround returns to where the last
        // Init happened.
        lastGroundedPosition = transform.position;
        pressed[KeyCode.LeftArrow] = false;
        pressed[KeyCode.RightArrow] = false;
        pressed[KeyCode.UpArrow] = false;
    }

    void doUpArrowClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.DOWN)
        {
            pressed[KeyCode.UpArrow] = true;
            // Marks the up press as coming from the mouse, so Update clears it on release without
            // touching a keyboard-held up.
            mouseUsed = true;
        }
    }

    void KBoard_KeyBoardEvent(KeyboardEventType keyboardEventType, KeyCode keyCode)
    {
        if (keyboardEventType == KeyboardEventType.DOWN)
            pressed[keyCode] = true;
        if (keyboardEventType == KeyboardEventType.UP)
            pressed[keyCode] = false;
    }

    //THIS IN UPDATE ONLY SHOULD CHECK FOR MOUSE BUTTON UP
    void Update()
    {
        // Releasing any of the three mouse buttons ends a mouse-started jump request.
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
        {
            if (mouseUsed)
            {
                mouseUsed = false;
                pressed[KeyCode.UpArrow] = false;
            }
        }
    }

    void FixedUpdate()
    {
        // A radius-0.3 circle at the feet on groundLayer, ignoring this object's own collider,
        // decides grounded.
        Collider2D[] groundColliders = Physics2D.OverlapCircleAll(feet.position, 0.3f, groundLayer);
        bool wasGrounded = grounded;
        grounded = false;
        foreach (Collider2D c in groundColliders)
        {
            if (c.gameObject != gameObject)
            {
                grounded = true;
                // Landed fires only on the step where grounded turns from false to true.
                if (!wasGrounded && Landed != null)
                    Landed(c);
                break;
            }
        }

        // XOR makes pressing both left and right count as not moving.
        moving = pressed[KeyCode.LeftArrow] ^ pressed[KeyCode.RightArrow];
        if (pressed[KeyCode.UpArrow])
        {
            if (grounded)
            {
                // The jump request is consumed only when grounded, so an up press held in the air
                // jumps on landing.
                pressed[KeyCode.UpArrow] = false;
                if (JumpSound != null) JumpSound();
                rBody.AddForce(new Vector2(0, jumpForce));
            }
        }

        if (moving)
        {
            // Speed ramps by accelaration per physics step: with 0.1 and moveSpeed 10, moveAxis
            // reaches 1 after ten steps for a velocity of 10. Reversing walks it back through
            // zero.
            moveAxis += pressed[KeyCode.RightArrow] ? accelaration : accelaration * -1;
            moveAxis = Mathf.Clamp(moveAxis, -1, 1);
            rBody.velocity = new Vector2(moveAxis * moveSpeed, rBody.velocity.y);
        }
        else
        {
            // Only the ramp resets; horizontal velocity is left to the physics.
            moveAxis = 0;
        }


        doAnim();

        // Raises HitBreakableWithHead through a coroutine for every breakable under the head on
        // each physics step that they overlap.
        Collider2D[] breakableCollider = Physics2D.OverlapCircleAll(head.position, 0.2f, breakableLayer);
        foreach (Collider2D c in breakableCollider)
        {
            StartCoroutine(delayedBreak(c.gameObject));
        }

        // Enemy contacts at the feet, radius 0.4, are reported only while not immune.
        if (!isImune)
        {
            Collider2D[] enemyCollider = Physics2D.OverlapCircleAll(feet.position, 0.4f, enemyLayer);
            foreach (Collider2D c in enemyCollider)
            {
                if (StompedEnemy != null)
                    StompedEnemy(c);
            }
        }
    }

    public void makeImune(float imuneDuration)
    {
        StartCoroutine(doImune(imuneDuration));
    }

    /// <summary>
    /// Blinks every 0.2 s; once the duration elapses, doBlink ends immunity on the next tick that
    /// sets alpha back to 1, so the sprite ends fully opaque.
    /// </summary>
    private IEnumerator doImune(float imuneDuration = 1f)
    {
        isImune = true;
        doLastBlink = false;
        InvokeRepeating("doBlink", 0, 0.2f);
        yield return new WaitForSeconds(imuneDuration);
        doLastBlink = true;
    }

    private void doBlink()
    {
        Color c = sRenderer.color;
        // Toggles alpha: 0.5 becomes 1, any other value becomes 0.5.
        c.a = c.a == 0.5f ? 1 : 0.5f;
        sRenderer.color = c;

        if (c.a == 1 && doLastBlink)
        {
            isImune = false;
            CancelInvoke("doBlink");
        }
    }

    private IEnumerator delayedBreak(GameObject breakable)
    {
        // Waits one physics step before raising the event.
        yield return new WaitForFixedUpdate();
        if (HitBreakableWithHead != null)
            HitBreakableWithHead(breakable);
    }

    private void doAnim()
    {
        if (moving)
        {
            Vector3 v = transform.localScale;
            // Moving right or at zero velocity sets scale.x to -1, and moving left sets it to 1.
            v.x = rBody.velocity.x >= 0 ? -1 : 1;
            transform.localScale = v;
        }

        // In the air the jumping clip wins even while moving.
        if (moving && grounded)
            anim.Play("walking_vestisor", 0);
        else if (!grounded)
            anim.Play("jumping_vestisor", 0);
        else
            anim.Play("idle_vestisor", 0);
    }

    public void ResetToGround()
    {
        rBody.position = lastGroundedPosition;
    }
}
