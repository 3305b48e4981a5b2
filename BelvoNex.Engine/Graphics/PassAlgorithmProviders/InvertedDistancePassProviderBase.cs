/*
 * Fixes the technique name to "InvertedDistance" and requires subclasses to expose settable
 * MaxDistance and Origin values for that pass.
 */
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics.PassAlgorithmProviders
{
    public abstract class InvertedDistancePassProviderBase : PassAlgorithmProvider
    {
        protected InvertedDistancePassProviderBase(IRendererService renderer) : base(renderer, "InvertedDistance")
        {
        }

        public abstract float MaxDistance
        {
            get;
            set;
        }

        public abstract Vector3 Origin
        {
            get;
            set;
        }
    }
}
