/*
 * Steps a sprite animation through an array of frame textures, holding each frame for a fixed time
 * or a per-frame time in seconds. The constructor sets the frame count and timing from the rate
 * mode, and a manager fills the frames afterwards. animate is called once per update to advance
 * the timer and return the texture to draw, and reset rewinds it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Chameleon;

namespace Chameleon
{
    public class Animation
    {
        public enum RATE { variable, constant }

        public string name;
        public Texture2D[] frames;
        private float[] timeSteps;
        public float timer, step;
        public int frameCount, currentFrame;
        private RATE rate;
        public bool shouldLoop = true;
        public bool animateForward = true;

        /// <summary>
        /// In variable mode every argument is one frame's duration, so 0.2f, 0.05f, 0.05f, 0.05f
        /// gives four frames; in constant mode the first argument is the frame count and the second
        /// the shared duration, so (4, 0.09f) gives four frames of 0.09 s.
        /// </summary>
        public Animation(string name, RATE rate, params float[] timeSteps)
        {
            this.name = name;
            this.rate = rate;

            if (rate == RATE.variable)
            {
                frameCount = timeSteps.Length;
                this.timeSteps = timeSteps;
            }
            else
            {
                frameCount = (int)timeSteps[0];
                step = timeSteps[1];
            }

            frames = new Texture2D[frameCount];
        }

        public Texture2D animate(float elaspedTime)
        {
            // Elapsed time arrives in milliseconds, and the timer runs in seconds.
            timer += elaspedTime / 1000;
            if (rate == RATE.variable)
                step = timeSteps[currentFrame];

            if (animateForward)
            {
                // Advances at most one frame per call and drops any excess time when it does;
                // without looping, the last frame is held once reached.
                if (timer > step && (shouldLoop || currentFrame < frameCount - 1))
                {
                    timer = 0;
                    currentFrame += 1;
                }

                // Only reachable when looping, and wraps for example frame 4 of 4 back to 0.
                if (currentFrame >= frameCount)
                {
                    timer = 0;
                    currentFrame = 0;
                }
            }
            else
            {
                // Backward play mirrors the forward rules and holds frame 0 when not looping.
                if (timer > step && (shouldLoop || currentFrame > 0))
                {
                    timer = 0;
                    currentFrame -= 1;
                }

                if (currentFrame < 0)
                {
                    timer = 0;
                    currentFrame = frameCount - 1;
                }
            }
           
            return frames[currentFrame];
        }

        public void reset()
        {
            currentFrame = 0;
            timer = 0;
        }
    }
}
