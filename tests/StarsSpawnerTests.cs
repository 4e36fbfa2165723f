/*
 * Runs a StarsSpawner for 250 frames with a rising star prefab and finds every star by polling all
 * colliders within 100 units of the origin after each frame. For each star it records the time and
 * position at which it first appeared, its x range and its highest y. It then checks that stars
 * appear every half second between the set x bounds at the set lowest y, sway half a unit to each
 * side, and are removed above y 6.4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class StarsSpawnerTests
    {
        [Fact]
        public void StarsAppearEveryHalfSecondSwayAndGoAboveTheTop()
        {
            Scene.Begin(4);
            StarsSpawner spawner = Scene.Add<StarsSpawner>("Spawner");
            (spawner.minX, spawner.maxX, spawner.minY) = (-3f, 3f, -5f);
            spawner.Star = Host.MakePrefab(Scene.Obj("Star"));
            spawner.Star.AddComponent<StarsDestroer>();
            spawner.Star.AddComponent<CircleCollider2D>();
            // The prefab rises at 4 units per second, and its collider lets the overlap poll find
            // each copy.
            spawner.Star.AddComponent<Rigidbody2D>().velocity = new Vector2(0f, 4f);
            // Each star seen: when it appeared, where (x, y), its least and greatest x, its greatest y.
            var seen = new Dictionary<GameObject, float[]>();
            for (int frame = 0; frame < 250; frame++)
            {
                Host.Step();
                foreach (Collider2D c in Physics2D.OverlapCircleAll(Vector2.zero, 100f))
                {
                    Vector3 p = c.transform.position;
                    if (!seen.TryGetValue(c.gameObject, out float[] s))
                    {
                        seen[c.gameObject] = s = new[] { Time.time, p.x, p.y, p.x, p.x, p.y };
                    }
                    (s[3], s[4], s[5]) = (Math.Min(s[3], p.x), Math.Max(s[4], p.x), Math.Max(s[5], p.y));
                }
            }
            float[][] stars = seen.Values.ToArray();
            Assert.Equal(9, stars.Length);
            for (int i = 0; i < stars.Length; i++)
            {
                // Star i first shows at 0.52 + 0.5i, so the ninth appears at 4.52; this relies on
                // Values keeping the order in which the stars were added.
                Assert.Equal(0.5f * i + 0.52f, stars[i][0], 2);
                Assert.InRange(stars[i][1], -3f, 3f);
                Assert.Equal(-5f, stars[i][2]);
            }
            Assert.True(stars.Select(s => s[1]).Distinct().Count() > 1);
            // A destroyed object compares equal to null in Unity, so null keys mark stars that are
            // already removed.
            float[][] gone = seen.Where(s => s.Key == null).Select(s => s.Value).ToArray();
            Assert.Equal(4, gone.Length);
            foreach (float[] s in gone)
            {
                // Each removed star reached exactly 0.5 to each side of where it appeared.
                Assert.Equal((0.5f, 0.5f), (MathF.Round(s[4] - s[1], 3), MathF.Round(s[1] - s[3], 3)));
                Assert.InRange(s[5], 6.4f, 6.5f);
            }
            Assert.Empty(Host.Errors);
        }
    }
}
