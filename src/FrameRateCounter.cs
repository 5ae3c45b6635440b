/*
 * Counts frames through calls to GetFrameRateText, and Update, fed each frame's elapsed game time,
 * publishes that count as the displayed rate once more than one second has built up.
 */
using System;

namespace ParticleManLibrary
{
    public class FrameRateCounter
    {
        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;
        TimeSpan oneSecond = TimeSpan.FromSeconds(1);

		public FrameRateCounter()
		{
		}

        public void Update(SimpleGameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > oneSecond)
            {
                // Subtracting one second instead of zeroing carries any overshoot into the next
                // measuring window.
                elapsedTime -= oneSecond;
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public string GetFrameRateText()
        {
            frameCounter++;
            return string.Format("fps: {0}", frameRate);
        }

    }
}
