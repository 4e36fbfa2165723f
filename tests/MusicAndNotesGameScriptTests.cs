/*
 * Tests for the notes game build one scene in code, drive it with Scene.Play, Host.Click and
 * Host.Step, and read the score off two digit sequences. Build seeds Random with 6, so each run
 * draws the same way. ClickFirst waits until a note of a given child is on screen, clicks it and
 * runs one frame so the game reacts before the test looks. Shown turns the tens and units
 * sequences into the number the player sees. The tests cover winning at 31, losing the third life,
 * and a note passing the top.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class MusicAndNotesGameScriptTests
    {
        private static MusicAndNotesGameScript Build()
        {
            Scene.Begin(6);
            MusicAndNotesGameScript game = Scene.Add<MusicAndNotesGameScript>("Game");
            // The note's children are bad then good, so child index 0 marks a bad note and 1 a
            // good one.
            game.Note = Scene.Seq("Note", null, 1, "bad", "good");
            game.Note.gameObject.AddComponent<BoxCollider2D>();
            // The collider added above lets Notes find each note by overlap and lets Host.Click
            // hit it.
            Host.MakePrefab(game.Note.gameObject).AddComponent<NotesDestroyer>();
            string[] digits = Enumerable.Range(0, 10).Select(d => d.ToString()).ToArray();
            // Both digit sequences hold children named 0 to 9, so a child index is the digit
            // itself, which Shown relies on.
            game.Numbers = new[] { Scene.Seq("Tens", null, 0, digits), Scene.Seq("Units", null, 0, digits) };
            game.minX = -6f;
            game.maxX = 6f;
            game.minY = -6f;
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.goodFX = Scene.Clip("good");
            game.badFX = Scene.Clip("bad");
            game.lifeHUD = Scene.Lives(3);
            return game;
        }

        /// <summary>
        /// The notes on screen showing the given child (0 bad, 1 good).
        /// </summary>
        private static GameObject[] Notes(uint kind) => Physics2D.OverlapCircleAll(Vector2.zero, 20f)
            .Select(c => c.GetComponent<ObjectSequence>()).Where(n => n.CurrentChildIndex == kind).Select(n => n.gameObject).ToArray();

        /// <summary>
        /// Returns the clicked object so the caller can check it was destroyed, since a destroyed
        /// GameObject compares equal to null.
        /// </summary>
        private static GameObject ClickFirst(uint kind)
        {
            Assert.True(Scene.Play(() => Notes(kind).Length > 0));
            GameObject note = Notes(kind)[0];
            Assert.True(Host.Click(note));
            Host.Step();
            return note;
        }

        /// <summary>
        /// Tens index times ten plus units index: tens on 3 and units on 1 give 31.
        /// </summary>
        private static int Shown(MusicAndNotesGameScript game) => (int)(game.Numbers[0].CurrentChildIndex * 10 + game.Numbers[1].CurrentChildIndex);

        [Fact]
        public void ClickingGoodNotesCountsOnTheDigitsAnd31Wins()
        {
            MusicAndNotesGameScript game = Build();
            for (int score = 1; score <= 31; score++)
            {
                // Each good note must be gone after the frame, and the count must rise by exactly
                // one.
                Assert.True(ClickFirst(1) == null);
                Assert.Equal(score, Shown(game));
            }
            Scene.Ends(1);
            // Winning must not spend any life.
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
        }

        [Fact]
        public void BadNotesCostALifeAndVanishAndTheLastLifeLoses()
        {
            MusicAndNotesGameScript game = Build();
            // From 3 lives, the first two bad clicks leave 2 and then 1, and each clicked note
            // must be gone.
            for (int lives = 2; lives > 0; lives--)
            {
                Assert.True(ClickFirst(0) == null);
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHUD));
            }
            // The third bad note takes the last life and the game ends in 0; the number stays 0
            // because no good note was clicked.
            ClickFirst(0);
            Scene.Ends(0);
            Assert.Equal(0, Shown(game));
        }

        [Fact]
        public void ANoteThatReachesTheTopIsGone()
        {
            MusicAndNotesGameScript game = Build();
            Assert.True(Scene.Play(() => Notes(1).Length > 0));
            Transform note = Notes(1)[0].transform;
            // The note is followed without a click: it must pass y 6 within 9 seconds and then be
            // destroyed within 1 second, with no result, no life lost and no script error.
            Assert.True(Scene.Play(() => note.position.y > 6f, 9f));
            Assert.True(Scene.Play(() => note == null, 1f));
            Assert.Null(Scene.Result);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
            Assert.Empty(Host.Errors);
        }
    }
}
