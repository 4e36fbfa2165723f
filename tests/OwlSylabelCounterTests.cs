/*
 * Tests for the syllable game build it with seed 3 and eight words whose names begin with their
 * syllable count, from one to three. Three balloons sit at x 0, 3 and 6, each with bottom, middle
 * and top transforms above it. Build then runs one second so the first word is on show before any
 * click. RightBalloon reads the leading digit of the shown word to pick the balloon index. The
 * tests check that the right balloon toAsk times wins and that each wrong balloon costs one life
 * and vanishes.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class OwlSylabelCounterTests
    {
        private static OwlSylabelCounter Build()
        {
            Scene.Begin(3);
            OwlSylabelCounter game = Scene.Add<OwlSylabelCounter>("Game");
            game.owl = Scene.Seq("Owl", null, 0, "idle", "sad", "happy");
            game.words = Scene.Seq("Words", null, 0, "1sol", "2casa", "3pisica", "1pom", "2masa", "3copaci", "1nor", "2lupi");
            game.baloons = new GameObject[3];
            game.bottomPositions = new Transform[3];
            game.middlePositions = new Transform[3];
            game.topPositions = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Balloon i shares its x with its three position transforms and starts on the
                // bottom one.
                game.baloons[i] = Scene.Clickable("Baloon" + i, null, i * 3f, -6f);
                game.bottomPositions[i] = Scene.Obj("Bottom" + i, null, i * 3f, -6f).transform;
                game.middlePositions[i] = Scene.Obj("Middle" + i, null, i * 3f, 0f).transform;
                game.topPositions[i] = Scene.Obj("Top" + i, null, i * 3f, 6f).transform;
            }
            game.badEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            game.goodFX = Scene.Clip("good");
            game.badFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            Host.Run(1f);
            return game;
        }

        /// <summary>
        /// For "2casa" this gives '2' - '1' = 1, the middle balloon; names must start with 1, 2 or
        /// 3 for the index to stay in 0..2.
        /// </summary>
        private static int RightBalloon(OwlSylabelCounter game) => game.words.CurrentChild.name[0] - '1';

        [Fact]
        public void TheBalloonOfEachWordsSyllableCountWins()
        {
            OwlSylabelCounter game = Build();
            for (int i = 0; i < game.toAsk; i++)
            {
                Assert.Null(Scene.Result);
                Assert.True(Host.Click(game.baloons[RightBalloon(game)]));
                // Two seconds let the game move on to the next word before the next click.
                Host.Run(2f);
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void WrongBalloonsCostLivesOnceAndTheLastLifeLoses()
        {
            OwlSylabelCounter game = Build();
            int right = RightBalloon(game);
            int[] wrong = Enumerable.Range(0, 3).Where(i => i != right).ToArray();
            Assert.True(Host.Click(game.baloons[wrong[0]]));
            // A wrong balloon is hidden at once, so a second click on it hits nothing and must not
            // cost another life.
            Assert.False(game.baloons[wrong[0]].activeSelf);
            Assert.False(Host.Click(game.baloons[wrong[0]]));
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            Host.Click(game.baloons[wrong[1]]);
            Assert.Equal(1, Scene.LivesLeft(game.lifeHud));
            // The right answer after two mistakes moves on without ending the game.
            Host.Click(game.baloons[right]);
            Host.Run(2f);
            Assert.Null(Scene.Result);
            // (right + 1) % 3 is always a wrong index for the new word; for example, right 2 gives
            // 0. This takes the last life.
            Host.Click(game.baloons[(RightBalloon(game) + 1) % 3]);
            Scene.Ends(0);
        }
    }
}
