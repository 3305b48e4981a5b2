/*
 * Ambient lighting settings that the default render path gives to the ambient pass for each
 * sector. The colour defaults to white and the intensity to 0.2, and both can be set freely with
 * no range check.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.World
{
	public class Environment
	{
		#region Default values
		public static readonly Color	DefaultAmbientColor = Color.White;

		public const Single				DefaultAmbientIntensity = 0.2f;
		#endregion
		#region Property AmbientColor
		private Color					ambientColor = DefaultAmbientColor;

		public Color AmbientColor
		{
			get { return ambientColor; }
			set { ambientColor = value; }
		}
		#endregion
		#region Property AmbientIntensity
		private Single					ambientIntensity = DefaultAmbientIntensity;

		public Single AmbientIntensity
		{
			get { return ambientIntensity; }
			set { ambientIntensity = value; }
		}
		#endregion
	}
}
