/*
 * Collection of SpatialManager objects built on BaseUniqueElementsCollection, adding no members.
 */
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.World
{
	public class SpatialManagerCollection : BaseUniqueElementsCollection<SpatialManager>
	{
		public SpatialManagerCollection()
		{
		}
	}
}
