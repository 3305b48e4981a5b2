using System;
using System.Collections.ObjectModel;

using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics
{
    /// <summary>
    /// Collection of parameter descriptors of specified type.
    /// </summary>
    /// <remarks>
    /// Internally this collection can contain only unique elements.
    /// </remarks>
    public class ParameterDescriptorCollection<T> : BaseUniqueElementsCollection< ParameterDescriptor<T> >
    {
        /// <summary>
        /// Additinal items checking method.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Item that is being checked has parameter name than is already present in this collection.
        /// </exception>
        protected override void InsertionCheck(ParameterDescriptor<T> item)
        {
            // Base check runs first, then names are compared, so both uniqueness rules apply to
            // each insertion.
            base.InsertionCheck(item);
            for (int itemIndex = 0; itemIndex < Count; ++itemIndex)
            {
                // Semantic comparison is ordinal and case-sensitive; "ShadowBias" and "SHADOWBIAS"
                // would both be accepted.
                if (this[itemIndex].Semantic == item.Semantic)
                    throw new ArgumentException("Parameter descriptor with given name is already registered", "item");
            }
        }

        /// <summary>
        /// Indexer that is used to retrieve parameter descriptor by effect
        /// parameter name.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// There is no parameter descriptor with specified parameter name.
        /// </exception>
        public ParameterDescriptor<T> this[string parameterName]
        {
            get
            {
                // Linear search by Semantic; the first match is returned, and insertion rules keep
                // it unique.
                for (int elementIndex = 0; elementIndex < Count; ++elementIndex)
                {
                    if (this[elementIndex].Semantic == parameterName)
                        return this[elementIndex];
                }
                // A missing name throws rather than returning null, so callers index only names
                // they have registered.
                throw new ArgumentException("There is no parameter with given name.", "name");
            }
        }
    }

    /// <summary>
    /// Descriptor of logic (<i>semantic</i>) effect parameter used at effect registration.
    /// </summary>
    public class ParameterDescriptor<T>
    {
        #region Private variables

        private string semantic;
        private T parameterValue;
        #endregion

        /// <summary>
        /// Name of effect's separate parameter that will get values provided
        /// by some effect register.
        /// </summary>
        public string Semantic
        {
            get { return semantic; }
            // The setter skips the duplicate and null checks, so renaming an item already in a
            // collection can break name uniqueness.
            set { semantic = value; }
        }

        /// <summary>
        /// Current value of the parameter, used by some effect.
        /// </summary>
        public T Value
        {
            get { return parameterValue; }
            set { parameterValue = value; }
        }

        /// <summary>
        /// Initializes new instance of <see cref="ParameterDescriptor"/> class.
        /// </summary>
        /// <param name="semantic">
        /// Name of separate parameter of the effect that will get specified value.
        /// </param>
        /// <remarks>
        /// <see cref="Value"/> property is initialized with <c>default(T)</c>
        /// value in this case.
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="semantic"/> is <c>null</c>.</para>
        /// </exception>
        public ParameterDescriptor(string semantic)
            : this(semantic, default(T))
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="ParameterDescriptor"/> class.
        /// </summary>
        /// <param name="semantic">
        /// Name of separate parameter of the effect that will get specified value.
        /// </param>
        /// <param name="value"><see cref="Value"/> property is initialized with this value.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="semantic"/> is <c>null</c>.</para>
        /// </exception>
        public ParameterDescriptor(string semantic, T value)
        {
            if (semantic == null)
                throw new ArgumentNullException("semantic");
            // Null is rejected here, but an empty name is stored as given.
            this.semantic = semantic;
            this.parameterValue = value;
        }
    }
}
