/*
 * Shows the recording edit menu: undo and redo entries whose secondary text draws one "[]" per
 * entry on the RecordingEditor undo or redo stack, plus copy, move and delete actions. Undo and
 * redo act at once and then rebuild both gauges. Copy and move open a track picker one menu level
 * deeper. Delete turns on the editor's delete mode and closes the chain of menus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;
using JamStudio.Recording;
using Microsoft.Xna.Framework.Graphics;

namespace JamStudio.Screen
{
	class EditMenuScreen : MenuScreen
	{
		/// <summary>
		/// Passed to ExitScreenAndParents when delete mode starts; each child picker receives one
		/// more than this screen.
		/// </summary>
		int menuLevels;
		MenuEntry undoMenuEntry, redoMenuEntry;

		/// <summary>
		/// Defaults to two menu levels.
		/// </summary>
		public EditMenuScreen () : this(2)
		{
		}

		public EditMenuScreen (int menuLevels)
			: base("Edit Recording")
		{
			this.menuLevels = menuLevels;

			undoMenuEntry = new MenuEntry("Undo");
			undoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.UndoStackSize);
			undoMenuEntry.SecondaryTextOnHighlight = false;
			undoMenuEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(UndoEntrySelected);
			MenuEntries.Add(undoMenuEntry);
			redoMenuEntry = new MenuEntry("Redo");
			redoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.RedoStackSize);
			redoMenuEntry.SecondaryTextOnHighlight = false;
			redoMenuEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(RedoEntrySelected);
			MenuEntries.Add(redoMenuEntry);

			AddMenuEntry("Copy", "Select tracks to copy", OnCopy, true);
			AddMenuEntry("Move", "Select tracks to move", OnMove);
			AddMenuEntry("Delete", "Select a section of the recording to delete", OnDelete);

			AddBackOption(true);
		}

		/// <summary>
		/// Builds a stack gauge by appending "[]" once per entry, capped at 24. A count of 3 gives
		/// "[][][]", 30 gives 24 pairs, and zero or a negative count gives an empty string.
		/// </summary>
		string SecondaryText(int count)
		{
			if (count > 24) count = 24;
			string str = "";
			for (int index = 0; index < count; index++)
				str += "[]";
			return str;
		}

		void UpdateEntries()
		{
			// Both gauges are rewritten because either stack size may change after an undo or
			// redo.
			undoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.UndoStackSize);
			redoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.RedoStackSize);
		}

		void UndoEntrySelected (object sender, PlayerIndexEventArgs e)
		{
			// Undo reports whether anything was undone. The gauges are rebuilt only on success;
			// otherwise a message is shown.
			bool undid = RecordingEditor.Undo();
			if (undid)
				UpdateEntries();
			else
				CalypsoHelper.Text.DisplayMessage("Nothing to undo!");
		}

		void RedoEntrySelected (object sender, PlayerIndexEventArgs e)
		{
			bool redid = RecordingEditor.Redo();
			if (redid)
				UpdateEntries();
			else
				CalypsoHelper.Text.DisplayMessage("Nothing to redo!");
		}

		void OnCopy(object sender, PlayerIndexEventArgs e)
		{
			// An empty song leaves nothing to pick, so a notice is shown instead of the picker.
			if (RecordingEditor.Song.IsEmpty)
				ScreenManager.AddNotificationBox("No tracks to copy!  Please record something first.");
			else
				ScreenManager.AddScreen(new CopyTrackMenuScreen(menuLevels + 1), ControllingPlayer);
		}

		void OnMove(object sender, PlayerIndexEventArgs e)
		{
			if (RecordingEditor.Song.IsEmpty)
				ScreenManager.AddNotificationBox("No tracks to move!  Please record something first.");
			else
				ScreenManager.AddScreen(new MoveTrackMenuScreen(menuLevels + 1), ControllingPlayer);
		}

		void OnDelete(object sender, PlayerIndexEventArgs e)
		{
			// Delete has no picker here: the mode is set first, then menuLevels is passed to
			// ExitScreenAndParents to close the menu chain.
			RecordingEditor.DeleteMode = true;
			ExitScreenAndParents(menuLevels);
		}
	}
}
