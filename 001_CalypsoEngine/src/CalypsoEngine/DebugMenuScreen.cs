/*
 * Extends the base debug menu with two entries, one that turns on keyboard control and one that
 * opens the avatar expression viewer; each entry's Selected event routes to a handler below.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;

namespace CalypsoEngine
{
    public class DebugMenuScreen : GameStateManagement.DebugMenuScreen
    {
        public DebugMenuScreen()
            : base()
        {
            // Add our stuff in
            MenuEntry keyboardControl = new MenuEntry("Turn on keyboard control");
            keyboardControl.Selected += SetKeyboardControl;
            // Index 1 places this entry directly after the first entry the base constructor added.
            MenuEntries.Insert(1, keyboardControl);

            AddMenuEntry("Avatar Expression Viewer", OnAvatarExpressionViewer);
        }

        protected void SetKeyboardControl(object sender, PlayerIndexEventArgs e)
        {
            DebugFunctions.SetKeyboardControl();
        }

        protected void OnAvatarExpressionViewer(object sender, PlayerIndexEventArgs e)
        {
            // Passing ControllingPlayer keeps the viewer tied to the same player as this menu.
            ScreenManager.AddScreen(new CalypsoEngineGraphics.AvatarExpressionViewerScreen(), ControllingPlayer);
        }
    }
}
