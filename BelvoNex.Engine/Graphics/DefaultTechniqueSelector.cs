using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.Graphics
{
    /// <summary>
    /// Technique selector the renderer uses unless given another: it picks the technique named as
    /// the pass, or null when the effect has none.
    /// </summary>
    public class DefaultTechniqueSelector : ITechniqueSelector
    {
        public EffectTechnique Select(Effect effect, string baseTechniqueName)
        {
            return effect.Techniques[baseTechniqueName];
        }
    }
}
