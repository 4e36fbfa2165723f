/*
 * Tests for the fill-the-gap game build five sentences, each a SentenceBoxes with two clickable
 * boxes whose BoxString words come from sun, sea and sky. Three word buttons each hold one child
 * named after its word. Sentence s gets the words (s + b) % 3, so one of the three words always
 * fits neither box, and Wrong finds that button. Pick clicks two objects and runs a second so the
 * game can judge the pair. The tests cover filling both boxes, a solved box ignoring clicks, and a
 * wrong pair costing a life.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SentenceMissingStringIssueGameTests
    {
        private static readonly string[] Words = { "sun", "sea", "sky" };

        private static SentenceMissingStringIssueGame Build()
        {
            Scene.Begin(2);
            SentenceMissingStringIssueGame game = Scene.Add<SentenceMissingStringIssueGame>("Game");
            game.TextSequence = Scene.Add<ObjectSequence>("Text");
            for (int s = 0; s < 5; s++)
            {
                SentenceBoxes sentence = Scene.Add<SentenceBoxes>("Sentence" + s, game.TextSequence.transform);
                sentence.MissingStrings = new GameObject[2];
                for (int b = 0; b < 2; b++)
                {
                    // Box b sits at x 3b inside its sentence; sentence 0 gets sun and sea, and
                    // sentence 4 gets sea and sky.
                    GameObject box = sentence.MissingStrings[b] = Scene.Clickable("Box" + b, sentence.transform, b * 3f);
                    box.AddComponent<SpriteRenderer>();
                    box.AddComponent<BoxString>().str = Words[(s + b) % 3];
                }
            }
            // The sentences are listed only after all five are built, so the sequence holds each
            // one as an alternative.
            Scene.Listed(game.TextSequence);
            // Each button is a one-child sequence under its own holder at x 3i, y -4, so its
            // CurrentChild.name is its word.
            game.BtnSequence = Words.Select((w, i) => Scene.Seq("Button", Scene.Obj("Holder" + i, null, i * 3f, -4f).transform, 0, w)).ToArray();
            foreach (ObjectSequence button in game.BtnSequence)
            {
                button.gameObject.AddComponent<BoxCollider2D>();
            }
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.ClickFX = Scene.Clip("click");
            game.GoodFX = Scene.Clip("good");
            game.BadFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            // One frame lets the game start and show its first sentence.
            Host.Step();
            return game;
        }

        private static GameObject[] Boxes(SentenceMissingStringIssueGame game) => game.TextSequence.CurrentChild.GetComponent<SentenceBoxes>().MissingStrings;

        private static GameObject Button(SentenceMissingStringIssueGame game, string word) => game.BtnSequence.First(b => b.CurrentChild.name == word).gameObject;

        /// <summary>The button whose word fits no box of the sentence shown.</summary>
        private static GameObject Wrong(SentenceMissingStringIssueGame game) => game.BtnSequence.First(b => Boxes(game).All(x => x.GetComponent<BoxString>().str != b.CurrentChild.name)).gameObject;

        /// <summary>
        /// The two objects may be a box and a button in either order.
        /// </summary>
        private static void Pick(GameObject first, GameObject second)
        {
            Assert.True(Host.Click(first));
            Assert.True(Host.Click(second));
            Host.Run(1f);
        }

        [Fact]
        public void EveryBoxGivenItsWordWins()
        {
            SentenceMissingStringIssueGame game = Build();
            GameObject[] boxes = Boxes(game);
            Pick(boxes[0], Button(game, boxes[0].GetComponent<BoxString>().str));
            // A correctly filled box is scaled to zero.
            Assert.Equal(Vector3.zero, boxes[0].transform.localScale);
            // This pick goes button first, which shows the order inside a pair does not matter.
            Pick(Button(game, boxes[1].GetComponent<BoxString>().str), boxes[1]);
            Assert.Null(Scene.Result);
            // The win must come within 3 seconds of the last pair.
            Scene.Ends(1, 3f);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void ASolvedBoxTakesNoMoreClicks()
        {
            SentenceMissingStringIssueGame game = Build();
            GameObject box = Boxes(game)[0];
            Pick(box, Button(game, box.GetComponent<BoxString>().str));
            // Clicking the solved box and then the wrong button must not form a pair, so no life
            // is lost.
            Host.Click(box);
            Host.Click(Wrong(game));
            Host.Run(1f);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AWrongPairCostsALifeAndClearsBothPicksAndTheLastLifeLoses()
        {
            SentenceMissingStringIssueGame game = Build();
            GameObject box = Boxes(game)[0];
            Pick(box, Wrong(game));
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            // A single click costs nothing. The box stays picked, so the wrong button clicked a
            // second later makes another wrong pair and leaves one life.
            Host.Click(box);
            Host.Run(1f);
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            Host.Click(Wrong(game));
            Host.Run(1f);
            Assert.Equal(1, Scene.LivesLeft(game.lifeHud));
            // A third wrong pair, clicked button first, takes the last life.
            Pick(Wrong(game), box);
            Scene.Ends(0);
        }
    }
}
