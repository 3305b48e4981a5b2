/*
 * Holds the world-space bounding box that BelvoNexModelProcessor computes, carried as the model's
 * Tag until ModelTagWriter serializes it.
 */
using Microsoft.Xna.Framework;

namespace BelvoNex.ContentPipeline.Model
{
    class ModelTagContent
    {
        private BoundingBox boundary;

        public BoundingBox Boundary
        {
            get { return boundary; }
        }

        public ModelTagContent(BoundingBox boundary)
        {
            this.boundary = boundary;
        }
    }
}
