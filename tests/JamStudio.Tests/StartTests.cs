using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JamStudio.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void BootScreenLeadsToTheMainMenu()
        {
            game.FramesUntil(() => game.Screen<BootScreen>() != null);
            game.Frames(40);
            game.Press(Keys.Enter);   // past the company logo
            game.Frames(40);
            game.Press(Keys.Enter);   // "Press Start": the A button
            game.FramesUntil(() => game.Screen<JamStudio.Screen.MainMenuScreenJ>() != null);
        }
    }
}
