/*
 * Hosts the RecordingEditor as the main gameplay screen, passing it load, update, input and draw,
 * and drawing the visualiser from playback waveform data. Its first update queues the one-time
 * tips and controls pop-ups and the microphone selection screen. The next update records the time
 * used to fade out the "START RECORDING!" prompt. Low-memory events are first met by freeing undo
 * history; pausing the screen merges an active take and leaves delete mode.
 */
namespace JamStudio.Screen
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using CalypsoHelper;
    using JamStudio.Recording;
    using CalypsoEngine.GameStateManagement;
    using CalypsoEngine;
    public class JamStudioGameplayScreen : GameplayScreen
    {
        #region PsychedelicMode
        private static bool psychedelicMode = false;
        public static bool PsychedelicMode
        {
            get { return psychedelicMode; }
            // Turns the draw manager's blur on with a fixed value when enabled, and off (0) when
            // disabled.
            set
            {
                psychedelicMode = value;
                if (psychedelicMode)
                {
                    CalypsoEngineGraphics.DrawManager.blur = 223;
                }
                else
                {
                    CalypsoEngineGraphics.DrawManager.blur = 0;
                }
            }
        }
        #endregion

        protected RecordingEditor recordingEditor;

        protected override Type PauseMenuType
        {
            get { return typeof(PauseMenuScreenJ); }
        }

        UpdateManager updateManager = new UpdateManager();

        /// <summary>
        /// True until the first ChildUpdate, which queues the start-up screens.
        /// </summary>
        bool firstActive = true;

        Texture2D backTexture;

        /// <summary>
        /// Set by the first ChildUpdate; the second one records the prompt's start time and clears
        /// it.
        /// </summary>
        bool secondActive;

        TimeSpan secondActiveTime;
        /// <summary>
        /// Creating the screen creates a RecordingEditor, which replaces the shared undo manager
        /// and stops the recorder.
        /// </summary>
        public JamStudioGameplayScreen()
        {
            this.recordingEditor = new RecordingEditor(typeof(PauseMenuScreenJ),
                                         false, JamStudio.GameConstants.Instance().SaveType);
        }

        /// <summary>
        /// The editor gets the screen manager before loading, since its input handling opens
        /// screens through it. The screen also subscribes to low-memory warnings.
        /// </summary>
        protected override void ChildLoadContent(ScreenManager screenManager)
        {
            DrawManager.LoadContent(this.content, screenManager.GraphicsDevice);
            this.recordingEditor.ScreenManager = this.ScreenManager;
            this.recordingEditor.LoadContent(this.content);
            this.backTexture = content.Load<Texture2D>("Textures/roundCorners");
            CalypsoEngine.MemoryManager.LowMemory += new MemoryManager.LowMemoryEventHandler(OnLowMemory);
        }

        /// <summary>
        /// Asks the undo history to release numBytes; only if it cannot does the user see a warning
        /// with the configured size limit.
        /// </summary>
        void OnLowMemory(int numBytes)
        {
            bool gotMemory = RecordingEditor.undoManager.FreeMem(numBytes);
            if (!gotMemory)
            {
                ScreenManager.AddNotificationBox("Warning:\n\nYou are approaching the maximum recording size "
                    + "of " + CalypsoEngine.MemoryManager.MaxMB + " MB.\n\nPlease delete parts of "
                    + "your recording if you wish to\nrecord further.\n"
                    );
            }
        }

        /// <summary>
        /// Clears the recorder and the drummer and unsubscribes OnLowMemory; a new delegate for the
        /// same method and target removes the earlier one.
        /// </summary>
        public override void UnloadContent()
        {
            JamStudio.Recording.Recorder.Clear();
            DrawManager.drummer1 = null;
            {
                CalypsoEngine.MemoryManager.LowMemory -= new MemoryManager.LowMemoryEventHandler(OnLowMemory);
                base.UnloadContent();
            }
        }

        /// <summary>
        /// Merges any take in progress before leaving delete mode, so a pause never drops recorded
        /// audio.
        /// </summary>
        protected override void ChildOnPause()
        {
            base.ChildOnPause();
            if (CalypsoEngine.Recorder.IsRecording)
            {
                recordingEditor.StopRecordingAndMerge();
            }

            if (RecordingEditor.DeleteMode)
            {
                recordingEditor.ExitDeleteMode();
            }
        }

        protected virtual GameScreen ScreenToLoad()
        {
            return new MicrophoneSelectScreen();
        }

        /// <summary>
        /// On the first call, adds the tips pop-up, the controls pop-up and ScreenToLoad in that
        /// order, skipping null entries, and returns. On the second call, records the time at which
        /// the prompt starts fading.
        /// </summary>
        protected override void ChildUpdate(GameTime gameTime)
        {
            if(firstActive)
            {
                firstActive = false;

                List<GameScreen> list = new List<GameScreen>();
                list.Add(PopUpManager.GetScreenFirstTimeOnly(PopUpManager.ScreenId.GameplayTips));
                list.Add(PopUpManager.GetScreenFirstTimeOnly(PopUpManager.ScreenId.GameplayControls));
                list.Add(ScreenToLoad());
                foreach (GameScreen screen in list)
                {
                    if (screen != null)
                    {
                        this.ScreenManager.AddScreen(screen, null);
                    }
                }

                secondActive = true;
                return;
            }

            if(secondActive)
            {
                secondActiveTime = gameTime.TotalGameTime;
                secondActive = false;
            }
        }
        bool trialRunningOutFlag = false;
        /// <summary>
        /// Runs the visualiser and editor updates every frame. In trial mode it shows a one-time
        /// save reminder once total game time passes 7.25 minutes.
        /// </summary>
        protected override void ChildForceUpdate(GameTime gameTime)
        {
            DrawManager.Update(gameTime);
            recordingEditor.Update(gameTime);

            if (Guide.IsTrialMode && !trialRunningOutFlag && gameTime.TotalGameTime > TimeSpan.FromMinutes(7.25))
            {
                NotificationBoxScreen nb = new NotificationBoxScreen("Your trial is almost up.\nThis would be a good time to save your recording!", true, 1); 
                this.ScreenManager.AddScreen(nb, ControllingPlayer);
                trialRunningOutFlag = true;
            }

            base.ChildForceUpdate(gameTime);
        }


        protected virtual void OnBackPressed()
        {
            recordingEditor.FlipHUD();
        }

        /// <summary>
        /// Marks a player who presses Start as active and announces them by gamertag.
        /// </summary>
        protected virtual void JoinCheck(InputState input)
        {
            PlayerIndex playerIndex=PlayerIndex.One;
            bool join = input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex, true);
            if (join)
            {
                InputState.IsActive[(int)playerIndex] = true;
                Text.DisplayMessage(Functions.GetGamertag(playerIndex) + " has joined in!");
            }
        }

        protected override void ChildHandleInput(InputState input)
        {
            recordingEditor.HandleInput(input, ControllingPlayer);

            if (input.IsNewButtonPress(Buttons.Back))
            {
                OnBackPressed();
            }
            JoinCheck(input);
            base.ChildHandleInput(input);
        }

        protected void DrawPsychedelicText()
        {
            if(PsychedelicMode && PlaybackEditor.DrawHUD)
            {
                ScreenManager.SpriteBatch.Begin();
                Vector2 position = new Vector2(Functions.PercentOfActualWidth(0.9), Functions.PercentOfActualHeight(0.1));
                DrawFunctions.DrawStringRightJustified(ScreenManager.SpriteBatch, ScreenManager.Font, "Psychedelic Mode!!", position);
                ScreenManager.SpriteBatch.End();
            }
        }

        /// <summary>
        /// Draws the prompt for 2 s after the recorded start time: fully opaque until 1 s, then
        /// fading linearly until 1.5 s. For example, at 1.25 s alpha is 1 - 0.25 / 0.5 = 0.5. The
        /// text is scaled by 2 and centred on screen. The rounded backing is 32 px larger on each
        /// side and drawn at 75% of the text's alpha.
        /// </summary>
        private void DrawPrompt(GameTime gameTime)
        {
            const double entryTime = 2;
            const double minimumTime = 1;
            const double maximumTime = 1.5;

            double timeElapsed = gameTime.TotalGameTime.TotalSeconds - secondActiveTime.TotalSeconds;

            if (timeElapsed < entryTime)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                spriteBatch.Begin();

                string text = "START RECORDING!";
                Vector2 origin = ScreenManager.Font.MeasureString(text);
                Vector2 center = origin / 2;
                float scale = 2;

                float alpha = (float)(1 - (timeElapsed - minimumTime) / (maximumTime - minimumTime));
                Color color;
                if (timeElapsed < minimumTime)
                {
                    color = Color.White;
                }
                else
                {
                    color = new Color(1, 1, 1, alpha);
                }

                int padding = 32;
                Rectangle rect = new Rectangle((int)(Functions.CenterX - scale * center.X - padding), (int)(Functions.CenterY - scale * center.Y - padding), (int)(scale * origin.X + 2 * padding), (int)(scale * origin.Y + 2 * padding));

                DrawFunctions.Draw(spriteBatch, backTexture, rect, Functions.Color(color, (byte)(color.A * .75)));
                DrawFunctions.DrawString(ScreenManager.SpriteBatch, ScreenManager.Font,
                    text,
                    new Vector2(Functions.CenterX, Functions.CenterY),
                    color, 0, center, scale,
                    SpriteEffects.None, 0);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Waveform data is read only while playing; otherwise the visualiser gets null. The prompt
        /// is drawn last, so it sits on top of the editor's HUD.
        /// </summary>
        protected override void ChildDraw(GameTime gameTime)
        {
            graphicsDevice.Clear(Color.CornflowerBlue);
            List<byte[]> data = null;
            if (recordingEditor.PlaybackManager.IsPlaying)
            {
                data = ((PlaybackManagerMic)recordingEditor.PlaybackManager).GetWaveformData();
            }
            DrawManager.Draw(data, gameTime);
            DrawPsychedelicText();
            Text.Draw(ScreenManager.SpriteBatch, gameTime);
            recordingEditor.Draw(ScreenManager.SpriteBatch, gameTime);
            
            DrawPrompt(gameTime);
        }

        /// <summary>
        /// Pauses playback and mutes the microphones before the screen closes.
        /// </summary>
        public override void ExitScreen()
        {
            recordingEditor.PlaybackManager.Pause();
            MicrophoneManager.Mute();
            base.ExitScreen();
        }
    }
}
