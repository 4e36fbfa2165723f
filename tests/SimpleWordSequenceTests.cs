/*
 * Tests for the letter-matching game build a prefab sequence of 29 WordLetter bushes, each with a
 * letter and a child sequence showing it in upper case. Three positions stand at x 0, 4 and 8, and
 * three mushrooms hold a, b and c. The letter function sets each bush's letter, by default a, b
 * and c in turn. Bushes finds the bushes the game placed by their PolygonCollider2D at each
 * position, while Letter and Mushroom read and match letters. The tests cover winning rounds,
 * losing lives, and redrawing a round of equal letters.
 */
using System;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class SimpleWordSequenceTests
    {
        private static readonly string[] Letters = { "a", "b", "c" };

        private static SimpleWordSequence Build(Func<int, string> letter, int seed = 4)
        {
            Scene.Begin(seed);
            SimpleWordSequence game = Scene.Add<SimpleWordSequence>("Game");
            ObjectSequence bushes = Scene.Add<ObjectSequence>("LetterBushes");
            for (int k = 0; k < 29; k++)
            {
                WordLetter word = Scene.Add<WordLetter>("Word" + k, bushes.transform);
                word.Letter = letter(k);
                GameObject bush = Scene.Obj("Bush", word.transform);
                bush.AddComponent<PolygonCollider2D>();
                bush.AddComponent<SpriteRenderer>();
                // The letter child is named in upper case; Letter lowers it to compare with
                // mushroom names.
                Scene.Seq("Letter", bush.transform, 0, letter(k).ToUpper());
            }
            // The bush sequence becomes a prefab for the game to copy from.
            game.LetterBushes = Host.MakePrefab(Scene.Listed(bushes).gameObject).GetComponent<ObjectSequence>();
            game.Positions = Letters.Select((l, i) => Scene.Obj("Position" + i, null, i * 4f, 3f).transform).ToArray();
            game.MushRooms = Letters.Select((l, i) => Scene.Seq("Mushroom" + i, null, 0, l)).ToArray();
            foreach (ObjectSequence mushroom in game.MushRooms)
            {
                mushroom.gameObject.AddComponent<BoxCollider2D>();
            }
            game.StarFX = Scene.Effect<ParticleSystemCleaner>();
            game.ClickFX = Scene.Clip("click");
            game.GoodFX = Scene.Clip("good");
            game.BadFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            // Two rounds keep the winning test short.
            game.ToAsk = 2;
            Host.Step();
            return game;
        }

        private static SimpleWordSequence Build() => Build(k => Letters[k % 3]);

        /// <summary>The bushes standing at the three positions, as the player sees them.</summary>
        private static GameObject[] Bushes(SimpleWordSequence game) => game.Positions
            .SelectMany(p => Physics2D.OverlapCircleAll(p.position, 0.1f)).OfType<PolygonCollider2D>().Select(c => c.gameObject).ToArray();

        private static string Letter(GameObject bush) => bush.GetComponentInChildren<ObjectSequence>().CurrentChild.name.ToLower();

        /// <summary>
        /// With same true this picks the mushroom with the bush's letter; with false it picks the
        /// first one with another letter.
        /// </summary>
        private static GameObject Mushroom(SimpleWordSequence game, GameObject bush, bool same) => game.MushRooms.First(m => (m.CurrentChild.name == Letter(bush)) == same).gameObject;

        [Fact]
        public void EachBushPairedWithItsLettersMushroomWins()
        {
            SimpleWordSequence game = Build();
            for (int round = 0; round < game.ToAsk; round++)
            {
                GameObject[] bushes = Bushes(game);
                Assert.Equal(3, bushes.Length);
                foreach (GameObject bush in bushes)
                {
                    // A bush is clicked, then its mushroom; after one frame the matched bush must
                    // take no more clicks.
                    Assert.True(Host.Click(bush));
                    Assert.True(Host.Click(Mushroom(game, bush, true)));
                    Host.Step();
                    Assert.False(Host.Click(bush));
                }
                Assert.Null(Scene.Result);
                // Two seconds bring the next round's bushes.
                Host.Run(2f);
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void ADifferentLetterCostsALifeAndTheLastLifeLoses()
        {
            SimpleWordSequence game = Build();
            GameObject bush = Bushes(game)[0];
            for (int lives = 2; lives > 0; lives--)
            {
                // The same unmatched bush is paired with a wrong mushroom each time, losing one
                // life per pair.
                Host.Click(bush);
                Host.Click(Mushroom(game, bush, false));
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHud));
            }
            // Mushroom first and bush second also pair, so this third wrong pair ends the game
            // with 0.
            Host.Click(Mushroom(game, bush, false));
            Host.Click(bush);
            Scene.Ends(0);
        }

        [Fact]
        public void ARoundOfThreeSameLettersIsDrawnAgain()
        {
            // With seed 2 the first three bushes drawn all show "a".
            SimpleWordSequence game = Build(k => k == 28 ? "b" : "a", 2);
            // Only bush 28 is b, so a b on screen means the all-a draw was replaced.
            string[] letters = Bushes(game).Select(Letter).ToArray();
            Assert.Equal(3, letters.Length);
            Assert.Contains("b", letters);
            Assert.Empty(Host.Errors);
        }
    }
}
