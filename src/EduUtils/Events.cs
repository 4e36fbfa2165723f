using System.Collections.Generic;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;

namespace EduUtils.Events
{
    /// <summary>
    /// What the mouse did on an object. onMouseUp is another name of Up; Clicked and MOUSE_CLICK
    /// are other names of CLICK.
    /// </summary>
    public enum MouseEventType
    {
        /// <summary>The button was pressed on the object.</summary>
        DOWN = 0,

        /// <summary>The button was released after a press on the object.</summary>
        Up = 1,

        /// <summary>The button was released over the object it was pressed on.</summary>
        CLICK = 2,

        /// <summary>Same as Up.</summary>
        onMouseUp = Up,

        /// <summary>Same as CLICK.</summary>
        Clicked = CLICK,

        /// <summary>Same as CLICK.</summary>
        MOUSE_CLICK = CLICK,
    }

    /// <summary>
    /// Whether a key went down or up.
    /// </summary>
    public enum KeyboardEventType
    {
        /// <summary>The key was pressed.</summary>
        DOWN,

        /// <summary>The key was released.</summary>
        UP,
    }

    /// <summary>
    /// Reports the engine's mouse messages on its object.
    /// </summary>
    public class MouseEventSystem : MonoBehaviour
    {
        /// <summary>
        /// Raised with this object on a press (DOWN), a release (Up) and a release over this
        /// object (CLICK).
        /// </summary>
        public event UnityAction<GameObject, MouseEventType> MouseEvent;

        private void OnMouseDown()
        {
            Raise(MouseEventType.DOWN);
        }

        private void OnMouseUp()
        {
            Raise(MouseEventType.Up);
        }

        private void OnMouseUpAsButton()
        {
            Raise(MouseEventType.CLICK);
        }

        private void Raise(MouseEventType type)
        {
            if (MouseEvent != null)
            {
                MouseEvent(gameObject, type);
            }
        }
    }

    /// <summary>
    /// Reports the engine's mouse messages on its object, handing over the ObjectSequence on it.
    /// </summary>
    public class SequenceMouseEvent : MonoBehaviour
    {
        /// <summary>
        /// Raised with this object's ObjectSequence on a press (DOWN), a release (Up) and a
        /// release over this object (CLICK).
        /// </summary>
        public event UnityAction<ObjectSequence, MouseEventType> MouseEvent;

        private void OnMouseDown()
        {
            Raise(MouseEventType.DOWN);
        }

        private void OnMouseUp()
        {
            Raise(MouseEventType.Up);
        }

        private void OnMouseUpAsButton()
        {
            Raise(MouseEventType.CLICK);
        }

        private void Raise(MouseEventType type)
        {
            if (MouseEvent != null)
            {
                MouseEvent(GetComponent<ObjectSequence>(), type);
            }
        }
    }

    /// <summary>
    /// Reports the trigger and collision contacts of its object.
    /// </summary>
    public class ColliderEventSystem : MonoBehaviour
    {
        /// <summary>
        /// Raised from OnTriggerEnter2D with the other collider.
        /// </summary>
        public event UnityAction<ColliderEventSystem, Collider2D> TriggerEntered;

        /// <summary>
        /// Raised from OnCollisionEnter2D with the other collider.
        /// </summary>
        public event UnityAction<ColliderEventSystem, Collider2D> ColliderEntered;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (TriggerEntered != null)
            {
                TriggerEntered(this, other);
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (ColliderEntered != null)
            {
                ColliderEntered(this, collision.collider);
            }
        }
    }

    /// <summary>
    /// Reports presses and releases of the keys it watches, each frame.
    /// </summary>
    public class KeyboardEventSystem : MonoBehaviour
    {
        /// <summary>
        /// Raised for each watched key pressed (DOWN) or released (UP); a mapped key is reported
        /// as the key it maps to.
        /// </summary>
        public event UnityAction<KeyboardEventType, KeyCode> KeyBoardEvent;

        private readonly List<KeyCode> keys = new List<KeyCode>();

        private readonly Dictionary<KeyCode, KeyCode> maps = new Dictionary<KeyCode, KeyCode>();

        /// <summary>
        /// Watches a key.
        /// </summary>
        public void addKey(KeyCode key)
        {
            keys.Add(key);
        }

        /// <summary>
        /// Watches the key from, reporting it as the key to.
        /// </summary>
        public void addMap(KeyCode from, KeyCode to)
        {
            maps[from] = to;
        }

        private void Update()
        {
            foreach (KeyCode key in keys)
            {
                Check(key, key);
            }
            foreach (KeyValuePair<KeyCode, KeyCode> map in maps)
            {
                Check(map.Key, map.Value);
            }
        }

        private void Check(KeyCode key, KeyCode reported)
        {
            if (KeyBoardEvent == null)
            {
                return;
            }
            if (Input.GetKeyDown(key))
            {
                KeyBoardEvent(KeyboardEventType.DOWN, reported);
            }
            if (Input.GetKeyUp(key))
            {
                KeyBoardEvent(KeyboardEventType.UP, reported);
            }
        }
    }

    /// <summary>
    /// Raises ParticleSystemDone once, when the particle system on its object has stopped.
    /// </summary>
    public class ParticleSystemEvent : MonoBehaviour
    {
        /// <summary>
        /// Raised once, with this component, when the particle system has stopped playing.
        /// </summary>
        public event UnityAction<ParticleSystemEvent> ParticleSystemDone;

        private bool done;

        private void Update()
        {
            if (!done && !GetComponent<ParticleSystem>().IsAlive())
            {
                done = true;
                Done();
            }
        }

        /// <summary>
        /// Called once when the particle system has stopped: raises ParticleSystemDone.
        /// </summary>
        protected virtual void Done()
        {
            if (ParticleSystemDone != null)
            {
                ParticleSystemDone(this);
            }
        }
    }

    /// <summary>
    /// GameObject helpers.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The T on the object, added if missing.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
