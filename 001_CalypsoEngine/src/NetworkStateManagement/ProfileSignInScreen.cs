using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace NetworkStateManagement
{
    /// <summary>
    /// This screen appears if we try to host or join a network game without
    /// having signed a suitable gamer profile in to use. As soon as it finds a
    /// suitable local player it raises ProfileSignedIn and exits. Otherwise it
    /// shows a single explanatory message (or the purchase screen in trial mode)
    /// and exits once that has been dismissed.
    /// </summary>
    public class ProfileSignInScreen : GameScreen
    {
        private const string goldText = "You must be signed into a profile with \n" +
                    "an Xbox LIVE Gold membership to play online.";

        private const string systemLinkText = "You must sign into a profile to play a System Link game.";

        private NetworkSessionType sessionType;
        private bool haveShownGuide;
        private bool haveShownMarketplace;


        /// <summary>
        /// An event handler which fires when a suitable profile has been signed in.
        /// </summary>
        public event EventHandler<EventArgs> ProfileSignedIn;


        /// <summary>
        /// Constructs a new profile sign in screen.
        /// </summary>
        public ProfileSignInScreen(NetworkSessionType sessionType)
        {
            this.sessionType = sessionType;

            // Make it a popup so the network lobby screen that created us stays
            // visible underneath.
            IsPopup = true;
        }


        /// <summary>
        /// Updates the screen, waiting until a suitable profile is signed in.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Checked every frame, so a sign-in that happens while a message is open still
            // completes the screen.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (ValidProfileSignedIn())
            {
                // A suitable profile is signed in! Go back to the lobby screen,
                // and announce that we are finished.
                if (ProfileSignedIn != null)
                    ProfileSignedIn(this, EventArgs.Empty);

                ExitScreen();
                return;
            }

            // Only act while this screen is active and the guide is closed.
            if (IsActive && !Guide.IsVisible)
            {
                // In trial mode an online game requires the full version.
                if (Guide.IsTrialMode && NetworkSessionComponent.IsOnlineSessionType(sessionType))
                {
                    // Offers the purchase only once, and only to a signed-in player.
                    if (Gamer.SignedInGamers[ControllingPlayer.Value] != null && !haveShownMarketplace)
                    {
                        ShowMarketplace();
                        haveShownMarketplace = true;
                        return;
                    }
                }

                // Only show the UI once.
                if (!haveShownGuide && !haveShownMarketplace)
                {
                    SignedInGamer gamer = CalypsoHelper.Functions.SignedInGamerAt(ControllingPlayer.Value);
                    if (gamer != null)
                    {
                        // If we have already signed in as the controlling player,
                        // pop up a message helping them how to get a gold membership.
                        if (!gamer.IsSignedInToLive)
                        {
                            ScreenManager.AddNotificationBox("You are not connected to Xbox LIVE.  \nPlease connect to Xbox LIVE to play online.");
                        }
                        else if (!gamer.Privileges.AllowOnlineSessions)
                        {
                            ScreenManager.AddNotificationBox(goldText);
                        }
                    }
                    else
                    {
                        // Otherwise tell them which kind of profile must be signed in.
                        if (sessionType == NetworkSessionType.SystemLink)
                        {
                            ScreenManager.AddNotificationBox(systemLinkText);
                        }
                        else
                        {
                            ScreenManager.AddNotificationBox(goldText);
                        }
                    }

                    haveShownGuide = true;
                }
                else
                {
                    // If we've already shown the message or the purchase screen, the user has ignored it, so don't show it again
                    ExitScreen();
                }
            }
        }


        /// <summary>
        /// Helper checks for the appropriate sign-in status for this screen.
        /// </summary>
        bool ValidProfileSignedIn()
        {
            // Requires ControllingPlayer to be set, since .Value throws on null here and in
            // Update.
            SignedInGamer gamer = Gamer.SignedInGamers[ControllingPlayer.Value];

            // No valid profile?
            if (gamer == null)
                return false;

            // Online sessions need a Live connection and membership.
            if (NetworkSessionComponent.IsOnlineSessionType(sessionType))
            {
                // No Live membership?
                if (!gamer.IsSignedInToLive)
                    return false;

                // No gold membership?
                if (!gamer.Privileges.AllowOnlineSessions)
                    return false;
            }

            return true;
        }

        private void ShowMarketplace()
        {
            ScreenManager.AddScreen(new SellScreen(CalypsoHelper.GameConstants.Instance().SellScreen), null);
        }
    }
}
