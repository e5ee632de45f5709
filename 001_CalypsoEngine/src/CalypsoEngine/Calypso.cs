/*
 * Hooks the engine into an XNA game by registering a ScreenManager and a GamerServicesComponent
 * and subscribing to the static profile sign-in and sign-out events. The event handlers only set
 * flags, and Update acts on those flags on the next game frame by recording the sign-in or
 * sign-out time through the helper functions. When the lead controller signs out and stays signed
 * out, Update waits just over a second and checks again. Only then does it show a notification,
 * and accepting that notification sends the player to the title screen. Update also ticks the
 * helper text, timer and file manager every frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace CalypsoEngine
{
    public class Calypso : DrawableGameComponent
    {
        /// <summary>
        /// Public so the game can push screens directly; SetFirstScreen also goes through it.
        /// </summary>
        public ScreenManager screenManager;

        /// <summary>
        /// Place holder in case it wasn't detected when we were in a game
        /// </summary>
        private bool signInDetected = false;
        /// <summary>
        /// Set by the sign-out handler and cleared by Update once the sign-out time has been
        /// recorded.
        /// </summary>
        private bool signOutDetected = false;
        /// <summary>
        /// Set only when the lead controller is left signed out; it starts the delayed recheck in
        /// Update.
        /// </summary>
        private bool checkSignOut = false;
        /// <summary>
        /// Zero means the recheck delay has not started yet; Update stamps this field on the first
        /// frame after checkSignOut is set.
        /// </summary>
        private TimeSpan signOutTime = TimeSpan.Zero;


        public Calypso(Game game)
				: base(game)
        {
            screenManager = new ScreenManager(Game);
            Game.Components.Add(screenManager);

            GamerServicesComponent gamerServices = new GamerServicesComponent(Game);
            Game.Components.Add(gamerServices);

            // SignedInGamer events are static, so these handlers listen to sign changes for every
            // profile, not just one gamer.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(OnSignOut);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(OnSignIn);
        }


        private void SignOutNotification()
        {
            string message = "You have signed out of your active profile.  \nYou will now be returned to the title screen.";
            NotificationBoxScreen screen = new NotificationBoxScreen(message);
            screen.Accepted += new EventHandler<PlayerIndexEventArgs>(SignOutMessageBoxAccepted);
            screenManager.AddScreen(screen, null);
        }

        private void SignOutMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Passes a fresh BackgroundScreen and a BootScreen showing the configured logo to
            // LoadingScreen.Load, which brings the player back to the title screen.
            LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(), new BootScreen(CalypsoHelper.GameConstants.Instance().gameLogoFileName));
        }

        private void OnSignOut(object sender, SignedOutEventArgs e)
        {
            SignedInGamer Gamer = e.Gamer;

            //if we are not in a game but detected a sign out from the
            //lead controller.
            if (Gamer.PlayerIndex == CalypsoHelper.GameConstants.leadController && !CalypsoHelper.Functions.CheckIfSignedIn(CalypsoHelper.GameConstants.leadController))
            {
                // A sign-out from any other controller, or one that leaves the lead controller
                // signed in, skips the recheck. Its time is still recorded below.
                checkSignOut = true;
            }

            signOutDetected = true;
        }

        private void SignInNotification(string gamertag)
        {
            string message = "A profile sign-in change has been detected on \nthe lead controller.  \nYou will now be returned to the title screen.";
            
            NotificationBoxScreen screen = new NotificationBoxScreen(message);
            screen.Accepted += new EventHandler<PlayerIndexEventArgs>(SignOutMessageBoxAccepted);
            screenManager.AddScreen(screen, null);
        }

        private void OnSignIn(object sender, SignedInEventArgs e)
        {
            signInDetected = true;
        }


        /// <summary>
        /// This is so the game can tell the engine where it wants to go to for gameplay screen.
        /// This should be called before any of the other ScreenManager functions are called.
        /// </summary>
        public Type GameplayScreenType { set { ScreenManager.GameplayScreenType = value; } }

        /// <summary>
        /// The text helper is set up before base.Initialize, and the manifest is loaded after it.
        /// </summary>
        public override void  Initialize()
        {
            // Load helper engine functionality
            CalypsoHelper.Text.Initialize(Game.Content);

            // Initialize other components
            base.Initialize();

            CalypsoHelper.FileManager.LoadManifest(Game.Content);
				}

        public override void  Update(GameTime gameTime)
        {
            //first, handle signing events
            if (signInDetected)
            {
                CalypsoHelper.Functions.AddSignInTime(gameTime.TotalGameTime);
                signInDetected = false;
            }

            if (signOutDetected)
            {
                CalypsoHelper.Functions.AddSignOutTime(gameTime.TotalGameTime);
                signOutDetected = false;
            }


            //if we are not in a game but detected a sign out from the
            //lead controller, check again at later time.
            if (checkSignOut)
            {
                // Worked example: if the stamp is taken at 10.0 s, the branch fires on the first
                // frame after 11.0 s. It then clears the state and notifies only if the lead
                // controller is still signed out, so a profile that signs back in within about a
                // second causes no notification.
                if (signOutTime == TimeSpan.Zero)
                {
                    signOutTime = gameTime.TotalGameTime;
                }
                else if (gameTime.TotalGameTime.TotalSeconds - signOutTime.TotalSeconds > 1.0)
                {
                    checkSignOut = false;
                    signOutTime = TimeSpan.Zero;
                    if (!CalypsoHelper.Functions.CheckIfSignedIn(GameConstants.leadController))
                    {
                        SignOutNotification();
                    }
                }
            }
            
            
            // These helpers run after sign handling on every frame; base.Update runs last.
            CalypsoHelper.Text.Update(gameTime);
            CalypsoHelper.Timer.Update(gameTime);
            CalypsoHelper.FileManager.Update();

            base.Update(gameTime);
        }

        public override void  Draw(GameTime gameTime)
        {
					base.Draw(gameTime);
        }



        /// <summary>
        /// Delegates to AddFirstScreen, which pushes a BackgroundScreen and then the given screen,
        /// so the background is drawn beneath it.
        /// </summary>
        public void SetFirstScreen(GameScreen firstScreen)
        {
            screenManager.AddFirstScreen(firstScreen);
        }
    }
}
