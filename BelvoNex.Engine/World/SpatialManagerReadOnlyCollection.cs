/*
 * Read-only view over a list of SpatialManager objects; changes made to the wrapped list still
 * show through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelvoNex.Engine.World
{
	public class SpatialManagerReadOnlyCollection : ReadOnlyCollection<SpatialManager>
	{
		public SpatialManagerReadOnlyCollection(IList<SpatialManager> managers) :
			base(managers)
		{
		}
	}
}
