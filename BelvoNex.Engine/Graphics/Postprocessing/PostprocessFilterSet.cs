namespace BelvoNex.Engine.Graphics.Postprocessing
{
    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A set of postprocess filters which can be applied
    /// one after another.
    /// </summary>
    public class PostprocessFilterSet : IList<PostprocessFilter>
    {
        /// <summary>
        /// Processes internal <see cref="PostprocessFilter"/> objects in a row,
        /// with previous filter's resulted render target used as an input to
        /// another one.
        /// </summary>
        /// <param name="renderTarget">
        /// Render target holder to which the specified <see cref="PostprocessFilter"/> objects
        /// should attach their outputs, having <paramref name="renderTarget"/> as a final one.
        /// </param>
        /// <param name="renderer">Current renderer to use.</param>
        public void Process(RenderTargetHolder renderTarget, IRendererService renderer)
        {
            // Filters run in list order, each taking the previous output, so reordering changes
            // the result. An empty set leaves the target untouched. The renderer argument is not
            // used.
            foreach (PostprocessFilter item in this.internalList)
            {
                // The render target must be a RenderTargetWith2DContentsHolder; any other holder
                // makes this cast throw InvalidCastException.
                item.Process((RenderTargetWith2DContentsHolder)renderTarget);
            }
        }

        #region IList<PostprocessFilter> Members

        /// <summary>
        /// The list members below pass straight to the inner List, including its exceptions for bad
        /// indices.
        /// </summary>
        public int IndexOf(PostprocessFilter item)
        {
            return this.internalList.IndexOf(item);
        }

        public void Insert(int index, PostprocessFilter item)
        {
            this.internalList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.internalList.RemoveAt(index);
        }

        public PostprocessFilter this[int index]
        {
            get
            {
                return this.internalList[index];
            }
            set
            {
                this.internalList[index] = value;
            }
        }

        #endregion

        #region ICollection<PostprocessFilter> Members

        public void Add(PostprocessFilter item)
        {
            this.internalList.Add(item);
        }

        public void Clear()
        {
            this.internalList.Clear();
        }

        public bool Contains(PostprocessFilter item)
        {
            return this.internalList.Contains(item);
        }

        public void CopyTo(PostprocessFilter[] array, int arrayIndex)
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

        public bool Remove(PostprocessFilter item)
        {
            return this.internalList.Remove(item);
        }

        #endregion

        #region IEnumerable<PostprocessFilter> Members

        public IEnumerator<PostprocessFilter> GetEnumerator()
        {
            return this.internalList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.internalList.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Null filters are not rejected on Add, Insert or the indexer.
        /// </summary>
        private List<PostprocessFilter> internalList = new List<PostprocessFilter>();
    }
}
