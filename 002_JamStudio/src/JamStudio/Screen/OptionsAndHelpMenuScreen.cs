/*
 * Builds the options and help menu, passing a share message to the base screen for its
 * tell-a-friend entry. Each entry pushes another screen: options, help, or a credits slideshow.
 * The inGame flag only chooses which options screen is opened.
 */
using CalypsoEngine.GameStateManagement;

namespace JamStudio.Screen
{
    /// <summary>
    /// The option and help screen.
    /// </summary>
    class OptionsAndHelpMenuScreen : MenuScreenWithTellAFriend
    {
        public OptionsAndHelpMenuScreen(bool inGame)
            : base("Options & Help", "Hey, check out Recording Studio on Xbox LIVE indie games!  We " +
                "can make recordings with a headset, microphone, or Kinect and share them" +
                " with each other online!")
        {
            // Create our menu entries.
            if (inGame)
            {
                // The in-game variant gets its own options screen; both options screens are added
                // with no controlling player, unlike Help, which passes ControllingPlayer.
                AddMenuEntry("Options", delegate(object sender, PlayerIndexEventArgs e)
                    {
                        ScreenManager.AddScreen(new OptionsMenuScreenJInGame(), null);
                    });
            }
            else
            {
                AddMenuEntry("Options", delegate(object sender, PlayerIndexEventArgs e)
                    {
                        ScreenManager.AddScreen(new OptionsMenuScreenJ(), null);
                    });
            }

            AddMenuEntry("Help & Tutorials", delegate(object sender, PlayerIndexEventArgs e)
                {
                    ScreenManager.AddScreen(new HelpMenuScreen(false), ControllingPlayer);
                });

            // Placed between Help and Credits so it appears in that position in the menu.
            AddTellAFriend(false);

            AddMenuEntry("Credits", delegate(object sender, PlayerIndexEventArgs e)
                {
                    // The credits slideshow is built from
                    // GameConstants.Instance().CreditsScreensList.
                    ScreenManager.AddScreen(new SlideshowScreen(GameConstants.Instance().CreditsScreensList), null);
                });

            AddBackOption(true);
        }
    }
}
