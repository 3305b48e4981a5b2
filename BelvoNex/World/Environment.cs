/*
 * Plain holder of scene-wide settings: ambient color, a sky box cube texture and its size. The
 * defaults are gray and 1000, the sky box starts null, and none of the setters validate their
 * values.
 */
#region Using directives
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace BelvoNex.World
{
    /// <summary>
    /// Contains parameters of environment (sky box, ambient color)
    /// </summary>
    public sealed class Environment
    {
        public Color Ambient
        {
            get { return(m_Ambient); }
            set { m_Ambient = value; }
        }

        public TextureCube SkyBox
        {
            get { return(m_SkyBox); }
            set { m_SkyBox = value;  }
        }

        public float SkyBoxSize
        {
            get { return(m_fSkyBoxSize); }
            set { m_fSkyBoxSize = value; }
        }

        private Color m_Ambient = Color.Gray;
        private TextureCube m_SkyBox;
        private float m_fSkyBoxSize = 1000.0f;
    }
}
