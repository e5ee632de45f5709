/*
 * A gameplay screen that hosts one RecordingEditor and forwards to it every frame's update, input
 * and drawing. Content loading gives the editor the screen manager it needs to open menus and
 * confirmation boxes. The first ChildUpdate queues the intro screens. The next one stamps the time
 * used to fade in a "START JAMMING!" banner in ChildDraw. ChildForceUpdate also shows a one-time
 * warning near the end of a trial. Pausing ends recording and delete mode through the editor.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using JamStudio;
using GameStateManagement;

namespace JamStudioScreen
{
    public class JamStudioGameplayScreen : GameplayScreen
    {
        #region Fields

        /// <summary>
        /// Updated from ChildHandleInput only while the screen is active.
        /// </summary>
        private JamStudio.UpdateManager updateManager = new JamStudio.UpdateManager();

        protected RecordingEditor recordingEditor;

        /// <summary>
        /// Static, so psychedelic mode stays on across screen instances until the setter changes
        /// it.
        /// </summary>
        static bool psychedelicMode;

        /// <summary>
        /// firstActive triggers the one-time screen queue. secondActive then captures the time on
        /// the following ChildUpdate, which starts the banner.
        /// </summary>
        bool firstActive = true;
        Texture2D backTexture;

        bool secondActive;
        TimeSpan secondActiveTime;
        

        #endregion

        
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public JamStudioGameplayScreen()
        {
            
            // The pause menu type passed here matches PauseMenuType. The editor opens that menu
            // when delete mode is left with the A button.
            recordingEditor = new RecordingEditor(typeof(PauseMenuScreenJ), false);
        }

        protected override Type PauseMenuType
        {
            get
            {
                return typeof(PauseMenuScreenJ);
            }
        }

        protected override void ChildLoadContent(ScreenManager screenManager)
        {
            DrawManager.LoadContent(content, screenManager.GraphicsDevice);

            // Set before LoadContent, because the editor uses the screen manager to add its menus
            // and message boxes.
            recordingEditor.ScreenManager = ScreenManager;
            recordingEditor.LoadContent(content);

            backTexture = content.Load<Texture2D>("gradient");
        }

        /// <summary>
        /// Unload content and release any meta-objects
        /// </summary>
        public override void UnloadContent()
        {

            // Clears the recorder and drops the drummer reference before the base class unloads
            // the content.
            Recorder.Clear();


            DrawManager.drummer1 = null;

            base.UnloadContent();

        }


        /// <summary>
        /// When game is paused, stop the recording if one is active, and exit delete mode if it is on.
        /// </summary>
        protected override void ChildOnPause()
        {
            // Recording is stopped first, so the take is merged and undoable. Delete mode is then
            // left, which also resets the time-bar markers.
            base.ChildOnPause();
            // stop recording
            if (CalypsoEngine.Recorder.IsRecording)
            {
                recordingEditor.StopRecordingAndMerge();
            }
        
            // exit delete mode
            if (RecordingEditor.DeleteMode)
            {
                recordingEditor.ExitDeleteMode();
            }
        }

        protected override void ChildUpdate(GameTime gameTime)
        {


            if (firstActive)
            {
                firstActive = false;

                GameScreen[] screens;
                // On first boot the short help slideshow opens before character and controller
                // selection, and the flag is cleared. It is saved at once only when autosave is
                // on.
                if (SettingsJ.Instance.firstBoot)
                {
                    screens = new GameScreen[] {
                                    new SlideshowScreen(1, GameConstants.Instance().HelpScreensListShort),
                                    new CharacterSelectScreen (1.0),
                                    new ControllerSelectScreen ()
                                };

                    SettingsJ.Instance.firstBoot = false;

                    if (SettingsJ.Instance.autosave)
                        SettingsJ.Instance.Save(true);

                }
                else
                {
                    screens = new GameScreen[] {
                                    new CharacterSelectScreen (1.0),
                                    new ControllerSelectScreen ()
                                };
                }

                // Queued screens are added in array order, so the last one (controller select)
                // ends up on top.
                foreach (GameScreen sc in screens)
                    this.ScreenManager.AddScreen(sc, null);

                secondActive = true;


            }
            else
            {
                if (secondActive)
                {
                    // Banner timing starts from this later call, not from the frame that queued
                    // the intro screens.
                    secondActiveTime = gameTime.TotalRealTime;
                    secondActive = false;
                }
            }

        }

        bool trialRunningOutFlag = false;
        protected override void ChildForceUpdate(GameTime gameTime)
        {
            // Update song recording
            DrawManager.Update(gameTime);
            recordingEditor.Update(gameTime);
            
            // Fires once, after 7.25 minutes (435 seconds) of real time in trial mode.
            // trialRunningOutFlag blocks repeats.
            if (Guide.IsTrialMode && !trialRunningOutFlag && gameTime.TotalRealTime > TimeSpan.FromMinutes(7.25))
            {
                NotificationBoxScreen tv = new NotificationBoxScreen("Your trial is almost up.  This would be a good time to save your song!", true, 1);
                ScreenManager.AddScreen(tv, ControllingPlayer);
                trialRunningOutFlag = true;
            }


            base.ChildForceUpdate(gameTime);
        }

        #endregion


        #region Handle Input

        protected virtual void OnBackPressed()
        {
            recordingEditor.FlipHUD();
        }

        protected override void ChildHandleInput(InputState input)
        {
            // Allows user to playback a track as many times as they want
            if (ScreenState == ScreenState.Active) updateManager.Update(ScreenManager.GameTime);

            recordingEditor.HandleInput(input, ControllingPlayer);

            // Start is checked with no player filter, so any controller can flip the HUD.
            if (input.IsNewButtonPress(Buttons.Start))
            {
                OnBackPressed();
            }

            PlayerIndex playerIndex;
            // Press X to add a 2nd player
            if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex, true))
            {                
                // The pressing controller's slot is marked active, which lets a second player join
                // without any menu.
                InputState.IsActive[(int)playerIndex] = true;
                CalypsoHelper.Text.DisplayMessage(CalypsoHelper.Functions.GetGamertag(playerIndex) + " has joined in!");
            }

            base.ChildHandleInput(input);
        }

        #endregion

        #region Draw

        protected void DrawPsychedelicText()
        {
            if (PsychedelicMode && PlaybackEditor.DrawHUD)
            {
                ScreenManager.SpriteBatch.Begin();
                Vector2 psyPos = new Vector2((float)CalypsoHelper.Functions.PercentOfActualWidth(0.9), (float)CalypsoHelper.Functions.PercentOfActualHeight(0.1));
                CalypsoHelper.DrawFunctions.DrawStringRightJustified(ScreenManager.SpriteBatch, ScreenManager.Font, "Psychedelic Mode!!", psyPos);
                ScreenManager.SpriteBatch.End();
            }
        }

        public static bool PsychedelicMode
        {
            get
            {
                return psychedelicMode;
            }
            set
            {
                psychedelicMode = value;
                if (psychedelicMode)
                {
                    // Blur is switched to a fixed level while the mode is on and back to zero when
                    // it is off.
                    CalypsoEngine.DrawManager.blur = 223;
                }
                else
                {
                    CalypsoEngine.DrawManager.blur = 0;
                }
            }
        }


        protected override void ChildDraw (GameTime gameTime)
        {
            graphicsDevice.Clear(Color.CornflowerBlue);

            DrawManager.Draw(gameTime);
            DrawPsychedelicText();

            CalypsoHelper.Text.Draw(ScreenManager.SpriteBatch, gameTime);

            // Display song recording state
            recordingEditor.Draw(this.ScreenManager.SpriteBatch, gameTime);


            // The banner stays fully opaque for the first second, then fades linearly and reaches
            // zero at 1.5 seconds. For example, at 1.25 s the alpha is 1 - 0.25/0.5 = 0.5. Nothing
            // is drawn from 2 seconds on.
            double duration = 2; //seconds
            double delay = 1.0;
            double transitionDuration = 1.5;
            double elapsedTime = gameTime.TotalRealTime.TotalSeconds - secondActiveTime.TotalSeconds;

            if (elapsedTime < duration)
            {
                SpriteBatch sb = ScreenManager.SpriteBatch;
                sb.Begin();
                float textScale = 2;
                Vector2 textSize = ScreenManager.Font.MeasureString("START JAMMING!");
                Vector2 textHalfSize = textSize / 2;

                float alpha;
                if (elapsedTime < delay)
                {
                    alpha = 1.0f;
                }
                else
                {
                    alpha = (float) (1.0f - (elapsedTime - delay) / (transitionDuration - delay));
                }

                Color useColor = new Color(1f, 1f, 1f, alpha);

                int blackBorderOffset = 32;
                // The backdrop surrounds the text drawn at twice its size, with a 32-pixel border
                // on each side. Text measuring 200 by 40 gives a 464 by 144 rectangle centred on
                // the screen.
                Rectangle back = new Rectangle(
                        (int)(CalypsoHelper.Functions.CenterX - textScale * textHalfSize.X - blackBorderOffset),
                        (int)(CalypsoHelper.Functions.CenterY - textScale * textHalfSize.Y - blackBorderOffset),
                        (int)(textScale * textSize.X + 2 * blackBorderOffset), (int)(textScale * textSize.Y + 2 * blackBorderOffset));
                // The backdrop uses 75% of the text's alpha, so it fades out together with the
                // text.
                CalypsoHelper.DrawFunctions.Draw(sb, backTexture, back, new Color(useColor, (byte)(useColor.A * 0.75)));

                CalypsoHelper.DrawFunctions.DrawString(ScreenManager.SpriteBatch, ScreenManager.Font, "START JAMMING!",
                    new Vector2((float)CalypsoHelper.Functions.CenterX, (float)CalypsoHelper.Functions.CenterY), useColor, 0, textHalfSize, textScale, SpriteEffects.None, 0);
                sb.End();
            }

        }


        #endregion

    }
}
