/*
 * Prepares an imported node tree before the standard model build and tags the result with a
 * world-space bounding box. Process resets the box state, walks every node so each mesh gets
 * normals, tangent frames and cache optimisation while its box is merged in, then runs the base
 * build and sets Tag. Each material becomes an effect material whose shader path comes from its
 * ShaderPath opaque value, then goes through BelvoNexModelMaterialProcessor.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using BelvoNex.Engine.Utils;

namespace BelvoNex.ContentPipeline.Model
{
    [ContentProcessor(DisplayName = "Model - BelvoNex XNA Engine")]
    class BelvoNexModelProcessor : ModelProcessor
    {
        public const string ShaderPathParameterName = "ShaderPath";
        public const string ShaderPathParameterDefaultValue = "./Content/Shaders/Default.fx";
        /// <summary>
        /// Union of the mesh boxes found so far in the current Process call; isFirstBoundary says
        /// none has been stored yet.
        /// </summary>
        private BoundingBox modelBoundary;
        bool isFirstBoundary;

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            // Reset so the first mesh found replaces, rather than merges with, whatever
            // modelBoundary already holds.
            isFirstBoundary = true;
            ProcessNodeTraverse(input, context);
            // The traversal must come first because the base build turns the recalculated normal
            // and tangent channels into vertex data.
            ModelContent model = base.Process(input, context);
            model.Tag = new ModelTagContent(modelBoundary);

            return model;
        }

        private void ProcessNodeTraverse(NodeContent input, ContentProcessorContext context)
        {
            MeshContent mesh = input as MeshContent;
            if (mesh != null)
            {
                // false keeps any normals the mesh already has and only fills in the missing ones.
                MeshHelper.CalculateNormals(mesh, false);

                // Tangent frames need UV set 0 on every geometry, so one geometry without it skips
                // tangents for the whole mesh.
                bool hasTextureCoordinates = true;
                foreach (GeometryContent geom in mesh.Geometry)
                {
                    hasTextureCoordinates = hasTextureCoordinates && geom.Vertices.Channels.Contains(VertexChannelNames.TextureCoordinate(0));
                }
                if (hasTextureCoordinates)
                {
                    MeshHelper.CalculateTangentFrames(mesh, VertexChannelNames.TextureCoordinate(0), VertexChannelNames.Tangent(0), VertexChannelNames.Binormal(0));
                }

                MeshHelper.OptimizeForCache(mesh);

                // The box is made from local positions and then moved by AbsoluteTransform, so
                // boxes from differently placed meshes share one frame and can be merged.
                BoundingBox boundary = MathUtils.TransformBoundingBox(BoundingBox.CreateFromPoints(mesh.Positions), mesh.AbsoluteTransform);

                if (isFirstBoundary)
                {
                    modelBoundary = boundary;
                    isFirstBoundary = false;
                }
                else
                {
                    modelBoundary = BoundingBox.CreateMerged(modelBoundary, boundary);
                }
            }

            foreach (NodeContent node in input.Children)
            {
                ProcessNodeTraverse(node, context);
            }
        }

        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            EffectMaterialContent effectMaterial = new EffectMaterialContent();

            // A missing ShaderPath only logs a message; the default path is still applied below.
            if (!material.OpaqueData.ContainsKey(ShaderPathParameterName))
                context.Logger.LogImportantMessage("'{0}' property was not assigned to the material '{1}'. Using shader path '{2}' by default.", ShaderPathParameterName, material.Name, ShaderPathParameterDefaultValue);

            effectMaterial.Effect = new ExternalReference<EffectContent>(material.OpaqueData.GetValue(ShaderPathParameterName, ShaderPathParameterDefaultValue));

            // All opaque data, ShaderPath included, is copied over unchanged.
            foreach (var pair in material.OpaqueData)
            {
                effectMaterial.OpaqueData.Add(pair.Key, pair.Value);
            }

            foreach (var pair in material.Textures)
            {
                effectMaterial.Textures.Add(pair.Key, pair.Value);
            }

            // Running the copied material through BelvoNexModelMaterialProcessor is what gives
            // Bump0 textures their special build.
            return context.Convert<MaterialContent, MaterialContent>(effectMaterial, typeof(BelvoNexModelMaterialProcessor).Name);
        }
    }
}
