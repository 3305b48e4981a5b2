/*
 * Builds a particle system settings object from compiled content by reading each field straight
 * from the stream in a fixed order. That order must match the order in which the values were
 * written. A new settings object is created on every call.
 */
using System;
using Microsoft.Xna.Framework.Content;
using BelvoNex.Engine.Graphics.Effects;

namespace BelvoNex.Engine.ContentPipeline
{
	class ParticleSystemSettingsReader : ContentTypeReader<ParticleSystemSettings>
	{
		protected override ParticleSystemSettings Read(ContentReader reader, ParticleSystemSettings existingInstance)
		{
			if (reader == null) throw new ArgumentNullException("reader");

			// Read it directly from stream
			ParticleSystemSettings		settings		=  new ParticleSystemSettings();
			// The fields carry no tags and are read in sequence, so inserting, removing or
			// reordering one read shifts every later value. The existingInstance argument is never
			// consulted.
			settings.MaxParticles						=  reader.ReadInt32();
			settings.LifeTime							=  reader.ReadSingle();
			settings.ParticlesPerSecond					=  reader.ReadSingle();
			settings.MinStartVelocity					=  reader.ReadVector3();
			settings.MaxStartVelocity					=  reader.ReadVector3();
			settings.GlobalForce						=  reader.ReadVector3();
			settings.EndVelocity						=  reader.ReadSingle();
			// Colors and blend modes are read with ReadObject, so each is decoded by the content
			// reader for its own type rather than read as a raw primitive.
			settings.MinColor							=	reader.ReadObject<Microsoft.Xna.Framework.Graphics.Color>();
			settings.MaxColor							=  	reader.ReadObject<Microsoft.Xna.Framework.Graphics.Color>();
			settings.MinRotationSpeed					=	reader.ReadSingle();
			settings.MaxRotationSpeed					=	reader.ReadSingle();
			settings.MinStartSize						=	reader.ReadSingle();
			settings.MaxStartSize						=	reader.ReadSingle();
			settings.MinEndSize							=	reader.ReadSingle();
			settings.MaxEndSize							=	reader.ReadSingle();
			settings.SourceBlend						=	reader.ReadObject<Microsoft.Xna.Framework.Graphics.Blend>();
			settings.DestinationBlend					=	reader.ReadObject<Microsoft.Xna.Framework.Graphics.Blend>();

			return settings;
		}
	}
}
