/*
 * Shows the player's avatar standing in front of a fixed camera and lets controller buttons step
 * through each part of its facial expression. The constructor registers GetAvatarExpression with
 * the debug text helper, so the five part values are read out as they change. LoadContent builds
 * the renderer, a stand animation and a default expression. HandleInput changes the expression,
 * Update advances the animation, and Draw renders both together each frame. Start leaves the
 * screen.
 */
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace CalypsoEngineGraphics
{
    class AvatarExpressionViewerScreen : GameScreen
    {
        public AvatarExpressionViewerScreen()
        {
            // Register the expression readout so it shows up as debug text
            CalypsoHelper.Text.AddDebugText("", GetAvatarExpression);
        }

        /// <summary>
        /// Reads customExpression on each call, so the readout follows the latest button press; it
        /// is built as name and value pairs separated by commas.
        /// </summary>
        protected string GetAvatarExpression()
        {
            string ret = "Left Eyebrow: " + customExpression.LeftEyebrow.ToString() + ", ";
            ret += "Right Eyebrow: " + customExpression.RightEyebrow.ToString() + ", ";
            ret += "Left Eye: " + customExpression.LeftEye.ToString() + ", ";
            ret += "Right Eye: " + customExpression.RightEye.ToString() + ", ";
            ret += "Mouth: " + customExpression.Mouth.ToString();
            return ret;
        }

        #region Private Fields

        private AvatarDescription avatarDesc;
        private AvatarRenderer avatarRenderer;
        private AvatarAnimation avatarAnimation;
        /// <summary>
        /// Edited in place by HandleInput and passed to the renderer on every draw.
        /// </summary>
        private AvatarExpression customExpression;

        #endregion

        public override void LoadContent()
        {
            base.LoadContent();
            // Load the avatar. Ideally, you would only do this once per player
            avatarDesc = CalypsoHelper.Functions.TryToLoadUserAvatar();
            avatarRenderer = new AvatarRenderer(avatarDesc, true);

            // The Stand0 preset keeps the body in a standing pose while the face is edited.
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            // This leaves the default expression
            customExpression = new AvatarExpression();

            // For the viewer, we want to draw an impressively-posed doll, not a head shot
            avatarRenderer.World = Microsoft.Xna.Framework.Matrix.CreateRotationY(Microsoft.Xna.Framework.MathHelper.ToRadians(180));
            // The world matrix turns the avatar half a turn about Y. The projection uses a 45°
            // field of view, the viewport's aspect ratio and a 0.01 to 200 depth range.
            avatarRenderer.Projection = Microsoft.Xna.Framework.Matrix.CreatePerspectiveFieldOfView(
                Microsoft.Xna.Framework.MathHelper.ToRadians(45),
                ScreenManager.GraphicsDevice.Viewport.AspectRatio,
                0.01f,
                200f);
            // The camera sits 3 units back at height 1 and looks level at the point at height 1 on
            // the origin's vertical axis.
            avatarRenderer.View = Microsoft.Xna.Framework.Matrix.CreateLookAt(
                new Microsoft.Xna.Framework.Vector3(0, 1, 3),
                new Microsoft.Xna.Framework.Vector3(0, 1, 0),
                Microsoft.Xna.Framework.Vector3.Up);
        }


        public override void HandleInput(InputState input)
        {
            // Start button leaves the viewer
            Microsoft.Xna.Framework.PlayerIndex playerIndex;
            // Only Start and RightShoulder are checked against ControllingPlayer; the other
            // buttons use the overload without a player.
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.Start, ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
            // Each of these steps one part of the expression to its next value
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.RightShoulder, ControllingPlayer, out playerIndex))
            {
                // RightShoulder steps the left eyebrow and LeftShoulder the right one. The left
                // eyebrow wraps after Confused, while the other parts wrap after the enum's last
                // index; all of them fall back to Neutral.
                if (customExpression.LeftEyebrow != AvatarEyebrow.Confused)
                {
                    customExpression.LeftEyebrow++;
                }
                else
                {
                    customExpression.LeftEyebrow = AvatarEyebrow.Neutral;
                }
            }
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.LeftShoulder))
            {
                // GetEnumLength - 1 is taken as the last value, which relies on the enum values
                // running from 0 without gaps. Example: with 4 values, a part at 3 returns to
                // Neutral on the next press.
                if ((int)customExpression.RightEyebrow < (Functions.GetEnumLength<AvatarEyebrow>()-1))
                {
                    customExpression.RightEyebrow++;
                }
                else
                {
                    customExpression.RightEyebrow = AvatarEyebrow.Neutral;
                }
            }
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.RightTrigger))
            {
                if ((int)customExpression.LeftEye < (Functions.GetEnumLength<AvatarEye>() - 1))
                {
                    customExpression.LeftEye++;
                }
                else
                {
                    customExpression.LeftEye = AvatarEye.Neutral;
                }
            }
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.LeftTrigger))
            {
                if ((int)customExpression.RightEye < (Functions.GetEnumLength<AvatarEye>() - 1))
                {
                    customExpression.RightEye++;
                }
                else
                {
                    customExpression.RightEye = AvatarEye.Neutral;
                }
            }
            if (input.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.A))
            {
                if ((int)customExpression.Mouth < (Functions.GetEnumLength<AvatarMouth>() - 1))
                {
                    customExpression.Mouth++;
                }
                else
                {
                    customExpression.Mouth = AvatarMouth.Neutral;
                }
            }

            base.HandleInput(input);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update the animation
            if (avatarRenderer.State == AvatarRendererState.Ready)
            {
                // The animation only advances once the renderer reports Ready; true makes it loop.
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The expression is applied at draw time, so a button press shows on the next drawn
            // frame.
            ScreenManager.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.SteelBlue);
            // Draw the avatar with the custom expression
            avatarRenderer.Draw(avatarAnimation.BoneTransforms, customExpression);

            base.Draw(gameTime);
        }
    }
}
