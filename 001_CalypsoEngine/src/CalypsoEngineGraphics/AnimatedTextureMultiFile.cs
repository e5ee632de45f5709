using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngineGraphics
{
    /// <summary>
    /// One animation split across every content file whose name contains the base name.
    /// </summary>
    public class AnimatedTextureMultiFile
    {
        List<AnimatedTexture> textureList = new List<AnimatedTexture>();

        bool horizontal;
        int framesPerTexture;
        int totalFrames;
        int currentFrame;

        public int Frame
        {
            get { return currentFrame; }
            set { currentFrame = value; }
        }

        public AnimatedTextureMultiFile(bool horizontalOrientation)
        {
            horizontal = horizontalOrientation;
        }

        public void Load(ContentManager content, string baseName, int frameCount)
        {
            totalFrames = frameCount;

            // Files are used in FileManager.ContentFiles order. The query is lazy and is re-run on
            // each Count and ElementAt call. No matching file throws a DivideByZeroException
            // below.
            var names = from filename in FileManager.ContentFiles
                        where filename.Contains(baseName)
                        select filename;

            // We're counting on integer division
            framesPerTexture = frameCount / names.Count<string>();

            // The remainder signifies that some texture files have one more
            // frame than others
            int remainder = frameCount % names.Count<string>();
            // Rounds up: 10 frames over 3 files gives 4 per file, loaded as 4, 4 and 2.
            if (remainder != 0)
            {
                framesPerTexture += 1;
            }

            int totalFramesRemaining = frameCount;
            for (int i = 0; i < names.Count<string>(); ++i)
            {
                AnimatedTexture tempFrame = new AnimatedTexture(horizontal);
                // Math.Min trims the last file to the frames actually left.
                tempFrame.Load(content, names.ElementAt(i), Math.Min(totalFramesRemaining, framesPerTexture));
                textureList.Add(tempFrame);
                totalFramesRemaining -= framesPerTexture;
            }
        }

        public void SetFrame(int frame)
        {
            currentFrame = frame;
        }

        /// <summary>
        /// Draw the sprite to the screen.
        /// </summary>
        /// <param name="batch">SpriteBatch to use for drawing.</param>
        /// <param name="screenPos">Position on the screen to draw to.</param>
        /// <param name="color">Color to tint the sprite by.</param>
        /// This will draw the sprite currently specified in the texture list.
        public void DrawFrameRounded(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            int texture = 0;
            int frame = currentFrame;
            // Maps the overall frame to a file and a local frame. Frame 9 with 4 per file is file
            // 2, frame 1. A frame at or past the loaded total indexes past the list.
            while (frame >= framesPerTexture)
            {
                frame -= framesPerTexture;
                ++texture;
            }

            textureList[texture].DrawFrameRounded(batch, frame, screenPos, color);
        }
    }
}
