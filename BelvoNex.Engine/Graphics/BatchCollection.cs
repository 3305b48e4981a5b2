using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Represents a collection of <see cref="Batch"/>es.
	/// </summary>
	public class BatchCollection : BaseUniqueElementsCollection<Batch>
	{
		/// <summary>
		/// Comparer instance used to sort opaque batches in default pipeline.
		/// </summary>
		public static BatchComparer DefaultOpaqueBatchComparer = new DefaultOpaqueBatchComparer();

		/// <summary>
		/// Comparer instance used to sort transparent batches in default pipeline.
		/// </summary>
		public static BatchComparer DefaultTransparentBatchComparer = new DefaultTransparentBatchComparer();


		/// <summary>
		/// Sorts the elements in the entire <see cref="BatchCollection"/> using the specified <see cref="BatchComparer"/>.
		/// </summary>
		/// <param name="comparer">
		/// The <see cref="BatchComparer"/> implementation to use when comparing Batch objects.
		/// </param>
		public void Sort(BatchComparer comparer)
		{
			// List.Sort is not stable, so batches that compare equal can come out in any order.
			internalList.Sort(comparer);
		}
	}
}
