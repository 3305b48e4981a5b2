using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.ContentPipeline
{
    /// <summary>
    /// Reader of mesh tag holding bounding box of mesh.
    /// </summary>
    internal class ModelMeshTagReader : ContentTypeReader<ModelMeshTag>
    {
        /// <summary>
        /// Read mesh tag from content.
        /// </summary>
        protected override ModelMeshTag Read(ContentReader in_Input, ModelMeshTag in_ExistingInstance)
        {
            // Reads exactly one bounding box, which must match what the content writer stored for
            // each mesh tag.
            BoundingBox bbBoundary = in_Input.ReadObject<BoundingBox>();
            // The existing instance is ignored; a new tag is always created.
            return new ModelMeshTag(bbBoundary);
        }
    }
}
