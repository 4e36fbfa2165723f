/*
 * Runs the game from the console: it builds the game's objects in code, listens for the static
 * GameOver result, then loops reading a balloon number per line. Each valid pick is sent to
 * Host.Click, and frames are stepped until the word changes or a result arrives. The run returns 0
 * when the game ends and 1 when input runs out first.
 */
using System;
using EduUtils.Interface;
using EduUtils.Visual;
using UnityEngine;

/// <summary>
/// Plays OwlSylabelCounter in the console. It does the host's part: builds the game's scene in
/// code (scenes are not written), clicks the balloon typed on each line and steps frames.
/// </summary>
public static class Program
{
    public static int Main()
    {
        int? result = null;
        // Subscribed before any frame runs, so a result raised on any step ends the loop below.
        MainGameScript.GameOver += r => result = r;
        Host.Reset();

        OwlSylabelCounter game = new GameObject("Game").AddComponent<OwlSylabelCounter>();
        game.owl = Sequence("Owl", "idle", "sad", "happy");
        // Each name's first character is dropped when printed, so "2casa" shows as "casa".
        game.words = Sequence("Words", "1sol", "2casa", "3pisica", "1pom", "2masa", "3copaci", "1nor", "2lupi", "3albina");
        game.baloons = new GameObject[3];
        game.bottomPositions = new Transform[3];
        game.middlePositions = new Transform[3];
        game.topPositions = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Balloons stand at x = 0, 3 and 6 and start at y -6, the same points as their bottom
            // positions.
            game.baloons[i] = Place("Baloon" + (i + 1), i * 3f, -6f);
            game.baloons[i].AddComponent<BoxCollider2D>();
            game.bottomPositions[i] = Place("Bottom", i * 3f, -6f).transform;
            game.middlePositions[i] = Place("Middle", i * 3f, 0f).transform;
            game.topPositions[i] = Place("Top", i * 3f, 6f).transform;
        }
        GameObject effect = Host.MakePrefab(new GameObject("Poof"));
        effect.AddComponent<ParticleSystem>().duration = 0.5f;
        game.badEffectPrefab = effect.AddComponent<ParticleSystemCleaner>();
        game.goodFX = AudioClip.Create("good", 22050, 1, 44100, false);
        game.badFX = AudioClip.Create("bad", 22050, 1, 44100, false);
        game.lifeHud = new GameObject("Lives").AddComponent<LifeHUD>();
        for (int i = 0; i < 3; i++)
        {
            // One child per life; the loop near the end counts the active ones as lives left.
            new GameObject("Life").transform.parent = game.lifeHud.transform;
        }

        Console.WriteLine("Pop the balloon (1 to 3) of the word's syllable count. You have 3 lives.");
        Host.Run(1f);
        GameObject asked = null;
        while (result == null)
        {
            // The word is printed only when it differs from the last one printed, so a wrong pick
            // that keeps the same word does not print it again.
            if (asked != game.words.CurrentChild)
            {
                asked = game.words.CurrentChild;
                Console.WriteLine("Word: " + asked.name.Substring(1));
            }
            Console.Write("Balloon? ");
            string line = Console.ReadLine();
            // ReadLine gives null at the end of input; exit code 1 marks an unfinished game.
            if (line == null)
            {
                Console.WriteLine();
                Console.WriteLine("No more input: the game is left unfinished.");
                return 1;
            }
            // Accepts only 1 to 3 after trimming; for example " 2 " selects baloons[1].
            if (!int.TryParse(line.Trim(), out int pick) || pick < 1 || pick > 3)
            {
                Console.WriteLine("Type 1, 2 or 3.");
                continue;
            }
            if (!Host.Click(game.baloons[pick - 1]))
            {
                Console.WriteLine("That balloon has flown away.");
                continue;
            }
            GameObject word = asked;
            // The word is held in a local so the wait compares against the word of this pick, with
            // a limit of 3f.
            Host.RunUntil(() => result != null || game.words.CurrentChild != word, 3f);
            Host.Run(1f);
            // An unchanged word with no result is reported as a wrong pick.
            if (result == null && game.words.CurrentChild == word)
            {
                int lives = 0;
                foreach (Transform life in game.lifeHud.transform)
                {
                    lives += life.gameObject.activeSelf ? 1 : 0;
                }
                Console.WriteLine("Wrong! Lives left: " + lives);
            }
        }
        // Any result other than 1 counts as a loss.
        Console.WriteLine(result == 1 ? "You won!" : "You lost.");
        return 0;
    }

    private static GameObject Place(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// The children are made in the order given and parented under the sequence's object.
    /// </summary>
    private static ObjectSequence Sequence(string name, params string[] children)
    {
        ObjectSequence sequence = new GameObject(name).AddComponent<ObjectSequence>();
        sequence.children = new GameObject[children.Length];
        for (int i = 0; i < children.Length; i++)
        {
            sequence.children[i] = new GameObject(children[i]);
            sequence.children[i].transform.parent = sequence.transform;
        }
        return sequence;
    }
}
