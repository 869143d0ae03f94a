using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NashRevenge.Tests
{
    public class StartTests
    {
        [Fact]
        public void IntroLoadsTheGameAndStartOnTheTitleOpensTheMainMenu()
        {
            GameDriver.Play(game =>
            {
                Assert.Equal("Intro", game.State);
                game.ToMainMenu();
                Assert.True(game.Get<bool>("GameContentLoaded"));
                Assert.Equal("Menu", game.State);
                // A trial game shows the menu's trial page first; X goes on to the menu's rows.
                Assert.Equal("Intro", game.MenuState);
                game.Press(Buttons.X);
                Assert.Equal("Main", game.MenuState);
            });
        }
    }
}
