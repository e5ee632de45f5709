/*
 * Boots the game, then steps frames until a main menu screen is present, so the test passes only
 * if start-up reaches the menu.
 */
using CalypsoEngine.GameStateManagement;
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
            game.Boot();
            game.FramesUntil(() => game.Screen<JamStudio.Screen.MainMenuScreenJ>() != null);
        }
    }
}
