/*
 * Builds the shop list of weapon and ship upgrades, runs the Timbers weapon-select screen, and
 * picks which weapon model to draw for the selected shop item. DeterminePurchaseableItems rebuilds
 * MainItemList from WeaponsAndUpgrades, offering the next tier of each family. It then syncs each
 * WeaponsOnShip entry's Enabled flag with the player's enabled primary and secondary weapon lists.
 * UpdateTimbersWeaponSelect runs once per frame while the select screen is active. It uses
 * TimbersWeaponSelectFirstRun to rebuild its lists once on entry. DetermineActiveModelOnShip reads
 * the item at categoryIndex and selectedIndex in MainItemList, so that list must be built first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NashRevenge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Rebuilds the shop from scratch on every call, so the result always matches
        /// WeaponsAndUpgrades at that moment. Each family gets at most one entry, and a family
        /// whose top tier is owned gets none. Each entry holds the item, a tier number from 0 to 3,
        /// a 60x60 rectangle, a price and a caption whose \n breaks split it into lines.
        /// </summary>
        private void DeterminePurchaseableItems()
        {
            // Clearing first keeps repeated calls from stacking duplicate columns or items.
            MainItemList.Clear();
            MainItemList.Add(new List<PurchaseableItem>());
            MainItemList.Add(new List<PurchaseableItem>());
            MainItemList.Add(new List<PurchaseableItem>()); //Add three list items, one for each column display on the list of purchaseable items on screen.
            // The plain cannon is offered only when no cannon tier is owned. After that, the
            // x3Cannon chain below takes over the cannon's upgrade path.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Cannon3)))
            {
                if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Cannon2)) && !(WeaponsAndUpgrades.Contains(UpgradeItems.Cannon1)) && !(WeaponsAndUpgrades.Contains(UpgradeItems.Cannon)))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Cannon, 0, new Rectangle(0, 420, 60, 60), 100, "Cannon Lv 1\nStereotypical Pirate \nKilling Device"));
                }
            }

            // The checks run from highest tier down, so the highest owned tier decides the offer.
            // For example, owning Cannon and x3Cannon but not x3Cannon1 offers x3Cannon1 at 600.
            // Owning x3Cannon2 offers BFC3 at 3000, and owning BFC3 ends the chain. If Cannon is
            // not owned, nothing is added here.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.BFC3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon2))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.BFC3, 3, new Rectangle(120, 420, 60, 60), 3000, "Cannon Lv5 (BFC) \nNot A Stereotypical \nPirate Killing Device"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon1))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Cannon2, 2, new Rectangle(660, 420, 60, 60), 1200, "Cannon Lv4 \nStereotypical Pirate \nKilling Device"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Cannon1, 1, new Rectangle(660, 420, 60, 60), 600, "Cannon Lv3 \nStereotypical Pirate \nKilling Device"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Cannon))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Cannon, 0, new Rectangle(660, 420, 60, 60), 200, "Cannon Lv2 \nStereotypical Pirate \nKilling Device"));
                }
            }

            // The machine gun is the only family placed in column 0. Owning MachineGun and
            // MachineGun1 but not MachineGun2 reaches the MachineGun1 branch, which offers
            // MachineGun2 at 350.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun2))
                {
                    MainItemList[0].Add(new PurchaseableItem(UpgradeItems.MachineGun3, 3, new Rectangle(60, 420, 60, 60), 600, "Machine Gun Lv 4\nRelentless Pirate\nExtermination"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun1))
                {
                    MainItemList[0].Add(new PurchaseableItem(UpgradeItems.MachineGun2, 2, new Rectangle(60, 420, 60, 60), 350, "Machine Gun Lv 3\nRelentless Pirate\nExtermination"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun))
                {
                    MainItemList[0].Add(new PurchaseableItem(UpgradeItems.MachineGun1, 1, new Rectangle(60, 420, 60, 60), 200, "Machine Gun Lv 2\nRelentless Pirate\nExtermination"));
                }
                else
                {
                    // Unlike the cannon, missile and torpedo families, this family falls back to
                    // offering its base item when no tier is owned. So a new player always sees it
                    // in the shop.
                    MainItemList[0].Add(new PurchaseableItem(UpgradeItems.MachineGun, 0, new Rectangle(60, 420, 60, 60), 75, "Machine Gun Lv 1\nRelentless Pirate\nExtermination"));
                }
            }

            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun2))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Shotgun3, 3, new Rectangle(600, 420, 60, 60), 1200, "Shotgun Lv 4\nPerfect For Blasting \nAway Enemies"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun1))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Shotgun2, 2, new Rectangle(600, 420, 60, 60), 600, "Shotgun Lv 3\nPerfect For Blasting \nAway Enemies"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Shotgun1, 1, new Rectangle(600, 420, 60, 60), 200, "Shotgun Lv 2\nPerfect For Blasting \nAway Enemies"));
                }
                else
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Shotgun, 0, new Rectangle(600, 420, 60, 60), 100, "Shotgun Lv 1\nPerfect For Blasting \nAway Enemies"));
                }
            }

            // The base missile follows the cannon pattern: it is offered only while no Missile
            // tier is owned. The x3Missile chain below covers every later level.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Missile3)))
            {
                if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Missile2)) && !(WeaponsAndUpgrades.Contains(UpgradeItems.Missile1)) && !(WeaponsAndUpgrades.Contains(UpgradeItems.Missile)))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Missile, 0, new Rectangle(540, 420, 60, 60), 200, "Basic Boat to Boat \n IR Missile \nUpgrade to Tri-Missile"));
                }
            }

            // The tri-missile chain opens only once the base Missile is owned. It then offers
            // x3Missile at 400, x3Missile1 at 800, x3Missile2 at 1400 and x3Missile3 at 2000.
            // Owning x3Missile3 removes the family from the shop.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile2))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Missile3, 3, new Rectangle(480, 420, 60, 60), 2000, "Missile Lv 5 \nInfrared Tracking \nPirate Killing"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile1))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Missile2, 2, new Rectangle(480, 420, 60, 60), 1400, "Missile Lv 4 \nInfrared  Tracking \nPirate Killing"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Missile1, 1, new Rectangle(480, 420, 60, 60), 800, "Missile Lv 3 \nInfrared  Tracking \nPirate Killing"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Missile))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.x3Missile, 0, new Rectangle(480, 420, 60, 60), 400, "Missile Lv 2 \nInfrared  Tracking \nPirate Killing"));
                }
            }

            // The base torpedo is offered only while no Torpedo tier is owned. After it is bought,
            // the Adominator chain below provides levels 2 through 5.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo3)))
            {
                if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo2)) && !(WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo1)) && !(WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo)))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Torpedo, 0, new Rectangle(420, 420, 60, 60), 200, "Torpedo Lv 1 \nYou've Always Wanted \nTo Fire A Torpedo"));
                }
            }

            // This chain is gated on owning Torpedo, so with no torpedo bought nothing is added.
            // Owning Adominator1 but not Adominator2 offers Adominator2 at 1400.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Adominator3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.Adominator2))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Adominator3, 3, new Rectangle(360, 420, 60, 60), 2000, "Adominator Lv 5 \nYou've Always Wanted \nTo Fire A Torpedo"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Adominator1))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Adominator2, 2, new Rectangle(360, 420, 60, 60), 1400, "Adominator Lv 4 \nYou've Always Wanted \nTo Fire A Torpedo"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Adominator))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Adominator1, 1, new Rectangle(360, 420, 60, 60), 800, "Adominator Lv 3 \nYou've Always Wanted \nTo Fire A Torpedo"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Adominator, 0, new Rectangle(360, 420, 60, 60), 400, "Adominator Lv 2 \nYou've Always Wanted \nTo Fire A Torpedo"));
                }
            }
            // Like the machine gun, this family has an else branch, so Flamethrower Lv 1 at 50 is
            // offered when no tier is owned. Owning FlameThrower2 offers FlameThrower3 at 500.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower2))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.FlameThrower3, 3, new Rectangle(240, 420, 60, 60), 500, "Flamethrower Lv 4 \nSet 'em On Fire \nWatch 'em Burn"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower1))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.FlameThrower2, 2, new Rectangle(240, 420, 60, 60), 300, "Flamethrower Lv 3 \nSet 'em On Fire \nWatch 'em Burn"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.FlameThrower1, 1, new Rectangle(240, 420, 60, 60), 150, "Flamethrower Lv 2 \nSet 'em On Fire \nWatch 'em Burn"));
                }
                else
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.FlameThrower, 0, new Rectangle(240, 420, 60, 60), 50, "Flamethrower Lv 1 \nSet 'em On Fire \nWatch 'em Burn"));
                }

            }
            // Mines follow the same four-step ladder, from 50 for the first level up to 500 for
            // Mine3.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Mine3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.Mine2))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Mine3, 3, new Rectangle(180, 420, 60, 60), 500, "Mines Lv 4\nBe Careful!"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Mine1))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Mine2, 2, new Rectangle(180, 420, 60, 60), 300, "Mines Lv 3\nBe Careful!"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Mine))
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Mine1, 1, new Rectangle(180, 420, 60, 60), 150, "Mines Lv 2\nBe Careful!"));
                }
                else
                {
                    MainItemList[1].Add(new PurchaseableItem(UpgradeItems.Mine, 0, new Rectangle(180, 420, 60, 60), 50, "Mines Lv 1\nBe Careful!"));
                }
            }

            // Column 2 holds the ship-stat upgrades: boost, engine, armor and recovery. Their
            // rectangles use y 480, while the weapons use y 420. Prices double each level: 100,
            // 200, 400, 800.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Boost3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.Boost2))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Boost3, 3, new Rectangle(300, 480, 60, 60), 800, "Boost Lv 4\nLonger Faster"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Boost1))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Boost2, 2, new Rectangle(300, 480, 60, 60), 400, "Boost Lv 3\nLonger Faster"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Boost))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Boost1, 1, new Rectangle(300, 480, 60, 60), 200, "Boost Lv 2\nLonger Faster"));
                }
                else
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Boost, 0, new Rectangle(300, 480, 60, 60), 100, "Boost Lv 1\nLonger Faster"));
                }
            }

            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Engine3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.Engine2))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Engine3, 3, new Rectangle(240, 480, 60, 60), 800, "Engine Lv 4 \nGo Faster Kill Faster"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Engine1))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Engine2, 2, new Rectangle(240, 480, 60, 60), 400, "Engine Lv 3 \nGo Faster Kill Faster"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Engine))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Engine1, 1, new Rectangle(240, 480, 60, 60), 200, "Engine Lv 2 \nGo Faster Kill Faster"));
                }
                else
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Engine, 0, new Rectangle(240, 480, 60, 60), 100, "Engine Lv 1 \nGo Faster Kill Faster"));
                }
            }

            // The Health items are captioned as Armor; the upgrade names and the on-screen text
            // differ.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.Health3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.Health2))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Health3, 3, new Rectangle(180, 480, 60, 60), 800, "Armor Lv 4 \nSuit Up!"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Health1))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Health2, 2, new Rectangle(180, 480, 60, 60), 400, "Armor Lv 3 \nSuit Up!"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.Health))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Health1, 1, new Rectangle(180, 480, 60, 60), 200, "Armor Lv 2 \nSuit Up!"));
                }
                else
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.Health, 0, new Rectangle(180, 480, 60, 60), 100, "Armor Lv 1 \nSuit Up!"));
                }
            }

            // When every tier of every family is owned, column 2 ends up empty, and so can the
            // other columns.
            if (!(WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge3)))
            {
                if (WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge2))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.HealthCharge3, 3, new Rectangle(360, 480, 60, 60), 800, "Recover Speed Lv 4\nRecover Faster"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge1))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.HealthCharge2, 2, new Rectangle(360, 480, 60, 60), 400, "Recover Speed Lv 3\nRecover Faster"));
                }
                else if (WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge))
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.HealthCharge1, 1, new Rectangle(360, 480, 60, 60), 200, "Recover Speed Lv 2\nRecover Faster"));
                }
                else
                {
                    MainItemList[2].Add(new PurchaseableItem(UpgradeItems.HealthCharge, 0, new Rectangle(360, 480, 60, 60), 100, "Recover Speed Lv 1\nRecover Faster"));
                }
            }
            // Syncs each ship weapon with the player's weapon lists. A weapon counts as enabled if
            // its Name appears in either the primary or the secondary list.
            for (int c = 0; c < WeaponsOnShip.Count; c++)
            {
                // Resetting to false first means a weapon dropped from both lists is turned off,
                // not left enabled from an earlier call.
                WeaponsOnShip[c].Enabled = false;
                if (Player.EnabledSecondaryWeapons.Contains(WeaponsOnShip[c].Name))
                    WeaponsOnShip[c].Enabled = true;
                if (Player.EnabledPrimaryWeapons.Contains(WeaponsOnShip[c].Name))
                    WeaponsOnShip[c].Enabled = true;
            }
        }

        /// <summary>
        /// Per-frame handler for the weapon-select screen. Left and right cycle WeaponSelectIndex
        /// with wraparound. B leaves the screen, and A equips the highlighted secondary weapon.
        /// Each button check compares the current and previous state, so a held button or key fires
        /// once, not every frame.
        /// </summary>
        private void UpdateTimbersWeaponSelect()
        {
            // On the first frame after entry, the selectable weapons and the enabled-box state are
            // rebuilt once, then the flag is cleared. This keeps the rebuild from running every
            // frame.
            if (TimbersWeaponSelectFirstRun)
            {
                DetermineWeaponsToSelect();
                DetermineSecondaryWeaponEnabledBox();
                TimbersWeaponSelectFirstRun = false;
            }
            // Left can come from a shoulder button, the D-pad, the Left key, or either of two pad
            // states. For the pad states, the left stick must cross past -0.75 this frame: -0.8
            // now and -0.5 last frame counts, but -0.8 on both frames does not.
            if (CheckInput(Buttons.LeftShoulder, Player) || CheckInput(Buttons.DPadLeft, Player) || (Player.currentState2.ThumbSticks.Left.X < -.75f && Player.lastState2.ThumbSticks.Left.X > -.75f) || (Player.currentState.ThumbSticks.Left.X < -.75f && Player.lastState.ThumbSticks.Left.X > -.75f) || (KS.IsKeyDown(Keys.Left) && LKS.IsKeyUp(Keys.Left)))
            {
                MenuClick.Play(MenuSoundVolume, 0, 0);
                if (WeaponSelectIndex > 0)
                {
                    WeaponSelectIndex--;
                   
                }
                else
                {
                    // Pressing left at index 0 wraps to the last entry. With 3 weapons, the index
                    // goes from 0 to 2.
                    WeaponSelectIndex = WeaponsToSelect.Count - 1;
                }
            }
            // Mirrors the left handler with a +0.75 threshold. Moving past the last entry wraps
            // back to 0.
            if (CheckInput(Buttons.RightShoulder, Player) || CheckInput(Buttons.DPadRight, Player) || (Player.currentState2.ThumbSticks.Left.X > .75f && Player.lastState2.ThumbSticks.Left.X < .75f) || (Player.currentState.ThumbSticks.Left.X > .75f && Player.lastState.ThumbSticks.Left.X < .75f) || (KS.IsKeyDown(Keys.Right) && LKS.IsKeyUp(Keys.Right)))
            {
                MenuClick.Play(MenuSoundVolume, 0, 0);
                if (WeaponSelectIndex < WeaponsToSelect.Count - 1)
                {
                    WeaponSelectIndex++;
                   
                }
                else
                {
                    WeaponSelectIndex = 0;
                }
            }
            // B exits the screen. From the Timbers substate it goes through ActivateTransition to
            // Playing. From any other substate it switches to Playing at once, with no transition.
            if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B) || (Player.currentState2.IsButtonDown(Buttons.B) && Player.lastState2.IsButtonUp(Buttons.B))))
            {
                MenuSelect.Play(MenuSoundVolume, 0, 0);
                if (CurrentSubState == GameSubState.Timbers)
                {
                    ActivateTransition(GameSubState.Playing);
                    // Autosave runs only outside BorderPirateMode and only while the player's
                    // health is above 10. At exactly 10 health, no save is made.
                    if (!BorderPirateMode && Player.health > 10)
                    {
                        Autosave(true);
                    }
                }
                else
                {
                    CurrentSubState = GameSubState.Playing;
                }
                // ChangeWeapon is called on exit so any secondary weapon picked here takes effect
                // when play resumes.
                ChangeWeapon();
                // Setting both first-run flags back to true makes the next visit to this screen,
                // or to the pause screen, rebuild its state again.
                TimbersWeaponSelectFirstRun = true;
                PauseFirstRun = true;
            }
            // A picks the highlighted entry as the secondary weapon. It plays no sound and does
            // nothing when there are no weapons to select.
            if (CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A) || (Player.currentState2.IsButtonDown(Buttons.A) && Player.lastState2.IsButtonUp(Buttons.A))))
            {
                if (WeaponsToSelect.Count > 0)
                {
                    // WeaponSelectIndex also indexes EnabledSecondaryWeapons. Any WeaponsToSelect
                    // entry at or beyond that list's count cannot be equipped.
                    if (WeaponSelectIndex < Player.EnabledSecondaryWeapons.Count)
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        Player.SecondaryWeapon = Player.EnabledSecondaryWeapons[WeaponSelectIndex];
                        // After equipping, ChangeWeapon applies the choice and the enabled box is
                        // recomputed. This keeps the on-screen marker in step with the new
                        // SecondaryWeapon.
                        ChangeWeapon();
                        DetermineSecondaryWeaponEnabledBox();
                    }
                }
            }
        }

        /// <summary>
        /// Maps the currently highlighted shop item to TimbersDrawWeaponIndex, which picks a weapon
        /// model to show. All four tiers of a family share one index.
        /// </summary>
        void DetermineActiveModelOnShip()
        {

            // There is no bounds check, so categoryIndex and selectedIndex must point at an
            // existing item in the latest MainItemList. A column can become empty after a rebuild.
            switch (MainItemList[categoryIndex][selectedIndex].Name)
            {
                case UpgradeItems.Cannon:
                case UpgradeItems.Cannon1:
                case UpgradeItems.Cannon2:
                case UpgradeItems.Cannon3:
                    TimbersDrawWeaponIndex = 0;
                    break;
                // The x3Cannon tiers get their own index, 1, apart from the plain cannon's 0, even
                // though the shop shows them as the cannon's later levels.
                case UpgradeItems.x3Cannon:
                case UpgradeItems.x3Cannon1:
                case UpgradeItems.x3Cannon2:
                case UpgradeItems.x3Cannon3:
                    TimbersDrawWeaponIndex = 1;
                    break;
                case UpgradeItems.MachineGun:
                case UpgradeItems.MachineGun1:
                case UpgradeItems.MachineGun2:
                case UpgradeItems.MachineGun3:
                    TimbersDrawWeaponIndex = 2;
                    break;
                // BFC3, which the shop offers after x3Cannon2, maps to index 3 rather than to
                // either cannon index.
                case UpgradeItems.BFC:
                case UpgradeItems.BFC1:
                case UpgradeItems.BFC2:
                case UpgradeItems.BFC3:
                    TimbersDrawWeaponIndex = 3;
                    break;
                case UpgradeItems.Shotgun:
                case UpgradeItems.Shotgun1:
                case UpgradeItems.Shotgun2:
                case UpgradeItems.Shotgun3:
                    TimbersDrawWeaponIndex = 4;
                    break;
                case UpgradeItems.Missile:
                case UpgradeItems.Missile1:
                case UpgradeItems.Missile2:
                case UpgradeItems.Missile3:
                    TimbersDrawWeaponIndex = 5;
                    break;
                case UpgradeItems.x3Missile:
                case UpgradeItems.x3Missile1:
                case UpgradeItems.x3Missile2:
                case UpgradeItems.x3Missile3:
                    TimbersDrawWeaponIndex = 6;
                    break;
                case UpgradeItems.Torpedo:
                case UpgradeItems.Torpedo1:
                case UpgradeItems.Torpedo2:
                case UpgradeItems.Torpedo3:
                    TimbersDrawWeaponIndex = 7;
                    break;
                case UpgradeItems.Adominator:
                case UpgradeItems.Adominator1:
                case UpgradeItems.Adominator2:
                case UpgradeItems.Adominator3:
                    TimbersDrawWeaponIndex = 8;
                    break;
                case UpgradeItems.Flare:
                case UpgradeItems.Flare1:
                case UpgradeItems.Flare2:
                case UpgradeItems.Flare3:
                    TimbersDrawWeaponIndex = 9;
                    break;
                case UpgradeItems.FlameThrower:
                case UpgradeItems.FlameThrower1:
                case UpgradeItems.FlameThrower2:
                case UpgradeItems.FlameThrower3:
                    TimbersDrawWeaponIndex = 10;
                    break;
                // Items with no weapon model, such as the boost, engine, armor, recovery and mine
                // upgrades listed in the shop, give -1.
                default:
                    TimbersDrawWeaponIndex = -1;
                    break;
            }
        }
    }
}
