/*
 * Runs the jam session screen. Content for the drawing, the recording editor and the banner
 * backdrop is loaded once, while static managers (DrawManager, Recorder, PlaybackManager) hold
 * shared session state that UnloadContent clears. ChildUpdate drives the UpdateManager only while
 * the screen is Active, whereas ChildForceUpdate advances playback, the drummer animation and the
 * recording editor on every call. Input goes to the recording editor first, and a Start press lets
 * another controller join. Drawing renders the scene and the editor, then overlays a fading "START
 * JAMMING!" banner for the first two seconds after the first update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CalypsoEngine;
using GameStateManagement;
using JamStudio.InputSource;
using CalypsoHelper;

namespace JamStudio
{
    public class JamStudioGameplayScreen : GameplayScreen
    {
        /// <summary>
        /// Gameplay updates run through this manager, and only while the screen is Active (see
        /// ChildUpdate).
        /// </summary>
        UpdateManager updateManager = new UpdateManager();
        RecordingEditor recordingEditor = new RecordingEditor();
        /// <summary>
        /// Gradient texture stretched behind the opening banner in ChildDraw.
        /// </summary>
        Texture2D backTexture;

        public JamStudioGameplayScreen()
        {
        }

        protected override void ChildLoadContent(ScreenManager screenManager)
        {
            // Must load on full screen modal screen or things like backwards recording will be too slow.
            DrawManager.LoadContent(content, screenManager.GraphicsDevice);
            recordingEditor.ScreenManager = ScreenManager;
            recordingEditor.LoadContent(content);
            backTexture = content.Load<Texture2D>("gradient");
        }

        public override void UnloadContent()
        {
            // Recorder, PlaybackManager and the drummer are static, so they would keep this
            // session's recordings and character after the screen unloads unless they are reset
            // here.
            Recorder.Clear();
            PlaybackManager.Clear();
            DrawManager.drummer1 = null;
            base.UnloadContent();
        }

        protected override void ChildOnPause()
        {
            // A recording still in progress when the game pauses is stopped and merged, and delete
            // mode is exited, so neither mode is left running under the pause screen.
            if (CalypsoEngine.Recorder.IsRecording)
            {
                recordingEditor.StopRecordingAndMerge();
            }
            if (RecordingEditor.DeleteMode)
            {
                recordingEditor.ExitDeleteMode();
            }
        }

        /// <summary>
        /// Real time of the first ChildUpdate call; ChildDraw measures the banner's fade from it.
        /// </summary>
        TimeSpan firstActiveTime;
        bool firstActive = true;

        protected override void ChildUpdate(GameTime gameTime)
        {
            if (firstActive)
            {
                // TotalRealTime is used here and in ChildDraw, so the banner timing follows
                // wall-clock time rather than game time.
                firstActiveTime = gameTime.TotalRealTime;
                firstActive = false;
            }

            if (ScreenState == ScreenState.Active)
            {
                updateManager.Update(gameTime);
            }
        }

        protected override void ChildForceUpdate(GameTime gameTime)
        {
            // Playback, the drummer animation and the recording editor advance here on every call,
            // not only when the screen is Active as in ChildUpdate.
            PlaybackManager.Update(gameTime);
            if (DrawManager.drummer1 != null)
                DrawManager.drummer1.Update(gameTime);

            recordingEditor.Update();
            base.ChildForceUpdate(gameTime);
        }

        protected override void ChildHandleInput(InputState input)
        {
            recordingEditor.HandleInput(input, ControllingPlayer);

            // This is outside of normal flow but is quick enough and no need to call full RecordingEditor.HandleInput for this one.
            PlayerIndex playerIndex;
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex, true))
            {
                InputState.IsActive[(int)playerIndex] = true;
                Text.DisplayMessage(Functions.GetGamertag(playerIndex) + " has joined in!");
            }

            base.ChildHandleInput(input);
        }

        protected override void ChildDraw(GameTime gameTime)
        {
            graphicsDevice.Clear(Color.CornflowerBlue);
            DrawManager.Draw(gameTime);
            recordingEditor.Draw(ScreenManager.SpriteBatch, gameTime);

            // The banner is fully opaque for the first 1 s, fades between 1 s and 1.5 s, and stops
            // being drawn at 2 s.
            double timeToPauseInSec = 2;
            double timeToBeginFadeInSec = 1;
            double endTimeInSec = 1.5;
            double elapsedTimeInSec = gameTime.TotalRealTime.TotalSeconds - firstActiveTime.TotalSeconds;
            if (elapsedTimeInSec < timeToPauseInSec)
            {
                SpriteBatch sb = ScreenManager.SpriteBatch;
                sb.Begin();

                Vector2 stringDims = ScreenManager.Font.MeasureString("START JAMMING!");
                Vector2 origin = stringDims / 2;
                float textScale = 2f;
                float alpha;
                Color color;
                const int buffer = 32;
                if (elapsedTimeInSec < timeToBeginFadeInSec)
                {
                    alpha = 1;
                    color = Color.White;
                }
                else
                {
                    // Linear fade from 1 to 0 across the 0.5 s window. Example: at 1.25 s, alpha =
                    // 1 - 0.25 / 0.5 = 0.5, and it reaches 0 at 1.5 s.
                    alpha = (float)(1d - (elapsedTimeInSec - timeToBeginFadeInSec) / (endTimeInSec - timeToBeginFadeInSec));
                    color = new Color(1, 1, 1, alpha);
                }
                // Backdrop box centred on the screen that covers the text at 2x scale plus 32
                // pixels on each side. Example: text measuring 200x40 gives a 464x144 box whose
                // left edge is CenterX - 232.
                Rectangle rect = new Rectangle((int)(Functions.CenterX - textScale * origin.X - buffer), (int)(Functions.CenterY - textScale * origin.Y - buffer), (int)(textScale * stringDims.X + 2 * buffer), (int)(textScale * stringDims.Y + 2 * buffer));
                // The backdrop follows the text's fade at 75% of its alpha byte, so it is always a
                // little more transparent than the text.
                DrawFunctions.Draw(sb, backTexture, rect, new Color(color, (byte)(color.A * 0.75)));
                DrawFunctions.DrawString(
                    ScreenManager.SpriteBatch,
                    ScreenManager.Font,
                    "START JAMMING!",
                    new Vector2(Functions.CenterX, Functions.CenterY),
                    color,
                    0f,
                    origin,
                    textScale,
                    SpriteEffects.None,
                    0);

                sb.End();
            }
        }
    }
}
