/*
 * Plays WordSubStringGame with five word pictures and a three-letter group shown by slots; each
 * picture that holds the group must be clicked. Asked spells the group from the slots' current
 * letters, and Holding picks the words with an enabled collider whose picture name does or does
 * not contain it. A right click uncovers the picture, and a wrong one costs a life and turns that
 * word off.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class WordSubStringGameTests
    {
        private static readonly string[] Groups = { "che", "chi", "ghe", "ghi" };

        private static WordSubStringGame Build()
        {
            Scene.Begin(4);
            WordSubStringGame game = Scene.Add<WordSubStringGame>("Game");
            // The 45 names cycle through the groups with their index appended; k = 6 gives ghe6,
            // so each name holds exactly one group.
            string[] names = Enumerable.Range(0, 45).Select(k => Groups[k % 4] + k).ToArray();
            game.Words = new ObjectSequence[5];
            for (int i = 0; i < 5; i++)
            {
                game.Words[i] = Scene.Seq("Word" + i, null, 0, names);
                game.Words[i].gameObject.AddComponent<BoxCollider2D>();
                // Each picture gets a Cover as child 0, and the game hides it once the word is
                // found.
                foreach (Transform picture in game.Words[i].transform)
                {
                    Scene.Obj("Cover", picture);
                }
            }
            game.TypeSequence = Scene.Add<ObjectSequence>("Type");
            // The type children come in this order, each with three slots whose letters c, g, h, e
            // and i spell a group; g, h and i spell ghi.
            foreach (string group in new[] { "chi", "ghe", "che", "ghi" })
            {
                Transform type = Scene.Obj(group, game.TypeSequence.transform).transform;
                for (int j = 0; j < 3; j++)
                {
                    Scene.Seq("Slot" + j, type, 0, "c", "g", "h", "e", "i");
                }
            }
            Scene.Listed(game.TypeSequence);
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.GoodFX = Scene.Clip("good");
            game.BadFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            game.ToAsk = 3;
            Host.Step();
            return game;
        }

        /// <summary>The letter group the slots show.</summary>
        private static string Asked(WordSubStringGame game) => string.Concat(game.TypeSequence.CurrentChild.transform.Cast<Transform>()
            .Select(t => t.GetComponent<ObjectSequence>().CurrentChild.name));

        /// <summary>
        /// Words whose collider is off are left out.
        /// </summary>
        private static ObjectSequence[] Holding(WordSubStringGame game, bool holds) => game.Words
            .Where(w => w.GetComponent<BoxCollider2D>().enabled && w.CurrentChild.name.Contains(Asked(game)) == holds).ToArray();

        [Fact]
        public void EveryWordHoldingTheGroupAskedWins()
        {
            WordSubStringGame game = Build();
            for (int round = 0; round < game.ToAsk; round++)
            {
                for (int ask = 0; ask < 5; ask++)
                {
                    Assert.Null(Scene.Result);
                    // Five right words are clicked in each round, each taken afresh from Holding,
                    // with 1.5 s after each click.
                    ObjectSequence word = Holding(game, true)[0];
                    Assert.True(Host.Click(word.gameObject));
                    Assert.False(word.CurrentChild.transform.GetChild(0).gameObject.activeSelf);
                    Host.Run(1.5f);
                }
                Host.Run(1f);
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void AWordWithoutTheGroupCostsALifeAndIsDisabledAndTheLastLifeLoses()
        {
            WordSubStringGame game = Build();
            ObjectSequence[] wrong = Holding(game, false);
            Assert.True(Host.Click(wrong[0].gameObject));
            // The refused word's collider is off, so a second click on it is not taken.
            Assert.False(Host.Click(wrong[0].gameObject));
            Assert.True(Host.Click(wrong[1].gameObject));
            Assert.Equal(1, Scene.LivesLeft(game.lifeHud));
            // A right word costs nothing and brings no result, and the next wrong word takes the
            // last life.
            Host.Click(Holding(game, true)[0].gameObject);
            Host.Run(1.5f);
            Assert.Null(Scene.Result);
            Host.Click(Holding(game, false)[0].gameObject);
            Scene.Ends(0);
        }
    }
}
