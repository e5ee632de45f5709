/*
 * Extends the options menu for use during play. After an aspect ratio change it recomputes the
 * drummer and draw positions, sets the avatar renderer flag, and flags the online music room to
 * recalculate before calling the base hook.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace JamStudio.Screen
{
	/// <summary>
	/// Options Menu Screen for the game.
	/// </summary>
	class OptionsMenuScreenJInGame : OptionsMenuScreenJ
	{
		/// <summary>
		/// Set by the constructor; the parameterless constructor passes false.
		/// </summary>
		bool onlineMode;

		public OptionsMenuScreenJInGame()
			: this(false)
		{
		}

		public OptionsMenuScreenJInGame(bool onlineMode)
		{
			this.onlineMode = onlineMode;
		}

		protected override void OnAspectRatioChange()
		{
			// The first drummer may not exist yet, so it is repositioned only when present.
			if (DrawManager.drummer1 != null)
				DrawManager.drummer1.CalculatePositions();
			DrummerCharacterAvatar.setAvatarRenderer = true;
			DrawManager.CalculatePositions();
			JamStudioOnlineScreen.OnlineMusicRoom.recalculateFlag = true;

			base.OnAspectRatioChange();
		}

		private void ControllersEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddScreen(new ControllerSelectScreen(true, onlineMode), null);
		}

		void OnMicrophoneSelect(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddScreen(new MicrophoneSelectScreen(), ControllingPlayer);
		}
	}
}
