/*
 * Runs the startup sequence: a company logo that fades out, then the game logo with a shimmering
 * "Press Start" prompt, then sign-in of the controller that pressed, storage device selection,
 * settings load or creation, and the hand-off to the main menu or a supplied callback. The
 * screenCount field decides which of the two pictures is drawn and which input advances. Update,
 * HandleInput and the Guide and message box callbacks move the flow forward through the
 * waitingToSignIn, awaitingSignInResult and confirmationUp flags. Guide dialogs are not opened
 * while the Guide is already visible, so those requests are parked in a flag and retried on later
 * Updates.
 */
using System;



using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CalypsoHelper;

namespace GameStateManagement {
    public class BootScreen : GameScreen {

        public delegate void Method();
        /// <summary>
        /// When set, called in place of adding the main menu screen once booting is finished.
        /// </summary>
        Method onFinish;

        /// <summary>
        /// Stays at zero, so the elapsed time Update computes is the game's total real time and not
        /// the time since this screen was added.
        /// </summary>
        TimeSpan startTime = TimeSpan.FromSeconds(0);

        Texture2D companyLogoTexture;
        Texture2D gameLogoTexture;
        string gameLogoFileName;

        /// <summary>
        /// Shared by every BootScreen; the constructor fills in 10% of the screen height only while
        /// it is still 0, so a nonzero value set elsewhere is kept.
        /// </summary>
        public static float PressStartYOffset = 0f;


        /// <summary>
        /// Set when a sign-in prompt was wanted while the Guide was visible; Update opens it once
        /// the Guide closes.
        /// </summary>
        bool waitingToSignIn = false;
        /// <summary>
        /// Set once a sign-in prompt is open; Update checks the outcome after the Guide closes.
        /// </summary>
        bool awaitingSignInResult = false;

        /// <summary>
        /// Keeps Update from stacking a new "continue without saving" box every frame while no
        /// profile is signed in.
        /// </summary>
        bool confirmationUp = false;

        /// <summary>
        /// 0 shows the company logo, and any other value shows the game logo and Press Start;
        /// AdvanceScreen raises it only from 0 to 1.
        /// </summary>
        int screenCount = 0;

