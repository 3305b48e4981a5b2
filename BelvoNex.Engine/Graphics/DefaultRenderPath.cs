/*
 * Draws one sector for one viewer as a fixed sequence of passes that all share a single
 * RenderPassContext. The sequence is a depth pass, an ambient pass fed with the sector's
 * environment, one lighting pass per visible light, and finally the transparent objects. The
 * renderer supplies every pass provider. Lights are matched to providers by their exact runtime
 * type, and shadow-casting lights go to a different provider than lights without shadows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.Graphics.PassAlgorithmProviders;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics
{
	public class DefaultRenderPath : RenderPath
	{
		public override void	Perform(List<Entity> visibleEntities, List<VisualEffect> visibleEffects, List<Light> visibleLights, Sector sector, Viewer viewer, IRendererService renderer)
		{
			if (visibleEntities == null)
				throw new ArgumentNullException("visibleEntities");
			if (visibleEffects == null)
				throw new ArgumentNullException("visibleEffects");
			if (visibleLights == null)
				throw new ArgumentNullException("visibleLights");
			if (sector == null)
				throw new ArgumentNullException("sector");
			if (viewer == null)
				throw new ArgumentNullException("viewer");
			if (renderer == null)
				throw new ArgumentNullException("renderer");

			// One context carries the viewer, entities, effects and sector through every pass
			// below, so all passes work on the same visible sets.
			RenderPassContext context = new RenderPassContext(viewer, visibleEntities, visibleEffects, sector);

			// depth pass
			renderer.GenerateDepthPassProvider.Perform(context);

			// ambient pass
			renderer.AmbientPassProvider.Environment = sector.Environment;
			// The environment is assigned on every call, so the ambient pass uses this sector's
			// settings rather than those of a sector drawn earlier.
			renderer.AmbientPassProvider.Perform(context);

			// light passes
			foreach (Light light in visibleLights)
			{
				// The lookup uses the exact runtime type, so a subclass of a registered light type
				// has no entry of its own and throws below.
				Type							lightType = light.GetType();

				if (!renderer.LightPassProviders.ContainsKey(lightType))
					throw new InvalidOperationException(String.Format("Can't find light pass info for light type {0}.", lightType.FullName));

				LightPassInfo					passInfo = renderer.LightPassProviders[lightType];

				LightPassProviderBase			passProvider;
				if (light.ProducesShadows)
				{
					passProvider = passInfo.LightingWithShadowsPass;

					if (passProvider == null)
						throw new InvalidOperationException(String.Format("Shadows are enabled by pass for lighting with shadows is not avilable for light type {0}.", lightType.FullName));
				}
				else
				{
					passProvider = passInfo.LightingWithoutShadowsPass;
				}

				// One provider instance serves every light of the same type, so Light must be set
				// before each Perform, and it still holds the last light afterwards.
				passProvider.Light = light;
				passProvider.Perform(context);
			}

			// transparent objects pass
			renderer.TransparentPassProvider.Perform(context);
		}
	}
}
