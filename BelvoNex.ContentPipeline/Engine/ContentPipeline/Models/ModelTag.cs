/*
 * Holds a model's combined bounding box as the Tag of processed model content, set once at
 * construction and read-only afterwards.
 */
using System;

using Microsoft.Xna.Framework;


namespace BelvoNex.Engine.ContentPipeline.Models
{

    [Serializable]
    public class ModelTag
    {

        private BoundingBox boundary;


        public BoundingBox Boundary
        {
            get { return this.boundary; }
        }


        public ModelTag(BoundingBox boundary)
        {
            this.boundary = boundary;
        }

    }
}
