using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class ComputationTests
    {
        [Fact]
        public void HalfASecondInTheBallIsPushedDownToASideAndBouncesAtItsSpeed()
        {
            Scene.Begin(2);
            // The ball comes into a scene that has run for a second.
            Host.Run(1f);
            Computation ball = Scene.Add<Computation>("Ball");
            ball.speed = 2f;
            Rigidbody2D body = ball.gameObject.AddComponent<Rigidbody2D>();
            Collider2D ballCollider = ball.gameObject.AddComponent<CircleCollider2D>();
            Collider2D paddle = Scene.Clickable("Paddle", null, 0f, -4f).GetComponent<Collider2D>();
            paddle.gameObject.AddComponent<Rigidbody2D>().velocity = new Vector2(0f, 3f);
            Host.Run(0.48f);
            Assert.Equal(Vector2.zero, body.velocity);
            Host.Run(0.04f);
            // A force of (±20, -15) * 0.5 (the time since Start) * speed over one 0.02 s step.
            Assert.Equal(0.4f, Mathf.Abs(body.velocity.x), 3);
            Assert.Equal(-0.3f, body.velocity.y, 3);
            Vector3 before = ball.transform.position;
            Host.Run(1f);
            Assert.Equal(-0.3f, ball.transform.position.y - before.y, 3);
            Vector2 v = body.velocity;
            Assert.True(Host.Contact(ballCollider, paddle));
            // Vertical part halved and bent by a third of the paddle's, the speed kept at speed.
            Vector2 bent = new Vector2(v.x, v.y / 2f + 1f).normalized * 2f;
            Assert.Equal(bent.x, body.velocity.x, 4);
            Assert.Equal(bent.y, body.velocity.y, 4);
            Assert.Equal(2f, body.velocity.magnitude, 4);
            // A wall without a body bends nothing.
            v = body.velocity;
            Assert.True(Host.Contact(ballCollider, Scene.Clickable("Wall", null, 5f).GetComponent<Collider2D>()));
            Assert.Equal(new Vector2(v.x, v.y / 2f).normalized * 2f, body.velocity);
            Assert.Empty(Host.Errors);
        }
    }
}
