/*
 * Serializes a ModelTagContent into compiled content by writing only its bounding box, and names
 * the engine reader and runtime type that load it back as a ModelTag.
 */
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework;

namespace BelvoNex.ContentPipeline.Model
{
    [ContentTypeWriter]
    class ModelTagWriter : ContentTypeWriter<ModelTagContent>
    {
        protected override void Write(ContentWriter writer, ModelTagContent value)
        {
            writer.WriteObject(value.Boundary);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            // These assembly-qualified names must match the engine types exactly, or loading the
            // content fails.
            return "BelvoNex.Engine.World.Entities.ModelTag, BelvoNex.Engine";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "BelvoNex.Engine.ContentPipeline.ModelTagReader, BelvoNex.Engine";
        }
    }
}
