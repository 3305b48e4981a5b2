/*
 * Holds a model's bounding box, set once in the constructor and exposed read-only.
 */
using Microsoft.Xna.Framework;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.World.Entities
{
	public class ModelTag
	{
		#region Property Boundary
		private BoundingBox				boundary;

		public BoundingBox Boundary
		{
			get { return boundary; }
		}
		#endregion


		public ModelTag(BoundingBox boundary)
		{
			this.boundary = boundary;
		}
	}
}
