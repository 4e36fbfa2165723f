using EduUtils.Events;
using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// A set of alternative children (frames, variants, letters) of which exactly one, the
    /// current, is active.
    /// </summary>
    public class ObjectSequence : MonoBehaviour
    {
        /// <summary>
        /// Index of the current child. The scene sets the starting child here; it is shown from
        /// Awake on, and setCurrentChildIndex keeps it up to date.
        /// </summary>
        public uint currentChildIndex;

        /// <summary>
        /// The alternatives, in order, as the scene lists them. Only these are shown and hidden;
        /// other children of the object are left alone.
        /// </summary>
        public GameObject[] children;

        /// <summary>
        /// Index of the child shown.
        /// </summary>
        public uint CurrentChildIndex
        {
            get
            {
                return currentChildIndex;
            }
        }

        /// <summary>
        /// The child shown.
        /// </summary>
        public GameObject CurrentChild
        {
            get
            {
                return children[currentChildIndex];
            }
        }

        private void Awake()
        {
            setCurrentChildIndex(currentChildIndex);
        }

        /// <summary>
        /// Shows the child at index and hides the others.
        /// </summary>
        public void setCurrentChildIndex(int index)
        {
            setCurrentChildIndex((uint)index);
        }

        /// <summary>
        /// Shows the child at index and hides the others.
        /// </summary>
        public void setCurrentChildIndex(uint index)
        {
            currentChildIndex = index;
            for (int i = 0; i < children.Length; i++)
            {
                children[i].SetActive(i == index);
            }
        }
    }

    /// <summary>
    /// How long moves take at a steady speed.
    /// </summary>
    public class TimeCalculator
    {
        private readonly float distance;

        private readonly float time;

        /// <summary>
        /// A speed of distance units every time seconds.
        /// </summary>
        public TimeCalculator(float distance, float time)
        {
            this.distance = distance;
            this.time = time;
        }

        /// <summary>
        /// Seconds a move from one point to another takes.
        /// </summary>
        public float calcTime(Vector3 from, Vector3 to)
        {
            return Vector3.Distance(from, to) / distance * time;
        }
    }

    /// <summary>
    /// A particle effect that destroys its own GameObject once its particle system is done,
    /// after raising ParticleSystemDone.
    /// </summary>
    public class ParticleSystemCleaner : ParticleSystemEvent
    {
        /// <summary>
        /// Raises ParticleSystemDone, then destroys the effect.
        /// </summary>
        protected override void Done()
        {
            base.Done();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Geometry helpers for moving objects.
    /// </summary>
    public static class Geom
    {
        /// <summary>
        /// Sends obj off from one point toward another: a push of velocity on its Rigidbody2D
        /// along the direction.
        /// </summary>
        public static void launchObj(GameObject obj, Vector3 from, Vector3 to, float velocity)
        {
            Vector2 direction = new Vector2(to.x - from.x, to.y - from.y).normalized;
            obj.GetComponent<Rigidbody2D>().AddForce(direction * velocity);
        }
    }
}
