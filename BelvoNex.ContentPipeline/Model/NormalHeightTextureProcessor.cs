/*
 * Builds Bump0 textures for BelvoNexModelMaterialProcessor by adding mipmaps and returning the
 * texture otherwise unchanged, skipping the base processor's format conversion and compression.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace BelvoNex.ContentPipeline.Model
{
    [ContentProcessor(DisplayName = "Normal (height) texture (mipmapped, no compresison) - BelvoNex XNA Engine")]
    class NormalHeightTextureProcessor : TextureProcessor
    {
        public override TextureContent Process(TextureContent input, ContentProcessorContext context)
        {
            // false keeps an existing mip chain instead of regenerating it.
            input.GenerateMipmaps(false);

            return input;
        }
    }
}
