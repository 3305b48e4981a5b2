/*
 * Spatial manager that keeps no index. Each volume query scans the whole entity list and adds
 * every entity whose world boundary intersects the frustum, box or sphere, so the cost grows
 * linearly with the number of entities. The register, unregister and update hooks are empty, and
 * debug drawing shows only the manager's boundary as a green wireframe box.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.PassAlgorithmProviders;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World.Entities;

namespace BelvoNex.Engine.World.SpatialManagers
{
	public class SimpleSpatialManager : SpatialManager
	{
		public SimpleSpatialManager(Sector owner) : base(owner)
		{
		}


		protected override void GetEntitiesInVolumeImpl(BoundingFrustum volume, System.Collections.Generic.ICollection<Entity> outputEntities)
		{
			for (Int32 i = 0; i < Entities.Count; i++)
			{
				Entity entity = Entities[i];

				// Matches are appended in list order, and outputEntities is not cleared first, so
				// results add to whatever the caller passed in.
				if (entity.WorldBoundary.Intersects(volume))
					outputEntities.Add(entity);
			}
		}
		protected override void GetEntitiesInVolumeImpl(BoundingBox volume, System.Collections.Generic.ICollection<Entity> outputEntities)
		{
			for (Int32 i = 0; i < Entities.Count; i++)
			{
				Entity entity = Entities[i];

				if (entity.WorldBoundary.Intersects(volume))
					outputEntities.Add(entity);
			}
		}
		protected override void GetEntitiesInVolumeImpl(BoundingSphere volume, System.Collections.Generic.ICollection<Entity> outputEntities)
		{
			for (Int32 i = 0; i < Entities.Count; i++)
			{
				Entity entity = Entities[i];

				if (entity.WorldBoundary.Intersects(volume))
					outputEntities.Add(entity);
			}
		}


		protected override void RenderDebugInfoImpl(IRendererService renderer, Viewer viewer)
		{
			renderer.RenderBoundingBoxWireframe(Boundary, Matrix.Identity, Color.Green, viewer);
		}


		protected override void RegisterEntityImpl(Entity entity)
		{

		}
		protected override void UnregisterEntityImpl(Entity entity)
		{

		}

		protected override void UpdateEntityImpl(Entity entity)
		{

		}
	}
}
