using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World.Lighting;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders {
    public class DirectionalLightPassProviderDefault : LightPassProviderDefault {
        /// <summary>
        /// Exact type match; subclasses of DirectionalLight are not accepted.
        /// </summary>
        protected override bool LightTypeIsValid(Light lightToCheck) {
            return lightToCheck.GetType() == typeof(DirectionalLight);
        }

        protected override void OnLightReset() {
            DirectionalLight dirLight = (DirectionalLight) Light;
            Vector3Parameters["LIGHTDIRECTION"].Value = dirLight.Direction;
        }

        /// <summary>
        /// Derived providers pass a postfix so the effect name becomes e.g.
        /// "DirectionalLight_PrePass"; the public constructor uses no postfix.
        /// </summary>
        protected DirectionalLightPassProviderDefault(IRendererService renderer, string namePostfix) : base(renderer, string.Concat("DirectionalLight", namePostfix)) {
            Vector3Parameters.Add(new ParameterDescriptor<Vector3>("LIGHTDIRECTION"));
        }

        public DirectionalLightPassProviderDefault(IRendererService renderer) : this(renderer, "") { }
    }
}
