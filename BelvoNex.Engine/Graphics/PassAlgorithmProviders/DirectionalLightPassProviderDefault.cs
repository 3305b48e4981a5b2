using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.World.Lighting;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders {
    public class DirectionalLightPassProviderDefault : LightPassProviderDefault {
        /// <summary>
        /// Exact type match; subclasses of DirectionalLight are not accepted.
        /// </summary>
        protected override bool LightTypeIsValid(Light lightToCheck) {
            return lightToCheck.GetType() == typeof(DirectionalLight);
        }

        protected override void OnLightReset() {
            base.OnLightReset();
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

    /// <summary>
    /// Directional light pass with a shadow map rendered along the light over the whole sector.
    /// </summary>
    public class DirectionalLightWithShadowsPassProviderDefault : DirectionalLightPassProviderDefault {
        /// <summary>
        /// The light looks along its direction at the centre of the sector from outside the
        /// sector's bounding sphere; an orthographic box around that sphere sees every caster.
        /// </summary>
        protected override void PrepareAdditionalInformation(RenderPassContext context) {
            DirectionalLight dirLight = (DirectionalLight) Light;
            BoundingBox bounds = context.ProcessedSector.Boundary;
            Vector3 center = MathUtils.GetBoundingBoxCenter(bounds);
            float radius = (bounds.Max - bounds.Min).Length() * 0.5f;

            RenderShadowMap(context,
                Matrix.CreateLookAt(center - dirLight.Direction * radius, center, MathUtils.GetUpVectorForDirection(dirLight.Direction)),
                Matrix.CreateOrthographicOffCenter(-radius, radius, -radius, radius, 0, 2 * radius));

            base.PrepareAdditionalInformation(context);
        }

        public DirectionalLightWithShadowsPassProviderDefault(IRendererService renderer) : base(renderer, "_Shadows") {
            AddShadowParameters();
        }
    }
}
