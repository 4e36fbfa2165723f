// Stand-in for the Unity engine, not Unity's code: the engine components, physics queries, input,
// time, camera, sound and logging that the scripts call. Nothing is drawn and no sound is heard;
// physics moves bodies by their velocity and reports only the contacts the host tells it of.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A picture asset.
    /// </summary>
    public class Sprite : Object
    {
    }

    /// <summary>
    /// Draws a sprite (here: holds what would be drawn).
    /// </summary>
    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;

        public Color color = Color.white;

        public int sortingOrder;
    }

    /// <summary>
    /// Plays animation states (here: remembers the state asked for).
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField]
        private string state = "";

        public void Play(string stateName, int layer = -1)
        {
            state = stateName;
        }
    }

    /// <summary>
    /// A sound asset: a name and a length in seconds.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Makes a clip of lengthSamples samples at frequency samples a second.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>
    /// Plays a clip; it counts as playing for the clip's length.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        private float playStart = float.NegativeInfinity;

        public bool isPlaying => clip != null && Time.time < playStart + clip.length;

        public void Play()
        {
            playStart = Time.time;
        }
    }

    /// <summary>
    /// A particle effect: it plays for duration seconds from its start.
    /// </summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;

        private float playStart = float.NegativeInfinity;

        public bool isPlaying => Time.time < playStart + duration;

        public bool IsAlive() => isPlaying;

        public void Play()
        {
            playStart = Time.time;
        }

        internal override void EngineAwake()
        {
            Play();
        }
    }

    /// <summary>
    /// Base of the 2D colliders.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>
        /// Whether the shape comes within radius of point (its position alone for a shape the
        /// stand-in does not measure).
        /// </summary>
        internal virtual bool Overlaps(Vector2 point, float radius) => Vector2.Distance(Center, point) <= radius;

        internal Vector2 Center => transform.TransformPoint(offset);
    }

    /// <summary>
    /// A box collider of size (scaled by the transform).
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Overlaps(Vector2 point, float radius)
        {
            Vector3 scale = transform.lossyScale;
            float dx = Math.Max(Math.Abs(point.x - Center.x) - Math.Abs(size.x * scale.x) / 2f, 0f);
            float dy = Math.Max(Math.Abs(point.y - Center.y) - Math.Abs(size.y * scale.y) / 2f, 0f);
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    /// <summary>
    /// A circle collider of radius (scaled by the transform).
    /// </summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Overlaps(Vector2 point, float r)
        {
            Vector3 scale = transform.lossyScale;
            return Vector2.Distance(Center, point) <= r + radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        }
    }

    /// <summary>
    /// A polygon collider; the stand-in measures it from its position.
    /// </summary>
    public class PolygonCollider2D : Collider2D
    {
    }

    /// <summary>
    /// A body that moves by its velocity each fixed step unless kinematic. Collision response is
    /// not simulated.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public float angularVelocity;

        public bool isKinematic;

        public float mass = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// A force: velocity grows by force / mass over one fixed step.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            if (!isKinematic)
            {
                velocity += force / mass * Time.fixedDeltaTime;
            }
        }

        internal void Simulate(float dt)
        {
            if (!isKinematic)
            {
                transform.position += (Vector3)(velocity * dt);
                transform.Rotate(0f, 0f, angularVelocity * dt);
            }
        }
    }

    /// <summary>
    /// What a collision tells each of the two objects: the other collider and its body.
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other, Collider2D own)
        {
            collider = other;
            otherCollider = own;
            Vector2 otherVelocity = other.attachedRigidbody?.velocity ?? Vector2.zero;
            Vector2 ownVelocity = own.attachedRigidbody?.velocity ?? Vector2.zero;
            relativeVelocity = otherVelocity - ownVelocity;
        }

        public Collider2D collider { get; }

        public Collider2D otherCollider { get; }

        public Vector2 relativeVelocity { get; }

        public GameObject gameObject => collider.gameObject;

        public Transform transform => collider.transform;

        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    /// <summary>
    /// 2D physics queries.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>
        /// The enabled colliders of active scene objects on a layer of layerMask that come within
        /// radius of point.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in World.SceneComponents<Collider2D>())
            {
                if (c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(point, radius))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// An orthographic camera.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in World.SceneComponents<Camera>())
                {
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
        }
    }

    /// <summary>
    /// The screen size in pixels.
    /// </summary>
    public static class Screen
    {
        public static int width => 1024;

        public static int height => 768;
    }

    /// <summary>
    /// Keys the scripts read.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>
    /// Keyboard and mouse as the host sets them; Down and Up edges last one frame.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly bool[] mouseHeld = new bool[3];
        internal static readonly bool[] mouseDown = new bool[3];
        internal static readonly bool[] mouseUp = new bool[3];

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButton(int button) => mouseHeld[button];

        public static bool GetMouseButtonDown(int button) => mouseDown[button];

        public static bool GetMouseButtonUp(int button) => mouseUp[button];

        internal static void ClearEdges()
        {
            down.Clear();
            up.Clear();
            Array.Clear(mouseDown);
            Array.Clear(mouseUp);
        }

        internal static void Clear()
        {
            ClearEdges();
            held.Clear();
            Array.Clear(mouseHeld);
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Time as the host's steps advance it.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; internal set; } = 0.02f;

        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// The console log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    /// <summary>
    /// Base of what a coroutine may yield to wait.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits the given seconds of game time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Waits for the end of the frame.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Waits for the next fixed step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}

// Imported by scripts that use nothing in them; a namespace only exists in a library through a
// type, so each holds an internal marker.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.UI
{
    internal static class NamespaceMarker
    {
    }
}
