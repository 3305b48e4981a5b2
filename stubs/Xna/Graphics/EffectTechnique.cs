// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.EffectTechnique, EffectPass and their collections (see README.md): only what the project calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class EffectTechnique
    {
        internal EffectTechnique(Effect effect, string name, IEnumerable<string> passNames)
        {
            this.Effect = effect;
            this.Name = name;
            this.Passes = new EffectPassCollection(passNames.Select(p => new EffectPass(this, p)).ToList());
        }

        public string Name { get; }

        public EffectPassCollection Passes { get; }

        internal Effect Effect { get; }

        /// <summary>Always true: the stand-in device runs every technique.</summary>
        public bool Validate() => true;
    }

    public sealed class EffectPass
    {
        internal EffectPass(EffectTechnique technique, string name)
        {
            this.Technique = technique;
            this.Name = name;
        }

        public string Name { get; }

        internal EffectTechnique Technique { get; }

        /// <summary>Marks the pass as the one draw calls are made with, until End.</summary>
        public void Begin()
        {
            this.Technique.Effect.GraphicsDevice.ActivePass = this;
        }

        public void End()
        {
            GraphicsDevice device = this.Technique.Effect.GraphicsDevice;
            if (device.ActivePass == this)
            {
                device.ActivePass = null;
            }
        }
    }

    public sealed class EffectTechniqueCollection : ReadOnlyCollection<EffectTechnique>
    {
        internal EffectTechniqueCollection(IList<EffectTechnique> techniques)
            : base(techniques)
        {
        }

        /// <summary>Null when the effect declares no technique of that name.</summary>
        public EffectTechnique this[string name] => this.FirstOrDefault(t => t.Name == name);
    }

    public sealed class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes)
            : base(passes)
        {
        }
    }
}
