/*
 * Runs the game's weapons: firing each secondary weapon, pacing the rapid primary gun, finding and
 * keeping a target lock, resolving guided-weapon hits, burning targets with the flamethrower, and
 * recycling a small pool of bullet casings, plus drawing these. It also creates the sky and water
 * render targets, a full-screen quad and a random red noise texture. Firing code pushes into
 * shared lists (GuidedWeapons, GunShotSmokes, ModelsToDraw, BulletCasings) that the update and
 * draw methods walk later. FireSecondaryWeapon reads the lockedOn and turretLock flags that
 * UpdateTargetLock writes. UpdateWeapons is the per-frame entry that runs guided weapons,
 * secondary state, the primary gun and mines in that order.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NashRevenge;
public partial class Game1 : Game
{
    /// <summary>
    /// One step of the rapid primary gun, taken only while MachineGunFiring is set. Two separate
    /// countdowns pace the sound and the shots, so changing one rate leaves the other alone.
    /// </summary>
    private void UpdateMachineGun(ref PlayerShip Play)
    {
        if (MachineGunFiring)
        {
            MachineGunFXCount--;

            // The sound countdown resets to 32, so the loop sound restarts once every 33 calls
            // while firing.
            if (MachineGunFXCount < 0)
            {
                MachineGunFXCount = 32;
                MGFX.Play(WeaponVolume, GlobalPitch, 0);
            }

            // The smoke point lies 40 units ahead along the turret's forward vector.
            Vector3 SmokePos = Play.TurretWorld.Translation + Play.TurretWorld.Forward * 40;
            MachineGunCount -= 1;

            // The shot countdown resets to 3, so a shot, a smoke puff and one Heat increment come
            // every 4 calls.
            if (MachineGunCount < 0)
            {
                MachineGunCount = 3;
                GunShotSmokes.Add(SmokePos);
                Player.PrimaryWeaponOverHeatValue += MachineGun.Heat;
                Play.PrimaryWeaponCount = 2;
                AddMachineGunShot(true, ref Play);
            }
        }
    }

    /// <summary>
    /// Moves position by Direction times speed and decrements the caller's time counter. Direction
    /// is not normalized here, so its length scales the step: length 2 at speed 3 moves 6 units.
    /// </summary>
    private void MoveForward(ref Vector3 position, ref Vector3 Direction, float speed, ref int time)
    {
        position = Vector3.Add(position, Direction * speed);
        time -= 1;
    }

    /// <summary>
    /// Bullets flagged Dead stay in bulletList and are skipped, not removed.
    /// </summary>
    private void UpdateBulletPositions()
    {
        for (int i = 0; i < bulletList.Count; i++)
        {
            if (!bulletList[i].Dead) bulletList[i].Update();
        }
    }

    /// <summary>
    /// Draws every guided weapon, enemy ones included, using the World matrix at slot DrawBuffer of
    /// each weapon's World array.
    /// </summary>
    public void DrawGuidedWeapons(Camera Cam)
    {
        for (int i = 0; i < GuidedWeapons.Count; i++)
        {
            DrawModelFBXLighted(ref GuidedWeapons[i].WeaponModel, ref GuidedWeapons[i].World[DrawBuffer], ref Cam, false);
        }
    }

    /// <summary>
    /// Fires the selected secondary weapon once: plays its sound, sets or adds heat in
    /// SecondaryWeaponCount, and spawns the projectile or effect. Guided kinds target
    /// EnemyShips[activeLockIndex] when lockedOn is set without turretLock, otherwise Turrets at
    /// the same index. Without a lock, the constructor overload with no target is used. If a lock
    /// exists but neither list holds a live entry at that index, sound and heat still apply but
    /// nothing is spawned.
    /// </summary>
    private void FireSecondaryWeapon(ref PlayerShip Play)
    {
        switch (Play.SecondaryWeapon)
        {
            case PlayerShip.Weapon.missile:
                MissileFX.Play(WeaponVolume, GlobalPitch, 0);
                // Guided kinds assign their Heat to SecondaryWeaponCount, while the mine and gun
                // kinds below add to it.
                Play.SecondaryWeaponCount = Missile.Heat;

                if (lockedOn)
                {
                    // When turretLock is false but the index is past the end of EnemyShips,
                    // control falls through to the turret check with that same index.
                    if (!turretLock && EnemyShips.Count > activeLockIndex && EnemyShips[activeLockIndex] != null)
                    {
                        // Launch point is 0.5 up and 0.35 along the ship's Right vector from its
                        // position.
                        GuidedWeapons.Add(new GuidedWeapon(Play.Position + new Vector3(0, 0.5f, 0) + Play.Right * 0.35f, Play.Direction, GuidedWeapon.WeaponType.missile, EnemyShips[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, Missile));
                    }
                    else if (Turrets.Count > activeLockIndex && Turrets[activeLockIndex] != null) 
                    {
                        GuidedWeapons.Add(new GuidedWeapon(Play.Position + new Vector3(0, 0.5f, 0) + Play.Right * 0.35f, Play.Direction, GuidedWeapon.WeaponType.missile, Turrets[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, Missile));
                    }
                }
                else
                {
                    GuidedWeapons.Add(new GuidedWeapon(Play.Position + new Vector3(0, 0.5f, 0) + Play.Right * 0.35f, Play.Direction, GuidedWeapon.WeaponType.missile, ref MissileModel, true, Play.PlayerNumber, Play, Missile));
                }

                break;

            case PlayerShip.Weapon.missile2x:
                Missile3FX.Play(WeaponVolume, GlobalPitch, 0);
                Play.SecondaryWeaponCount = x3Missile.Heat;
                // Three missiles share one launch point, 0.35 to the left and 0.5 up. They fan
                // out: one straight along Direction, two tilted by 0.1 of the Right vector to
                // either side.
                Vector3 Pos = Play.Position;
                Pos -= Play.Right * 0.35f;
                Pos.Y += 0.5f;
                Vector3 Dir1 = Play.Direction + Player.Right * 0.1f;
                Vector3 Dir3 = Play.Direction - Player.Right * 0.1f;
                // For Direction (0,0,1) and Right (1,0,0), Dir1 is (0.1,0,1), which normalizes to
                // about (0.0995,0,0.995).
                Dir3.Normalize();
                Dir1.Normalize();

                if (lockedOn)
                {
                    if (!turretLock && EnemyShips.Count > activeLockIndex && EnemyShips[activeLockIndex] != null)
                    {
                        // All three missiles chase the same target.
                        GuidedWeapons.Add(new GuidedWeapon(Pos, Dir1,GuidedWeapon.WeaponType.missile3x, EnemyShips[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, x3Missile));
                        GuidedWeapons.Add(new GuidedWeapon(Pos, Play.Direction, GuidedWeapon.WeaponType.missile3x, EnemyShips[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, x3Missile));
                        GuidedWeapons.Add(new GuidedWeapon(Pos, Dir3, GuidedWeapon.WeaponType.missile3x, EnemyShips[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, x3Missile));
                    }
                    else if (Turrets.Count > activeLockIndex && Turrets[activeLockIndex] != null)
                    {
                        GuidedWeapons.Add(new GuidedWeapon(Pos, Dir1, GuidedWeapon.WeaponType.missile3x, Turrets[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, x3Missile));
                        GuidedWeapons.Add(new GuidedWeapon(Pos, Play.Direction, GuidedWeapon.WeaponType.missile3x, Turrets[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, x3Missile));
                        GuidedWeapons.Add(new GuidedWeapon(Pos, Dir3, GuidedWeapon.WeaponType.missile3x, Turrets[activeLockIndex], Play, ref MissileModel, true, Play.PlayerNumber, x3Missile));
                    }
                }
                else
                {
                    GuidedWeapons.Add(new GuidedWeapon(Pos, Dir1, GuidedWeapon.WeaponType.missile3x, ref MissileModel, true, Play.PlayerNumber, Play, x3Missile));
                    GuidedWeapons.Add(new GuidedWeapon(Pos, Play.Direction, GuidedWeapon.WeaponType.missile3x, ref MissileModel, true, Play.PlayerNumber, Play, x3Missile));
                    GuidedWeapons.Add(new GuidedWeapon(Pos, Dir3, GuidedWeapon.WeaponType.missile3x, ref MissileModel, true, Play.PlayerNumber, Play, x3Missile));
                }

                break;

            case PlayerShip.Weapon.torpedo:
                FireTorpedoFX.Play(WeaponVolume, GlobalPitch, 0);
                Play.SecondaryWeaponCount = Torpedo.Heat;

                if (lockedOn)
                {
                    if (!turretLock && EnemyShips.Count > activeLockIndex && EnemyShips[activeLockIndex] != null)
                    {
                        // Torpedoes launch from the ship's position with no offset.
                        GuidedWeapons.Add(new GuidedWeapon(Play.Position, Play.Direction, GuidedWeapon.WeaponType.torpedo, EnemyShips[activeLockIndex],
                            Play, ref MissileModel, true, Play.PlayerNumber, Torpedo));
                    }
                    else if (Turrets.Count > activeLockIndex && Turrets[activeLockIndex] != null)
                    {
                        GuidedWeapons.Add(new GuidedWeapon(Play.Position, Play.Direction, GuidedWeapon.WeaponType.torpedo, Turrets[activeLockIndex],
                            Play, ref MissileModel, true, Play.PlayerNumber, Torpedo));
                    }
                }
                else
                {
                    GuidedWeapons.Add(new GuidedWeapon(Play.Position, Play.Direction, GuidedWeapon.WeaponType.torpedo, ref MissileModel, true, Play.PlayerNumber, Play, Torpedo));
                }

                break;

            case PlayerShip.Weapon.torpedoFast:
                FireAdaminator.Play(WeaponVolume, GlobalPitch, 0);
                Play.SecondaryWeaponCount = Adominator.Heat;

                if (lockedOn)
                {
                    if (!turretLock && EnemyShips.Count > activeLockIndex && EnemyShips[activeLockIndex] != null)
                    {
                        GuidedWeapons.Add(new GuidedWeapon(Play.Position, Play.Direction, GuidedWeapon.WeaponType.torpedoUpgraded, EnemyShips[activeLockIndex],
                        Play, ref MissileModel, true, Play.PlayerNumber, Adominator));
                    }
                    else if (Turrets.Count > activeLockIndex && Turrets[activeLockIndex] != null)
                    {
                        GuidedWeapons.Add(new GuidedWeapon(Play.Position, Play.Direction, GuidedWeapon.WeaponType.torpedoUpgraded, Turrets[activeLockIndex],
                        Play, ref MissileModel, true, Play.PlayerNumber, Adominator));
                    }
                }
                else
                {
                    GuidedWeapons.Add(new GuidedWeapon(Play.Position, Play.Direction, GuidedWeapon.WeaponType.torpedoUpgraded, ref MissileModel, true, Play.PlayerNumber, Play, Adominator));
                }

                break;

            case PlayerShip.Weapon.Mine:
                FireMine.Play(WeaponVolume, GlobalPitch, 0);
                // The mine is dropped at the ship's current position.
                Play.SecondaryWeaponCount += MineLayer.Heat;
                AddMine(ref Play.Position);
                break;

            case PlayerShip.Weapon.grenade:
                // The grenade kind goes through FireFlare.
                FireFlare(ref Play);
                break;

            case PlayerShip.Weapon.flameThrower:
                FireFlameThrower(ref Play);
                break;

            case PlayerShip.Weapon.machineGun:
                // A cannon shot ejects a casing and a shell, plays its sound, queues the
                // muzzle-flash model and adds smoke 100 units along TurretWorld2's forward vector.
                AddBulletCasing(Play.TurretWorld2.Translation, ref Play.CannonDirection, ref addVector);
                AddBulletShell(Play.TurretWorld2.Translation, Play.CannonDirection, true, false);
                CannonFX.Play(WeaponVolume, GlobalPitch, 0);
                ModelsToDraw.Add(new DrawModels(ref Play.TurretWorld2, ref CannonFire));
                GunShotSmokes.Add(Play.TurretWorld2.Translation + Play.TurretWorld2.Forward * 100);

                // The bullet starts 0.12 above the ship and 1 unit along CannonDirection.
                Vector3 shotPos = Play.Position;
                shotPos.Y += 0.12f;
                shotPos = shotPos + Play.CannonDirection * 1;

                // Recoil moves Player back 0.05 along CannonDirection.
                Player.Position = Player.Position - Play.CannonDirection * 0.05f;

                //Shoot The Bullet
                AddBullet(ref shotPos, ref Play.CannonDirection, Cannon.Damage, true, false, false, ref Play);
                Play.SecondaryWeaponCount += Cannon.Heat;

                break;

            case PlayerShip.Weapon.shotgun:

                //Draw
                GunShotSmokes.Add(Play.TurretWorld2.Translation + Play.TurretWorld2.Forward * 100);
                AddBulletCasing(Play.TurretWorld2.Translation, ref Play.CannonDirection, ref addVector);
                ModelsToDraw.Add(new DrawModels(ref Play.TurretWorld2, ref ShotFire));

                // The shotgun pellets use the same start point as the cannon.
                Vector3 shotPos1 = Play.Position;
                shotPos1.Y += 0.12f;
                shotPos1 = shotPos1 + Play.CannonDirection * 1;
                AddShotgun(ref shotPos1, ref Play.CannonDirection, true, ref Play);
                Play.SecondaryWeaponCount += Shotgun.Heat;

                break;

            case PlayerShip.Weapon.threeRoundBurst:
                TriShotFX.Play(WeaponVolume, GlobalPitch, 0);
                //Draw
                ModelsToDraw.Add(new DrawModels(ref Play.TurretWorld2, ref BurstFire));

                // Add3Round only starts the burst; Update3Round in UpdateWeapons runs it on later
                // frames.
                Add3Round();
                Play.SecondaryWeaponCount += x3Cannon.Heat;
                break;

            case PlayerShip.Weapon.bigCannon:

                //Draw
                AddBulletCasing(Play.TurretWorld2.Translation, ref Play.CannonDirection, ref addVector);
                AddBulletShell(Play.TurretWorld2.Translation, Play.CannonDirection, true, false);
                GunShotSmokes.Add(Play.TurretWorld2.Translation + Play.TurretWorld2.Forward * 100);
                // The sound plays 0.2 louder than WeaponVolume.
                BFCFX.Play(WeaponVolume + 0.2f, GlobalPitch, 0);

                ModelsToDraw.Add(new DrawModels(ref Play.TurretWorld2, ref BFCShot));

                // Recoil here is 0.2, four times the cannon's 0.05.
                Player.Position = Player.Position - Play.CannonDirection * 0.2f;

                Play.SecondaryWeaponCount += BFC.Heat;

                // This bullet starts at Player.Position after the recoil move, not at the offset
                // start point the cannon uses.
                AddBullet(ref Player.Position, ref Play.CannonDirection, BFC.Damage, true, false, true, ref Play);
                break;
        }
    }

    /// <summary>
    /// Sets FlarePressed, plays the mortar sound and launches a grenade from the ship's position
    /// along its Direction.
    /// </summary>
    private void FireFlare(ref PlayerShip Play)
    {
        FlarePressed = true;
        FireMortar.Play(WeaponVolume, GlobalPitch, 0);

        AddGrenade(ref Play.Position, ref Play.Direction, true);
    }

    /// <summary>
    /// Spawns a hostile missile with no target, Friendly false and Tag -1.
    /// </summary>
    private void FireMissile(ref Vector3 Position, ref Vector3 Direction)
    {
        GuidedWeapons.Add(new GuidedWeapon(Position, Direction, GuidedWeapon.WeaponType.missile, ref MissileModel, false, -1, Player, EnemyMissile));
    }

    /// <summary>
    /// Spawns a hostile torpedo the same way.
    /// </summary>
    private void FireTorpedo(ref Vector3 Position, ref Vector3 Direction)
    {
        GuidedWeapons.Add(new GuidedWeapon(Position, Direction, GuidedWeapon.WeaponType.torpedo, ref MissileModel, false, -1, Player, EnemyTorpedo));
    }

    /// <summary>
    /// Per-frame weapon step. WeaponsUpdated is false while it runs and true only once every part
    /// has finished. Guided weapons and mines are skipped while RemovingShips is set.
    /// </summary>
    private void UpdateWeapons(ref PlayerShip Play)
    {
        WeaponsUpdated = false;
        if (!RemovingShips) UpdateGuidedWeapons(ref Play);

        switch (Play.SecondaryWeapon)
        {
            case PlayerShip.Weapon.missile2x:
                // DrawMissile2 is true only while SecondaryWeaponCount is negative; DrawMissile
                // follows the same rule.
                if (Play.SecondaryWeaponCount < 0) DrawMissile2 = true;
                else DrawMissile2 = false;
                break;

            case PlayerShip.Weapon.missile:
                if (Play.SecondaryWeaponCount < 0) DrawMissile = true;
                else DrawMissile = false;
                break;

            case PlayerShip.Weapon.flameThrower:
                UpdateFlameThrower(ref Play);
                break;

            case PlayerShip.Weapon.threeRoundBurst:
                Update3Round(ref Play);
                break;
        }

        switch (Play.PrimaryWeapon)
        {

            case PlayerShip.Weapon.machineGunFast:
                // The fast gun updates firing, then rotation, then casings. Casings for other guns
                // are not advanced here.
                UpdateMachineGun(ref Play);
                UpdateMGRotation();
                UpdateBulletCasings();
                break;
        }

        if (!RemovingShips) UpdateMines(ref Play);
        WeaponsUpdated = true;
    }

    /// <summary>
    /// LockCount counts down each call. While it is non-negative and a lock is held, only the
    /// target direction is refreshed. Once it is negative, every lock flag is cleared and a fresh
    /// search casts a ray from the ship along CannonDirection, trying ships first and turrets only
    /// if no ship was found. A successful lock resets LockCount to LockCountValue. A failed search
    /// leaves it negative, so the search runs again on the next call.
    /// </summary>
    private void UpdateTargetLock(ref PlayerShip Play)
    {
        LockCount -= 1;

        if (LockCount < 0)
        {
            lockedOn = false;
            AimLockOn = false;
            HitLockOn = false;
            turretLock = false;
            LockChanged = false;
            Ray lockRay = new(Play.Position, Play.CannonDirection);
            BoundingSphere lockedSphere;
            for (int i = 0; i < EnemyShips.Count; i++)
            {
                if (EnemyShips[i].UpdateOk && EnemyShips[i].Health > 0)
                {
                    LockedShipDistance = Vector3.Distance(Play.Position, EnemyShips[i].Position);
                    // The lock sphere radius grows with ship scale, 50 times Scale: a Scale of
                    // 0.04 gives radius 2. The same value is the distance AimLockOn must exceed.
                    MinLockDistance = 50 * EnemyShips[i].Scale;

                    if (LockedShipDistance < LockOnRange)
                    {
                        lockedSphere = new BoundingSphere(EnemyShips[i].Position, MinLockDistance);

                        // Intersects returns a nullable distance; a miss gives null, and null > 0
                        // is false, so only a positive hit distance counts.
                        if (lockRay.Intersects(lockedSphere) > 0)
                        {
                            Play.TargetDirection = EnemyShips[i].Position - Play.Position;
                            Play.TargetDirection.Normalize();

                            lockedOn = true;

                            // AimLockOn is set only when the ship is farther away than the sphere
                            // radius.
                            if (LockedShipDistance > MinLockDistance)
                            {
                                AimLockOn = true;
                            }

                            turretLock = false;
                            LockCount = LockCountValue;

                            // lockedIndex is shared by ships and turrets, so moving from ship 2 to
                            // turret 2 does not set LockChanged.
                            if (lockedIndex != i) LockChanged = true;


                            // HitLockOn additionally needs the ray to cross the ship's own
                            // ShipBounds, not just the larger lock sphere.
                            if (lockRay.Intersects(EnemyShips[i].ShipBounds) > 0)
                            {
                                HitLockOn = true;
                            }

                            lockedIndex = i; //Set the index of the lock
                            // Setting i to Count ends the search at the first ship that qualifies,
                            // so list order decides between overlapping targets.
                            i = EnemyShips.Count; //End The Loop
                        }

                    }
                }
            }

            if (!lockedOn)
            {
                for (int i = 0; i < Turrets.Count; i++)
                {
                    if (Turrets[i].UpdateDraw && Turrets[i].Health > 0)
                    {
                        if (Vector3.Distance(Play.Position, Turrets[i].Position) < LockOnRange)
                        {
                            // Turrets use a fixed radius of 2 and never set AimLockOn or
                            // HitLockOn.
                            lockedSphere = new BoundingSphere(Turrets[i].Position, 2);
                            if (lockRay.Intersects(lockedSphere) > 0)
                            {
                                Play.TargetDirection = Turrets[i].Position - Play.Position;
                                Play.TargetDirection.Normalize();
                                lockedOn = true;
                                turretLock = true;
                                if (lockedIndex != i) LockChanged = true;
                                LockCount = LockCountValue;
                                lockedIndex = i; //Set the index of the lock
                                i = Turrets.Count; //End The Loop
                            }
                        }
                    }
                }
            }
        }
        else if (lockedOn)
        {
            // In the kept-lock branch lockedIndex indexes the turrets when the lock is on a turret,
            // else the ships. The direction is not normalized here.
            if (!turretLock && EnemyShips.Count > lockedIndex)
            {
                Play.TargetDirection = EnemyShips[lockedIndex].Position - Play.Position;

            }
            else if (turretLock && Turrets.Count > lockedIndex)
            {
                Play.TargetDirection = Turrets[lockedIndex].Position - Play.Position;
            }
        }

        // Integer division makes the alpha fall as LockCount grows: LockCount 1 gives 255, 5 gives
        // 51.
        if (LockChanged) EInfoAlpha = (byte)System.Math.Min(255, 255 / LockCount);
    }

    /// <summary>
    /// Resolves hits for each guided weapon, last to first, then advances it. FlareActive and
    /// IncomingMissileCount are rebuilt from scratch on every call. A hit, a dead target or a
    /// terrain hit sets lifeTime to -1; nothing is removed from GuidedWeapons here.
    /// </summary>
    private void UpdateGuidedWeapons(ref PlayerShip Play)
    {
        FlareActive = false;
        IncomingMissileCount = 0;
        for (int i = GuidedWeapons.Count - 1; i > -1; i--)
        {
            if (GameContentLoaded)
            {
                // A weapon below the terrain height, less terrainHeight, expires. The check runs
                // only once game content is loaded.
                if (GetHeight(ref GuidedWeapons[i].Position) - terrainHeight > GuidedWeapons[i].Position.Y) GuidedWeapons[i].lifeTime = -1;
            }

            switch (GuidedWeapons[i].Type)
            {
                case GuidedWeapon.WeaponType.missile:
                case GuidedWeapon.WeaponType.missile3x:
                case GuidedWeapon.WeaponType.torpedo:
                case GuidedWeapon.WeaponType.torpedoUpgraded:
                    if (GuidedWeapons[i].Friendly && GuidedWeapons[i].lifeTime > 0)
                    {
                        if (GuidedWeapons[i].enemyShip != null)
                        {
                            if (GuidedWeapons[i].enemyShip.ShipBounds.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                            {
                                GuidedWeapons[i].enemyShip.Health -= GuidedWeapons[i].Damage;
                                Player.DamageGiven += (int)GuidedWeapons[i].Damage;
                                GuidedWeapons[i].lifeTime = -1;
                            }
                            else if (GuidedWeapons[i].enemyShip.Health < 0)
                            {
                                GuidedWeapons[i].lifeTime = -1;
                            }
                        }
                        else if (GuidedWeapons[i].turret != null)
                        {
                            if (GuidedWeapons[i].turret.ShipBounds.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                            {
                                // Turret hits do not add to Player.DamageGiven, unlike ship hits.
                                GuidedWeapons[i].turret.Health -= GuidedWeapons[i].Damage;
                                GuidedWeapons[i].lifeTime = -1;
                            }
                            else if (GuidedWeapons[i].turret.Health < 0)
                            {
                                GuidedWeapons[i].lifeTime = -1;
                            }
                        }
                        else //Check if it hit anything
                        {
                            // Unguided friendly weapons expire on a hit, as locked ones do, so a
                            // weapon takes Damage off a ship whose bounds it enters only once.
                            for (int j = 0; j < EnemyShips.Count; j++)
                            {
                                if (EnemyShips[j].UpdateOk)
                                    {
                                    if (EnemyShips[j].ShipBounds.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                                    {
                                        EnemyShips[j].Health -= GuidedWeapons[i].Damage;
                                        Player.DamageGiven += (int)GuidedWeapons[i].Damage;
                                        GuidedWeapons[i].lifeTime = -1;
                                    }
                                }
                            }

                            // Unguided friendly weapons can also hit ships in FriendlyShips.
                            for (int j = 0; j < FriendlyShips.Count; j++)
                            {
                                if (FriendlyShips[j].UpdateDraw)
                                {
                                    if (FriendlyShips[j].Bounds.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                                    {
                                        FriendlyShips[j].Health -= GuidedWeapons[i].Damage;
                                        GuidedWeapons[i].lifeTime = -1;
                                    }
                                }
                            }
                        }
                    }
                    else if (GuidedWeapons[i].lifeTime > 0)
                    {
                        // Only the plain missile type counts toward IncomingMissileCount;
                        // torpedoes and missile3x do not.
                        if (GuidedWeapons[i].Type == GuidedWeapon.WeaponType.missile) IncomingMissileCount++;
                        // The player cannot be hit while rolling left or right, and a weapon whose
                        // Tag equals the ship's PlayerNumber never damages it.
                        if (!Play.RollingLeft && !Play.RollingRight && Play.ShipBounds.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                        {
                            if (GuidedWeapons[i].Tag != Play.PlayerNumber)
                            {
                                // The overlay rotation is aimed at the hit point before damage is
                                // applied.
                                UpdateOverlayRotation(ref GuidedWeapons[i].Position);
                                DamagePlayerShip(ref Play, GuidedWeapons[i].Damage);
                                GuidedWeapons[i].lifeTime = -1;
                            }
                        }
                    }
                    break;

                // Because the loop runs last to first, FlarePos and FlareActive reach only the
                // weapons updated after a live grenade, that is, those at lower indices. Weapons
                // updated before it see the values left from earlier in this call.
                case GuidedWeapon.WeaponType.grenade:
                    if (GuidedWeapons[i].lifeTime > 0)
                    {
                        FlareActive = true;
                        FlarePos = GuidedWeapons[i].Position;
                    }
                    break;
            }
            // Update runs for every weapon, including those just expired.
            GuidedWeapons[i].Update(FlareActive, ref FlarePos);
        }
    }

    /// <summary>
    /// Mines are always drawn. Guided weapons, enemy missiles included, are drawn only while the
    /// player's secondary weapon is a guided kind or the grenade. Casings are drawn for the gun
    /// kinds.
    /// </summary>
    private void DrawWeapons(Camera Cam)
    {

        DrawMines(Cam);
        switch (Player.SecondaryWeapon)
        {
            case PlayerShip.Weapon.missile2x:
            case PlayerShip.Weapon.missile:
            case PlayerShip.Weapon.torpedo:
            case PlayerShip.Weapon.torpedoFast:
            case PlayerShip.Weapon.grenade:
                DrawGuidedWeapons(Cam);
                break;

            case PlayerShip.Weapon.bigCannon:
                DrawBulletCasings(ref Cam);
                break;

            case PlayerShip.Weapon.shotgun:
                DrawBulletCasings(ref Cam);
                break;

            case PlayerShip.Weapon.threeRoundBurst:
                DrawBulletCasings(ref Cam);
                break;

            case PlayerShip.Weapon.machineGun:
                DrawBulletCasings(ref Cam);
                break;
        }

        switch (Player.PrimaryWeapon)
        {
            case PlayerShip.Weapon.machineGunFast:
                DrawBullets(Cam);
                DrawBulletCasings(ref Cam);
                break;

        }
    }

    /// <summary>
    /// Fires an enemy cannon shot. Smoke appears 2 ahead and 0.25 up, or 3 ahead and 0.5 up for a
    /// Frigate, and goes into both GunShotSmokes and EnemyShotSmokeToAdd. The bullet is
    /// non-friendly and deals EnemyCannon.Damage.
    /// </summary>
    private void AddCannonShots(ref Vector3 pos, ref Vector3 dir, bool friendly, int Tag, ref PlayerShip Play, bool Frigate)
    {
        Vector3 smokePos;
        if (!Frigate)
        {
            smokePos = pos + dir * 2;
            smokePos.Y += 0.25f;
        }
        else
        {
            smokePos = pos + dir * 3;
            smokePos.Y += 0.5f;
        }
        GunShotSmokes.Add(smokePos);
        EnemyShotSmokeToAdd.Add(smokePos);
        AddBullet(ref pos, ref dir, EnemyCannon.Damage, false, false, false, ref Play);
    }

    /// <summary>
    /// Starts a flame burst of 30 ticks, which UpdateFlameThrower counts down.
    /// </summary>
    private void FireFlameThrower(ref PlayerShip Play)
    {
        FlameThrowerFX.Play(WeaponVolume, GlobalPitch, 0);
        Play.flameCount = 30;
    }

    /// <summary>
    /// Runs only while the flamethrower is the secondary weapon, from UpdateWeapons.
    /// </summary>
    private void UpdateFlameThrower(ref PlayerShip Play)
    {
        //Apply Flame Damage
        Play.flameCount--;

        // The count is decremented before this test, so a burst set to 30 is active for 29 calls,
        // from 29 down to 1.
        if (Play.flameCount > 0)
        {
            // The flame is a sphere of radius 1.5 centred 2 units ahead of the ship.
            BoundingSphere Flame = new(Play.Position + Play.Direction * 2, 1.5f);

            FlamethrowerShots.Add(Play.Position + Play.Direction + new Vector3(0, 0.2f, 0));

            for (int i = 0; i < EnemyShips.Count; i++)
            {
                if (EnemyShips[i].UpdateOk)
                {
                    if (EnemyShips[i].ShipBounds.Intersects(Flame))
                    {
                        EnemyShips[i].onFire = true;
                        // Each touch resets a ship's burn to 600, so a ship held in the flame
                        // keeps burning.
                        EnemyShips[i].flameCount = 600;
                    }
                }
            }

            for (int i = 0; i < Turrets.Count; i++)
            {
                // Turrets are set on fire with no counter, and nothing in this method clears their
                // onFire.
                if (Turrets[i].UpdateDraw && Turrets[i].ShipBounds.Intersects(Flame)) Turrets[i].onFire = true;
            }
        }

        // Burning keeps going after the stream ends. A ship at count 600 takes damage on 601 more
        // calls, including the one that turns onFire off.
        for (int i = 0; i < EnemyShips.Count; i++)
        {
            if (EnemyShips[i].UpdateOk)
            {
                if (EnemyShips[i].onFire)
                {
                    EnemyShips[i].flameCount--;
                    if (EnemyShips[i].flameCount < 0) EnemyShips[i].onFire = false;
                    EnemyShips[i].Health -= FlameThrower.Damage;
                    Player.DamageGiven += (int)FlameThrower.Damage;
                    FlamethrowerFires.Add(EnemyShips[i].Position);
                }
            }
        }

        for (int i = 0; i < Turrets.Count; i++)
        {
            if (Turrets[i].UpdateDraw && Turrets[i].onFire)
            {
                Turrets[i].Health -= FlameThrower.Damage;
                FlamethrowerFires.Add(Turrets[i].Position);
            }
        }
    }

    /// <summary>
    /// Fills the casing pool with five entries; it should run only once, or the pool grows.
    /// </summary>
    private void LoadBulletCasings()
    {
        BulletCasings.Add(new BulletCasing());
        BulletCasings.Add(new BulletCasing());
        BulletCasings.Add(new BulletCasing());
        BulletCasings.Add(new BulletCasing());
        BulletCasings.Add(new BulletCasing());
    }

    private void UpdateBulletCasings()
    {
        for (int i = 0; i < BulletCasings.Count; i++)
        {
            if (BulletCasings[i].InUse)
            {
                BulletCasings[i].Update();
                // A casing returns to the pool once its LifeTime drops below zero.
                if (BulletCasings[i].LifeTime < 0) BulletCasings[i].InUse = false;
            }
        }
    }

    /// <summary>
    /// Takes the first free casing. If all five are in use, the call does nothing.
    /// </summary>
    private void AddBulletCasing(Vector3 Position, ref Vector3 Direction, ref Vector3 Velocity)
    {
        for (int i = 0; i < BulletCasings.Count; i++)
        {
            if (!BulletCasings[i].InUse)
            {
                BulletCasings[i].Activate(Position, Velocity, Direction);
                // Setting i to Count stops at the first free slot, so only one casing is used per
                // call.
                i = BulletCasings.Count;
            }
        }
    }

    private void DrawBulletCasings(ref Camera cam)
    {
        for (int i = 0; i < BulletCasings.Count; i++)
        {
            if (BulletCasings[i].InUse)
            {
                DrawModelFBXLighted(ref MGShell, ref BulletCasings[i].World, ref cam, false);
            }
        }
    }

    /// <summary>
    /// Creates four render targets the size of the back buffer in the display format. The clouds
    /// target has no depth buffer; refraction and both reflection targets use 24-bit depth with
    /// 8-bit stencil. It needs GraphicsDevice and Content to be ready first.
    /// </summary>
    private void LoadSkyDome()
    {
        fullScreenVertices = SetUpFullscreenVertices();
        PresentationParameters pp = GraphicsDevice.PresentationParameters;

        cloudsRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
                GraphicsDevice.DisplayMode.Format, DepthFormat.None);

        refractionRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
                GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8);

        reflectionRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
            GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8);

        reflectionRenderTarget2 = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
            GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8);

        SeriesEffects = Content.Load<Effect>("Content/Shaders/Series4Effects");
        fullScreenVertexDeclaration = VertexPositionTexture.VertexDeclaration;
    }

    /// <summary>
    /// Helper for building the full-screen quad.
    /// </summary>
    private VertexPositionTexture[] SetUpFullscreenVertices()
    {
        // Corners are in clip space, ordered top-left, top-right, bottom-left, bottom-right.
        // Texture V is 1 at the top and 0 at the bottom.
        VertexPositionTexture[] vertices = new VertexPositionTexture[4];

        vertices[0] = new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 1));
        vertices[1] = new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 1));
        vertices[2] = new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 0));
        vertices[3] = new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 0));

        return vertices;
    }

    /// <summary>
    /// Builds a resolution by resolution noise texture with a new Random on each call, so each
    /// result differs.
    /// </summary>
    private Texture2D CreateStaticMap(int resolution)
    {
        Random Randomizer = new();
        Color[] mapColors = new Color[resolution * resolution];

        for (int x = 0; x < resolution; x++)
        {
            for (int y = 0; y < resolution; y++)
            {
                // Pixels are stored row-major, at index x + y * resolution.
                ref Color thisPixelData = ref mapColors[x + y * resolution];
                // Only the red channel carries noise, Next(1000) / 1000. Values
                // above 1 saturate to full red when converted to Color.
                thisPixelData = new Color(new Vector3(Randomizer.Next(1000) / 1000.0f, 0, 0));
            }
        }

        // No mipmaps. SetData fills all resolution squared pixels from mapColors.
        Texture2D texture = new(GraphicsDevice, resolution, resolution, false, SurfaceFormat.Color);
        texture.SetData(mapColors);
        return texture;
    }
}
