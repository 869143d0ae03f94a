/*
 * Loads, updates and draws a twelve-slot weapon selection wheel, keeps the ship's mounted weapon
 * models and turret offsets in step with the player's primary and secondary weapons, and runs a
 * sliding computer panel that types subtitle lines. The load methods fill shared Game1 fields,
 * such as textures, the icon table, model bones and saved base transforms, and the per-frame
 * update and draw methods then read those fields, so each load must run before its matching update
 * or draw. The selector fades one shared colour's alpha in or out, and DrawWeaponSelector paints
 * the whole wheel with that colour, while DetermineWeaponSelectorAngle turns WeaponIndex into the
 * pointer rotation. ChangeWeapon flags which ship models get drawn, sets the turret offsets and
 * then refreshes the HUD icons. The panel eases between an off-screen and an on-screen position,
 * plays a static transition, types subtitles letter by letter and then slides itself back out.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using GameTraining360;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Sets up everything the selector's update and draw read; IconsOfWeapons must already have
        /// room for at least twelve entries, because indices 0 to 11 are written directly.
        /// </summary>
        private void LoadWeaponSelector()
        {
            //Load selector stuff
            WeaponSelectorSelector = Content.Load<Texture2D>("Content/Textures/MiniMap/WeaponSelectorSelector");
            // The text position, pointer pivot, banner and all twelve icon positions below are
            // offsets from this point, so moving it moves the whole wheel.
            WeaponSelectorPos = new Vector2(443.5f, 325);
            WeaponSelectorTextPos = WeaponSelectorPos + new Vector2(125, 120);
            // The pivot is the bottom-centre of the pointer texture, so the rotated pointer swings
            // about its base like a clock hand.
            WeaponSSOffset = new Vector2(WeaponSelectorSelector.Width / 2, WeaponSelectorSelector.Height);
            // The pointer pivot sits 200,200 in from the wheel's corner; with the position above
            // it lands at 643.5, 525.
            WeaponSSPos = WeaponSelectorPos + new Vector2(200, 200);
            MiniMapTextSourceRect = new Rectangle(0, 125, 256, 20);
            // The banner is drawn 100 pixels above the wheel and 393 wide, stretched from a
            // 256-wide strip of the source.
            MiniMapTextDestRect = new Rectangle((int)WeaponSelectorPos.X, (int)WeaponSelectorPos.Y - 100, 393, 20);

            //Load Icons and weapon icons
            IconsOfWeapons[0] = new WeaponIcon(WeaponSelectorPos + new Vector2(165, -8), new Rectangle(0, 0, 60, 60), new Rectangle(0, 300, 60, 60), "40mm Cannon", UpgradeItems.Cannon);
            // Slots run clockwise from the top, one every 30 degrees: slot 0 at (165,-8) is at the
            // top, slot 3 at (340,165) on the right, slot 6 at the bottom and slot 9 on the left.
            // This is the order DetermineWeaponSelectorAngle assumes, and each slot's two sheet
            // rectangles move 60 pixels right per index.
            IconsOfWeapons[1] = new WeaponIcon(WeaponSelectorPos + new Vector2(253, 16), new Rectangle(60, 0, 60, 60), new Rectangle(60, 300, 60, 60), "50cal", UpgradeItems.MachineGun);
            IconsOfWeapons[2] = new WeaponIcon(WeaponSelectorPos + new Vector2(315, 80), new Rectangle(120, 0, 60, 60), new Rectangle(120, 300, 60, 60), "BFC", UpgradeItems.BFC);
            IconsOfWeapons[3] = new WeaponIcon(WeaponSelectorPos + new Vector2(340, 165), new Rectangle(180, 0, 60, 60), new Rectangle(180, 300, 60, 60), "Sea Mine", UpgradeItems.Mine);
            IconsOfWeapons[4] = new WeaponIcon(WeaponSelectorPos + new Vector2(315, 253), new Rectangle(240, 0, 60, 60), new Rectangle(240, 300, 60, 60), "Flame Thrower", UpgradeItems.FlameThrower);
            IconsOfWeapons[5] = new WeaponIcon(WeaponSelectorPos + new Vector2(253, 315), new Rectangle(300, 0, 60, 60), new Rectangle(300, 300, 60, 60), "Mortor", UpgradeItems.Flare);
            IconsOfWeapons[6] = new WeaponIcon(WeaponSelectorPos + new Vector2(165, 340), new Rectangle(360, 0, 60, 60), new Rectangle(360, 300, 60, 60), "Adaminator", UpgradeItems.Adominator);
            IconsOfWeapons[7] = new WeaponIcon(WeaponSelectorPos + new Vector2(80, 315), new Rectangle(420, 0, 60, 60), new Rectangle(420, 300, 60, 60), "Homing Torpedo", UpgradeItems.Torpedo);
            IconsOfWeapons[8] = new WeaponIcon(WeaponSelectorPos + new Vector2(16, 253), new Rectangle(480, 0, 60, 60), new Rectangle(480, 300, 60, 60), "Tri-Missile", UpgradeItems.x3Missile);
            IconsOfWeapons[9] = new WeaponIcon(WeaponSelectorPos + new Vector2(-8, 165), new Rectangle(540, 0, 60, 60), new Rectangle(540, 300, 60, 60), "Homing Missile", UpgradeItems.Missile);
            IconsOfWeapons[10] = new WeaponIcon(WeaponSelectorPos + new Vector2(16, 80), new Rectangle(600, 0, 60, 60), new Rectangle(600, 300, 60, 60), "Shotgun Cannon", UpgradeItems.Shotgun);
            IconsOfWeapons[11] = new WeaponIcon(WeaponSelectorPos + new Vector2(80, 15), new Rectangle(660, 0, 60, 60), new Rectangle(660, 300, 60, 60), "Burst Cannon", UpgradeItems.x3Cannon);
            
            
            //Create alpha
            WeaponSelectorColor = Color.White;
            // Starts fully transparent, so the wheel stays invisible until UpdateWeaponSelector
            // fades it in.
            WeaponSelectorColor.A = 0;

            //Load textures
            WeaponIconTexture = Content.Load<Texture2D>("Content/Textures/MiniMap/WeaponIcons");
            WeaponImages = Content.Load<Texture2D>("Content/Textures/MiniMap/WeaponImages");
            WeaponSelectorBackground = Content.Load<Texture2D>("Content/Textures/MiniMap/WeaponSelectorBackground");
        }
        //Reset Icons >Destination Vector and rect| Source Rect| Name to disable and enable weapons if allowed| Type of weapon
        private void ResetIconsOfWeapons()
        {
            // Rebuilds the same twelve entries with the same values as LoadWeaponSelector and
            // replaces the previous WeaponIcon objects, so a slot change has to be made in both
            // places.
            IconsOfWeapons[0] = new WeaponIcon(WeaponSelectorPos + new Vector2(165, -8), new Rectangle(0, 0, 60, 60), new Rectangle(0, 300, 60, 60), "40mm Cannon", UpgradeItems.Cannon);
            IconsOfWeapons[1] = new WeaponIcon(WeaponSelectorPos + new Vector2(253, 16), new Rectangle(60, 0, 60, 60), new Rectangle(60, 300, 60, 60), "50cal", UpgradeItems.MachineGun);
            IconsOfWeapons[2] = new WeaponIcon(WeaponSelectorPos + new Vector2(315, 80), new Rectangle(120, 0, 60, 60), new Rectangle(120, 300, 60, 60), "BFC", UpgradeItems.BFC);
            IconsOfWeapons[3] = new WeaponIcon(WeaponSelectorPos + new Vector2(340, 165), new Rectangle(180, 0, 60, 60), new Rectangle(180, 300, 60, 60), "Sea Mine", UpgradeItems.Mine);
            IconsOfWeapons[4] = new WeaponIcon(WeaponSelectorPos + new Vector2(315, 253), new Rectangle(240, 0, 60, 60), new Rectangle(240, 300, 60, 60), "Flame Thrower", UpgradeItems.FlameThrower);
            IconsOfWeapons[5] = new WeaponIcon(WeaponSelectorPos + new Vector2(253, 315), new Rectangle(300, 0, 60, 60), new Rectangle(300, 300, 60, 60), "Mortor", UpgradeItems.Flare);
            IconsOfWeapons[6] = new WeaponIcon(WeaponSelectorPos + new Vector2(165, 340), new Rectangle(360, 0, 60, 60), new Rectangle(360, 300, 60, 60), "Adaminator", UpgradeItems.Adominator);
            IconsOfWeapons[7] = new WeaponIcon(WeaponSelectorPos + new Vector2(80, 315), new Rectangle(420, 0, 60, 60), new Rectangle(420, 300, 60, 60), "Homing Torpedo", UpgradeItems.Torpedo);
            IconsOfWeapons[8] = new WeaponIcon(WeaponSelectorPos + new Vector2(16, 253), new Rectangle(480, 0, 60, 60), new Rectangle(480, 300, 60, 60), "Tri-Missile", UpgradeItems.x3Missile);
            IconsOfWeapons[9] = new WeaponIcon(WeaponSelectorPos + new Vector2(-8, 165), new Rectangle(540, 0, 60, 60), new Rectangle(540, 300, 60, 60), "Homing Missile", UpgradeItems.Missile);
            IconsOfWeapons[10] = new WeaponIcon(WeaponSelectorPos + new Vector2(16, 80), new Rectangle(600, 0, 60, 60), new Rectangle(600, 300, 60, 60), "Shotgun Cannon", UpgradeItems.Shotgun);
            IconsOfWeapons[11] = new WeaponIcon(WeaponSelectorPos + new Vector2(80, 15), new Rectangle(660, 0, 60, 60), new Rectangle(660, 300, 60, 60), "Burst Cannon", UpgradeItems.x3Cannon);
        }
        //Update the selector
        void UpdateWeaponSelector()
        {
            //Update black souroundings
            if (WeaponFadeIn)
            {
                // The alpha rises by 0.05 per update, so a full fade takes about 20 updates.
                // Multiplying by 256 and clamping keeps the byte within 0 to 255: 0.5 gives 128,
                // and 1.0 would give 256, which is clamped to 255.
                if (WeaponSelectorAlpha < 1)
                {
                    WeaponSelectorAlpha += 0.05f;
                    WeaponSelectorColor.A = (byte)(MathHelper.Clamp(WeaponSelectorAlpha * 256, 0, 255));
                }
                else
                {
                    // Once the ramp reaches 1, the value is pinned and the colour goes back to
                    // opaque white.
                    WeaponSelectorAlpha = 1;
                    WeaponSelectorColor = Color.White;
                }
            }
            else
            {
                // The fade-out mirrors the fade-in, taking 0.05 off per update.
                if (WeaponSelectorAlpha > 0)
                {
                    WeaponSelectorAlpha -= 0.05f;
                    WeaponSelectorColor.A = (byte)(MathHelper.Clamp(WeaponSelectorAlpha * 256, 0, 255));
                }
                else
                {
                    WeaponSelectorAlpha = 0;
                    WeaponSelectorColor.A = (byte)(MathHelper.Clamp(WeaponSelectorAlpha * 256, 0, 255));
                    // The selector turns itself off only after the alpha reaches zero, so clearing
                    // WeaponFadeIn lets the fade-out finish before the wheel disappears.
                    WeaponSelectorEnabled = false;
                }
            }

            //Fade in screen
            if (WeaponFadeIn)
            {
                //Reset selector
                WeaponSelectorMoved = true;

                // Only a weapon in WeaponsAndUpgrades gets a name and a preview image. An unowned
                // slot gets empty text, which DrawWeaponSelector treats as "draw no preview or
                // highlight". WeaponIndex must be 0 to 11 here, or the array access throws.
                if (WeaponsAndUpgrades.Contains(IconsOfWeapons[WeaponIndex].Type))
                {
                    //Set the UI text
                    WeaponDisplayText = IconsOfWeapons[WeaponIndex].Text;

                    //Set rectangle image rect
                    WeaponImageRec = IconsOfWeapons[WeaponIndex].WeaponImageRect;
                }
                else
                {
                    //Off screen display image
                    WeaponDisplayText = "";
                }
            }
        }
        //determine selector 30ddegrees
        void DetermineWeaponSelectorAngle()
        {
            // Slots are 30 degrees apart, and 12 × 30 = 360. For example, index 3 gives 90
            // degrees, or π/2 radians, which turns the upward pointer clockwise onto the
            // right-hand icon.
            SelectWeaponAngle = WeaponIndex * 30;
            SelectWeaponAngle = MathHelper.ToRadians(SelectWeaponAngle);
        }

        //Change the players current weapon and swap with new weapons
        void ChangeWeapon()
        {
            //Determine what weapons are enabled 
            for (int i = 0; i < WeaponsOnShip.Count; i++)
            {
                // Each model is first switched off, then switched on if its name is in either of
                // the player's enabled lists, so a weapon found in both lists is still drawn only
                // once.
                WeaponsOnShip[i].Enabled = false;

                if (Player.EnabledSecondaryWeapons.Contains(WeaponsOnShip[i].Name))
                {
                    WeaponsOnShip[i].Enabled = true;
                }
                if (Player.EnabledPrimaryWeapons.Contains(WeaponsOnShip[i].Name))
                {
                    WeaponsOnShip[i].Enabled = true;
                }
            }

            //Set primary weapons turret adjustments for primary weapons
            switch (Player.PrimaryWeapon)
            {
                // Only machineGunFast sets the primary offsets; any other primary leaves
                // TurretForward, TurretRight and TurretUp at their previous values.
                case PlayerShip.Weapon.machineGunFast:
                    TurretForward = -0.22f;
                    TurretRight = 0.13f;
                    TurretUp = 28;
                    break;
            }

            // Only the four turret-style secondaries have cases. Missiles, torpedoes, mines,
            // flamethrower and grenade leave the second set of offsets as the last turret weapon
            // set them.
            switch (Player.SecondaryWeapon)
            {
                case PlayerShip.Weapon.bigCannon:
                    TurretForward2 = 0.25f;
                    TurretRight2 = -0.077f;
                    TurretUp2 = 18;
                    break;

                case PlayerShip.Weapon.machineGun:
                // machineGun and threeRoundBurst share one mount, just as both use the CannonOn
                // model in LoadWeaponsOnShip.
                case PlayerShip.Weapon.threeRoundBurst:
                    TurretForward2 = 0.6f;
                    TurretRight2 = 0.115f;
                    TurretUp2 = 18;
                    break;

                case PlayerShip.Weapon.shotgun:
                    TurretForward2 = -0.23f;
                    TurretRight2 = -0.12f;
                    TurretUp2 = 30;
                    break;
            }

            // The icons are refreshed last, so the HUD shows the weapons whose flags and offsets
            // were just applied.
            ChangeWeaponIcons();
        }
        /// <summary>
        /// Picks the 60×60 HUD icons for the current weapons from the sheet row at y=360. A weapon
        /// with no case keeps the previous icon.
        /// </summary>
        void ChangeWeaponIcons()
        {
            //Change primary weapons icon
            switch (Player.PrimaryWeapon)
            {
                case PlayerShip.Weapon.machineGunFast:
                    PrimaryIconSource = new Rectangle(60, 360, 60, 60);
                    break;
            }

            // The secondary icon columns match the wheel's slot columns; for example, shotgun at
            // x=600 matches slot 10 and missile at x=540 matches slot 9.
            switch (Player.SecondaryWeapon)
            {
                case PlayerShip.Weapon.bigCannon:
                    SecondaryIconSource = new Rectangle(120, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.machineGun:
                    SecondaryIconSource = new Rectangle(0, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.shotgun:
                    SecondaryIconSource = new Rectangle(600, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.threeRoundBurst:
                    SecondaryIconSource = new Rectangle(660, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.missile:
                    SecondaryIconSource = new Rectangle(540, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.missile2x:
                    SecondaryIconSource = new Rectangle(480, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.torpedo:
                    SecondaryIconSource = new Rectangle(420, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.torpedoFast:
                    SecondaryIconSource = new Rectangle(360, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.Mine:
                    SecondaryIconSource = new Rectangle(180, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.flameThrower:
                    SecondaryIconSource = new Rectangle(240, 360, 60, 60);
                    break;

                case PlayerShip.Weapon.grenade:
                    SecondaryIconSource = new Rectangle(300, 360, 60, 60);
                    break;
            }
        }
        //Draw weapon Selector
        void DrawWeaponSelector()
        {
            //Draw backgound first
            spriteBatch.Draw(WeaponSelectorBackground, Vector2.Zero, WeaponSelectorColor);

            //Draw icons
            for (int i = 0; i < IconsOfWeapons.Length; i++)
            {
                // All twelve icons use the fading colour, so they fade along with the background.
                spriteBatch.Draw(WeaponIconTexture, IconsOfWeapons[i].Position, IconsOfWeapons[i].ImageRect, WeaponSelectorColor);
            }

            // Empty text marks an unowned slot (see UpdateWeaponSelector); in that case neither
            // the preview image nor the highlighted icon is drawn.
            if (WeaponDisplayText != "")
            {
                spriteBatch.Draw(WeaponImages, WeaponSelectorTextPos, WeaponImageRec, WeaponSelectorColor);



                // The highlighted form of the current slot is drawn over its normal icon at the
                // same position.
                spriteBatch.Draw(WeaponIconTexture, IconsOfWeapons[WeaponIndex].Position, IconsOfWeapons[WeaponIndex].SelectorRect, WeaponSelectorColor);
            }

            //Draw the Selector
            spriteBatch.Draw(WeaponSelectorSelector, WeaponSSPos, null, WeaponSelectorColor, SelectWeaponAngle, WeaponSSOffset, 1, SpriteEffects.None, 0);

            // Quest texts are listed 30 pixels apart from (200,100), so the third one sits at
            // y=160. They are drawn in opaque black whatever the fade level.
            for (int i = 0; i < Quests.Count; i++)
            {
                spriteBatch.DrawString(spriteFont, Quests[i].Text.ToString(), new Vector2(200, 100 + i * 30), Color.Black);
            }
        }


        //Weapons on the ship
        void LoadWeaponsOnShip()
        {
            //Load Fire Anims
            CannonFire = Content.Load<Model>("Content/Models/Weapons/CannonFire");
            // The fire and shot models are loaded here but aren't added to WeaponsOnShip.
            ShotFire = Content.Load<Model>("Content/Models/Weapons/ShotFire");
            BurstFire = Content.Load<Model>("Content/Models/Weapons/3BurstFire");
            BFCShot = Content.Load<Model>("Content/Models/Weapons/BFGShot");

            //Project weapons loaded
            MissileLoadedOn = Content.Load<Model>("Content/Models/Weapons/BSM-MLOnWMissile");
            // The loaded-missile models are drawn on their own by DrawWeaponsOnShip through the
            // DrawMissile flags, not through WeaponsOnShip.
            Missile3xLoadedOn = Content.Load<Model>("Content/Models/Weapons/Missile3xOnMissiles");

            //Project weapons on dah ship
            FlameThrowerOn = Content.Load<Model>("Content/Models/Weapons/BSM-FB");
            ShotGunOn = Content.Load<Model>("Content/Models/Weapons/BSM-SB");
            CannonOn = Content.Load<Model>("Content/Models/Weapons/BSM-CB");
            MGOnBoat = Content.Load<Model>("Content/Models/Weapons/MGOn");
            MissileOn = Content.Load<Model>("Content/Models/Weapons/BSM-MLOn");
            TriMissileOn = Content.Load<Model>("Content/Models/Weapons/Missile3xOn");
            TorpedoOn = Content.Load<Model>("Content/Models/Weapons/TorpedoOn");
            AdaminatorOn = Content.Load<Model>("Content/Models/Weapons/AdomOnOn");
            MortarOn = Content.Load<Model>("Content/Models/Weapons/BSM-GLB");
            BFCOnBoat = Content.Load<Model>("Content/Models/Weapons/BSM-BFCB");

            //Get bones and transforms
            ShotgunBone = ShotGunOn.Bones[0];
            // Matrix is a struct, so this saves a copy of the base pose.
            // UpdateWeaponOnShipTransforms builds a fresh rotation on that copy each frame, so
            // rotations don't pile up.
            ShotgunTransform = ShotgunBone.Transform;

            BFCBone = BFCOnBoat.Bones[0];
            // Same saved-base pattern for the big cannon's root bone.
            BFCTransform = BFCBone.Transform;

            // Bone 2 gets the spin from turretAngle plus the aim, while bone 1 gets only the aim;
            // both indices must exist in the model.
            MGBarrelBone = MGOnBoat.Bones[2];

            MGBone = MGOnBoat.Bones[1];
            // The barrel's rotation is also composed onto this bone-1 base, not onto bone 2's own
            // original transform.
            MGTransform = MGOnBoat.Bones[1].Transform;

            CannonBone = CannonOn.Bones[0];
            // Same saved-base pattern for the cannon shared by machineGun and threeRoundBurst.
            CannonTransform = CannonBone.Transform;

            //Add weapons on ship
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.machineGun, ref CannonOn));
            // machineGun and threeRoundBurst both point at CannonOn, so an enabled entry for
            // either draws the same mesh. Entries are appended, so calling this method again adds
            // a second set.
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.threeRoundBurst, ref CannonOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.machineGunFast, ref MGOnBoat));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.bigCannon, ref BFCOnBoat));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.shotgun, ref ShotGunOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.missile, ref MissileOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.missile2x, ref TriMissileOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.torpedo, ref TorpedoOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.torpedoFast, ref AdaminatorOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.grenade, ref MortarOn));
            WeaponsOnShip.Add(new WeaponModelOnShip(PlayerShip.Weapon.flameThrower, ref FlameThrowerOn));
        }
        /// <summary>
        /// Gives the machine gun barrel a spin-up and spin-down driven by MachineGunFiring.
        /// UpdateWeaponOnShipTransforms reads turretAngle.
        /// </summary>
        void UpdateMGRotation()
        {
            if (MachineGunFiring)
            {
                // While firing, the speed grows by 0.001 rad per update up to about 0.2, which
                // takes roughly 200 updates from rest; when not firing it decays at the same rate.
                if (turretSpeed < 0.2f)
                {
                    turretSpeed += 0.001f;
                }
            }
            else
            {
                if (turretSpeed > 0)
                {
                    turretSpeed -= 0.001f;
                }
            }

            // The angle accumulates the current speed every update, even while the barrel is
            // coasting down.
            turretAngle += turretSpeed;

            //Clamp
            if (turretAngle > MathHelper.TwoPi)
            {
                // One full turn is taken off once past 2π; at a speed of about 0.2 or less, a
                // single subtraction per update keeps the angle bounded.
                turretAngle -= MathHelper.TwoPi;
            }
        }
        /// <summary>
        /// Each weapon bone is aimed with a yaw about Y of MiniMapRotation minus
        /// CannonTurretRotateAngle, placed before the saved base matrix so the rotation happens in
        /// the bone's local frame.
        /// </summary>
        void UpdateWeaponOnShipTransforms()
        {
            // The barrel first spins about its local Z axis by turretAngle, then takes the same
            // yaw as the base, so spin and aim combine.
            MGBarrelBone.Transform = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), turretAngle) *
               Matrix.CreateRotationY(Player.MiniMapRotation - Player.CannonTurretRotateAngle) * MGTransform;

            // The base gets only the yaw, so it aims without spinning.
            MGBone.Transform = Matrix.CreateRotationY(Player.MiniMapRotation - Player.CannonTurretRotateAngle) * MGTransform;

            // Only the current secondary's bone is re-aimed; the other weapons' bones keep the
            // last rotation they were given.
            switch (Player.SecondaryWeapon)
            {
                case PlayerShip.Weapon.machineGun:
                case PlayerShip.Weapon.threeRoundBurst:
                    CannonBone.Transform = Matrix.CreateRotationY(Player.MiniMapRotation - Player.CannonTurretRotateAngle) * CannonTransform;
                    break;

                case PlayerShip.Weapon.bigCannon:
                    BFCBone.Transform = Matrix.CreateRotationY(Player.MiniMapRotation - Player.CannonTurretRotateAngle) * BFCTransform;
                    break;


                case PlayerShip.Weapon.shotgun:
                    ShotgunBone.Transform = Matrix.CreateRotationY(Player.MiniMapRotation - Player.CannonTurretRotateAngle) * ShotgunTransform;
                    break;
            }
        }


        /// <summary>
        /// Every model uses the ship's world matrix from the current update buffer, so mounted
        /// weapons follow the ship with no offset of their own.
        /// </summary>
        void DrawWeaponsOnShip(ref PlayerShip Play, ref Camera Cam)
        {
            for (int i = 0; i < WeaponsOnShip.Count; i++)
            {
                // Enabled is set by ChangeWeapon, so a stale flag draws a stale model until
                // ChangeWeapon runs again.
                if (WeaponsOnShip[i].Enabled)
                {
                    DrawModelFBXLighted(ref WeaponsOnShip[i].Model, ref Play.World[UpdateBuffer], ref Cam, false);
                }
            }

            // The loaded-missile overlays depend only on DrawMissile and DrawMissile2, not on the
            // Enabled flags.
            if (DrawMissile)
            {
                DrawModelFBXLighted(ref MissileLoadedOn, ref Play.World[UpdateBuffer], ref Cam, false);
            }

            if (DrawMissile2)
            {
                DrawModelFBXLighted(ref Missile3xLoadedOn, ref Play.World[UpdateBuffer], ref Cam, false);
            }
        }
    }
    #region Computer
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        //Comptuer HUD
        void LoadHUDComputerParts()
        {
            // Loads the panel's image sheet and positions, and places the static transition over
            // the panel's screen area.
            HUDText = content.Load<Texture2D>("Content/Textures/HUD/HUDImage");
            // The panel's border is 225 wide, so x=-225 puts it fully off-screen on the left. It
            // starts there and targets x=150, so it slides in on the first updates.
            HUDCompStart = new Vector2(-225f, 475f);
            HUDCompEnd = new Vector2(150f, 475f);
            HUDBorderPos = HUDCompStart;
            HUDFinalBorderPos = HUDCompEnd;
            HUDBorderSource = new Rectangle(0, 0, 225, 175);
            HUDCompScreenPos = new Vector2(12.5f, 12.5f);
            HUDCompSourceRect = new Rectangle(225, 150, 200, 150);
            // Keeps a copy of the normal screen rectangle, so the content can be restored after
            // the quest-option image replaces it.
            LastHUDCompSourceRect = new Rectangle(HUDCompSourceRect.X, HUDCompSourceRect.Y, HUDCompSourceRect.Width, HUDCompSourceRect.Height);

            Texture2D HUDTransitionTemp = content.Load<Texture2D>("Content/Textures/MovieInstances/StaticScreenQuick");
            HUDTransition = new MovieInstance(6, 5, ref HUDTransitionTemp, true);

            // The inner screen sits 12.5 pixels inside the border, and the transition covers it at
            // 200×150, the same size as the screen source rectangle.
            HUDInteriorPos = HUDBorderPos + HUDCompScreenPos;

            HUDTransition.destinationRect = new Rectangle((int)HUDInteriorPos.X, (int)HUDInteriorPos.Y, 200, 150);
        }
        /// <summary>
        /// Runs the panel each frame: subtitle typing, sliding, static playback, border flashing
        /// and the one-time close once talking and subtitles are finished.
        /// </summary>
        void UpdateHUDComputer(GameTime gameTime)
        {
            //Update Computer text;
            if (!SubtitlesDone)
                UpdateHUDSubtitles();

            //Display Computer
            if (HUDFinalBorderPos != HUDBorderPos)
            {
                // Each update closes 10% of the remaining distance; from -225 toward 150, the
                // first step lands at -187.5, the next at -150, and so on.
                HUDBorderPos = Vector2.Lerp(HUDBorderPos, HUDFinalBorderPos, 0.1f);
                HUDInteriorPos = HUDBorderPos + HUDCompScreenPos;

                // The transition rectangle is recomputed so the static moves with the sliding
                // panel.
                HUDTransition.destinationRect = new Rectangle((int)HUDInteriorPos.X, (int)HUDInteriorPos.Y, 200, 150);
            }

            //Update transition
            if (!HUDTransition.done)
            {
                HUDTransition.Update(gameTime);
            }

            if (HUDBorderFlashActive)
            {
                // The border swaps between red and white every 11 updates, because the counter is
                // reset to 10 and swaps only after going below zero.
                HUDBorderFlashCount--;

                if (HUDBorderFlashCount < 0)
                {
                    HUDBorderFlash = !HUDBorderFlash;
                    HUDBorderFlashCount = 10;
                }
            }

            // GuyTalking holds the panel open while it counts down; only at zero can the close
            // sequence below run.
            if (GuyTalking > 0)
            {
                GuyTalking--;
            }
            else
            {
                //Only run once
                //Wait for the sub texts to finish
                //Stop SubTitles if showing
                if (SubtitlesDone && !NoSubTitles)
                {
                    // Closing sends the panel back off-screen, replays the static, restores the
                    // normal screen content and sets NoSubTitles, so this block runs once per
                    // ActivateSubtitles.
                    HUDFinalBorderPos = HUDCompStart;
                    HUDTransition.Activate();
                    HUDCompSourceRect = new Rectangle(LastHUDCompSourceRect.X, LastHUDCompSourceRect.Y, LastHUDCompSourceRect.Width, LastHUDCompSourceRect.Height);
                    StopShowingHUDComp = true;
                    NoSubTitles = true;
                }
            }

            // ShowHUDComputer is cleared only after the static finishes, a close has been
            // requested and the subtitles are done.
            if (HUDTransition.done && StopShowingHUDComp && SubtitlesDone)
            {
                StopShowingHUDComp = false;
                ShowHUDComputer = false;
            }
        }
        void DrawHUDComputer()
        {
            //DisplayBorder
            if (HUDBorderFlashActive)
            {
                if (HUDBorderFlash)
                {
                    // While flashing, the border alternates red and white by the toggle that
                    // UpdateHUDComputer flips.
                    spriteBatch.Draw(HUDText, HUDBorderPos, HUDBorderSource, Color.Red);
                }
                else
                {
                    spriteBatch.Draw(HUDText, HUDBorderPos, HUDBorderSource, Color.White);
                }
            }
            else
            {
                spriteBatch.Draw(HUDText, HUDBorderPos, HUDBorderSource, Color.White);
            }

            //Draw the Screen
            if (!HUDTransition.done)
            {
                //Draw Transition
                spriteBatch.Draw(HUDTransition.Sprite, HUDTransition.destinationRect,
                    HUDTransition.sourceRect, Color.White);
            }
            else
            {
                //Draw interior
                spriteBatch.Draw(HUDText, HUDInteriorPos, HUDCompSourceRect, Color.White);
            }

            // Subtitles are drawn over the panel only while they are still being typed or held.
            if (!SubtitlesDone)
            {
                DrawHUDSubtitles();
            }
        }

        /// <summary>
        /// Starts typing from QuestLine1 with empty display text. Clearing NoSubTitles re-arms the
        /// one-time close in UpdateHUDComputer.
        /// </summary>
        void ActivateSubtitles()
        {
            //Activate and clear text
            SubtitlesDone = false;
            NoSubTitles = false;
            ActiveSubtitleLine = QuestLine1;
            SubtitleIndex = 0;
            LetterCount = 0;
            ActiveSubtitleUpperLine = "";
            ActiveSubtitleText = "";
        }
        /// <summary>
        /// Types the active line one character at a time and then moves through QuestLine1,
        /// QuestLine2 and QuestLine3, ending either in the quest option or with SubtitlesDone set.
        /// </summary>
        void UpdateHUDSubtitles()
        {
            // The counter is reset to 3 and fires below zero, so one letter appears every 4
            // updates; a 20-letter line takes about 80 updates.
            LetterCount--;

            // While OkUpdateQuestOption is set, typing stops completely.
            if (LetterCount < 0 && !OkUpdateQuestOption)
            {
                LetterCount = 3;
                // When the line is complete, the finished text is compared against QuestLine1 and
                // QuestLine2 to choose the next line. Because the comparison is by text, a
                // QuestLine2 identical to QuestLine1 would take the first branch and be typed
                // again.
                if (SubtitleIndex < ActiveSubtitleLine.Length)
                {
                    ActiveSubtitleText += ActiveSubtitleLine[SubtitleIndex];
                    SubtitleIndex++;
                }
                else
                {
                    //Move to the next subtitle
                    if (ActiveSubtitleText == QuestLine1)
                    {
                        // The finished line moves up to the upper row, and the next line starts
                        // typing from its first letter.
                        ActiveSubtitleUpperLine = ActiveSubtitleText;
                        ActiveSubtitleText = "";
                        ActiveSubtitleLine = "";
                        ActiveSubtitleLine = QuestLine2;
                        SubtitleIndex = 0;
                    }
                    else if (ActiveSubtitleText == QuestLine2)
                    {
                        ActiveSubtitleUpperLine = ActiveSubtitleText;
                        ActiveSubtitleLine = "";
                        ActiveSubtitleText = "";
                        ActiveSubtitleLine = QuestLine3;
                        SubtitleIndex = 0;
                    }
                    else
                    {
                        //Display button to skip
                        if (AllowQuestOption)
                        {
                            // With an option allowed, the last line freezes typing, replays the
                            // static and shows the option image at y=363. SubtitlesDone stays
                            // false, so the panel does not close by itself here.
                            OkUpdateQuestOption = true;
                            HUDTransition.Activate();
                            HUDCompSourceRect = new Rectangle(0, 363, 200, 150);
                        }
                        else
                        {
                            // Without an option, finishing here lets UpdateHUDComputer's close
                            // sequence run once GuyTalking reaches zero.
                            SubtitlesDone = true;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
