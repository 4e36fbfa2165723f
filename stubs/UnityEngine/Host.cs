// Stand-in for the Unity engine, not Unity's code. This file is the host's part, which is not
// Unity API: what the editor, the scene loader, the player's hands and the physics engine would
// do, called by the tests and the example.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The host's part: reset the world, make prefabs, step frames, give input, click objects and
    /// report contacts.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// The length of one frame (and fixed step) in seconds.
        /// </summary>
        public const float FrameTime = 0.02f;

        private static GameObject pressed;

        /// <summary>
        /// Exceptions the scripts threw in messages and coroutines (logged, as the engine does).
        /// </summary>
        public static IReadOnlyList<Exception> Errors => World.errors;

        /// <summary>
        /// Forgets every object, tween, coroutine and input, sets time to 0 and starts building a
        /// new scene: Awake waits for the first frame.
        /// </summary>
        public static void Reset()
        {
            pressed = null;
            World.Reset();
        }

        /// <summary>
        /// Takes go and its children out of the scene: a prefab that Instantiate copies.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.parent = null;
            go.isPrefabRoot = true;
            return go;
        }

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Step(float dt = FrameTime)
        {
            World.Step(dt);
        }

        /// <summary>
        /// Runs frames for the given seconds.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                World.Step(FrameTime);
            }
        }

        /// <summary>
        /// Runs frames until done() is true or maxSeconds have passed; returns done().
        /// </summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f)
        {
            float end = Time.time + maxSeconds;
            while (!done() && Time.time < end)
            {
                World.Step(FrameTime);
            }
            return done();
        }

        /// <summary>
        /// Presses a key: GetKey from now on, GetKeyDown for the next frame.
        /// </summary>
        public static void KeyDown(KeyCode key)
        {
            Input.held.Add(key);
            Input.down.Add(key);
        }

        /// <summary>
        /// Releases a key: GetKeyUp for the next frame.
        /// </summary>
        public static void KeyUp(KeyCode key)
        {
            Input.held.Remove(key);
            Input.up.Add(key);
        }

        /// <summary>
        /// Presses a key for one frame and releases it.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            KeyDown(key);
            Step();
            KeyUp(key);
        }

        /// <summary>
        /// Presses or releases a mouse button over nothing in particular.
        /// </summary>
        public static void MouseButton(int button, bool down)
        {
            Input.mouseHeld[button] = down;
            (down ? Input.mouseDown : Input.mouseUp)[button] = true;
        }

        /// <summary>
        /// Puts the pointer at a screen position in pixels.
        /// </summary>
        public static void MoveMouse(Vector3 screenPosition)
        {
            Input.mousePosition = screenPosition;
        }

        /// <summary>
        /// Presses mouse button 0 on go: it gets OnMouseDown if it is an active scene object with
        /// an enabled Collider2D. Returns whether it did.
        /// </summary>
        public static bool Press(GameObject go)
        {
            MouseButton(0, true);
            if (!Clickable(go))
            {
                return false;
            }
            pressed = go;
            World.SendAll(go, "OnMouseDown", true);
            return true;
        }

        /// <summary>
        /// Releases mouse button 0 over go (or over nothing): the object pressed gets OnMouseUp,
        /// and OnMouseUpAsButton when released over itself while still clickable.
        /// </summary>
        public static void Release(GameObject over = null)
        {
            MouseButton(0, false);
            GameObject was = pressed;
            pressed = null;
            if (Object.IsNull(was))
            {
                return;
            }
            World.SendAll(was, "OnMouseUp", true);
            if (ReferenceEquals(was, over) && Clickable(was))
            {
                World.SendAll(was, "OnMouseUpAsButton", true);
            }
        }

        /// <summary>
        /// Presses and releases mouse button 0 on go; returns whether go took the click.
        /// </summary>
        public static bool Click(GameObject go)
        {
            bool took = Press(go);
            Release(go);
            return took;
        }

        /// <summary>
        /// Reports that two colliders touched: OnTriggerEnter2D when either is a trigger, else
        /// OnCollisionEnter2D, to both objects, each getting the other. Returns false (and
        /// reports nothing) when either is not an enabled collider of an active scene object.
        /// </summary>
        public static bool Contact(Collider2D a, Collider2D b)
        {
            if (!Touchable(a) || !Touchable(b))
            {
                return false;
            }
            if (a.isTrigger || b.isTrigger)
            {
                World.SendAll(a.gameObject, "OnTriggerEnter2D", false, b);
                World.SendAll(b.gameObject, "OnTriggerEnter2D", false, a);
            }
            else
            {
                Collision2D toA = new Collision2D(b, a);
                Collision2D toB = new Collision2D(a, b);
                World.SendAll(a.gameObject, "OnCollisionEnter2D", false, toA);
                World.SendAll(b.gameObject, "OnCollisionEnter2D", false, toB);
            }
            return true;
        }

        private static bool Touchable(Collider2D c) => !Object.IsNull(c) && c.gameObject.InScene && c.isActiveAndEnabled;

        private static bool Clickable(GameObject go)
        {
            if (Object.IsNull(go) || !go.InScene || !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Collider2D c in go.GetComponents<Collider2D>())
            {
                if (c.enabled)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
