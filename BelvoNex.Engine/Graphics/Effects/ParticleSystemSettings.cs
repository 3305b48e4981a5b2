/*
 * Groups the tunable values of a particle system as public fields with defaults, with Min and Max
 * pairs giving ranges. Clone makes a member-by-member copy. Every field is a number, vector, color
 * or blend value, so the copy shares no state with the original.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Graphics.Effects {
    public class ParticleSystemSettings : ICloneable {
        public int MaxParticles = 100;
        public float LifeTime = 1.0f;
        public float ParticlesPerSecond = 100.0f;

        public Vector3 MinStartVelocity = new Vector3(0.0f);
        public Vector3 MaxStartVelocity = new Vector3(0.0f);
        public Vector3 GlobalForce = Vector3.Zero;
        public float EndVelocity = 1.0f;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        public float MinStartSize = 0.05f;
        public float MaxStartSize = 0.05f;
        public float MinEndSize = 0.05f;
        public float MaxEndSize = 0.05f;

        public float MinRotationSpeed;
        public float MaxRotationSpeed;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;

        public object Clone() {
            return MemberwiseClone();
        }
    }
}
