/*
 * Plays a maze game in which two sample pieces, each a line or a turn, are dragged by clicks into
 * gaps in a path of cells, and then an OK button sends the runner along the path. Build makes two
 * level prefabs, of 5 and 6 cells, and steps once. Fill clicks a sample and then a gap, and Gap
 * maps a gap number to its cell through missingPieces. The tests cover a full win, a filled gap
 * refusing a second piece, a replay rebuilding the same gaps, and wrong pieces costing lives.
 */
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class MazeRunnerTests
    {
        private static MazeRunnerLevelManager Build()
        {
            Scene.Begin(2);
            MazeRunnerLevelManager game = Scene.Add<MazeRunnerLevelManager>("Game");
            game.lifeHUD = Scene.Lives(3);
            game.goodFX = Scene.Clip("good");
            game.clickFX = Scene.Clip("click");
            game.badFX = Scene.Clip("bad");
            game.replayButton = Scene.Clickable("Replay");
            game.levels = new[] { LevelPrefab(5), LevelPrefab(6) };
            Host.Step();
            return game;
        }

        private static MazeRunner LevelPrefab(int cells)
        {
            MazeRunner level = Scene.Add<MazeRunner>("Level");
            Transform t = level.transform;
            level.goodEffectPrefab = Scene.Effect<ParticleSystemCleaner>();
            level.goodPieces = new ObjectSequence[cells];
            for (int i = 0; i < cells; i++)
            {
                // Each cell differs from the others in its sprite or its turn.
                level.goodPieces[i] = Piece("Cell" + i, t, i % 2, i * 2f, 0f);
                level.goodPieces[i].gameObject.AddComponent<MazeCellController>();
                level.goodPieces[i].transform.Rotate(0f, 0f, 90f * (i / 2));
            }
            // Both samples start on "line" and sit at y -3 under the path.
            level.samplePieces = new[] { Piece("Sample0", t, 0, 0f, -3f), Piece("Sample1", t, 0, 2f, -3f) };
            foreach (ObjectSequence sample in level.samplePieces)
            {
                // Only the samples get colliders here, so the samples and whatever colliders
                // MazeCellController brings are what take clicks.
                sample.gameObject.AddComponent<BoxCollider2D>();
            }
            level.rockarelAnimator = Scene.Add<Animator>("Rockarel", t, -2f, 0f);
            level.rockarel = level.rockarelAnimator.transform;
            level.okButton = Scene.Clickable("Ok", t, 8f, -3f);
            return Host.MakePrefab(level.gameObject).GetComponent<MazeRunner>();
        }

        private static ObjectSequence Piece(string name, Transform parent, int current, float x, float y)
        {
            ObjectSequence piece = Scene.Seq(name, parent, (uint)current, "line", "turn");
            piece.transform.localPosition = new Vector3(x, y, 0f);
            foreach (Transform child in piece.transform)
            {
                child.gameObject.AddComponent<SpriteRenderer>();
            }
            return piece;
        }

        private static MazeRunner Level(MazeRunnerLevelManager game) => Scene.Field<MazeRunner>(game, "currentLevel");

        /// <summary>
        /// missingPieces holds indexes into goodPieces, one per gap.
        /// </summary>
        private static ObjectSequence Gap(MazeRunner level, int i) => level.goodPieces[level.missingPieces[i]];

        /// <summary>
        /// A piece counts as shown when its current child's SpriteRenderer is on.
        /// </summary>
        private static bool Shown(ObjectSequence piece) => piece.CurrentChild.GetComponent<SpriteRenderer>().enabled;

        private static void Fill(MazeRunner level, int sample, int gap)
        {
            Host.Click(level.samplePieces[sample].gameObject);
            Host.Click(Gap(level, gap).gameObject);
        }

        [Fact]
        public void EveryGapFilledRightWalksThePathAndWinsAfterTheLastLevel()
        {
            MazeRunnerLevelManager game = Build();
            for (int l = 0; l < 2; l++)
            {
                Assert.Null(Scene.Result);
                MazeRunner level = Level(game);
                // Sample 1 into gap 1 and sample 0 into gap 0 is the correct fill; the next test
                // swaps them to make a wrong one.
                Fill(level, 1, 1);
                Fill(level, 0, 0);
                Host.Click(level.okButton);
                Host.Click(level.okButton);
                Transform end = level.goodPieces[level.goodPieces.Length - 1].transform;
                // The runner must reach the position of the last path cell.
                Assert.True(Scene.Play(() => level.rockarel.position == end.position));
                Assert.True(Scene.Play(() => Level(game) != level));
                Host.Step();
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHUD));
        }

        [Fact]
        public void AFilledGapTakesNoOtherPieceAndReplayRebuildsTheLevel()
        {
            MazeRunnerLevelManager game = Build();
            MazeRunner level = Level(game);
            Fill(level, 0, 0);
            // Gap 0 is already filled, so sample 1 is not taken and stays shown.
            Fill(level, 1, 0);
            Assert.True(Shown(level.samplePieces[1]));
            Assert.True(Host.Click(game.replayButton));
            Host.Step();
            // The old level is destroyed on replay, yet its managed missingPieces array can still
            // be read, which lets the next line compare the gaps.
            Assert.True(level == null);
            Assert.Equal(level.missingPieces, Level(game).missingPieces);
            // The rebuilt level's first gap starts empty again.
            Assert.False(Shown(Gap(Level(game), 0)));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WrongPiecesCostALifeAndReplayTheSameGapsUntilTheLastLifeLoses()
        {
            MazeRunnerLevelManager game = Build();
            MazeRunner level = Level(game);
            // Samples swapped: both gaps get the wrong piece.
            Fill(level, 0, 1);
            Fill(level, 1, 0);
            Host.Click(level.okButton);
            // OK with a wrong fill costs one life, and the level is rebuilt with the same gaps.
            Assert.Equal(2, Scene.LivesLeft(game.lifeHUD));
            Assert.True(Scene.Play(() => Level(game) != level));
            Host.Step();
            Assert.Equal(level.missingPieces, Level(game).missingPieces);
            // Two more presses of OK on the unfilled rebuilt level take the last two lives.
            for (int i = 0; i < 2; i++)
            {
                Host.Click(Level(game).okButton);
                Host.Run(1.1f);
            }
            Scene.Ends(0);
        }
    }
}
