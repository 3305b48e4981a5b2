#region Using directives
using Microsoft.Xna.Framework;
#endregion

namespace BelvoNex.Utils
{
    /// <summary>
    /// Counts Update calls per second of game time; FramesPerSecond keeps the last full count.
    /// </summary>
    public sealed class FPSCounter : GameComponent
    {
        public int FramesPerSecond
        {
            get { return(m_iFramesPerSecond); }
        }

        public FPSCounter(Game in_Game)
            : base(in_Game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            m_dTime += gameTime.ElapsedGameTime.TotalSeconds;
            m_iFrames++;
            if(m_dTime >= 1.0) {
                m_iFramesPerSecond = m_iFrames;
                m_iFrames = 0;
                // The overflow past a second counts toward the next one.
                m_dTime -= 1.0;
            }
            base.Update(gameTime);
        }

        private double m_dTime;
        private int m_iFrames;
        private int m_iFramesPerSecond;
    }
}
