/*
 * Tests CatGameScript, where holding the mouse grows the current level's ball until it is big
 * enough, while touching the cat costs a life. Each level in the sequence has a ball at scale 0.1
 * and a cat 2 units away. A black screen fades in between levels. Hold drives one full press and
 * release.
 */
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class CatGameScriptTests
    {
        private static CatGameScript Build()
        {
            Scene.Begin(4);
            CatGameScript game = Scene.Add<CatGameScript>("Game");
            game.Level = Scene.Seq("Level", null, 0, "Level0", "Level1", "Level2");
            foreach (GameObject level in game.Level.children)
            {
                // The ball starts at scale 0.1; the cat sits at x 2 in the same level.
                Scene.Clickable("Ball", level.transform).transform.localScale = new Vector3(0.1f, 0.1f, 1f);
                Scene.Clickable("Pisici", level.transform, 2f);
            }
            game.speed = 2f;
            game.BlackScreen = Scene.Obj("BlackScreen");
            game.BlackScreen.AddComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f);
            game.ClickFX = Scene.Clip("click");
            game.BadFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            Host.Run(1f);
            return game;
        }

        private static Transform Child(CatGameScript game, int i) => game.Level.CurrentChild.transform.GetChild(i);

        private static void Hold(CatGameScript game)
        {
            Transform ball = Child(game, 0);
            Host.MouseButton(0, true);
            // Holds until the ball passes 0.6, then releases after one more frame.
            Assert.True(Scene.Play(() => ball.localScale.x > 0.6f));
            Host.Step();
            Host.MouseButton(0, false);
        }

        /// <summary>
        /// Child 0 is the ball and child 1 the cat.
        /// </summary>
        private static bool Hit(CatGameScript game) => Host.Contact(Child(game, 0).GetComponent<Collider2D>(), Child(game, 1).GetComponent<Collider2D>());

        [Fact]
        public void HoldingTheButtonUntilEachBallIsBigEnoughWins()
        {
            CatGameScript game = Build();
            SpriteRenderer screen = game.BlackScreen.GetComponent<SpriteRenderer>();
            for (int level = 0; level < 3; level++)
            {
                Assert.Equal((uint)level, game.Level.CurrentChildIndex);
                // The black screen is transparent during play and opaque 0.5 s after a good hold;
                // 1.2 s more brings the next level.
                Assert.Equal(0f, screen.color.a);
                Hold(game);
                Host.Run(0.5f);
                Assert.Equal(1f, screen.color.a);
                Host.Run(1.2f);
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void ACatTouchedWhileTheBallGrowsShrinksItAndCostsALifeAndTheLastLifeLoses()
        {
            CatGameScript game = Build();
            Transform ball = Child(game, 0);
            // Three rounds take the lives from 3 down to 0.
            for (int lives = 2; lives >= 0; lives--)
            {
                Host.MouseButton(0, true);
                Host.Run(0.4f);
                // In 0.4 s the ball grows past 0.4, big enough to reach the cat at x 2.
                Assert.True(ball.localScale.x > 0.4f);
                Assert.True(Hit(game));
                Host.MouseButton(0, false);
                Host.Run(0.2f);
                // Touching the cat shrinks the ball below 0.2 within 0.2 s and costs one life.
                Assert.True(ball.localScale.x < 0.2f);
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHud));
                Assert.True(Hit(game));
                // The contact persists, yet no second life is taken for it.
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHud));
            }
            Scene.Ends(0);
        }
    }
}
