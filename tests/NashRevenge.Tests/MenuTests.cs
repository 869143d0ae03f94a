/*
 * Drives Game1's main menu with the virtual pad through GameDriver.Play. It checks where the menu
 * lands by reading Game1's private fields by name: the menu state, the cursor index and each row's
 * Text. Each test starts from ToRows, with the cursor on row 0. Guide.IsTrialMode is static, so
 * the test that clears it sets it back to true in finally.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NashRevenge.Tests
{
    public class MenuTests
    {
        /// <summary>Title, Start, then X past the trial page: the main menu's rows, cursor on the first.</summary>
        static void ToRows(GameDriver game)
        {
            game.ToMainMenu();
            // In trial, ToMainMenu stops on the intro page, and X moves past it to the rows that
            // the assertions below expect.
            game.Press(Buttons.X);
            Assert.Equal("Main", game.MenuState);
            Assert.Equal(0, game.Get<int>("MenuSelectedIndex"));
        }

        static void Down(GameDriver game, int times)
        {
            for (int i = 0; i < times; i++)
                game.Press(Buttons.DPadDown);
        }

        static string Row(GameDriver game, int index)
        {
            // The option's type is not named here, so its Text field is read by reflection; index
            // counts from 0 in MainMenuOptions.
            object option = game.Get<IList>("MainMenuOptions")[index];
            return (string)option.GetType().GetField("Text").GetValue(option);
        }

        [Fact]
        public void PadMovesTheMenuAOpensARowAndBReturnsToIt()
        {
            GameDriver.Play(game =>
            {
                ToRows(game);
                Down(game, 3);
                game.Press(Buttons.DPadUp);
                // From row 0, three downs and one up leave the cursor on 2. The left stick held
                // down (positive Y) for three frames then moves it one row, to 3, so the stick
                // steers the menu as the DPad does.
                game.Axis(1, 1);
                game.Frames(3);
                game.Axis(1, 0);
                game.Frames(3);
                Assert.Equal(3, game.Get<int>("MenuSelectedIndex"));
                game.Press(Buttons.A);
                Assert.Equal("HelpOptions", game.MenuState);
                game.Press(Buttons.B);
                Assert.Equal("Main", game.MenuState);
                Assert.Equal(3, game.Get<int>("MenuSelectedIndex"));
            });
        }

        [Fact]
        public void HelpOpensItsPagesAndATurnsTheTip()
        {
            GameDriver.Play(game =>
            {
                ToRows(game);
                Down(game, 3);
                game.Press(Buttons.A);
                Assert.Equal("HelpOptions", game.MenuState);
                // A on the first help row opens Tips, and a second A swaps the shown tip, which
                // changes TipRectangle.
                game.Press(Buttons.A);
                Assert.Equal("Tips", game.Get<object>("CurrentHelpSubState").ToString());
                Rectangle tip = game.Get<Rectangle>("TipRectangle");
                game.Press(Buttons.A);
                Assert.NotEqual(tip, game.Get<Rectangle>("TipRectangle"));
                game.Press(Buttons.B);
                // B drops back to the help list, where two rows down is Contact. B from Contact
                // leaves the help substate on Main while the menu stays on HelpOptions.
                Down(game, 2);
                game.Press(Buttons.A);
                Assert.Equal("Contact", game.Get<object>("CurrentHelpSubState").ToString());
                game.Press(Buttons.B);
                Assert.Equal("Main", game.Get<object>("CurrentHelpSubState").ToString());
                Assert.Equal("HelpOptions", game.MenuState);
            });
        }

        [Fact]
        public void ExitAsksAndYesEndsTheGame()
        {
            GameDriver.Play(game =>
            {
                ToRows(game);
                // Up from row 0 wraps round to the exit row. A asks, and B cancels back to Main
                // with the cursor kept, so the next A asks again.
                game.Press(Buttons.DPadUp);
                Assert.Equal("Return To Dashboard", Row(game, game.Get<int>("MenuSelectedIndex")));
                game.Press(Buttons.A);
                Assert.Equal("AreYouSure", game.MenuState);
                game.Press(Buttons.B);
                Assert.Equal("Main", game.MenuState);
                game.Press(Buttons.A);
                Assert.Equal("AreYouSure", game.MenuState);
                // Exit ends Program's run loop after this frame, so no further frame is stepped.
                game.Hold(Buttons.A, true);
                game.Frames(1);
                Assert.True(game.Exiting);
            });
        }

        [Fact]
        public void LoadingAGameShowsTheLockInTrial()
        {
            GameDriver.Play(game =>
            {
                ToRows(game);
                // Row 1 opens Campaign, whose second row loads a game. In trial that shows the
                // lock screen over the page, and B hides it without leaving Campaign.
                Down(game, 1);
                game.Press(Buttons.A);
                Assert.Equal("Campaign", game.MenuState);
                Down(game, 1);
                game.Press(Buttons.A);
                Assert.True(game.Get<bool>("ShowLockScreen"));
                Assert.Equal("Campaign", game.MenuState);
                game.Press(Buttons.B);
                Assert.False(game.Get<bool>("ShowLockScreen"));
            });
        }

        [Fact]
        public void BuyingLeavesTheGameInTrial()
        {
            GameDriver.Play(game =>
            {
                ToRows(game);
                Down(game, 4);
                Assert.Equal("Unlock Full Game", Row(game, 4));
                game.Press(Buttons.A);
                // A on the unlock row counts a sign-in, but buying leaves the game in trial, so
                // row 4 keeps its text.
                Assert.True(game.Get<int>("signInCount") > 0);
                game.Frames(2);
                Assert.True(Guide.IsTrialMode);
                Assert.Equal("Unlock Full Game", Row(game, 4));
                try
                {
                    // Two frames after trial ends, the unlock row is gone, leaving five rows with
                    // Return To Dashboard on row 4.
                    Guide.IsTrialMode = false;
                    game.Frames(2);
                    Assert.Equal("Return To Dashboard", Row(game, 4));
                    Assert.Equal(5, game.Get<IList>("MainMenuOptions").Count);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            });
        }
    }
}
