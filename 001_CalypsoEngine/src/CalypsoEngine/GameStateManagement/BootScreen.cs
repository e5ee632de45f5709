/*
 * Runs the game's boot sequence in two stages: a company logo that fades out, then the game logo
 * with a shimmering "Press Start" prompt. A button press on the second stage records the lead
 * controller, makes sure a profile is signed in, then asks FileManager for a storage device. After
 * that it loads or creates the settings and adds the main menu or the supplied follow-up action.
 * The Guide sign-in dialog cannot be waited on, so Update polls three flags each frame to move
 * through sign-in and the no-save confirmation. Message box accept and cancel handlers feed back
 * into that same flow.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
#endregion

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// The boot screen is shown right after the launch screen.  
    /// It displays the company logo and then the game logo, and prompts the player to press the start button.  
    /// Once it receives input from the player, it loads the main menu screen.
    /// </summary>
    public class BootScreen : GameScreen
    {
        #region Delegates
        /// <summary>
        /// Signature of the callback run in place of opening the main menu once booting finishes.
        /// </summary>
        public delegate void Method();
        #endregion
        #region Fields
        /// <summary>
        /// When null, ProceedToMainMenu adds ScreenManager.MainMenuType instead of calling this.
        /// </summary>
        Method onFinish;
        TimeSpan startTime;
        Texture2D companyLogoTexture;
        Texture2D gameLogoTexture;
        string gameLogoFileName;
        private float screenTransparency = 1.0f;
        /// <summary>
        /// Shared by all boot screens, so a value set before construction is kept; only a zero
        /// value is replaced.
        /// </summary>
        public static float PressStartYOffset;
        /// <summary>
        /// Set when sign-in is needed but the Guide is already open; Update shows sign-in once the
        /// Guide closes.
        /// </summary>
        bool waitingToSignIn = false;
        /// <summary>
        /// Set after Guide.ShowSignIn; Update checks the sign-in state as soon as the Guide is no
        /// longer visible.
        /// </summary>
        bool awaitingSignInResult = false;
        /// <summary>
        /// True while the no-save confirmation box is open, so Update does not stack another one
        /// each frame.
        /// </summary>
        bool confirmationUp = false;
        /// <summary>
        /// 0 shows the company logo and 1 shows the game logo with the prompt; AdvanceScreen only
        /// ever raises it once.
        /// </summary>
        int screenCount = 0;
        #endregion
        #region Initialization
        /// <summary>
        /// Constructor initializes BootScreen object
        /// </summary>
        public BootScreen(string gameLogoFileName) : this(gameLogoFileName, null)
        {
        }

        public BootScreen(string gameLogoFileName, Method onFinish)
        {
            this.gameLogoFileName = gameLogoFileName;
            this.onFinish = onFinish;

            // Defaults the prompt to 10% of screen height below center if nothing set it earlier.
            if (PressStartYOffset == 0)
            {
                PressStartYOffset = Functions.PercentOfHeight(0.1);
            }


            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);
        }


        /// <summary>
        /// Load graphics content for the boot screen.
        /// </summary>
        public override void LoadContent()
        {
            // The company logo path is fixed, while the game logo comes from the constructor
            // argument.
            companyLogoTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/companyLogo");
            gameLogoTexture = ScreenManager.Game.Content.Load<Texture2D>(this.gameLogoFileName);

            base.LoadContent();
        }
        #endregion
        #region Handle Input

        /// <summary>
        /// Asks the player to confirm continuing without a signed-in profile.
        /// </summary>
        private void ConfirmNoSignIn()
        {
            string message = "No progress can be saved without a profile signed in.  \nAre you sure you want to continue without saving?";

            // Create the messagebox.
            MessageBoxScreen confirmNoSaveMessageBox = new MessageBoxScreen(message);

            // Hook up its event handlers.
            confirmNoSaveMessageBox.Accepted += ConfirmNoSaveMessageBoxAccepted;
            confirmNoSaveMessageBox.Cancelled += ConfirmNoSaveMessageBoxCancelled;

            // Add it to the screen.
            ScreenManager.AddScreen(confirmNoSaveMessageBox, ControllingPlayer);

            // Update reads this before calling ConfirmNoSignIn again.
            this.confirmationUp = true;
        }

        private void ConfirmNoSaveMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Accepting means playing without a profile, so booting continues even though sign-in
            // failed.
            GameConstants.IsSignedIn = false;

            ProceedToMainMenu();
        }

        private void ConfirmNoSaveMessageBoxCancelled(object sender, PlayerIndexEventArgs e)
        {
            // Re-shows sign-in straight away if the Guide is free; otherwise it is deferred to
            // Update through waitingToSignIn.
            if (!Guide.IsVisible)
            {
                Guide.ShowSignIn(1, false);
                awaitingSignInResult = true;
                confirmationUp = false;
            }
            else
            {
                waitingToSignIn = true;
                awaitingSignInResult = false;
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Example: at delta 5.25 s the logo alpha is 1 - 0.25 = 0.75, and at 6 s the screen
            // advances on its own. Once screenCount is 1 this timing block is skipped.
            TimeSpan delta = gameTime.TotalGameTime - startTime;
            if (screenCount == 0)
            {
                if (delta.TotalSeconds >= 6)
                {
                    // With screenCount at 0, AdvanceScreen only moves to the second stage, so the
                    // player index passed here is not used.
                    AdvanceScreen(PlayerIndex.One);
                }
                else if(delta.TotalSeconds >= 5)
                {
                    screenTransparency = 1.0f - (float)(delta.TotalSeconds - 5);
                }
            }
            if (waitingToSignIn && !Guide.IsVisible)
            {
                Guide.ShowSignIn(1, false);
                waitingToSignIn = false;
                awaitingSignInResult = true;
            }

            // Only acts after the Guide closes. A signed-in lead controller moves on to storage
            // selection; otherwise the confirmation box is shown once.
            if (awaitingSignInResult)
            {
                if (!Guide.IsVisible)
                {
                    if (GameConstants.IsSignedIn)
                    {
                        if (Functions.CheckIfSignedIn(GameConstants.leadController))
                        {
                            SetStorageDevice();
                            awaitingSignInResult = false;
                        }
                        else if (!confirmationUp)
                        {
                            ConfirmNoSignIn();
                        }
                    }
                    else if(!confirmationUp)
                    {
                        ConfirmNoSignIn();
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Accepting the corruption prompt replaces the file with the in-memory settings.
        /// </summary>
        private void ConfirmOverwriteAccepted(object sender, PlayerIndexEventArgs e)
        {
            Settings.Instance.Save();
        }

        /// <summary>
        /// Declining leaves the file as it is and turns autosave off.
        /// </summary>
        private void TurnOffAutoSave(object sender, PlayerIndexEventArgs e)
        {
            Settings.Instance.autosave = false;
        }
        private void CorruptedFileNotification()
        {
            string message = "Your settings file appears to be corrupted.  \nWould you like to overwrite it with a new settings file?";

            // Create the messagebox.
            MessageBoxScreen corruptedFileMessageBox = new MessageBoxScreen(message);

            // Hook up its event handlers.
            corruptedFileMessageBox.Accepted += ConfirmOverwriteAccepted;
            corruptedFileMessageBox.Cancelled += TurnOffAutoSave;

            // Add it to the screen.
            ScreenManager.AddScreen(corruptedFileMessageBox, ControllingPlayer);

        }
        /// <summary>
        /// Adapts ProceedToMainMenu to the message box event signature.
        /// </summary>
        private void ProceedToMainMenu(object sender, PlayerIndexEventArgs e)
        {
            ProceedToMainMenu();
        }

        private void ProceedToMainMenu()
        {
            // Any non-trial run is recorded as a purchase on GameConstants.
            if (!Guide.IsTrialMode)
            {
                GameConstants.Instance().PurchaseDetected = true;
            }
            ExitScreen();
            // Starts true so that only a failed Load shows the corruption prompt. A missing file
            // is created with Save, and with no storage device autosave is disabled.
            bool settingsLoad = true;
            if (FileManager.StorageDeviceSelected)
            {
                if (FileManager.FileExists(Settings.FileName))
                {
                    settingsLoad = Settings.Instance.Load();
                }
                else
                {
                    Settings.Instance.Save();
                }
            }
            else
            {
                Settings.Instance.autosave = false;
            }
            //Go to Main Menu on boot, unless otherwise specified
            if (onFinish == null)
            {
                ScreenManager.AddScreen(ScreenManager.MainMenuType, ControllingPlayer);
            }
            else
            {
                onFinish();
            }
            // The corruption box is added after the next screen, so it comes later in the screen
            // manager's list than the menu.
            if (!settingsLoad)
            {
                CorruptedFileNotification();
            }
            GameConstants.Instance().Booted = true;
        }

        private void OnStorageDeviceResult(StorageDevice storageDevice)
        {
            // A null result is treated as the player declining to pick a device. Accepting
            // continues without storage and cancelling reopens the device selector.
            if (storageDevice == null)
            {
                
                // If no storage device was selected, prompt the user to continue anyway.
                string message = "No storage device selected.  \nAre you sure you want to continue without saving?";

                // Create the messagebox.
                MessageBoxScreen noDeviceMessageBox = new MessageBoxScreen(message);

                // Hook up its event handlers.
                noDeviceMessageBox.Accepted += ProceedToMainMenu;
                noDeviceMessageBox.Cancelled += SetStorageDevice;

                // Add it to the screen.
                ScreenManager.AddScreen(noDeviceMessageBox, ControllingPlayer);
            }
            else if (storageDevice.FreeSpace < GameConstants.Instance().MinStorageBytes)
            {
                // If the disk space is not sufficient, prompt the user about that too.
                string message = "This storage device may not have enough space to\n" +
                                 "save your game.  Are you sure you want to continue?";

                // Create the messagebox.
                MessageBoxScreen overwriteMessageBox = new MessageBoxScreen(message);

                // Hook up its event handlers.
                overwriteMessageBox.Accepted += ProceedToMainMenu;
                overwriteMessageBox.Cancelled += SetStorageDevice;

                // Add it to the screen.
                ScreenManager.AddScreen(overwriteMessageBox, ControllingPlayer);
            }
            else
            {
                ProceedToMainMenu();
            }
        }
        /// <summary>
        /// Adapts SetStorageDevice to the message box event signature, so cancelling a storage
        /// prompt asks again.
        /// </summary>
        private void SetStorageDevice(object sender, PlayerIndexEventArgs e)
        {
            SetStorageDevice();
        }
        private void SetStorageDevice()
        {
            // OnStorageDeviceResult receives the chosen device, or null.
            FileManager.SetStorageDevice(OnStorageDeviceResult, false, true);
        }

        /// <summary>
        /// The first call only advances from the company logo. Later calls make the pressing
        /// controller the lead controller, then start sign-in or go straight to storage selection
        /// if already signed in.
        /// </summary>
        private void AdvanceScreen(PlayerIndex playerIndex)
        {
            if (screenCount == 0)
            {
                screenCount++;
            }
            else
            {
                GameConstants.leadController = playerIndex;
                bool signIn = Functions.CheckIfSignedIn(playerIndex);
                if (!signIn)
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowSignIn(1, false);
                        awaitingSignInResult = true;
                    }
                    else
                    {
                        // The Guide is busy, so the sign-in is left for Update to show once it
                        // closes.
                        waitingToSignIn = true;
                    }
                }
                else
                {
                    SetStorageDevice();
                }
            }
        }
        /// <summary>
        /// Handles input for the boot screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Check if we have any control pad input on the active controllers
            PlayerIndex playerIndex;
            // The logo stage accepts only menu-select or Start, while the prompt stage reacts to
            // any button.
            if (screenCount == 0)
            {
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex) ||
                    input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
                {
                    AdvanceScreen(playerIndex);
                }
            }
            else if (input.IsAnyButtonPressed(ControllingPlayer, out playerIndex))
            {
                AdvanceScreen(playerIndex);
            }
            base.HandleInput(input);
        }

        #endregion

        #region Draw
        private void DrawScreenTwo(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // The game logo sits 5% of the actual screen height above center, leaving room for the
            // prompt below.
            DrawFunctions.DrawCentered(spriteBatch, gameLogoTexture, new Vector2(Functions.CenterX, Functions.CenterY - Functions.PercentOfActualHeight(.05)));
            Color color = Functions.Shimmer(gameTime);
            // Drawn first in black at a slightly larger scale, then again in the shimmer color at
            // 1.50, so the dark copy shows as an edge around the text.
            DrawFunctions.DrawStringCentered(spriteBatch, font, "Press Start", new Vector2(Functions.CenterX, Functions.CenterY + PressStartYOffset), Color.Black, 1.55f);
            DrawFunctions.DrawStringCentered(spriteBatch, font, "Press Start", new Vector2(Functions.CenterX, Functions.CenterY + PressStartYOffset), color, 1.50f);
        }

        /// <summary>
        /// Draws the boot screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            if (screenCount == 0)
            {
                // Subtracts half the texture size because DrawFunctions.Draw positions by the
                // top-left corner. screenTransparency sets the tint's alpha for the fade.
                Vector2 logoPosition = new Vector2(Functions.CenterX - companyLogoTexture.Width / 2, Functions.CenterY - companyLogoTexture.Height / 2);
                DrawFunctions.Draw(spriteBatch, companyLogoTexture, logoPosition, Functions.Color(Color.White, screenTransparency));
            }
            else
            {
                DrawScreenTwo(gameTime);
            }
            spriteBatch.End();
            // If the screen is in the process of transitioning on or off,
            // fade it in or out:
            base.Draw(gameTime);
            // Only while a transition is in progress, fading the whole back buffer by the inverse
            // of TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }



        #endregion
    }
}
