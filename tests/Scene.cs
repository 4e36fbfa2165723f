using System;
using System.Linq;
using System.Reflection;
using EduUtils.Events;
using EduUtils.Interface;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

// The stand-in's world is one for the whole process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Games.Tests
{
    /// <summary>
    /// Small helpers the game tests share to build their scenes in code (scenes are not written)
    /// and to read how a game ended.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// The result of the last die() since Begin, or null while the game runs.
        /// </summary>
        public static int? Result;

        static Scene()
        {
            MainGameScript.GameOver += result => Result = result;
        }

        /// <summary>
        /// Starts a new scene from a reset world with a seeded Random.
        /// </summary>
        public static void Begin(int seed = 1)
        {
            Host.Reset();
            UnityEngine.Random.InitState(seed);
            Result = null;
        }

        public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, float x = 0f, float y = 0f) where T : Component
        {
            return Obj(name, parent, x, y).AddComponent<T>();
        }

        /// <summary>
        /// A game object with a BoxCollider2D, so it takes clicks and contacts.
        /// </summary>
        public static GameObject Clickable(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = Obj(name, parent, x, y);
            go.AddComponent<BoxCollider2D>();
            return go;
        }

        /// <summary>
        /// An ObjectSequence with children of the given names, the current one set as a scene
        /// would set it.
        /// </summary>
        public static ObjectSequence Seq(string name, Transform parent, uint current, params string[] children)
        {
            ObjectSequence seq = Add<ObjectSequence>(name, parent);
            foreach (string child in children)
            {
                Obj(child, seq.transform);
            }
            seq.currentChildIndex = current;
            return Listed(seq);
        }

        /// <summary>
        /// Lists the children a sequence holds so far as its alternatives, as the editor would.
        /// </summary>
        public static ObjectSequence Listed(ObjectSequence seq)
        {
            seq.children = seq.transform.Cast<Transform>().Select(child => child.gameObject).ToArray();
            return seq;
        }

        /// <summary>
        /// A LifeHUD with one child a life.
        /// </summary>
        public static LifeHUD Lives(int lives)
        {
            LifeHUD hud = Add<LifeHUD>("Lives");
            for (int i = 0; i < lives; i++)
            {
                Obj("Life" + i, hud.transform);
            }
            return hud;
        }

        public static int LivesLeft(LifeHUD hud)
        {
            int left = 0;
            foreach (Transform life in hud.transform)
            {
                left += life.gameObject.activeSelf ? 1 : 0;
            }
            return left;
        }

        /// <summary>
        /// A particle effect prefab whose system plays for the given seconds.
        /// </summary>
        public static T Effect<T>(float seconds = 0.5f) where T : ParticleSystemEvent
        {
            GameObject go = Host.MakePrefab(Obj("Effect"));
            go.AddComponent<ParticleSystem>().duration = seconds;
            return go.AddComponent<T>();
        }

        public static AudioClip Clip(string name, float seconds = 0.5f)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        /// <summary>
        /// A private field of a script, as the inspector shows it.
        /// </summary>
        public static T Field<T>(object script, string name)
        {
            return (T)script.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(script);
        }

        /// <summary>
        /// Runs frames until the game ends or done() holds; true when it did within maxSeconds.
        /// </summary>
        public static bool Play(Func<bool> done, float maxSeconds = 30f)
        {
            return Host.RunUntil(() => Result != null || done(), maxSeconds);
        }

        /// <summary>
        /// Runs frames until die() is called and checks its result and that no script threw.
        /// </summary>
        public static void Ends(int result, float maxSeconds = 30f)
        {
            Play(() => false, maxSeconds);
            Assert.Empty(Host.Errors);
            Assert.Equal(result, Result);
        }
    }
}
