namespace BelvoNex.Engine.Utils
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base of the engine's collections: a list in which no element is null and no element
    /// appears twice.
    /// </summary>
    /// <typeparam name="T">Type of the elements.</typeparam>
    public abstract class BaseUniqueElementsCollection<T> : IList<T>
    {
        /// <summary>
        /// Elements in the order they were inserted.
        /// </summary>
        protected List<T> internalList = new List<T>();

        /// <summary>
        /// Checks an element before it is inserted; derived collections add their own rules.
        /// </summary>
        /// <param name="item">Element to insert.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="item"/> is already in the collection.</exception>
        protected virtual void InsertionCheck(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (this.internalList.Contains(item))
            {
                throw new ArgumentException("Item is already in the collection.", "item");
            }
        }

        #region IList<T> Members

        public int IndexOf(T item)
        {
            return this.internalList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            this.InsertionCheck(item);
            this.internalList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.internalList.RemoveAt(index);
        }

        public T this[int index]
        {
            get
            {
                return this.internalList[index];
            }

            set
            {
                // Putting an element back in its own place is not a repetition.
                if (!object.Equals(this.internalList[index], value))
                {
                    this.InsertionCheck(value);
                }

                this.internalList[index] = value;
            }
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            this.InsertionCheck(item);
            this.internalList.Add(item);
        }

        public void Clear()
        {
            this.internalList.Clear();
        }

        public bool Contains(T item)
        {
            return this.internalList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.internalList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.internalList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            return this.internalList.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return this.internalList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.internalList.GetEnumerator();
        }

        #endregion
    }
}
