/*
 * Plays one video across the full screen width and closes itself when playback stops or the player
 * cancels or pauses. The video is loaded through a ContentManager owned by this screen, so
 * UnloadContent releases it with the screen instead of leaving it in the game's shared content.
 * Playback starts on the first Update, after the main menu music is paused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using CalypsoHelper;
using Microsoft.Xna.Framework.Content;

namespace CalypsoEngine.GameStateManagement
{
    public class VideoPlayerScreen : GameScreen
    {
        private string videoName;
        private Video video;
        private VideoPlayer videoPlayer = new VideoPlayer();

        private bool started = false;

        ContentManager localContentManager;

        public VideoPlayerScreen(string videoName)
        {
            this.videoName = videoName;
        }

        public override void LoadContent()
        {
            // A private manager rooted at Content lets Unload free just this video.
            localContentManager = new ContentManager(ScreenManager.Game.Services);
            localContentManager.RootDirectory = "Content";
            video = localContentManager.Load<Video>(videoName);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            localContentManager.Unload();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!started)
            {
                // Any failure to start is swallowed and not retried; the player then never reaches
                // Playing, so Draw shows nothing, and the screen exits once the player reports
                // Stopped.
                try
                {
                    MainMenuScreen.PauseMusic();
                    videoPlayer.Play(video);
                }
                catch (Exception)
                {
                    started = true;
                }

                started = true;
            }

            // Also catches the natural end of the video.
            if (videoPlayer.State == MediaState.Stopped)
            {
                ExitScreen();
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(InputState input)
        {
            // Skip the video if the user cancels it out
            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex) ||
                input.IsPauseGame(ControllingPlayer))
            {
                videoPlayer.Stop();
                ExitScreen();
            }
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            if (videoPlayer.State == MediaState.Playing)
            {
                ScreenManager.GraphicsDevice.Clear(Color.Black);
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                spriteBatch.Begin();
                // The scale is screen width over video width, so a 640-wide video on a 1280-wide
                // screen is drawn at 2×, centered over the black clear.
                DrawFunctions.DrawCentered(spriteBatch, videoPlayer.GetTexture(),
                    new Vector2(GameConstants.Instance().ActualScreenWidth / 2, GameConstants.Instance().ActualScreenHeight / 2),
                    Color.White, GameConstants.Instance().ActualScreenWidth / (float)video.Width);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }
    }
}
