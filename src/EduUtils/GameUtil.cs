using System.Collections.Generic;
using EduUtils.GenericObject;
using EduUtils.Visual;
using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Draws whole numbers from a pool, without repeats while numbers are taken out of it.
    /// </summary>
    public class Randomizer
    {
        /// <summary>
        /// The pool of numbers still to draw.
        /// </summary>
        public readonly RandomRule randomRule;

        private readonly bool autoReset;

        /// <summary>
        /// A pool of the numbers from min to max, both included.
        /// </summary>
        /// <param name="autoReset">Whether an empty pool refills itself when drawn from.</param>
        public Randomizer(int min, int max, bool autoReset = true)
        {
            randomRule = new RandomRule(min, max);
            this.autoReset = autoReset;
        }

        /// <summary>
        /// A pool of the indices of items.
        /// </summary>
        /// <param name="autoReset">Whether an empty pool refills itself when drawn from.</param>
        public Randomizer(GameObject[] items, bool autoReset = true)
            : this(0, items.Length - 1, autoReset)
        {
        }

        /// <summary>
        /// A number still in the pool; an empty pool is refilled first when autoReset, else
        /// -1 is returned.
        /// </summary>
        /// <param name="remove">Whether the number is taken out of the pool.</param>
        public int getRandom(bool remove = true)
        {
            if (autoReset && !randomRule.hasNumbersLeft())
            {
                randomRule.Reset();
            }
            return randomRule.Draw(remove);
        }
    }

    /// <summary>
    /// The pool of numbers a Randomizer draws from.
    /// </summary>
    public class RandomRule
    {
        private readonly int min;

        private readonly int max;

        private readonly List<int> left = new List<int>();

        internal RandomRule(int min, int max)
        {
            this.min = min;
            this.max = max;
            Reset();
        }

        /// <summary>
        /// Whether any number is still in the pool.
        /// </summary>
        public bool hasNumbersLeft()
        {
            return left.Count > 0;
        }

        /// <summary>
        /// Refills the pool with every number from min to max.
        /// </summary>
        public void Reset()
        {
            left.Clear();
            for (int n = min; n <= max; n++)
            {
                left.Add(n);
            }
        }

        /// <summary>
        /// A number drawn at random from the pool, taken out of it when remove; -1 when the pool
        /// is empty.
        /// </summary>
        internal int Draw(bool remove)
        {
            if (left.Count == 0)
            {
                return -1;
            }
            int i = Random.Range(0, left.Count);
            int number = left[i];
            if (remove)
            {
                left.RemoveAt(i);
            }
            return number;
        }
    }

    /// <summary>
    /// A row of ObjectSequences (e.g. one column of a grid).
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalSpriteArray : MultiDimensionalArray<ObjectSequence>
    {
    }

    /// <summary>
    /// A row of GameObjects.
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalGameObjectArray : MultiDimensionalArray<GameObject>
    {
    }

    /// <summary>
    /// Marks a field as shown read-only in the inspector; nothing at run time.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
