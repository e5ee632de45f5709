#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
#endregion

namespace JamStudio.Recording
{
    /// <summary>
    /// Provides the functionality of playback of a given song.
    /// </summary>
    public class PlaybackEditor
    {
        #region Private Fields
        /// <summary>
        /// Flags whether there is nothing to play back.
        /// </summary>
        private bool nothingToPlaybackFlag = false;

        /// <summary>
        /// The amount of each volume step.
        /// </summary>
        private static float volumeStep = 0.1f;

        /// <summary>
        /// Flags whether or not to draw the HUD.  Static so that it can be set and checked from outside any instance of this class.
        /// </summary>
        private static bool drawHUD = true;
        #endregion

        #region Public Properties

        /// <summary>
        /// The master volume of playback
        /// </summary>
        private float masterVolume = 1f; // starting volume

        /// <summary>
        /// Gets or sets the master volume of the song.
        /// </summary>
        /// <value>The master volume.</value>
        protected virtual float MasterVolume
        {
            get { return masterVolume; }
            set
            {
                masterVolume = value;
                // The volume value is always stored, but only mic playback receives it and shows a
                // message; drum playback gets no volume change here.
                if (PlaybackManager is PlaybackManagerMic)
                {
                    ((PlaybackManagerMic)PlaybackManager).SetVolume(value);
                    Text.DisplayMessage("Volume " + Math.Round(masterVolume * 100f) + "%");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is nothing to play back.
        /// </summary>
        /// <value><c>true</c> if there is nothing to play back; otherwise, <c>false</c>.</value>
        public bool NothingToPlayback
        {
            // Reading this clears the flag, so each nothing-to-play event reports true only once.
            get
            {
                if (nothingToPlaybackFlag)
                {
                    nothingToPlaybackFlag = false;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the playback manager.
        /// </summary>
        /// <value>The playback manager.</value>
        public PlaybackManager PlaybackManager
        {
            get { return playbackManager; }
        }
        /// <summary>
        /// The playback manager
        /// </summary>
        private PlaybackManager playbackManager;

        /// <summary>
        /// Gets or sets a value indicating whether the HUD is drawn.
        /// </summary>
        /// <value><c>true</c> if the HUD is drawn; otherwise, <c>false</c>.</value>
        public static bool DrawHUD
        {
            get
            {
                return drawHUD;
            }
            set
            {
                drawHUD = value;
            }
        }

        /// <summary>
        /// Gets the song.
        /// </summary>
        /// <value>The song.</value>
        public ISongSave Song
        {
            get { return playbackManager.Song; }
        }

        /// <summary>
        /// Gets or sets the Y position of this PlaybackHUD.
        /// </summary>
        /// <value>The Y locatin.</value>
        public int Y
        {
            get { return timeBar.Y; }
            set { timeBar.Y = value; }
        }
        #endregion

        #region Protected Fields
        /// <summary>
        /// The time bar
        /// </summary>
        protected TimeBar timeBar;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackEditor"/> class.
        /// </summary>
        public PlaybackEditor(Type saveType)
            : this(true, false, saveType)
        {
        }


        /// <summary>
        /// Timer used for smoother dragging while the D-pad is held down
        /// </summary>
        private Timer dPadTimer = new Timer();

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackEditor"/> class.
        /// </summary>
        /// <param name="alternateCallouts">if set to <c>true</c> [alternate callouts].</param>
        /// <param name="alternateText">if set to <c>true</c> [alternate text].</param>
        public PlaybackEditor(bool alternateCallouts, bool alternateText, Type saveType)
        {
            if (saveType == typeof(SongSaveDrum))
            {
                playbackManager = new PlaybackManagerDrum();
            }
            else if (saveType == typeof(SongSaveMic))
            {
                playbackManager = new PlaybackManagerMic();
            }
            else
            {
                Text.DisplayMessage("saveType for PlaybackEditor not recognized.");
            }
            // Starts the time bar with an empty song of the given type. If the type is not
            // recognised, playbackManager stays null and only a message is shown.
            timeBar = new TimeBar((ISongSave)Functions.CreateInstance(saveType), playbackManager, alternateCallouts, alternateText);
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        /// <param name="content">The content.</param>
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            timeBar.LoadContent(content);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Assigns the song to this editor.
        /// </summary>
        /// <param name="song">The song.</param>
        /// <param name="stopPlayback">if set to <c>true</c> playback is stopped.</param>
        public virtual void SetSong(ISongSave song, bool stopPlayback)
        {
            if (song == null)
            {
                // A null song becomes an empty one of the configured save type, so later calls
                // always have a song.
                song = (ISongSave)Functions.CreateInstance(GameConstants.Instance().SaveType);
            }

            if (stopPlayback)
            {
                 // Playback is stopped before the new song is given to the manager and time bar,
                 // so the microphone is unmuted and playback paused first.
                 StopPlayback();
            }
            PlaybackManager.SetSong(song, stopPlayback);
            timeBar.SetSong(song, stopPlayback);
        }

        /// <summary>
        /// Updates this PlaybackHUD.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public virtual void Update(GameTime gameTime)
        {
            if (PlaybackManager.IsPlaying)
            {
                // The time bar follows playback only while playing; when paused it keeps the
                // user's scrub position.
                timeBar.SetTime(PlaybackManager.GetTime().TotalSeconds);
            }
            PlaybackManager.Update(gameTime);
        }

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <param name="input">The input.</param>
        public virtual void HandleInput(InputState input, PlayerIndex? ControllingPlayer)
        {
            HandleInput(input, true, ControllingPlayer);
        }

        /// <summary>
        /// Handles Playback button presses.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="normalMode">if set to <c>true</c> [normal mode].</param>
        protected virtual void HandleInput(InputState input, bool normalMode, PlayerIndex? ControllingPlayer)
        {
            PlayerIndex index;
            if (PlaybackManager.IsPaused)
            {
                // handle dpad hold-downs for a smooth(er) drag
                if (input.IsNewButtonPressRight(ControllingPlayer, out index) || input.IsNewButtonPressLeft(ControllingPlayer, out index))
                {
                    // Restarts the hold timer on each new left/right press, so the scrub step
                    // grows from 0 the longer the D-pad is held.
                    dPadTimer.Reset();
                }
                // Step is 0.3 times the seconds held, e.g. after 2 s held each frame moves 0.6 s.
                double adjustTime = dPadTimer.GetTime().TotalSeconds * 0.3;

                if (input.IsRightDown(ControllingPlayer, out index))
                {
                    timeBar.AddTime(adjustTime);
                }
                if (input.IsLeftDown(ControllingPlayer, out index))
                {
                    timeBar.AddTime(-adjustTime);
                }

                if ((normalMode && input.IsNewButtonPress(ButtonManager.StartPlayback)) || (!normalMode && input.IsNewButtonPress(ButtonManager.PlaybackAlt)))
                {
                    if (PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty)
                    {
                        // The microphone is muted during playback, presumably so playback isn't
                        // picked up; StopPlayback unmutes it.
                        MicrophoneManager.Mute();
                        if (GameConstants.Instance().kinectMode)
                        {
                            RecordingEditor.restoreVolume = true;
                        }

                        // Resumes from the scrub point when it lies inside the song; otherwise
                        // starts from the beginning.
                        if (PlaybackManager.Song.WithinSong(timeBar.CurrentTime))
                        {
                            PlaybackManager.SetTime(timeBar.CurrentTime);
                            PlaybackManager.UnPause();
                        }
                        else
                        {
                            PlaybackManager.Start();
                        }
                    }
                    else
                    {
                        OnNothingToPlayback();
                    }
                }
            }
            else
            {
                // Playback cannot be stopped from here while recording.
                if (!CalypsoEngine.Recorder.IsRecording)
                {
                    if ((normalMode && input.IsNewButtonPress(ButtonManager.StopPlayback)) || (!normalMode && input.IsNewButtonPress(ButtonManager.PlaybackAlt)))
                    {
                        StopPlayback();
                    }
                }
            }

            if (input.IsNewButtonPress(ButtonManager.VolumeUp))
            {
                
                // Clamped to the range 0 to 1; float steps of 0.1 may not land exactly on 1, so
                // the top is set directly.
                if (MasterVolume + volumeStep <= 1)
                {
                    
                    MasterVolume += volumeStep;
                }
                else
                {
                    MasterVolume = 1;
                }
            }
            else if (input.IsNewButtonPress(ButtonManager.VolumeDown))
            {
                
                if (MasterVolume - volumeStep >= 0)
                {
                    
                    MasterVolume -= volumeStep;
                }
                else
                {
                    MasterVolume = 0;
                }
            }
        }


        /// <summary>
        /// Stops the playback.
        /// </summary>
        protected void StopPlayback()
        {
            if (GameConstants.Instance().kinectMode)
            {
                RecordingEditor.lowerVolume = true;
            }

            PlaybackManager.Pause();
            MicrophoneManager.UnMute();
        }

        /// <summary>
        /// Occurs when nothing is able to be played back.
        /// </summary>
        protected virtual void OnNothingToPlayback()
        {
            nothingToPlaybackFlag = true;
        }

        /// <summary>
        /// Dpads the left right held down.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns><c>true</c> if left or right on the D-pad is held down, <c>false</c> otherwise.</returns>
        protected bool DPadLeftRightHeldDown(InputState input, PlayerIndex? ControllingPlayer)
        {
            PlayerIndex index;
            if (input.IsButtonHeldDown(Microsoft.Xna.Framework.Input.Buttons.DPadRight, ControllingPlayer, out index))
            {
                return true;
            }
            else if (input.IsButtonHeldDown(Microsoft.Xna.Framework.Input.Buttons.DPadLeft, ControllingPlayer, out index))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flips between showing and hiding the heads-up display.
        /// </summary>
        public void FlipHUD()
        {
            // drawHUD is static, so this flip affects every editor and the select screen's
            // setting.
            drawHUD = !drawHUD;
        }

        /// <summary>
        /// Draws the HUD for playback.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="gameTime">The game time.</param>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Draw(spriteBatch, gameTime, true, null, null);
        }

        /// <summary>
        /// Draws the HUD for playback.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="gameTime">The game time.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        /// <param name="title">The title.</param>
        /// <param name="name">The name.</param>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, bool active, string title, string name)
        {

            // Begin and End run even when the HUD is hidden, so the batch is always opened and
            // closed as a pair.
            spriteBatch.Begin();

            if (drawHUD)
            {
                timeBar.Draw(spriteBatch, gameTime, active, title, name);
            }

            spriteBatch.End();

        }
        #endregion
    }
}
