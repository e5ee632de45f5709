using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace CalypsoEngineGraphics
{
    /// <summary>
    /// Sprite sheet whose frames sit side by side (horizontal) or stacked (vertical); frame size is
    /// the sheet size divided by the frame count along that axis.
    /// </summary>
    public class AnimatedTexture
    {
        private int framecount;
        private Texture2D myTexture;
        private int frame = 0;
        private TimeSpan lastFrameChangeTime = TimeSpan.Zero;
        
        public float Rotation;
        public float Scale;
        public float Depth;
        public Vector2 Origin;

        private SpriteEffects spriteEffects;

	private bool horizontal = true;

        public int FrameCount
        {
            get { return framecount; }
        }

        public Texture2D Texture
        {
            get { return myTexture; }
        }

        public int Frame
        {
            get { return frame; }
            set 
            { 
                // Changing the frame restarts the frame timer. Requires ScreenManager.Update to
                // have run at least once, since that is what sets ScreenManager.GameTime.
                frame = value;
                TimeSinceLastFrameChange = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Gets the amount of time that has passed since last frame change.
        /// </summary>
        public TimeSpan TimeSinceLastFrameChange
        {
            // The time since the last change is derived from the stored change time. E.g. setting
            // 0 at 10.0s stores 10.0s, and reading at 10.5s gives 0.5s.
            get { return ScreenManager.GameTime.TotalGameTime - lastFrameChangeTime; }
            protected set { lastFrameChangeTime = ScreenManager.GameTime.TotalGameTime - value; }
        }
        

        public bool IsFlipped
        {
            get {
                // SetFlip only ever sets FlipHorizontally or None.
                return spriteEffects != SpriteEffects.None;
            }
        }


        public int FrameHeight
        {
            get
            {
                if (horizontal)
                {
                    return myTexture.Height;
                }
                else
                {
                    return myTexture.Height / framecount;
                }
            }
        }


        public int FrameWidth
        {
            get
            {
                if (horizontal)
                {
                    // Integer division drops the remainder: a 500-wide sheet with 8 frames gives
                    // 62-pixel frames, and the last 4 columns are never drawn. A frame count of
                    // zero throws.
                    return myTexture.Width / framecount;
                }
                else
                {
                    return myTexture.Width;
                }
            }
        }



	/// <summary>
	/// Rotation and Depth stay at 0 with this constructor.
	/// </summary>
	public AnimatedTexture(bool horizontalOrientation)
	{
		Origin = new Vector2(0, 0);
		Scale = 1.0f;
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
        /// Loads this sprite sheet. To be safe, the texture's width (and height if not horizontal) should be padded to the next power of 2 (e.g., 256x256, 512x64, etc),
        /// though Microsoft says this shouldn't be a problem on the 360 anymore.
        /// </summary>
        public void Load(ContentManager content, string asset, int frameCount)
        {
            Load(content, asset, frameCount, 1);
        }

        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            // frameCount must be positive, because every size and source rectangle divides by it.
            framecount = frameCount;
            myTexture = content.Load<Texture2D>(asset);
            // Goes through the Frame property so the frame timer also restarts on load.
            Frame = 0;
        }


        public void SetFrame(int frame)
        {
            Frame = frame;
        }

        public void SetFlip(bool flip)
        {
            if (flip)
                spriteEffects = SpriteEffects.FlipHorizontally;
            else
                spriteEffects = SpriteEffects.None;
        }


        /// <summary>
        /// Draws the texture at the given point as the origin for the whole texture.
        /// </summary>
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos)
        {
            DrawFrame(batch, Frame, screenPos);
        }




        /// <summary>
        /// Draws the texture at the given point as the origin for the whole texture.
        /// </summary>
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            DrawFrame(batch, Frame, screenPos, color);
        }




        /// <summary>
        /// Draws the texture at the given point as the origin for the whole texture.
        /// </summary>
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos)
        {
            DrawFrame(batch, frame, screenPos, Color.White);
        }


        /// <summary>
        /// Draws the texture at the given point as the origin for the whole texture.
        /// </summary>
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos, Color color)
        {
		Rectangle sourceRect;
		if (horizontal)
		{
            		int FrameWidth = myTexture.Width / framecount;
            		// E.g. a 512x64 sheet with 8 frames gives 64-pixel frames, so frame 3 reads x
            		// 192..255. A frame outside 0..FrameCount-1 reads outside the sheet.
            		sourceRect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);
		}
		else
		{
			int FrameHeight = myTexture.Height / framecount;
			sourceRect = new Rectangle(0, FrameHeight * frame, myTexture.Width, FrameHeight);
		}
            DrawFunctions.Draw(batch, myTexture, screenPos, sourceRect, color, Rotation, Origin, Scale, spriteEffects, Depth);
        }



        /// <summary>
        /// Draws the current frame using the rounded drawing helper.
        /// </summary>
        public void DrawFrameRounded(SpriteBatch batch, Vector2 screenPos, Color color)
        {
            DrawFrameRounded(batch, Frame, screenPos, color);
        }


        /// <summary>
        /// Draws the given frame using the rounded drawing helper.
        /// </summary>
        public void DrawFrameRounded(SpriteBatch batch, int frame, Vector2 screenPos, Color color)
        {
             Rectangle sourceRect;
		if (horizontal)
		{
            		int FrameWidth = myTexture.Width / framecount;
            		sourceRect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);
		}
		else
		{
			int FrameHeight = myTexture.Height / framecount;
			sourceRect = new Rectangle(0, FrameHeight * frame, myTexture.Width, FrameHeight);
		}
            
            DrawFunctions.DrawRounded(batch, myTexture, screenPos, sourceRect, color, Rotation, Origin, Scale, spriteEffects, Depth);
        }

    }
}
