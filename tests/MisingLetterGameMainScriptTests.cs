/*
 * Plays a missing-letter game in which three letter tops sit in a frame, three couches each show
 * one word with a gap, and a letter fills a gap when a top and a gap are clicked in either order.
 * Build also sets up the tangle prefabs, a head with a trigger, and four kept DOTween moves whose
 * last one calls DoNext on completion. Gap, Letter and Top read the current word's gap, its
 * expected letter, and a top that does or does not match it. One test fills every gap for ToAsk
 * rounds and wins; the other sends wrong letters that come back as bad tangles at the head until
 * the lives run out.
 */
using System.Linq;
using DG.Tweening;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class MisingLetterGameMainScriptTests
    {
        /// <summary>
        /// Top i starts on letter i, and word w's expected letter is w % 3, so every letter has
        /// exactly one top.
        /// </summary>
        private static readonly string[] Letters = { "a", "e", "i" };

        private static MisingLetterGameMainScript Build()
        {
            Scene.Begin(2);
            MisingLetterGameMainScript game = Scene.Add<MisingLetterGameMainScript>("Game");
            game.Cadru = Scene.Obj("Cadru", null, 0f, 4f);
            game.TanglesSequence = new ObjectSequence[3];
            game.Couch = new ObjectSequence[3];
            Transform couches = Scene.Obj("Couches", null, -10f).transform;
            for (int i = 0; i < 3; i++)
            {
                game.TanglesSequence[i] = Scene.Seq("Top" + i, game.Cadru.transform, (uint)i, Letters);
                game.TanglesSequence[i].gameObject.AddComponent<CircleCollider2D>();
                game.Couch[i] = Scene.Add<ObjectSequence>("Couch" + i, couches, i * 3f, -3f);
                for (int w = 0; w < 9; w++)
                {
                    GameObject word = Scene.Obj("word" + w, game.Couch[i].transform);
                    word.AddComponent<MisingLetterScript>().Letter = Letters[w % 3];
                    // Each word's first child is a clickable "gap" at x 0.5.
                    Scene.Clickable("gap", word.transform, 0.5f);
                }
                Scene.Listed(game.Couch[i]);
            }
            game.tangle = Host.MakePrefab(Scene.Seq("Tangle", null, 0, Letters).gameObject);
            game.BadTanglePrefab = Scene.Seq("BadTangle", null, 0, Letters);
            // The bad tangle prefab gets a collider, so the wrong-letter test can find it with
            // OverlapCircleAll.
            Host.MakePrefab(game.BadTanglePrefab.gameObject).AddComponent<CircleCollider2D>();
            game.Head = Scene.Seq("Head", null, 0, "idle", "happy", "hit");
            // The head's trigger collider is what the bad tangle contacts, and it switches the
            // head to "hit".
            game.Head.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            game.SpawnPosition = Scene.Obj("Spawn", null, 8f, 5f).transform;
            game.StarsFX = Scene.Effect<ParticleSystemCleaner>();
            game.clickFX = Scene.Clip("click");
            game.goodFX = Scene.Clip("good");
            game.badFX = Scene.Clip("bad");
            game.lifeHud = Scene.Lives(3);
            game.ToAsk = 2;
            Transform board = Scene.Obj("Board", null, -10f).transform;
            // These moves are tagged by id, paused and kept alive; the board's move-out completing
            // calls DoNext.
            Kept(couches.DOLocalMoveX(0f, 0.5f), "movein");
            Kept(board.DOLocalMoveX(0f, 0.5f), "move-in");
            Kept(couches.DOLocalMoveX(10f, 0.5f), "moveout");
            Kept(board.DOLocalMoveX(10f, 0.5f), "move-out").OnComplete(game.DoNext);
            return game;
        }

        /// <summary>
        /// SetAutoKill(false) keeps the tween after it completes, and Pause stops it from starting
        /// at once.
        /// </summary>
        private static Tweener Kept(Tweener tween, string id) => tween.SetId(id).SetAutoKill(false).Pause();

        private static GameObject Gap(MisingLetterGameMainScript game, int i) => game.Couch[i].CurrentChild.transform.GetChild(0).gameObject;

        private static string Letter(MisingLetterGameMainScript game, int i) => game.Couch[i].CurrentChild.GetComponent<MisingLetterScript>().Letter;

        /// <summary>
        /// With three distinct letters, right true finds the one matching top, and right false
        /// finds the first of the two others.
        /// </summary>
        private static GameObject Top(MisingLetterGameMainScript game, bool right, int i) => game.TanglesSequence.First(t => (t.CurrentChild.name == Letter(game, i)) == right).gameObject;

        [Fact]
        public void TheRightLetterInEveryGapWins()
        {
            MisingLetterGameMainScript game = Build();
            for (int round = 0; round < game.ToAsk; round++)
            {
                Host.Run(1f);
                for (int i = 0; i < 3; i++)
                {
                    GameObject gap = Gap(game, i);
                    GameObject[] clicks = { Top(game, true, i), gap };
                    // Even couches click the top first and odd couches click the gap first, so
                    // both orders are exercised.
                    Assert.True(Host.Click(clicks[i % 2]));
                    Assert.True(Host.Click(clicks[1 - i % 2]));
                    Host.Run(1.5f);
                    Assert.False(gap.activeSelf);
                    // The filled word must show the expected letter on its second child, and the
                    // gap itself must be off.
                    Assert.Equal(Letter(game, i), gap.transform.parent.GetChild(1).GetComponent<ObjectSequence>().CurrentChild.name);
                }
            }
            Scene.Ends(1);
            Assert.Equal(3, Scene.LivesLeft(game.lifeHud));
        }

        [Fact]
        public void AWrongLetterSendsABadTangleThatGivesClicksBackAtTheHeadAndTheLastLifeLoses()
        {
            MisingLetterGameMainScript game = Build();
            Host.Run(1f);
            for (int lives = 2; lives > 0; lives--)
            {
                GameObject top = Top(game, false, 0);
                Host.Click(top);
                Host.Click(Gap(game, 0));
                Host.Run(0.5f);
                Assert.Equal(lives, Scene.LivesLeft(game.lifeHud));
                Assert.True(Gap(game, 0).activeSelf);
                // Single fails unless exactly one collider is within 0.1 of the spawn point,
                // namely the bad tangle, which must show the wrong top's letter.
                Collider2D bad = Physics2D.OverlapCircleAll(game.SpawnPosition.position, 0.1f).Single();
                Assert.Equal(top.GetComponent<ObjectSequence>().CurrentChild.name, bad.GetComponent<ObjectSequence>().CurrentChild.name);
                Host.Run(2f);
                // While the bad tangle is out, clicks stay closed. Contact sets the head to child
                // 2, "hit", and 1.1 s later clicks reopen and the tangle is gone.
                Assert.False(game.canClick);
                Assert.True(Host.Contact(bad, game.Head.GetComponent<Collider2D>()));
                Assert.Equal(2u, game.Head.CurrentChildIndex);
                Host.Run(1.1f);
                Assert.True(game.canClick);
                Assert.True(bad == null);
            }
            // The third wrong letter takes the last life and loses.
            Host.Click(Top(game, false, 0));
            Host.Click(Gap(game, 0));
            Scene.Ends(0);
        }
    }
}
