using UnityEngine;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Events;

using EduUtils.Visual;

/// <summary>
/// Pushes a ball diagonally downward after a short delay, then keeps a steady speed after each
/// bounce.
/// </summary>
public class Computation : MonoBehaviour {
    public float speed;
    private Rigidbody2D rb2d;
    private float startTime;
	// Use this for initialization
	void Start () {
        rb2d = GetComponent<Rigidbody2D>();
        startTime = Time.time;
        Invoke("DoStart", 0.5f);
    }


    public void DoStart()
    {
        

        GoBall();

    }
    void GoBall()
    {
        // The int overload of Random.Range gives 0 or 1, a coin flip for left or right.
        float rand = Random.Range(0, 2);
        if (rand < 1)
        {
            // The push grows with the time since Start, the 0.5 s delay; with speed 2 it is
            // (20, -15) times 1, so (20, -15).
            rb2d.AddForce(new Vector2(20, -15f) * (Time.time - startTime) * speed);
        }
        else
        {
            rb2d.AddForce(new Vector2(-20, -15f) * (Time.time - startTime) * speed);
        }
    }
    void OnCollisionEnter2D(Collision2D coll)
    {
       
            Vector2 vel;

            vel.x = rb2d.velocity.x;
            // The other body's vertical velocity bends the bounce (a wall without a body bends
            // nothing); the result is normalized, so speed stays at speed whatever the contact.
            Rigidbody2D other = coll.collider.attachedRigidbody;
            vel.y = (rb2d.velocity.y / 2) + ((other != null ? other.velocity.y : 0f) / 3);
            rb2d.velocity = vel.normalized * speed;
        
    }

	
}
