/*
 * Plays a hedgehog-and-arrows game over two identical levels, each a prefab with a row of five
 * cells above four apple cells, and steers the hedgehog by clicking cells to set their arrows.
 * Build wires the level manager and steps once. Level reads the manager's private currentLevel
 * field, and SteerToApple clicks a cell four times so that its arrow points at the apple below it.
 * The tests cover winning both levels, arrow turning and the counter-clockwise turn at a missing
 * side, and losing lives on wrong apples with a replay after each one.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class HedgehogFindSylabesTests
    {
        /// <summary>
        /// Apple cell i shows syllable i - 5, and the word holds one object named after each
        /// syllable, so apples and the asked syllable are matched by name.
        /// </summary>
        private static readonly string[] Syllables = { "ma", "pa", "ta", "ca" };

        private static HedgehogFindSylabesLevelManager Build()
        {
            Scene.Begin(4);
            HedgehogFindSylabesLevelManager game = Scene.Add<HedgehogFindSylabesLevelManager>("Game");
            game.lifeHUD = Scene.Lives(3);
            game.goodFX = Scene.Clip("good");
            game.clickFX = Scene.Clip("click");
            game.badFX = Scene.Clip("bad");
            game.replayButton = Scene.Clickable("Replay");
            game.levels = new[] { LevelPrefab(), LevelPrefab() };
            Host.Step();
            return game;
        }

        // A row of five cells, x 0 to 4; under cells 1 to 4 an apple cell each, linked up only.
        private static HedgehogFindSylabes LevelPrefab()
        {
            HedgehogFindSylabes level = Scene.Add<HedgehogFindSylabes>("Level");
            Transform t = level.transform;
            level.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            level.arrowPrefab = Host.MakePrefab(Scene.Obj("Arrow"));
            level.hedgehogTransform = Scene.Obj("Hedgehog", t, -2f, 0f).transform;
            level.word = Scene.Add<ObjectSequence>("Word", t, 0f, 5f);
            level.cells = new HedgehogCellController[9];
            for (int i = 0; i < 9; i++)
            {
                // A cell's x is i % 5 + i / 5 and its y is -(i / 5): cells 0 to 4 sit at x 0 to 4
                // on y 0, and cells 5 to 8 sit at x 1 to 4 on y -1, so cell 5 lies under cell 1.
                HedgehogCellController cell = level.cells[i] = Scene.Clickable("Cell" + i, t, i % 5 + i / 5, -(i / 5)).AddComponent<HedgehogCellController>();
                if (i > 0 && i < 5)
                {
                    cell.leftCell = level.cells[i - 1];
                    // Row cells are linked both ways, left and right.
                    cell.leftCell.rightCell = cell;
                }
                else if (i >= 5)
                {
                    // Lower cells link only up and down to the cell 4 places back, never sideways
                    // to each other.
                    cell.upCell = level.cells[i - 4];
                    cell.upCell.downCell = cell;
                    // The start index is i - 5, so cell 5 shows "ma" and cell 8 shows "ca".
                    cell.appleSequence = Scene.Seq("Apple", cell.transform, (uint)i - 5, Syllables);
                    // Each syllable under the word gets two variants, v0 and v1, and each variant
                    // gets a Hider child.
                    ObjectSequence sylabe = Scene.Seq(Syllables[i - 5], level.word.transform, 0, "v0", "v1");
                    foreach (Transform variant in sylabe.transform)
                    {
                        Scene.Obj("Hider", variant);
                    }
                }
            }
            Scene.Listed(level.word);
            // The level is turned into a prefab, and the manager's levels field holds that
            // prefab's component.
            return Host.MakePrefab(level.gameObject).GetComponent<HedgehogFindSylabes>();
        }

        /// <summary>
        /// The private field is looked up by the name "currentLevel", so renaming it in the manager
        /// breaks every test.
        /// </summary>
        private static HedgehogFindSylabes Level(HedgehogFindSylabesLevelManager game) => Scene.Field<HedgehogFindSylabes>(game, "currentLevel");

        // Four clicks turn an arrow down on the cell above an apple of (or not of) the syllable asked.
        private static ObjectSequence SteerToApple(HedgehogFindSylabes level, bool right)
        {
            // Skip(5) leaves only the apple cells. With right true, this takes the first apple
            // whose syllable is the asked one; with right false, the first that differs. First
            // throws if no apple qualifies.
            HedgehogCellController apple = level.cells.Skip(5).First(c => (c.appleSequence.CurrentChild.name == level.word.CurrentChild.name) == right);
            // The rotation test shows four clicks from no arrow step the arrow through 0, 90, 180
            // and 270 degrees, so it ends at 270.
            for (int i = 0; i < 4; i++)
            {
                Assert.True(Host.Click(apple.upCell.gameObject));
            }
            return apple.appleSequence;
        }

        [Fact]
        public void AnArrowDownToTheAskedAppleEndsEachLevelAndWins()
        {
            HedgehogFindSylabesLevelManager game = Build();
            for (int l = 0; l < 2; l++)
            {
                HedgehogFindSylabes level = Level(game);
                SteerToApple(level, true);
                // A finished level is swapped out, so currentLevel changing marks success.
                Assert.True(Scene.Play(() => Level(game) != level));
                Host.Step();
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
        }

        [Fact]
        public void ArrowsTurnByQuartersAndAMissingSideTurnsThemCounterClockwise()
        {
            HedgehogFindSylabes level = Level(Build());
            HedgehogCellController cell = level.cells[2];
            // The first click adds an arrow at 0 degrees, and each further click turns it another
            // quarter.
            foreach (float z in new[] { 0f, 90f, 180f, 270f })
            {
                Host.Click(cell.gameObject);
                Assert.Equal(z, cell.arrow.eulerAngles.z, 1);
            }
            // A fifth click removes the arrow.
            Host.Click(cell.gameObject);
            Assert.True(cell.arrow == null);
            // Apple cells never get an arrow.
            Host.Click(level.cells[5].gameObject);
            Assert.True(level.cells[5].arrow == null);
            Host.Click(cell.gameObject);
            Host.Click(cell.gameObject);
            // Up is missing at cell 2: the hedgehog turns left there, never on to cell 3.
            float farthest = 0f;
            // This runs up to 6 s and keeps the largest x the hedgehog reaches; it stops early
            // only if x passes 2.5, that is, past cell 2.
            Scene.Play(() => (farthest = Mathf.Max(farthest, level.hedgehogTransform.position.x)) > 2.5f, 6f);
            Assert.Equal(2f, farthest, 2);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WrongApplesAreEatenForALifeReplaysAskAgainUntilTheLastLifeLoses()
        {
            HedgehogFindSylabesLevelManager game = Build();
            // The asked syllable is read once, and each replayed level must ask the same one.
            string asked = Level(game).word.CurrentChild.name;
            for (int i = 0; i < 3; i++)
            {
                HedgehogFindSylabes level = Level(game);
                Assert.Equal(asked, level.word.CurrentChild.name);
                ObjectSequence apple = SteerToApple(level, false);
                // The apple is eaten once its sequence is destroyed, at which point Unity's ==
                // reports null.
                Assert.True(Scene.Play(() => apple == null));
                // The first two wrong apples leave 2 and then 1 life, and the replay button
                // restarts the level; the third takes the last life, so there is no replay.
                if (i < 2)
                {
                    Host.Run(3f);
                    Assert.Equal(2 - i, Scene.LivesLeft(game.lifeHUD));
                    Assert.True(Host.Click(game.replayButton));
                    Host.Step();
                }
            }
            Scene.Ends(0);
        }
    }
}
