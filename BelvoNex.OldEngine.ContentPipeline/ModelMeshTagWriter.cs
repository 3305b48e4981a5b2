/*
 * Writes a ModelMeshTag into compiled content by storing only its box, and names the tag class and
 * a reader type used to load it back.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

[ContentTypeWriter]
class ModelMeshTagWriter : ContentTypeWriter<ModelMeshTag>
{
    protected override void Write(ContentWriter in_Output, ModelMeshTag in_Value)
    {
        in_Output.WriteObject(in_Value.Boundary);
    }

    public override string GetRuntimeType(TargetPlatform in_TargetPlatform)
    {
        return typeof(ModelMeshTag).AssemblyQualifiedName;
    }

    public override string GetRuntimeReader(TargetPlatform in_TargetPlatform)
    {
        // The named reader has to read back exactly one bounding box.
        return "BelvoNex.ContentPipeline.ModelMeshTagReader, BelvoNex, Version=1.0.0.0, Culture=neutral";
    }
}
