/*
 * Extends a 3D sprite so its frame numbers run on from the first texture into a second one with
 * its own quad. Frame numbers below the first texture's count draw through the base class, and
 * higher ones are mapped into the second texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngineGraphics
{
    public class Sprite3DMultiFile : Sprite3D
    {
        AnimatedTexture texture2 = new AnimatedTexture(true);
        Quad quad2;

        public void LoadContent(ContentManager content, string texture1Name, int texture1Frames, string texture2Name, int texture2Frames, GraphicsDevice graphicsDevice)
        {
            // Loads the first texture, its quad and the shared cube before sizing the second quad
            // the same way.
            LoadContent(content, texture1Name, texture1Frames, graphicsDevice);

            texture2.Load(content, texture2Name, texture2Frames);

            float scale = (float)height / (float)texture2.FrameHeight;
            quad2 = new Quad(Vector3.Zero, Vector3.Down, Vector3.Backward, texture2.FrameWidth * scale, height, texture2.Texture);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (texture.Frame < texture.FrameCount)
            {
                // Use the original texture since we haven't flowed over
                base.Draw(spriteBatch);
                return;
            }

            // Else, you're in texture2's territory young man
            texture2.Frame = texture.Frame - texture.FrameCount;

            // Example: with 8 frames in the first texture, frame 10 becomes frame 2 of the second;
            // the flip state is still read from the first texture.
            quad2.Position = new Vector3(position.X, position.Y, position.Z + height / 2);

            // Update the sprite's texture coordinates for the current frame and flip status.

            if (texture.IsFlipped)
            {
                quad2.FillVertices(0, (float)(texture2.Frame+1) / (float)texture2.FrameCount, (float)texture2.Frame / (float)texture2.FrameCount, 1);
            }
            else
            {
                quad2.FillVertices(0, (float)texture2.Frame / (float)texture2.FrameCount, (float)(texture2.Frame+1) / (float)texture2.FrameCount, 1);
            }

            quad2.Draw(color);
        }
    }
}
