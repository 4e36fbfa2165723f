// Stand-in for the Unity engine, not Unity's code: the scene, the life cycle of components, the
// frame loop, coroutines, Invokes, destruction and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A running coroutine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal World.Phase phase;
        internal Coroutine waitingFor;
    }

    /// <summary>
    /// The one world of the process: every game object, the pending Starts, coroutines and
    /// Invokes, and the frame loop the host steps.
    /// </summary>
    internal static class World
    {
        internal enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        private sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
            internal float rate;
            internal int frame;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static Phase currentPhase = Phase.Update;
        private static double clock;

        /// <summary>
        /// True from a reset until the first frame: the scene is being built, and Awake waits for
        /// the load, as fields are set in a scene before it runs.
        /// </summary>
        internal static bool loading = true;

        internal static readonly List<Exception> errors = new List<Exception>();

        /// <summary>
        /// Every object is marked destroyed and the lists are emptied without OnDisable or
        /// OnDestroy being sent, whereas Unity sends OnDestroy to the scripts of a scene when it
        /// unloads.
        /// </summary>
        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            errors.Clear();
            DG.Tweening.DOTween.Clear();
            Input.Clear();
            clock = 0.0;
            Time.time = 0f;
            Time.frameCount = 0;
            loading = true;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
        }

        internal static IEnumerable<T> SceneComponents<T>()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.InScene)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        if (c is T t && !c.destroyed)
                        {
                            yield return t;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A component added at run time to an active scene object wakes at once.
        /// </summary>
        internal static void ComponentAdded(Component c)
        {
            if (!loading && c.owner.InScene && c.owner.activeInHierarchy)
            {
                Awake(c);
            }
        }

        private static void Awake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            c.EngineAwake();
            if (c is MonoBehaviour mb)
            {
                Send(mb, "Awake");
                if (mb.enabled && !mb.destroyed)
                {
                    Send(mb, "OnEnable");
                }
                pendingStart.Add(mb);
            }
        }

        /// <summary>
        /// The objects of go's tree that are active in the hierarchy now.
        /// </summary>
        internal static List<GameObject> ActiveTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(go.transform, tree);
            return tree.Where(o => o.activeInHierarchy).ToList();
        }

        private static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                Collect(child, into);
            }
        }

        /// <summary>
        /// Wakes or enables what became active in go's tree, disables (and stops the coroutines
        /// of) what became inactive.
        /// </summary>
        internal static void ActivationChanged(GameObject go, List<GameObject> activeBefore)
        {
            if (loading || !go.InScene)
            {
                return;
            }
            List<GameObject> activeNow = ActiveTree(go);
            foreach (GameObject o in activeNow.Except(activeBefore).ToList())
            {
                foreach (Component c in o.components.ToList())
                {
                    if (!c.awoken)
                    {
                        Awake(c);
                    }
                    else if (c is MonoBehaviour mb && mb.enabled)
                    {
                        Send(mb, "OnEnable");
                    }
                }
            }
            foreach (GameObject o in activeBefore.Except(activeNow).ToList())
            {
                foreach (Component c in o.components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb);
                        if (mb.enabled && mb.awoken)
                        {
                            Send(mb, "OnDisable");
                        }
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || !(b is MonoBehaviour mb) || !b.owner.InScene || !b.owner.activeInHierarchy || !b.awoken)
            {
                return;
            }
            Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Ends the scene's building: every active scene object wakes, as at a scene load.
        /// </summary>
        private static void Load()
        {
            loading = false;
            foreach (GameObject go in objects.ToList())
            {
                if (go.InScene && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        Awake(c);
                    }
                }
            }
        }

        /// <summary>
        /// One frame: pending Starts, FixedUpdate and physics (and WaitForFixedUpdate), Update,
        /// Invokes and coroutines, tweens, WaitForEndOfFrame, destruction, input edges cleared.
        /// </summary>
        internal static void Step(float dt)
        {
            if (loading)
            {
                Load();
            }
            Time.frameCount++;
            Time.deltaTime = dt;
            // fixedDeltaTime is set to the frame's dt, and FixedUpdate, physics and
            // WaitForFixedUpdate each run exactly once per Step. In Unity, fixedDeltaTime is a
            // separate setting, and fixed steps run zero or several times a frame to keep pace
            // with it.
            Time.fixedDeltaTime = dt;
            clock += dt;
            Time.time = (float)clock;
            currentPhase = Phase.Update;
            RunStarts();
            foreach (MonoBehaviour mb in Running())
            {
                Send(mb, "FixedUpdate");
            }
            foreach (Rigidbody2D rb in SceneComponents<Rigidbody2D>().ToList())
            {
                if (rb.gameObject.activeInHierarchy)
                {
                    rb.Simulate(dt);
                }
            }
            ResumeCoroutines(Phase.Fixed);
            foreach (MonoBehaviour mb in Running())
            {
                Send(mb, "Update");
            }
            RunInvokes();
            ResumeCoroutines(Phase.Update);
            DG.Tweening.DOTween.Step(dt);
            currentPhase = Phase.EndOfFrame;
            ResumeCoroutines(Phase.EndOfFrame);
            DestroyPending();
            Input.ClearEdges();
            currentPhase = Phase.Update;
        }

        private static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> ready = pendingStart.Where(m => m.destroyed || m.isActiveAndEnabled).ToList();
                if (ready.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour mb in ready)
                {
                    pendingStart.Remove(mb);
                    if (!mb.destroyed)
                    {
                        mb.started = true;
                        if (Send(mb, "Start") is IEnumerator routine)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
            }
        }

        private static List<MonoBehaviour> Running()
        {
            return SceneComponents<MonoBehaviour>().Where(m => m.started && !m.pendingDestroy && !m.owner.pendingDestroy && m.isActiveAndEnabled).ToList();
        }

        /// <summary>
        /// Calls the message method of that name (private ones too, up the class chain), handing
        /// it as many of args as it takes; an exception is logged, as the engine does.
        /// </summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo method = Find(mb.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(mb, args.Take(method.GetParameters().Length).ToArray());
            }
            catch (TargetInvocationException e)
            {
                errors.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Sends a message to every script on the object.
        /// </summary>
        internal static void SendAll(GameObject go, string message, bool enabledOnly, params object[] args)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && (!enabledOnly || mb.enabled))
                {
                    Send(mb, message, args);
                }
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                errors.Add(e);
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            object wait = c.routine.Current;
            c.waitingFor = null;
            c.resumeTime = 0f;
            c.phase = Phase.Update;
            c.resumeFrame = Time.frameCount + 1;
            switch (wait)
            {
                case WaitForSeconds w:
                    c.resumeTime = Time.time + w.seconds;
                    break;
                case WaitForEndOfFrame _:
                    c.phase = Phase.EndOfFrame;
                    c.resumeFrame = currentPhase == Phase.EndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                    break;
                case WaitForFixedUpdate _:
                    c.phase = Phase.Fixed;
                    break;
                case Coroutine other:
                    c.waitingFor = other;
                    break;
                case IEnumerator nested:
                    c.waitingFor = StartCoroutine(c.owner, nested);
                    break;
            }
        }

        private static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.phase != phase || Time.frameCount < c.resumeFrame || Time.time < c.resumeTime - 1e-5f)
                {
                    continue;
                }
                if (c.waitingFor != null && !c.waitingFor.done)
                {
                    continue;
                }
                if (Object.IsNull(c.owner) || c.owner.pendingDestroy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                Advance(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate, frame = Time.frameCount });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(i) || i.frame >= Time.frameCount || Time.time < i.due - 1e-5f)
                {
                    continue;
                }
                if (Object.IsNull(i.owner) || i.owner.pendingDestroy)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.rate > 0f)
                {
                    i.due += i.rate;
                }
                else
                {
                    invokes.Remove(i);
                }
                Send(i.owner, i.method);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj) || obj.pendingDestroy)
            {
                return;
            }
            obj.pendingDestroy = true;
            pendingDestroy.Add(obj);
        }

        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.destroyed)
                {
                    continue;
                }
                // A Transform handed to Destroy matches neither branch below and is dropped with
                // no message. Unity refuses to destroy a Transform and logs an error.
                if (obj is GameObject go)
                {
                    List<GameObject> tree = new List<GameObject>();
                    Collect(go.transform, tree);
                    foreach (GameObject o in tree)
                    {
                        bool active = o.activeInHierarchy;
                        foreach (Component c in o.components.ToList())
                        {
                            Dispose(c, active);
                        }
                    }
                    go.transform.parentTransform?.children.Remove(go.transform);
                    foreach (GameObject o in tree)
                    {
                        o.destroyed = true;
                        objects.Remove(o);
                    }
                }
                else if (obj is Component c && !(c is Transform))
                {
                    Dispose(c, c.owner.activeInHierarchy);
                    c.owner.components.Remove(c);
                }
            }
        }

        private static void Dispose(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken && c.owner.InScene)
            {
                if (active && mb.enabled)
                {
                    Send(mb, "OnDisable");
                }
                Send(mb, "OnDestroy");
                StopCoroutines(mb);
                CancelInvoke(mb, null);
            }
            c.destroyed = true;
        }

        /// <summary>
        /// Copies original's hierarchy into the scene: names kept (the root's gets "(Clone)"),
        /// field initialisers run, serialized fields copied with references into the copied
        /// hierarchy pointing at the copies; then the copy wakes.
        /// </summary>
        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source is null)
            {
                throw new ArgumentException("Instantiate takes a game object or a component");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPos = position ?? source.transform.position;
            copy.transform.localEuler = rotation?.Raw ?? source.transform.WorldEuler;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                    if (from is Behaviour b)
                    {
                        ((Behaviour)pair.Value).SetEnabledQuietly(b.enabled);
                    }
                }
            }
            if (!loading && copy.activeInHierarchy)
            {
                foreach (GameObject o in ActiveTree(copy))
                {
                    foreach (Component c in o.components.ToList())
                    {
                        Awake(c);
                    }
                }
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.transform.localPos = source.transform.localPos;
            copy.transform.localEuler = source.transform.localEuler;
            copy.transform.localScaleValue = source.transform.localScaleValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(copy, nc);
                    map[c] = nc;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static readonly object notSerialized = new object();

        /// <summary>
        /// Copies the fields the engine serializes: public or [SerializeField], not static,
        /// readonly, [NonSerialized] or delegates.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    object value = CopyValue(f.GetValue(from), map);
                    if (value != notSerialized)
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy, even when its type is a [Serializable] class.
            // Unity's serializer instead gives such a field a fresh instance in the copy.
            if (value is null)
            {
                return null;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            // Structs are returned as they are, whether [Serializable] or not, and any references
            // inside them to objects of the copied hierarchy still point at the originals. Unity
            // does not serialize a user struct without [Serializable], and it remaps hierarchy
            // references inside the structs it does serialize.
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item = CopyValue(array.GetValue(i), map);
                    // An element whose type is not serialized becomes null, yet the array itself
                    // is still copied. Unity does not serialize an array or List of such a type at
                    // all, so in Unity the copy's field keeps its initialiser's value.
                    copy.SetValue(item == notSerialized ? null : item, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object itemCopy = CopyValue(item, map);
                    copy.Add(itemCopy == notSerialized ? null : itemCopy);
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return notSerialized;
        }
    }
}
