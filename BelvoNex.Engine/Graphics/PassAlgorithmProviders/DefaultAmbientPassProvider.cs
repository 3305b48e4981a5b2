/*
 * Supplies the ambient pass values. The AmbientColor and AmbientIntensity parameters are refreshed
 * from the assigned Environment each time the base pass reads them, so environment changes show up
 * in the next Perform. Environment must be set before the pass runs, otherwise either getter
 * throws InvalidOperationException.
 */
using Microsoft.Xna.Framework;
using BelvoNex.Engine.World;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    public class DefaultAmbientPassProvider : AmbientPassProviderBase
    {
        private readonly ParameterDescriptorCollection<Vector4> vector4Parameters
            = new ParameterDescriptorCollection<Vector4>();
        private readonly ParameterDescriptorCollection<float> floatParameters
            = new ParameterDescriptorCollection<float>();
        private Environment environment;

        public DefaultAmbientPassProvider(IRendererService renderer) : base(renderer)
        {
            // The descriptors are created once under their semantic names; the getters only
            // overwrite Value and return the same collections.
            vector4Parameters.Add(new ParameterDescriptor<Vector4>("AmbientColor"));
            floatParameters.Add(new ParameterDescriptor<float>("AmbientIntensity"));
        }

        public override Environment Environment
        {
            get
            {
                return environment;
            }
            set
            {
                environment = value;
            }
        }

        protected override ParameterDescriptorCollection<float> GetFloatParameters()
        {
            if (environment == null)
            {
                throw new System.InvalidOperationException(
                    "Can't build list of parameters without environment specified.");

            }
            floatParameters["AmbientIntensity"].Value = environment.AmbientIntensity;
            return floatParameters;
        }

        protected override ParameterDescriptorCollection<Vector4> GetVector4Parameters()
        {
            if (environment == null)
            {
                throw new System.InvalidOperationException(
                    "Can't build list of parameters without environment specified.");

            }
            // The color is converted to a Vector4 to fit the Vector4 parameter list.
            vector4Parameters["AmbientColor"].Value = environment.AmbientColor.ToVector4();

            return vector4Parameters;
        }
    }
}
