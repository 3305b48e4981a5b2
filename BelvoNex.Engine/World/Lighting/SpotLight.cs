/*
 * A light whose lit region is its spot's frustum. Each IsVolumeLighted overload tests a box,
 * sphere or frustum for intersection with that frustum, and the debug drawing shows the frustum in
 * the light's color. Color, intensity, shadow bias and the shadow flag go to the Light base. A
 * non-null spot is required both at construction and when the spot is replaced.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.World.Lighting
{
	public class SpotLight : Light
	{
		#region Fields & properties declaration

		private BelvoNex.Engine.Utils.Spot		spot	= null;


		public BelvoNex.Engine.Utils.Spot		Spot
		{
			get
			{
				return this.spot;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				this.spot = value;
			}
		}


		#endregion

		#region Public methods

		public SpotLight(BelvoNex.Engine.Utils.Spot spot, Color color, float intensity, float shadowBias, bool producesShadows) : base(color, intensity, shadowBias, producesShadows)
		{
			// Check for argument nullability
			if (spot == null) throw new ArgumentNullException("spot");

			this.spot		=	spot;
		}


		//For internal engine use
		public override bool IsVolumeLighted(BoundingBox box)
		{
			// Intersects also returns true for containment, so a box that only touches or lies
			// inside the frustum counts as lit.
			return box.Intersects(spot.Frustum);
		}

		//For internal engine use
		public override bool IsVolumeLighted(BoundingSphere sphere)
		{
			return sphere.Intersects(spot.Frustum);
		}

		//For internal engine use
		public override bool IsVolumeLighted(BoundingFrustum frustum)
		{
			return frustum.Intersects(spot.Frustum);
		}

		public override void RenderDebugInfo(BelvoNex.Engine.Graphics.IRendererService renderer, Viewer viewer)
		{
			if (renderer == null) throw new ArgumentNullException("renderer");
			if (viewer == null) throw new ArgumentNullException("viewer");

			renderer.RenderBoundingFrustumWireframe(spot.Frustum, this.Color, viewer);
		}
		
		#endregion
	}
}
