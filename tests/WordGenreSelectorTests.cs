/*
 * Plays WordGenreSelector with one word shown at a time, taken from a plural group and a singular
 * group, which must go into the matching basket. The word sequence slides in and out through two
 * paused tweens made here, and their completion callbacks call back into the game. Touching the
 * cover reveals the group, and a right basket counts the word as asked. A wrong basket costs a
 * life and brings the next word without counting it.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class WordGenreSelectorTests
    {
        private static WordGenreSelector Build()
        {
            Scene.Begin(1);
            WordGenreSelector game = Scene.Add<WordGenreSelector>("Game");
            // The words start at x -10, and the moveIn tween brings them to 0.
            game.WordsSequence = Scene.Add<ObjectSequence>("Words", null, -10f);
            foreach (string group in new[] { "plural", "singular" })
            {
                // Child 0 is the plural group and child 1 the singular group, with five words
                // each.
                Scene.Seq(group, game.WordsSequence.transform, 0, group + "0", group + "1", group + "2", group + "3", group + "4");
            }
            Scene.Listed(game.WordsSequence);
            // The cover's children are 0 closed, 1 singular and 2 plural.
            game.CoverSequence = Scene.Seq("Cover", null, 0, "closed", "singular", "plural");
            game.CoverSequence.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            game.SingularBasket = Scene.Clickable("SingularBasket", null, -5.7f, -4f);
            game.PluralBasket = Scene.Clickable("PluralBasket", null, 4.8f, -4f);
            game.PoofFX = Scene.Effect<ParticleSystemCleaner>();
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.GoodFX = Scene.Clip("good");
            game.BadFX = Scene.Clip("bad");
            game.lifeHUD = Scene.Lives(3);
            game.ToAsk = 3;
            Transform words = game.WordsSequence.transform;
            // Both tweens are paused and not auto-killed, so they outlive completion and can be
            // played again for each word; the end of moveIn calls SetActive and the end of moveOut
            // calls RessetComponents.
            words.DOLocalMoveX(0f, 0.5f).SetId("moveIn").SetAutoKill(false).Pause().OnComplete(game.SetActive);
            words.DOLocalMoveX(10f, 0.5f).SetId("moveOut").SetAutoKill(false).Pause().OnComplete(game.RessetComponents);
            return game;
        }

        private static bool Singular(WordGenreSelector game) => game.WordsSequence.CurrentChildIndex == 1;

        /// <summary>
        /// With right true this gives the basket of the shown word's group; with right false it
        /// gives the other basket.
        /// </summary>
        private static GameObject Basket(WordGenreSelector game, bool right) => Singular(game) == right ? game.SingularBasket : game.PluralBasket;

        private static string Word(WordGenreSelector game) => game.WordsSequence.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.name;

        [Fact]
        public void TheRightBasketForEveryWordWinsAndTheTouchedCoverShowsTheGroup()
        {
            WordGenreSelector game = Build();
            Collider2D finger = Scene.Clickable("Finger").GetComponent<Collider2D>();
            HashSet<uint> shown = new HashSet<uint>();
            for (int i = 0; i < game.ToAsk; i++)
            {
                Assert.True(Scene.Play(() => game.canClick));
                Assert.Equal(0u, game.CoverSequence.CurrentChildIndex);
                Assert.True(Host.Contact(game.CoverSequence.GetComponent<Collider2D>(), finger));
                // The finger touching the cover opens it on the word's group: 1 for a singular
                // word and 2 for a plural one.
                Assert.Equal(Singular(game) ? 1u : 2u, game.CoverSequence.CurrentChildIndex);
                shown.Add(game.CoverSequence.CurrentChildIndex);
                Assert.True(Host.Click(Basket(game, true)));
                Assert.Equal(i + 1, game.Asked);
            }
            Scene.Ends(1);
            // Both groups appeared across the three words.
            Assert.Equal(2, shown.Count);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
        }

        [Fact]
        public void AWrongBasketCostsALifeAndMovesOnAndTheLastLifeLoses()
        {
            WordGenreSelector game = Build();
            for (int lives = 2; lives > 0; lives--)
            {
                Assert.True(Scene.Play(() => game.canClick));
                string word = Word(game);
                GameObject wrong = Basket(game, false);
                Assert.True(Host.Click(wrong));
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHUD));
                // A second click on the same basket is refused, yet after the next word comes the
                // basket is still enabled.
                Assert.False(Host.Click(wrong));
                Assert.True(Scene.Play(() => game.canClick));
                Assert.NotEqual(word, Word(game));
                Assert.True(wrong.GetComponent<Collider2D>().enabled);
                // Wrong answers are not counted as asked.
                Assert.Equal(0, game.Asked);
            }
            Assert.True(Scene.Play(() => game.canClick));
            Host.Click(Basket(game, false));
            Scene.Ends(0);
        }
    }
}
