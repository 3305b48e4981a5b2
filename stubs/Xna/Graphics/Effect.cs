// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.Effect (see README.md): the declarations of its effect file, no shaders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Holds the parameters (name, semantic, array size), techniques and passes that its effect
    /// file declares, and the parameter values set on it.
    /// </summary>
    public class Effect : GraphicsResource
    {
        private static readonly Regex Tokens = new Regex(@"""[^""]*""|[A-Za-z_]\w*|\d+(\.\d*)?([eE][-+]?\d+)?[fFhH]?|\S");
        private static readonly Regex ParameterTypes = new Regex(
            @"^((bool|int|uint|half|float|double)([1-4](x[1-4])?)?|matrix|vector|string|texture(1D|2D|3D|CUBE)?)$", RegexOptions.IgnoreCase);
        private static readonly string[] Modifiers = { "uniform", "shared", "static", "const", "extern", "volatile" };

        private StateBlock savedState;

        /// <summary>An effect declaring what the effect file's text declares (see
        /// ContentReader.cs for the grammar read).</summary>
        internal Effect(GraphicsDevice graphicsDevice, string effectFile)
            : base(graphicsDevice)
        {
            List<EffectParameter> parameters = new List<EffectParameter>();
            List<EffectTechnique> techniques = new List<EffectTechnique>();
            this.Parse(effectFile, parameters, techniques);
            this.Parameters = new EffectParameterCollection(parameters);
            this.Techniques = new EffectTechniqueCollection(techniques);
            this.CurrentTechnique = techniques.FirstOrDefault();
        }

        /// <summary>A copy of the source's declarations, values and current technique.</summary>
        protected Effect(GraphicsDevice graphicsDevice, Effect cloneSource)
            : base(graphicsDevice)
        {
            this.Parameters = new EffectParameterCollection(cloneSource.Parameters.Select(p => p.Copy()).ToList());
            this.Techniques = new EffectTechniqueCollection(
                cloneSource.Techniques.Select(t => new EffectTechnique(this, t.Name, t.Passes.Select(p => p.Name))).ToList());
            this.CurrentTechnique = cloneSource.CurrentTechnique == null ? null : this.Techniques[cloneSource.Techniques.IndexOf(cloneSource.CurrentTechnique)];
        }

        public EffectParameterCollection Parameters { get; }

        public EffectTechniqueCollection Techniques { get; }

        public EffectTechnique CurrentTechnique { get; set; }

        public virtual Effect Clone(GraphicsDevice device) => new Effect(device, this);

        public void Begin() => this.Begin(SaveStateMode.None);

        /// <summary>SaveState: End puts back the render state that Begin found.</summary>
        public void Begin(SaveStateMode saveStateMode)
        {
            this.savedState = saveStateMode == SaveStateMode.SaveState ? new StateBlock(this.GraphicsDevice) : null;
            // Begin only marks the effect as the one that draw calls report, and it applies no
            // shader or render state of the current technique, unlike XNA, where an effect's pass
            // applies them when it begins.
            this.GraphicsDevice.ActiveEffect = this;
        }

        public void End()
        {
            this.savedState?.Apply();
            this.savedState = null;
            if (this.GraphicsDevice.ActiveEffect == this)
            {
                this.GraphicsDevice.ActiveEffect = null;
                this.GraphicsDevice.ActivePass = null;
            }
        }

        /// <summary>
        /// This stub reads names from effect source text, whereas XNA's Effect is built from
        /// compiled effect code. A parameter is a top-level declaration of a known type that is not
        /// a function, with an array size and semantic when they are written. Initializers are not
        /// applied, so every parameter's value starts out null.
        /// </summary>
        private void Parse(string text, List<EffectParameter> parameters, List<EffectTechnique> techniques)
        {
            text = Regex.Replace(text, @"//[^\n]*|/\*.*?\*/", " ", RegexOptions.Singleline);
            List<string> tokens = Tokens.Matches(text).Cast<Match>().Select(m => m.Value).ToList();
            int i = 0;
            while (i < tokens.Count)
            {
                if (tokens[i] == "technique")
                {
                    string name = tokens[i + 1];
                    List<string> passes = new List<string>();
                    i = tokens.IndexOf("{", i) + 1;
                    for (int depth = 1; depth > 0; i++)
                    {
                        if (tokens[i] == "{")
                        {
                            depth++;
                        }
                        else if (tokens[i] == "}")
                        {
                            depth--;
                        }
                        else if (tokens[i] == "pass" && depth == 1)
                        {
                            passes.Add(tokens[i + 1] == "{" ? null : tokens[i + 1]);
                        }
                    }
                    techniques.Add(new EffectTechnique(this, name, passes));
                    continue;
                }

                // A statement runs to a ';' or to the '}' closing a block (a function or struct body, an
                // initializer); a ';' after such a block is an empty statement.
                List<string> statement = new List<string>();
                for (int depth = 0; i < tokens.Count; )
                {
                    string token = tokens[i++];
                    if (token == ";" && depth == 0)
                    {
                        break;
                    }
                    statement.Add(token);
                    depth += token == "{" ? 1 : token == "}" ? -1 : 0;
                    if (token == "}" && depth == 0)
                    {
                        break;
                    }
                }
                statement.RemoveAll(t => Modifiers.Contains(t));
                if (statement.Count < 2 || !ParameterTypes.IsMatch(statement[0]) || (statement.Count > 2 && statement[2] == "("))
                {
                    continue;
                }
                int at = 2;
                int elements = 0;
                if (statement.Count > 4 && statement[at] == "[")
                {
                    elements = int.Parse(statement[at + 1]);
                    at += 3;
                }
                string semantic = statement.Count > at + 1 && statement[at] == ":" ? statement[at + 1] : null;
                parameters.Add(new EffectParameter(statement[1], semantic, elements));
            }
        }
    }
}
