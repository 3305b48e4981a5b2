// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.EffectParameter and EffectParameterCollection (see README.md): only what the project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Keeps the last value set (arrays are copied).</summary>
    public sealed class EffectParameter
    {
        internal EffectParameter(string name, string semantic, int elementCount)
        {
            this.Name = name;
            this.Semantic = semantic;
            EffectParameter[] elements = new EffectParameter[elementCount];
            for (int i = 0; i < elementCount; i++)
            {
                elements[i] = new EffectParameter(null, null, 0);
            }
            this.Elements = new EffectParameterCollection(elements);
        }

        public string Name { get; }

        public string Semantic { get; }

        /// <summary>One element per item of an array parameter; none otherwise.</summary>
        public EffectParameterCollection Elements { get; }

        /// <summary>The value last set, null before any.</summary>
        internal object Value { get; set; }

        public void SetValue(bool value) => this.Value = value;

        public void SetValue(int value) => this.Value = value;

        public void SetValue(float value) => this.Value = value;

        public void SetValue(float[] value) => this.Value = value?.Clone();

        public void SetValue(Vector2 value) => this.Value = value;

        public void SetValue(Vector2[] value) => this.Value = value?.Clone();

        public void SetValue(Vector3 value) => this.Value = value;

        public void SetValue(Vector4 value) => this.Value = value;

        public void SetValue(Matrix value) => this.Value = value;

        public void SetValue(Texture value) => this.Value = value;

        internal EffectParameter Copy() => new EffectParameter(this.Name, this.Semantic, this.Elements.Count) { Value = this.Value };
    }

    public sealed class EffectParameterCollection : ReadOnlyCollection<EffectParameter>
    {
        internal EffectParameterCollection(IList<EffectParameter> parameters)
            : base(parameters)
        {
        }

        /// <summary>Null when the effect declares no parameter of that name.</summary>
        public EffectParameter this[string name] => this.FirstOrDefault(p => p.Name == name);

        /// <summary>The first parameter with the semantic (case ignored), null when none has it.</summary>
        public EffectParameter GetParameterBySemantic(string semantic)
            => this.FirstOrDefault(p => string.Equals(p.Semantic, semantic, StringComparison.OrdinalIgnoreCase));
    }
}
