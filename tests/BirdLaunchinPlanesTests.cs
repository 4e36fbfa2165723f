/*
 * Exercises BirdLaunchinPlanes through the simulated host and scene helpers. Build wires up the
 * launcher wing, a physical plane prefab, three rows of static trigger planes, spawn points, a top
 * wall and the progress bar, then runs one frame. The tests aim the pointer in world coordinates,
 * fire the plane waiting under the spawn point by click or Space, and step frames until it lands,
 * bounces or the game ends. Waiting reads the spawn point's first child, so it has to be called
 * before a launch takes that plane away.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class BirdLaunchinPlanesTests
    {
        /// <summary>
        /// Kept static so the bounce test can check contact against the wall that Build created.
        /// </summary>
        private static Collider2D wall;

        private static ObjectSequence Plane(float x, float y, uint kind)
        {
            // Three children named Kind0 to Kind2, showing child kind, so planes compare by
            // CurrentChildIndex; the trigger collider lets a flying plane register contact.
            ObjectSequence p = Scene.Seq("Plane", null, kind, "Kind0", "Kind1", "Kind2");
            p.transform.position = new Vector3(x, y, 0f);
            p.tag = "plane";
            p.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            return p;
        }

        /// <summary>Launcher at x -8 aiming right; rows of two planes of kind r at y 2, 0, -2, x 1 and 2.</summary>
        private static BirdLaunchinPlanes Build()
        {
            Scene.Begin(2);
            BirdLaunchinPlanes game = Scene.Add<BirdLaunchinPlanes>("Game");
            Camera cam = Scene.Add<Camera>("Camera");
            cam.tag = "MainCamera";
            cam.orthographicSize = 7.5f;
            Transform wing = Scene.Add<BirdWingController>("Wing", null, -8f).transform;
            game.planeSpawnPoint = Scene.Obj("SpawnPoint", wing).transform;
            game.launchTarget = Scene.Obj("Target", wing, 1f).transform;
            ObjectSequence prefab = Plane(0f, 0f, 0);
            // Only the prefab gets a solid collider and a Rigidbody2D, so launched planes move
            // under physics while the grid planes stay triggers.
            prefab.GetComponent<CircleCollider2D>().isTrigger = false;
            prefab.gameObject.AddComponent<Rigidbody2D>();
            game.planePrefab = Host.MakePrefab(prefab.gameObject);
            // Trace for i = 0..5: x = 1 + i % 2 gives 1,2,1,2,1,2; y = 2 - 2*(i/2) gives
            // 2,2,0,0,-2,-2; kind = i/2 gives 0,0,1,1,2,2. So staticPlanes[2k] is the x 1 plane of
            // kind k, and its x 2 neighbour is 1 unit away, inside nearbyPlanesRadius 1.2.
            game.staticPlanes = Enumerable.Range(0, 6).Select(i => Plane(1 + i % 2, 2 - 2 * (i / 2), (uint)(i / 2))).ToArray();
            // First spawn points sit at x 3 on the grid rows (y 2, 0, -2), and second spawn points
            // sit between them (y 1, -1).
            game.firstSpawnPoints = Enumerable.Range(0, 3).Select(r => Scene.Obj("First", null, 3f, 2 - 2 * r).transform).ToArray();
            game.secondSpawnPoints = Enumerable.Range(0, 2).Select(r => Scene.Obj("Second", null, 3f, 1 - 2 * r).transform).ToArray();
            wall = Scene.Clickable("TopWall", null, 0f, 5f).GetComponent<Collider2D>();
            wall.tag = "wall";
            game.progressBarFill = Scene.Obj("Fill").transform;
            game.progressBarFill.localScale = new Vector3(0f, 1f, 1f);
            game.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            game.poofEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            game.goodFX = game.clickFX = game.popFX = Scene.Clip("fx");
            game.planesNeededForWin = 3;
            game.nearbyPlanesRadius = 1.2f;
            game.rowMoveTime = 5f;
            Host.Step();
            return game;
        }

        private static ObjectSequence Waiting(BirdLaunchinPlanes game) => game.planeSpawnPoint.GetChild(0).GetComponent<ObjectSequence>();

        /// <summary>Moves the pointer over a world point (the camera shows 20 x 15 units about 0).</summary>
        private static void Aim(Vector3 at)
        {
            // Example: world (-6, 4) becomes (0.2 width, about 0.767 height), because -6/20 + 0.5
            // = 0.2 and 4/15 + 0.5 ≈ 0.767.
            Host.MoveMouse(new Vector3((at.x / 20f + 0.5f) * Screen.width, (at.y / 15f + 0.5f) * Screen.height, 0f));
            Host.Step();
        }

        private static GameObject Launch(BirdLaunchinPlanes game)
        {
            GameObject plane = Waiting(game).gameObject;
            Host.PressKey(KeyCode.Space);
            return plane;
        }

        private static void Land(GameObject plane, ObjectSequence on)
        {
            // Waits at most 3 simulated seconds for the plane to come within 1 unit, then requires
            // a real collider contact.
            Assert.True(Scene.Play(() => Vector3.Distance(plane.transform.position, on.transform.position) <= 1f, 3f));
            Assert.True(Host.Contact(plane.GetComponent<Collider2D>(), on.GetComponent<Collider2D>()));
        }

        [Fact]
        public void AClickedPlaneJoiningTwoOfItsKindPopsThemAndFillsTheBar()
        {
            BirdLaunchinPlanes game = Build();
            // The target is the x 1 plane of the waiting plane's own kind, so landing there makes
            // three of a kind together with its x 2 neighbour.
            uint kind = Waiting(game).CurrentChildIndex;
            ObjectSequence first = game.staticPlanes[2 * kind];
            Aim(first.transform.position);
            GameObject plane = Waiting(game).gameObject;
            // Press, one frame, release: a single click fires the plane toward the aimed point.
            Host.MouseButton(0, true);
            Host.Step();
            Host.MouseButton(0, false);
            Land(plane, first);
            Scene.Ends(1);
            // planesNeededForWin is 3, so popping the launched plane and the two row planes fills
            // the bar to scale 1.
            Assert.Equal(1f, game.progressBarFill.localScale.x);
            // Unity's == reports destroyed objects as null, which is how the popped planes are
            // detected.
            Assert.True(plane == null && first == null && game.staticPlanes[2 * kind + 1] == null);
        }

        [Fact]
        public void TheWingFollowsThePointerRightOfTheLineAndAWallMirrorsTheFlight()
        {
            BirdLaunchinPlanes game = Build();
            Transform wing = game.planeSpawnPoint.parent;
            // From the wing at (-8, 0), the pointer (-6, 4) gives atan2(4, 2) ≈ 63.43 degrees.
            Aim(new Vector3(-6f, 4f));
            float angle = wing.eulerAngles.z;
            Assert.Equal(63.43f, angle, 1);
            // This pointer at (-7.5, -4) is expected to leave the wing's angle unchanged.
            Aim(new Vector3(-7.5f, -4f));
            Assert.Equal(angle, wing.eulerAngles.z);
            GameObject plane = Launch(game);
            // At 63.43 degrees the plane climbs toward the wall at y 5, so reaching y 4.5 within 3
            // s means it got there.
            Assert.True(Scene.Play(() => plane.transform.position.y >= 4.5f, 3f));
            Assert.True(Host.Contact(plane.GetComponent<Collider2D>(), wall));
            // A mirrored heading: 360 - 63.43 = 296.57.
            Assert.Equal(360f - angle, plane.transform.eulerAngles.z, 1);
        }

        [Fact]
        public void RowsComeEveryRowMoveTimeOnlyBetweenFlightsAndThePlanesAtTheLineLose()
        {
            BirdLaunchinPlanes game = Build();
            Transform grid = game.staticPlanes[0].transform;
            // (k + 1) % 3 picks a kind other than the waiting one, so landing there pops nothing.
            ObjectSequence other = game.staticPlanes[2 * ((Waiting(game).CurrentChildIndex + 1) % 3)];
            // Launching 0.4 s before the row move is due means the move time passes while the
            // plane is in flight.
            Host.Run(game.rowMoveTime - 0.4f);
            Aim(other.transform.position);
            GameObject plane = Launch(game);
            Host.Run(0.5f);
            // Even with rowMoveTime passed, the grid has not moved while a plane flies.
            Assert.Equal(1f, grid.position.x);
            Land(plane, other);
            Host.Run(1.2f);
            // After landing, the grid is expected to have moved 1.5 units left, from x 1 to -0.5.
            Assert.Equal(-0.5f, grid.position.x, 3);
            // The first spawn point at (3, 2) shifted by the same 1.5 units lands on (1.5, 2), so
            // a new row has arrived there.
            Assert.NotEmpty(Physics2D.OverlapCircleAll(new Vector2(1.5f, 2f), 0.1f));
            Scene.Ends(0, 3 * game.rowMoveTime);
            // The loss comes once either the landed plane or the grid's first plane reaches x
            // -4.5.
            Assert.True(plane.transform.position.x <= -4.5f || grid.position.x <= -4.5f);
        }
    }
}
