/*
 * Counts Update calls and, each time a full second of game time has built up, publishes that count
 * as FramesPerSecond.
 */
using Microsoft.Xna.Framework;

namespace BelvoNex.Engine.Utils
{
	public class FPSCounter : GameComponent
	{
		private int fpsCounter;
		private double time;
		private int fps;

		public FPSCounter(Game game) :
			base(game)
		{
		}

		public int FramesPerSecond
		{
			get
			{
				return fps;
			}
		}

		public override void Update(GameTime gameTime)
		{
			time += gameTime.ElapsedGameTime.TotalSeconds;
			fpsCounter++;

			if (time >= 1.0)
			{
				fps = fpsCounter;
				fpsCounter = 0;

				// Subtracting keeps the leftover time; for example, 1.02 s carries 0.02 s into the
				// next second.
				time -= 1.0;
			}
		}
	}
}
