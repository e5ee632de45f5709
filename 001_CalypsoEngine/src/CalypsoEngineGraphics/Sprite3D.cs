/*
 * Represents a sprite drawn as a textured quad in 3D space, with its frames taken from a
 * horizontal strip and an axis-aligned box for collision and debug drawing. LoadContent sizes the
 * quad from the frame's aspect ratio and creates one cube shared by all instances. Draw picks the
 * current frame's slice of the strip on each call. OrderByReverseY is a comparison for sorting by
 * Y, highest first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoEngineGraphics
{
    public class Sprite3D
    {
        /// <summary>
        /// Created by the first LoadContent and reused by every instance in DrawBoundingBox.
        /// </summary>
        protected static CubePrimitive cube;

        protected float boundingBoxX = 600;
        protected float boundingBoxY = 400;
        protected float boundingBoxZ = 2000;

        protected int height = 2000;
        protected AnimatedTexture texture = new AnimatedTexture(true);
        protected Quad quad;

        public int Height { get { return height; } }
        public AnimatedTexture Texture { get { return texture; } }
        public Color color = Color.White;

        public Vector3 position = new Vector3(0, 0, 0);

        protected int lastDrawnFrame = -1;
        protected bool lastFlipStatus;

        public Sprite3D()
        {

        }

        public void LoadContent(ContentManager content, string textureName, int numFrames, GraphicsDevice graphicsDevice)
        {
            texture.Load(content, textureName, numFrames);

            // The quad is height units tall, and its width is scaled by the same factor: a 100×500
            // frame gives scale 4 and a 400-wide quad.
            float scale = (float)height / (float)texture.FrameHeight;
            quad = new Quad(Vector3.Zero, Vector3.Down, Vector3.Backward, texture.FrameWidth * scale, height, texture.Texture);

            if (cube == null)
            {
                // Static, only need to load 1 me thinks
                cube = new CubePrimitive(graphicsDevice);
            }
        }


        public virtual void Draw(SpriteBatch spriteBatch)
        {
            quad.Position = new Vector3(position.X, position.Y, position.Z + height/2);

            // Update the sprite's texture coordinates for the current frame and flip status.

            if (texture.IsFlipped)
            {
                // Each frame covers 1/FrameCount of the strip: frame 2 of 8 maps u from 0.25 to
                // 0.375, and flipping swaps the two ends to mirror it.
                quad.FillVertices(0, (float)(texture.Frame+1) / (float)texture.FrameCount, (float)texture.Frame / (float)texture.FrameCount, 1);
            }
            else
            {
                quad.FillVertices(0, (float)texture.Frame / (float)texture.FrameCount, (float)(texture.Frame+1) / (float)texture.FrameCount, 1);
            }

            quad.Draw(color);
        }

        
        public virtual void DrawBoundingBox()
        {
            // Centers the scaled cube at half the box depth above position.Z, the middle of the
            // span GetBoundingBox uses.
            Matrix mat = Matrix.CreateScale(new Vector3(boundingBoxX, boundingBoxY, boundingBoxZ))
                         * Matrix.CreateTranslation(position.X, position.Y, position.Z + boundingBoxZ / 2);
            cube.Draw(mat, DrawManager.viewMatrix, DrawManager.projectionMatrix, Color.FromNonPremultiplied(255, 255, 255, 128));
        }


        protected BoundingBox GetBoundingBox(Vector3 position)
        {
            // The box is centered on X and Y but rests on position.Z, rising boundingBoxZ above
            // it.
            Vector3 min = new Vector3(position.X - boundingBoxX / 2, position.Y - boundingBoxY / 2, position.Z);
            Vector3 max = new Vector3(position.X + boundingBoxX / 2, position.Y + boundingBoxY / 2, position.Z + boundingBoxZ);

            BoundingBox ret = new BoundingBox(min, max);
            return ret;
        }

        public virtual BoundingBox? GetBoundingBox()
        {
            return GetBoundingBox(position);
        }

        
        /// <summary>
        /// Higher Y sorts first: a.Y = 5 and b.Y = 2 returns -1, placing a before b.
        /// </summary>
        public static int OrderByReverseY(Sprite3D a, Sprite3D b)
        {
            if (a.position.Y == b.position.Y)
            {
                return 0;
            }
            else if (a.position.Y < b.position.Y)
            {
                return 1;
            }

            return -1;
        }
    }


    

    
    
 
}
