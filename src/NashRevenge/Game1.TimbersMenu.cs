/*
 * Runs the shop screen that opens between levels. It loads its textures and camera once, then on
 * each update spins a preview of the player's ship, eases the camera between two fixed positions,
 * and reads pad and keyboard presses. Those presses move through a grid of item lists indexed by
 * categoryIndex and selectedIndex, buy items with Player.Money, or switch to a weapon-select
 * sub-screen. Buying goes through TimbersSelectWeapon, and opening weapon select first rebuilds
 * WeaponsToSelect and SecondaryWeaponBox from the player's current and enabled weapons. In trial
 * mode a lock screen can take over input until B closes it.
 */
#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace NashRevenge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Equips a bought item by its family. Each family's four tiers (base, 1, 2, 3) pick the
        /// same weapon, so tiers change nothing here. Only the MachineGun family sets
        /// PrimaryWeapon; every other listed family replaces SecondaryWeapon. Names with no case,
        /// such as Mine, leave both weapons unchanged.
        /// </summary>
        void TimbersSelectWeapon(UpgradeItems Weapon)
        {
            switch (Weapon)
            {
                // The Cannon family maps to machineGun, not to a weapon named after cannons.
                case UpgradeItems.Cannon:
                case UpgradeItems.Cannon1:
                case UpgradeItems.Cannon2:
                case UpgradeItems.Cannon3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.machineGun;

                    break;

                case UpgradeItems.x3Cannon:
                case UpgradeItems.x3Cannon1:
                case UpgradeItems.x3Cannon2:
                case UpgradeItems.x3Cannon3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.threeRoundBurst;

                    break;

                case UpgradeItems.MachineGun:
                case UpgradeItems.MachineGun1:
                case UpgradeItems.MachineGun2:
                case UpgradeItems.MachineGun3:

                    // This is the only branch that touches the primary slot, so buying a machine
                    // gun keeps the current secondary weapon.
                    Player.PrimaryWeapon = PlayerShip.Weapon.machineGunFast;

                    break;

                case UpgradeItems.BFC:
                case UpgradeItems.BFC1:
                case UpgradeItems.BFC2:
                case UpgradeItems.BFC3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.bigCannon;

                    break;

                case UpgradeItems.Shotgun:
                case UpgradeItems.Shotgun1:
                case UpgradeItems.Shotgun2:
                case UpgradeItems.Shotgun3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.shotgun;

                    break;

                case UpgradeItems.Missile:
                case UpgradeItems.Missile1:
                case UpgradeItems.Missile2:
                case UpgradeItems.Missile3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.missile;

                    break;

                case UpgradeItems.x3Missile:
                case UpgradeItems.x3Missile1:
                case UpgradeItems.x3Missile2:
                case UpgradeItems.x3Missile3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.missile2x;

                    break;

                case UpgradeItems.Torpedo:
                case UpgradeItems.Torpedo1:
                case UpgradeItems.Torpedo2:
                case UpgradeItems.Torpedo3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.torpedo;

                    break;

                case UpgradeItems.Adominator:
                case UpgradeItems.Adominator1:
                case UpgradeItems.Adominator2:
                case UpgradeItems.Adominator3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.torpedoFast;

                    break;

                case UpgradeItems.Flare:
                case UpgradeItems.Flare1:
                case UpgradeItems.Flare2:
                case UpgradeItems.Flare3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.grenade;

                    break;

                case UpgradeItems.FlameThrower:
                case UpgradeItems.FlameThrower1:
                case UpgradeItems.FlameThrower2:
                case UpgradeItems.FlameThrower3:

                    Player.SecondaryWeapon = PlayerShip.Weapon.flameThrower;

                    break;
            }
        }

        /// <summary>
        /// Steps forward through exactly three indices, wrapping 2 to 0: 0 gives 1, 1 gives 2, 2
        /// gives 0. It matches the Count-based wrap in UpdateTimbersMenu only while MainItemList
        /// holds three lists.
        /// </summary>
        int NextCategoryIndex(int Index)
        {
            if (Index < 2)
            {
                return Index + 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Mirror of NextCategoryIndex over the same three indices: 2 gives 1, 1 gives 0, 0 wraps
        /// to 2.
        /// </summary>
        int PrevCategoryIndex(int Index)
        {
            if (Index > 0)
            {
                return Index - 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Loads the shop textures and sets up the preview ship pose and the shop camera.
        /// Everything UpdateTimbersMenu reads from the camera or TShip fields is set here, so this
        /// must run before the first update.
        /// </summary>
        private void LoadTimbersMenu()
        {
            // Gives SecondaryWeaponBox a value before the first B press rebuilds it in
            // DetermineSecondaryWeaponEnabledBox.
            SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Adominator, 1, Rectangle.Empty, 43243, "fdds");

            TimbersMenuWeaponSelectBackground = Content.Load<Texture2D>("Content/Textures/Timbers/TimbersWeaponSelectBackground");
            TimbersMoneyStrikeThrough = Content.Load<Texture2D>("Content/Textures/Timbers/StrikeThrough");
            TimbersWeaponRing = Content.Load<Texture2D>("Content/Textures/Timbers/TimbersWeaponRing");
            TimbersAButtonPos = new Vector2(-45, -13);
            TimbersAButton = Content.Load<Texture2D>("Content/Textures/Timbers/TimbersA");
            TimbersBackground = Content.Load<Texture2D>("Content/Textures/Timbers/TimbersBackground");

            // The ship starts tilted 1 radian (about 57°) about the Z axis. UpdateTimbersMenu then
            // multiplies further Y-axis turns onto this quaternion.
            TShipPosition = new Vector3(0, 1.9f, 5.9f);
            TShipRotation = Quaternion.Identity;
            TShipRotation *= Quaternion.CreateFromAxisAngle(new Vector3(0, 0, 1), 1f);
            

            TimbersCamera = new Camera();
            // The two camera positions the update lerps between. Only myPosition moves; the
            // rotation below stays fixed, so zooming slides the camera without turning it.
            TimbersCameraNormal = new Vector3(-4, 1, -4);
            TimbersCameraZoomed = new Vector3(-3.0f, 2.5f, 2f);
            TimbersCamera.myPosition = TimbersCameraNormal;
            TimbersCamera.myViewport = defaultViewport;
            TimbersCamera.myRotation = new Quaternion(0, .92588f, 0, -.38778f);
            // The field of view is π/4 ÷ 0.75 = π/3, which is 60°. The aspect ratio comes from the
            // default viewport, so a 1280×720 viewport gives about 1.78. The near and far clip
            // planes are at 0.1 and 100.
            TimbersCamera.myProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 / 0.75f, defaultViewport.Width / (float)defaultViewport.Height, 0.1f, 100.0f);
        }

        /// <summary>
        /// Per-frame shop logic. It always animates the preview and camera. Then it either runs the
        /// purchase menu, the weapon-select screen, or the lock screen, and it ends with
        /// base.Update.
        /// </summary>
        void UpdateTimbersMenu(GameTime gameTime)
        {
            // First frame on the shop: pauses the in-game sound instances, swaps the music, and
            // makes sure the purchase list, not weapon select, is shown. Clearing the flag keeps
            // this from repeating every frame.
            if (TimbersFirstRun)
            {
                ResetVibration();

                AttackThemeInstance.Pause();
                NonAttackThemeInstance.Pause();
                BoatEngineInstance.Pause();

                MediaPlayer.Stop();
                MediaPlayer.Play(RickTimbersSong);

                TimbersWeaponSelect = false;
                TimbersFirstRun = false;
            }

            // Outside trial mode the lock screen is cleared every frame, so it can only stay up in
            // trial mode.
            if (!Guide.IsTrialMode)
            {
                ShowLockScreen = false;
            }

            #region TimbersBoring

            // LMS is taken before MS is refreshed, so it holds the previous frame's value.
            LMS = MS;
            EngineIndex = !EngineIndex;
            MS = Mouse.GetState();
            MouseState mouseState = Mouse.GetState();
            Vector2 MouseMovement = new Vector2(lastMouseLocation.X - mouseState.X,
                        lastMouseLocation.Y - mouseState.Y);
            lastMouseLocation = new Vector2(mouseState.X, mouseState.Y);

            TimbersCamera.Update();
            Player.EngineColor = Color.White;

            // Adds a constant idle spin of 0.001 rad per frame plus up to 0.05 rad from the right
            // stick. A full right push of X = 1.0 gives 0.051 rad that frame, and a full left push
            // gives −0.049, so the ship turns backward.
            TShipRotation *= Quaternion.CreateFromAxisAngle(new Vector3(0, 1, 0), .001f + Player.currentState.ThumbSticks.Right.X * .05f);

            float previewScale = .026f;

            // XNA multiplies left to right for row vectors. The model is scaled to 0.026, flipped
            // π about Y, given the accumulated TShipRotation, and only then moved to
            // TShipPosition, so it spins in place.
            TShipWorld = Matrix.CreateScale(previewScale) * Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateFromQuaternion(TShipRotation) * Matrix.CreateTranslation(TShipPosition);

            // Either trigger held pulls the camera toward the zoomed position, and releasing it
            // eases back.
            if (Player.currentState.IsButtonDown(Buttons.LeftTrigger) || Player.currentState.IsButtonDown(Buttons.RightTrigger))
            {
                // Lerping by 0.1 each frame closes 10% of the remaining gap, so movement slows as
                // the camera nears its target. From (-4, 1, -4) toward (-3, 2.5, 2), the first
                // frame reaches (-3.9, 1.15, -3.4).
                TimbersCamera.myPosition = Vector3.Lerp(TimbersCamera.myPosition, TimbersCameraZoomed, .1f);
            }
            else
            {
                TimbersCamera.myPosition = Vector3.Lerp(TimbersCamera.myPosition, TimbersCameraNormal, .1f);
            }
            #endregion
            
            if (!ShowLockScreen)
            {
                #region MenuLogic
                // The handlers below all run in the same frame in a fixed order: down, A, left,
                // right, B, up. A down press and an A press together buy the newly highlighted
                // item.
                if (!TimbersWeaponSelect)
                {
                    // Stick input counts only on the frame it crosses −0.75 from above, so holding
                    // the stick does not repeat the move.
                    if (((Player.currentState.ThumbSticks.Left.Y < -.75f &&
                        Player.lastState.ThumbSticks.Left.Y > -.75f) ||
                        CheckInput(Buttons.DPadDown, Player)) ||
                        (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        // Wraps to 0 past the last item. With an empty list Count − 1 is −1, so
                        // selectedIndex is set to 0.
                        if (selectedIndex < MainItemList[categoryIndex].Count - 1)
                        {
                            selectedIndex++;
                        }
                        else
                        {
                            selectedIndex = 0;
                        }
                        // The preview model is only refreshed when the category has an item to
                        // show.
                        if (MainItemList[categoryIndex].Count > 0)
                        {
                            DetermineActiveModelOnShip();
                        }
                    }
                    if (CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)))
                    {
                        // Guards the index, since selectedIndex can point past the end after a
                        // category change.
                        if (MainItemList[categoryIndex].Count > selectedIndex)
                        {
                            // If the cost is more than the player's money, the press does nothing
                            // and plays no sound.
                            if (MainItemList[categoryIndex][selectedIndex].Cost <= Player.Money)
                            {
                                // In trial mode only the FlameThrower and Mine names are blocked.
                                // Their numbered tiers are not in this check. A blocked purchase
                                // opens the lock screen instead.
                                if (!Guide.IsTrialMode || ((MainItemList[categoryIndex][selectedIndex].Name != UpgradeItems.FlameThrower &&
                                    MainItemList[categoryIndex][selectedIndex].Name != UpgradeItems.Mine)))
                                {
                                    TimbersBuy.Play(MenuVolume, 0, 0);
                                    // Every read of the selected entry happens before
                                    // DeterminePurchaseableItems, the last call in this block.
                                    Player.Money -= MainItemList[categoryIndex][selectedIndex].Cost;
                                    WeaponsAndUpgrades.Add(MainItemList[categoryIndex][selectedIndex].Name);
                                    TimbersSelectWeapon(MainItemList[categoryIndex][selectedIndex].Name);
                                    UpdateWeaponsEnabled();
                                    DeterminePurchaseableItems();
                                }
                                else
                                {
                                    ShowLockScreen = true;
                                }
                            }
                        }
                    }
                    // The left step also accepts the left shoulder button and uses the same edge
                    // test as the vertical moves.
                    if ((((Player.currentState.ThumbSticks.Left.X < -.75f &&
                        Player.lastState.ThumbSticks.Left.X > -.75f) ||
                        CheckInput(Buttons.DPadLeft, Player)) ||
                        CheckInput(Buttons.LeftShoulder, Player)) ||
                        (KS.IsKeyDown(Keys.Left) && LKS.IsKeyUp(Keys.Left)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        // Wraps using MainItemList.Count, unlike the three-index helpers used for
                        // skipping below.
                        if (categoryIndex > 0)
                        {
                            categoryIndex--;
                        }
                        else
                        {
                            categoryIndex = MainItemList.Count - 1;
                        }

                        // Clamps the selection to the new category's last item when the old index
                        // is too large. An empty category leaves selectedIndex as it was.
                        if (selectedIndex > MainItemList[categoryIndex].Count - 1)
                        {
                            if (MainItemList[categoryIndex].Count > 0)
                            {
                                selectedIndex = MainItemList[categoryIndex].Count - 1;
                            }
                        }

                        // Skips empty categories by stepping back up to twice more. For example,
                        // with list sizes [3, 0, 2] and a left press from category 2, the index
                        // reaches 1, which is empty, so it moves to 0. If every list is empty,
                        // categoryIndex stays on the empty one. The clamp above has already run,
                        // so selectedIndex can still exceed the final category's count; the bounds
                        // checks further down cover that.
                        if (MainItemList[categoryIndex].Count == 0)
                        {
                            if (MainItemList[PrevCategoryIndex(categoryIndex)].Count > 0)
                            {
                                categoryIndex = PrevCategoryIndex(categoryIndex);
                            }
                            else if (MainItemList[PrevCategoryIndex(PrevCategoryIndex(categoryIndex))].Count > 0)
                            {
                                categoryIndex = PrevCategoryIndex(PrevCategoryIndex(categoryIndex));
                            }
                        }
                    }
                    // Mirror of the left handler. It wraps forward and skips empty categories with
                    // NextCategoryIndex.
                    if (((Player.currentState.ThumbSticks.Left.X > .75f &&
                        Player.lastState.ThumbSticks.Left.X < .75f) ||
                        CheckInput(Buttons.DPadRight, Player)) ||
                        (CheckInput(Buttons.RightShoulder, Player) ||
                        (KS.IsKeyDown(Keys.Right) && LKS.IsKeyUp(Keys.Right))))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        if (categoryIndex < MainItemList.Count - 1)
                        {
                            categoryIndex++;
                        }
                        else
                        {
                            categoryIndex = 0;
                        }
                        if (selectedIndex > MainItemList[categoryIndex].Count - 1)
                        {
                            if (MainItemList[categoryIndex].Count > 0)
                            {
                                selectedIndex = MainItemList[categoryIndex].Count - 1;
                            }
                        }
                        if (MainItemList[categoryIndex].Count == 0)
                        {
                            if (MainItemList[NextCategoryIndex(categoryIndex)].Count > 0)
                            {
                                categoryIndex = NextCategoryIndex(categoryIndex);
                            }
                            else if (MainItemList[NextCategoryIndex(NextCategoryIndex(categoryIndex))].Count > 0)
                            {
                                categoryIndex = NextCategoryIndex(NextCategoryIndex(categoryIndex));
                            }
                        }
                    }
                    // Both weapon lists are rebuilt before the flag is set, so
                    // UpdateTimbersWeaponSelect has current data from the next frame on.
                    if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        DetermineWeaponsToSelect();
                        DetermineSecondaryWeaponEnabledBox();
                        TimbersWeaponSelect = true;
                    }
                    if (((Player.currentState.ThumbSticks.Left.Y > .75f &&
                        Player.lastState.ThumbSticks.Left.Y < .75f) ||
                        CheckInput(Buttons.DPadUp, Player)) ||
                        (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        // Wraps from the first item to the last. An empty list leaves
                        // selectedIndex unchanged.
                        if (selectedIndex > 0)
                        {
                            selectedIndex--;
                        }
                        else
                        {
                            if (MainItemList[categoryIndex].Count > 0)
                            {
                                selectedIndex = MainItemList[categoryIndex].Count - 1;
                            }
                        }
                        if (MainItemList[categoryIndex].Count > 0)
                        {
                            DetermineActiveModelOnShip();
                        }
                    }
                    // Clears every item's Selected flag and then sets one, so at most one item
                    // across all categories is marked.
                    for (int i = 0; i < MainItemList.Count; i++)
                    {
                        for (int j = 0; j < MainItemList[i].Count; j++)
                        {
                            MainItemList[i][j].Selected = false;
                        }
                    }

                    if (MainItemList[categoryIndex].Count > selectedIndex)
                    {
                        if (MainItemList[categoryIndex][selectedIndex] != null)
                        {
                            MainItemList[categoryIndex][selectedIndex].Selected = true;
                        }
                    }
                }
                else
                {
                    UpdateTimbersWeaponSelect();
                }
#endregion
            }
            else
            {
                // While the lock screen is up, UpdateLock runs and the menu gets no input. Only B
                // closes the lock screen here.
                UpdateLock();

                if (CheckInput(Buttons.B, Player) || CheckInput(Keys.B))
                {
                    ShowLockScreen = false;
                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                }

            }
            base.Update(gameTime);
        }

        #region WeaponSelect

        /// <summary>
        /// Rebuilds SecondaryWeaponBox from the currently equipped secondary weapon. It uses the
        /// same arguments as the matching case in DetermineWeaponsToSelect. A weapon with no case,
        /// such as grenade, leaves the previous box in place.
        /// </summary>
        void DetermineSecondaryWeaponEnabledBox()
        {

            switch (Player.SecondaryWeapon)
            {
                case PlayerShip.Weapon.bigCannon:
                    // Every rectangle is a 60×60 cell on the row at y = 420, at x = 60 × n. Here x
                    // = 120 puts the BFC cell at n = 2.
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.BFC, 0, new Rectangle(120, 420, 60, 60), 500,
                        "The BFC is by far \nthe most powerful weapon \nin the game the \nshots from this beast \nhave damage radius");
                    break;
                case PlayerShip.Weapon.missile2x:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.x3Missile, 0, new Rectangle(480, 420, 60, 60), 200,
                        "3x The Missiles \n3x The Power \n3x the Damage");
                    break;
                case PlayerShip.Weapon.machineGun:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Cannon, 0, new Rectangle(0, 420, 60, 60), 50,
                        "This basic cannon is \ngood against most units \nit can later be upgraded \nto a tri-barrel version");
                    break;
                case PlayerShip.Weapon.missile:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Missile, 0, new Rectangle(540, 420, 60, 60), 100,
                        "Basic Boat to Boat \n IR Missile \nUpgrade to Tri-Missile");

                    break;
                case PlayerShip.Weapon.threeRoundBurst:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.x3Cannon, 0, new Rectangle(660, 420, 60, 60), 75,
                        "A more powerful \nversion of the basic cannon \nfeaturing three barrels \nthis can be upgraded 2 more levels");
                    break;
                case PlayerShip.Weapon.flameThrower:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.FlameThrower, 0, new Rectangle(240, 420, 60, 60), 50,
                            "Light Enemies on fire \nwith this short range \nflamethrower");

                    break;
                case PlayerShip.Weapon.shotgun:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Shotgun, 0, new Rectangle(600, 420, 60, 60), 75,
                            "The Shotgun fires a spread \nshot affecting a large area but \nhas a short range");
                    break;
                case PlayerShip.Weapon.Mine:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Mine, 0, new Rectangle(180, 420, 60, 60), 50,
                            "Mines are Fun \nBe Careful not to hit them");
                    break;
                case PlayerShip.Weapon.torpedo:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Torpedo, 0, new Rectangle(420, 420, 60, 60), 100,
                        "Basic Ship to Ship \nTorpedo good against \nfrigates and other slow \nmoving targets");
                    break;
                case PlayerShip.Weapon.torpedoFast:
                    SecondaryWeaponBox = new PurchaseableItem(UpgradeItems.Adominator, 0, new Rectangle(360, 420, 60, 60), 200,
                        "The Adominator \nvideo game equivalent \nof the OTPFJ");
                    break;
            }
        }

        /// <summary>
        /// Replaces WeaponsToSelect with one entry per enabled secondary weapon, in the order of
        /// Player.EnabledSecondaryWeapons. A weapon enabled twice appears twice, and a weapon with
        /// no case here, such as grenade, adds nothing.
        /// </summary>
        void DetermineWeaponsToSelect()
        {
            // Clearing first keeps entries from an earlier visit from piling up, since this runs
            // on each B press.
            WeaponsToSelect.Clear();
            for (int i = 0; i < Player.EnabledSecondaryWeapons.Count; i++)
            {
                // The cases and arguments match DetermineSecondaryWeaponEnabledBox one for one, so
                // the equipped box and its list entry describe the same item.
                switch (Player.EnabledSecondaryWeapons[i])
                {
                    case PlayerShip.Weapon.bigCannon:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.BFC, 0, new Rectangle(120, 420, 60, 60), 500,
                            "The BFC is by far \nthe most powerful weapon \nin the game the \nshots from this beast \nhave damage radius"));
                        break;
                    case PlayerShip.Weapon.missile2x:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.x3Missile, 0, new Rectangle(480, 420, 60, 60), 200,
                            "3x The Missiles \n3x The Power \n3x the Damage"));
                        break;
                    case PlayerShip.Weapon.machineGun:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.Cannon, 0, new Rectangle(0, 420, 60, 60), 50,
                            "This basic cannon is \ngood against most units \nit can later be upgraded \nto a tri-barrel version"));
                        break;
                    case PlayerShip.Weapon.missile:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.Missile, 0, new Rectangle(540, 420, 60, 60), 100,
                            "Basic Boat to Boat \n IR Missile \nUpgrade to Tri-Missile"));

                        break;
                    case PlayerShip.Weapon.threeRoundBurst:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.x3Cannon, 0, new Rectangle(660, 420, 60, 60), 75,
                            "A more powerful \nversion of the basic cannon \nfeaturing three barrels \nthis can be upgraded 2 more levels"));
                        break;
                    case PlayerShip.Weapon.flameThrower:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.FlameThrower, 0, new Rectangle(240, 420, 60, 60), 50,
                                "Light Enemies on fire \nwith this short range \nflamethrower"));

                        break;
                    case PlayerShip.Weapon.shotgun:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.Shotgun, 0, new Rectangle(600, 420, 60, 60), 75,
                                "The Shotgun fires a spread \nshot affecting a large area but \nhas a short range"));

                        break;
                    case PlayerShip.Weapon.Mine:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.Mine, 0, new Rectangle(180, 420, 60, 60), 50,
                                "Mines are Fun \nBe Careful not to hit them"));

                        break;
                    case PlayerShip.Weapon.torpedo:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.Torpedo, 0, new Rectangle(420, 420, 60, 60), 100,
                            "Basic Ship to Ship \nTorpedo good against \nfrigates and other slow \nmoving targets"));
                        break;
                    case PlayerShip.Weapon.torpedoFast:
                        WeaponsToSelect.Add(new PurchaseableItem(UpgradeItems.Adominator, 0, new Rectangle(360, 420, 60, 60), 200,
                            "The Adominator \nvideo game equivalent \nof the OTPFJ"));
                        break;
                }
            }
        }

        #endregion
    }
}
