using System.Collections.Generic;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Base class representing a comparer of <see cref="Batch"/>es.
	/// </summary>
	/// <seealso cref="System.Collections.Generic.Comparer&lt;Batch&gt;" />
	public abstract class BatchComparer : Comparer<Batch>
	{
		/// <summary>
		/// The transparent comparer reads this viewer's position, so it must be set before sorting
		/// transparent batches.
		/// </summary>
		private Viewer viewer;

		/// <summary>
		/// Gets or sets the viewer.
		/// </summary>
		/// <value>The viewer.</value>
		public Viewer Viewer
		{
			get { return viewer; }
			set { viewer = value; }
		}

		protected BatchComparer()
		{
		}
	}

	/// <summary>
	/// Represents an comparer of <see cref="Batch"/>es used for sorting opaque batches in default pipeline.
	/// </summary>
	/// <seealso cref="BelvoNex.Engine.Graphics.BatchComparer" />
	public class DefaultOpaqueBatchComparer : BatchComparer
	{
		/// <summary>
		/// Virtual batches sort first. Geometry batches are then grouped by effect hash code so
		/// draws that share an effect end up next to each other.
		/// </summary>
		public override int Compare(Batch x, Batch y)
		{
			// Virtual batches are considered cheaper then geometry batches
			if (x is VirtualBatch)
			{
				if (y is VirtualBatch)
				{
					return 0;
				}
				else
				{
					return -1;
				}
			}
			else if (y is VirtualBatch)
			{
				return 1;
			}
			else
			{
				// Compare by effect instances.
				GeometryBatch batchA = (GeometryBatch)x;
				GeometryBatch batchB = (GeometryBatch)y;

				// Hash codes only group equal effects. Two different effects with the same hash
				// compare as equal and may interleave.
				int hashA = batchA.Effect.GetHashCode();
				int hashB = batchB.Effect.GetHashCode();

				if (hashA > hashB)
				{
					return 1;
				}
				else if (hashA < hashB)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
		}
	}

	/// <summary>
	/// Represents an comparer of <see cref="Batch"/>es used for sorting transparent batches in default pipeline.
	/// </summary>
	/// <seealso cref="BelvoNex.Engine.Graphics.BatchComparer" />
	public class DefaultTransparentBatchComparer : BatchComparer
	{
		public override int Compare(Batch x, Batch y)
		{
			// The same instance is short-circuited to 0 before the distance is computed.
			if (x == y)
			{
				return 0;
			}

			// Distances to the sort origins are compared, farthest first, to ensure transparency correctness
			float originDistanceA = (x.SortOrigin - Viewer.Position).LengthSquared();
			float originDistanceB = (y.SortOrigin - Viewer.Position).LengthSquared();

			if (originDistanceA > originDistanceB)
			{
				return -1;
			}
			else if (originDistanceA < originDistanceB)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
	}
}
