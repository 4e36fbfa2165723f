/*
 * Exercises VestorMainGameScript and its VestorCotroller on a row of platforms built in code, each
 * with a trigger above it and a good or bad item. Build wires the character's body, feet and head
 * points, its layer masks and the Up control. Enter runs to a platform, reports the body entering
 * its trigger and counts the star effects found there. Tests cover running right to the Finish
 * platform, lives lost to bad items, jumping with the Up control, and the controller's events for
 * landing, head hits, stomps and resets.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class VestorMainGameScriptTests
    {
        /// <summary>
        /// These layers hold platforms, head-hit bricks, stompable enemies and the star effect; the
        /// controller gets them as masks, so Ground 8 becomes 1 &lt;&lt; 8 = 256.
        /// </summary>
        private const int Ground = 8, Brick = 9, Enemy = 10, Fx = 11;
        private VestorMainGameScript game;
        private VestorCotroller vestor;
        private Collider2D body;

        /// <summary>
        /// Platforms 4 wide from x 0, each with an item of its kind; the first is "first", the last "Finish".
        /// </summary>
        private void Build(int lives, params string[] kinds)
        {
            Scene.Begin(8);
            game = Scene.Add<VestorMainGameScript>("Game");
            // The character starts at (0, 1), above the first platform, whose top is at y 0.5.
            GameObject v = (vestor = game.character = Scene.Add<VestorCotroller>("Vestor", null, 0f, 1f)).gameObject;
            (body, vestor.rBody, vestor.anim, vestor.sRenderer) = (v.AddComponent<BoxCollider2D>(), v.AddComponent<Rigidbody2D>(), v.AddComponent<Animator>(), v.AddComponent<SpriteRenderer>());
            vestor.upArrow = Scene.Clickable("Up", null, 0f, -5f);
            (vestor.feet, vestor.head) = (Scene.Obj("Feet", v.transform, 0f, -0.5f).transform, Scene.Obj("Head", v.transform, 0f, 0.5f).transform);
            (vestor.groundLayer, vestor.breakableLayer, vestor.enemyLayer) = (1 << Ground, 1 << Brick, 1 << Enemy);
            game.Grounds = new GameObject[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                // Platform i is centred at x 4i and sized 4 by 1, so the platforms join edge to
                // edge; for example, i = 2 spans x 6 to 10.
                GameObject p = game.Grounds[i] = Scene.Clickable(i == 0 ? "first" : "platform" + i, null, 4f * i, 0f);
                (p.GetComponent<BoxCollider2D>().size, p.layer) = (new Vector2(4f, 1f), Ground);
                p.tag = i == kinds.Length - 1 ? "Finish" : "Untagged";
                // The trigger is created first, so it is child 0, which Trigger(i) relies on; it
                // sits one unit above the platform centre.
                Scene.Clickable("Trigger", p.transform, 0f, 1f).GetComponent<BoxCollider2D>().isTrigger = true;
                Scene.Obj("Sprite", p.transform);
                ObjectSequence items = Scene.Add<ObjectSequence>("Items", Scene.Obj("Item", p.transform).transform);
                foreach (string kind in new[] { "good", "bad" })
                {
                    Scene.Seq(kind, items.transform, 0, Enumerable.Range(0, 20).Select(n => kind + n).ToArray());
                }
                // Child 0 of the items holds the good variants and child 1 the bad ones.
                Scene.Listed(items).currentChildIndex = kinds[i] == "good" ? 0u : 1u;
            }
            (game.lifeHUD, game.goodFX, game.badFX) = (Scene.Lives(lives), Scene.Clip("good"), Scene.Clip("bad"));
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            // The collider on layer Fx lets Enter find star effects with an overlap query.
            game.StarsFX.gameObject.AddComponent<CircleCollider2D>().gameObject.layer = Fx;
            Host.Step();
        }

        private Collider2D Trigger(int i) => game.Grounds[i].transform.GetChild(0).GetComponent<Collider2D>();

        /// <summary>
        /// Runs on (a key held) to platform i's trigger and reports entering it; returns the stars found there.
        /// </summary>
        private int Enter(int i, int times = 1)
        {
            // This waits until the character's x reaches the platform centre, 4i.
            Assert.True(Scene.Play(() => vestor.transform.position.x >= 4f * i));
            Vector3 at = Trigger(i).transform.position;
            for (int t = 0; t < times; t++)
            {
                // Repeated entries let a test check that a platform is not counted twice.
                Assert.True(Host.Contact(body, Trigger(i)));
            }
            Host.Step();
            // Only star effects within 0.01 of the trigger, that is, placed at it, are counted.
            return Physics2D.OverlapCircleAll(at, 0.01f, 1 << Fx).Length;
        }

        [Fact]
        public void RunningRightOverTheItemsToTheFinishWins()
        {
            Build(3, "bad", "good", "bad", "good", "good");
            Host.KeyDown(KeyCode.D);
            Host.Step();
            Host.Step();
            // Two steps after D is pressed, the speed is 1 and scale x is -1 for facing right; 0.2
            // s later the speed has reached 10.
            Assert.Equal((1f, -1f), (vestor.rBody.velocity.x, vestor.transform.localScale.x));
            Host.Run(0.2f);
            Assert.Equal(10f, vestor.rBody.velocity.x, 3);
            // Platforms 1 to 3 hold good, bad and good items: a good item gives one star effect,
            // and a bad one gives none and costs a life, leaving 2 of 3.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { Enter(1), Enter(2), Enter(3) });
            Assert.Equal(2, Scene.LivesLeft(game.lifeHUD));
            // x 14.5 lies past the left edge of the Finish platform, which is at 14.
            Assert.True(Scene.Play(() => vestor.transform.position.x >= 14.5f));
            Assert.True(Host.Contact(body, game.Grounds[4].GetComponent<Collider2D>()));
            Scene.Ends(1);
        }

        [Fact]
        public void BadItemsCostALifeOnceButNotOnTheFirstPlatformAndTheLastLifeLoses()
        {
            Build(2, "bad", "bad", "bad", "good");
            Host.KeyDown(KeyCode.RightArrow);
            // The bad item on the first platform costs nothing.
            Enter(0);
            Assert.Equal(2, Scene.LivesLeft(game.lifeHUD));
            Collider2D entered = Trigger(1);
            // Entered twice, platform 1's bad item still costs only one life, and its trigger then
            // reports no further contact.
            Enter(1, 2);
            Assert.Equal(1, Scene.LivesLeft(game.lifeHUD));
            Assert.False(Host.Contact(body, entered));
            // Platform 2's bad item takes the last life, so the game ends with 0.
            Enter(2);
            Scene.Ends(0);
        }

        [Fact]
        public void TheUpControlJumpsLikeTheUpArrowAndItsReleaseLetsGoOfIt()
        {
            Build(3, "good", "good");
            int jumps = 0;
            vestor.JumpSound += () => jumps++;
            Host.Run(0.2f);
            // One press starts one jump, counted through JumpSound, with upward speed.
            Assert.True(Host.Press(vestor.upArrow));
            Host.Step();
            Assert.True(jumps == 1 && vestor.rBody.velocity.y > 0f);
            Host.Run(0.2f);
            // The control is pressed again in the air and then released; once back on the ground,
            // the count staying at 1 shows that the release ended the hold.
            Host.Press(vestor.upArrow);
            Host.Release(vestor.upArrow);
            Host.Step();
            vestor.ResetToGround();
            Host.Run(0.1f);
            Assert.Equal(1, jumps);
        }

        [Fact]
        public void TheControllerJumpsHitsWithItsHeadStompsAfterBlinkingAndResets()
        {
            Build(3, "good", "good");
            var seen = new List<string>();
            int stomps = 0;
            vestor.Landed += c => seen.Add("landed " + c.name);
            vestor.JumpSound += () => seen.Add("jump");
            vestor.HitBreakableWithHead += go => seen.Add("hit " + go.name);
            vestor.StompedEnemy += c => stomps++;
            // The brick sits above the head at y 3, and the snail sits at y 0.5, where the feet
            // start.
            Scene.Clickable("Brick", null, 0f, 3f).layer = Brick;
            Scene.Add<CircleCollider2D>("Snail", null, 0f, 0.5f).gameObject.layer = Enemy;
            Host.Run(0.2f);
            // No stomp is counted during the 1 s of immunity; once it ends, the sprite is fully
            // opaque and the snail is stomped.
            vestor.makeImune(1f);
            Host.Run(1f);
            Assert.True(vestor.grounded && vestor.isImune && stomps == 0);
            Host.Run(0.5f);
            Assert.True(!vestor.isImune && vestor.sRenderer.color.a == 1f && stomps > 0);
            Host.KeyDown(KeyCode.W);
            // The character jumps until its head is at y 2.3 or above; the brick hit is reported
            // one step after the jump.
            Assert.True(Scene.Play(() => vestor.head.position.y >= 2.3f));
            Host.Step();
            Assert.Equal(new[] { "jump" }, seen);
            Host.Step();
            Assert.Equal("hit Brick", seen[1]);
            Assert.False(vestor.grounded);
            // ResetToGround puts the character back at (0, 1), after which it lands on the first
            // platform.
            vestor.ResetToGround();
            Assert.Equal(new Vector3(0f, 1f, 0f), vestor.transform.position);
            Host.Step();
            Assert.Contains("landed first", seen);
            Host.KeyDown(KeyCode.LeftArrow);
            Host.Step();
            Host.Step();
            // Running left gives speed -1 and scale x 1.
            Assert.Equal((-1f, 1f), (vestor.rBody.velocity.x, vestor.transform.localScale.x));
            Assert.Empty(Host.Errors);
        }
    }
}
