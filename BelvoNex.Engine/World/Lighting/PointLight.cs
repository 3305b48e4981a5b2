using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.World.Lighting
{
	/// <summary>
	/// Represents a point (omnidirectional) light.
	/// </summary>
	public class PointLight : Light
	{
		/// <summary>
		/// The boundary is derived from position and max distance. Any write to either one must go
		/// through RecalculateBoundary, or culling uses a stale sphere.
		/// </summary>
		private Vector3 position;
		private float maxDistance;
		private float minDistance;
		private BoundingSphere boundary;

		public Vector3 Position
		{
			get { return position; }
			set
			{
				position = value;
				RecalculateBoundary();
			}
		}

		/// <summary>
		/// The max distance from light source.
		/// Light has no effect further than this distance from light source.
		/// </summary>
		public float MaxDistance
		{
			get { return maxDistance; }
			// Nothing here checks this value against min distance, so it can be set below
			// MinDistance after construction.
			set
			{
				maxDistance = value;
				RecalculateBoundary();
			}
		}

		/// <summary>
		/// The min distance from light source.
		/// Light has maximal power within this distance from light source.
		/// </summary>
		public float MinDistance
		{
			get { return minDistance; }
			set
			{
				// The min distance is compared with the current max distance, so if both are
				// raised, max distance has to be set first.
				if (value > maxDistance)
				{
					throw new ArgumentException("Min distance shouldn't be greater than max distance.", "value");
				}

				minDistance = value;
			}
		}

		public BoundingSphere Boundary
		{
			get { return boundary; }
		}

		private void RecalculateBoundary()
		{
			boundary = new BoundingSphere(position, maxDistance);
		}


		/// <summary>
		/// All culling tests use the max-distance sphere, so anything at least partly inside it
		/// counts as lit.
		/// </summary>
		public override bool IsVolumeLighted(BoundingBox box)
		{
			return box.Intersects(boundary);
		}

		public override bool IsVolumeLighted(BoundingSphere sphere)
		{
			return sphere.Intersects(boundary);
		}

		public override bool IsVolumeLighted(BoundingFrustum frustum)
		{
			return frustum.Intersects(boundary);
		}

		public override void RenderDebugInfo(IRendererService renderer, Viewer viewer)
		{
			if (renderer == null)
			{
				throw new ArgumentNullException("renderer");
			}

			if (viewer == null)
			{
				throw new ArgumentNullException("viewer");
			}

			// The outer box encloses the sphere, with half size equal to max distance.
			BoundingBox outerBox = BoundingBox.CreateFromSphere(boundary);

			// The inner box likewise has half size equal to min distance. With min 4 it spans 4
			// units each way from the light.
			Vector3 innerBoxHalfSize = new Vector3(minDistance);
			BoundingBox innerBox = MathUtils.CreateBoundingBox(
				MathUtils.GetBoundingBoxCenter(outerBox) - innerBoxHalfSize,
				innerBoxHalfSize * 2.0f
			);

			renderer.RenderBoundingBoxWireframe(outerBox, Matrix.Identity, Color, viewer);
			renderer.RenderBoundingBoxWireframe(innerBox, Matrix.Identity, Color, viewer);
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="PointLight"/> class.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="minDistance"><see cref="MinDistance"/></param>
		/// <param name="maxDistance"><see cref="MaxDistance"/></param>
		/// <param name="color">Color.</param>
		/// <param name="intensity">Overall light intensity.</param>
		/// <param name="shadowBias">Shadow bias.</param>
		/// <param name="producesShadows">Determines whether light casts shadows.</param>
		public PointLight(Vector3 position, float minDistance, float maxDistance, Color color,
			float intensity, float shadowBias, bool producesShadows) :
			base(color, intensity, shadowBias, producesShadows)
		{
			// The parameter name in the exception points at maxDistance, even though the pair as a
			// whole is invalid.
			if (minDistance > maxDistance)
			{
				throw new ArgumentException("Min distance shouldn't be greater than max distance.", "maxDistance");
			}

			this.position = position;
			this.minDistance = minDistance;
			this.maxDistance = maxDistance;
			// The boundary is computed once here because the fields are assigned directly and
			// bypass the property setters.
			RecalculateBoundary();
		}
	}
}
