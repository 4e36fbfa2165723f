/*
 * Tests BuildWordPairs with three two-word pairs, spelled by clicking letter buttons. Each pair is
 * a hidden word object named like "cal-mac", whose slot groups hold one hidden letter sequence per
 * slot. The game reveals one pair and its slots as letters are clicked. The tests read the active
 * pair's name to know what to spell, then confirm each word with its own Ok button, checking
 * lives, the eraser and relisten timing.
 */
using System;
using System.Linq;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class BuildWordPairsTests
    {
        /// <summary>
        /// The same order indexes both the letter buttons and each slot's letter sequence children,
        /// so a letter's position here is its button and its child index.
        /// </summary>
        private const string Letters = "aclmnoprs";

        private static BuildWordPairs Build()
        {
            Scene.Begin(5);
            BuildWordPairs game = Scene.Add<BuildWordPairs>("Game");
            game.lifeHUD = Scene.Lives(3);
            game.goodFX = game.clickFX = game.badFX = Scene.Clip("fx");
            game.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            game.relistenBtn = Scene.Clickable("Relisten");
            game.eraser = Scene.Clickable("Eraser");
            game.okButtons = new[] { Scene.Clickable("Ok0"), Scene.Clickable("Ok1") };
            // Letter buttons are laid out at x = index, y -4.
            game.lettersToClick = Letters.Select((c, i) => Scene.Clickable(c.ToString(), null, i, -4f)).ToArray();
            string[] pairs = { "cal-mac", "pom-nor", "sac-lac" };
            game.words = new GameObject[pairs.Length];
            game.wordParts = new MultiDimensionalGameObjectArray[pairs.Length];
            // Each pair's clip lasts 1 s, which the relisten test relies on.
            game.sounds = pairs.Select(p => Scene.Clip(p, 1f)).ToArray();
            for (int i = 0; i < pairs.Length; i++)
            {
                // The word object carries the pair's name, which Pair later splits on '-'.
                Transform word = (game.words[i] = Scene.Obj(pairs[i])).transform;
                // One slot group per word; "cal-mac" gives two groups of three slots.
                game.wordParts[i] = new MultiDimensionalGameObjectArray { elements = pairs[i].Split('-').Select(w => Slots(word, w.Length)).ToArray() };
                word.gameObject.SetActive(false);
            }
            // 0.1 s lets the game start and activate its first pair.
            Host.Run(0.1f);
            return game;
        }

        /// <summary>
        /// A word's slots, hidden until offered, each with its hidden letter sequence.
        /// </summary>
        private static GameObject Slots(Transform word, int count)
        {
            GameObject slots = Scene.Obj("Slots", word);
            for (int s = 0; s < count; s++)
            {
                GameObject slot = Scene.Obj("Slot" + s, slots.transform);
                Scene.Seq("Letter", slot.transform, 0, Letters.Select(c => c.ToString()).ToArray()).gameObject.SetActive(false);
                slot.SetActive(false);
            }
            return slots;
        }

        /// <summary>
        /// Only the asked pair is active, so its name yields the two words to spell.
        /// </summary>
        private static string[] Pair(BuildWordPairs game) => game.words.First(w => w.activeSelf).name.Split('-');

        private static void Spell(BuildWordPairs game, string word)
        {
            foreach (char c in word)
            {
                Assert.True(Host.Click(game.lettersToClick[Letters.IndexOf(c)]));
            }
        }

        /// <summary>
        /// The first child of a slot is its letter sequence, shown only once a letter is placed
        /// there.
        /// </summary>
        private static GameObject Letter(BuildWordPairs game, int word, int slot) =>
            game.wordParts[Array.FindIndex(game.words, w => w.activeSelf)][word].transform.GetChild(slot).GetChild(0).gameObject;

        [Fact]
        public void SpellingBothWordsOfEachPairWins()
        {
            BuildWordPairs game = Build();
            for (int i = 0; i < game.toAsk; i++)
            {
                Assert.Null(Scene.Result);
                string[] pair = Pair(game);
                // Before any click, the first slot's letter is still hidden.
                Assert.False(Letter(game, 0, 0).activeSelf);
                Spell(game, pair[0]);
                Assert.True(Host.Click(game.okButtons[0]));
                Spell(game, pair[1]);
                Assert.True(Host.Click(game.okButtons[1]));
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
        }

        [Fact]
        public void TheEraserTakesBackLettersAWrongOkCostsALifeOnceAndTheLastLifeLoses()
        {
            BuildWordPairs game = Build();
            string word = Pair(game)[0];
            // Two correct letters then "s" is wrong for every pair here (for example "sac" becomes
            // "sas").
            Spell(game, word.Substring(0, 2) + "s");
            Host.Click(game.okButtons[0]);
            // A second Ok on the same wrong word must not cost another life: 3 lives become 2, not
            // 1.
            Host.Click(game.okButtons[0]);
            Assert.Equal(2, Scene.LivesLeft(game.lifeHUD));
            // The first erase hides the third letter; the second also hides that slot and the
            // second letter.
            Host.Click(game.eraser);
            Assert.False(Letter(game, 0, 2).activeSelf);
            Host.Click(game.eraser);
            Assert.False(Letter(game, 0, 2).transform.parent.gameObject.activeSelf);
            Assert.False(Letter(game, 0, 1).activeSelf);
            // Respelling from the second letter completes the word, which reveals the second Ok
            // button.
            Spell(game, word.Substring(1));
            Host.Click(game.okButtons[0]);
            Assert.True(game.okButtons[1].activeSelf);
            // Ok with the second word empty counts as wrong, leaving 1 life; the wrong "s" below
            // uses the last one.
            Host.Click(game.okButtons[1]);
            Assert.Equal(1, Scene.LivesLeft(game.lifeHUD));
            Spell(game, "s");
            Host.Click(game.okButtons[1]);
            Scene.Ends(0);
        }

        [Fact]
        public void RelistenReplaysThePairsSoundOnlyOnceItHasFinished()
        {
            BuildWordPairs game = Build();
            // Reads the game's private playingSound through Scene.Field so sound handles can be
            // compared by reference.
            object first = Scene.Field<object>(game, "playingSound");
            Assert.True(Host.Click(game.relistenBtn));
            // Within the 1 s clip the click starts nothing new.
            Assert.Same(first, Scene.Field<object>(game, "playingSound"));
            // After 1 s the clip has finished, so relisten starts a fresh sound.
            Host.Run(1f);
            Host.Click(game.relistenBtn);
            Assert.NotSame(first, Scene.Field<object>(game, "playingSound"));
        }
    }
}
