/*
 * Builds the Edit Song menu. Undo and Redo entries call into RecordingEditor and show each stack's
 * depth as a row of "[]" marks. A Delete entry switches RecordingEditor into delete mode and
 * closes the menus. The depth marks are set at construction and refreshed after each successful
 * undo or redo.
 */
using GameStateManagement;
using JamStudio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace JamStudioScreen
{
    class UndoRedoMenuScreen : MenuScreen
    {
        MenuEntry undoMenuEntry;
        MenuEntry redoMenuEntry;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UndoRedoMenuScreen()
            : base("Edit Song")
        {
            undoMenuEntry = new MenuEntry("Undo");
            undoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.UndoStackSize);
            undoMenuEntry.SecondaryTextOnHighlight = false;
            // hook up menu event handlers
            undoMenuEntry.Selected += UndoEntrySelected;
            MenuEntries.Add(undoMenuEntry);

            redoMenuEntry = new MenuEntry("Redo");
            redoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.RedoStackSize);
            redoMenuEntry.SecondaryTextOnHighlight = false;
            // hook up menu event handlers
            redoMenuEntry.Selected += RedoEntrySelected;
            MenuEntries.Add(redoMenuEntry);

            AddMenuEntry("Delete", "Select a section of the song to delete",
                OnDelete, false);
        }

        /// <summary>
        /// One "[]" per item, capped at 24: 3 gives "[][][]", 30 gives 24 pairs and 0 gives an
        /// empty string.
        /// </summary>
        string SecondaryText(int count)
        {
            if (count > 24) count = 24;
            string secondaryText = "";
            
            for (int i = 0; i < count; i++)
            {
                secondaryText += "[]";
            }
            return secondaryText;
        }

        /// <summary>
        /// Re-reads both stack sizes from RecordingEditor; both entries are refreshed together
        /// after either action.
        /// </summary>
        private void UpdateEntries()
        {
            undoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.UndoStackSize);
            redoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.RedoStackSize);
        }

        /// <summary>
        /// Event handler for when the Undo menu entry is selected.
        /// </summary>
        void UndoEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // On failure the entries are left unchanged and only a message is shown.
            bool undone = RecordingEditor.Undo();
            if (undone)
            {
                UpdateEntries();
                Text.DisplayMessage("Undo");
            }
            else
                Text.DisplayMessage("Nothing to undo!");
        }

        /// <summary>
        /// Event handler for when the Redo menu entry is selected.
        /// </summary>
        void RedoEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            bool redone = RecordingEditor.Redo();
            if (redone)
            {
                UpdateEntries();
                Text.DisplayMessage("Redo");
            }
            else
                Text.DisplayMessage("Nothing to redo!");
        }

        /// <summary>
        /// Event handler for when the Delete menu entry is selected.
        /// </summary>
        void OnDelete(object sender, PlayerIndexEventArgs e)
        {
            // The flag is set before closing. TimeBar reads it while drawing, so the delete-mode
            // instructions and marker band show once the menus are gone.
            RecordingEditor.DeleteMode = true;
            ExitScreenAndParent();
        }

    }
}
