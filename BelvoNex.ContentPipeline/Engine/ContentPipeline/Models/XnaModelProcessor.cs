/*
 * Extends the standard model processor. Before base processing it walks the node tree, generating
 * normals, adding tangent frames where every geometry has texture coordinate 0, and merging one
 * bounding box over all meshes; that box becomes the model's ModelTag. Each material is swapped
 * for an effect material whose shader path comes from the source file's directory and name plus
 * the material name. Process sets the directory, file and boundary state that the traversal and
 * ConvertMaterial later read, so it has to run first.
 */
using System.IO;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework;


namespace BelvoNex.Engine.ContentPipeline.Models
{
    [ContentProcessor(DisplayName = "Model - BelvoNex XNA Engine")]
    public class XnaModelProcessor : ModelProcessor
    {

        private string directory;
        private string file;
        private BoundingBox modelBoundary;
        /// <summary>
        /// True until the first mesh is met, so that mesh's box is taken as the start instead of
        /// being merged with a default box.
        /// </summary>
        private bool isFirstBoundary;

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            this.directory = Path.GetDirectoryName(input.Identity.SourceFilename);
            this.file = Path.GetFileNameWithoutExtension(input.Identity.SourceFilename);

            this.isFirstBoundary = true;
            this.ProcessNodeTraverse(input, context);

            ModelContent model = base.Process(input, context);
            model.Tag = new ModelTag(this.modelBoundary);
            return model;
        }


        private void ProcessNodeTraverse(NodeContent input, ContentProcessorContext context)
        {
            MeshContent mesh = input as MeshContent;
            if (mesh != null)
            {
                // Passing false keeps normals the mesh already has and fills in only the missing
                // ones.
                MeshHelper.CalculateNormals(mesh, false);
                // Tangent frames are built from texture coordinate 0, so a mesh with a geometry
                // that lacks it gets none.
                bool hasTextureCoordinates = true;
                foreach (GeometryContent geometry in mesh.Geometry)
                {
                    hasTextureCoordinates = hasTextureCoordinates && geometry.Vertices.Channels.Contains(VertexChannelNames.TextureCoordinate(0));
                }
                if (hasTextureCoordinates)
                {
                    MeshHelper.CalculateTangentFrames(mesh,
                        VertexChannelNames.TextureCoordinate(0),
                        VertexChannelNames.Tangent(0),
                        VertexChannelNames.Binormal(0)
                    );
                }

                // The box is built from the mesh's own positions and passed along with its
                // absolute transform, so boxes from different nodes can be merged together.
                var boundary = BelvoNex.Engine.Utils.MathUtils.TransformBoundingBox(
                    BoundingBox.CreateFromPoints(mesh.Positions),
                    mesh.AbsoluteTransform);

                if (this.isFirstBoundary)
                {
                    this.modelBoundary = boundary;
                    this.isFirstBoundary = false;
                }
                else
                {
                    this.modelBoundary = BoundingBox.CreateMerged(this.modelBoundary, boundary);
                }
            }

            // Recursion visits every descendant, so meshes nested at any depth add to the
            // boundary.
            foreach (NodeContent child in input.Children)
            {
                this.ProcessNodeTraverse(child, context);
            }
        }


        protected override MaterialContent ConvertMaterial(MaterialContent material,ContentProcessorContext context)
        {
            EffectMaterialContent effectMaterial = new EffectMaterialContent();
            // For a source file Models/Ship.fbx and a material named Hull, this resolves to
            // ShipHull.fx in a Shaders folder beside Models.
            effectMaterial.Effect = new ExternalReference<EffectContent>(Path.GetFullPath(Path.Combine(
                this.directory, @"..\Shaders\" + this.file + material.Name + ".fx"
            )));
            foreach(var texturePair in material.Textures)
            {
                effectMaterial.Textures.Add(texturePair.Key, texturePair.Value);
            }
            // Textures are copied under the same keys, so the base conversion still finds them on
            // the new effect material.
            return base.ConvertMaterial(effectMaterial, context);
        }

    }
}
