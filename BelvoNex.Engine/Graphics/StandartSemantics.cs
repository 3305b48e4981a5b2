/*
 * Holds the semantic strings that EffectParameterUtils passes to GetParameterBySemantic to find
 * shader parameters, plus helpers that pack light and shadow-map values into vectors with their
 * reciprocals already computed.
 */
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Provides set of standart semantics and related utility methods.
	/// </summary>
	public static class StandartSemantics
	{
		public const string AmbientIntensity = "AMBIENTINTENSITY";
		public const string AmbientColor = "AMBIENTCOLOR";
		public const string LightDirection = "LIGHTDIRECTION";
		public const string LightPosition = "LIGHTPOSITION";
		public const string LightColor = "LIGHTCOLOR";
		public const string LightIntensity = "LIGHTINTENSITY";
		public const string LightDistances = "LIGHTDISTANCES";
		public const string LightDistanceCoefficient = "LIGHTDISTANCECOEFFICIENT";
		public const string LightSpotCoefficients = "LIGHTSPOTCOEFFICIENTS";
		public const string LightViewProjectionMatrix = "LIGHTVIEWPROJECTIONMATRIX";
		public const string LightProjectionMatrix = "LIGHTPROJECTIONMATRIX";
		public const string ShadowTexture = "SHADOWTEXTURE";
		public const string ShadowTextureSize = "SHADOWTEXTURESIZE";
		public const string ShadowBias = "SHADOWBIAS";
		public const string WorldMatrix = "WORLDMATRIX";
		public const string NormalMatrix = "NORMALMATRIX";
		public const string NormalMatrixInv = "NORMALMATRIXINV";
		public const string ViewMatrix = "VIEWMATRIX";
		public const string ProjectionMatrix = "PROJECTIONMATRIX";
		public const string WorldViewProjectionMatrix = "WORLDVIEWPROJECTIONMATRIX";
		public const string WorldViewMatrix = "WORLDVIEWMATRIX";
		public const string ViewerPosition = "VIEWERPOSITION";

		/// <summary>
		/// Packs the distances with their reciprocals: near 2 and far 10 give (2, 10, 0.5, 0.1). A
		/// zero distance gives infinity in its reciprocal lane.
		/// </summary>
		public static Vector4 GetValueForLightDistances(float lightNear, float lightFar)
		{
			return new Vector4(lightNear, lightFar, 1.0f / lightNear, 1.0f / lightFar);
		}

		public static float GetValueForLightDistanceCoefficient(float lightNear, float lightFar)
		{
			// Near 2 and far 10 give 1 / 8 = 0.125; equal distances divide by zero.
			return 1.0f / (lightFar - lightNear);
		}

		public static Vector4 GetValueForShadowTextureSize(float shadowMapWidth, float shadowMapHeight)
		{
			// A 512 by 256 map gives (512, 256, 1/512, 1/256).
			return new Vector4(shadowMapWidth, shadowMapHeight, 1.0f / shadowMapWidth, 1.0f / shadowMapHeight);
		}

		public static Vector2 GetValueForLightSpotCoefficients(float spotAngle)
		{
			// Math.Cos takes radians, and only half the angle is used, so spotAngle is the full
			// cone width.
			float cos = (float)System.Math.Cos(spotAngle * 0.5f);
			// For spotAngle pi/2, cos is about 0.707 and the second value about 3.41; an angle of
			// 0 makes cos 1 and the second value infinite.
			return new Vector2(cos, 1.0f / (1.0f - cos));
		}
	}
}
