/*
 * Moves the object diagonally at speed units per second, reflecting each axis at the camera's
 * visible edges and reversing fully on any trigger entry. The static bounds are shared by all
 * instances and set by each Start.
 */
using UnityEngine;

using EduUtils.Events;

public class BounceTowardPlayer : MonoBehaviour {
    public float speed;

    private Vector2 direction;
    public static Vector2 bottomLeft;
    public static Vector2 topRight;
    
    void Start () {
        bottomLeft = Camera.main.ScreenToWorldPoint(Vector2.zero);

        topRight = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
        
        direction = Vector2.one.normalized;
        gameObject.GetOrAddComponent<ColliderEventSystem>().TriggerEntered += BallTriggerEntered;
    }
    
    private void BallTriggerEntered(ColliderEventSystem eventTarget, Collider2D other){
        direction = -direction;
    }

    void Update () {
        transform.Translate(direction * speed * Time.deltaTime);
        // Checking direction too stops an object already past an edge from flipping back every
        // frame.
        if(transform.position.y < bottomLeft.y && direction.y < 0 || transform.position.y > topRight.y && direction.y > 0){
            direction.y = -direction.y;
        }

        if(transform.position.x < bottomLeft.x & direction.x <0 ||  transform.position.x > topRight.x && direction.x > 0){
            direction.x = -direction.x;
        }
    }
}
