/*
 * Tests for the synonym game build six products, each a clickable sprite with a Words sequence
 * from word0 to word11, and six positions one unit above them. Words 2k and 2k+1 form a pair.
 * Pairs groups the shown products by word index over two and keeps groups that show both words.
 * Pick clicks two products and then runs for a given time. The tests check that all pairs over
 * ToAsk rounds win, that clicking a product twice drops it, and that a non-pair costs a life.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SinonymsGameScriptTests
    {
        private static SinonymsGameScript Build()
        {
            Scene.Begin(5);
            SinonymsGameScript game = Scene.Add<SinonymsGameScript>("Game");
            game.Products = new GameObject[6];
            game.Positions = new GameObject[6];
            string[] words = Enumerable.Range(0, 12).Select(w => "word" + w).ToArray();
            for (int i = 0; i < 6; i++)
            {
                GameObject product = game.Products[i] = Scene.Obj("Product" + i, null, i * 2f);
                product.AddComponent<SpriteRenderer>();
                product.AddComponent<PolygonCollider2D>();
                Scene.Seq("Words", product.transform, 0, words);
                game.Positions[i] = Scene.Obj("Position" + i, null, i * 2f, 1f);
            }
            game.min = 0;
            game.max = 10;
            game.Saladd = Host.MakePrefab(Scene.Obj("Salad"));
            game.HipoHead = Scene.Seq("HipoHead", null, 0, "idle", "eat", "sad");
            game.HipoHeadPosition = Scene.Obj("HeadPosition", null, 0f, 5f);
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.ClickFX = Scene.Clip("click");
            game.GoodFX = Scene.Clip("good");
            game.BadFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            // Three rounds: more pairs than the five even starts from 0 to 8.
            game.ToAsk = 3;
            Host.Step();
            return game;
        }

        /// <summary>
        /// The index of the word shown by the product's Words sequence.
        /// </summary>
        private static int Word(GameObject product) => (int)product.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChildIndex;

        /// <summary>The products showing the two words of a synonym pair (2k and 2k+1).</summary>
        private static GameObject[][] Pairs(SinonymsGameScript game) => game.Products.GroupBy(p => Word(p) / 2)
            .Where(g => g.Select(Word).Distinct().Count() == 2).Select(g => g.ToArray()).ToArray();

        private static void Pick(GameObject first, GameObject second, float seconds = 0f)
        {
            Assert.True(Host.Click(first));
            Assert.True(Host.Click(second));
            Host.Run(seconds);
        }

        [Fact]
        public void ClickingBothWordsOfEachPairWins()
        {
            SinonymsGameScript game = Build();
            for (int round = 0; round < game.ToAsk; round++)
            {
                GameObject[][] pairs = Pairs(game);
                // Each round must show exactly two pairs among the six products.
                Assert.Equal(2, pairs.Length);
                foreach (GameObject[] pair in pairs)
                {
                    Assert.Null(Scene.Result);
                    // 4.5 seconds let the pair clear and, after the second pair, the next round
                    // appear.
                    Pick(pair[0], pair[1], 4.5f);
                }
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void ClickingAProductAgainDeselectsIt()
        {
            SinonymsGameScript game = Build();
            GameObject[][] pairs = Pairs(game);
            // Clicking the same product twice deselects it at no cost, so the next pair is judged
            // fresh.
            Pick(pairs[0][0], pairs[0][0]);
            Pick(pairs[1][0], pairs[1][1], 1.5f);
            // A right pair shrinks its second product to zero scale within 1.5 seconds.
            Assert.Equal(Vector3.zero, pairs[1][1].transform.localScale);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void ANonPairCostsALifeAndClearsTheSelectionAndTheLastLifeLoses()
        {
            SinonymsGameScript game = Build();
            GameObject[][] pairs = Pairs(game);
            // A product in no shown pair, so it is wrong beside any other.
            GameObject odd = game.Products.Except(pairs.SelectMany(p => p)).First();
            // Products from different pairs cost a life and clear both picks, so the right pair
            // after them still counts.
            Pick(pairs[0][0], pairs[1][0]);
            Assert.Equal(2, Scene.LivesLeft(game.lifeHud));
            Pick(pairs[1][0], pairs[1][1], 3.5f);
            Assert.Equal(Vector3.zero, pairs[1][1].transform.localScale);
            // Two more non-pairs, the second clicked odd first, take the last two lives.
            Pick(pairs[0][0], odd);
            Assert.Equal(1, Scene.LivesLeft(game.lifeHud));
            Pick(odd, pairs[0][1]);
            Scene.Ends(0);
        }
    }
}
