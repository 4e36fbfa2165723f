/*
 * Drives a SnailWordGame built in code through rounds of filling blanks with symbol buttons. Build
 * makes two sentences of 13 lines of three words, and only words whose index exceeds the sentence
 * index become blanks, so each round shows three blanks: two above and one below. Blanks gathers
 * the blanks of the lines currently shown, and Button picks a button whose symbol matches or
 * differs from a blank's. One test fills every blank over all rounds and expects a win with full
 * lives; the other spends the lives on wrong symbols and expects a loss.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SnailWordGameTests
    {
        private static readonly string[] Simbols = { "a", "b", "c" };

        private static SnailWordGame Build()
        {
            Scene.Begin(6);
            SnailWordGame game = Scene.Add<SnailWordGame>("Game");
            game.Sentences = new ObjectSequence[2];
            for (int s = 0; s < 2; s++)
            {
                // Sentence s starts at x 21 and y -3s, one row below the other, and SentenceIndex
                // tags it with s.
                ObjectSequence sentence = game.Sentences[s] = Scene.Add<ObjectSequence>("Sentence" + s, null, 21f, s * -3f);
                sentence.gameObject.AddComponent<SentenceIndex>().index = s;
                for (int k = 0; k < 13; k++)
                {
                    MaxHiddenLettersIndex line = Scene.Add<MaxHiddenLettersIndex>("Line" + k, sentence.transform);
                    // maxIndex equals the number of blanks each line holds: 2 in the upper
                    // sentence and 1 in the lower.
                    line.maxIndex = 2 - s;
                    for (int w = 0; w < 3; w++)
                    {
                        GameObject word = Scene.Obj("Word" + w, line.transform, w * 2f);
                        Scene.Seq("Look", word.transform, 0, "snail", "shell");
                        // Only words after index s get a collider and a symbol, so upper lines
                        // have blanks at words 1 and 2 and lower lines only at word 2.
                        if (w > s)
                        {
                            word.AddComponent<BoxCollider2D>();
                            word.AddComponent<SnailIndex>().simbol = Simbols[(k + w) % 3];
                        }
                    }
                }
                Scene.Listed(sentence);
            }
            game.Buttons = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                game.Buttons[i] = Scene.Clickable("Button" + i, null, i * 2f, -8f);
                game.Buttons[i].AddComponent<SnailIndex>().simbol = Simbols[i];
            }
            // The test later reads a filled blank's second child as an ObjectSequence whose
            // current child is named after the symbol, which matches the child names of this
            // prefab.
            game.SimbolPrefab = Host.MakePrefab(Scene.Seq("Simbol", null, 0, Simbols).gameObject).GetComponent<ObjectSequence>();
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.ClickFX = Scene.Clip("click");
            game.GoodFX = Scene.Clip("good");
            game.BadFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            // Fourteen rounds: each sequence shows more lines than the 13 it holds.
            game.ToAsk = 14;
            Host.Step();
            return game;
        }

        /// <summary>The blanks of both sentences shown.</summary>
        private static SnailIndex[] Blanks(SnailWordGame game) => game.Sentences
            .SelectMany(s => s.CurrentChild.transform.Cast<Transform>()).Select(t => t.GetComponent<SnailIndex>()).Where(b => b != null).ToArray();

        /// <summary>
        /// The three buttons carry distinct symbols, so with same true exactly one matches; with
        /// same false the first differing button is taken.
        /// </summary>
        private static GameObject Button(SnailWordGame game, SnailIndex blank, bool same) => game.Buttons.First(b => (b.GetComponent<SnailIndex>().simbol == blank.simbol) == same);

        [Fact]
        public void EveryBlankGivenItsSymbolWins()
        {
            SnailWordGame game = Build();
            for (int round = 0; round < game.ToAsk; round++)
            {
                // Blanks lists the upper sentence first, so blanks[2] is the lower sentence's only
                // blank.
                SnailIndex[] blanks = Blanks(game);
                Assert.Equal(3, blanks.Length);
                // Filled alternately: the lower sentence's only blank comes between the upper's two;
                // every other round the symbol is picked before the blank.
                foreach (SnailIndex blank in new[] { blanks[0], blanks[2], blanks[1] })
                {
                    Assert.True(Host.Click(round % 2 == 0 ? blank.gameObject : Button(game, blank, true)));
                    Assert.True(Host.Click(round % 2 == 0 ? Button(game, blank, true) : blank.gameObject));
                    // A blank that has its symbol shows it in its second child and refuses any
                    // further click.
                    Assert.Equal(blank.simbol, blank.transform.GetChild(1).GetComponent<ObjectSequence>().CurrentChild.name);
                    Assert.False(Host.Click(blank.gameObject));
                    if (blank == blanks[2])
                    {
                        // 1.6 s after the lower blank is filled, the upper sentence, which started
                        // at x 21, sits at 0 and the lower one sits 21 further left.
                        Host.Run(1.6f);
                        Assert.Equal(0f, game.Sentences[0].transform.position.x, 3);
                        Assert.Equal(-21f, game.Sentences[1].transform.position.x, 3);
                    }
                }
                // No result is expected mid-game, and 2 s pass before the next round's blanks are
                // read.
                Assert.Null(Scene.Result);
                Host.Run(2f);
            }
            // After all 14 rounds the game is expected to end with 1 and all 3 lives kept.
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void AWrongSymbolCostsALifeAndTheLastLifeLoses()
        {
            SnailWordGame game = Build();
            SnailIndex blank = Blanks(game)[0];
            // Each wrong symbol, picked before the blank, takes one of the 3 lives, leaving 2 and
            // then 1.
            for (int lives = 2; lives > 0; lives--)
            {
                Host.Click(Button(game, blank, false));
                Host.Click(blank.gameObject);
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHud));
            }
            // The last miss, with the blank clicked first this time, takes the final life, and the
            // game ends with 0.
            Host.Click(blank.gameObject);
            Host.Click(Button(game, blank, false));
            Scene.Ends(0);
        }
    }
}
