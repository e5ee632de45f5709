/*
 * Shows a four-slot controller selection overlay in which each pad joins with A, leaves with B and
 * confirms with Start. The constructor turns on every entry of InputState.IsActive so all pads can
 * be read while the screen is up. The actual choices go into a separate activatedControllers
 * array, which can start from the previous selection. HandleInput updates that array and refreshes
 * each pad's reported type, and Draw lays out a two-by-two grid, reading both arrays through
 * DrawPlayerStatus. Start on an activated pad hands the array to InputState.IsActive and closes
 * the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    public class ControllerSelectScreen : GameScreen
    {
        /// <summary>
        /// When set, every slot draws a fixed mock-up instead of the real pad state: drums on slots
        /// One, Two and Four, and a gamepad on slot Three.
        /// </summary>
        public static bool DrawFakeDrums = false;
        /// <summary>
        /// When true, A activates a pad only if its signed-in profile is missing, is a guest, or
        /// allows online sessions; any other profile gets a notification instead.
        /// </summary>
        public bool GoldOnly;

        private Texture2D background;
        private Texture2D controllerTexture;
        private Texture2D RBdrumTexture;
        private Texture2D GHdrumTexture;
        private Texture2D AbuttonTexture;

        /// <summary>
        /// White at half alpha, used as the tint for every pad and drum icon drawn behind a slot's
        /// text.
        /// </summary>
        private static Color halfTransparent = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        /// <summary>
        /// Per-pad selection indexed by PlayerIndex; on Start this array object itself is assigned
        /// to InputState.IsActive, not a copy of it.
        /// </summary>
        private bool[] activatedControllers;
        /// <summary>
        /// Last reported type of each pad, written in HandleInput and read only by
        /// DrawPlayerStatus, so it keeps its default value until the first input pass.
        /// </summary>
        private GamePadType[] gamePadTypes;

        /// <summary>
        /// True when at least one slot is activated; Draw uses it to decide whether to show the
        /// Start prompt.
        /// </summary>
        private bool AControllerIsActivated
        {
            get
            {
                for (int i = 0; i < activatedControllers.Length; i++)
                {
                    if (activatedControllers[i])
                        return true;
                }
                return false;
            }
        }

        public ControllerSelectScreen() : this(false) { }
        public ControllerSelectScreen(bool existingDefault) : this(existingDefault, false) { }
        public ControllerSelectScreen(bool existingDefault, bool goldOnly)
        {
            this.GoldOnly = goldOnly;

            activatedControllers = new bool[4];
            gamePadTypes = new GamePadType[4];

            if (existingDefault)
            {
                // Keeps the earlier selection as the starting state, then opens all four pads for
                // input while the player chooses.
                InputState.IsActive.CopyTo(activatedControllers, 0);

                for (int i = 0; i < 4; i++)
                    InputState.IsActive[i] = true;
            }
            else
            {
                // Fresh selection: every pad can be read, but none starts activated.
                for (int i = 0; i < 4; i++)
                {
                    InputState.IsActive[i] = true;
                    activatedControllers[i] = false;
                }
            }
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            background = ScreenManager.Game.Content.Load<Texture2D>("gradient");

            controllerTexture = content.Load<Texture2D>("Textures/ControllerIcons/Controller");
            RBdrumTexture = content.Load<Texture2D>("Textures/ControllerIcons/RBDrums");
            GHdrumTexture = content.Load<Texture2D>("Textures/ControllerIcons/GHDrums");
            AbuttonTexture = content.Load<Texture2D>("Textures/Buttons/AButton");

            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            for (int i = 0; i < 4; i++)
            {
                PlayerIndex playerIndex;

                // The loop index already fixes which pad is tested, so the out value is not used
                // afterwards.
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)i, out playerIndex))
                {
                    if (GoldOnly == false)
                    {
                        activatedControllers[i] = true;
                    }
                    else
                    {
                        SignedInGamer sig = Functions.SignedInGamerAt((PlayerIndex)i);
                        
                        // A missing profile or a guest passes; only a signed-in non-guest profile
                        // without online-session privileges is refused.
                        if( (sig == null) || (sig.IsGuest == true) || (sig.Privileges.AllowOnlineSessions == true) )
                        {
                            activatedControllers[i] = true;
                        }
                        else
                        {
                            string gamertag = Functions.GetGamertag((PlayerIndex)i);
                            // PlayerIndex names its values One to Four, so pad index 0 appears in
                            // the message as Controller One.
                            ScreenManager.AddNotificationBox(gamertag + " does not have an Xbox LIVE Gold membership." + "\n\n" + "You must sign " + gamertag + " out of Controller " + ((PlayerIndex)i).ToString() + " to use" + "\n" + "Controller " + ((PlayerIndex)i).ToString() + ".");
                        }
                    }
                }

                if (input.IsNewButtonPress(Buttons.B, (PlayerIndex)i, out playerIndex))
                {
                    activatedControllers[i] = false;
                }

                // Start is checked after A and B for the same pad, so pressing A and Start on one
                // pad in the same frame activates it and exits at once.
                if (input.IsNewButtonPress(Buttons.Start, (PlayerIndex)i, out playerIndex))
                {
                    // Start from a pad that is not activated is ignored, so the pad that confirms
                    // is always itself active in the handed-over array.
                    if (activatedControllers[i])
                    {
                        InputState.IsActive = activatedControllers;
                        ExitScreen();
                    }
                }

                // The pad type is refreshed on every pass, including the pass in which Start was
                // handled.
                gamePadTypes[i] = GamePad.GetCapabilities((PlayerIndex)i).GamePadType;
            }

            base.HandleInput(input);
        }

        /// <summary>
        /// Mock-up drawing: the icon and type label depend only on the slot index, not on what is
        /// plugged in. The A prompt appears for any inactive slot because connection is never
        /// checked here.
        /// </summary>
        private void DrawFakePlayerStatus(PlayerIndex playerIndex, Rectangle window, GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            string text;

            if ((int)playerIndex == 1)
            {
                Vector2 drumLocation = new Vector2(window.Center.X - GHdrumTexture.Width / 2, window.Center.Y - GHdrumTexture.Height / 2);

                DrawFunctions.Draw(spriteBatch, GHdrumTexture, drumLocation, halfTransparent);

                text = GamePadType.DrumKit.ToString();
            }
            else if ((int)playerIndex == 0 || (int)playerIndex == 3)
            {
                Vector2 drumLocation = new Vector2(window.Center.X - RBdrumTexture.Width / 2, window.Center.Y - RBdrumTexture.Height / 2);

                DrawFunctions.Draw(spriteBatch, RBdrumTexture, drumLocation, halfTransparent);

                text = GamePadType.DrumKit.ToString();
            }
            else
            {
                Vector2 controllerLocation = new Vector2(window.Center.X - (controllerTexture.Width / 2), window.Center.Y - (controllerTexture.Height / 2));

                DrawFunctions.Draw(spriteBatch, controllerTexture, controllerLocation, halfTransparent);

                text = GamePadType.GamePad.ToString();
            }

            Vector2 textLocation = new Vector2(window.X + Functions.PercentOfActualWidth(0.02), (float)window.Y);

            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, text, new Vector2(textLocation.X, textLocation.Y + (Functions.PercentOfActualHeight(0.12))), Color.White);
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, Functions.GetGamertag(playerIndex), textLocation, Color.White);

            textLocation.Y += Functions.PercentOfActualHeight(0.06);

            if (activatedControllers[(int)playerIndex])
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Activated", textLocation, Color.White);
            else
            {
                // Milliseconds is only the sub-second part of the game time, so the sine spans 0
                // to pi once per second. It gives 0.6 at 0 ms, about 0.88 at 250 ms and 1.0 at 500
                // ms, then falls back toward 0.6 before restarting.
                float shimmerVal = 0.6f + 0.4f * (float)Math.Sin((gameTime.TotalGameTime.Milliseconds / 1000.0) * Math.PI); //oscillate 0.6 -> 1.0
                Color shimmer = new Color(shimmerVal, shimmerVal, shimmerVal, 1.0f);

                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Press  A  to activate", textLocation, shimmer);
                // The A icon is placed at the measured width of "Press ", which puts it over the
                // double space in the prompt text.
                DrawFunctions.Draw(spriteBatch, AbuttonTexture, new Vector2(textLocation.X + ScreenManager.Font.MeasureString("Press ").X, textLocation.Y), shimmer);
            }
        }

        /// <summary>
        /// Draws one slot from live pad state unless DrawFakeDrums redirects it to the mock-up.
        /// </summary>
        private void DrawPlayerStatus(PlayerIndex playerIndex, Rectangle window, GameTime gameTime)
        {
            if (DrawFakeDrums)
            {
                DrawFakePlayerStatus(playerIndex, window, gameTime);
                return;
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            string text = gamePadTypes[(int)playerIndex].ToString();

            if (gamePadTypes[(int)playerIndex] == GamePadType.DrumKit)
            {
                // The shoulder button is read live at draw time: a drum kit shows the GH icon only
                // while its left shoulder is held, and the RB icon otherwise.
                if (GamePad.GetState(playerIndex).IsButtonDown(Buttons.LeftShoulder))
                {
                    Vector2 drumLocation = new Vector2(window.Center.X - GHdrumTexture.Width / 2, window.Center.Y - GHdrumTexture.Height / 2);

                    DrawFunctions.Draw(spriteBatch, GHdrumTexture, drumLocation, halfTransparent);
                }
                else
                {
                    Vector2 drumLocation = new Vector2(window.Center.X - RBdrumTexture.Width / 2, window.Center.Y - RBdrumTexture.Height / 2);

                    DrawFunctions.Draw(spriteBatch, RBdrumTexture, drumLocation, halfTransparent);
                }
            }
            else
            {
                GamePadCapabilities cap = GamePad.GetCapabilities(playerIndex);

                // A non-drum pad that is not connected gets no icon at all.
                if (cap.IsConnected)
                {
                    Vector2 controllerLocation = new Vector2(window.Center.X - (controllerTexture.Width / 2), window.Center.Y - (controllerTexture.Height / 2));

                    DrawFunctions.Draw(spriteBatch, controllerTexture, controllerLocation, halfTransparent);
                }
            }


            Vector2 textLocation = new Vector2(window.X + Functions.PercentOfActualWidth(0.02), (float)window.Y);

            // The type label is left out for Unknown, which covers the slots that have not
            // reported a type.
            if (gamePadTypes[(int)playerIndex] != GamePadType.Unknown)
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, text, new Vector2(textLocation.X, textLocation.Y + (Functions.PercentOfActualHeight(0.12))), Color.White);

            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, Functions.GetGamertag(playerIndex), textLocation, Color.White);

            textLocation.Y += Functions.PercentOfActualHeight(0.06);

            if (activatedControllers[(int)playerIndex])
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Activated", textLocation, Color.White);
            else
            {
                // An inactive slot shows the blinking A prompt only when its pad is connected;
                // otherwise it shows "Not connected".
                GamePadCapabilities cap = GamePad.GetCapabilities(playerIndex);

                if (cap.IsConnected)
                {
                    float shimmerVal = 0.6f + 0.4f * (float)Math.Sin((gameTime.TotalGameTime.Milliseconds / 1000.0) * Math.PI); //oscillate 0.6 -> 1.0
                    Color shimmer = new Color(shimmerVal, shimmerVal, shimmerVal, 1.0f);

                    DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Press  A  to activate", textLocation, shimmer);
                    DrawFunctions.Draw(spriteBatch, AbuttonTexture, new Vector2(textLocation.X + ScreenManager.Font.MeasureString("Press ").X, textLocation.Y), shimmer);
                }
                else
                {
                    DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Not connected", textLocation, Color.White);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            // Dark blue at alpha 196 of 255, applied to the gradient texture stretched over the
            // title-safe area.
            Color background_tint = new Color(0, 32, 64, 196);
            DrawFunctions.Draw(spriteBatch, background, Functions.TitleSafeRectangle, background_tint);

            // An origin at half the measured width centres the title on CenterX at 1.5x scale.
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Controller Select", new Vector2(Functions.CenterX, Functions.TitleSafeY),
                Color.White, 0, new Vector2(ScreenManager.Font.MeasureString("Controller Select").X / 2, 0), 1.5f, SpriteEffects.None, 0);

            // Each slot is 40% of the screen width by 35% of its height. The top row starts 10%
            // below the title-safe top; the left column uses TitleSafeX and the right column uses
            // CenterX.
            Rectangle window = new Rectangle(Functions.TitleSafeX, Functions.TitleSafeY + Functions.PercentOfHeight(0.10), Functions.PercentOfActualWidth(0.4), Functions.PercentOfActualHeight(0.35));

            DrawPlayerStatus(PlayerIndex.One, window, gameTime);
            window.X = Functions.CenterX;
            DrawPlayerStatus(PlayerIndex.Two, window, gameTime);

            window.X = Functions.TitleSafeX;
            // The second row starts 5% of the height below the vertical centre.
            window.Y = Functions.CenterY + Functions.PercentOfHeight(0.05);
            DrawPlayerStatus(PlayerIndex.Three, window, gameTime);
            window.X = Functions.CenterX;
            DrawPlayerStatus(PlayerIndex.Four, window, gameTime);

            if (AControllerIsActivated)
            {
                Vector2 centeredBottom = new Vector2(Functions.CenterX, Functions.PercentOfHeight(0.8));
                // The tint variable is reused for the shimmering colour of the Start prompt.
                background_tint = Functions.Shimmer(gameTime);

                // An origin at half the measured size centres the prompt on both axes, at 80% of
                // the screen height.
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "Press Start to continue", centeredBottom, background_tint, 0, ScreenManager.Font.MeasureString("Press Start to continue") / 2, 1.5f, SpriteEffects.None, 0);
            }
            
            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
