// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GameTime (see README.md): only what the project calls.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            this.TotalRealTime = totalRealTime;
            this.ElapsedRealTime = elapsedRealTime;
            this.TotalGameTime = totalGameTime;
            this.ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalRealTime { get; internal set; }

        public TimeSpan ElapsedRealTime { get; internal set; }

        public TimeSpan TotalGameTime { get; internal set; }

        public TimeSpan ElapsedGameTime { get; internal set; }
    }
}
