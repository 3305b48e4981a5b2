/*
 * A sector whose default spatial manager is an octree over this sector, limited to the given
 * maximum depth.
 */
using Microsoft.Xna.Framework;
using BelvoNex.Engine.World.SpatialManagers;

namespace BelvoNex.Engine.World.Sectors
{
	public class OctreeSector : Sector
	{
		public OctreeSector(BoundingBox boundary, int maxOctreeDepth) :
			base(boundary)
		{
			SetDefaultSpatialManager(new OctreeSpatialManager(this, maxOctreeDepth));
		}
	}
}
