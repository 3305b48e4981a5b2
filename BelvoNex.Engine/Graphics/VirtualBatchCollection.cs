using System.Collections.ObjectModel;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Represents a collection of <see cref="VirtualBatch"/>es.
	/// </summary>
	public class VirtualBatchCollection : BaseUniqueElementsCollection<VirtualBatch>
	{
	}

	/// <summary>
	/// Represents a read-only collection of <see cref="VirtualBatch"/>es.
	/// </summary>
	public class VirtualBatchReadOnlyCollection : ReadOnlyCollection<VirtualBatch>
	{
		/// <summary>
		/// Wraps the given list without copying it, so later changes to that list show through this
		/// view.
		/// </summary>
		public VirtualBatchReadOnlyCollection(System.Collections.Generic.IList<VirtualBatch> batches) :
			base(batches)
		{
		}
	}
}
