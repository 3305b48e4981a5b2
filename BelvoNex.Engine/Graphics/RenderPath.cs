using System.Collections.Generic;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Order of the passes that draw a sector's visible part for a view.
	/// </summary>
	public abstract class RenderPath
	{
		private static readonly RenderPath		defaultPath = new DefaultRenderPath();

		/// <summary>
		/// Gets the path views use unless given another: depth, ambient, lights, transparent.
		/// </summary>
		public static RenderPath Default
		{
			get { return defaultPath; }
		}

		public abstract void	Perform(List<Entity> visibleEntities, List<VisualEffect> visibleEffects, List<Light> visibleLights, Sector sector, Viewer viewer, IRendererService renderer);
	}
}
