/*
 * Plays TrapTheMouseLevelManager over two identical 5 by 5 level prefabs built in code, in which
 * the mouse starts at 2_2 with a single way out. Each cell starts blocked or open, and clicks go
 * to the level, which moves the mouse along the neighbour lists built here. StepUp blocks a far
 * cell so that the mouse takes its one move to 2_3. The tests then block 2_4 to trap it, or block
 * elsewhere so it escapes, or click cells that must be refused.
 */
using System.Linq;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class TrapTheMouseTests
    {
        private const int Size = 5;

        // Around the mouse at 2_2 only 2_3 is open, and beyond it the edge cell 2_4.
        private static readonly string[] Blocked = { "2_1", "1_1", "1_2", "3_1", "3_2", "1_3", "3_3" };

        private static TrapTheMouseLevelManager Build()
        {
            Scene.Begin(5);
            TrapTheMouseLevelManager game = Scene.Add<TrapTheMouseLevelManager>("Game");
            game.lifeHud = Scene.Lives(3);
            game.clickFX = Scene.Clip("click");
            game.goodFX = Scene.Clip("good");
            game.badFX = Scene.Clip("bad");
            game.levels = new[] { LevelPrefab(), LevelPrefab() };
            Host.Step();
            return game;
        }

        private static TrapTheMouse LevelPrefab()
        {
            TrapTheMouse level = Scene.Add<TrapTheMouse>("Level");
            level.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            level.poofEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            level.grid = new MultiDimensionalSpriteArray[Size];
            for (int x = 0; x < Size; x++)
            {
                level.grid[x] = new MultiDimensionalSpriteArray { elements = new ObjectSequence[Size] };
                for (int y = 0; y < Size; y++)
                {
                    string place = x + "_" + y;
                    // Cells listed in Blocked start on child 0, blocked, and all others start on
                    // child 1, open.
                    ObjectSequence cell = Scene.Seq("cell_" + place, level.transform, Blocked.Contains(place) ? 0u : 1u, "blocked", "open", "flowers");
                    cell.transform.localPosition = new Vector3(x, y, 0f);
                    cell.gameObject.AddComponent<BoxCollider2D>();
                    cell.gameObject.AddComponent<CellController>().position = new GridPoint { x = x, y = y };
                    level.grid[x].elements[y] = cell;
                }
            }
            for (int x = 0; x < Size; x++)
            {
                for (int y = 0; y < Size; y++)
                {
                    // Even columns meet rows y - 1 and y of the columns beside them, odd ones y and y + 1.
                    int d = x % 2 == 0 ? -1 : 1;
                    // For 2_2 (even, d = -1) this gives 2_1, 2_3, 1_2, 1_1, 3_2 and 3_1, and all
                    // of them except 2_3 are in Blocked.
                    foreach ((int nx, int ny) in new[] { (x, y - 1), (x, y + 1), (x - 1, y), (x - 1, y + d), (x + 1, y), (x + 1, y + d) })
                    {
                        // Neighbours that fall off the grid are dropped, so edge cells have fewer
                        // than six.
                        if (nx >= 0 && nx < Size && ny >= 0 && ny < Size)
                        {
                            level.grid[x][y].GetComponent<CellController>().neighbours.Add(level.grid[nx][ny]);
                        }
                    }
                }
            }
            // The mouse is a child of its cell, so the tests read its place from the parent's
            // name.
            level.mouseAnimator = Scene.Add<Animator>("Mouse", level.grid[2][2].transform);
            level.mouse = level.mouseAnimator.transform;
            // The level becomes a prefab, and the tests reach the level in play through
            // currentLevel.
            return Host.MakePrefab(level.gameObject).GetComponent<TrapTheMouse>();
        }

        private static bool Click(TrapTheMouse level, int x, int y) => Host.Click(level.grid[x][y].gameObject);

        // Blocks the far corner: the mouse steps up to 2_3, its only way out.
        private static void StepUp(TrapTheMouse level)
        {
            Click(level, 0, 0);
            // Scene.Play waits until the level takes clicks again after the mouse's move.
            Assert.True(Scene.Play(() => level.canClick));
            Assert.Equal("cell_2_3", level.mouse.parent.name);
        }

        [Fact]
        public void BlockingTheWayOutTrapsTheMouseInEachLevelAndWins()
        {
            TrapTheMouseLevelManager game = Build();
            for (int l = 0; l < 2; l++)
            {
                TrapTheMouse level = game.currentLevel;
                Assert.True(level.mouse.gameObject.activeInHierarchy);
                StepUp(level);
                Assert.True(level.mouse.gameObject.activeInHierarchy);
                // With 2_4 blocked, the mouse can only move between 2_2 and 2_3, and neither
                // reaches the edge.
                Click(level, 2, 4);
                Assert.True(Scene.Play(() => game.currentLevel != level));
                Host.Step();
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void TheMousesCellAndBlockedCellsTakeNoClick()
        {
            TrapTheMouse level = Build().currentLevel;
            // Neither the mouse's cell nor an already blocked cell may start a turn, and the
            // mouse's cell must not become blocked (child 0).
            Click(level, 2, 2);
            Click(level, 1, 1);
            Assert.True(level.canClick);
            Assert.NotEqual(0u, level.grid[2][2].CurrentChildIndex);
            StepUp(level);
            // StepUp already blocked 0_0, so this click is refused, and 2 s later the mouse has
            // not moved.
            Click(level, 0, 0);
            Assert.True(level.canClick);
            Host.Run(2f);
            Assert.Equal("cell_2_3", level.mouse.parent.name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AnEscapeCostsALifeAndBuildsTheLevelAnewUntilTheLastLifeLoses()
        {
            TrapTheMouseLevelManager game = Build();
            for (int i = 0; i < 3; i++)
            {
                TrapTheMouse level = game.currentLevel;
                Assert.Equal("cell_2_2", level.mouse.parent.name);
                // The level starts over after each escape: the mouse is back on 2_2 and 0_0 is
                // open again.
                Assert.NotEqual(0u, level.grid[0][0].CurrentChildIndex);
                StepUp(level);
                // Blocking 4_0 leaves 2_4 open, so the mouse reaches the edge.
                Click(level, 4, 0);
                Assert.True(Scene.Play(() => game.currentLevel != level));
                // Each escape takes one of the 3 lives, and the third escape leaves none, so the
                // game ends with 0.
                Assert.Equal(2 - i, Scene.LivesLeft(game.lifeHud));
                Host.Step();
            }
            Scene.Ends(0);
        }
    }
}
