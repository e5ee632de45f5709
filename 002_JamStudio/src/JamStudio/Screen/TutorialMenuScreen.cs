#region File Description
//-----------------------------------------------------------------------------
// TutorialMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;

// XNA 4.0 compatibility
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

using JamStudio.Recording;

#endregion

namespace JamStudio.Screen
{
    /// <summary>
    /// The tutorials menu screen
    /// </summary>
    class TutorialMenuScreen : MenuScreen
    {
        /// <summary>
        /// make entries
        /// </summary>
        public TutorialMenuScreen()
            : base("Drumming Tutorial")
        {
            // Each entry opens a TutorialScreen with a fixed number. Introduction is 0, Lessons 1
            // to 4 pass 1 to 4, and Conclusion is 5, so the menu order matches the numbers.
            this.AddMenuEntry("Introduction", delegate(Object sender, PlayerIndexEventArgs e)
            {
                // The screen is added for ControllingPlayer, not for the player index carried in
                // the event arguments, which none of these delegates read.
                ScreenManager.AddScreen(new TutorialScreen(0), ControllingPlayer);
            });
            this.AddMenuEntry("Lesson 1", delegate(Object sender, PlayerIndexEventArgs e)
            {
                ScreenManager.AddScreen(new TutorialScreen(1), ControllingPlayer);
            });
            this.AddMenuEntry("Lesson 2", delegate(Object sender, PlayerIndexEventArgs e)
            {
                ScreenManager.AddScreen(new TutorialScreen(2), ControllingPlayer);
            });
            // Adding or reordering a lesson means changing both the label and the number passed.
            // Nothing ties the two together except these lines.
            this.AddMenuEntry("Lesson 3", delegate(Object sender, PlayerIndexEventArgs e)
            {
                ScreenManager.AddScreen(new TutorialScreen(3), ControllingPlayer);
            });
            this.AddMenuEntry("Lesson 4", delegate(Object sender, PlayerIndexEventArgs e)
            {
                ScreenManager.AddScreen(new TutorialScreen(4), ControllingPlayer);
            });
            this.AddMenuEntry("Conclusion", delegate(Object sender, PlayerIndexEventArgs e)
            {
                // Conclusion takes 5, one past the last lesson, so TutorialScreen must accept the
                // values 0 through 5.
                ScreenManager.AddScreen(new TutorialScreen(5), ControllingPlayer);
            });
        }
    }
}
