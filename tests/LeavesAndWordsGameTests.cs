/*
 * Plays a letter-on-leaves game in which each word is shown as leaves, letters n and m are hidden,
 * and two buttons fill them in. Build makes seven leaf layouts of growing size, a letter sequence
 * prefab and the two buttons. Hidden reads the current layout's leaves, reaching each leaf's
 * letter, and pairs every hidden leaf with its button. One test solves a word with one hidden
 * letter and then two words with two each; the other checks the cost of wrong buttons and the loss
 * on the last life.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class LeavesAndWordsGameTests
    {
        private static LeavesAndWordsGame Build()
        {
            Scene.Begin(2);
            LeavesAndWordsGame game = Scene.Add<LeavesAndWordsGame>("Game");
            game.lifeHud = Scene.Lives(3);
            game.ClickFX = game.GoodFX = game.BadFX = Scene.Clip("fx");
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            // Button "n" sits at x 0 and "m" at x 2, and Hidden maps them to index 0 and 1.
            game.Buttons = new[] { "n", "m" }.Select((b, i) => Scene.Add<CircleCollider2D>(b, null, i * 2f, -4f).gameObject).ToArray();
            string letters = "abcdeijlmnoprstuvzâîă";
            // The letter sequence has one child per character of the string, each named after its
            // character.
            game.LetterSequence = Scene.Seq("Letter", null, 0, letters.Select(c => c.ToString()).ToArray());
            Host.MakePrefab(game.LetterSequence.gameObject);
            game.Leaves = Scene.Add<ObjectSequence>("Leaves");
            // Layout k holds k + 4 leaves, from 4 leaves for k 0 up to 10 for k 6, and leaf l sits
            // at x l - 4.
            for (int k = 0; k < 7; k++)
            {
                Transform layout = Scene.Obj("Layout" + k, game.Leaves.transform).transform;
                for (int l = 0; l < k + 4; l++)
                {
                    // Leaves start on child 1, "solved", which is also the index the win test
                    // expects once a hidden leaf is filled.
                    ObjectSequence leaf = Scene.Seq("Leaf" + l, layout, 1, "open", "solved");
                    leaf.transform.localPosition = new Vector3(l - 4f, 0f, 0f);
                    leaf.gameObject.AddComponent<PolygonCollider2D>();
                }
            }
            Scene.Listed(game.Leaves);
            Host.Run(0.1f);
            return game;
        }

        /// <summary>
        /// The leaves of the word shown whose letter is hidden, and the button of that letter.
        /// </summary>
        private static List<(GameObject leaf, GameObject button)> Hidden(LeavesAndWordsGame game)
        {
            var hidden = new List<(GameObject, GameObject)>();
            foreach (Transform leaf in game.Leaves.CurrentChild.transform)
            {
                // The letter is found by going from the leaf's current child to its first child,
                // an ObjectSequence, and taking that sequence's current child name.
                string letter = leaf.GetComponent<ObjectSequence>().CurrentChild.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChild.name;
                // Only n and m have buttons, so only those letters count as hidden.
                if (letter == "n" || letter == "m")
                {
                    hidden.Add((leaf.gameObject, game.Buttons[letter == "n" ? 0 : 1]));
                }
            }
            return hidden;
        }

        [Fact]
        public void TheHiddenLetterThenTwoWordsOfTwoLettersWin()
        {
            LeavesAndWordsGame game = Build();
            var hidden = Hidden(game);
            Assert.Single(hidden);
            Assert.True(Host.Click(hidden[0].button));
            Host.Run(1.1f);
            for (int word = 0; word < 2; word++)
            {
                Assert.Null(Scene.Result);
                hidden = Hidden(game);
                Assert.Equal(2, hidden.Count);
                foreach (var (leaf, button) in hidden)
                {
                    // The first word clicks leaf then button and the second clicks button then
                    // leaf, so both orders must be accepted.
                    Assert.True(Host.Click(word == 0 ? leaf : button));
                    Assert.True(Host.Click(word == 0 ? button : leaf));
                }
                Assert.All(hidden, h => Assert.Equal(1u, h.leaf.GetComponent<ObjectSequence>().CurrentChildIndex));
                Host.Run(1.1f);
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void WrongButtonsCostLivesAndAreDisabledForTheWordAndTheLastLifeLoses()
        {
            LeavesAndWordsGame game = Build();
            var right = Hidden(game)[0].button;
            var wrong = game.Buttons.First(b => b != right);
            Assert.True(Host.Click(wrong));
            // A wrong button refuses a second click during the same word, and the life count shows
            // it cost only one life.
            Assert.False(Host.Click(wrong));
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            Host.Click(right);
            Host.Run(1.1f);
            var hidden = Hidden(game);
            Assert.True(Host.Click(hidden[0].leaf));
            // A wrong button after selecting a leaf costs a life too, leaving 1.
            Assert.True(Host.Click(game.Buttons.First(b => b != hidden[0].button)));
            Assert.Equal(1, Scene.LivesLeft(game.lifeHud));
            Assert.Null(Scene.Result);
            // A second wrong pick on the next hidden leaf takes the last life.
            Host.Click(hidden[1].leaf);
            Host.Click(game.Buttons.First(b => b != hidden[1].button));
            Scene.Ends(0);
        }
    }
}
