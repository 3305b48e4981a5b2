using Microsoft.Xna.Framework;

using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    /// <summary>
    /// Default manager for "<i>point-light pre-pass</i>" pass.
    /// </summary>
    public class PointLightPrePassProviderDefault : LightPrePassProviderDefault
    {
        /// <summary>
        /// Method, stating whether specified light is compatible with current provider.
        /// </summary>
        protected override bool LightTypeIsValid(BelvoNex.Engine.World.Lighting.Light lightToCheck)
        {
            return lightToCheck.GetType() == typeof(PointLight);
        }

        /// <summary>
        /// Initializes common parameters that are to be set when <see cref="LightPrePassProviderDefault.Light"/>
        /// property is reset.
        /// </summary>
        protected override void OnLightReset()
        {
            // Unlike the light pass provider, the base OnLightReset is not called here.
            PointLight light = (PointLight)Light;

            // Same values as the point light pass, so the pre-pass stencil mask matches the lit
            // volume.
            FloatParameters["LIGHTDISTANCECOEFFICIENT"].Value = StandartSemantics.GetValueForLightDistanceCoefficient(light.MinDistance, light.MaxDistance);
            Vector3Parameters["LIGHTPOSITION"].Value = light.Position;
            Vector4Parameters["LIGHTDISTANCES"].Value = StandartSemantics.GetValueForLightDistances(light.MinDistance, light.MaxDistance);
        }

        /// <summary>
        /// Initializes new instance of <see cref="PointLightPrePassProviderDefault"/> class.
        /// </summary>
        /// <param name="renderer">Renderer service to which this manager will be linked to.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="renderer"/> is <c>null</c>.
        /// </exception>
        public PointLightPrePassProviderDefault(IRendererService renderer)
            : base(renderer, "PointLight_PrePass")
        {
            // Names must match those looked up in OnLightReset, or its indexer throws.
            FloatParameters.Add(new ParameterDescriptor<float>("LIGHTDISTANCECOEFFICIENT"));
            Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTPOSITION"));
            Vector4Parameters.Add(new ParameterDescriptor<Vector4>("LIGHTDISTANCES"));
        }
    }
}
