/*
 * Serializes a ModelTag into compiled content by writing only its bounding box. It also names the
 * runtime type and the reader type used to load that content back.
 */
using System;

using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;


namespace BelvoNex.Engine.ContentPipeline.Models
{

    [ContentTypeWriter]
    class ModelTagWriter : ContentTypeWriter<ModelTag>
    {

        protected override void Write(ContentWriter writer, ModelTag value)
        {
            writer.WriteObject<Microsoft.Xna.Framework.BoundingBox>(value.Boundary);
        }


        public override string GetRuntimeType(Microsoft.Xna.Framework.TargetPlatform targetPlatform)
        {
            return typeof(ModelTag).AssemblyQualifiedName;
        }


        public override string GetRuntimeReader(Microsoft.Xna.Framework.TargetPlatform targetPlatform)
        {
            // The reader is named only by this string, so it has to match that reader's full type
            // name and assembly for the content to load.
            return "BelvoNex.Engine.ContentPipeline.ModelTagReader, BelvoNex.Engine, Version=0.1.0.0, Culture=neutral";
        }

    }
}
