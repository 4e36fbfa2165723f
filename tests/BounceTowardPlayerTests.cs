/*
 * Checks that BounceTowardPlayer moves the ball at constant speed and flips its direction at the
 * screen edges and on touching a trigger collider, sampling the sign of each frame's step.
 */
using System;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class BounceTowardPlayerTests
    {
        private BounceTowardPlayer ball;

        /// <summary>
        /// Runs a frame; the signs of the ball's move in x and y.
        /// </summary>
        private (int, int) Move()
        {
            Vector3 from = ball.transform.position;
            Host.Step();
            Vector3 by = ball.transform.position - from;
            // Speed is 5, so every frame must move exactly 5 × FrameTime, whatever the direction.
            Assert.Equal(5f * Host.FrameTime, by.magnitude, 4);
            return (Math.Sign(by.x), Math.Sign(by.y));
        }

        [Fact]
        public void TheBallTurnsBackAtTheScreenEdgesAndOnAnyTriggerContact()
        {
            Scene.Begin();
            Scene.Add<Camera>("Camera").tag = "MainCamera";
            ball = Scene.Add<BounceTowardPlayer>("Ball");
            ball.speed = 5f;
            Collider2D body = ball.gameObject.AddComponent<CircleCollider2D>();
            BoxCollider2D player = Scene.Clickable("Player", null, 0f, -4f).GetComponent<BoxCollider2D>();
            player.isTrigger = true;
            Host.Step();
            // The ball starts heading up and right.
            Assert.Equal((1, 1), Move());
            Assert.True(Host.RunUntil(() => ball.transform.position.y > 5f));
            // Once past y 5 (the top edge for this camera) only the vertical sign flips.
            Assert.Equal((1, -1), Move());
            // Past x 20/3 (the right edge), the horizontal sign flips as well.
            Assert.True(Host.RunUntil(() => ball.transform.position.x > 20f / 3f));
            Assert.Equal((-1, -1), Move());
            Assert.Equal((-1, -1), Move());
            // The trigger player at y -4 is reached while moving down-left, and that contact turns
            // both signs back to up-right.
            Assert.True(Host.Contact(body, player));
            Assert.Equal((1, 1), Move());
            Assert.Empty(Host.Errors);
        }
    }
}
