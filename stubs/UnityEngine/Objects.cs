// Stand-in for the Unity engine, not Unity's code: objects, game objects, components and
// transforms with the engine's life cycle, written from what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private string objectName = "";

        internal bool destroyed;

        internal bool pendingDestroy;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name;

        /// <summary>
        /// Destroys the object at the end of the frame; a game object takes its children with it.
        /// </summary>
        public static void Destroy(Object obj) => World.Destroy(obj);

        /// <summary>
        /// Copies a game object's whole hierarchy (or a component's game object, returning the
        /// copy's component) into the scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => World.Instantiate(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => World.Instantiate(original, position, rotation);
    }

    /// <summary>
    /// A node of the scene: a name, tag, layer, active flag, a transform and components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        internal bool activeSelfFlag = true;

        internal bool isPrefabRoot;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            World.Attach(this, transform);
            World.Register(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy => activeSelfFlag && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// True while the object is in the scene: not destroyed and not part of a prefab.
        /// </summary>
        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefabRoot;

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag)
            {
                return;
            }
            List<GameObject> before = World.ActiveTree(this);
            activeSelfFlag = value;
            World.ActivationChanged(this, before);
        }

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The first T on this object or below it, depth first, on active objects unless
        /// includeInactive.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (includeInactive || activeInHierarchy)
            {
                T own = GetComponent<T>();
                if (own != null)
                {
                    return own;
                }
            }
            foreach (Transform child in transform)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            World.Attach(this, c);
            World.ComponentAdded(c);
            return c;
        }
    }

    /// <summary>
    /// A part of a game object.
    /// </summary>
    public class Component : Object
    {
        internal GameObject owner;

        internal bool awoken;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string value) => owner.tag == value;

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        /// <summary>
        /// The first T on this object or one of its parents.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// The engine's own start of an engine component, where a script gets Awake.
        /// </summary>
        internal virtual void EngineAwake()
        {
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField]
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled)
                {
                    return;
                }
                isEnabled = value;
                World.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => isEnabled && !IsNull(owner) && owner.activeInHierarchy;

        internal void SetEnabledQuietly(bool value)
        {
            isEnabled = value;
        }
    }

    /// <summary>
    /// Base of the scripts: message methods (Awake, Start, Update, OnMouseDown ...) are found by
    /// name, coroutines and Invokes run on the engine's frames.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);

        public void StopAllCoroutines() => World.StopCoroutines(this);

        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => World.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => World.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => World.CancelInvoke(this, methodName);
    }

    /// <summary>
    /// Position, rotation and scale in a parent chain; enumerating it gives the children in order.
    /// Rotation is a z angle (2D), so quarter turns add up exactly.
    /// </summary>
    public sealed class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;

        internal readonly List<Transform> children = new List<Transform>();

        internal Vector3 localPos;

        internal Vector3 localEuler;

        internal Vector3 localScaleValue = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        /// <summary>
        /// Moves under another parent; with worldPositionStays the world position, rotation and
        /// scale are kept.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            Vector3 worldPos = position;
            Vector3 worldEuler = WorldEuler;
            Vector3 scale = lossyScale;
            List<GameObject> before = World.ActiveTree(gameObject);
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                localEuler = worldEuler - (newParent is null ? Vector3.zero : newParent.WorldEuler);
                Vector3 parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            World.ActivationChanged(gameObject, before);
        }

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 lossyScale => parentTransform is null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        internal Vector3 WorldEuler => parentTransform is null ? localEuler : parentTransform.WorldEuler + localEuler;

        public Quaternion rotation
        {
            get => Quaternion.Euler(WorldEuler);
            set => localEuler = value.Raw - (parentTransform is null ? Vector3.zero : parentTransform.WorldEuler);
        }

        /// <summary>
        /// The world angles in degrees, each read in [0, 360).
        /// </summary>
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPos + Quaternion.Euler(localEuler) * Vector3.Scale(localScaleValue, point);
            return parentTransform is null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform is null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Euler(-localEuler) * (p - localPos);
            return new Vector3(Divide(p.x, localScaleValue.x), Divide(p.y, localScaleValue.y), Divide(p.z, localScaleValue.z));
        }

        /// <summary>
        /// Moves along the transform's own axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        /// <summary>
        /// Turns by the given euler angles.
        /// </summary>
        public void Rotate(Vector3 eulers) => localEuler += eulers;

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;
    }

    /// <summary>
    /// Marks a private field as serialized: Instantiate copies it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Hides a field from the inspector; it is still serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// Base of inspector markers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// A header above fields in the inspector.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
            this.header = header;
        }

        public readonly string header;
    }
}
