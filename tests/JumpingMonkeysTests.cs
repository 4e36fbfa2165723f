/*
 * Plays a monkey-stacking game in which Space drops the current monkey onto the stack while the
 * camera climbs, and contacts are made by hand through Host.Contact. Build sets up the spawn point
 * under the camera, a monkey prefab, a base monkey at the origin and a banana whose x and tag each
 * test can choose. Jump waits until clicks open, presses Space, and reports contact with each
 * listed object once the monkey comes within 3 units. Climb keeps jumping onto the last monkey
 * until the game ends or clicks stay closed.
 */
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class JumpingMonkeysTests
    {
        /// <summary>
        /// These fields are static because Build sets them and the tests read them afterwards.
        /// Unity's == turns a destroyed banana into null here.
        /// </summary>
        private static GameObject baseMonkey;

        private static GameObject banana;

        /// <summary>Monkeys 3 tall, jumping 8, spawn at x 0, 1 below the camera, over a base monkey at 0; a banana at y 5.</summary>
        private static JumpingMonkeys Build(float bananaX = 0f, string bananaTag = "banana")
        {
            Scene.Begin(4);
            JumpingMonkeys game = Scene.Add<JumpingMonkeys>("Game");
            game.lifeHUD = Scene.Lives(3);
            game.monkeyJumpDistance = 8f;
            game.cameraTransform = Scene.Obj("Camera").transform;
            game.monkeySpwnPoint = Scene.Obj("SpawnPoint", game.cameraTransform, 0f, -1f).transform;
            // The prefab starts on child 1, "Sit", of its three frames.
            GameObject prefab = Scene.Seq("Monkey", null, 1, "Jump", "Sit", "Fall").gameObject;
            foreach (Transform frame in prefab.transform)
            {
                frame.gameObject.AddComponent<SpriteRenderer>();
            }
            // The collider starts off; Jump waits for it to be turned on before it checks distance
            // or reports contact.
            prefab.AddComponent<PolygonCollider2D>().enabled = false;
            prefab.AddComponent<Rigidbody2D>().isKinematic = true;
            prefab.tag = "monkey";
            game.monkeyPrefab = Host.MakePrefab(prefab);
            // The base monkey carries the same "monkey" tag as spawned monkeys, so the first
            // landing is treated like any other.
            baseMonkey = Scene.Clickable("BaseMonkey");
            baseMonkey.tag = "monkey";
            banana = Scene.Clickable("Banana", null, bananaX, 5f);
            banana.tag = bananaTag;
            game.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            game.goodFX = game.clickFX = game.badFX = Scene.Clip("fx");
            Host.Step();
            return game;
        }

        private static GameObject Current(JumpingMonkeys game) =>
            Scene.Field<GameObject>(game, "currentMonkey");

        /// <summary>Jumps the monkey once it may (it comes over the stack) and reports its contact with each of touches it comes near.</summary>
        private static GameObject Jump(JumpingMonkeys game, params GameObject[] touches)
        {
            Assert.True(Scene.Play(() => game.canClick));
            GameObject monkey = Current(game);
            Collider2D body = monkey.GetComponent<Collider2D>();
            Host.PressKey(KeyCode.Space);
            foreach (GameObject other in touches)
            {
                // This waits at most 2 s per object, so a monkey that never gets near fails the
                // assert.
                Assert.True(Scene.Play(() => body.enabled && Vector3.Distance(monkey.transform.position, other.transform.position) <= 3f, 2f));
                Assert.True(Host.Contact(body, other.GetComponent<Collider2D>()));
            }
            return monkey;
        }

        /// <summary>Stacks monkeys on top until the game ends.</summary>
        private static void Climb(JumpingMonkeys game, GameObject top)
        {
            // Play returning false, with clicks never opening again, also ends the loop, as a
            // final result does.
            while (Scene.Play(() => game.canClick) && Scene.Result == null)
            {
                top = Jump(game, top);
            }
        }

        [Fact]
        public void StackedMonkeysLiftTheCameraToTheTopWithABanana()
        {
            JumpingMonkeys game = Build();
            // The first jump reports the banana and then the base monkey, and later monkeys stack
            // on that one.
            Climb(game, Jump(game, banana, baseMonkey));
            Scene.Ends(1);
            Assert.True(game.cameraTransform.position.y > 32f && banana == null);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
        }

        [Fact]
        public void TheTopWithoutABananaLoses()
        {
            // The banana sits at x 6, away from the stack at x 0, so the stack never reaches it.
            JumpingMonkeys game = Build(6f);
            Climb(game, baseMonkey);
            Scene.Ends(0);
            Assert.True(game.cameraTransform.position.y > 32f && banana != null);
        }

        [Fact]
        public void TheLastBananaWinsAfterItsEffectAndItsMonkeysFallCostsNothing()
        {
            // With the "lastBanana" tag, the result is still null one step after the catch. Then
            // it becomes a win, and 2 more seconds leave all 3 lives.
            JumpingMonkeys game = Build(0f, "lastBanana");
            Jump(game, banana);
            Host.Step();
            Assert.True(Scene.Result == null && banana == null);
            Scene.Ends(1);
            Host.Run(2f);
            Assert.Equal((1, 3), (Scene.Result, Scene.LivesLeft(game.lifeHUD)));
        }

        [Fact]
        public void AJumpOnNothingCostsALifeAndBringsANewMonkeyTillTheLastLife()
        {
            JumpingMonkeys game = Build();
            for (int left = 2; left >= 0; left--)
            {
                // The test waits until the monkey has swung past x -4, well away from the base
                // monkey at 0, so the jump lands on nothing.
                Assert.True(Scene.Play(() => game.canClick && Current(game).transform.position.x < -4f));
                GameObject monkey = Jump(game);
                // The test waits at most 3 s for the missed monkey to be destroyed.
                Scene.Play(() => monkey == null, 3f);
                Assert.Equal(left, Scene.LivesLeft(game.lifeHUD));
            }
            Scene.Ends(0);
        }
    }
}
