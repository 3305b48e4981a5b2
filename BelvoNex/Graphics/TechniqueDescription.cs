using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Graphics
{
    /// <summary>
    /// Description of technique uniforms.
    /// </summary>
    public class TechniqueDescription
    {
        /// <summary>
        /// Name of technique.
        /// </summary>
        private string m_sName;
        /// <summary>
        /// Dictionary of vector uniforms - Key is uniform name.
        /// </summary>
        private Dictionary<string, Vector4> m_VectorParameters =
            new Dictionary<string, Vector4>();
        /// <summary>
        /// Dictionary of matrix uniforms - Key is uniform name.
        /// </summary>
        private Dictionary<string, Matrix> m_MatrixParameters =
            new Dictionary<string, Matrix>();
        /// <summary>
        /// Dictionary of float uniforms - Key is uniform name.
        /// </summary>
        private Dictionary<string, float> m_FloatParameters =
            new Dictionary<string, float>();
        /// <summary>
        /// Dictionary of texture uniforms - Key is uniform name.
        /// </summary>
        private Dictionary<string, Texture> m_TextureParameters =
            new Dictionary<string, Texture>();

        /// <summary>
        /// Gets name of technique.
        /// </summary>
        public string Name
        {
            get { return m_sName; }
        }

        /// <summary>
        /// Gets dictionary of vector parameters.
        /// </summary>
        public Dictionary<string, Vector4> VectorParameters
        {
            get { return m_VectorParameters; }
        }

        /// <summary>
        /// Gets dictionary of matrix parameters.
        /// </summary>
        public Dictionary<string, Matrix> MatrixParameters
        {
            get { return m_MatrixParameters; }
        }

        /// <summary>
        /// Gets dictionary of float parameters.
        /// </summary>
        public Dictionary<string, float> FloatParameters
        {
            get { return m_FloatParameters; }
        }

        /// <summary>
        /// Gets dictionary of texture parameters.
        /// </summary>
        public Dictionary<string, Texture> TextureParameters
        {
            get { return m_TextureParameters; }
        }

        /// <summary>
        /// Constructor of TechnqueDescription.
        /// </summary>
        public TechniqueDescription(string in_sName)
        {
            // Check incoming parameters
            if (in_sName == null)
                throw new System.ArgumentNullException("in_sName");

            // The name cannot be changed afterwards; the parameter dictionaries remain mutable
            // through their getters.
            m_sName = in_sName;
        }

        /// <summary>
        /// Setup parameters in given effect.
        /// </summary>
        public void SetupEffect(Effect in_Effect)
        {
            // Check incoming parameters
            if (in_Effect == null)
                throw new System.ArgumentNullException("in_Effect");

            // Parameters missing from the effect are skipped rather than throwing, so one
            // description can be shared by effects that declare only some of these uniforms.
            foreach (KeyValuePair<string, Vector4> pairValue in m_VectorParameters)
            {
                if (in_Effect.Parameters[pairValue.Key] != null)
                    in_Effect.Parameters[pairValue.Key].SetValue(pairValue.Value);
            }

            foreach (KeyValuePair<string, Matrix> pairValue in m_MatrixParameters)
            {
                if (in_Effect.Parameters[pairValue.Key] != null)
                    in_Effect.Parameters[pairValue.Key].SetValue(pairValue.Value);
            }

            foreach (KeyValuePair<string, float> pairValue in m_FloatParameters)
            {
                if (in_Effect.Parameters[pairValue.Key] != null)
                    in_Effect.Parameters[pairValue.Key].SetValue(pairValue.Value);
            }

            // Textures are set by reference; later changes to a stored texture are seen by every
            // effect set up with it.
            foreach (KeyValuePair<string, Texture> pairValue in m_TextureParameters)
            {
                if (in_Effect.Parameters[pairValue.Key] != null)
                    in_Effect.Parameters[pairValue.Key].SetValue(pairValue.Value);
            }
        }
    }
}
