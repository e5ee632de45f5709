/*
 * Static rendering state shared across the engine. InitGraphics chooses the back-buffer size from
 * the display and the widescreen setting and builds the first projection and view matrices.
 * LoadContent stores the graphics device and creates the sprite batch and quad effect. Draw,
 * DrawQuad and the motion-blur methods use spriteBatch, quadEffect and graphicsDeviceS, which stay
 * null until LoadContent runs. The camera setters rebuild the matrices, and SetupEffectDefaults
 * and DrawQuad copy the current matrices into effects at draw time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using CalypsoHelper;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;

namespace CalypsoEngineGraphics
    {
    public class DrawManager
        {
        #region Variables

        // Core objects
        protected static GraphicsDevice graphicsDeviceS = null;

        // Motion blur
        public static byte blur = 0;
        /// <summary>
        /// Holds the previous blurred frame's render target; EndMotionBlur draws it back at alpha
        /// blur, then disposes it and replaces it with the new frame.
        /// </summary>
        static Texture2D lastFrame;

        // Title Safe
        static bool drawTitleSafeBox;

        #region Model Drawing
        /// <summary>
        /// The camera starts 10000 units down negative Y at the configured height. InitGraphics
        /// builds the first view from it with Vector3.Up, while the camera setters use
        /// Vector3.Backward as up.
        /// </summary>
        protected static Vector3 cameraPosition = new Vector3(0f, -10000f, GameConstants.Instance().CameraHeight);
        static Vector3 cameraTarget = Vector3.Zero;
        /// <summary>
        /// Within this class, cameraDistance only sets the near and far planes rebuilt in the
        /// CameraPosition setter; it does not move the camera.
        /// </summary>
        public static float cameraDistance = 32000;

        // needed for quad drawing
        static BasicEffect quadEffect;

        // Shared variables
        protected static float aspectRatio;
        /// <summary>
        /// Written by InitGraphics and the camera setters, read by SetupEffectDefaults and
        /// DrawQuad.
        /// </summary>
        public static Matrix projectionMatrix;
        public static Matrix viewMatrix;
        #endregion

        protected static SpriteBatch spriteBatch;
        protected static Texture2D placeholder = null;

        #endregion

        #region Properties
        public static GraphicsDevice GraphicsDevice
            {
            get
                {
                return graphicsDeviceS;
                }
            }

        public static BasicEffect Effect
            {
            get
                {
                return quadEffect;
                }
            }

        public static bool DrawTitleSafeBox
            {
            get
                {
                return drawTitleSafeBox;
                }
            set
                {
                drawTitleSafeBox = value;
                }
            }
        #endregion

        /// <summary>
        /// Scales the design resolution by DisplayScale: with ScreenWidth 1280, ScreenHeight 720
        /// and scale 1, the buffer is 1280x720. ActualScreenWidth keeps the unscaled width.
        /// </summary>
        private static void SetToWidescreen(GraphicsDeviceManager graphics)
            {
            graphics.PreferredBackBufferWidth = (int)(GameConstants.Instance().ScreenWidth * GameConstants.Instance().DisplayScale);
            graphics.PreferredBackBufferHeight = (int)(GameConstants.Instance().ScreenHeight * GameConstants.Instance().DisplayScale);
            
			GameConstants.Instance().ActualScreenWidth = GameConstants.Instance().ScreenWidth;
            }

        /// <summary>
        /// Keeps the height and takes three quarters of the width. With 1280x720 at scale 1, the
        /// buffer is 960x720 and ActualScreenWidth becomes 960.
        /// </summary>
        private static void SetToFourByThree(GraphicsDeviceManager graphics)
            {

            graphics.PreferredBackBufferWidth = (int)(GameConstants.Instance().DisplayScale * GameConstants.Instance().ScreenWidth * 3.0f / 4.0f);
            graphics.PreferredBackBufferHeight = (int)(GameConstants.Instance().DisplayScale * GameConstants.Instance().ScreenHeight);
            			
			GameConstants.Instance().ActualScreenWidth = GameConstants.Instance().ScreenWidth * 3 / 4;
            }


        /// <summary>
        /// Sets the back buffer to 16:9 or 4:3 and
        /// sets up the projection and view matrices.
        /// </summary>
        public static void InitGraphics(GraphicsDeviceManager graphics, bool forceWidescreen)
            {
            #region Set up the preferred APSECT RATIO
            var gconsts = GameConstants.Instance();
            
            //Default - Monitor does not handle 1280x720
            if (GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height == 480)
                {
                // On a 480-line display, DisplayScale becomes 480 / ScreenHeight. For example, 480
                // / 720 ≈ 0.667, so a 1280x720 design gives an 853x480 widescreen buffer.
                var temp = 480.0f / GameConstants.Instance().ScreenHeight;
                    GameConstants.Instance().DisplayScale = temp;
                
                }

            //Widescreen settings
            if (Settings.Instance.widescreen == null)
                {
                //Force widescreen
                if (forceWidescreen)
                    {
                    // widescreen stays null until first decided here; after that, later calls keep
                    // the stored choice and forceWidescreen has no effect.
                    Settings.Instance.widescreen = true;
                    }
                //Otherwise, set depending on what the adapter says
                else
                    {
                    Settings.Instance.widescreen = GraphicsAdapter.DefaultAdapter.IsWideScreen;
                    }
                }

            //Set default - widescreen
            if (GraphicsAdapter.DefaultAdapter.IsWideScreen && Settings.Instance.widescreen.Value == true)
                {
                // Taken together, the four branches depend only on the stored setting: true always
                // gives widescreen and false always gives 4:3, whatever the adapter reports.
                SetToWidescreen(graphics);
                
                }
            //Change back to regular
            else if (GraphicsAdapter.DefaultAdapter.IsWideScreen && Settings.Instance.widescreen.Value == false)
                {
                SetToFourByThree(graphics);
                }

            else if (!GraphicsAdapter.DefaultAdapter.IsWideScreen && Settings.Instance.widescreen.Value == true)
                {
                SetToWidescreen(graphics);
                
                }
            else
                {
                SetToFourByThree(graphics);
                }
            
            #endregion

            graphics.IsFullScreen = gconsts.FullScreen;
            // Taken from the buffer size just chosen: 1280x720 gives about 1.78 and 960x720 gives
            // 1.33. The CameraPosition setter reuses this value.
            aspectRatio = (float)graphics.PreferredBackBufferWidth / (float)graphics.PreferredBackBufferHeight;

            // The near plane is 5000 below CameraHeight and the far plane 10000 beyond it; the
            // first CameraPosition assignment replaces these with planes based on cameraDistance.
            DrawManager.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f), aspectRatio,
                gconsts.CameraHeight - 5000.0f,
                gconsts.CameraHeight + 10000.0f);
            // The first view always looks at the origin with Vector3.Up; any later CameraPosition
            // or CameraTarget assignment rebuilds it with Vector3.Backward.
            DrawManager.viewMatrix = Matrix.CreateLookAt(
                cameraPosition,
                Vector3.Zero,
                Vector3.Up);            
            }

        private static void LoadFonts(ContentManager Content)
            {
            spriteBatch = new SpriteBatch(graphicsDeviceS);
            }

        public static void LoadContent(ContentManager Content, GraphicsDevice graphicsDevice)
            {
            // Must be stored before LoadFonts, which builds the SpriteBatch from graphicsDeviceS.
            graphicsDeviceS = graphicsDevice;
            LoadFonts(Content);

            #region Quad drawing
            // Created once and reused by every DrawQuad call, which resets texture, colour and
            // matrices each time. World stays identity, so quad vertices are in world space.
            quadEffect = new BasicEffect(graphicsDevice);
            quadEffect.EnableDefaultLighting();
            quadEffect.World = Matrix.Identity;
            quadEffect.TextureEnabled = true;
            #endregion
            }

        public static void Draw(GameTime gameTime)
            {
            spriteBatch.Begin();

            DrawBasic(gameTime);
            
            spriteBatch.End();
            }

        public static void DrawBasic(GameTime gameTime)
            {
            }

        #region Motion Blur
        /// <summary>
        /// When blur is above zero, rendering goes into a freshly allocated target the size of the
        /// back buffer. EndMotionBlur must follow in the same frame to restore the back buffer and
        /// keep that target as lastFrame.
        /// </summary>
        protected static void BeginMotionBlur()
            {
            if (blur > 0)
                {
                PresentationParameters pp = graphicsDeviceS.PresentationParameters;

                graphicsDeviceS.SetRenderTarget(new RenderTarget2D(
                    graphicsDeviceS,
                    pp.BackBufferWidth,
                    pp.BackBufferHeight,
                    false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8));
                }
            }

        /// <summary>
        /// Expects an open spriteBatch. It blends the previous frame over the current one at alpha
        /// blur (0–255; 128 is about half), ends the batch and switches back to the back buffer. It
        /// then leaves a new batch begun with the finished frame drawn, so the caller must call
        /// End.
        /// </summary>
        protected static void EndMotionBlur()
            {
            if (blur > 0)
                {
                if (lastFrame != null)
                    {
                    spriteBatch.Draw(lastFrame, Vector2.Zero, Color.FromNonPremultiplied(255, 255, 255, blur));
                    }

                spriteBatch.End();

                if (lastFrame != null)
                    {
                    // Each blurred frame allocates its own target in BeginMotionBlur, so the old
                    // one is disposed before it is replaced.
                    lastFrame.Dispose();
                    }


                // keep the render target as the last frame
                RenderTargetBinding[] bindings = graphicsDeviceS.GetRenderTargets();
                // bindings[0] is the target set in BeginMotionBlur; it has to be read before
                // SetRenderTarget(null) clears the bindings.
                RenderTarget2D renderTarget = (RenderTarget2D)bindings[0].RenderTarget;
                lastFrame = (Texture2D)renderTarget;

                // reset back to regular framebuffer
                graphicsDeviceS.SetRenderTarget(null);

                spriteBatch.Begin();
                spriteBatch.Draw(lastFrame, Vector2.Zero, Color.White);
                }
            }
        #endregion

        #region Drawing Models
        /// <summary>
        /// Setting the position rebuilds both matrices. The near plane is cameraDistance − 5000,
        /// clamped to at least 1, and the far plane is cameraDistance + 20000; with the default
        /// 32000 they are 27000 and 52000.
        /// </summary>
        public static Vector3 CameraPosition
            {
            get { return cameraPosition; }
            set
                {
                cameraPosition = value;
                projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f), aspectRatio, Math.Max(1f, cameraDistance - 5000.0f), cameraDistance + 20000.0f);
                viewMatrix = Matrix.CreateLookAt(
                    cameraPosition, cameraTarget, Vector3.Backward);
                }
            }

        /// <summary>
        /// Only the view matrix changes; the projection depends on cameraDistance and aspectRatio,
        /// not on the target.
        /// </summary>
        public static Vector3 CameraTarget
            {
            get { return cameraTarget; }
            set
                {
                cameraTarget = value;
                viewMatrix = Matrix.CreateLookAt(
                    cameraPosition, cameraTarget, Vector3.Backward);
                }
            }


        /// <summary>
        /// Each mesh's world matrix is its bone's absolute transform times modelTransform, so
        /// modelTransform applies after the model's own hierarchy. Pass the array that
        /// SetupEffectDefaults returned for the same model.
        /// </summary>
        protected static void DrawModel(Model model, Matrix modelTransform, Matrix[] absoluteBoneTransforms)
            {

            foreach (ModelMesh mesh in model.Meshes)
                {
                foreach (BasicEffect effect in mesh.Effects)
                    {
                    effect.World =
                        absoluteBoneTransforms[mesh.ParentBone.Index] *
                        modelTransform;

                    }
                mesh.Draw();
                }

            }

        /// <summary>
        /// Call this after the camera changes and before DrawModel. It copies the current
        /// projection and view into every mesh effect and returns the absolute bone transforms that
        /// DrawModel indexes by ParentBone.Index.
        /// </summary>
        public static Matrix[] SetupEffectDefaults(Model myModel)
            {
            Matrix[] absoluteTransforms =
                  new Matrix[myModel.Bones.Count];
            myModel.CopyAbsoluteBoneTransformsTo(absoluteTransforms);

            foreach (ModelMesh mesh in myModel.Meshes)
                {
                foreach (BasicEffect effect in mesh.Effects)
                    {
                    effect.EnableDefaultLighting();
                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;
                    }
                }

            return absoluteTransforms;
            }

        #endregion

        #region Drawing Quads
        /// <summary>
        /// Draws one quad as a two-triangle strip, so vertices needs at least four entries in strip
        /// order. The color tints through the diffuse colour, and ToVector3 drops its alpha.
        /// </summary>
        public static void DrawQuad(Texture2D texture, Color color, VertexPositionNormalTexture[] vertices)
            {
            // Setup the vertices
            quadEffect.Texture = texture;
            quadEffect.DiffuseColor = color.ToVector3();
            quadEffect.View = viewMatrix;
            quadEffect.Projection = projectionMatrix;

            // Applying the pass sends the parameters just set to the device; changes made after
            // this line would not affect this draw.
            quadEffect.CurrentTechnique.Passes[0].Apply();
            graphicsDeviceS.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2);
            }

        #endregion
        }
    }
