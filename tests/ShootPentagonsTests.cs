/*
 * Tests for the pentagon shooter build a camera, a level manager with a replay button and two
 * level prefabs. They read the manager's private currentLevel through Scene.Field. Shoot presses
 * Space, makes the newest bullet under the level touch a chosen pentagon, and waits out a
 * 0.4-second cooldown. In each level, pentagons 0 and 1 start good, 2 bad and 3 plain, and only 1
 * carries a PentagonController pointing back to its level. The tests cover winning both levels,
 * firing by key or mouse, aiming, and what bad, plain and fallen pentagons do, including replay.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class ShootPentagonsTests
    {
        private static ShootPentagonsLevelManager Build()
        {
            Scene.Begin(6);
            // Tagged MainCamera, the tag Camera.main looks up.
            Scene.Add<Camera>("Camera").tag = "MainCamera";
            ShootPentagonsLevelManager game = Scene.Add<ShootPentagonsLevelManager>("Game");
            game.goodFX = Scene.Clip("good");
            game.clickFX = Scene.Clip("click");
            game.popFX = Scene.Clip("pop");
            game.replayButton = Scene.Clickable("Replay");
            // Two levels, so a win takes two completed rounds.
            game.levels = new[] { LevelPrefab(), LevelPrefab() };
            Host.Step();
            return game;
        }

        // Pentagons 0 and 1 good (1 with a PentagonController), 2 bad, 3 neither.
        private static ShootPentagons LevelPrefab()
        {
            ShootPentagons level = Scene.Add<ShootPentagons>("Level");
            level.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            level.poofEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            // The bullet prefab is tagged bullet and has a Rigidbody2D, so Bullets finds fired
            // bullets by tag and can read their velocity.
            level.bulletPrefab = Host.MakePrefab(Scene.Clickable("Bullet"));
            level.bulletPrefab.tag = "bullet";
            level.bulletPrefab.AddComponent<Rigidbody2D>();
            // The launch point and target sit 1 and 2 units right of the shooter, so an unrotated
            // shot runs along +x.
            level.hipoTransform = Scene.Obj("Hipo", level.transform, -4f, -4f).transform;
            level.bulletLaunchPoint = Scene.Obj("LaunchPoint", level.hipoTransform, 1f, 0f).transform;
            level.bulletLaunchTarget = Scene.Obj("LaunchTarget", level.hipoTransform, 2f, 0f).transform;
            level.hipoHead = Scene.Seq("HipoHead", level.hipoTransform, 0, "calm", "happy");
            level.pentagons = new ObjectSequence[4];
            for (int i = 0; i < 4; i++)
            {
                // Max(0, i - 1) gives current children 0, 0, 1 and 2 for pentagons 0 to 3: good,
                // good, bad, plain.
                level.pentagons[i] = Scene.Seq("Pentagon" + i, level.transform, (uint)Mathf.Max(0, i - 1), "good", "bad", "plain");
                level.pentagons[i].transform.localPosition = new Vector3(i * 1.5f, 2f, 0f);
                level.pentagons[i].gameObject.AddComponent<BoxCollider2D>();
            }
            level.pentagons[1].gameObject.AddComponent<PentagonController>().mainScript = level;
            return Host.MakePrefab(level.gameObject).GetComponent<ShootPentagons>();
        }

        /// <summary>
        /// The manager keeps its running level in a private field named currentLevel.
        /// </summary>
        private static ShootPentagons Level(ShootPentagonsLevelManager game) => Scene.Field<ShootPentagons>(game, "currentLevel");

        /// <summary>
        /// Bullets are found as tagged children of the level, so fired bullets must be parented to
        /// it.
        /// </summary>
        private static Collider2D[] Bullets(ShootPentagons level) => level.transform.Cast<Transform>()
            .Where(c => c.CompareTag("bullet")).Select(c => c.GetComponent<Collider2D>()).ToArray();

        // Fires, the new bullet touches the pentagon, the cooldown passes.
        private static void Shoot(ShootPentagons level, int pentagon)
        {
            Host.PressKey(KeyCode.Space);
            // Last is the bullet just fired, and Contact must report a touch.
            Assert.True(Host.Contact(Bullets(level).Last(), level.pentagons[pentagon].GetComponent<Collider2D>()));
            Host.Run(0.4f);
        }

        [Fact]
        public void ShootingEveryGoodPentagonEndsEachLevelAndWins()
        {
            ShootPentagonsLevelManager game = Build();
            for (int l = 0; l < 2; l++)
            {
                ShootPentagons level = Level(game);
                Shoot(level, 0);
                Shoot(level, 1);
                // With both good pentagons shot, the head shows child 1, happy.
                Assert.Equal(1u, level.hipoHead.CurrentChildIndex);
                // Waits for the manager to swap in the next level, then runs one more frame before
                // using it.
                Assert.True(Scene.Play(() => Level(game) != level));
                Host.Step();
            }
            Scene.Ends(1);
        }

        [Fact]
        public void SpaceOrAClickFiresAfterTheCooldownAndTheShooterAimsOnlyRightOfMinusFive()
        {
            ShootPentagons level = Level(Build());
            Host.PressKey(KeyCode.Space);
            // Two presses in a row give one bullet, because the second falls inside the cooldown.
            Host.PressKey(KeyCode.Space);
            Assert.Single(Bullets(level));
            // Unaimed, the bullet flies right, from the launch point toward the target.
            Assert.True(Bullets(level)[0].attachedRigidbody.velocity.x > 0f);
            Host.Run(0.4f);
            // Once the 0.4 s pass, holding the left mouse button fires as well.
            Host.MouseButton(0, true);
            Host.Step();
            Assert.Equal(2, Bullets(level).Length);
            // With the mouse at (0, 384) the shooter stays at 0 degrees; at (1024, 384) it turns
            // to between 20 and 21 degrees.
            Host.MoveMouse(new Vector3(0f, 384f, 0f));
            Host.Step();
            Assert.Equal(0f, level.hipoTransform.eulerAngles.z);
            Host.MoveMouse(new Vector3(1024f, 384f, 0f));
            Host.Step();
            Assert.InRange(level.hipoTransform.eulerAngles.z, 20f, 21f);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BadAndPlainPentagonsDoNotCountAFallenOneDoesAndReplayRebuilds()
        {
            ShootPentagonsLevelManager game = Build();
            ShootPentagons level = Level(game);
            // The bad pentagon 2 is shot, then good 0. The first bullet then touches plain 3;
            // afterwards 2 must be gone, 3 must remain, and with 1 unshot the level must not
            // change.
            Shoot(level, 2);
            Shoot(level, 0);
            Host.Contact(Bullets(level)[0], level.pentagons[3].GetComponent<Collider2D>());
            Host.Run(2f);
            Assert.True(level.pentagons[2] == null && level.pentagons[3] != null && Level(game) == level);
            // Replay swaps in a fresh level in which all four pentagons exist again.
            Assert.True(Host.Click(game.replayButton));
            Host.Run(0.4f);
            level = Level(game);
            Assert.All(level.pentagons, p => Assert.True(p != null));
            Shoot(level, 0);
            // It falls as the physics engine would drop it, and then another during the celebration.
            level.pentagons[1].transform.position = new Vector3(1.5f, -7f, 0f);
            Host.Step();
            // Pentagon 1 falling to y -7 completes the level. Pentagon 3, given a controller,
            // falls during the celebration and must not advance a second time: the index ends at
            // 1, with no result and no error.
            level.pentagons[3].gameObject.AddComponent<PentagonController>().mainScript = level;
            level.pentagons[3].transform.position = new Vector3(4.5f, -7f, 0f);
            Assert.True(Scene.Play(() => Level(game) != level));
            Host.Run(1f);
            Assert.Null(Scene.Result);
            Assert.Equal(1, game.currentLevelIndex);
            Assert.Empty(Host.Errors);
        }
    }
}
