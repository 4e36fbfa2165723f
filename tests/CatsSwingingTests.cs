/*
 * Tests CatsSwinging, where the player's seat on the left swing is swung into one of three bricks
 * by Space or a click, and a rival on the right swing scores when the wrong brick is hit. Build
 * places the swings at y 8 and the bricks at x 1.5, y 6, 8.5 and 11. Each brick has six sound
 * groups with three sprite variants. Hit waits for the right moment, fires, and checks the contact
 * and the brick's removal. The private goodBrickIndex is read to tell spoken bricks from wrong
 * ones.
 */
using System.Linq;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class CatsSwingingTests
    {
        /// <summary>Swings at x -2.5 (player) and 4.5; bricks at x 1.5, y 6, 8.5, 11, with six groups of three variants.</summary>
        private static CatsSwinging Build()
        {
            Scene.Begin(5);
            CatsSwinging game = Scene.Add<CatsSwinging>("Game");
            game.scoreToWin = 3;
            game.changeFromLettersToWordsAtScore = 2;
            game.clickFX = game.goodFX = game.badFX = Scene.Clip("fx");
            // Six sound groups, each three copies of the same clip.
            game.sounds = Enumerable.Range(0, 6).Select(g => new MultiDimensionalSoundArray(3) { elements = new[] { game.clickFX, game.clickFX, game.clickFX } }).ToArray();
            game.poofEffectPrefab = game.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            game.objectForClicking = Scene.Clickable("ClickArea");
            game.relistenButton = Scene.Clickable("Relisten");
            game.swings = new[] { Scene.Obj("Swing", null, -2.5f, 8f), Scene.Obj("Swing", null, 4.5f, 8f) };
            game.seats = game.swings.Select(swing => Scene.Clickable("Seat", swing.transform)).ToArray();
            // Child 0 is Idle, 1 Happy and 2 Sad.
            game.catSequences = game.swings.Select(swing => Scene.Seq("Cat", null, 0, "Idle", "Happy", "Sad")).ToArray();
            // Child i shows digit i, so CurrentChildIndex equals the score.
            game.scoreNumbers = game.swings.Select(swing => Scene.Seq("Score", null, 0, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9")).ToArray();
            game.bricksParent = Scene.Obj("Bricks").transform;
            game.bricks = new GameObject[3];
            game.words = new ObjectSequence[3];
            game.lettersAndWords = new MultiDimensionalSpriteArray[3];
            for (int b = 0; b < 3; b++)
            {
                game.bricks[b] = Scene.Clickable("Brick", game.bricksParent, 1.5f, 6f + 2.5f * b);
                game.bricks[b].tag = "goodBrick";
                foreach (string part in new[] { "Rope", "Plank", "Shadow" })
                {
                    Scene.Obj(part, game.bricks[b].transform);
                }
                game.words[b] = Scene.Add<ObjectSequence>("Words", game.bricks[b].transform);
                // Each brick gets six groups of three variants, which become children of its Words
                // sequence.
                game.lettersAndWords[b] = new MultiDimensionalSpriteArray { elements = new ObjectSequence[6] };
                for (int g = 0; g < 6; g++)
                {
                    game.lettersAndWords[b].elements[g] = Scene.Seq("Group", game.words[b].transform, 0, "V0", "V1", "V2");
                }
                Scene.Listed(game.words[b]);
            }
            Host.Step();
            return game;
        }

        /// <summary>Swings the player's seat into brick b at its height (Space or a click) and reports the contact.</summary>
        private static void Hit(CatsSwinging game, int b, bool click = false)
        {
            Transform seat = game.seats[0].transform, brick = game.bricks[b].transform;
            // Fires only when the game allows it and the seat is within 0.1 of the brick's height.
            Assert.True(Scene.Play(() => game.canClick && Mathf.Abs(seat.position.y - brick.position.y) < 0.1f));
            if (click)
            {
                Assert.True(Host.Click(game.objectForClicking));
            }
            else
            {
                Host.PressKey(KeyCode.Space);
            }
            // Within 1 s the seat must reach the brick's x of 1.5, give or take 1 unit, and touch
            // it.
            Assert.True(Scene.Play(() => Mathf.Abs(seat.position.x - brick.position.x) <= 1f, 1f));
            Assert.True(Host.Contact(seat.GetComponent<Collider2D>(), brick.GetComponent<Collider2D>()));
            // A hit brick is deactivated within 3 s.
            Assert.True(Scene.Play(() => !brick.gameObject.activeSelf, 3f));
        }

        [Fact]
        public void KnockingTheSpokenBricksOffScoresToWinWithWordsAfterTheLetters()
        {
            CatsSwinging game = Build();
            for (uint score = 0; score < 3; score++)
            {
                Assert.True(Scene.Play(() => game.canClick));
                // With changeFromLettersToWordsAtScore 2, the bricks show groups below 5 at scores
                // 0 and 1 and group 5 or higher at score 2.
                Assert.Equal(score >= 2, game.words[0].CurrentChildIndex >= 5);
                // The first hit uses a click and later hits use Space, so both inputs are covered.
                Hit(game, Scene.Field<int>(game, "goodBrickIndex"), score == 0);
                // Each good hit moves the player's score digit up by one.
                Assert.Equal(score + 1, game.scoreNumbers[0].CurrentChildIndex);
            }
            Scene.Ends(1);
            // Winning leaves the player's cat on child 1, Happy.
            Assert.Equal(1u, game.catSequences[0].CurrentChildIndex);
        }

        [Fact]
        public void AWrongBrickLetsTheRivalKnockOffTheSpokenOneAndScoreToWin()
        {
            CatsSwinging game = Build();
            for (uint score = 1; score <= 3; score++)
            {
                Assert.True(Scene.Play(() => game.canClick));
                int good = Scene.Field<int>(game, "goodBrickIndex");
                // (good + 1) % 3 is always one of the other two bricks.
                Hit(game, (good + 1) % 3);
                // After the player's miss, the rival knocks off the spoken brick and its score
                // reaches this round's count.
                Assert.True(Scene.Play(() => game.scoreNumbers[1].CurrentChildIndex == score));
                Assert.False(game.bricks[good].activeSelf);
            }
            Scene.Ends(0);
            // The player never scored, so the digit stays at 0.
            Assert.Equal(0u, game.scoreNumbers[0].CurrentChildIndex);
        }

        [Fact]
        public void RelisteningWaitsForTheSoundToEnd()
        {
            CatsSwinging game = Build();
            object spoken = Scene.Field<object>(game, "playingSound");
            Assert.True(Host.Click(game.relistenButton));
            Assert.Same(spoken, Scene.Field<object>(game, "playingSound"));
            // Waiting the clip's length plus 0.1 s lets the spoken sound finish, so relisten can
            // start a new one.
            Host.Run(game.clickFX.length + 0.1f);
            Host.Click(game.relistenButton);
            Assert.NotSame(spoken, Scene.Field<object>(game, "playingSound"));
        }
    }
}
