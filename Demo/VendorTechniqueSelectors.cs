/*
 * Picks an effect technique by first trying the base name plus a vendor postfix and falling back
 * to the plain name; the two subclasses supply "_ati" and "_nvidia".
 */
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics;

namespace Demo
{
    abstract class VendorTechniqueSelector : ITechniqueSelector
    {
        protected abstract string TechniqueNamePostfix { get; }

        #region ITechniqueSelector Members

        public EffectTechnique Select(Effect effect, string baseTechniqueName)
        {
            // For example base name "Lit" with the ATI selector looks up "Lit_ati" first; the null
            // check falls back when no such technique exists.
            EffectTechnique technique = effect.Techniques[baseTechniqueName + TechniqueNamePostfix];
            if (technique != null)
                return technique;
            return effect.Techniques[baseTechniqueName];
        }

        #endregion
    }

    class ATITechniqueSelector : VendorTechniqueSelector
    {
        protected override string TechniqueNamePostfix
        {
            get { return "_ati"; }
        }
    }

    class NVidiaTechniqueSelector : VendorTechniqueSelector
    {
        protected override string TechniqueNamePostfix
        {
            get { return "_nvidia"; }
        }
    }
}
