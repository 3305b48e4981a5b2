/*
 * Keeps a maximum distance and an origin point and passes them to the "InvertedDistance" technique
 * as MaxDistance and Origin. Values set through the properties are copied into the descriptors
 * only when the base pass reads the parameters, so the settings at Perform time are the ones used.
 */
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    public class DefaultInvertedDistancePassProvider : InvertedDistancePassProviderBase
    {
        private readonly ParameterDescriptorCollection<float> floatParameters
            = new ParameterDescriptorCollection<float>();
        private readonly ParameterDescriptorCollection<Vector3> vector3Parameters
            = new ParameterDescriptorCollection<Vector3>();
        /// <summary>
        /// Until set, maxDistance is 0 and origin is Vector3.Zero, and those are the values sent to
        /// the effect.
        /// </summary>
        private float maxDistance;
        private Vector3 origin;

        public DefaultInvertedDistancePassProvider(IRendererService renderer) : base(renderer)
        {
            // The descriptors are created once; the getters update their Value in place and return
            // the same collections.
            floatParameters.Add(new ParameterDescriptor<float>("MaxDistance"));
            vector3Parameters.Add(new ParameterDescriptor<Vector3>("Origin"));
        }

        public override float MaxDistance
        {
            get
            {
                return maxDistance;
            }
            set
            {
                maxDistance = value;
            }
        }

        public override Vector3 Origin
        {
            get 
            { 
                return origin;
            }
            set 
            {
                origin = value;
            }
        }

        protected override ParameterDescriptorCollection<float> GetFloatParameters()
        {
            floatParameters["MaxDistance"].Value = maxDistance;
            return floatParameters;
        }

        protected override ParameterDescriptorCollection<Vector3> GetVector3Parameters()
        {
            vector3Parameters["Origin"].Value = origin;
            return vector3Parameters;
        }
    }
}
