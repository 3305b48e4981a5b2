/*
 * Supplies the spot-light pre-pass with its shader values. The constructor registers five named
 * parameters under the pass name SpotLight_PrePass, and each light reset fills them from the
 * light's spot data. The distance values are derived from the spot's minimum and maximum distance,
 * and the spot coefficients from its angle, both through StandartSemantics.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders {
    public class SpotLightPrePassProviderDefault : LightPrePassProviderDefault {
        /// <summary>
        /// Exact type comparison, so an instance of a class derived from SpotLight does not pass.
        /// </summary>
        protected override bool LightTypeIsValid(Light lightToCheck) {
            return lightToCheck.GetType() == typeof(SpotLight);
        }

        /// <summary>
        /// Each entry is looked up by the name registered in the constructor, so a name changed in
        /// one place must be changed in the other.
        /// </summary>
        protected override void OnLightReset() {
            SpotLight spotLight = (SpotLight) Light;
            FloatParameters["LIGHTDISTANCECOEFFICIENT"].Value = StandartSemantics.GetValueForLightDistanceCoefficient(spotLight.Spot.MinDistance, spotLight.Spot.MaxDistance);
            Vector2Parameters["LIGHTSPOTCOEFFICIENTS"].Value = StandartSemantics.GetValueForLightSpotCoefficients(spotLight.Spot.Angle);
            Vector3Parameters["LIGHTPOSITION"].Value = spotLight.Spot.Position;
            Vector3Parameters["LIGHTDIRECTION"].Value = spotLight.Spot.Direction;
            Vector4Parameters["LIGHTDISTANCES"].Value = StandartSemantics.GetValueForLightDistances(spotLight.Spot.MinDistance, spotLight.Spot.MaxDistance);
        }

        public SpotLightPrePassProviderDefault(IRendererService renderer) : base(renderer, "SpotLight_PrePass") {
            FloatParameters.Add(new ParameterDescriptor<float>("LIGHTDISTANCECOEFFICIENT"));
            Vector2Parameters.Add(new ParameterDescriptor<Vector2>("LIGHTSPOTCOEFFICIENTS"));
            Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTPOSITION"));
            Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTDIRECTION"));
            Vector4Parameters.Add(new ParameterDescriptor<Vector4>("LIGHTDISTANCES"));
        }
    }
}
