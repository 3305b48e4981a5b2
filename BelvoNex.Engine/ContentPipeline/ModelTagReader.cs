using System;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

using BelvoNex.Engine.World.Entities;

namespace BelvoNex.Engine.ContentPipeline
{
    /// <summary>
    /// Readeer for <see cref="ModelTag"/>.
    /// </summary>
    class ModelTagReader : ContentTypeReader<ModelTag>
    {
        /// <summary>
        /// Reading method.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="reader"/> is <c>null</c>.</para>
        /// </exception>
        protected override ModelTag Read(ContentReader reader, ModelTag existingInstance)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");

            // Only a bounding box is read, so the writer side must emit exactly one BoundingBox
            // object for this tag.
            BoundingBox boundingBox = reader.ReadObject<BoundingBox>();
            return new ModelTag(boundingBox);
        }
    }
}
