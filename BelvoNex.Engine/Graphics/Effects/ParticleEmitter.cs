/*
 * Defines how a particle system picks spawn positions: subclasses return one new position per
 * call, plus a box around all of them. The single-point variant always spawns at the origin and
 * reports a default BoundingBox, whose corners both sit at the origin.
 */
using Microsoft.Xna.Framework;
using System;
namespace BelvoNex.Engine.Graphics.Effects
{
    public abstract class ParticleEmitter
    {
        protected static Random random = new Random();
        
        
        public abstract Vector3 GenerateNewParticlePosition();
        public abstract BoundingBox Boundary { get; }
    }

    public sealed class SinglePointEmitter : ParticleEmitter
    {
        public override Vector3 GenerateNewParticlePosition()
        {
            return Vector3.Zero;
        }

        public override BoundingBox Boundary
        {
            get { return new BoundingBox(); }
        }
    }
}
