/*
 * A light shaft that stores texture asset names instead of textures and loads them through a
 * ContentManager when graphics content is loaded. It chains to the base constructor that takes no
 * gobo. The shaft therefore has no gobo texture, and PreRenderingSetup throws, until
 * LoadGraphicsContent runs with loadAllContent true.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics.Effects
{
	public class ResourceTrackingLightShaft : LightShaft
	{
		#region Fields & properties declaration

		private string				goboTextureResourceName		=  null;
		private string				noiseTextureResourceName	=  null;
		private ContentManager		contentManager				=  null;

		public ContentManager		ContentManager				{  get {  return contentManager;  }  }


		#endregion

		/// <summary>
		/// Chains to the gobo-only constructor, so the gobo name and the content manager are
		/// null-checked there.
		/// </summary>
		public ResourceTrackingLightShaft(IRendererService renderer, Spot spot, string goboTextureResourceName, string noiseTextureResourceName, ContentManager contentManager)
			: this(renderer, spot, goboTextureResourceName, contentManager)
		{
			if (noiseTextureResourceName == null) throw new ArgumentNullException("noiseTextureResourceName");
			this.noiseTextureResourceName = noiseTextureResourceName;
		}

		public ResourceTrackingLightShaft(IRendererService renderer, Spot spot, string goboTextureResourceName, ContentManager contentManager)
			: base(renderer, spot)
		{
			if (goboTextureResourceName == null) throw new ArgumentNullException("goboTextureResourceName");
			if (contentManager == null) throw new ArgumentNullException("contentManager");
			this.goboTextureResourceName = goboTextureResourceName;
			this.contentManager = contentManager;

		}

		protected override void LoadGraphicsContent(bool loadAllContent)
		{
			// The textures are assigned through the properties rather than the fields. That way
			// they are pushed to the effect whenever an effect is loaded.
			base.LoadGraphicsContent(loadAllContent);

			// Textures are loaded only on a full content load. The noise name is optional, and
			// without it the noise texture is left untouched.
			if (loadAllContent)
			{
				GoboTexture		=	contentManager.Load<Texture2D>(goboTextureResourceName);
				if (noiseTextureResourceName != null)
				{
					NoiseTexture	=	contentManager.Load<Texture2D>(noiseTextureResourceName);
				}
			}
		}
	}
}
