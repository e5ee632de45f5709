/*
 * Holds the game's static graphics state and drawing helpers. InitGraphics picks the back-buffer
 * size from the display height and the widescreen setting, writes the result into GameConstants
 * and builds the shared projection and view matrices; LoadContent then stores the device, creates
 * the sprite batch and allocates the back-buffer copy used by ApplyMotionBlur. SetupEffectDefaults
 * copies those matrices into a model's effects, and DrawModel then only sets each mesh's world
 * matrix. InitGraphics must run before SetupEffectDefaults, and LoadContent before any draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CalypsoHelper;

namespace CalypsoEngine
{
    public class DrawManager
    {
        /// <summary>
        /// Sits 10000 units down the Y axis at CameraHeight on Z and looks at the origin.
        /// </summary>
        protected static Vector3 cameraPosition = new Vector3(0,-10000, GameConstants.Instance().CameraHeight);

        /// <summary>
        /// Alpha, 0 to 255, of the previous-frame overlay in ApplyMotionBlur; 0 turns the effect
        /// off.
        /// </summary>
        public static byte blur = 0;

        private static GraphicsDevice graphicsDeviceS;
        /// <summary>
        /// Sized from the back buffer when created; ResetBackBufferCopy replaces it.
        /// </summary>
        private static ResolveTexture2D backBufferCopy;

        private static bool drawTitleSafeBox;
        public static bool DrawTitleSafeBox
        {
            get { return DrawManager.drawTitleSafeBox; }
            set { DrawManager.drawTitleSafeBox = value; }
        }

        protected static float aspectRatio;

        protected static Matrix projectionMatrix;
        protected static Matrix viewMatrix;

        protected static SpriteBatch spriteBatch;
        
        protected static Texture2D placeholder;

        /// <summary>
        /// Scales the design size, e.g. 1280 by 720 at DisplayScale 1 stays 1280 by 720;
        /// ActualScreenWidth stays unscaled.
        /// </summary>
        private static void SetToWidescreen(GraphicsDeviceManager graphics)
        {
            graphics.PreferredBackBufferWidth = (int)(GameConstants.Instance().ScreenWidth * GameConstants.Instance().DisplayScale);
                graphics.PreferredBackBufferHeight = (int)(GameConstants.Instance().ScreenHeight * GameConstants.Instance().DisplayScale);

                GameConstants.Instance().ActualScreenWidth = GameConstants.Instance().ScreenWidth;
        }

        /// <summary>
        /// Narrows the width to three quarters, e.g. 1280 becomes 960 at scale 1; ActualScreenWidth
        /// is the unscaled three-quarter width.
        /// </summary>
        private static void SetToFourByThree(GraphicsDeviceManager graphics)
        {
             graphics.PreferredBackBufferWidth = (int)(GameConstants.Instance().DisplayScale * GameConstants.Instance().ScreenWidth * 3f/4f);
                graphics.PreferredBackBufferHeight = (int)(GameConstants.Instance().DisplayScale * GameConstants.Instance().ScreenHeight);

                GameConstants.Instance().ActualScreenWidth = GameConstants.Instance().ScreenWidth * 3/4;
        }

        public static void InitGraphics(GraphicsDeviceManager graphics)
        {
            GameConstants gc = GameConstants.Instance();

            // On a 480-line display DisplayScale becomes 480 / ScreenHeight, e.g. 720 gives about
            // 0.667 and a 853 by 480 widescreen buffer.
            if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height == 480)
            {
                float scale = 480f / GameConstants.Instance().ScreenHeight;
                GameConstants.Instance().DisplayScale = scale;
            }

            // Seeds the setting from the adapter only when none is stored.
            if (!Settings.Instance.widescreen.HasValue)
            {
                Settings.Instance.widescreen = GraphicsAdapter.DefaultAdapter.IsWideScreen;
            }

            
            // try widescreen...
            if (GraphicsAdapter.DefaultAdapter.IsWideScreen && Settings.Instance.widescreen.Value)
            {
                // Across the four branches widescreen is chosen exactly when the setting is true,
                // whatever the adapter reports.
                DrawManager.SetToWidescreen(graphics);
            }
            // try 4:3
            else if (GraphicsAdapter.DefaultAdapter.IsWideScreen && !Settings.Instance.widescreen.Value)
            {
                DrawManager.SetToFourByThree(graphics);
            }
            // try widescreen...
            else if (!GraphicsAdapter.DefaultAdapter.IsWideScreen && Settings.Instance.widescreen.Value)
            {
                DrawManager.SetToWidescreen(graphics);
            }
            // 4:3 as a last resort.
            else
            {
                DrawManager.SetToFourByThree(graphics);
            }

            graphics.IsFullScreen = gc.FullScreen;

            // Taken from the preferred size, e.g. 1280 / 720 gives about 1.78.
            DrawManager.aspectRatio = ((float)graphics.PreferredBackBufferWidth) / ((float)graphics.PreferredBackBufferHeight);

            // Near and far planes bracket the camera distance: CameraHeight - 5000 up to
            // CameraHeight + 10000.
            DrawManager.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45),
                aspectRatio,
                gc.CameraHeight - 5000,
                gc.CameraHeight + 10000);

            DrawManager.viewMatrix = Matrix.CreateLookAt(
                DrawManager.cameraPosition,
                new Vector3(0,0,0),
                Vector3.Up);
            
        }

        private static void LoadFonts(ContentManager Content, GraphicsDevice graphicsDevice)
        {
           
            DrawManager.spriteBatch = new SpriteBatch(graphicsDevice);
        }

        public static void LoadContent(ContentManager Content, GraphicsDevice graphicsDevice)
        {
            DrawManager.graphicsDeviceS = graphicsDevice;
            DrawManager.LoadFonts(Content, graphicsDevice);

            DrawManager.ResetBackBufferCopy();
        }

        /// <summary>
        /// Needs the device stored by LoadContent.
        /// </summary>
        public static void ResetBackBufferCopy()
        {
            DrawManager.backBufferCopy = new ResolveTexture2D(DrawManager.graphicsDeviceS,
                 DrawManager.graphicsDeviceS.PresentationParameters.BackBufferWidth,
                 DrawManager.graphicsDeviceS.PresentationParameters.BackBufferHeight,
                 1,
                 SurfaceFormat.Bgr32);
        }

        /// <summary>
        /// Wraps DrawBasic in one Begin/End pair on the shared sprite batch.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            DrawManager.spriteBatch.Begin();
            
            DrawManager.DrawBasic(gameTime);

            DrawManager.spriteBatch.End();
        }

        public static void DrawBasic(GameTime gameTime)
        {

        }

        
        /// <summary>
        /// Must run between Begin and End on spriteBatch, because it ends and restarts the batch.
        /// It draws the stored copy at alpha blur over the frame, flushes, resolves the back buffer
        /// into the copy, then redraws that copy opaque, so each frame's copy already holds the
        /// fading trail, e.g. blur 128 lays the previous frame at half alpha.
        /// </summary>
        protected static void ApplyMotionBlur()
        {
            if (DrawManager.blur > 0)
            {
                DrawManager.spriteBatch.Draw(
                        DrawManager.backBufferCopy,
                        Vector2.Zero,
                        new Color(Color.White, DrawManager.blur));

                DrawManager.spriteBatch.End();
                DrawManager.graphicsDeviceS.ResolveBackBuffer(DrawManager.backBufferCopy);
                DrawManager.spriteBatch.Begin();
                DrawManager.spriteBatch.Draw(DrawManager.backBufferCopy, Vector2.Zero, Color.White);
            }
        }
        

        // draws a model taking the standard transform into account
        protected static void DrawModel(Model model, Matrix modelTransform, Matrix[] absoluteBoneTransforms)
        {
            // Draw the model, a model can have multiple meshes, so loop
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Each effect is cast to BasicEffect, so a mesh with another effect type throws
                // InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The bone's absolute transform places the mesh within the model, then
                    // modelTransform places the model in the world.
                    effect.World = absoluteBoneTransforms[mesh.ParentBone.Index] * modelTransform;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Call once per model after InitGraphics: gives every BasicEffect default lighting and the
        /// shared projection and view, and returns the absolute bone transforms that DrawModel
        /// expects.
        /// </summary>
        public static Matrix[] SetupEffectDefaults(Model myModel)
        {
            Matrix[] absoluteTransforms = new Matrix[myModel.Bones.Count];
            myModel.CopyAbsoluteBoneTransformsTo(absoluteTransforms);

            

            foreach (ModelMesh mesh in myModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = DrawManager.projectionMatrix;
                    effect.View = DrawManager.viewMatrix;
                }
            }
            return absoluteTransforms;
        }


    }
}
