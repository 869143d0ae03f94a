/*
 * Handles the ship weapons. It sets weapon stats, resolves each shot as an instant ray test
 * against enemy ships, turrets, friendly ships and terrain, applies explosion damage and
 * knockback, and manages mines, guided weapons, the three-round burst and the lists of unlocked
 * weapons. The methods share pooled effect lists (hit, ground, splash and explosion instances),
 * and each spawn reuses the first instance whose done flag is set, so an effect is dropped when
 * none is free. ResetAllWeapons fills bulletList with dead bullets that AddBulletShell later
 * reuses. LoadWeapons must run before the draw methods use the models.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Weapons
        /// <summary>
        /// Rebuilds every Weapon object and so discards any stat changes made since the last reset;
        /// the meaning of the four constructor arguments is defined by Weapon.
        /// </summary>
        private void ResetAllWeapons()
        {
            //Enemy Weapons
            EnemyCannon = new Weapon( 7, 0.0f, 0, 0.0f);
            // The enemy missile and torpedo then get their damage, heat, speed and turn rate set
            // directly after construction.
            EnemyMissile = new Weapon(25, 0.0f, 0, 0.0f);

            EnemyMissile.Damage = 25;
            // Per the inline note, Heat is how long the guided round stays alive; a larger value
            // keeps the torpedo (200) alive longer than the missile (120).
            EnemyMissile.Heat = 120; //Guided keep alive
            EnemyMissile.Speed = 0.25f;
            // TurnSpeed is the steering rate; the torpedo's 0.035 turns far slower than the
            // missile's 0.1, so it is easier to outmanoeuvre.
            EnemyMissile.TurnSpeed = 0.1f;

            EnemyTorpedo = new Weapon(50, 0.0f, 0, 0.0f);

            EnemyTorpedo.Damage = 50;
            EnemyTorpedo.Heat = 200; //Guided keep alive
            EnemyTorpedo.Speed = 0.1f;
            EnemyTorpedo.TurnSpeed = 0.035f;

            //Friendly Weapons And Upgrades
            Cannon = new Weapon(0.0f, 0.0f, 0, 0.0f);
            x3Cannon = new Weapon(0.0f, 0.0f, 0, 0.0f);

            Shotgun = new Weapon(0.0f, 0.0f, 0, 0.0f);

            MachineGun = new Weapon(0.0f, 0.0f, 0, 0.0f);
            BFC = new Weapon(0.0f, 0.0f, 0, 0.0f);

            Missile = new Weapon(0.0f, 0.0f, 0, 0.0f);
            x3Missile = new Weapon(0.0f, 0.0f, 0, 0.0f);

            Torpedo = new Weapon(0.0f, 0.0f, 0, 0.0f);
            Adominator = new Weapon(0.0f, 0.0f, 0, 0.0f);

            Grenade = new Weapon(0.0f, 0.1f, 50, 0.05f);

            FlameThrower = new Weapon(0.0f, 0.0f, 0, 0.0f);
            MineLayer = new Weapon(0.0f, 0.0f, 0, 0.0f);

            // Appends 15 pooled bullets marked Dead so AddBulletShell has free slots to reuse; the
            // list is not cleared first, so each call adds another 15 to the pool.
            for (int i = 0; i < 15; i++)
            {
                bulletList.Add(new  Bullet(Vector3.Zero, Vector3.Zero, true, true));
                bulletList[bulletList.Count - 1].Dead = true;
            }
        }

        /// <summary>
        /// Runs once per update; each mine's Timer counts down, and a mine can only detonate once
        /// the timer has gone below zero.
        /// </summary>
        private void UpdateMines(ref PlayerShip Play)
        {
            for (int i = 0; i < Mines.Count; i++)
            {
                bool Remove = false;

                // Mine.Timer acts as an arming delay, so a freshly laid mine cannot go off under
                // the ship that dropped it.
                Mines[i].Timer--;
                if (Mines[i].Timer < 0)
                {
                    // The first enemy whose bounds touch the mine triggers the blast; setting k to
                    // the count ends the scan, so one mine yields at most one enemy-triggered
                    // explosion.
                    for (int k = 0; k < EnemyShips.Count; k++)
                    {
                        if (Mines[i].Bounds.Intersects(EnemyShips[k].ShipBounds))
                        {
                            k = EnemyShips.Count;
                            // MineLayer.Damage is passed as addExplosion's Radius, which sets both
                            // the blast reach and the damage scale.
                            addExplosion(ref Mines[i].Bounds.Center, ref Play, MineLayer.Damage);
                            Remove = true;
                        }
                    }

                    //Only Effect Player After Delay
                    if ((Player.ShipBounds.Intersects(Mines[i].Bounds) || Mines[i].Timer < -700))
                    {
                        // The mine also goes off when the player touches it, or by itself once
                        // Timer drops below -700, which is about 700 updates after arming.
                        addExplosion(ref Mines[i].Bounds.Center, ref Play, MineLayer.Damage);
                        Remove = true;
                    }

                    // The index steps back so the mine that shifts into i is not skipped.
                    if (Remove)
                        Mines.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Keeps the mine list bounded: when more than 20 mines exist, the oldest (index 0) is
        /// removed before the new one is added. For example, a count of 21 becomes 20 and then 21
        /// again, so the list never grows past 21.
        /// </summary>
        private void AddMine(ref Vector3 Position)
        {
            if (Mines.Count > 20)
                Mines.RemoveAt(0);

            Mines.Add(new Mine(ref Position));
        }

        /// <summary>
        /// Applies an area blast at pos. Radius is both the reach and the damage scale, and a
        /// target is only affected when its distance is strictly less than Radius. Each target
        /// group uses its own damage and knockback formula; the player is handled through Play for
        /// damage but Player for position.
        /// </summary>
        public void addExplosion(ref Vector3 pos, ref PlayerShip Play, float Radius)
        {
            float Distance;
            // The initial value is always overwritten before use, because every branch that reads
            // it assigns it first.
            float KnockbackFactor = 0.5f;
            Vector3 BlastOffset = Vector3.Zero;


            // The sound plays for every explosion, even when nothing is in range.
            Play3DSound(ref pos, ref ExplosionFX);

            //Enemy Players
            for (int i = 0; i < EnemyShips.Count; i++)
            {
                // Only enemy ships with UpdateOk set are considered, so inactive pooled ships take
                // no damage.
                if (EnemyShips[i].UpdateOk)
                {
                    Distance = Vector3.Distance(EnemyShips[i].Position, pos);
                    if (Distance < Radius)
                    {
                        // Knockback weakens with distance. For example, at distance 3 it is (4 -
                        // 1) * 0.15 = 0.45. Beyond distance 12 the factor turns negative and pulls
                        // the ship toward the blast.
                        KnockbackFactor = (4 - (Distance / 3.0f)) * 0.15f;
                        // Enemy damage is Radius * (Radius - Distance). With Radius 10 and
                        // Distance 3 that is 70; the same amount is credited to the player's
                        // DamageGiven, truncated to int.
                        EnemyShips[i].Health -= (Radius * (Radius - Distance));
                        Player.DamageGiven += (int)(Radius * (Radius - Distance));
                        BlastOffset = EnemyShips[i].Position - pos;
                        // Enemies are pushed through DesiredPosition rather than Position, so the
                        // shove is applied through their normal movement.
                        EnemyShips[i].DesiredPosition += BlastOffset * KnockbackFactor;
                    }
                }
            }

            //Turrets
            for (int i = 0; i < Turrets.Count; i++)
            {
                if (Turrets[i].UpdateDraw)
                {
                    Distance = Vector3.Distance(Turrets[i].Position, pos);
                    if (Distance < Radius)
                    {
                        // Turret damage is Distance * (Radius - Distance), so a blast exactly on a
                        // turret deals 0, and Radius 10 at Distance 3 deals 21. Turrets get no
                        // knockback.
                        Turrets[i].Health -= (Distance * (Radius - Distance));
                    }
                }
            }

            //Friendly Ships
            for (int i = 0; i < FriendlyShips.Count; i++)
            {
                if (FriendlyShips[i].UpdateDraw)
                {
                    Distance = Vector3.Distance(FriendlyShips[i].Position, pos);
                    if (Distance < Radius)
                    {
                        // Friendly ships use a factor of 0.5 instead of 0.15 and are moved by
                        // writing Position directly, so they jump at once instead of drifting.
                        KnockbackFactor = (4 - (Distance / 3.0f)) * 0.5f;
                        FriendlyShips[i].Health -= Distance * (Radius - Distance);
                        BlastOffset = FriendlyShips[i].Position - pos;
                        FriendlyShips[i].Position += BlastOffset * KnockbackFactor;
                    }
                }
            }

            //Player
            Distance = Vector3.Distance(Player.Position, pos);
            // The player is always checked, with no active flag. The damage is half the turret
            // formula, so Radius 10 at Distance 3 deals 3 * 7 * 0.5 = 10.5.
            if (Distance < Radius)
            {
                KnockbackFactor = (4 - (Distance / 3.0f)) * 0.15f;
                DamagePlayerShip(ref Play, Distance * (Radius - Distance) * 0.5f);
                // Passes the blast position to the damage overlay so its rotation can follow where
                // the hit came from.
                UpdateOverlayRotation(ref pos);
                BlastOffset = Player.Position - pos;
                Player.DesiredPosition += BlastOffset * KnockbackFactor;
            }

            // Reuses the first finished explosion effect. Its scale follows the radius (Radius 10
            // gives scale 2), and setting i to the count stops the search after one activation.
            for (int i = 0; i < ExplosionInstances.Count; i++)
            {
                if (ExplosionInstances[i].done)
                {
                    ExplosionInstances[i].Scale = Radius / 5.0f;
                    ExplosionInstances[i].Offset = pos;
                    ExplosionInstances[i].Activate();
                    i = ExplosionInstances.Count;
                }
            }

            // The second instance list is only fed in multiplayer, which keeps one set of effects
            // for each player's view.
            if (MultiPlayer)
            {
                for (int i = 0; i < ExplosionInstances2.Count; i++)
                {
                    if (ExplosionInstances2[i].done)
                    {
                        ExplosionInstances2[i].Scale = Radius / 5.0f;
                        ExplosionInstances2[i].Offset = pos;
                        ExplosionInstances2[i].Activate();
                        i = ExplosionInstances2.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Runs each update over GuidedWeapons. It emits smoke only for rounds inside a camera view
        /// and removes rounds whose lifeTime has dropped below zero.
        /// </summary>
        private void GuidedWeaponParticleAndRemove()
        {
            for (int i = 0; i < GuidedWeapons.Count; i++)
            {
                //Update Smoke
                if (!MultiPlayer)
                {
                    // Only points fully contained in the frustum count, so rounds on or outside
                    // its edge emit no smoke, which saves particle work.
                    if (SinglePlayerCamera.Frustum.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                        UpdateGuidedWeaponParticles(GuidedWeapons[i]);
                }
                else
                {
                    // In multiplayer a round emits smoke when either player's camera can see it.
                    if (MultiplayerCamera1.Frustum.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains ||
                        MultiplayerCamera2.Frustum.Contains(GuidedWeapons[i].Position) == ContainmentType.Contains)
                        UpdateGuidedWeaponParticles(GuidedWeapons[i]);
                }

                if (GuidedWeapons[i].lifeTime < 0)
                {
                    // Only missiles play the impact sound when they expire; other guided types
                    // vanish silently.
                    if (GuidedWeapons[i].Type == GuidedWeapon.WeaponType.missile)
                        Play3DSound(ref GuidedWeapons[i].Position, ref RocketHitFX);

                    GuidedWeapons.RemoveAt(i);
                    // Steps the index back after the removal so the element that shifts into slot
                    // i is still processed this pass.
                    i--;
                }
            }
        }
        #endregion

        #region Upgrades
        /// <summary>
        /// Replaces the upgrade list with the full set of 13 items and then rebuilds the derived
        /// weapon lists. UpdateWeaponsEnabled must run before the EnabledPrimary/Secondary lists
        /// are indexed below.
        /// </summary>
        private void EnableEveryWeapon(ref PlayerShip Play)
        {
            //All The Weapons
            WeaponsAndUpgrades.Clear();
            WeaponsAndUpgrades.Add(UpgradeItems.Adominator);
            WeaponsAndUpgrades.Add(UpgradeItems.BFC);
            WeaponsAndUpgrades.Add(UpgradeItems.Boost);
            WeaponsAndUpgrades.Add(UpgradeItems.Cannon);
            WeaponsAndUpgrades.Add(UpgradeItems.Engine);
            WeaponsAndUpgrades.Add(UpgradeItems.FlameThrower);
            WeaponsAndUpgrades.Add(UpgradeItems.Health);
            WeaponsAndUpgrades.Add(UpgradeItems.HealthCharge);
            WeaponsAndUpgrades.Add(UpgradeItems.MachineGun);
            WeaponsAndUpgrades.Add(UpgradeItems.Mine);
            WeaponsAndUpgrades.Add(UpgradeItems.Missile);
            WeaponsAndUpgrades.Add(UpgradeItems.Shotgun);
            WeaponsAndUpgrades.Add(UpgradeItems.Torpedo);

            UpdateWeaponsEnabled();
            DeterminePurchaseableItems();

            // Selects the fifth enabled secondary weapon (index 4) and the first primary weapon,
            // then ChangeWeapon applies the selection.
            if (Play.EnabledSecondaryWeapons.Count > 0)
                Play.SecondaryWeapon = Play.EnabledSecondaryWeapons[4];

            if (Play.EnabledPrimaryWeapons.Count > 0)
                Play.PrimaryWeapon = Play.EnabledPrimaryWeapons[0];

            ChangeWeapon();
        }

        /// <summary>
        /// Sets the upgrades for the current level. Level 1 empties the list and level 2 adds the
        /// machine gun and missile on top of whatever is already there; any other level leaves the
        /// list unchanged.
        /// </summary>
        private void EnableWeapons(ref PlayerShip Play)
        {
            if (level == 1)
                WeaponsAndUpgrades.Clear(); //Start With Nothing

            else if (level == 2) //Start With First Sweep
            {
                WeaponsAndUpgrades.Add(UpgradeItems.MachineGun);
                WeaponsAndUpgrades.Add(UpgradeItems.Missile);
            }
            UpdateWeaponsEnabled();
            DeterminePurchaseableItems();

            // Restores the stored selection indices. This relies on PrimaryWeaponIndex and
            // SecondaryWeaponIndex still being within the rebuilt lists.
            if (Play.EnabledSecondaryWeapons.Count > 0)
                Play.SecondaryWeapon = Play.EnabledSecondaryWeapons[Play.SecondaryWeaponIndex];

            if (Play.EnabledPrimaryWeapons.Count > 0)
                Play.PrimaryWeapon = Play.EnabledPrimaryWeapons[Play.PrimaryWeaponIndex];

            ChangeWeapon();
        }

        /// <summary>
        /// Maps one PlayerShip.Weapon value to its UpgradeItems entry. Some names differ, for
        /// example machineGun maps to Cannon and machineGunFast to MachineGun. Grenade, and any
        /// value not listed, adds nothing, but the weapon lists are still rebuilt and ChangeWeapon
        /// still runs.
        /// </summary>
        private void EnableWeapon(PlayerShip.Weapon InWeapon)
        {
            switch (InWeapon)
            {
                case PlayerShip.Weapon.bigCannon:
                    WeaponsAndUpgrades.Add(UpgradeItems.BFC);
                    break;
                case PlayerShip.Weapon.flameThrower:
                    WeaponsAndUpgrades.Add(UpgradeItems.FlameThrower);
                    break;
                case PlayerShip.Weapon.grenade:
                    break;
                case PlayerShip.Weapon.machineGun:
                    WeaponsAndUpgrades.Add(UpgradeItems.Cannon);
                    break;
                case PlayerShip.Weapon.machineGunFast:
                    WeaponsAndUpgrades.Add(UpgradeItems.MachineGun);
                    break;
                case PlayerShip.Weapon.Mine:
                    WeaponsAndUpgrades.Add(UpgradeItems.Mine);
                    break;
                case PlayerShip.Weapon.missile:
                    WeaponsAndUpgrades.Add(UpgradeItems.Missile);
                    break;
                case PlayerShip.Weapon.missile2x:
                    WeaponsAndUpgrades.Add(UpgradeItems.x3Missile);
                    break;
                case PlayerShip.Weapon.shotgun:
                    WeaponsAndUpgrades.Add(UpgradeItems.Shotgun);
                    break;
                case PlayerShip.Weapon.threeRoundBurst:
                    WeaponsAndUpgrades.Add(UpgradeItems.x3Cannon);
                    break;
                case PlayerShip.Weapon.torpedo:
                    WeaponsAndUpgrades.Add(UpgradeItems.Torpedo);
                    break;
                case PlayerShip.Weapon.torpedoFast:
                    WeaponsAndUpgrades.Add(UpgradeItems.Adominator);
                    break;
            }
            // Same refresh order as the other enable methods: derive the enabled lists, update
            // what can be bought, then apply the current selection.
            UpdateWeaponsEnabled();
            DeterminePurchaseableItems();
            ChangeWeapon();
        }
        #endregion

        /// <summary>
        /// Draws every mine with its own World matrix, with no visibility test.
        /// </summary>
        private void DrawMines(Camera Cam)
        {
            for (int i = 0; i < Mines.Count; i++)
                DrawModelFBXLighted(ref MineModel, ref Mines[i].World, ref Cam, false);
        }

        /// <summary>
        /// Revives the first dead bullet in the pool with the new position, direction and flags.
        /// Setting i to the count stops after one reuse. When every pooled bullet is alive, no
        /// bullet is spawned.
        /// </summary>
        public void AddBulletShell(Vector3 Pos, Vector3 Dir, bool Friendly, bool MG)
        {
            for (int i = 0; i < bulletList.Count; i++)
            {
                if (bulletList[i].Dead)
                {
                    bulletList[i].Reset(Pos, Dir, Friendly, MG);
                    i = bulletList.Count;
                }
            }
        }

        /// <summary>
        /// Loads all weapon models through the content pipeline. This must run before DrawBullets,
        /// DrawMines or AddGrenade use these fields.
        /// </summary>
        private void LoadWeapons()
        {
            //MG
            LoadBulletCasings();

            // Shotgun pellets reuse the same tracer asset as the machine gun, and grenades reuse
            // the missile model.
            MachineGunTracer   = Content.Load<Model>("Content/Models/Weapons/MachineGunTracer");
            CannonTracer       = Content.Load<Model>("Content/Models/Weapons/CannonTracer");

            //Shotgun Pellet Tracers
            ShotGunTracer      = Content.Load<Model>("Content/Models/Weapons/MachineGunTracer");

            MineModel          = Content.Load<Model>("Content/Models/Weapons/SeaMineModel");
            GrenadeModel       = Content.Load<Model>("Content/Models/Weapons/MissileModel");

            //Emitted Particles
            MGShell            = Content.Load<Model>("Content/Models/Weapons/MGShell");
            MissileModel       = content.Load<Model>("Content/Models/Weapons/MissileModel");
            MissileCase        = Content.Load<Model>("Content/Models/Weapons/MissileCase");
            MissileOnBoat      = content.Load<Model>("Content/Models/Weapons/MissileonHeroBoat");
        }

        /// <summary>
        /// Skips null and dead pool entries. The bullet's MG flag selects the MachineGunTracer
        /// model; otherwise CannonTracer is drawn.
        /// </summary>
        private void DrawBullets(Camera Cam)
        {
            for (int i = 0; i < bulletList.Count; i++)
            {
                if (bulletList[i] != null)
                {
                    if (!bulletList[i].Dead)
                    {
                        if (bulletList[i].MG)
                            DrawModelFBXLighted(ref MachineGunTracer, ref bulletList[i].World, ref Cam, false);
                        else
                            DrawModelFBXLighted(ref CannonTracer,     ref bulletList[i].World, ref Cam, false);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a cannon or shotgun shot instantly along a ray. Friendly shots test enemy
        /// ships, then turrets, then friendly ships, and fall back to a ground or water impact.
        /// Enemy shots test terrain, then the player ship. Damage is the per-shot amount, and BFCW
        /// switches hits into explosions.
        /// </summary>
        private void AddBullet(ref Vector3 Position, ref Vector3 Direction, float Damage, bool Friendly, bool Shotgun, bool BFCW, ref PlayerShip Play)
        {
            // Ray.Intersects returns a nullable distance; a miss gives null, and the >= 0
            // comparisons below are false for null.
            Ray Trajectory = new Ray(Position, Direction);

            // ---------------------- Enemy Ship Intersects ---------------------- 
            float compareRange;
            float distanceFromPlayer;
            Vector3 BFCHitPoint;

            // The range is chosen first so that a target lock can only shorten it afterwards.
            if (Shotgun)
                compareRange = shotgunRange;
            else
                compareRange = cannonRange;

            if (Friendly) //Deal With Targeting Intersections
            {
                // While locked on, the range is clamped to the distance to the locked turret or
                // ship. For example, a lock 12 units away reduces a longer range to 12, so the
                // ground-impact fallback lands near the target. The index checks avoid reading
                // past the end of either list.
                if (lockedOn)
                {
                    if (turretLock)
                    {
                        if (activeLockIndex < Turrets.Count && Turrets[activeLockIndex] != null)
                            compareRange = Math.Min(compareRange, Vector3.Distance(Play.Position, Turrets[activeLockIndex].Position));
                    }
                    else
                    {
                        if (activeLockIndex < EnemyShips.Count && EnemyShips[activeLockIndex] != null)
                            compareRange = Math.Min(compareRange, Vector3.Distance(Play.Position, EnemyShips[activeLockIndex].Position));
                    }
                }
                bool gotHit = false;

                for (int i = 0; i < EnemyShips.Count; i++)
                {
                    if (EnemyShips[i].UpdateOk)
                    {
                        distanceFromPlayer = Vector3.Distance(Player.Position, EnemyShips[i].Position);
                        // Targets are pre-filtered by centre distance from Player plus a 2-unit
                        // margin before the more expensive ray test, which lets large ships
                        // slightly past the range still be hit.
                        if (distanceFromPlayer < compareRange + 2)
                        {
                            if (Trajectory.Intersects(EnemyShips[i].ShipBounds) >= 0)
                            {
                                if (!BFCW)
                                {
                                    // A regular hit forces the enemy to evade, subtracts damage,
                                    // credits DamageGiven and nudges the ship 0.1 along the shot.
                                    EnemyShips[i].ChangeState(GT2FlightSim.EnemyShip.EnemyState.Evade);
                                    EnemyShips[i].Health -= Damage;

                                    Player.DamageGiven += (int)Damage;

                                    EnemyShips[i].Position += Trajectory.Direction * 0.1f;
                                    gotHit = true;
                                    // Setting i to the count ends the enemy scan, so a regular
                                    // round damages at most one enemy ship.
                                    i = EnemyShips.Count;

                                    //Only If Got Hit
                                    for (int j = 0; j < HitMovieInstances.Count; j++)
                                    {
                                        if (HitMovieInstances[j].done)
                                        {
                                            // The hit effect is placed along the ray at the
                                            // target's centre distance from the player, which
                                            // approximates the impact point.
                                            HitMovieInstances[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                            HitMovieInstances[j].Activate();
                                            j = HitMovieInstances.Count;
                                        }
                                    }

                                    if (MultiPlayer)
                                    {
                                        for (int j = 0; j < HitMovieInstances2.Count; j++)
                                        {
                                            if (HitMovieInstances2[j].done)
                                            {
                                                HitMovieInstances2[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                                HitMovieInstances2[j].Activate();
                                                j = HitMovieInstances2.Count;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In BFCW mode each intersecting ship gets an explosion at
                                    // that approximate point, using BFC.Damage as the radius. The
                                    // scan is not ended here, so several ships along the ray can
                                    // each trigger a blast.
                                    BFCHitPoint = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                    addExplosion(ref BFCHitPoint, ref Play, BFC.Damage);
                                }
                            }
                        }
                    }
                }
                // Turrets are tested the same way but get no evade state and no push; a regular
                // hit still credits DamageGiven.
                for (int i = 0; i < Turrets.Count; i++)
                {
                    if (Turrets[i].UpdateDraw)
                    {
                        distanceFromPlayer = Vector3.Distance(Player.Position, Turrets[i].Position);
                        if (distanceFromPlayer < compareRange + 2)
                        {
                            if (Trajectory.Intersects(Turrets[i].ShipBounds) >= 0)
                            {
                                if (!BFCW)
                                {
                                    Turrets[i].Health -= Damage;
                                    Player.DamageGiven += (int)Damage;
                                    gotHit = true;
                                    i = Turrets.Count;

                                //Only If Got Hit
                                for (int j = 0; j < HitMovieInstances.Count; j++)
                                {
                                    if (HitMovieInstances[j].done)
                                    {
                                        HitMovieInstances[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                        HitMovieInstances[j].Activate();
                                        j = HitMovieInstances.Count;
                                    }
                                }

                                if (MultiPlayer)
                                {
                                    for (int j = 0; j < HitMovieInstances2.Count; j++)
                                    {
                                        if (HitMovieInstances2[j].done)
                                        {
                                            HitMovieInstances2[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                            HitMovieInstances2[j].Activate();
                                            j = HitMovieInstances2.Count;
                                        }
                                    }
                                }
                                }
                                else
                                {
                                    BFCHitPoint = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                    addExplosion(ref BFCHitPoint, ref Play, BFC.Damage);
                                }
                            }
                        }
                    }
                }
                // Friendly ships in the line of fire take full damage and the same 0.1 push, but
                // nothing is added to DamageGiven.
                for (int i = 0; i < FriendlyShips.Count; i++)
                {
                    if (FriendlyShips[i].UpdateDraw)
                    {
                        distanceFromPlayer = Vector3.Distance(Player.Position, FriendlyShips[i].Position);
                        if (distanceFromPlayer < compareRange + 2)
                        {
                            if (Trajectory.Intersects(FriendlyShips[i].Bounds) >= 0)
                            {
                                if (!BFCW)
                                {
                                    FriendlyShips[i].Health -= Damage;
                                    FriendlyShips[i].Position += Trajectory.Direction * 0.1f;
                                    gotHit = true;
                                    i = FriendlyShips.Count;
                                    
                                    //Only If Got Hit
                                    for (int j = 0; j < HitMovieInstances.Count; j++)
                                    {
                                        if (HitMovieInstances[j].done)
                                        {
                                            HitMovieInstances[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                            HitMovieInstances[j].Activate();
                                            j = HitMovieInstances.Count;
                                        }
                                    }

                                    if (MultiPlayer)
                                    {
                                        for (int j = 0; j < HitMovieInstances2.Count; j++)
                                        {
                                            if (HitMovieInstances2[j].done)
                                            {
                                                HitMovieInstances2[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                                HitMovieInstances2[j].Activate();
                                                j = HitMovieInstances2.Count;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    BFCHitPoint = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                    addExplosion(ref BFCHitPoint, ref Play, BFC.Damage);
                                }
                            }
                        }
                    }
                }

                //Hit Ground
                if (!gotHit)
                {
                    // With no target hit, the impact lands at the range plus DistRand.Next(5)
                    // units, which scatters repeated misses along the shot line.
                    float splashDistance = compareRange + DistRand.Next(5);    //Add a random bit to splash

                    //Update Fire Stuff
                    if (!BFCW)
                        AddBulletInstance(ref Position, ref Play, ref splashDistance);
                    else
                    {
                        BFCHitPoint = Position + Direction * splashDistance;
                        addExplosion(ref BFCHitPoint, ref Play, BFC.Damage);
                    }
                }
            }
            // -------------------------- Enemy Fire --------------------------

            else
            {
                bool gotHit = false;
                Vector3 tracePosition = Vector3.Zero;

                // Samples six points on the flattened shot line at range/6, /5, /4, /3, /2 and the
                // full range; a range of 30 gives 5, 6, 7.5, 10, 15 and 30. The first sample above
                // terrainHeight blocks the shot.
                for (int i = 6; i > 0; i--)
                {
                    tracePosition = Position + Trajectory.Direction * (compareRange / i);
                    tracePosition.Y = 0;

                    // Without loaded content there is no height data, so enemy shots are never
                    // blocked by terrain.
                    if (GameContentLoaded)
                    {
                        float heightAt = GetAccurateHeight(ref tracePosition);
                        if (heightAt > terrainHeight)
                        {
                            gotHit = true;
                            break;
                        }
                    }
                }

                if (!gotHit)
                {
                    // The player is hit only while not rolling left or right, so rolling dodges
                    // enemy fire. The damage is EnemyCannon.Damage whatever Damage was passed in.
                    if ((Trajectory.Intersects(Player.ShipBounds) >= 0 && !(Play.RollingRight || Play.RollingLeft)))
                    {
                        UpdateOverlayRotation(ref Trajectory.Position);
                        DamagePlayerShip(ref Play, EnemyCannon.Damage);
                        Player.Position += Trajectory.Direction * 0.1f;
                    }
                    else
                    {
                        // A miss always lands at cannonRange, even for a shotgun, and is flattened
                        // to water level.
                        compareRange = cannonRange;
                        Vector3 missPoint = Position + Direction * compareRange;
                        missPoint.Y = 0.0f;

                        // The miss effect is only spawned when a camera fully contains the point,
                        // so off-screen misses cost nothing.
                        if (!MultiPlayer)
                        {
                            if (SinglePlayerCamera.Frustum.Contains(missPoint) == ContainmentType.Contains)
                                AddBulletInstance(ref missPoint);
                        }
                        else
                        {
                            if (MultiplayerCamera1.Frustum.Contains(missPoint) == ContainmentType.Contains ||
                                MultiplayerCamera2.Frustum.Contains(missPoint) == ContainmentType.Contains)
                                AddBulletInstance(ref missPoint);
                        }
                    }
                }
            }
        }

        //Moved To Function Becauase Called From Multiple Places
        private void AddGroundHit(ref Vector3 Position)
        {
            // Activates the first free ground-hit effect at Position; setting i to the count stops
            // after one reuse, and a full pool drops the effect.
            for (int i = 0; i < GroundHitInstances.Count; i++)
            {
                if (GroundHitInstances[i].done)
                {
                    GroundHitInstances[i].Activate();
                    GroundHitInstances[i].Offset = Position;
                    i = GroundHitInstances.Count;
                }
            }

            if (MultiPlayer)
            {
                for (int i = 0; i < GroundHitInstances2.Count; i++)
                {
                    if (GroundHitInstances2[i].done)
                    {
                        GroundHitInstances2[i].Activate();
                        GroundHitInstances2[i].Offset = Position;
                        i = GroundHitInstances2.Count;
                    }
                }
            }
        }

        //Moved To Function Becauase Called From Multiple Places
        private void AddSplashHit(ref Vector3 Position)
        {
            // Same pooling pattern for water splashes, with a second pool fed only in multiplayer.
            for (int i = 0; i < BulletInstances.Count; i++)
            {
                if (BulletInstances[i].done)
                {
                    BulletInstances[i].Offset = Position;
                    BulletInstances[i].Activate();
                    i = BulletInstances.Count;
                }
            }
            if (MultiPlayer)
            {
                for (int i = 0; i < BulletInstances2.Count; i++)
                {
                    if (BulletInstances2[i].done)
                    {
                        BulletInstances2[i].Activate();
                        BulletInstances2[i].Offset = Position;
                        i = BulletInstances2.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Traces a friendly miss along Play.CannonDirection, not the shot's own direction. It
        /// takes six samples from Dist/6 out to Dist, and the first one over terrain becomes a
        /// ground hit raised to Y = 1.
        /// </summary>
        private void AddBulletInstance(ref Vector3 Position, ref PlayerShip Play, ref float Dist)
        {
            Vector3 tracePosition = Vector3.Zero;
            bool gotHit = false;

            for (int i = 6; i >= 1; i--)
            {
                tracePosition = Position + Play.CannonDirection * (Dist / i);
                tracePosition.Y = 0;

                if (GameContentLoaded)
                {
                    float heightAt = GetAccurateHeight(ref tracePosition);
                    if (heightAt > terrainHeight)
                    {
                        tracePosition.Y = 1.0f;

                        AddGroundHit(ref tracePosition);
                        gotHit = true;
                        break;

                    }
                }
            }
            // When no sample hit terrain, the loop has ended on the full-distance point (i = 1) at
            // Y = 0, so the splash appears there; this is also what happens when content is not
            // loaded.
            if (!gotHit)
                AddSplashHit(ref tracePosition);
        }

        /// <summary>
        /// Decides at a single point: height above 0.75 counts as ground, anything else as water.
        /// Without loaded content the result is always a splash.
        /// </summary>
        private void AddBulletInstance(ref Vector3 Position)
        {
            if (GameContentLoaded && GetAccurateHeight(ref Position) > 0.75f)
                AddGroundHit(ref Position);
            else
                AddSplashHit(ref Position);
        }

        //Shotgun
        private void AddShotgun(ref Vector3 Position, ref Vector3 Direction, bool Friendly, ref PlayerShip Play)
        {
            // Plays one sound for the whole volley and ejects a single casing, while five pellets
            // are resolved.
            ShotGunFX.Play(WeaponVolume, GlobalPitch, 0.0f);

            Vector3 ShellPos = Position;
            AddBullet(ref Position, ref Direction, Shotgun.Damage, true, true, false, ref Play);
            AddBulletCasing(ShellPos, ref Direction, ref addVector);

            // Cross(Direction, Up) is a sideways vector, so the running offsets place the pellets
            // at 0, +1, +2, -1 and -2 sideways units. The -3 step jumps from +2 back to -1.
            ShellPos += 1.0f * Vector3.Cross(Direction, Vector3.Up);
            AddBullet(ref ShellPos, ref Direction, Shotgun.Damage, true, true, false, ref Play);

            ShellPos += 1.0f * Vector3.Cross(Direction, Vector3.Up);
            AddBullet(ref ShellPos, ref Direction, Shotgun.Damage, true, true, false, ref Play);

            ShellPos -= 3.0f * Vector3.Cross(Direction, Vector3.Up);
            AddBullet(ref ShellPos, ref Direction, Shotgun.Damage, true, true, false, ref Play);

            ShellPos -= 1.0f * Vector3.Cross(Direction, Vector3.Up);
            AddBullet(ref ShellPos, ref Direction, Shotgun.Damage, true, true, false, ref Play);
        }

        private void AddGrenade(ref Vector3 Position, ref Vector3 Direction, bool Friendly)
        {
            // A grenade is launched straight up as a guided weapon rather than along Direction.
            GuidedWeapons.Add(new GuidedWeapon(Position, Vector3.Up, GuidedWeapon.WeaponType.grenade, ref GrenadeModel, Friendly, 1, Player,Grenade));
        }

        /// <summary>
        /// Resolves one machine-gun round from Play's position along CannonDirection with a fixed
        /// 30-unit range. Unlike AddBullet, the loops do not stop at the first hit, so every
        /// intersecting target within range takes MachineGun.Damage.
        /// </summary>
        private void AddMachineGunShot(bool Friendly, ref PlayerShip Play)
        {
            AddBulletCasing(Play.TurretWorld.Translation, ref Play.CannonDirection,ref addVector);
            AddBulletShell(Play.TurretWorld.Translation, Play.CannonDirection, Friendly, true);

            Ray Trajectory = new Ray(Play.Position, Play.CannonDirection);
            bool gotHit = false;

            // The lock clamp is applied only after the hit tests, so it shortens the miss-effect
            // distance but never the reach against targets.
            float compareRange = 30.0f; //Default

            // ---------------------- Enemy Ship Intersects ---------------------- 

            float distanceFromPlayer;

            for (int i = 0; i < EnemyShips.Count; i++)
            {
                if (EnemyShips[i].UpdateOk)
                {
                    distanceFromPlayer = Vector3.Distance(Player.Position, EnemyShips[i].Position);
                    if (distanceFromPlayer < compareRange)
                    {
                        if (Trajectory.Intersects(EnemyShips[i].ShipBounds) >= 0)
                        {
                            // Each enemy hit subtracts damage, credits DamageGiven, nudges the
                            // ship 0.1 along the shot and shows a hit effect at the ship's centre
                            // distance.
                            EnemyShips[i].Health -= MachineGun.Damage;

                            Player.DamageGiven += (int)MachineGun.Damage;

                            EnemyShips[i].Position += Trajectory.Direction * 0.1f;
                            gotHit = true;

                            //Only If Got Hit
                            for (int j = 0; j < HitMovieInstances.Count; j++)
                            {
                                if (HitMovieInstances[j].done)
                                {
                                    HitMovieInstances[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                    HitMovieInstances[j].Activate();
                                    j = HitMovieInstances.Count;
                                }
                            }

                            if (MultiPlayer)
                            {
                                for (int j = 0; j < HitMovieInstances2.Count; j++)
                                {
                                    if (HitMovieInstances2[j].done)
                                    {
                                        HitMovieInstances2[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                        HitMovieInstances2[j].Activate();
                                        j = HitMovieInstances2.Count;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < Turrets.Count; i++)
            {
                if (Turrets[i].UpdateDraw)
                {
                    distanceFromPlayer = Vector3.Distance(Player.Position, Turrets[i].Position);
                    if (distanceFromPlayer < compareRange)
                    {
                        if (Trajectory.Intersects(Turrets[i].ShipBounds) >= 0)
                        {
                            gotHit = true;
                            // Turret hits from the machine gun subtract health but add nothing to
                            // DamageGiven.
                            Turrets[i].Health -= MachineGun.Damage;
                        

                        //Only If Got Hit
                        for (int j = 0; j < HitMovieInstances.Count; j++)
                        {
                            if (HitMovieInstances[j].done)
                            {
                                HitMovieInstances[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                HitMovieInstances[j].Activate();
                                j = HitMovieInstances.Count;
                            }
                        }

                        if (MultiPlayer)
                        {
                            for (int j = 0; j < HitMovieInstances2.Count; j++)
                            {
                                if (HitMovieInstances2[j].done)
                                {
                                    HitMovieInstances2[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                    HitMovieInstances2[j].Activate();
                                    j = HitMovieInstances2.Count;
                                }
                            }
                        }
                        }
                    }
                }
            }
            for (int i = 0; i < FriendlyShips.Count; i++)
            {
                if (FriendlyShips[i].UpdateDraw)
                {
                    distanceFromPlayer = Vector3.Distance(Player.Position, FriendlyShips[i].Position);
                    if (distanceFromPlayer < compareRange)
                    {
                        if (Trajectory.Intersects(FriendlyShips[i].Bounds) >= 0)
                        {
                            // Friendly ships take machine-gun damage but are not pushed, and
                            // nothing is credited.
                            FriendlyShips[i].Health -= MachineGun.Damage;
                            gotHit = true;

                            //Only If Got Hit
                            for (int j = 0; j < HitMovieInstances.Count; j++)
                            {
                                if (HitMovieInstances[j].done)
                                {
                                    HitMovieInstances[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                    HitMovieInstances[j].Activate();
                                    j = HitMovieInstances.Count;
                                }
                            }

                            if (MultiPlayer)
                            {
                                for (int j = 0; j < HitMovieInstances2.Count; j++)
                                {
                                    if (HitMovieInstances2[j].done)
                                    {
                                        HitMovieInstances2[j].Offset = Trajectory.Position + Trajectory.Direction * distanceFromPlayer;
                                        HitMovieInstances2[j].Activate();
                                        j = HitMovieInstances2.Count;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Hit Ground
            if (!gotHit)
            {
                if (lockedOn)
                {
                    if (turretLock)
                    {
                        if (activeLockIndex < Turrets.Count && Turrets[activeLockIndex] != null)
                            compareRange = Math.Min(compareRange, Vector3.Distance(Play.Position, Turrets[activeLockIndex].Position));
                    }
                    else
                    {
                        if (activeLockIndex < EnemyShips.Count && EnemyShips[activeLockIndex] != null)
                            compareRange = Math.Min(compareRange, Vector3.Distance(Play.Position, EnemyShips[activeLockIndex].Position));
                    }
                }

                // Adds DistRand.Next(5) units so misses scatter, then traces the impact from the
                // player's position.
                compareRange += DistRand.Next(5);
                
                AddBulletInstance(ref Player.Position, ref Player,ref compareRange);
            }
        }

        /// <summary>
        /// Only arms a burst of three shots; Update3Round fires them over the following updates.
        /// </summary>
        private void Add3Round()
        {
            burstCount = 3;
        }

        /// <summary>
        /// Call once per update. When burstTimer is below zero one round fires and the timer is set
        /// to 5; otherwise the timer counts down. Counting from 5 to -1 takes six updates, so the
        /// rounds come seven updates apart.
        /// </summary>
        private void Update3Round(ref PlayerShip Play)
        {
            if (burstCount > 0)
            {
                if (burstTimer < 0)
                {
                    burstCount--;

                    // Each burst round spawns a tracer shell, a casing and a smoke puff 100 units
                    // along the second turret's forward vector, then resolves the hit from the
                    // player's position.
                    AddBulletShell(Play.TurretWorld2.Translation, Play.CannonDirection, true, false);
                    AddBulletCasing(Play.TurretWorld2.Translation, ref Play.CannonDirection, ref addVector);
                    GunShotSmokes.Add(Play.TurretWorld2.Translation + Play.TurretWorld2.Forward *100);
                    AddBullet(ref Player.Position, ref Player.CannonDirection, x3Cannon.Damage, true, false, false, ref Play);
                    
                    burstTimer = 5;
                }
                else
                    burstTimer--;
            }
        }
    }
}
