/*
 * Holds lights through BaseUniqueElementsCollection and adds only a parameterless constructor.
 */
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.Graphics.Effects;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.World.Lighting
{
	public class LightCollection : BaseUniqueElementsCollection<Light>
	{
		public LightCollection()
		{
		}
	}
}
