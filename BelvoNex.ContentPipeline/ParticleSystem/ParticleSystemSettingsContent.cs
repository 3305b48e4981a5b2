/*
 * Holds build-time particle system settings that ParticleSystemSettingsWriter serializes field by
 * field; the constructor supplies values for any field the content leaves unset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.ContentPipeline.ParticleSystem
{
    class ParticleSystemSettingsContent
    {
        public int MaxParticles;
        public float LifeTime;
        public float ParticlesPerSecond;
        public Vector3 MinStartVelocity;
        public Vector3 MaxStartVelocity;
        public Vector3 GlobalForce;
        public float EndVelocity;
        public Color MinColor;
        public Color MaxColor;
        public float MinRotationSpeed;
        public float MaxRotationSpeed;
        public float MinStartSize;
        public float MaxStartSize;
        public float MinEndSize;
        public float MaxEndSize;
        public Blend SourceBlend;
        public Blend DestinationBlend;

        /// <summary>
        /// Defaults give 100 particles that each live 1 second, emitted at 100 per second, with no
        /// velocity or force, white colour, size 0.05 from start to end, and rotation speeds left
        /// at 0.
        /// </summary>
        public ParticleSystemSettingsContent()
        {
            MaxParticles = 100;
            LifeTime = 1f;
            ParticlesPerSecond = 100f;
            MinStartVelocity = Vector3.Zero;
            MaxStartVelocity = Vector3.Zero;
            GlobalForce = Vector3.Zero;
            EndVelocity = 1f;
            MinColor = Color.White;
            MaxColor = Color.White;
            MinStartSize = 0.05f;
            MaxStartSize = 0.05f;
            MinEndSize = 0.05f;
            MaxEndSize = 0.05f;
            // SourceAlpha with InverseSourceAlpha is ordinary alpha blending, result = src*a +
            // dst*(1-a), so a particle with alpha 0.25 shows a quarter of its colour over three
            // quarters of the background.
            SourceBlend = Blend.SourceAlpha;
            DestinationBlend = Blend.InverseSourceAlpha;
        }
    }
}
