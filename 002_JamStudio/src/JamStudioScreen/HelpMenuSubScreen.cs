/*
 * Help menu whose entries open a slideshow of help screens. The first two entries pass the whole
 * HelpScreensList, and the rest start partway into it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using CalypsoHelper;


namespace JamStudioScreen
{
	class HelpMenuSubScreen : MenuScreen
	{
		public HelpMenuSubScreen() : base("Help")
		{
			AddMenuEntry("Show All Help", OnShowAll);
			AddMenuEntry("Default Controls", OnShowAll, true);
			AddMenuEntry("Multiple Drum Kits", OnSubScreen);
			AddMenuEntry("Recording Controls", OnSubScreen);
			AddMenuEntry("Online Music Rooms", OnSubScreen);
			AddMenuEntry("Online Music Room Tips", OnSubScreen);
			AddMenuEntry("Tips & Tricks", OnSubScreen);
		}

		private void OnShowAll(object sender, PlayerIndexEventArgs e)
		{
            ScreenManager.AddScreen(new SlideshowScreen(JamStudio.GameConstants.Instance().HelpScreensList), null);
		}

		private void OnSubScreen(object sender, PlayerIndexEventArgs e)
		{
            string[] list = JamStudio.GameConstants.Instance().HelpScreensList;
			int offset;
			// Maps the menu position to where that topic's pages start in the list: entries 2 to 4
			// start at 1 to 3, entry 5 at 5, and entry 6 at 7. For example, "Multiple Drum Kits"
			// (entry 2) shows list[1] through the end.
			if (SelectedEntry < 5)
			{
				offset = SelectedEntry - 1;
			}
			else if (SelectedEntry == 5)
			{
				offset = SelectedEntry;
			}
			else
			{
				offset = SelectedEntry + 1;
			}
			string[] subList = new string[list.Length - offset];
			for (int i = 0; i < subList.Length; ++i)
			{
				subList[i] = list[i + offset];
			}

            ScreenManager.AddScreen(new SlideshowScreen(subList), null);
		}
	}
}
