/*
 * Shows the local player's avatar in a looping standing animation and lets the gamepad step each
 * facial feature of a custom expression through its values. LoadContent builds the renderer, the
 * standing animation, an empty expression and the camera matrices; HandleInput changes the
 * expression; Update advances the animation only once the renderer reports it is loaded; Draw
 * hands the animation's bones and the expression to the renderer. A debug-text callback,
 * registered in the constructor, prints the current expression.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using GameStateManagement;
using Microsoft.Xna.Framework.Media;
using CalypsoHelper;

#endregion

namespace CalypsoEngine
{
    /// <summary>
    /// This screen shows an avatar expression and allows to cycle through them.
    /// </summary>
    class AvatarExpressionViewerScreen : GameScreen
    {
        #region Fields
        AvatarDescription avatarDesc;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;
        AvatarExpression customExpression;
        #endregion
        
        #region Initialization

        /// <summary>
        /// Registers the callback before LoadContent runs; the callback reads customExpression,
        /// which LoadContent creates.
        /// </summary>
        public AvatarExpressionViewerScreen()
        {
            Text.AddDebugText("", GetAvatarExpression);
        }

        /// <summary>
        /// Builds one line naming all five features, e.g. "Left Eyebrow: Neutral, Right Eyebrow:
        /// ...", using each enum's name.
        /// </summary>
        protected string GetAvatarExpression()
        {
            string toReturn = "Left Eyebrow: " + this.customExpression.LeftEyebrow + ", ";
            toReturn = toReturn + "Right Eyebrow: " + this.customExpression.RightEyebrow + ", ";
            toReturn = toReturn + "Left Eye: " + this.customExpression.LeftEye + ", ";
            toReturn = toReturn + "Right Eye: " + this.customExpression.RightEye + ", ";
            toReturn = toReturn + "Mouth: " + this.customExpression.Mouth;
            return toReturn;
        }


        /// <summary>
        /// Load graphics content.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            //Get avatar description from the local player profile storage
            avatarDesc = Functions.TryToLoadUserAvatar();
            avatarRenderer = new AvatarRenderer(avatarDesc, true);
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand0);
            customExpression = new AvatarExpression();

            // Turns the avatar half a turn about Y; the camera below sits on the +Z side.
            avatarRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180));
            // 45 degree field of view with the viewport's aspect ratio, near plane 0.01 and far
            // plane 200.
            avatarRenderer.Projection =
                Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45), 
                    this.ScreenManager.GraphicsDevice.Viewport.AspectRatio,
                    0.01f, 
                    200);

            // Camera and target share height 1, so the view is level, looking from 3 units away on
            // Z.
            Vector3 cameraPosition = new Vector3(0, 1, 3);
            Vector3 modelPosition = new Vector3(0, 1, 0);
            avatarRenderer.View = Matrix.CreateLookAt(cameraPosition, modelPosition, Vector3.Up);
        }
        #endregion
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                this.ExitScreen();
            }

            // Only this check and Start are tied to ControllingPlayer; the checks below react to
            // any pad. This one wraps after the specific value Confused back to Neutral.
            if (input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer, out playerIndex))
            {
                if (customExpression.LeftEyebrow != AvatarEyebrow.Confused)
                {
                    customExpression.LeftEyebrow++;
                }
                else
                {
                    customExpression.LeftEyebrow = AvatarEyebrow.Neutral;
                }
            }
            // The other features wrap once the integer value reaches the enum's member count minus
            // one, which presumes values run 0..n-1; e.g. with 5 members, value 4 goes back to
            // Neutral. The left shoulder drives the right eyebrow and the triggers are crossed the
            // same way.
            if (input.IsNewButtonPress(Buttons.LeftShoulder))
            {
                if ((int)customExpression.RightEyebrow < Functions.GetEnumLength<AvatarEyebrow>() - 1)
                {
                    customExpression.RightEyebrow++;
                }
                else
                {
                    customExpression.RightEyebrow = AvatarEyebrow.Neutral;
                }
            }
            if (input.IsNewButtonPress(Buttons.RightTrigger))
            {
                if ((int)customExpression.LeftEye < Functions.GetEnumLength<AvatarEye>() - 1)
                {
                    customExpression.LeftEye++;
                }
                else
                {
                    customExpression.LeftEye = AvatarEye.Neutral;
                }
            }
            if (input.IsNewButtonPress(Buttons.LeftTrigger))
            {
                if ((int)customExpression.RightEye < Functions.GetEnumLength<AvatarEye>() - 1)
                {
                    customExpression.RightEye++;
                }
                else
                {
                    customExpression.RightEye = AvatarEye.Neutral;
                }
            }
            if (input.IsNewButtonPress(Buttons.A))
            {
                if ((int)customExpression.Mouth < Functions.GetEnumLength<AvatarMouth>() - 1)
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



        /// <summary>
        /// Updates the avatar animation.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The second argument makes the standing animation loop.
            if (avatarRenderer.IsLoaded)
            {
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the avatar screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.GraphicsDevice.Clear(Color.SteelBlue);
            
            // Bones come from the animation and the face from customExpression, so button changes
            // show on the next draw.
            IList<Matrix> bones = avatarAnimation.BoneTransforms;
            avatarRenderer.Draw(bones, customExpression);

            base.Draw(gameTime);
        }

    }
}
