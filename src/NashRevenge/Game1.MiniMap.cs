/*
 * Keeps the minimap in step with the player and draws it, and turns the owned upgrade list into
 * the player's weapons, stats and selector icons. UpdateBlackFog converts the player's X and Z
 * into map coordinates and places the map and fog layers. UpdateMapPositions then rebuilds the
 * icon list from nearby ships and turrets, using the MiniMapPosition that UpdateBlackFog left
 * behind, and DrawMiniMap renders the radar and icons inside the minimap viewport. On the weapons
 * side, UpdateWeaponsEnabled rebuilds the enabled weapon lists, per-tier damage and heat values
 * and icon images from WeaponsAndUpgrades. AddToWeaponIndex steps the selector through twelve
 * slots and passes over slots whose weapon is not owned.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using GT2FlightSim;


namespace NashRevenge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    /// 
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Methods

        /// <summary>
        /// Places the map layer and both fog layers for the current frame. The world's X and Z axes
        /// become the map's horizontal and vertical axes, and Y is ignored.
        /// </summary>
        void UpdateBlackFog()
        {
            // Scales world X and Z by MiniMapScaleFactor. For example, with a factor of 2 and the
            // player at X=10, Z=30, this gives (20, 60).
            MiniMapPlayerPos = new Vector2(MiniMapScaleFactor * Player.Position.X,
                MiniMapScaleFactor * Player.Position.Z);
            // While ChangeMiniMap is set, MiniMapPosition and GreyFogPos keep whatever values they
            // had before, so the map stays frozen in place.
            if (!ChangeMiniMap)
            {
                if (MiniMode)
                {
                    // Shifts the whole map so that the player's scaled point lands on
                    // MiniMiniSize. With player (20, 60) and MiniMiniSize (64, 64), the map goes
                    // to (44, 4), and adding (20, 60) back puts the player at (64, 64).
                    MiniMapPosition = -MiniMapPlayerPos + MiniMiniSize;
                    // In mini mode the grey fog is fixed relative to MiniMiniSize and does not
                    // follow the player, because the map already moves under it.
                    GreyFogPos = new Vector2(-256, -256) + MiniMiniSize;
                }
                else
                {
                    // In full mode the map is pinned to the viewport origin, so icon positions are
                    // just the scaled world coordinates.
                    MiniMapPosition = Vector2.Zero;
                    // The grey fog follows the player instead, at the player's map point minus 256
                    // on each axis. Player (20, 60) puts it at (-236, -196).
                    GreyFogPos = MiniMapPlayerPos - new Vector2(256, 256);
                }
            }
            // Copied in every mode, including while ChangeMiniMap freezes MiniMapPosition, so the
            // black fog always moves together with the map layer.
            BlackFogPos = MiniMapPosition;
        }

        /// <summary>
        /// Rebuilds the minimap icon list from scratch. Each position is MiniMapPosition plus the
        /// object's scaled X and Z, so it relies on UpdateBlackFog having run first in the frame;
        /// otherwise the icons use the previous map offset.
        /// </summary>
        void UpdateMapPositions()
        {
            // Cleared on every call, so the list holds only what this call adds and nothing stale
            // carries over.
            MiniMapObjects.Clear();
            // While RemovingShips is set, no ship or turret icons are added and the list stays
            // empty. Only the player's icon below is refreshed.
            if (!RemovingShips)
            {
                for (int i = 0; i < EnemyShips.Count; i++)
                {
                    // The distance test is in full 3D, so height difference counts too. Only
                    // objects strictly closer than 37 world units are shown.
                    if (Vector3.Distance(EnemyShips[i].Position, Player.Position) < 37)
                    {
                        // Deployers get their own type so that DrawMiniMap can tint them
                        // differently; every other ship type becomes a plain enemy icon.
                        if (EnemyShips[i].Type == EnemyShip.ShipType.Deployer)
                        {
                            // Uses the same scale-and-offset formula as the player's icon, so an
                            // icon's distance from the player on the map equals the scale factor
                            // times their X and Z separation.
                            MiniMapObjects.Add(new MiniMapObject(
                                MiniMapPosition + new Vector2(MiniMapScaleFactor *
                                EnemyShips[i].Position.X, MiniMapScaleFactor *
                                EnemyShips[i].Position.Z), MiniMapObject.MiniMapType.deployer));
                        }
                        else
                        {
                            MiniMapObjects.Add(new MiniMapObject(
                                MiniMapPosition + new Vector2(MiniMapScaleFactor *
                                EnemyShips[i].Position.X, MiniMapScaleFactor *
                                EnemyShips[i].Position.Z), MiniMapObject.MiniMapType.enemy));
                        }
                    }
                }
                // Turrets have no type of their own and are added as ordinary enemy icons.
                foreach (Turret t in Turrets)
                {
                    if (Vector3.Distance(t.Position, Player.Position) < 37)
                    {
                        // Added under the same distance limit as ships, so a turret only appears
                        // while it is within 37 units of the player.
                        MiniMapObjects.Add(new MiniMapObject(
                            MiniMapPosition + new Vector2(MiniMapScaleFactor *
                            t.Position.X, MiniMapScaleFactor *
                            t.Position.Z), MiniMapObject.MiniMapType.enemy));
                    }
                }
            }
            // The player is kept apart from MiniMapObjects and drawn separately by DrawMiniMap. In
            // mini mode this position always works out to MiniMiniSize.
            PlayerMiniMapObject = new MiniMapObject(MiniMapPosition + new Vector2(
                MiniMapScaleFactor * Player.Position.X, MiniMapScaleFactor *
                Player.Position.Z), MiniMapObject.MiniMapType.player);
        }

        /// <summary>
        /// Draws the radar and the icon list into MiniMapPort, then hands the screen back to
        /// defaultViewport. Positions come straight from UpdateMapPositions, so they are relative
        /// to the minimap viewport's corner.
        /// </summary>
        void DrawMiniMap()
        {

            // Switching the viewport first makes all sprite coordinates below relative to the
            // minimap area, and it clips drawing to that area.
            GraphicsDevice.Viewport = MiniMapPort;
            // In Deferred mode sprites are drawn in submission order when End is called, so the
            // radar drawn first sits underneath the icons.
            spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend);
            // The empty branch hides the radar only when ChangeMiniMap is true and
            // BorderPirateMode is false. In every other combination the radar is drawn. The
            // non-short-circuit & evaluates both flags, which has no side effect here.
            if (!BorderPirateMode & ChangeMiniMap)
            {
            }
            else
            {
                // The radar image is drawn at the player's icon position, rotated by
                // Player.MiniMapRotation around RadarOffset, at scale 1.
                spriteBatch.Draw(RadarImage,PlayerMiniMapObject.Pos,null, Color.White, Player.MiniMapRotation, RadarOffset, 1f, SpriteEffects.None, 0f);
            }
            // Icons are drawn in list order, so later entries cover earlier ones where they
            // overlap.
            for (int i = 0; i < MiniMapObjects.Count; i++)
            {
                // Types with no case here, such as player, are skipped without drawing.
                switch (MiniMapObjects[i].Type)
                {
                    case MiniMapObject.MiniMapType.Quest:
                        // Each case picks a different source rectangle from the MiniMapIcons
                        // sheet; the Pos field gives the top-left corner, not the centre.
                        spriteBatch.Draw(MiniMapIcons, MiniMapObjects[i].Pos,
                            new Rectangle(10, 0, 9, 10), Color.White);
                        break;
                    case MiniMapObject.MiniMapType.enemy:
                        spriteBatch.Draw(MiniMapIcons, MiniMapObjects[i].Pos, new Rectangle(26, 0, 5, 5), Color.White);
                        break;
                    case MiniMapObject.MiniMapType.deployer:
                        // A deployer uses the same sprite as an enemy but tinted green, so the two
                        // differ only in colour.
                        spriteBatch.Draw(MiniMapIcons, MiniMapObjects[i].Pos, new Rectangle(26, 0, 5, 5), Color.Green);
                        break;
                    case MiniMapObject.MiniMapType.RickTimbers:
                        spriteBatch.Draw(MiniMapIcons, MiniMapObjects[i].Pos, new Rectangle(0, 20, 32, 19),Color.White);
                        break;
                }
            }
            // Because the batch is Deferred, the sprites are actually drawn here, so End has to
            // come before the viewport is restored or they would land in the full-screen viewport.
            spriteBatch.End();
            // Restores the full-screen viewport so that drawing done after this call is not
            // clipped to the minimap.
            GraphicsDevice.Viewport = defaultViewport;
        }

        /// <summary>
        /// Opens the weapon selector and starts its fade-in.
        /// </summary>
        void ActivateWeaponSelector()
        {
            // The guard keeps repeated calls while the selector is already open from restarting
            // the fade-in.
            if (!WeaponSelectorEnabled)
            {

                WeaponSelectorEnabled = true;
                WeaponFadeIn = true;
            }
        }
        /// <summary>
        /// Moves the selector index one slot forward, or backward when Subtract is true, over
        /// twelve slots numbered 0 to 11. Index is passed by ref, so the caller's variable holds
        /// the result. IconsOfWeapons must have at least twelve entries because the index is read
        /// directly.
        /// </summary>
        public void AddToWeaponIndex(bool Subtract, ref int Index)
        {

            // Moving forward wraps from 11 back to 0. For example, 5 becomes 6, and 11 becomes 0.
            if (!Subtract)
            {
                if (Index < 11)
                {
                    Index += 1;
                }
                else
                {
                    Index = 0;
                }
            }
            else
            {
                // Moving backward wraps from 0 to 11. For example, 3 becomes 2, and 0 becomes 11.
                if (Index > 0)
                {
                    Index -= 1;
                }
                else
                {
                    Index = 11;
                }
            }
            // Slots whose weapon type is not owned are skipped by calling this method again in the
            // same direction. When no slot's weapon is owned, no skipping happens.
            if (!WeaponsAndUpgrades.Contains(IconsOfWeapons[Index].Type) && Array.Exists(IconsOfWeapons, icon => WeaponsAndUpgrades.Contains(icon.Type)))
            {
                // Each recursion moves one more slot. With at least one owned slot, it stops
                // within eleven further steps, on the nearest owned slot in that direction.
                AddToWeaponIndex(Subtract, ref Index);
            }
            // Runs once per recursion level. Since Index is by ref and the inner calls finish
            // first, every run sees the final index.
            DetermineWeaponSelectorAngle();
        }

        /// <summary>
        /// Rebuilds the player's weapon lists, weapon stats, selector icons and ship stats from
        /// WeaponsAndUpgrades. Everything starts from defaults on each call, so dropping an item
        /// from the collection takes effect the next time this runs.
        /// </summary>
        void UpdateWeaponsEnabled()
        {
            // Icons are reset before the loop so that only weapons still owned get their image
            // rectangles filled in again.
            ResetIconsOfWeapons();
            Player.EnabledPrimaryWeapons.Clear();
            Player.EnabledSecondaryWeapons.Clear();
            // Default ship stats for when the matching upgrade line is not owned. The Engine,
            // HealthCharge and Health cases overwrite these.
            Player.SpeedFactor = .625f;
            Player.OverHeatValue = 250;
            Player.MaxHealth = 125.0f;
            Player.HealthRechargeCount = 60;
            // Tier choice never depends on loop order, because every case checks the whole
            // collection with Contains. Loop order only decides the order in which weapons are
            // appended to the enabled lists.
            foreach (UpgradeItems item in WeaponsAndUpgrades)
            {
                switch (item)
                {
                    // The base cannon is left out when x3Cannon or BFC3 is owned, so those items
                    // replace it rather than sitting beside it.
                    case UpgradeItems.Cannon:
                        if (!WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon) &&
                            !WeaponsAndUpgrades.Contains(UpgradeItems.BFC3))
                        {
                            IconsOfWeapons[0].WeaponImageRect = new Rectangle(300, 0, 150, 150);
                            // The cannon enables the machineGun entry in the secondary list, while
                            // the MachineGun item below fills the primary list.
                            Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.machineGun);
                            // Tiers are checked from highest to lowest, so the best owned tier
                            // wins. Owning Cannon1 and Cannon3 gives Damage 30 and Heat 10.
                            if (WeaponsAndUpgrades.Contains(UpgradeItems.Cannon3))
                            {
                                // The icon's Y offset grows by 60 per tier: 60 for base, 120 for
                                // tier 1, 180 for tier 2 and 240 for tier 3. The X offset picks
                                // the weapon's column, and the same layout holds for every weapon
                                // below.
                                IconsOfWeapons[0].ImageRect = new Rectangle(0, 240, 60, 60);
                                Cannon.Damage = 30;
                                Cannon.Heat = 10;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.Cannon2))
                            {
                                IconsOfWeapons[0].ImageRect = new Rectangle(0, 180, 60, 60);
                                Cannon.Damage = 25;
                                Cannon.Heat = 20;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.Cannon1))
                            {
                                IconsOfWeapons[0].ImageRect = new Rectangle(0, 120, 60, 60);
                                Cannon.Damage = 17;
                                Cannon.Heat = 10;
                            }
                            else
                            {
                                // Base tier when the cannon is owned without upgrades: Damage 15,
                                // Heat 10, top icon row.
                                IconsOfWeapons[0].ImageRect = new Rectangle(0, 60, 60, 60);
                                Cannon.Damage = 15;
                                Cannon.Heat = 10;
                            }
                        }
                        break;
                    // The only case that adds to EnabledPrimaryWeapons, so with no MachineGun item
                    // the primary list stays empty.
                    case UpgradeItems.MachineGun:
                        IconsOfWeapons[1].WeaponImageRect = new Rectangle(300, 150, 150, 150);
                        Player.EnabledPrimaryWeapons.Add(PlayerShip.Weapon.machineGunFast);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun3))
                        {
                            IconsOfWeapons[1].ImageRect = new Rectangle(60, 240, 60, 60);
                            MachineGun.Damage = 12;
                            MachineGun.Heat = 1;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun2))
                        {
                            IconsOfWeapons[1].ImageRect = new Rectangle(60, 180, 60, 60);
                            MachineGun.Damage = 8;
                            MachineGun.Heat = 1;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.MachineGun1))
                        {
                            IconsOfWeapons[1].ImageRect = new Rectangle(60, 120, 60, 60);
                            MachineGun.Damage = 6;
                            MachineGun.Heat = 2;
                        }
                        else
                        {
                            IconsOfWeapons[1].ImageRect = new Rectangle(60, 60, 60, 60);
                            MachineGun.Damage = 5;
                            MachineGun.Heat = 3;
                        }
                        break;
                    // Keyed on BFC3. The big cannon fills slot 2, and owning BFC3 also blocks the
                    // Cannon and x3Cannon cases.
                    case UpgradeItems.BFC3:
                        IconsOfWeapons[2].WeaponImageRect = new Rectangle(450, 150, 150, 150);
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.bigCannon);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.BFC3))
                        {
                            IconsOfWeapons[2].ImageRect = new Rectangle(120, 240, 60, 60);
                            BFC.Heat = 50;
                            BFC.Damage = 7;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.BFC2))
                        {
                            IconsOfWeapons[2].ImageRect = new Rectangle(120, 180, 60, 60);
                            BFC.Heat = 60;
                            BFC.Damage = 6;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.BFC1))
                        {
                            IconsOfWeapons[2].ImageRect = new Rectangle(120, 120, 60, 60);
                            BFC.Heat = 80;
                            BFC.Damage = 5;
                        }
                        else
                        {
                            IconsOfWeapons[2].ImageRect = new Rectangle(120, 60, 60, 60);
                            BFC.Heat = 100;
                            BFC.Damage = 4;
                        }
                        break;
                    // Flare enables grenade in slot 5. Speed and TurnSpeed are 0.75 and 0.05 on
                    // every tier, so only Heat and Damage change.
                    case UpgradeItems.Flare:
                        IconsOfWeapons[5].WeaponImageRect = new Rectangle(0, 300, 150, 150);
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.grenade);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Flare3))
                        {
                            IconsOfWeapons[5].ImageRect = new Rectangle(300, 240, 60, 60);
                            Grenade.Heat = 50;
                            Grenade.Damage = 20;
                            Grenade.Speed = .75f;
                            Grenade.TurnSpeed = .05f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Flare2))
                        {
                            IconsOfWeapons[5].ImageRect = new Rectangle(300, 180, 60, 60);
                            Grenade.Heat = 40;
                            Grenade.Damage = 15;
                            Grenade.Speed = .75f;
                            Grenade.TurnSpeed = .05f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Flare1))
                        {
                            IconsOfWeapons[5].ImageRect = new Rectangle(300, 120, 60, 60);
                            Grenade.Heat = 65;
                            Grenade.Damage = 12;
                            Grenade.Speed = .75f;
                            Grenade.TurnSpeed = .05f;
                        }
                        else
                        {
                            IconsOfWeapons[5].ImageRect = new Rectangle(300, 60, 60, 60);
                            Grenade.Heat = 50;
                            Grenade.Damage = 10;
                            Grenade.Speed = .75f;
                            Grenade.TurnSpeed = .05f;
                        }
                        break;
                    // The flamethrower in slot 4 changes only Damage, from 0.5 at base to 3 at
                    // tier 3. Its Heat is not set here.
                    case UpgradeItems.FlameThrower:
                        IconsOfWeapons[4].WeaponImageRect = new Rectangle(150, 0, 150, 150);
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.flameThrower);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower3))
                        {
                            IconsOfWeapons[4].ImageRect = new Rectangle(240, 240, 60, 60);
                            FlameThrower.Damage = 3;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower2))
                        {
                            IconsOfWeapons[4].ImageRect = new Rectangle(240, 180, 60, 60);
                            FlameThrower.Damage = 2;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.FlameThrower1))
                        {
                            IconsOfWeapons[4].ImageRect = new Rectangle(240, 120, 60, 60);
                            FlameThrower.Damage = 1;
                        }
                        else
                        {
                            IconsOfWeapons[4].ImageRect = new Rectangle(240, 60, 60, 60);
                            FlameThrower.Damage = 0.5f;
                        }
                        break;
                    // Mine enables the Mine weapon in slot 3. Higher tiers lower Heat from 70 to
                    // 40 and raise Damage from 10 to 20.
                    case UpgradeItems.Mine:
                        IconsOfWeapons[3].WeaponImageRect = new Rectangle(150, 300, 150, 150);
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.Mine);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Mine3))
                        {
                            IconsOfWeapons[3].ImageRect = new Rectangle(180, 240, 60, 60);
                            MineLayer.Heat = 40;
                            MineLayer.Damage = 20;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Mine2))
                        {
                            IconsOfWeapons[3].ImageRect = new Rectangle(180, 180, 60, 60);
                            MineLayer.Heat = 50;
                            MineLayer.Damage = 15;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Mine1))
                        {
                            IconsOfWeapons[3].ImageRect = new Rectangle(180, 120, 60, 60);
                            MineLayer.Heat = 60;
                            MineLayer.Damage = 12;
                        }
                        else
                        {
                            IconsOfWeapons[3].ImageRect = new Rectangle(180, 60, 60, 60);
                            MineLayer.Heat = 70;
                            MineLayer.Damage = 10;
                        }
                        break;
                    // Shotgun fills slot 10. Tier 2, for example, sets Damage 12 and Heat 28.
                    case UpgradeItems.Shotgun:
                        IconsOfWeapons[10].WeaponImageRect = new Rectangle(450, 0, 150, 150);
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.shotgun);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun3))
                        {
                            IconsOfWeapons[10].ImageRect = new Rectangle(600, 240, 60, 60);
                            Shotgun.Damage = 20;
                            Shotgun.Heat = 10;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun2))
                        {
                            IconsOfWeapons[10].ImageRect = new Rectangle(600, 180, 60, 60);
                            Shotgun.Damage = 12;
                            Shotgun.Heat = 28;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Shotgun1))
                        {
                            IconsOfWeapons[10].ImageRect = new Rectangle(600, 120, 60, 60);
                            Shotgun.Damage = 10;
                            Shotgun.Heat = 26;
                        }
                        else
                        {
                            IconsOfWeapons[10].ImageRect = new Rectangle(600, 60, 60, 60);
                            Shotgun.Damage = 8;
                            Shotgun.Heat = 54;
                        }
                        break;
                    // Torpedo is left out when Adominator is owned. Adominator then takes slot 6
                    // with torpedoFast, and slot 7 stays empty.
                    case UpgradeItems.Torpedo:
                        if (!WeaponsAndUpgrades.Contains(UpgradeItems.Adominator))
                        {
                            IconsOfWeapons[7].WeaponImageRect = new Rectangle(600, 150, 150, 150);
                            Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.torpedo);
                            if (WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo3))
                            {
                                IconsOfWeapons[7].ImageRect = new Rectangle(420, 240, 60, 60);
                                Torpedo.Damage = 150;
                                Torpedo.Heat = 50;
                                Torpedo.Speed = .4f;
                                Torpedo.TurnSpeed = .1f;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo2))
                            {
                                IconsOfWeapons[7].ImageRect = new Rectangle(420, 180, 60, 60);
                                Torpedo.Damage = 110;
                                Torpedo.Heat = 100;
                                Torpedo.Speed = .18f;
                                Torpedo.TurnSpeed = .09f;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.Torpedo1))
                            {
                                IconsOfWeapons[7].ImageRect = new Rectangle(420, 120, 60, 60);
                                Torpedo.Damage = 90;
                                Torpedo.Heat = 150;
                                Torpedo.Speed = .16f;
                                Torpedo.TurnSpeed = .07f;
                            }
                            else
                            {
                                IconsOfWeapons[7].ImageRect = new Rectangle(420, 60, 60, 60);
                                Torpedo.Damage = 75;
                                Torpedo.Heat = 200;
                                Torpedo.Speed = .14f;
                                Torpedo.TurnSpeed = .055f;
                            }
                        }
                        break;
                    // Adominator adds torpedoFast whether or not Torpedo is owned. Tier 3 gives
                    // Damage 200, Heat 30 and Speed 1.3.
                    case UpgradeItems.Adominator:
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.torpedoFast);
                        IconsOfWeapons[6].WeaponImageRect = new Rectangle(0, 0, 150, 150);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Adominator3))
                        {
                            IconsOfWeapons[6].ImageRect = new Rectangle(360, 240, 60, 60);
                            Adominator.Heat = 30;
                            Adominator.Damage = 200;
                            Adominator.Speed = 1.3f;
                            Adominator.TurnSpeed = .07f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Adominator2))
                        {
                            IconsOfWeapons[6].ImageRect = new Rectangle(360, 180, 60, 60);
                            Adominator.Heat = 50;
                            Adominator.Damage = 150;
                            Adominator.Speed = 1.0f;
                            Adominator.TurnSpeed = .06f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Adominator1))
                        {
                            IconsOfWeapons[6].ImageRect = new Rectangle(360, 120, 60, 60);
                            Adominator.Heat = 80;
                            Adominator.Damage = 120;
                            Adominator.Speed = .7f;
                            Adominator.TurnSpeed = .05f;
                        }
                        else
                        {
                            IconsOfWeapons[6].ImageRect = new Rectangle(360, 60, 60, 60);
                            Adominator.Heat = 100;
                            Adominator.Damage = 90;
                            Adominator.Speed = .5f;
                            Adominator.TurnSpeed = .05f;
                        }
                        break;
                    // Missile is left out when x3Missile is owned, which replaces it with
                    // missile2x in slot 8.
                    case UpgradeItems.Missile:
                        if (!WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile))
                        {
                            IconsOfWeapons[9].WeaponImageRect = new Rectangle(600, 0, 150, 150);
                            Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.missile);
                            if (WeaponsAndUpgrades.Contains(UpgradeItems.Missile3))
                            {
                                IconsOfWeapons[9].ImageRect = new Rectangle(540, 240, 60, 60);
                                Missile.Damage = 100;
                                Missile.Heat = 60;
                                Missile.Speed = .5f;
                                Missile.TurnSpeed = .3f;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.Missile2))
                            {
                                IconsOfWeapons[9].ImageRect = new Rectangle(540, 180, 60, 60);
                                Missile.Damage = 50;
                                Missile.Heat = 100;
                                Missile.Speed = .35f;
                                Missile.TurnSpeed = .3f;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.Missile1))
                            {
                                IconsOfWeapons[9].ImageRect = new Rectangle(540, 120, 60, 60);
                                Missile.Damage = 35;
                                Missile.Heat = 120;
                                Missile.Speed = .3f;
                                Missile.TurnSpeed = .3f;
                            }
                            else
                            {
                                IconsOfWeapons[9].ImageRect = new Rectangle(540, 60, 60, 60);
                                Missile.Damage = 25;
                                Missile.Heat = 120;
                                Missile.Speed = .25f;
                                Missile.TurnSpeed = .3f;
                            }
                        }
                        break;
                    // x3Cannon is left out when BFC3 is owned. Without BFC3 it fills slot 11 with
                    // threeRoundBurst and also blocks the base cannon.
                    case UpgradeItems.x3Cannon:
                        if (!WeaponsAndUpgrades.Contains(UpgradeItems.BFC3))
                        {
                            IconsOfWeapons[11].WeaponImageRect = new Rectangle(150, 150, 150, 150);
                            Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.threeRoundBurst);
                            if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon3))
                            {
                                IconsOfWeapons[11].ImageRect = new Rectangle(660, 240, 60, 60);
                                x3Cannon.Damage = 23;
                                x3Cannon.Heat = 4;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon2))
                            {
                                IconsOfWeapons[11].ImageRect = new Rectangle(660, 180, 60, 60);
                                x3Cannon.Damage = 15;
                                x3Cannon.Heat = 8;
                            }
                            else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Cannon1))
                            {
                                IconsOfWeapons[11].ImageRect = new Rectangle(660, 120, 60, 60);
                                x3Cannon.Damage = 10;
                                x3Cannon.Heat = 16;
                            }
                            else
                            {
                                IconsOfWeapons[11].ImageRect = new Rectangle(660, 60, 60, 60);
                                x3Cannon.Damage = 7.5f;
                                x3Cannon.Heat = 20;
                            }
                        }
                        break;
                    // x3Missile always adds missile2x. Per tier, TurnSpeed rises from 0.3 to 0.6
                    // and Heat falls from 200 to 100.
                    case UpgradeItems.x3Missile:
                        IconsOfWeapons[8].WeaponImageRect = new Rectangle(0, 150, 150, 150);
                        Player.EnabledSecondaryWeapons.Add(PlayerShip.Weapon.missile2x);
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile3))
                        {
                            IconsOfWeapons[8].ImageRect = new Rectangle(480, 240, 60, 60);
                            x3Missile.Damage = 60;
                            x3Missile.Heat = 100;
                            x3Missile.Speed = .5f;
                            x3Missile.TurnSpeed = .6f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile2))
                        {
                            IconsOfWeapons[8].ImageRect = new Rectangle(480, 180, 60, 60);
                            x3Missile.Damage = 40;
                            x3Missile.Heat = 120;
                            x3Missile.Speed = .35f;
                            x3Missile.TurnSpeed = .5f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.x3Missile1))
                        {
                            IconsOfWeapons[8].ImageRect = new Rectangle(480, 120, 60, 60);
                            x3Missile.Damage = 25;
                            x3Missile.Heat = 150;
                            x3Missile.Speed = .3f;
                            x3Missile.TurnSpeed = .4f;
                        }
                        else
                        {
                            IconsOfWeapons[8].ImageRect = new Rectangle(480, 60, 60, 60);
                            x3Missile.Damage = 20;
                            x3Missile.Heat = 200;
                            x3Missile.Speed = .25f;
                            x3Missile.TurnSpeed = .3f;
                        }
                        break;
                    // Owning Engine lifts SpeedFactor from the 0.625 default to 0.65, and each
                    // tier adds more, up to 0.8 at Engine3.
                    case UpgradeItems.Engine:
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Engine3))
                        {
                            Player.SpeedFactor = .8f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Engine2))
                        {
                            Player.SpeedFactor = .7f;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Engine1))
                        {
                            Player.SpeedFactor = .675f;
                        }
                        else
                        {
                            Player.SpeedFactor = .65f;
                        }
                        break;
                    // BoostCountValue is set only when Boost is owned: 120 at base, then 240, 300
                    // and 360 per tier.
                    case UpgradeItems.Boost:
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Boost3))
                        {
                            Player.BoostCountValue = 360;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Boost2))
                        {
                            Player.BoostCountValue = 300;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Boost1))
                        {
                            Player.BoostCountValue = 240;
                        }
                        else
                        {
                            Player.BoostCountValue = 120;
                        }
                        break;
                    // Recharge counts fall as tiers rise: 60 by default, 50 at base, then 40, 30
                    // and 10.
                    case UpgradeItems.HealthCharge:
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge3))
                        {
                            Player.HealthRechargeCount = 10;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge2))
                        {
                            Player.HealthRechargeCount = 30;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.HealthCharge1))
                        {
                            Player.HealthRechargeCount = 40;
                        }
                        else
                        {
                            Player.HealthRechargeCount = 50;
                        }
                        break;
                    // Overwrites the 125 default with 150 to 250 depending on tier. The difficulty
                    // scaling below is applied afterwards.
                    case UpgradeItems.Health:
                        if (WeaponsAndUpgrades.Contains(UpgradeItems.Health3))
                        {
                            Player.MaxHealth = 250;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Health2))
                        {
                            Player.MaxHealth = 200;
                        }
                        else if (WeaponsAndUpgrades.Contains(UpgradeItems.Health1))
                        {
                            Player.MaxHealth = 175;
                        }
                        else
                        {
                            Player.MaxHealth = 150;
                        }
                        break;
                }
            }
            // DrawMissile and DrawMissile2 are derived from the final secondary list, so they are
            // false whenever the replacing upgrade removed that missile.
            if (Player.EnabledSecondaryWeapons.Contains(PlayerShip.Weapon.missile))
            {
                DrawMissile = true;
            }
            else
            {
                DrawMissile = false;
            }
            if (Player.EnabledSecondaryWeapons.Contains(PlayerShip.Weapon.missile2x))
            {
                DrawMissile2 = true;
            }
            else
            {
                DrawMissile2 = false;
            }
            // Runs once per call on a MaxHealth that was reset to 125 at the top, so scaling never
            // compounds. For example, Health2 with DifficultyFactor 1.5 gives 200 × 1.5 = 300.
            Player.MaxHealth *= DifficultyFactor;

        }

       
        #endregion

    }
}
