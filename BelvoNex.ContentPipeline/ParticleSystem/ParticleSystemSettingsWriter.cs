/*
 * Serializes ParticleSystemSettingsContent into compiled content as a fixed sequence of values and
 * names the engine reader and runtime settings type that load it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace BelvoNex.ContentPipeline.ParticleSystem
{
    [ContentTypeWriter]
    class ParticleSystemSettingsWriter : ContentTypeWriter<ParticleSystemSettingsContent>
    {
        protected override void Write(ContentWriter output, ParticleSystemSettingsContent value)
        {
            // This order is the binary layout: the runtime reader must read the same seventeen
            // values in exactly this order, and adding a field means changing both sides together.
            output.Write(value.MaxParticles);
            output.Write(value.LifeTime);
            output.Write(value.ParticlesPerSecond);
            output.Write(value.MinStartVelocity);
            output.Write(value.MaxStartVelocity);
            output.Write(value.GlobalForce);
            output.Write(value.EndVelocity);
            // Colours and blend values go through WriteObject, which goes through the type writer
            // for their type, so the reader has to use ReadObject for them instead of a raw read.
            output.WriteObject(value.MinColor);
            output.WriteObject(value.MaxColor);
            output.Write(value.MinRotationSpeed);
            output.Write(value.MaxRotationSpeed);
            output.Write(value.MinStartSize);
            output.Write(value.MaxStartSize);
            output.Write(value.MinEndSize);
            output.Write(value.MaxEndSize);
            output.WriteObject(value.SourceBlend);
            output.WriteObject(value.DestinationBlend);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "BelvoNex.Engine.Graphics.Effects.ParticleSystemSettings, BelvoNex.Engine";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "BelvoNex.Engine.ContentPipeline.ParticleSystemSettingsReader, BelvoNex.Engine";
        }
    }
}
