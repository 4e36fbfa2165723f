/*
 * Drives a chess-words game through four left and four right word slots, each word slot paired
 * with a chess piece, by clicking right-side words or pieces. Build wires every field the game
 * reads and runs the scene for 0.1 s. Right finds the expected answer from what the scene shows,
 * and Match waits for clicks to open, then clicks that answer. One test plays 20 matches and
 * expects a win with all lives kept. The other checks that a wrong pick costs a life, bounces its
 * piece, and blocks that slot until a good match, and that the last life loses.
 */
using System;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class ChessWordsGameTests
    {
        private static ChessWordsGame Build()
        {
            Scene.Begin(6);
            ChessWordsGame game = Scene.Add<ChessWordsGame>("Game");
            game.lifeHud = Scene.Lives(3);
            // One clip serves as the good, bad and click sound.
            game.GoodFX = game.BadFX = game.ClickFX = Scene.Clip("fx");
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.orangeCadru = new Sprite();
            game.whiteCadru = new Sprite();
            // Five rounds of four left words: more than the 19 left words, so some come back.
            game.ToAsk = 4;
            game.jDuration = 1;
            // Every word sequence gets the same 38 children, so a left and a right word can be
            // compared by their current child index.
            string[] words = Enumerable.Range(0, 38).Select(n => "word" + n).ToArray();
            // Each word sequence hangs under a SpriteRenderer frame; Right finds the highlighted
            // left word by comparing that frame's sprite with orangeCadru.
            Func<string, float, int, ObjectSequence> word = (side, x, i) =>
                Scene.Seq(side + "Word", Scene.Add<SpriteRenderer>(side + "Frame" + i, null, x, i).transform, 0, words);
            Func<string, float, int, ObjectSequence> piece = (side, x, i) => Scene.Listed(Scene.Add<ObjectSequence>(side + "Piece" + i, null, x, i));
            game.LeftWordsSequence = Enumerable.Range(0, 4).Select(i => word("Left", -10f, i)).ToArray();
            game.RightWordsSequence = Enumerable.Range(0, 4).Select(i => word("Right", 10f, i)).ToArray();
            game.LeftChessPieces = Enumerable.Range(0, 4).Select(i => piece("Left", 0f, i)).ToArray();
            // Right pieces start at x -1.768317, the spot the wrong-pick test expects a bounced
            // piece to return to.
            game.RightChessPieces = Enumerable.Range(0, 4).Select(i => piece("Right", -1.768317f, i)).ToArray();
            // Only the right side gets colliders, so only right words and pieces can be clicked;
            // the wrong-pick test watches these colliders being turned off and on.
            foreach (ObjectSequence clicked in game.RightWordsSequence.Concat(game.RightChessPieces))
            {
                clicked.gameObject.AddComponent<BoxCollider2D>();
            }
            Host.Run(0.1f);
            return game;
        }

        /// <summary>
        /// The index of the right word (and piece) that matches the highlighted left word.
        /// </summary>
        private static int Right(ChessWordsGame game)
        {
            // Single throws unless exactly one active left slot has the orange frame, so an
            // unclear highlight fails the test at once.
            int step = Enumerable.Range(0, 4).Single(i => game.LeftChessPieces[i].gameObject.activeSelf
                && game.LeftWordsSequence[i].transform.parent.GetComponent<SpriteRenderer>().sprite == game.orangeCadru);
            // The match is the right word one child index past the left word: a left word on child
            // 4 matches the right word on child 5. If no right word matches, FindIndex returns -1
            // and the caller's array lookup throws.
            return Array.FindIndex(game.RightWordsSequence, w => w.CurrentChildIndex == game.LeftWordsSequence[step].CurrentChildIndex + 1);
        }

        /// <summary>
        /// Waits for clicks to open, then picks the right word or piece.
        /// </summary>
        private static void Match(ChessWordsGame game, bool piece)
        {
            // A null Result means the game has not ended yet.
            Assert.True(Scene.Play(() => game.canClick));
            Assert.Null(Scene.Result);
            Assert.True(Host.Click((piece ? game.RightChessPieces : game.RightWordsSequence)[Right(game)].gameObject));
        }

        [Fact]
        public void MatchingEveryHighlightedWordForRounds0ToToAskWins()
        {
            ChessWordsGame game = Build();
            for (int step = 0; step < 20; step++)
            {
                // Even steps click the word and odd steps click the piece, so both targets must
                // count as a match.
                Match(game, step % 2 == 1);
            }
            Scene.Ends(1);
            Assert.Equal(4, game.Asked);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void AWrongPickCostsALifeBouncesAndWaitsForAGoodMatchAndTheLastLifeLoses()
        {
            ChessWordsGame game = Build();
            // Four good matches come first, so the wrong pick lands after that many rounds.
            for (int step = 0; step < 4; step++)
            {
                Match(game, false);
            }
            Scene.Play(() => game.canClick);
            // Adding 1 modulo 4 always picks another slot: if the right slot is 3, the wrong one
            // is 0.
            int wrong = (Right(game) + 1) % 4;
            Assert.True(Host.Click(game.RightWordsSequence[wrong].gameObject));
            Scene.Play(() => game.canClick);
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            // After the bounce, the piece paired with the wrong word is back at its starting x, to
            // 3 decimals.
            Assert.Equal(-1.768317f, game.RightChessPieces[wrong].transform.localPosition.x, 3);
            // Host.Click returns false here because neither the wrong word nor its piece takes
            // clicks until a good match is made.
            Assert.False(Host.Click(game.RightWordsSequence[wrong].gameObject));
            Assert.False(Host.Click(game.RightChessPieces[wrong].gameObject));
            Match(game, true);
            Scene.Play(() => game.canClick);
            Assert.True(game.RightWordsSequence[wrong].GetComponent<BoxCollider2D>().enabled);
            Assert.True(game.RightChessPieces[wrong].GetComponent<BoxCollider2D>().enabled);
            for (int lives = 1; lives >= 0; lives--)
            {
                Assert.Null(Scene.Result);
                // Each pass clicks the first piece that is not the match and still has its
                // collider on, taking lives from 2 to 1 and then to 0.
                Host.Click(game.RightChessPieces[Enumerable.Range(0, 4).First(i => i != Right(game) && game.RightChessPieces[i].GetComponent<BoxCollider2D>().enabled)].gameObject);
                Scene.Play(() => game.canClick);
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHud));
            }
            Scene.Ends(0);
        }
    }
}
