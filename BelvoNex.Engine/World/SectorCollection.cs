/*
 * Holds sectors through BaseUniqueElementsCollection and adds only a parameterless constructor.
 */
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.Graphics.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.World
{
	public class SectorCollection : BaseUniqueElementsCollection<Sector>
	{
		public SectorCollection()
		{
		}
	}
}
