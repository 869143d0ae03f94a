using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NashRevenge.Tests
{
    public class ShopAndSaveTests
    {
        static List<string> Upgrades(GameDriver game)
        {
            List<string> names = new List<string>();
            foreach (object item in game.Get<IList>("WeaponsAndUpgrades"))
                names.Add(item.ToString());
            return names;
        }

        /// <summary>Pushes the left stick one way and lets it go (axis 0 X, 1 Y with down positive).</summary>
        static void Stick(GameDriver game, int axis, float value)
        {
            game.Axis(axis, value);
            game.Frames(3);
            game.Axis(axis, 0);
            game.Frames(3);
        }

        /// <summary>Presses the A key and lets it go.</summary>
        static void KeyA(GameDriver game)
        {
            game.Key(Keys.A, true);
            game.Frames(3);
            game.Key(Keys.A, false);
            game.Frames(3);
        }

        /// <summary>Steps until the condition holds, skipping cutscenes with Start as they come.</summary>
        static void SkippingCutscenes(GameDriver game, Func<bool> condition, string what)
        {
            game.Until(() =>
            {
                if (game.SubState == "Cutscene" && !game.Get<bool>("TransitionActive"))
                    game.Press(Buttons.Start);
                return condition();
            }, 6000, what);
        }

        static void WaitForPlay(GameDriver game)
        {
            SkippingCutscenes(game, () => game.State == "SinglePlayer" && game.SubState == "Playing" && !game.Get<bool>("TransitionActive"), "play");
        }

        /// <summary>Main menu, Story Mode, new game, the opening cutscene skipped with Start: level 1.</summary>
        static void NewCampaign(GameDriver game)
        {
            game.ToMainMenu();
            if (game.MenuState == "Intro")
                game.Press(Buttons.X);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            WaitForPlay(game);
            Assert.Equal(1, game.Get<int>("level"));
        }

        /// <summary>Battle mode on the trial's map: the first wave pays 250, then Start and the pause menu's Shop.</summary>
        static void BattleShop(GameDriver game)
        {
            game.ToBattleMenu();
            game.StartBattle();
            game.Until(() => game.Player.Money == 250, 1500, "the first wave's money");
            game.Press(Buttons.Start);
            Assert.Equal("Paused", game.SubState);
            game.Press(Buttons.A);
            game.Until(() => game.SubState == "Timbers" && !game.Get<bool>("TransitionActive"), 600, "the shop");
        }

        [Fact]
        public void ShopSellsAnItemForItsPriceAndTheWeaponSelectEquipsIt()
        {
            GameDriver.Play(game =>
            {
                BattleShop(game);
                // Right to the weapons, down past the Cannon to the Shotgun (100).
                Stick(game, 0, 1);
                Stick(game, 1, 1);
                game.Press(Buttons.A);
                Assert.Equal(150, game.Player.Money);
                Assert.Contains("Shotgun", Upgrades(game));
                Assert.Contains(PlayerShip.Weapon.shotgun, game.Player.EnabledSecondaryWeapons);

                // In trial the Flamethrower (50, three rows down) stays locked: the lock screen shows and B closes it.
                Stick(game, 1, 1);
                Stick(game, 1, 1);
                Stick(game, 1, 1);
                game.Press(Buttons.A);
                Assert.True(game.Get<bool>("ShowLockScreen"));
                Assert.Equal(150, game.Player.Money);
                Assert.DoesNotContain("FlameThrower", Upgrades(game));
                game.Press(Buttons.B);

                // B opens the weapon select: A equips the first weapon (the missile), right and A the bought one.
                game.Press(Buttons.B);
                game.Press(Buttons.A);
                Assert.Equal(PlayerShip.Weapon.missile, game.Player.SecondaryWeapon);
                Stick(game, 0, 1);
                game.Press(Buttons.A);
                Assert.Equal(PlayerShip.Weapon.shotgun, game.Player.SecondaryWeapon);
                game.Press(Buttons.B);
                WaitForPlay(game);
                Assert.Equal(PlayerShip.Weapon.shotgun, game.Player.SecondaryWeapon);
            });
        }

        [Fact]
        public void BackInTheCampaignOpensTheShopWhichRefusesWhatTheMoneyDoesNotCover()
        {
            GameDriver.Play(game =>
            {
                NewCampaign(game);
                // Back skips the lessons; the pirates' chase ends level 1 and its cutscene leads to level 2.
                game.Press(Buttons.Back);
                SkippingCutscenes(game, () => game.Get<int>("level") == 2, "level 2");
                WaitForPlay(game);
                game.Press(Buttons.Back);
                game.Until(() => game.SubState == "Timbers" && !game.Get<bool>("TransitionActive"), 600, "the shop");
                // The first item, the Machine Gun Lv 2, costs 200.
                game.Press(Buttons.A);
                Assert.Equal(0, game.Player.Money);
                Assert.DoesNotContain("MachineGun1", Upgrades(game));
                Assert.False(game.Get<bool>("ShowLockScreen"));
            });
        }

        [Fact]
        public void StartPausesPlayAndBResumesIt()
        {
            GameDriver.Play(game =>
            {
                NewCampaign(game);
                game.Press(Buttons.Start);
                Assert.Equal("Paused", game.SubState);
                // The throttle held while paused moves nothing until B resumes play.
                Vector3 position = game.Player.Position;
                game.Axis(1, -1);
                game.Frames(100);
                Assert.Equal(position, game.Player.Position);
                game.Press(Buttons.B);
                Assert.Equal("Playing", game.SubState);
                game.Frames(100);
                Assert.True(Vector3.Distance(position, game.Player.Position) > 0.1f);
            });
        }

        [Fact]
        public void EndCurrentGameQuitsToTheMainMenu()
        {
            GameDriver.Play(game =>
            {
                NewCampaign(game);
                // Up from Quicksave wraps to Back, then End Current Game; A asks, A answers yes.
                game.Press(Buttons.Start);
                Stick(game, 1, -1);
                Stick(game, 1, -1);
                game.Press(Buttons.A);
                Assert.Equal("Question", game.Get<object>("PauseMenuState").ToString());
                game.Press(Buttons.A);
                game.Until(() => game.State == "Menu", 600, "the main menu");
                game.Frames(120);
                Assert.Equal("Main", game.MenuState);
            });
        }

        [Fact]
        public void SavingIntoASlotIsLoadedBackByANewGame()
        {
            string folder = Path.Combine(Path.GetTempPath(), "NashRevengeTests", Guid.NewGuid().ToString());
            Guide.IsTrialMode = false;
            try
            {
                Vector3 saved = Vector3.Zero;
                GameDriver.Play(game =>
                {
                    NewCampaign(game);
                    game.Frames(60);
                    game.Press(Buttons.Start);
                    saved = game.Player.Position;
                    // Down twice to Save, A, then A on the first numbered slot.
                    Stick(game, 1, 1);
                    Stick(game, 1, 1);
                    game.Press(Buttons.A);
                    game.Press(Buttons.A);
                    Assert.True(File.Exists(Path.Combine(folder, "SavedGames", "Nash Revenge Save Data", "Nash00001.sav")));
                }, folder);
                GameDriver.Play(game =>
                {
                    game.ToMainMenu();
                    Assert.NotEmpty(Upgrades(game));
                    game.Press(Buttons.DPadDown);
                    game.Press(Buttons.A);
                    game.Press(Buttons.DPadDown);
                    game.Press(Buttons.A);
                    Assert.Equal("Load", game.MenuState);
                    // The save names are read on a worker thread while the menu shows; the slot got a new name.
                    game.Until(() => game.Get<IList>("Names").Count == 6, 600, "the save names");
                    Assert.NotEqual("New Save", ((Game1.SaveName)game.Get<IList>("Names")[2]).DisplayName);
                    game.Press(Buttons.DPadDown);
                    game.Press(Buttons.A);
                    Assert.Equal("SinglePlayer", game.State);
                    Assert.Equal(1, game.Get<int>("level"));
                    Assert.Empty(Upgrades(game));
                    Assert.True(Vector3.Distance(saved, game.Player.Position) < 0.5f);
                }, folder);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TheKeyThatOpensTheLoadOrSavePageChoosesNoSlot()
        {
            string folder = Path.Combine(Path.GetTempPath(), "NashRevengeTests", Guid.NewGuid().ToString());
            Guide.IsTrialMode = false;
            try
            {
                GameDriver.Play(game =>
                {
                    NewCampaign(game);
                    // A on Quicksave writes the quicksave and the autosave (slot 0).
                    game.Press(Buttons.Start);
                    game.Press(Buttons.A);
                    // The A key on Load opens the list and stays there for a fresh press.
                    Stick(game, 1, 1);
                    KeyA(game);
                    Assert.Equal("Paused", game.SubState);
                    Assert.Equal("Load", game.Get<object>("PauseMenuState").ToString());
                    // The A key on Save opens the list and writes no numbered slot.
                    game.Press(Buttons.B);
                    Stick(game, 1, 1);
                    KeyA(game);
                    Assert.Equal("Save", game.Get<object>("PauseMenuState").ToString());
                    Assert.False(File.Exists(Path.Combine(folder, "SavedGames", "Nash Revenge Save Data", "Nash00001.sav")));
                }, folder);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TheLoadListOfAnUnreadableSaveNameFileLoadsNothing()
        {
            string folder = Path.Combine(Path.GetTempPath(), "NashRevengeTests", Guid.NewGuid().ToString());
            string saves = Path.Combine(folder, "SavedGames", "Nash Revenge Save Data");
            Directory.CreateDirectory(saves);
            // A name list cut off while it was written.
            File.WriteAllText(Path.Combine(saves, "SaveNamesList1.sav"), "<?xml version=\"1.0\"?>\n<SaveNameData>");
            Guide.IsTrialMode = false;
            try
            {
                GameDriver.Play(game =>
                {
                    game.ToMainMenu();
                    game.Press(Buttons.DPadDown);
                    game.Press(Buttons.A);
                    game.Press(Buttons.DPadDown);
                    game.Press(Buttons.A);
                    Assert.Equal("Load", game.MenuState);
                    Assert.Empty(game.Get<IList>("Names"));
                    game.Press(Buttons.A);
                    Assert.Equal("Menu", game.State);
                    Assert.Equal("Load", game.MenuState);
                }, folder);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }
    }
}
