/*
 * Creates and runs the pooled sprite-sheet effects (hit flashes, bullet splashes, ground hits,
 * water and boat explosions), with a separate set of pools for a second player, and holds the
 * per-frame task groups that update enemy ships, the mini map, collisions and player tricks, plus
 * the HUD status bars and the mini map resize animation. Effect pools are filled once by
 * LoadMovieInstances. Each frame the update methods project every unfinished instance's world
 * Offset to screen space, and the draw methods then blit the rectangles that update produced.
 * Shared flags (UpdatingEnemyShips, MiniMapUpdated, CollisionDone) are set around work that other
 * code may check. UpdateShipStatusBars sizes the bar rectangles that LoadMiniMap created, and
 * UpdateChangeMiniMap eases the mini map viewport between a 512-pixel view and a small corner
 * view.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameTraining360;

namespace NashRevenge
{
    public partial class Game1 : Game
    {        
            /// <summary>
            /// Loads each effect texture once and builds a fixed pool per effect type by adding
            /// instances to the lists. Several instances share one texture, so a pool can play more
            /// than one copy of an effect at a time. Player one gets 3 big explosions, 4 water
            /// explosions, 8 hits, 26 splashes and 8 ground hits, and player two gets the same
            /// except for big explosions. Any item already in a list is kept, because the method
            /// only appends.
            /// </summary>
            private void LoadMovieInstances()
        {
            // Every instance below takes one of these locals, so each texture is loaded only once
            // however many instances use it.
            Texture2D bulletExplosion = Content.Load<Texture2D>("Content/Textures/MovieInstances/BulletExplosion");
            Texture2D bulletSplash = Content.Load<Texture2D>("Content/Textures/MovieInstances/BulletSplash");
            Texture2D dirtExplosion = Content.Load<Texture2D>("Content/Textures/MovieInstances/DirtExplosion");
            Texture2D waterExplosion = Content.Load<Texture2D>("Content/Textures/MovieInstances/WaterExplosion");
            Texture2D bulletExplosion2 = Content.Load<Texture2D>("Content/Textures/MovieInstances/BulletExplosion2");
            Texture2D bulletSplash2 = Content.Load<Texture2D>("Content/Textures/MovieInstances/BulletSplash2");
            Texture2D dirtExplosion2 = Content.Load<Texture2D>("Content/Textures/MovieInstances/DirtExplosion2");
            Texture2D bulletExplosion3 = Content.Load<Texture2D>("Content/Textures/MovieInstances/BulletExplosion3");
            Texture2D bulletSplash3 = Content.Load<Texture2D>("Content/Textures/MovieInstances/BulletSplash3");
            Texture2D dirtExplosion3 = Content.Load<Texture2D>("Content/Textures/MovieInstances/DirtExplosion3");
            Texture2D boatExplosion = Content.Load<Texture2D>("Content/Textures/MovieInstances/BoatExplosion");

            // Three instances of the boat explosion allow up to three to be unfinished at once;
            // all three are built with the same constructor arguments.
            BigExplosions.Add(new MovieInstance(8, 6, ref boatExplosion, true));
            BigExplosions.Add(new MovieInstance(8, 6, ref boatExplosion, true));
            BigExplosions.Add(new MovieInstance(8, 6, ref boatExplosion, true));
           
            ExplosionInstances.Add(new MovieInstance(9, 4, ref waterExplosion, true));
            ExplosionInstances.Add(new MovieInstance(9, 4, ref waterExplosion, true));
            ExplosionInstances.Add(new MovieInstance(9, 4, ref waterExplosion, true));
            ExplosionInstances.Add(new MovieInstance(9, 4, ref waterExplosion, true));

            //Player 1 movie instances. HIT
            HitMovieInstances.Add(new MovieInstance(5, 4, ref bulletExplosion, true));
            HitMovieInstances.Add(new MovieInstance(5, 4, ref bulletExplosion2, true));
            // The third sheet is built with 2 as its second argument where the other two sheets
            // get 4, so this sheet is set up differently from the others.
            HitMovieInstances.Add(new MovieInstance(5, 2, ref bulletExplosion3, true));
            HitMovieInstances.Add(new MovieInstance(5, 4, ref bulletExplosion2, true));
            HitMovieInstances.Add(new MovieInstance(5, 4, ref bulletExplosion, true));
            HitMovieInstances.Add(new MovieInstance(5, 2,  ref bulletExplosion3, true));
            HitMovieInstances.Add(new MovieInstance(5, 4, ref bulletExplosion, true));
            HitMovieInstances.Add(new MovieInstance(5, 4, ref bulletExplosion2, true));

            // Runs after all adds, so every hit instance in the list, including any added earlier,
            // is drawn at scale 6 instead of its default.
            for (int i = 0; i < HitMovieInstances.Count; i++)
            {
                HitMovieInstances[i].ScaleAmount = 6f;
            }


            //Bullet splashs.
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances.Add(new MovieInstance(9, 4, ref bulletSplash3, true));





            //Groundhit instances explosions
            
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion2, true));
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion, true));
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion3, true));
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion, true));

            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion3, true));
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion, true));
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion2, true));
            GroundHitInstances.Add(new MovieInstance(9, 4, ref dirtExplosion, true));
        
        
        
        
        
        
        
            //Player 2 movie instances. HIT
            ExplosionInstances2.Add(new MovieInstance(9, 4, ref waterExplosion, true));
            ExplosionInstances2.Add(new MovieInstance(9, 4, ref waterExplosion, true));
            ExplosionInstances2.Add(new MovieInstance(9, 4, ref waterExplosion, true));
            ExplosionInstances2.Add(new MovieInstance(9, 4, ref waterExplosion, true));


            HitMovieInstances2.Add(new MovieInstance(5, 4, ref bulletExplosion, true));
            HitMovieInstances2.Add(new MovieInstance(5, 4, ref bulletExplosion2, true));
            HitMovieInstances2.Add(new MovieInstance(5, 2, ref bulletExplosion3, true));
            HitMovieInstances2.Add(new MovieInstance(5, 4, ref bulletExplosion2, true));
            HitMovieInstances2.Add(new MovieInstance(5, 4, ref bulletExplosion, true));
            HitMovieInstances2.Add(new MovieInstance(5, 2, ref bulletExplosion3, true));
            HitMovieInstances2.Add(new MovieInstance(5, 4, ref bulletExplosion, true));
            HitMovieInstances2.Add(new MovieInstance(5, 4, ref bulletExplosion2, true));


            // Same scaling as player one's hit pool; without it the two players' hits would be
            // drawn at different sizes.
            for (int i = 0; i < HitMovieInstances2.Count; i++)
            {
                HitMovieInstances2[i].ScaleAmount = 6f;
            }


            //Bullet splashs for PLAYER 2.
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash2, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash, true));
            BulletInstances2.Add(new MovieInstance(9, 4, ref bulletSplash3, true));





            // Player two's ground hits use the same texture order as player one's.
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion2, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion3, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion3, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion2, true));
            GroundHitInstances2.Add(new MovieInstance(9, 4, ref dirtExplosion, true));


        }

        /// <summary>
        /// Updates player one's pools against the given camera. Each unfinished instance has its
        /// world-space Offset projected through the camera viewport with the camera's projection
        /// and view and an identity world, and the result goes to its Update. Finished instances
        /// are skipped, so they cost no projection.
        /// </summary>
        private void UpdateMovieInstances(GameTime gameTime, ref Camera Cam)
        {
            // One vector reused by every loop; each instance gets a fresh projection before its
            // Update, so nothing carries over between instances.
            Vector3 screenSpace = Vector3.Zero;
            for (int i = 0; i < BulletInstances.Count; i++)
            {
                if (!(BulletInstances[i]).done)
                {
                    // Viewport.Project returns X and Y in pixels inside the viewport and Z as
                    // depth between MinDepth and MaxDepth, which lets Update place the sprite on
                    // screen.
                    screenSpace = Cam.myViewport.Project(BulletInstances[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    BulletInstances[i].Update(gameTime, screenSpace);
                }
            }
            for (int i = 0; i < BigExplosions.Count; i++)
            {
                if (!(BigExplosions[i]).done)
                {
                    screenSpace = Cam.myViewport.Project(BigExplosions[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    BigExplosions[i].Update(gameTime, screenSpace);
                }
            }

            for (int i = 0; i < HitMovieInstances.Count; i++)
            {
                if (!(HitMovieInstances[i]).done)
                {
                    screenSpace = Cam.myViewport.Project(HitMovieInstances[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    HitMovieInstances[i].Update(gameTime, screenSpace);
                }
            }
            for (int i = 0; i < ExplosionInstances.Count; i++)
            {
                if (!(ExplosionInstances[i]).done)
                {
                    screenSpace = Cam.myViewport.Project(ExplosionInstances[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    ExplosionInstances[i].Update(gameTime, screenSpace);
                }
            }
            for (int i = 0; i < GroundHitInstances.Count; i++)
            {
                if (!(GroundHitInstances[i]).done)
                {
                    screenSpace = Cam.myViewport.Project(GroundHitInstances[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    GroundHitInstances[i].Update(gameTime, screenSpace);
                }
            }
        }
        /// <summary>
        /// Same projection-then-Update pass for player two's pools, with no big explosion pool. The
        /// caller picks which camera the offsets are projected through.
        /// </summary>
        private void Update2ndMovieInstances(GameTime gameTime, ref Camera Cam)
        {
            for (int i = 0; i < HitMovieInstances2.Count; i++)
            {
                if (!(HitMovieInstances2[i]).done)
                {
                    Vector3 screenSpace = Cam.myViewport.Project(HitMovieInstances2[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    HitMovieInstances2[i].Update(gameTime, screenSpace);
                }
            }

            for (int i = 0; i < ExplosionInstances2.Count; i++)
            {
                if (!(ExplosionInstances2[i]).done)
                {
                    Vector3 screenSpace = Cam.myViewport.Project(ExplosionInstances2[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    ExplosionInstances2[i].Update(gameTime, screenSpace);
                }
            }
            for (int i = 0; i < BulletInstances2.Count; i++)
            {
                if (!(BulletInstances2[i]).done)
                {
                    Vector3 screenSpace = Cam.myViewport.Project(BulletInstances2[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    BulletInstances2[i].Update(gameTime, screenSpace);
                }
            }
            for (int i = 0; i < GroundHitInstances2.Count; i++)
            {
                if (!(GroundHitInstances2[i]).done)
                {
                    Vector3 screenSpace = Cam.myViewport.Project(GroundHitInstances2[i].Offset, Cam.myProjection, Cam.myView, Matrix.Identity);
                    GroundHitInstances2[i].Update(gameTime, screenSpace);
                }
            }
        }

        /// <summary>
        /// Draws every unfinished player one instance with the Sprite, destinationRect and
        /// sourceRect that its last Update left, so this must run after UpdateMovieInstances in a
        /// frame or the effects show last frame's position. It has no Begin or End, so it relies on
        /// spriteBatch already being open.
        /// </summary>
        private void DrawMovieInstances()
        {
            // Hits go first and big explosions last; under SpriteBatch's default deferred
            // ordering, later draws cover earlier ones.
            for (int i = 0; i < HitMovieInstances.Count; i++)
            {
                if (!(HitMovieInstances[i]).done)
                {
                    spriteBatch.Draw(HitMovieInstances[i].Sprite, HitMovieInstances[i].destinationRect, HitMovieInstances[i].sourceRect, Color.White);
                }
            }
            for (int i = 0; i < BulletInstances.Count; i++)
            {
                if (!(BulletInstances[i]).done)
                {
                    spriteBatch.Draw(BulletInstances[i].Sprite, BulletInstances[i].destinationRect, BulletInstances[i].sourceRect, Color.White);
                }
            }
            for (int i = 0; i < GroundHitInstances.Count; i++)
            {
                if (!(GroundHitInstances[i]).done)
                {
                    spriteBatch.Draw(GroundHitInstances[i].Sprite, GroundHitInstances[i].destinationRect, GroundHitInstances[i].sourceRect, Color.White);
                }
            }
            for (int i = 0; i < ExplosionInstances.Count; i++)
            {
                if (!(ExplosionInstances[i]).done)
                {
                    spriteBatch.Draw(ExplosionInstances[i].Sprite, ExplosionInstances[i].destinationRect, ExplosionInstances[i].sourceRect, Color.White);
                }
            }
            for (int i = 0; i < BigExplosions.Count; i++)
            {
                if (!BigExplosions[i].done)
                {
                    spriteBatch.Draw(BigExplosions[i].Sprite, BigExplosions[i].destinationRect, BigExplosions[i].sourceRect, Color.White);
                }
            }
        }

        /// <summary>
        /// Player two's counterpart of DrawMovieInstances, also relying on an already open
        /// spriteBatch.
        /// </summary>
        private void DrawMultiplayerMovieInstances()
        {
            for (int i = 0; i < HitMovieInstances2.Count; i++)
            {
                if (!(HitMovieInstances2[i]).done)
                {
                    spriteBatch.Draw(HitMovieInstances2[i].Sprite, HitMovieInstances2[i].destinationRect, HitMovieInstances2[i].sourceRect, Color.White);
                }
            }
            // The loop bound is taken from BulletInstances while the body reads BulletInstances2;
            // both pools are filled with 26 entries in LoadMovieInstances.
            for (int i = 0; i < BulletInstances.Count; i++)
            {
                if (!(BulletInstances2[i]).done)
                {
                    spriteBatch.Draw(BulletInstances2[i].Sprite, BulletInstances2[i].destinationRect, BulletInstances2[i].sourceRect, Color.White);
                }
            }
            for (int i = 0; i < GroundHitInstances2.Count; i++)
            {
                if (!(GroundHitInstances2[i]).done)
                {
                    spriteBatch.Draw(GroundHitInstances2[i].Sprite, GroundHitInstances2[i].destinationRect, GroundHitInstances2[i].sourceRect, Color.White);
                }
            }
            for (int i = 0; i < ExplosionInstances2.Count; i++)
            {
                if (!(ExplosionInstances2[i]).done)
                {
                    spriteBatch.Draw(ExplosionInstances2[i].Sprite, ExplosionInstances2[i].destinationRect, ExplosionInstances2[i].sourceRect, Color.White);
                }
            }
        }
            /// <summary>
            /// Builds the world matrix for the marker model drawn by DrawSphereAtPosition, placed
            /// at Pos facing Vector3.Forward with Vector3.Up as up.
            /// </summary>
            private void UpdateSphereAtPosition(ref Vector3 Pos)
        {
            SphereWorld = Matrix.CreateWorld(Pos, Vector3.Forward, Vector3.Up);
            // The scale goes on the left, so with XNA's row-vector matrices the model shrinks to a
            // tenth of its size in its own space before being moved to Pos; on the right the
            // translation would be scaled too.
            SphereWorld = Matrix.CreateScale(0.1f) * SphereWorld;
        }

        /// <summary>
        /// Draws ArrowModel with the matrix from UpdateSphereAtPosition, always through the single
        /// player camera.
        /// </summary>
        private void DrawSphereAtPosition()
        {
            DrawModelFBXLighted(ref ArrowModel, ref SphereWorld, ref SinglePlayerCamera, false);
        }

    

        /// <summary>
        /// Enemy ship work run as one unit. UpdatingEnemyShips stays true for the whole update so
        /// other code can see that the ships are being changed.
        /// </summary>
        private void EnemyShipThreadTasks()
        {
            UpdatingEnemyShips = true;
            // While RemovingShips is set, position, behaviour and boat sound updates are skipped
            // for this pass.
            if (!RemovingShips)
            {
                UpdateEnemyShipsPosition();
                UpdateEnemyShips(ref Player);
                UpdateEnemyBoatSounds();
            }
            UpdatingEnemyShips = false;
            // Combat sounds update after the flag is cleared and even while ships are being
            // removed.
            UpdateCombatSounds();
        }

        /// <summary>
        /// Mini map, post-processing and status bar work runs only while ShowMap is set, so the
        /// health, boost and heat bars keep their last sizes while the map is hidden.
        /// </summary>
        private void MiniThreadTasks()
        {
            if (ShowMap)
            {
                UpdateBlackFog();
                // MiniMapUpdated is false only while map positions are being rewritten, so a
                // reader that checks it can avoid half-updated icon positions.
                MiniMapUpdated = false;
                UpdateMapPositions();
                MiniMapUpdated = true;

                UpdatePostProcessing();
                UpdateShipStatusBars(ref Player);                
           }
        }
        
        /// <summary>
        /// Collision-related updates as one unit; CollisionDone is false from the first step until
        /// the terrain collision pass has finished.
        /// </summary>
        private void CollisionThreadTasks()
        {
            CollisionDone = false;
            if (!RemovingShips)
            {
                // Weapons are not updated while ships are being removed.
                UpdateWeapons(ref Player);
            }
            if (!BorderPirateMode)
            {
                // Friendly ships are not updated in BorderPirateMode.
                UpdateFriendlyShips();
            }     
            UpdateDrawModels();            
            UpdateTurrets(ref Player);
            UpdateTerrainCollision();
            CollisionDone = true;
        }

        /// <summary>
        /// Tasks that are decorative in nature. Things like boost, trails, rotations et al.
        /// </summary>
        private void UpdateTricksThreadTasks()
        {
            // Bounds are updated before the tricks, so UpdateTricks works on a position already
            // adjusted this pass.
            UpdateBounds(ref Player); 
            UpdateWeather();
            UpdateTricks();
            UpdateRumble();
        }

        /// <summary>
        /// Eases the player's height between two targets to make the boat bob, runs at most one
        /// trick or splash per call, then builds tricksRotation from the trick angles. Each Lerp
        /// with factor t moves the value t of the remaining gap, so with .02 a Y of 0 heading for
        /// 10 becomes 0.2 after one call.
        /// </summary>
        private void UpdateTricks()
        {
            if (Player.bobUp)
            {
                // While bobUp is set, Y eases toward waterHeightOffset * 0.5 - waterHeight, and
                // bobUp clears once Y reaches waterHeight - 20 * waterHeightOffset.
                Player.DesiredPosition.Y = MathHelper.Lerp(Player.DesiredPosition.Y, waterHeightOffset * .50f - waterHeight, .02f);
                if (Player.DesiredPosition.Y >= waterHeight - waterHeightOffset * 20f)
                {
                    Player.bobUp = false;
                }
            }
            else
            {
                // While bobUp is clear, Y eases toward waterHeight + 0.25 * waterHeightOffset, and
                // bobUp is set again once Y is at or below waterHeight + 20 * waterHeightOffset.
                Player.DesiredPosition.Y = MathHelper.Lerp(Player.DesiredPosition.Y, waterHeight + waterHeightOffset * .25f, .02f);
                if (Player.DesiredPosition.Y <= waterHeight + waterHeightOffset * 20f)
                {
                    Player.bobUp = true;
                }
            }

            // The else-if chain allows only one trick per call, in priority order: backflip,
            // barrel roll, braking, then turn splashes. A turnRotation between -0.05 and 0.05 adds
            // no splash.
            if (Player.Backflip)
            {
                UpdateBackflip(ref Player);
            }
            else if (Player.RollingRight || Player.RollingLeft)
            {
                UpdateBarrelRoll(ref Player);
            }
            else if (Player.braking)
            {
                UpdateBraking(Player);
            }
            else if (Player.turnRotation > .05f)
            {
                AddLeftTurnSplash(ref Player); 
            }
            else if (Player.turnRotation < -0.05f)
            {
                AddRightTurnSplash(ref Player); 
            }

            // Eases BoostAngle 10 percent of the way to DesiredBoostAngle per call, so a jump from
            // 0 to 1 reads 0.1, then 0.19, then 0.271.
            Player.BoostAngle = MathHelper.Lerp(Player.BoostAngle, Player.DesiredBoostAngle, 0.1f);

            // Quaternion multiplication is not commutative, so moving any factor changes the final
            // orientation. Roll and turn share one rotation about -Z, and the Pi turn about -Y
            // spins the model half around between the backflip factors and the boost pitch.
            tricksRotation = Quaternion.CreateFromAxisAngle(new Vector3(0, 0, -1), Player.rollAngle + Player.turnRotation) *
                        Quaternion.CreateFromAxisAngle(new Vector3(1, 0, 0), Player.BackflipAngle) *
                        Quaternion.CreateFromAxisAngle(new Vector3(0, 0, 1), Player.BackflipTurnAngle) *
                        Quaternion.CreateFromAxisAngle(new Vector3(0, -1, 0), MathHelper.Pi) *
                        Quaternion.CreateFromAxisAngle(new Vector3(1, 0, 0), Player.BoostAngle); //This order is very important for the model.
        }

#region Mini Map Methods
        /// <summary>
        /// Loads the HUD and mini map textures and sets the fixed screen positions, source
        /// rectangles and viewport that the status bar and mini map methods later resize. It must
        /// run before UpdateShipStatusBars or UpdateChangeMiniMap, which change fields created
        /// here.
        /// </summary>
        private void LoadMiniMap()
        {
            HUDBackground = content.Load<Texture2D>("Content/Textures/MiniMap/HUDBackground");
            MiniMap = content.Load<Texture2D>("Content/Textures/MiniMap/MiniMap");
            MiniMapIcons = content.Load<Texture2D>("Content/Textures/MiniMap/MiniMapIcons");
            MiniMapBorder = Content.Load<Texture2D>("Content/Textures/MiniMap/MiniMapBorder");
            RadarImage = content.Load<Texture2D>("Content/Textures/MiniMap/Radar");

            // Half the texture size as a draw origin centres the radar; the division is integer,
            // so a width of 65 gives 32.
            RadarOffset = new Vector2(RadarImage.Width / 2, RadarImage.Height / 2);

            PlayerIcon = content.Load<Texture2D>("Content/Textures/MiniMap/PlayerIcon");
            PlayerIconOffset = new Vector2(PlayerIcon.Width / 2, PlayerIcon.Height / 2);
            // The icon positions are offsets from BarPos: primary at (852, 435) and secondary at
            // (902, 435).
            Vector2 BarPos = new Vector2(838, 425);
            MiniMapAPos = BarPos;
            PrimaryIconPos = BarPos + new Vector2(14, 10);
            SecondaryIconPos = BarPos + new Vector2(64, 10);
            MoneyPosition = new Vector2(200, 210);
            MoneyCampaignPosition = new Vector2(900, 300);
            // Starts empty; UpdateChangeMiniMap copies the viewport size into it.
            MiniMapBorderRectangle = new Rectangle(0, 0, 0, 0);
            HealthBackgroundSource = new Rectangle(0, 87, 458, 33);
            HealthSource = new Rectangle(0, 51, 350, 21);
            BoostSource = new Rectangle(0, 75, 350, 11);
            HeatSource = new Rectangle(12, 40, 5, 10);
            BoostDest = new Rectangle(475, 200, 10, 10);
            HealthDest = new Rectangle(450, 150, 10, 20);
            // The health background sits 37 pixels left of the health bar, at (413, 150).
            HealthBackgroundDest = new Vector2(HealthDest.X - 37, HealthDest.Y);
            // Both heat bars start with zero height; UpdateShipStatusBars sets their heights each
            // update.
            HeatDest = new Rectangle(850, 500, 4, 0);
            HeatDest2 = new Rectangle(850, 500, 4, 0);


                // Starts as a 256 by 256 view at (900, 200) with the full 0 to 1 depth range;
                // UpdateChangeMiniMap then overwrites its position and size.
                MiniMapPort = new Viewport();
                    MiniMapPort.X = 900;
                    MiniMapPort.Y = 200;
                    MiniMapPort.Width = 256;
                    MiniMapPort.Height = 256;
                    MiniMapPort.MinDepth = 0f;
                    MiniMapPort.MaxDepth = 1f;
                MiniMapAButton = new Rectangle(0, 150, 119, 186);  
                MiniMapYButton = new Rectangle(90,0,25,25);
                MiniMapYPos = new Vector2(225, 225);
        }

        /// <summary>
        /// Turns the ship's health, overheat and weapon values into bar sizes in pixels. Only the
        /// changing dimension of each rectangle is written; positions stay as LoadMiniMap set them.
        /// </summary>
        private void UpdateShipStatusBars(ref PlayerShip Play)
        {
            if (WeaponSelectorEnabled)
            {
                    UpdateWeaponSelector();
            }

            // Full health fills 385 pixels; if the division yields 0.5, the width is (int)192.5 =
            // 192.
            HealthDest.Width = (int)((Play.health / Play.MaxHealth)*385);
            // A full boost ratio of 1 gives 335 - 1 = 334 pixels.
            BoostDest.Width = (int)(Play.OverHeat / Play.OverHeatValue * 335) - 1;
            // The value is capped at 100 before scaling to 36 pixels, so 50 gives 18 and 150 gives
            // the full 36.
            HeatDest.Height = (int)(Math.Min(Play.PrimaryWeaponOverHeatValue, 100f) / 100f * 36);
            HeatDest2.Height = (int)(Math.Min(Play.SecondaryWeaponCount, 100f) / 100f * 36);
            // Blends from white at 0 toward red at 100, using the Player field rather than the
            // Play argument.
            OverHeatColor = new Color(Vector3.Lerp(Color.White.ToVector3(), Color.Red.ToVector3(), (Player.PrimaryWeaponOverHeatValue / 100f)));      
        }

        /// <summary>
        /// Draws the second heat bar and the money and quest text; the background choice depends on
        /// BorderPirateMode and MultiPlayer. Like the effect draws, it expects spriteBatch to be
        /// open already.
        /// </summary>
        private void DrawShipStatusBars()
        {
            if (DisplayHeatBar2)
            {
                // Rotating by Pi about the rectangle's top-left corner flips the bar up and left
                // from (850, 500), so a height of 18 covers y 482 to 500 and grows upward as the
                // value rises.
                spriteBatch.Draw(MiniMapIcons, HeatDest2, HeatSource, Color.Blue, MathHelper.Pi, Vector2.Zero, SpriteEffects.None, 0f);
            }
            if (BorderPirateMode)
            {
                if (MultiPlayer)
                {
                    // In multiplayer the background and money text move by MultiplayerOffset, so
                    // each player's HUD lands in its own screen area.
                    spriteBatch.Draw(HUDBackground, Vector2.Zero + MultiplayerOffset, Color.White);
                    
                    spriteBatch.DrawString(spriteFont, "$" + Player.Money.ToString(), MoneyPosition + MultiplayerOffset, HUDColor);
                }
                else
                {
                    spriteBatch.Draw(HUDBackground, Vector2.Zero, Color.White);
                    spriteBatch.DrawString(spriteFont, "$" + Player.Money.ToString(), MoneyPosition, HUDColor);
                }
            }
            else
            {
                // In campaign mode money shows only above zero, at a position separate from the
                // pirate mode HUD, and the quest text is always drawn at (200, 200).
                if (Player.Money > 0)
                {
                    spriteBatch.DrawString(spriteFont, "$" + Player.Money.ToString(), MoneyCampaignPosition, HUDColor);
                }
                spriteBatch.DrawString(spriteFont, QuestDisplayText, new Vector2(200, 200), HUDColor);
            }
        }
        /// <summary>
        /// Animates the mini map one step per call toward either the 512 by 512 view (ChangeToMini
        /// set) or the corner view sized MiniMiniSize * 2. Each value moves 20 percent of its
        /// remaining gap per call, so a view growing from 256 toward 512 reads 307 after one call.
        /// The port is truncated to whole pixels every call.
        /// </summary>
        private void UpdateChangeMiniMap()
        {
            float speed = .2f;
            int MiniMax = 30;

            // The border takes the port size before this call resizes it, so the border is always
            // one step behind the viewport.
            MiniMapBorderRectangle.Width = MiniMapPort.Width;
            MiniMapBorderRectangle.Height = MiniMapPort.Height;
            if (ChangeToMini)
            {
                // The counter is reset and then incremented, so it is 1 after every call on this
                // branch and the end check below only fires on the other branch.
                MiniCounter = 0;
                ChangeMiniMapFirstRun = true;

                MiniMapPosition = Vector2.Lerp(MiniMapPosition, Vector2.Zero, speed);
                GreyFogPos = Vector2.Lerp(GreyFogPos, (MiniMapPlayerPos - new Vector2(256, 256)), speed);

                MiniCounter += 1;

                MiniMapPortOffset = Vector2.Lerp(MiniMapPortOffset, MiniMapBigOffset, speed);
                MiniMapPort.X = (int)MiniMapPortOffset.X;
                MiniMapPort.Y = (int)MiniMapPortOffset.Y;
                // Viewport values are cast to int from the float offsets and sizes, so the float
                // fields carry the easing and the port only gets whole pixels.
                DesiredMiniMapViewSize = new Vector2(512, 512);
                MiniMapViewSize = Vector2.Lerp(MiniMapViewSize, DesiredMiniMapViewSize, speed);
                MiniMapPort.Width = (int)MiniMapViewSize.X;
                MiniMapPort.Height = (int)MiniMapViewSize.Y;
            }
            else
            {
                // The map is shifted by the negated player position plus the small view size,
                // which keeps the player in view inside the small viewport.
                MiniMapPosition = Vector2.Lerp(MiniMapPosition, (-MiniMapPlayerPos)+MiniMiniSize, speed);
                GreyFogPos = Vector2.Lerp(GreyFogPos, new Vector2(-256, -256) + MiniMiniSize, speed);
                MiniCounter += 1;
                MiniMapPortOffset = Vector2.Lerp(MiniMapPortOffset, MiniMiniOffset, speed);
                MiniMapPort.X = (int)MiniMapPortOffset.X;
                MiniMapPort.Y = (int)MiniMapPortOffset.Y;
                DesiredMiniMapViewSize = MiniMiniSize * 2;
                MiniMapViewSize = Vector2.Lerp(MiniMapViewSize, DesiredMiniMapViewSize, speed);
                MiniMapPort.Width = (int)MiniMapViewSize.X;
                MiniMapPort.Height = (int)MiniMapViewSize.Y;

                // After a switch from the big view the counter starts at 1, so the animation ends
                // after 30 calls, when 0.8^30, about 0.0012 of each gap, is left; ChangeMiniMap
                // then clears and MiniMode is set.
                if (MiniCounter > MiniMax)
                {
                    ChangeMiniMap = false;
                    MiniMode = true; //Tells it not to use the viewport while we change over.
                }
            }
        }
#endregion Mini Map Methods
    }
}
