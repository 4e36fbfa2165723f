namespace EduUtils.GenericObject
{
    /// <summary>
    /// A serializable row of elements, so that an array of them makes a two-dimensional array
    /// the inspector can edit.
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalArray<T>
    {
        /// <summary>
        /// The elements of the row.
        /// </summary>
        public T[] elements;

        /// <summary>
        /// An empty row.
        /// </summary>
        public MultiDimensionalArray()
            : this(0)
        {
        }

        /// <summary>
        /// A row of size default elements.
        /// </summary>
        public MultiDimensionalArray(int size)
        {
            elements = new T[size];
        }

        /// <summary>
        /// The element at index i.
        /// </summary>
        public T this[int i]
        {
            get
            {
                return elements[i];
            }
        }
    }
}
