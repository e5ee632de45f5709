/*
 * Lets the player choose which drummer performs by scrolling through three characters left and
 * right, then stores the choice in JamStudio.DrawManager.drummer1 when the player confirms.
 * HandleInput only reacts while no slide is running: it changes selectedCharacter and sets a
 * direction. Update then stamps the slide's start time on the next frame and returns to Idle once
 * the slide has lasted transitionDuration. Draw uses the same progress to slide the row of
 * characters, with the selected one in white and named and its neighbours tinted gray. The HUD is
 * switched off when this screen is built and switched back on when a choice is made.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
using GameStateManagement;
using CalypsoEngine;

namespace JamStudioScreen
{
    class CharacterSelectScreen : GameScreen
    {
        /// <summary>
        /// When a non-zero hide time is passed in, Draw renders nothing for that many seconds,
        /// counted from its first call; HandleInput does not check this flag.
        /// </summary>
        private bool hide = false;
        private double hideLength;
        private TimeSpan hideStart;

		/// <summary>
		/// The enum values double as indexes into drummerList, so they must stay in the same order
		/// as the Add calls in LoadContent; the casts to DrummerCharacterAvatar rely on index 2
		/// holding the avatar.
		/// </summary>
		private enum Drummers {Dave, Riley, Avatar};
		/// <summary>
		/// Starts on the middle character, Riley at index 1, so both neighbours are visible at
		/// first.
		/// </summary>
		private int selectedCharacter = (int)Drummers.Riley;
		/// <summary>
		/// Horizontal distance between neighbouring characters, and also the full distance a
		/// character travels during one slide.
		/// </summary>
		private int drummerSpacing = Functions.PercentOfWidth(0.45);
        List<JamStudio.DrummerCharacter> drummerList = new List<JamStudio.DrummerCharacter>();

        TransitionState transitionState = TransitionState.Idle;

        private enum TransitionState
        {
            Idle, Left, Right // Idle must ALWAYS be first! (0 in the array)
        }

        /// <summary>
        /// A slide lasts 250 milliseconds.
        /// </summary>
        TimeSpan transitionDuration = new TimeSpan(0, 0, 0, 0, 250);
        /// <summary>
        /// TimeSpan.Zero means the current slide has not been stamped yet.
        /// </summary>
        TimeSpan transitionStartTime = TimeSpan.Zero;





        public CharacterSelectScreen()
            : this(0.0f)
        {
        }

        public CharacterSelectScreen(double hideTime)
        {
            hideLength = hideTime;
            if (hideTime != 0f)
            {
                hide = true;
            }
            JamStudio.PlaybackEditor.DrawHUD = false;
        }

        public override void LoadContent()
        {
            JamStudio.DrummerCharacter d1 = new JamStudio.DrummerCharacter2D("Dave", "Drummer1", 4, new Vector2(280f, 30f), new Vector2(120f, 230f), new Vector2(420f, 320f));
            JamStudio.DrummerCharacter d2 = new JamStudio.DrummerCharacter2D("Riley", "Drummer2", 4, new Vector2(300f, 20f), new Vector2(120f, 180f), new Vector2(420f, 290f));
            JamStudio.DrummerCharacter d3 = new JamStudio.DrummerCharacterAvatar("Drummer1", ScreenManager.Game.GraphicsDevice);


            drummerList.Add(d1);
            drummerList.Add(d2);
            drummerList.Add(d3);

            // The two 2D characters load fully here. The avatar loads only its sprite content now;
            // its avatar content loads on the thread started below.
            d1.LoadContent(ScreenManager.Game.Content);
            d2.LoadContent(ScreenManager.Game.Content);
            ((JamStudio.DrummerCharacterAvatar)d3).LoadSpriteContent(ScreenManager.Game.Content);

            // The thread is started and not joined, so LoadContent returns before the avatar
            // content has finished loading.
            System.Threading.Thread load_thread =
            new System.Threading.Thread(new System.Threading.ThreadStart(LoadContentAvatarThread));
            load_thread.Start();
        }

        private void LoadContentAvatarThread()
        {
            ((JamStudio.DrummerCharacterAvatar)drummerList[(int)Drummers.Avatar]).LoadAvatarContent(ScreenManager.Game.Content);
        }

        public override void HandleInput(InputState input)
        {
			PlayerIndex player;
            // Input is ignored while a slide runs, so each press moves the selection by at most
            // one and cannot start a second slide midway.
            if (transitionState == TransitionState.Idle)
            {
                if (input.IsMenuUp(ControllingPlayer) || input.IsLeftNewPress(ControllingPlayer, out player))
                {
                    // At either end of the list nothing happens and no slide starts.
                    if (selectedCharacter > 0)
                    {
                        selectedCharacter--;
                        transitionState = TransitionState.Left;
                    }
                }
                else if (input.IsMenuDown(ControllingPlayer) || input.IsRightNewPress(ControllingPlayer, out player))
                {
                    if (selectedCharacter < drummerList.Count - 1)
                    {
                        selectedCharacter++;
                        transitionState = TransitionState.Right;
                    }
                }

                // Select or pause both confirm the current character. The chosen instance becomes
                // drummer1 and has its positions recalculated before the HUD is turned back on.
                if (input.IsMenuSelect(ControllingPlayer, out player) || input.IsPauseGame(ControllingPlayer))
                {
                    ExitScreen();
                    JamStudio.DrawManager.drummer1 = drummerList[selectedCharacter];
                    JamStudio.DrawManager.drummer1.CalculatePositions();
                    JamStudio.PlaybackEditor.DrawHUD = true;
                }

                // The left shoulder toggles the avatar between a random avatar and the user's own,
                // whichever character is currently selected.
                if (input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer, out player))
                {
                    if (!((JamStudio.DrummerCharacterAvatar)drummerList[(int)Drummers.Avatar]).IsRandomized)
                    {
                        ((JamStudio.DrummerCharacterAvatar)drummerList[(int)Drummers.Avatar]).LoadRandomAvatar();
                    }
                    else
                    {
                        ((JamStudio.DrummerCharacterAvatar)drummerList[(int)Drummers.Avatar]).LoadUserAvatar();
                    }
                }
            }
        }

        private double PercentOfTransition(GameTime gameTime)
        {
            // Returns 0 until Update has stamped the start time, so on the frame that input
            // arrives Draw places the new selection a full drummerSpacing away from centre.
            if (transitionStartTime != TimeSpan.Zero)
            {
                // Uses real time rather than game time; for example, 125 ms into a 250 ms slide
                // gives 0.5.
                return (gameTime.TotalRealTime - transitionStartTime).TotalSeconds / transitionDuration.TotalSeconds;
            }
            else
            {
                return 0;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            if (transitionState != TransitionState.Idle)
            {
                // HandleInput has no GameTime, so the start of the slide is stamped here on the
                // next Update.
                if (transitionStartTime == TimeSpan.Zero)
                {
                    transitionStartTime = gameTime.TotalRealTime;
                }
                else if (PercentOfTransition(gameTime) >= 1.0d)
                {
                    // Resetting the start time to zero lets the next slide be stamped afresh.
                    transitionState = TransitionState.Idle;
                    transitionStartTime = TimeSpan.Zero;
                }
            }

            if (!coveredByOtherScreen)
            {
                // Only the selected character is animated, and only while no other screen covers
                // this one.
                drummerList[selectedCharacter].Update(gameTime);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            if (hide)
            {
                // hideStart is taken on the first Draw, so this compares against the time since
                // this screen first drew.
                if (hideStart == TimeSpan.Zero)
                {
                    hideStart = gameTime.TotalRealTime;
                }
                double elapsedTime = gameTime.TotalRealTime.TotalSeconds - hideStart.TotalSeconds;
                if (elapsedTime < hideLength)
                {
                    // don't even draw this menu screen, so it doesn't cover the help screen.
                }
                else
                {
                    hide = false;
                    return; // this is here so we don't draw this screen for the 1frame that the timeout elapses.
                }
            }
            else
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                spriteBatch.Begin();
                Vector2 position = new Vector2(Functions.CenterX - Functions.PercentOfWidth(0.28), Functions.PercentOfHeight(0.12));

				DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Choose your drummer", position, Color.White);

				// The avatar hint names what LB would do next: while the avatar is random it
				// offers the user's own, otherwise a random one.
				if (selectedCharacter == (int)Drummers.Avatar)
				{
					position = new Vector2(Functions.PercentOfActualWidth(0.25), Functions.PercentOfHeight(0.85));
					string avatarString;
					if (((JamStudio.DrummerCharacterAvatar)drummerList[(int)Drummers.Avatar]).IsRandomized)
					{
						avatarString = "Press LB/foot pedal to use your Avatar.";
					}
					else
					{
						avatarString = "Press LB/foot pedal to use a random Avatar.";
					}

					DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, avatarString, position, Color.White);
				}

                // A fully opaque gray tint applied to unselected characters.
                Color transparent = new Color(96, 96, 96, 255);
                float scale = 2.0f;
                int index;
                int offset = 0;

                // The offset shrinks from drummerSpacing to 0 over the slide. For example, with
                // drummerSpacing 576, halfway through a Right slide the offset is -288, so the new
                // selection is drawn at DefaultX + 288 and moves left toward DefaultX; a Left
                // slide mirrors this.
                if (transitionState != TransitionState.Idle)
                {
                    offset = (int)((1.0 - PercentOfTransition(gameTime)) * drummerSpacing);

                    if (transitionState == TransitionState.Right)
                    {
                        offset *= -1;
                    }
                }

                drummerList[selectedCharacter].PositionX = (int)JamStudio.DrummerCharacter.DefaultX - offset;

                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, drummerList[selectedCharacter].Name,
                   new Vector2(
                       drummerList[selectedCharacter].Position.X + Functions.PercentOfWidth(0.05),
                       drummerList[selectedCharacter].Position.Y + Functions.PercentOfHeight(0.1)),
                       Color.White, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);

                drummerList[selectedCharacter].Color = Color.White;
                drummerList[selectedCharacter].Draw(spriteBatch);

                // Neighbours are placed relative to the selected character's current X, so they
                // slide along with it.
                index = selectedCharacter - 1;
                if (index >= 0)
                {
                    drummerList[index].PositionX = (int)drummerList[selectedCharacter].Position.X - drummerSpacing;
                    drummerList[index].Color = transparent;
                    drummerList[index].Draw(spriteBatch);
                }

                index = selectedCharacter + 1;
                if (index < drummerList.Count)
                {
                    drummerList[index].PositionX = (int)drummerList[selectedCharacter].Position.X + drummerSpacing;
                    drummerList[index].Color = transparent;
                    drummerList[index].Draw(spriteBatch);
                }

                // During a Left slide, the character two places right of the selection is still
                // sliding off, so it gets one more slot; index is already selectedCharacter + 1 at
                // this point.
                if (transitionState == TransitionState.Left)
                {
                    index = index + 1;
                    if (index < drummerList.Count)
                    {
                        drummerList[index].PositionX = (int)drummerList[selectedCharacter].Position.X + 2 * drummerSpacing;
                        drummerList[index].Color = transparent;
                        drummerList[index].Draw(spriteBatch);
                    }
                }
                else if (transitionState == TransitionState.Right)
                {
                    // During a Right slide, the character two places left of the selection is
                    // drawn sliding off the left side.
                    index = selectedCharacter - 2;
                    if (index >= 0)
                    {
                        drummerList[index].PositionX = (int)drummerList[selectedCharacter].Position.X - 2 * drummerSpacing;
                        drummerList[index].Color = transparent;
                        drummerList[index].Draw(spriteBatch);
                    }
                }
                
                spriteBatch.End();
                base.Draw(gameTime);
            }
        }
    }
}
