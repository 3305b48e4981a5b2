/*
 * Builds material textures, sending the texture named Bump0 through NormalHeightTextureProcessor
 * and any other texture through the standard MaterialProcessor build; BelvoNexModelProcessor runs
 * every converted material through it.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace BelvoNex.ContentPipeline.Model
{
    [ContentProcessor(DisplayName = "Material - BelvoNex XNA Engine")]
    class BelvoNexModelMaterialProcessor : MaterialProcessor
    {
        private const string BumpTextureName = "Bump0";

        protected override ExternalReference<TextureContent> BuildTexture(string textureName, ExternalReference<TextureContent> texture, ContentProcessorContext context)
        {
            // The name match is exact and case-sensitive, so a slot named differently gets the
            // default texture build.
            if (textureName == BumpTextureName)
                return context.BuildAsset<TextureContent, TextureContent>(texture, typeof(NormalHeightTextureProcessor).Name);

            return base.BuildTexture(textureName, texture, context);
        }
    }
}
