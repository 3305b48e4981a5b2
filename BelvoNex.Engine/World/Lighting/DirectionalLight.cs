using System;

using BelvoNex.Engine.World.Entities;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.World.Lighting
{
    /// <summary>
    /// Directional infinitly distant light.
    /// </summary>
    public class DirectionalLight : Light
    {
        #region Private variables

        private Vector3 direction;
        #endregion

        #region Public properties

        /// <summary>
        /// Direction of the light in world-space (so that pixels on
        /// surfaces that are exactly turned to the source of light have
        /// light vector exactly opposite to this direction).
        /// </summary>
        /// <exception cref="ArgumentException">
        /// Value assigned to this property should have length greater than zero.
        /// </exception>
        public Vector3 Direction
        {
            get { return direction; }
            set
            {
                // Rejects zero-length vectors, which Normalize would turn into NaN components.
                if (value.Length() < float.Epsilon)
                    throw new ArgumentException("Direction should have length greater than zero.", "value");
                // Stored normalised, so Direction always reads back with unit length; (0, -4, 0)
                // becomes (0, -1, 0).
                direction = Vector3.Normalize(value);
            }
        }
        #endregion

        #region Public interface

        /// <summary>
        /// Initializes new instance of <see cref="DirectionalLight"/> object.
        /// </summary>
        /// <param name="direction"><see cref="Direction"/> property is initialized with this value.</param>
        /// <param name="color"><see cref="Light.Color"/> property is initialized with this value.</param>
        /// <param name="intensity"><see cref="Light.Intensity"/> property is initialized with this value.</param>
        /// <param name="shadowBias"><see cref="Light.ShadowBias"/> property is initialized with this value.</param>
        /// <param name="producesShadows"><see cref="Light.ProducesShadows"/> property is initialized
        /// with this value.</param>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="direction"/> should have length greather than zero.</para>
        /// </exception>
        public DirectionalLight(Vector3 direction, Color color, float intensity, float shadowBias, bool producesShadows)
            : base(color, intensity, shadowBias, producesShadows)
        {
            // Same rule as the Direction setter, repeated because the field is assigned directly
            // here.
            if (direction.Length() < float.Epsilon)
                throw new ArgumentException("Direction should have length greater than zero.", "direction");
            this.direction = Vector3.Normalize(direction);
        }

        /// <summary>
        /// Always returns <c>true</c> since every volume is influenced by
        /// directional (constant) light.
        /// </summary>
        public override bool IsVolumeLighted(BoundingBox box)
        {
            // Direction-only light has no position or range, so no volume can be excluded.
            return true;
        }

        /// <summary>
        /// Always returns <c>true</c> since every volume is influenced by
        /// directional (constant) light.
        /// </summary>
        public override bool IsVolumeLighted(BoundingFrustum frustum)
        {
            return true;
        }

        /// <summary>
        /// Always returns <c>true</c> since every volume is influenced by
        /// directional (constant) light.
        /// </summary>
        public override bool IsVolumeLighted(BoundingSphere sphere)
        {
            return true;
        }
        #endregion
    }
}
