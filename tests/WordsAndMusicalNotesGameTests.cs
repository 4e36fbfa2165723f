/*
 * Plays WordsAndMusicalNotesGame, in which each gap shown is filled by clicking it and then one of
 * three note buttons. Build gives four words 33 children each: the first 28 are clickable with one
 * gap, and the last 5 hold two parts with a clickable gap each. Gaps lists what to click for each
 * gap shown now, together with the index of its right button, and Pick uses them. Two rounds are
 * played to a win, or wrong buttons spend the lives.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class WordsAndMusicalNotesGameTests
    {
        private static WordsAndMusicalNotesGame Build()
        {
            Scene.Begin(4);
            WordsAndMusicalNotesGame game = Scene.Add<WordsAndMusicalNotesGame>("Game");
            game.lifeHud = Scene.Lives(3);
            game.GoodFX = game.BadFX = game.ClickFX = Scene.Clip("fx");
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.Buttons = Enumerable.Range(0, 3).Select(b => Scene.Clickable("Button" + b, null, b * 2f, -4f)).ToArray();
            game.Words = new ObjectSequence[4];
            for (int i = 0; i < game.Words.Length; i++)
            {
                ObjectSequence word = game.Words[i] = Scene.Add<ObjectSequence>("Word" + i);
                word.gameObject.AddComponent<WordPositions>().yPosition = new float[] { 4f, 2f, 0f, -2f, -4f };
                for (int k = 0; k < 33; k++)
                {
                    // Children below 28 are clickable and hold one gap; the others are plain and
                    // hold two parts.
                    Transform child = (k < 28 ? Scene.Clickable("W" + k, word.transform) : Scene.Obj("W" + k, word.transform)).transform;
                    if (k < 28)
                    {
                        Gap(child, k);
                    }
                    for (int j = 0; k >= 28 && j < 2; j++)
                    {
                        // Part j's gap takes k + j as its right note, so the two gaps of a child
                        // differ, and the gap gets its own collider so it can be clicked directly.
                        Gap(Scene.Obj("Part" + j, child).transform, k + j).gameObject.AddComponent<BoxCollider2D>();
                    }
                }
                Scene.Listed(word);
            }
            Host.Run(0.1f);
            return game;
        }

        /// <summary>
        /// A gap's cover, then the gap: one letter a button, the right one current.
        /// </summary>
        private static ObjectSequence Gap(Transform parent, int right)
        {
            // The cover is added first so that the gap becomes child 1, which Gaps reads.
            Scene.Obj("Cover", parent);
            // The right note is right % 3; right 29 starts on child 2, mi, so button 2 is the
            // right one.
            ObjectSequence gap = Scene.Seq("Gap", parent, (uint)(right % 3), "do", "re", "mi");
            foreach (Transform letter in gap.transform)
            {
                letter.gameObject.AddComponent<SpriteRenderer>();
            }
            return gap;
        }

        /// <summary>
        /// What is clicked for each gap shown now, and the index of its right button.
        /// </summary>
        private static List<(GameObject target, int right)> Gaps(WordsAndMusicalNotesGame game)
        {
            var gaps = new List<(GameObject, int)>();
            foreach (ObjectSequence word in game.Words)
            {
                Transform child = word.CurrentChild.transform;
                // A child with its own collider is a one-gap child and is clicked whole; otherwise
                // each part's child 1, its gap, is clicked.
                foreach (Transform gap in child.GetComponent<BoxCollider2D>() != null ? new[] { child } : new[] { child.GetChild(0).GetChild(1), child.GetChild(1).GetChild(1) })
                {
                    // The right index comes from the target when the target is the gap itself, or
                    // else from the child's gap at index 1.
                    gaps.Add((gap.gameObject, (int)(gap.GetComponent<ObjectSequence>() ?? gap.GetChild(1).GetComponent<ObjectSequence>()).CurrentChildIndex));
                }
            }
            return gaps;
        }

        private static void Pick(WordsAndMusicalNotesGame game, GameObject target, int button)
        {
            Assert.True(Host.Click(target));
            Assert.True(Host.Click(game.Buttons[button]));
            Scene.Play(() => game.canClick);
        }

        [Fact]
        public void EveryGapWithItsButtonOverTwoRoundsWins()
        {
            WordsAndMusicalNotesGame game = Build();
            for (int round = 0; round < 2; round++)
            {
                var gaps = Gaps(game);
                // Round 0 shows one gap per word; in round 1 the count is 4 + a when a words show
                // two gaps, so 6 means two words do.
                Assert.Equal(4 + 2 * round, gaps.Count);
                foreach (var (target, right) in gaps)
                {
                    Assert.Null(Scene.Result);
                    Pick(game, target, right);
                }
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void WrongButtonsCostLivesInEitherRoundAndTheLastLifeLoses()
        {
            WordsAndMusicalNotesGame game = Build();
            var gaps = Gaps(game);
            // (right + 1) % 3 is always a wrong button; right 2 gives 0.
            Pick(game, gaps[0].target, (gaps[0].right + 1) % 3);
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            // The gap answered wrongly is picked again with its right button, along with all the
            // others.
            foreach (var (target, right) in gaps)
            {
                Pick(game, target, right);
            }
            gaps = Gaps(game);
            // two is a gap of a two-gap child, and one is the target of a one-gap child.
            var two = gaps.First(g => g.target.GetComponent<ObjectSequence>() != null);
            var one = gaps.First(g => g.target.GetComponent<ObjectSequence>() == null);
            Pick(game, two.target, (two.right + 1) % 3);
            Assert.Equal(1, Scene.LivesLeft(game.lifeHud));
            Assert.Null(Scene.Result);
            // (right + 2) % 3 is the other wrong button, and this miss takes the last life.
            Pick(game, one.target, (one.right + 2) % 3);
            Scene.Ends(0);
        }
    }
}
