/*
 * Draws FBX models through their BasicEffect with several lighting, fog and color setups, and
 * advances the player's barrel roll, backflip and boost one frame per call. It also feeds the 3D
 * particle systems. The trick and splash helpers do not emit particles themselves: they queue
 * positions in lists (SplashesToAdd, TurnSplashesToAdd, Fires and others), and AddAllSplashes
 * later drains each list into its particle system and clears it. InitializeParticleStuff must run
 * before any other particle method, since they all use the systems it creates. The splash and
 * boost systems are never added to Components, so UpdateParticles and DrawOtherParticles must
 * drive them by hand each frame.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;


namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region drawing Models
        /// <summary>
        /// model MUST BE an FBX (otherwise the Enables dont work)
        /// </summary>
        private void DrawModelFBXLighted(ref Model model, ref Matrix world, ref Camera Cam, bool Lighted)
        {
            // Each mesh sits under a bone, so its world matrix is that bone's absolute transform
            // followed by the caller's world matrix. The array is sized to the bone count and
            // rebuilt on every call.
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            // Effects keep their settings between draws, so any setting not written here, such as
            // fog, keeps whatever value an earlier draw of the same model left on it.
            if (Lighted)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = true;
                        // EnableDefaultLighting switches on the three standard directional lights.
                        effect.EnableDefaultLighting();
                        effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                        effect.View = Cam.myView;
                        effect.Projection = Cam.myProjection;
                    }
                    mesh.Draw();
                }
            }
            else
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // The unlit path resets the diffuse color to white, which clears any tint
                        // another draw method left on these shared effects.
                        effect.LightingEnabled = false;
                        effect.PreferPerPixelLighting = false;
                        effect.DiffuseColor = Vector3.One;

                        effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                        effect.View = Cam.myView;
                        effect.Projection = Cam.myProjection;
                    }
                    mesh.Draw();
                }
            }
        }
        /// <summary>
        /// Draws the model red under linear fog. Fog starts at the camera and reaches full
        /// FBXFogColor at FogDistance.
        /// </summary>
        private void DrawModelFBXRed(ref Model model, ref Matrix world, ref Camera Cam)
        {
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.FogColor = FBXFogColor;
                    effect.FogEnd = FogDistance;
                    effect.FogStart = 0;
                    effect.FogEnabled = true;
                    effect.LightingEnabled = false;
                    // An emissive red keeps the mesh red even on faces the default lights do not
                    // reach.
                    effect.EmissiveColor = Color.Red.ToVector3();
                    effect.AmbientLightColor = Color.Red.ToVector3();
                    effect.DiffuseColor = Color.Red.ToVector3();
                    effect.EnableDefaultLighting();
                    effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                    effect.View = Cam.myView;
                    effect.Projection = Cam.myProjection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Same setup as DrawModelFBXRed, but white and with lighting left on.
        /// </summary>
        private void DrawModelFBXWhite(ref Model model, ref Matrix world, ref Camera Cam)
        {
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.FogColor = FBXFogColor;
                    effect.FogEnd = FogDistance;
                    effect.FogStart = 0;
                    effect.FogEnabled = true;
                    effect.LightingEnabled = true;
                    effect.EmissiveColor = Color.White.ToVector3();
                    effect.AmbientLightColor = Color.White.ToVector3();
                    effect.DiffuseColor = Color.White.ToVector3();
                    effect.EnableDefaultLighting();
                    effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                    effect.View = Cam.myView;
                    effect.Projection = Cam.myProjection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Draws the model unlit and leaves DiffuseColor alone, so the mesh keeps whatever color
        /// its effects already hold.
        /// </summary>
        private void DrawWeaponOnShip(ref Model model, ref Matrix world, ref Camera Cam)
        {
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.LightingEnabled = false;
                    effect.PreferPerPixelLighting = false;
                    effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                    effect.View = Cam.myView;
                    effect.Projection = Cam.myProjection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// Works like DrawModelFBXLighted, except that the lit path also turns on the same linear
        /// fog the red and white draws use.
        /// </summary>
        private void DrawQuestSpheres(ref Model model, ref Matrix world, ref Camera Cam, bool Lighted)
        {
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            if (Lighted)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogColor = FBXFogColor;
                        effect.FogEnd = FogDistance;
                        effect.FogStart = 0;
                        effect.FogEnabled = true;
                        effect.LightingEnabled = true;
                        effect.EnableDefaultLighting();
                        effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                        effect.View = Cam.myView;
                        effect.Projection = Cam.myProjection;
                    }
                    mesh.Draw();
                }
            }
            else
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = false;
                        effect.PreferPerPixelLighting = false;
                        effect.DiffuseColor = Vector3.One;

                        effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                        effect.View = Cam.myView;
                        effect.Projection = Cam.myProjection;
                    }
                    mesh.Draw();
                }
            }

        }
        /// <summary>
        /// Draws the model unlit and tinted with the given color. ToVector3 drops the color's
        /// alpha.
        /// </summary>
        private void DrawModelFBXColored(ref Model model, ref Matrix world, ref Camera Cam, Color color)
        {
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // This tint stays on the model's effects until another draw overwrites
                    // DiffuseColor.
                    effect.DiffuseColor = color.ToVector3();

                    effect.LightingEnabled = false;
                    effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                    effect.View = Cam.myView;
                    effect.Projection = Cam.myProjection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// model MUST BE an FBX (otherwise the Enables dont work)
        /// </summary>
        private void DrawEngineModel(ref Model model, ref Matrix world, ref Camera Cam, bool Lighted)
        {
            // The engine model is always lit. The tint comes from the Player field's EngineColor,
            // not from any parameter.
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Lighted only turns per-pixel lighting on. When it is false,
                    // PreferPerPixelLighting keeps its previous value.
                    if (Lighted)
                    {
                        effect.PreferPerPixelLighting = true;
                    }

                    effect.DiffuseColor = Player.EngineColor.ToVector3();
                    effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                    effect.View = Cam.myView;
                    effect.Projection = Cam.myProjection;
                }
                mesh.Draw();
            }
        }
        /// <summary>
        /// model MUST BE an FBX (otherwise the Enables dont work)
        /// </summary>
        private void DrawPlayerModel(ref Model model, ref Matrix world, ref Camera Cam, bool Lighted)
        {
            // Same as DrawEngineModel but with no tint, so the model's own diffuse color is kept.
            Matrix[] modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    if (Lighted)
                    {
                        effect.PreferPerPixelLighting = true;
                    }
                    effect.World = modelTransforms[mesh.ParentBone.Index] * world;
                    effect.View = Cam.myView;
                    effect.Projection = Cam.myProjection;
                }
                mesh.Draw();
            }
        }
        #endregion
        #region Update Barrel/Back Roll
        /// <summary>
        /// Advances a roll one step per call, moving rollAngle by BarrelRollLength until it reaches
        /// ±2π. The first half of the roll rises by BarrelRollHeight each step and the second half
        /// falls by the same amount. The ship also drifts sideways by 0.09 (0.045 × 2) along
        /// Play.Right every step.
        /// </summary>
        private void UpdateBarrelRoll(ref PlayerShip Play)
        {
            if (Play.RollingRight)
            {
                // The reset branch runs on the first call after the angle has reached 2π, so a
                // roll takes one call more than its stepping calls.
                if (Play.rollAngle < MathHelper.TwoPi)
                {
                    Vector3 xDirection = (Play.Right * 0.045f);
                    if (Play.rollAngle < MathHelper.Pi)
                    {
                        Play.DesiredPosition.Y += BarrelRollHeight;
                        // Queues two fire points during the rising half. Both sit 0.135 along
                        // Right and 0.2 below the ship, one 0.1 ahead of it and one 0.1 behind.
                        Vector3 Fire = Play.DesiredPosition + xDirection * 3;
                        Fire = Fire + Play.Direction * 0.1f;
                        Fire.Y -= 0.2f;
                        Fires.Add(Fire);
                        Fire -= Play.Direction * 0.2f;
                        Fires.Add(Fire);
                    }
                    else
                    {
                        Play.DesiredPosition.Y -= BarrelRollHeight;
                        // If the descent takes the ship to or below Y = 0, a splash is queued.
                        if (Play.DesiredPosition.Y <= 0)
                        { AddSplash(Vector3.Zero, ref Play); }
                    }
                    Play.rollAngle += BarrelRollLength;
                    Play.DesiredPosition -= xDirection * 2;
                }
                else
                {
                    // Snapping to the water level removes any height error left over after the
                    // rise and fall steps.
                    Play.DesiredPosition.Y = waterHeightOffset + waterHeight;
                    Play.rollAngle = 0;
                    Play.RollingRight = false;
                }
            }
            else
            {
                // This branch runs whenever RollingRight is false; it does not check RollingLeft.
                // It mirrors the right roll, with the angle going negative and the drift going the
                // other way.
                Vector3 xDirection = (Play.Right * 0.045f);
                if (Play.rollAngle > -MathHelper.TwoPi)
                {
                    if (Play.rollAngle > -MathHelper.Pi)
                    {
                        Play.DesiredPosition.Y += BarrelRollHeight;
                        Vector3 Fire = Play.DesiredPosition - xDirection * 3;
                        Fire = Fire + Play.Direction * 0.1f;
                        Fire.Y -= 0.2f;
                        Fires.Add(Fire);
                        Fire -= Play.Direction * 0.2f;
                        Fires.Add(Fire);
                    }
                    else
                    {
                        Play.DesiredPosition.Y -= BarrelRollHeight;
                        if (Play.DesiredPosition.Y <= 0)
                        { AddSplash(Vector3.Zero, ref Play); }
                    }
                    Play.rollAngle -= BarrelRollLength;
                    Play.DesiredPosition += xDirection * 2;
                }
                else
                {
                    Play.DesiredPosition.Y = waterHeight + waterHeightOffset;
                    Play.rollAngle = 0;
                    Play.RollingLeft = false;
                }
            }
        }
        /// <summary>
        /// Steps a backflip by 0.125 per call. Trace: calls 1 to 12 bring the angle to 1.5 (below
        /// π/2), raising the ship 0.02 each time. Call 13 brings it to 1.625, lowers the ship once
        /// and starts the twist. BackflipTurnAngle then grows by 0.125 per call, 26 times in all (0
        /// to 3.25), while the height holds. The next call ends the twist and moves the angle to
        /// 1.75. Later calls descend until the angle reaches 3.25, and the call after that finishes
        /// the flip.
        /// </summary>
        private void UpdateBackflip(ref PlayerShip Play)
        {
            if (Play.BackflipAngle < MathHelper.Pi)
            {
                if (!Play.BackflipTwist)
                {
                    Play.BackflipAngle += 0.125f;
                    if (Play.BackflipAngle < MathHelper.PiOver2)
                    {
                        Play.DesiredPosition.Y += 0.02f;
                        Vector3 Fire = Play.DesiredPosition + Play.Direction * 0.25f;
                        // The same point is added twice, which queues two fire particles at one
                        // spot.
                        Fires.Add(Fire);
                        Fires.Add(Fire);
                    }
                    else
                    {
                        Play.DesiredPosition.Y -= 0.02f;
                    }
                }

                // This exact comparison works because 1.625 is 13 steps of 0.125, and that is
                // exact in float. A step that never lands exactly on 1.625 would never start the
                // twist.
                if (Play.BackflipAngle == 1.625f)
                {
                    Play.BackflipTwist = true;
                }
                if (Play.BackflipTwist)
                {
                    if (Play.BackflipTurnAngle < MathHelper.Pi)
                    {
                        Play.BackflipTurnAngle += 0.125f;
                    }
                    else
                    {
                        Play.BackflipTwist = false;
                        Play.BackflipAngle += 0.125f;
                    }
                }
            }
            else
            {
                Play.Backflip = false;
                Play.BackflipAngle = 0;
                Play.BackflipTurnAngle = 0;
                AddSplash(Vector3.Zero, ref Play);
                Play.DesiredPosition.Y = waterHeight + waterHeightOffset;
                // Finishing turns the ship half a turn about the vertical axis and copies that
                // rotation straight into Rotation and both cannon rotations, so the new heading
                // applies at once with no easing.
                Play.DesiredRotation = Play.DesiredRotation * Quaternion.CreateFromAxisAngle(new Vector3(0, -1f, 0), MathHelper.Pi);
                Play.Rotation = Play.DesiredRotation;

                Play.CannonRotation = Play.Rotation;
                Play.DesiredCannonRotation = Play.Rotation;
            }
        }
        /// <summary>
        /// Queues a splash only while thrust is above 0.0075.
        /// </summary>
        private void UpdateBraking(PlayerShip Play)
        {
            if (Play.thrust > 0.0075f)
            {
                AddSplash(Vector3.Zero, ref Play);
            }
        }
        #endregion
        #region Particle Stuff
        /// <summary>
        /// after he children are created and background is chosen
        /// </summary>
        public void InitializeParticleStuff()
        {
            // Each system is built, then initialized here, and then given a DrawOrder. Only the
            // systems added to Components are updated and drawn by the game's component loop.
            particleEffect = Content.Load<Effect>("Content/Textures/particle");
            InnerWakeParticles = new InnerWakePlumeParticleSystem(this, Content);
            explosionParticles = new ExplosionParticleSystem(this, Content);
            turnSplashParticles = new HitSmokeParticleSystem(this, Content);
            splashParticles = new SplashParticleSystem(this, Content);
            GunShotParticles = new GunShotParticleSystem(this, Content);
            EnemyWakeParticles = new ProjectileTrailParticleSystem(this, Content);
            smokePlumeParticles = new SmokePlumeParticleSystem(this, Content);
            MissileSmokePlumeParticles = new MissileSmokePlumeParticleSystem(this, Content);
            BoostParticles = new BoostParticleSystem(this, Content);
            fireParticles = new FireParticleSystem(this, Content);
            MissileSmokePlumeParticles.Initialize();
            InnerWakeParticles.Initialize();
            EnemyWakeParticles.Initialize();
            GunShotParticles.Initialize();
            splashParticles.Initialize();
            smokePlumeParticles.Initialize();
            turnSplashParticles.Initialize();
            explosionParticles.Initialize();
            fireParticles.Initialize();
            BoostParticles.Initialize();
            MissileSmokePlumeParticles.DrawOrder = 402;

            // Among the systems in Components, a lower DrawOrder draws first: smoke and gunshots
            // at 90, the wake, splash and fire group at 100, explosions at 400 and missile smoke
            // at 402 last.
            smokePlumeParticles.DrawOrder = 90;
            GunShotParticles.DrawOrder = 90;
            InnerWakeParticles.DrawOrder = 100;
            turnSplashParticles.DrawOrder = 100;
            EnemyWakeParticles.DrawOrder = 100;
            explosionParticles.DrawOrder = 400;
            splashParticles.DrawOrder = 100;
            fireParticles.DrawOrder = 100;
            BoostParticles.DrawOrder = 401;
            // splashParticles and BoostParticles are left out of Components; UpdateParticles and
            // DrawOtherParticles drive them.
            Components.Add(InnerWakeParticles);
            Components.Add(explosionParticles);
            Components.Add(GunShotParticles);
            Components.Add(MissileSmokePlumeParticles);
            Components.Add(turnSplashParticles);
            Components.Add(EnemyWakeParticles);
            Components.Add(smokePlumeParticles);
            Components.Add(fireParticles);
        }
        /// <summary>
        /// Returns a random point on a circle of radius 30 in the XY plane, centered at (0, 40, 0).
        /// For example, angle 0 gives (30, 40, 0) and angle π/2 gives (0, 70, 0).
        /// </summary>
        public Vector3 RandomPointOnCircle()
        {
            Random rand = new Random();
            double angle = rand.NextDouble() * Math.PI * 2;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);
            return new Vector3(x * 30, y * 30 + 40, 0);
        }
        /// <summary>
        /// Only passes the camera's view and projection to every system; nothing is drawn here. It
        /// needs to run before the systems draw in a frame so that they render from this camera.
        /// </summary>
        public void DrawParticles(Camera Cam)
        {
            InnerWakeParticles.SetCamera(Cam.myView, Cam.myProjection);
            EnemyWakeParticles.SetCamera(Cam.myView, Cam.myProjection);
            splashParticles.SetCamera(Cam.myView, Cam.myProjection);
            explosionParticles.SetCamera(Cam.myView, Cam.myProjection);
            smokePlumeParticles.SetCamera(Cam.myView, Cam.myProjection);
            MissileSmokePlumeParticles.SetCamera(Cam.myView, Cam.myProjection);
            GunShotParticles.SetCamera(Cam.myView, Cam.myProjection);
            fireParticles.SetCamera(Cam.myView, Cam.myProjection);
            BoostParticles.SetCamera(Cam.myView, Cam.myProjection);
            turnSplashParticles.SetCamera(Cam.myView, Cam.myProjection);
        }
        public void UpdateProjectiles(GameTime gameTime)
        {
            // The index advances only when a projectile is kept. After RemoveAt, the next element
            // moves into slot i and is checked on the next pass instead of being skipped.
            for (int i = 0; i < projectiles.Count; )
            {
                if (projectiles[i].Update(gameTime) == false)
                {
                    projectiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        public void UpdateWake(ref PlayerShip Play)
        {
            
            // The player's wake particle is placed one Direction behind the ship only while
            // addVector is longer than 0.03 and the Player field is not rolling. Otherwise it goes
            // to (1000, 1000, 1000), so every call adds exactly one wake particle.
            if (addVector.Length() > 0.03f && Player.rollAngle == 0)
            {
                InnerWakeParticles.AddParticle(Play.Position - Play.Direction, Vector3.Zero);
            }
            else { InnerWakeParticles.AddParticle(new Vector3(1000, 1000, 1000), Vector3.Zero); }
            // Enemy wakes are added only when enemy updates are not running and collision handling
            // has finished. Each visible ship emits from 0.75 behind its position along its
            // Direction.
            if(!UpdatingEnemyShips && CollisionDone)
            {
                for(int i = 0; i < EnemyShips.Count;++i)
                {
                    if (EnemyShips[i].Draw)
                    {
                        // Enemies that are braking also emit a boost particle at the same point.
                        if (EnemyShips[i].Braking)
                        { BoostParticles.AddParticle(EnemyShips[i].Position - EnemyShips[i].Direction*0.75f, Vector3.Zero); }
                        EnemyWakeParticles.AddParticle(EnemyShips[i].Position - EnemyShips[i].Direction*0.75f, Vector3.Zero);
                    }

                }
            }
        }
        public void UpdateGuidedWeaponParticles(GuidedWeapon Weapon)
        {
            switch (Weapon.Type)
            {
                case GuidedWeapon.WeaponType.missile:
                case GuidedWeapon.WeaponType.missile3x:
                case GuidedWeapon.WeaponType.grenade:

                    // A missile or grenade below water level queues a splash and has its lifeTime
                    // set to -1. It still emits fire and smoke on this call.
                    if (Weapon.Position.Y < waterHeight + waterHeightOffset)
                    {
                        splashParticles.AddParticle(Weapon.Position, Vector3.Zero);
                        Weapon.lifeTime = -1;
                    }
                    fireParticles.AddParticle(Weapon.Position, Vector3.Zero);
                    MissileSmokePlumeParticles.AddParticle(Weapon.Position, Vector3.Zero);
                    break;
                case GuidedWeapon.WeaponType.torpedo:
                case GuidedWeapon.WeaponType.torpedoUpgraded:
                    // The torpedo's trail is placed at Y = 0 with two turn-splash particles per
                    // call. A splash at its real position is added only when its lifeTime is -1.
                    Vector3 offSet = Weapon.Position;
                    offSet.Y = 0;
                    turnSplashParticles.AddParticle(offSet, Vector3.Zero);
                    turnSplashParticles.AddParticle(offSet, Vector3.Zero);
                    if (Weapon.lifeTime == -1)
                    { splashParticles.AddParticle(Weapon.Position, Vector3.Zero); }
                    break;

            }
        }
        /// <summary>
        /// offset can be vector 0
        /// </summary>
        /// <param name="offSet"></param>
        private void AddSplash(Vector3 offSet, ref PlayerShip Play)
        {
            // The splash point is 1/8 of Direction behind the ship plus offSet. It is only queued
            // here; AddAllSplashes emits it later.
            Vector3 Pos = Play.Position;
            Pos -= Play.Direction / 8;
            Pos += offSet;
            SplashesToAdd.Add(Pos);
        }
        /// <summary>
        /// splashParticles and BoostParticles are not in Components, so these two methods must be
        /// called every frame for them to update and draw.
        /// </summary>
        void UpdateParticles(GameTime gameTime)
        {
            splashParticles.Update(gameTime);
            BoostParticles.Update(gameTime);
        }
        private void DrawOtherParticles(GameTime gameTime)
        {
            splashParticles.Draw(gameTime);
            BoostParticles.Draw(gameTime);
        }

        #endregion
        private void StartBoost(ref PlayerShip Play)
        {
            // BoostCount restarts at BoostCountValue, and boost and acceleration are set to their
            // boost values.
            Play.DesiredBoostAngle = -0.1f;
            Play.BoostCount = Play.BoostCountValue;
            Play.boost = Play.BoostVal;
            Play.acceleration = 0.001f;
        }

        private void UpdateBoost(ref PlayerShip Play)
        {
            // Called once per boosted frame. Each call uses up one count and adds 5 heat, so k
            // calls add 5k to OverheatCount.
            Play.BoostCount--;
            Play.OverheatCount += 5;
            BoostParticles.AddParticle(Play.Position - Play.Direction * 0.7f, Vector3.Zero);
        }
        private void EndBoost(ref PlayerShip Play)
        {
            // Only the angle and boost are reset; acceleration and BoostCount keep the values they
            // had.
            Play.DesiredBoostAngle = 0;
            Play.boost = 0;
        }
        private void AddRightTurnSplash(ref PlayerShip Play)
        {
            // The net offset is 0.375 Direction ahead of the ship (0.5 - 1/8) and 0.2 to its side.
            // The orientation comes from the Player field, while the position comes from Play.
            Vector3 Pos = (Player.Right * 0.2f) + Player.Direction * 0.5f;
            Pos = Play.Position - Play.Direction / 8 + Pos;
            TurnSplashesToAdd.Add(Pos);
        }
        private void AddLeftTurnSplash(ref PlayerShip Play)
        {
            // Mirror of AddRightTurnSplash, placed 0.2 toward -Right.
            Vector3 Pos = (-Player.Right * 0.2f) + Player.Direction * 0.5f;
            Pos = Play.Position - Play.Direction / 8 + Pos;
            TurnSplashesToAdd.Add(Pos);
        }
        private void AddAllSplashes()
        {
            // Each queued splash emits two particles. Every list is cleared after it is drained,
            // so each queued point is emitted only once.
            for (int i = 0; i < SplashesToAdd.Count; i++)
            {
                splashParticles.AddParticle(SplashesToAdd[i], Vector3.Zero);
                splashParticles.AddParticle(SplashesToAdd[i], Vector3.Zero);
            }
            SplashesToAdd.Clear();
            #region turnSplash
            for (int i = 0; i < TurnSplashesToAdd.Count; i++)
            {
                turnSplashParticles.AddParticle(TurnSplashesToAdd[i], Vector3.Zero);
            }
            TurnSplashesToAdd.Clear();
            #endregion
            #region fires
            for (int i = 0; i < Fires.Count; i++)
            {
                fireParticles.AddParticle(Fires[i], Vector3.Zero);
            }
            Fires.Clear();
            for (int i = 0; i < FlamethrowerFires.Count; i++)
            {
                fireParticles.AddParticle(FlamethrowerFires[i], Vector3.Zero);
            }
            FlamethrowerFires.Clear();
            for (int i = 0; i < FlamethrowerShots.Count; i++)
            {
                // Flamethrower shots are the only fire particles given a velocity: 30 units along
                // the player's Direction.
                fireParticles.AddParticle(FlamethrowerShots[i], Player.Direction * 30);
            }
            FlamethrowerShots.Clear();
            #endregion
            #region gunShotSmoke
            for (int i = 0; i < GunShotSmokes.Count; i++)
            {
                // Gunshot smoke takes addVector as its velocity.
                GunShotParticles.AddParticle(GunShotSmokes[i], addVector);
            }
            GunShotSmokes.Clear();
            #endregion
            #region EnemyShotSmoke
            for (int i = 0; i < EnemyShotSmokeToAdd.Count; i++)
            {
                // Enemy shot smoke is emitted through the explosion system.
                explosionParticles.AddParticle(EnemyShotSmokeToAdd[i], Vector3.Zero);
            }
            EnemyShotSmokeToAdd.Clear();
            #endregion
        }

    }
}
