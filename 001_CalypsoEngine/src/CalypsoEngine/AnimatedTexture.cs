// AnimatedTexture
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngine
{
    /// <summary>
    /// Plays a sprite-strip animation: all frames sit side by side (or stacked) in one texture,
    /// UpdateFrame advances the frame index from accumulated time, and the DrawFrame overloads cut
    /// that frame's rectangle out of the strip. Load must run before any size, update or draw call,
    /// because it sets the texture and frame count.
    /// </summary>
    public class AnimatedTexture
    {
        private int framecount;
        private Texture2D myTexture;
        /// <summary>
        /// Seconds each frame stays on screen, the inverse of the frame rate, e.g. 4 frames per
        /// second gives 0.25.
        /// </summary>
        private float TimePerFrame;
        /// <summary>
        /// Index into the strip; UpdateFrame keeps it in 0..framecount-1, while SetFrame and direct
        /// writes store the value unchanged.
        /// </summary>
        public int Frame;
        private float TotalElapsed;
        private bool Paused;
        public float Rotation, Scale, Depth;
        public Vector2 Origin;

        /// <summary>
        /// Write-only; converts a rate into TimePerFrame, e.g. 10 becomes 0.1 seconds.
        /// </summary>
        public float FramesPerSec
        {
            set
            {
                TimePerFrame = (1.0f) / value;
            }
        }

        /// <summary>
        /// A horizontal strip keeps the full height; a vertical one splits it by integer division,
        /// e.g. 256 pixels over 3 frames gives 85.
        /// </summary>
        public int FrameHeight
        {
            get { if (horizontal) return myTexture.Height; else return myTexture.Height / framecount; }
        }

        public int FrameWidth
        {
            get { if (horizontal) return myTexture.Width / framecount; else return myTexture.Width; }
        }

        /// <summary>
        /// True means frames run left to right; false means top to bottom.
        /// </summary>
        private bool horizontal = true;

        /// <summary>
        /// Rotation and Depth stay at 0 here.
        /// </summary>
        public AnimatedTexture(bool horizontalOrientation)
        {
            Origin = new Vector2(0,0);
            Scale = 1f;
            horizontal = horizontalOrientation;
        }

        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth, bool horizontalOrientation)
        {
            Origin = origin;
            Rotation = rotation;
            Scale = scale;
            Depth = depth;
            horizontal = horizontalOrientation;
        }

        /// <summary>
        /// Uses a default rate of one frame per second.
        /// </summary>
        public void Load(ContentManager content, string asset, int frameCount)
        {
            Load(content,asset,frameCount,1);
        }

        /// <summary>
        /// Besides loading the texture this rewinds to frame 0, clears the carried time and
        /// unpauses.
        /// </summary>
        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            framecount = frameCount;
            myTexture = content.Load<Texture2D>(asset);
            TimePerFrame = (1.0f) / framesPerSec;
            Frame = 0;
            TotalElapsed = 0;
            Paused = false;
            
        }

        public void SetFrame(int frame)
        {
            Frame = frame;
        }

        /// <summary>
        /// Returns true only when the frame changed. At most one frame advances per call, and the
        /// leftover time is carried: with TimePerFrame 0.1 and 0.08 already stored, elapsed 0.05
        /// makes 0.13, so Frame advances and 0.03 remains. The test is strict, so exactly 0.1 does
        /// not advance yet.
        /// </summary>
        public bool UpdateFrame(float elapsed)
        {
            if (Paused)
                return false;

            TotalElapsed += elapsed;
            if (TotalElapsed > TimePerFrame)
            {
                // Wraps to the first frame, e.g. with 4 frames, 3 becomes 4 % 4 = 0.
                Frame++;
                // Keep the Frame between 0 and the total frames, minus one
                Frame = Frame % framecount;
                TotalElapsed -= TimePerFrame;
                return true;
            }
            return false;
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos)
        {
            DrawFrame(batch, Frame, screenPos);
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            DrawFrame(batch, Frame, screenPos, color);
        }

        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos)
        {
            DrawFrame(batch, frame, screenPos, Color.White);
        }

        /// <summary>
        /// For a horizontal 512-pixel strip of 4 frames, frame 2 takes the 128-pixel column
        /// starting at x = 256; the vertical case does the same along y.
        /// </summary>
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos, Color color)
        {
            Rectangle sourceRect;
            if (horizontal)
            {
                int FrameWidth = myTexture.Width / framecount;

                sourceRect = new Rectangle(
                     FrameWidth * frame,
                     0,
                     FrameWidth,
                     myTexture.Height);
            }
            else
            {
                int FrameHeight = myTexture.Height / framecount;

                sourceRect = new Rectangle(
                     0,
                     FrameHeight * frame,
                     myTexture.Width,
                     FrameHeight);
            }

            DrawFunctions.Draw(
                 batch,
                 myTexture,
                 screenPos,
                 sourceRect,
                 color,
                 Rotation,
                 Origin,
                 Scale,
                 SpriteEffects.None,
                 Depth);
        }

        /// <summary>
        /// Always draws the current Frame with the same rectangle math as DrawFrame, but passes it
        /// to DrawFunctions.DrawRounded.
        /// </summary>
        public void DrawFrameRounded(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            int frame = Frame;

            Rectangle sourceRect;
            if (horizontal)
            {
                 int FrameWidth = myTexture.Width / framecount;
                sourceRect = new Rectangle(
                     FrameWidth * frame,
                     0,
                     FrameWidth,
                     myTexture.Height);
            }
            else
            {
                int FrameHeight = myTexture.Height / framecount;
                  sourceRect = new Rectangle(
                     0,
                     FrameHeight * frame,
                     myTexture.Width,
                     FrameHeight);
            }

            DrawFunctions.DrawRounded(
                 batch,
                 myTexture,
                 screenPos,
                 sourceRect,
                 color,
                 Rotation,
                 Origin,
                 Scale,
                 SpriteEffects.None,
                 Depth);
        }

        public bool IsPaused
        {
            get { return this.Paused; }
        }

        /// <summary>
        /// Leaves the paused state untouched.
        /// </summary>
        public void Reset()
        {
            Frame = 0;
            TotalElapsed = 0f;
        }

        /// <summary>
        /// Pauses first, then rewinds, so a later Play resumes from frame 0.
        /// </summary>
        public void Stop()
        {
            Pause();
            Reset();
        }

        public void Play()
        {
            Paused = false;
        }

        public void Pause()
        {
            Paused = true;
        }
    }
}
