/*
 * Spot light pass built on the light pass base. It adds position, direction, angle and minimum and
 * maximum distance parameters, filled from the current Light when the base asks for the
 * light-specific Vector3 and float values. Only lights whose exact type is SpotLight are accepted.
 */
using BelvoNex.Engine.World.Lighting;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    public class DefaultSpotLightPassProvider : DefaultLightPassProvider
    {
        public DefaultSpotLightPassProvider(IRendererService renderer)
            : this(renderer, "")
        {
        }

        /// <summary>
        /// Passes "SpotLight" plus the suffix to the base constructor, e.g. suffix "X" gives
        /// "SpotLightX".
        /// </summary>
        protected DefaultSpotLightPassProvider(IRendererService renderer, string nameSuffix)
            : base(renderer, "SpotLight" + nameSuffix)
        {
            // vector3Parameters and floatParameters belong to the base class; these descriptors
            // are appended to whatever it already registered.
            vector3Parameters.Add(new ParameterDescriptor<Vector3>("LightPosition"));
            vector3Parameters.Add(new ParameterDescriptor<Vector3>("LightDirection"));
            floatParameters.Add(new ParameterDescriptor<float>("LightAngle"));
            floatParameters.Add(new ParameterDescriptor<float>("LightMinDistance"));
            floatParameters.Add(new ParameterDescriptor<float>("LightMaxDistance"));
        }

        protected override bool LightTypeIsValid(Light light)
        {
            // Exact type comparison, so an instance of a class derived from SpotLight is not
            // accepted.
            return light.GetType() == typeof(SpotLight);
        }

        protected override void LoadSpecificLightVector3Parameters()
        {
            // The cast throws InvalidCastException if Light is not a SpotLight.
            SpotLight spotLight = (SpotLight)Light;

            vector3Parameters["LightPosition"].Value = spotLight.Spot.Position;
            vector3Parameters["LightDirection"].Value = spotLight.Spot.Direction;
        }

        protected override void LoadSpecificLightFloatParameters()
        {
            SpotLight spotLight = (SpotLight)Light;

            floatParameters["LightAngle"].Value = spotLight.Spot.Angle;
            floatParameters["LightMinDistance"].Value = spotLight.Spot.MinDistance;
            floatParameters["LightMaxDistance"].Value = spotLight.Spot.MaxDistance;
        }
    }
}
