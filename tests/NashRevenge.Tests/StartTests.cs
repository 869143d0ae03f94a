/*
 * Drives the game through GameDriver.Play and checks how it starts up. The first test checks that
 * the intro state hands over to the menu once game content has loaded, and that a trial game's
 * menu needs X before it reaches its rows. The second test sets a German default culture, where a
 * comma separates decimals. It then reads the first placed model to check that the level layout is
 * parsed the same way.
 */
using System.Collections;
using System.Globalization;
using Microsoft.Xna.Framework;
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

        [Fact]
        public void TheLevelLayoutReadsTheSameWhereACommaSeparatesDecimals()
        {
            // This is set before Play so that threads the game starts use de-DE, and it is reset
            // in finally so later tests run with the default culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                GameDriver.Play(game =>
                {
                    game.ToMainMenu();
                    // Level 0's first model: 150,0,300,1,0,0,0,0.0025,3
                    object placed = game.Get<IList>("ModelPositions")[0];
                    // These fields are read by reflection, so renaming Position, scale or
                    // ModelIndex makes this test fail at run time.
                    Assert.Equal(new Vector3(150, 0, 300), placed.GetType().GetField("Position").GetValue(placed));
                    Assert.Equal(0.0025f, placed.GetType().GetField("scale").GetValue(placed));
                    Assert.Equal(3, placed.GetType().GetField("ModelIndex").GetValue(placed));
                });
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }
    }
}