        public BootScreen(string gameLogoFileName)
            : this(gameLogoFileName, null) {
        }
        public BootScreen(string gameLogoFileName, Method onFinish) {
            this.gameLogoFileName = gameLogoFileName;
            this.onFinish = onFinish;
            if (PressStartYOffset == 0f) {
                PressStartYOffset = Functions.PercentOfHeight(.10);
            }

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent() {
            companyLogoTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/companyLogo");
            gameLogoTexture = ScreenManager.Game.Content.Load<Texture2D>(gameLogoFileName);
            base.LoadContent();
        }


        void ConfirmNoSignIn() {
            MessageBoxScreen screen = new MessageBoxScreen("No progress can be saved without a profile signed in.  \nAre you sure you want to continue without saving?");
            screen.Accepted += ConfirmNoSaveMessageBoxAccepted;
            screen.Cancelled += ConfirmNoSaveMessageBoxCancelled;
            ScreenManager.AddScreen(screen, ControllingPlayer);
            confirmationUp = true;
        }

        void ConfirmNoSaveMessageBoxAccepted(object sender, PlayerIndexEventArgs e) {
            GameConstants.IsSignedIn = false;
            ProceedToMainMenu();
        }

        /// <summary>
        /// Cancelling means the user wants to sign in after all, so the prompt is reopened now, or
        /// deferred to Update if the Guide is still showing.
        /// </summary>
        void ConfirmNoSaveMessageBoxCancelled(object sender, PlayerIndexEventArgs e) {
            if (!Guide.IsVisible) {
                Guide.ShowSignIn(1, false);
                awaitingSignInResult = true;
                confirmationUp = false;

            }
            else {
                waitingToSignIn = true;
                awaitingSignInResult = false;
            }
        }



        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {

            TimeSpan time = gameTime.TotalRealTime - startTime;

            //fade out logo
            if (screenCount == 0) {
                // Worked case: at 5.5 s the logo alpha is 1 - 0.5 = 0.5, and at 6 s AdvanceScreen
                // moves on to the second screen; PlayerIndex.One only matters past that screen.
                if (time.TotalSeconds >= 6) {
                    AdvanceScreen(PlayerIndex.One);
                }
                else if (time.TotalSeconds >= 5) {
                    screenTransparency = 1 - (float)(time.TotalSeconds - 5);
                }
            }

            // If we're waiting for the guide to not be visible...
            if (waitingToSignIn && !Guide.IsVisible) {
                Guide.ShowSignIn(1, false);
                waitingToSignIn = false;
                awaitingSignInResult = true;
            }

            // Only after the Guide has closed is the sign-in outcome known; a signed-in lead moves
            // on to storage selection, otherwise the user is asked to confirm playing without
            // saves.
            if (awaitingSignInResult && !Guide.IsVisible) {
                if (GameConstants.IsSignedIn && Functions.CheckIfSignedIn(GameConstants.leadController)) {
                    SetStorageDevice();
                    awaitingSignInResult = false;
                }
                else {
                    if (!confirmationUp)
                        ConfirmNoSignIn();
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        void ConfirmOverwriteAccepted(object sender, PlayerIndexEventArgs e) {
            Settings.Instance.Save();
        }

        void TurnOffAutoSave(object sender, PlayerIndexEventArgs e) {
            Settings.Instance.autosave = false;
        }

        private void CorruptedFileNotification() {
            string message = "Your settings file appears to be corrupted.  \nWould you like to overwrite it with a new settings file?";
            MessageBoxScreen screen = new MessageBoxScreen(message);
            screen.Accepted += ConfirmOverwriteAccepted;
            screen.Cancelled += TurnOffAutoSave;
            ScreenManager.AddScreen(screen, ControllingPlayer);
        }

        void ProceedToMainMenu(object sender, PlayerIndexEventArgs e) {
            ProceedToMainMenu();
        }

        /// <summary>
        /// Exits this screen, loads settings if a device and file exist or writes a new file if
        /// only the device exists, turns autosave off when there is no device, then opens the next
        /// screen.
        /// </summary>
        void ProceedToMainMenu() {
            if (!Guide.IsTrialMode) {
                GameConstants.Instance().PurchaseDetected = true;
            }
            ExitScreen();
            bool loadSuccess = true;

            if (FileManager.StorageDeviceSelected) {
                if (FileManager.FileExists(Settings.FileName)) {
                    loadSuccess = Settings.Instance.Load();
                }
                else {
                    Settings.Instance.Save();
                }
            }
            else {
                Settings.Instance.autosave = false;
            }
            if (onFinish == null) {
                ScreenManager.AddScreen(ScreenManager.MainMenuType, ControllingPlayer);
            }
            else
                onFinish();
            // Added after the next screen has been added, so the corrupted-file prompt comes later
            // in the screen list than the main menu or whatever onFinish adds.
            if (!loadSuccess) {
                CorruptedFileNotification();
            }
            GameConstants.Instance().Booted = true;

        }

        /*
         * 
         * Asyncronous methods for selecting a storage device
         */


        void OnStorageDeviceResult(StorageDevice storageDevice) {
            // With no device, accepting the box continues without saving and cancelling reopens
            // the device selector.
            if (storageDevice == null) {
                MessageBoxScreen screen = new MessageBoxScreen("No storage device selected.  \nAre you sure you want to continue without saving?");
                screen.Accepted += ProceedToMainMenu;
                screen.Cancelled += SetStorageDevice;
                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
            else {
                ProceedToMainMenu();
            }
        }

        void SetStorageDevice(object sender, PlayerIndexEventArgs e) {
            SetStorageDevice();
        }

        void SetStorageDevice() {
            FileManager.SetStorageDevice(OnStorageDeviceResult, false, true);
        }

        /// <summary>
        /// From the logo screen this only moves on to the Press Start screen; from that screen the
        /// pressing controller becomes the lead and is taken to sign-in or, if already signed in,
        /// to storage selection.
        /// </summary>
        private void AdvanceScreen(PlayerIndex playerIndex) {
            if (screenCount == 0) {
                screenCount++;
            }
            else {
                GameConstants.leadController = playerIndex;
                bool signedIn = Functions.CheckIfSignedIn(playerIndex);

                if (!signedIn) {
                    // We have to show the sign in screen
                    if (!Guide.IsVisible) {
                        Guide.ShowSignIn(1, false);
                        awaitingSignInResult = true;
                    }
                    else {
                        // If guide is down, wait until it comes back up to prompt for sign in
                        waitingToSignIn = true;
                    }
                }
                else {
                    SetStorageDevice();
                }
            }


        }


        public override void HandleInput(InputState input) {
            PlayerIndex playerIndex;

            // On the logo screen only menu select or Start skips ahead; on the Press Start screen
            // any button advances.
            if (screenCount == 0) {
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex) || input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex)) {
                    AdvanceScreen(playerIndex);
                }
            }
            else if (input.IsAnyButtonPressed(ControllingPlayer, out playerIndex)) {
                AdvanceScreen(playerIndex);
            }

            base.HandleInput(input);

        }

        void DrawScreenTwo(GameTime gameTime) {
            ScreenManager scrMgr = ScreenManager;
            SpriteBatch spriteBatch = scrMgr.SpriteBatch;
            SpriteFont font = ScreenManager.Font;


            DrawFunctions.Draw(spriteBatch, gameLogoTexture, new Vector2(Functions.CenterX - gameLogoTexture.Width / 2, 404f), Color.White);

            Color color = Functions.Shimmer(gameTime);

            // The origin is half the measured text, so the scaled string is centered on CenterX at
            // the offset below the vertical center.
            DrawFunctions.DrawString(spriteBatch, font, "Press Start", new Vector2(Functions.CenterX, Functions.CenterY + PressStartYOffset), color, 0, font.MeasureString("Press Start") / 2, 1.5f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Alpha of the company logo; Update lowers it from 1 to 0 between 5 and 6 seconds.
        /// </summary>
        float screenTransparency=1f;

        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;



            spriteBatch.Begin();

            // Center the logo in the viewport.

            if (screenCount == 0) {
                Vector2 screenLogoPosition = new Vector2(Functions.CenterX - companyLogoTexture.Width / 2, Functions.CenterY - companyLogoTexture.Height / 2);




                DrawFunctions.Draw(spriteBatch, companyLogoTexture, screenLogoPosition, new Color(Color.White, screenTransparency));
            }
            else {
                DrawScreenTwo(gameTime);
            }

            spriteBatch.End();

            base.Draw(gameTime);
            // During a transition on or off, the back buffer is faded toward black in step with
            // TransitionAlpha.
            if (TransitionPosition > 0f) {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }




    }
}
