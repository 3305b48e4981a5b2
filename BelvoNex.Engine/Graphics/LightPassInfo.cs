/*
 * Bundles three light pass providers: one used with shadows, one without shadows, and a pre-pass.
 * Only the no-shadows pass is required; both the constructor and its setter reject null for it,
 * while the shadow pass and the pre-pass may be left null.
 */
using System;
using BelvoNex.Engine.Graphics.PassAlgorithmProviders;

namespace BelvoNex.Engine.Graphics
{
    public class LightPassInfo
    {
        private LightPassProviderBase lightingWithShadowsPass;
        private LightPassProviderBase lightingWithoutShadowsPass;
        private LightPrePassProviderBase prePass;

        public LightPassProviderBase LightingWithShadowsPass
        {
            get
            {
                return lightingWithShadowsPass;
            }
            set
            {
                lightingWithShadowsPass = value;
            }
        }

        public LightPassProviderBase LightingWithoutShadowsPass
        {
            get
            {
                return lightingWithoutShadowsPass;
            }
            set
            {
                // This repeats the constructor's null check, so no assignment can break the rule
                // that a no-shadows pass is always present.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                lightingWithoutShadowsPass = value;
            }
        }

        public LightPrePassProviderBase PrePass
        {
            get
            {
                return prePass;
            }
            set
            {
                prePass = value;
            }
        }

        /// <summary>
        /// LightingWithoutShadows != null
        /// </summary>
        public LightPassInfo(LightPassProviderBase lightingWithoutShadowsPass, LightPassProviderBase lightingWithShadowsPass, LightPrePassProviderBase prePass)
        {
            if (lightingWithoutShadowsPass == null)
            {
                throw new ArgumentNullException("lightingWithoutShadowsPass");
            }

            // The shadow pass and the pre-pass are stored as given, including null, so code that
            // reads them has to handle a missing provider.
            this.lightingWithShadowsPass = lightingWithShadowsPass;
            this.lightingWithoutShadowsPass = lightingWithoutShadowsPass;
            this.prePass = prePass;
        }
    }
}
