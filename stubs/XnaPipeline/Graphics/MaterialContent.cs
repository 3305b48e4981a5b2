// Stand-in for XNA 1.0's material content (see README.md): MaterialContent, BasicMaterialContent,
// EffectMaterialContent, EffectContent and TextureReferenceDictionary.
namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    /// <summary>Textures are keyed by the effect parameter they feed ("Texture" for the diffuse map).</summary>
    public class MaterialContent : ContentItem
    {
        public TextureReferenceDictionary Textures { get; } = new TextureReferenceDictionary();
    }

    /// <summary>Becomes a BasicEffect at run time.</summary>
    public class BasicMaterialContent : MaterialContent
    {
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
    }

    /// <summary>Becomes its effect at run time, with each texture and opaque value set on the parameter of that name.</summary>
    public class EffectMaterialContent : MaterialContent
    {
        public ExternalReference<EffectContent> Effect { get; set; }
    }

    /// <summary>The source text of an effect file.</summary>
    public class EffectContent : ContentItem
    {
        public string EffectCode { get; set; }
    }

    public sealed class TextureReferenceDictionary : NamedValueDictionary<ExternalReference<TextureContent>>
    {
    }
}
