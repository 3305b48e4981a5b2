using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Represents a read-only collection of <see cref="Batch"/>es.
	/// </summary>
	public class BatchReadOnlyCollection : ReadOnlyCollection<Batch>
	{
		/// <summary>
		/// Wraps the given list without copying it, so later changes to that list show through this
		/// view.
		/// </summary>
		public BatchReadOnlyCollection(IList<Batch> batches) :
			base(batches)
		{
		}
	}
}
