// Stand-in for XNA 1.0's host processors (see README.md): MaterialProcessor, TextureProcessor, EffectProcessor,
// FontDescriptionProcessor and PassThroughProcessor.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace Microsoft.Xna.Framework.Content.Pipeline.Processors
{
    /// <summary>Builds the material's effect and each of its textures.</summary>
    public class MaterialProcessor : ContentProcessor<MaterialContent, MaterialContent>
    {
        public override MaterialContent Process(MaterialContent input, ContentProcessorContext context)
        {
            EffectMaterialContent effectMaterial = input as EffectMaterialContent;
            if (effectMaterial != null && effectMaterial.Effect != null)
                effectMaterial.Effect = context.BuildAsset<EffectContent, EffectContent>(effectMaterial.Effect, typeof(EffectProcessor).Name);

            foreach (KeyValuePair<string, ExternalReference<TextureContent>> texture in input.Textures.ToList())
                input.Textures[texture.Key] = this.BuildTexture(texture.Key, texture.Value, context);
            return input;
        }

        protected virtual ExternalReference<TextureContent> BuildTexture(string textureName, ExternalReference<TextureContent> texture, ContentProcessorContext context)
        {
            return context.BuildAsset<TextureContent, TextureContent>(texture, typeof(TextureProcessor).Name);
        }
    }

    /// <summary>Makes magenta texels (the colour key) transparent black; no mipmaps, no compression.</summary>
    public class TextureProcessor : ContentProcessor<TextureContent, TextureContent>
    {
        public override TextureContent Process(TextureContent input, ContentProcessorContext context)
        {
            foreach (byte[] level in input.Mipmaps)
                for (int i = 0; i < level.Length; i += 4)
                    if (level[i] == 255 && level[i + 1] == 0 && level[i + 2] == 255 && level[i + 3] == 255)
                        level[i] = level[i + 2] = level[i + 3] = 0;
            return input;
        }
    }

    /// <summary>The stand-in's compiled effect is its declarations' text, which the runtime Effect reads.</summary>
    public class EffectProcessor : ContentProcessor<EffectContent, EffectContent>
    {
        public override EffectContent Process(EffectContent input, ContentProcessorContext context) => input;
    }

    /// <summary>The runtime draws text with the named font.</summary>
    public class FontDescriptionProcessor : ContentProcessor<FontDescription, SpriteFontContent>
    {
        public override SpriteFontContent Process(FontDescription input, ContentProcessorContext context)
        {
            return new SpriteFontContent { FontName = input.FontName, Size = input.Size, Style = input.Style };
        }
    }

    public sealed class SpriteFontContent
    {
        internal string FontName;
        internal float Size;
        internal FontStyle Style;

        internal SpriteFontContent()
        {
        }
    }

    /// <summary>For objects that an XML file describes completely.</summary>
    public class PassThroughProcessor : ContentProcessor<object, object>
    {
        public override object Process(object input, ContentProcessorContext context) => input;
    }
}
