using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoEngine.GameStateManagement
{
  /// <summary>
  /// Trial-mode sales screen that shows a single slide.
  /// </summary>
  public class SellScreen : SlideshowScreen
  {
    private const string purchaseDeclineText = "Sign in to an Xbox LIVE profile to purchase the full version.";

    public SellScreen(string screenTexture)
      : base()
    {
      this.screenTexturesToLoad = new string[] { screenTexture };
    }

    private string videoName = "RecordingStudio";

    /// <summary>
    /// Responds to user input: A opens the purchase offer, B plays the video.
    /// </summary>
    public override void HandleInput(InputState input)
    {
      PlayerIndex playerIndex;
      // We pass in our ControllingPlayer, which may either be null (to
      // accept input from any player) or a specific index. If we pass a null
      // controlling player, the InputState helper returns to us which player
      // actually provided the input.
      if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
      {
        // A false result means no offer was opened, which is why the sign-in message below is
        // shown.
        bool open = CalypsoHelper.Functions.MakeMarketplaceOffer(playerIndex);

        if (!open)
        {
          NotificationBoxScreen screen = new NotificationBoxScreen(purchaseDeclineText);
          ScreenManager.AddScreen(screen, ControllingPlayer);
        }
      }
      else if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
      {
          if ( videoName != null)
            ScreenManager.AddScreen(new VideoPlayerScreen(videoName), ControllingPlayer);
      }

      base.HandleInput(input);
    }


    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
      // Closes the screen as soon as the game is no longer a trial, unless PurchaseDetected is
      // set.
      if (!Guide.IsTrialMode && !CalypsoHelper.GameConstants.Instance().PurchaseDetected)
      {
        ExitScreen();
      }

      base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

  }
}
