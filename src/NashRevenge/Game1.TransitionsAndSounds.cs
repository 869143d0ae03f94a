/*
 * Builds and draws per-cell billboard buffers for trees, grass and rocks, places the crosshair,
 * heat bars and objective arrow on screen, runs nearby friendly boats, drives a full-screen fade
 * that switches game state at its peak, and loads and plays engine sounds, combat music and queued
 * effects. All shared state lives in fields of the partial Game1 class. Some calls depend on
 * order: CreateBillboardVerticesFromList fills the buffer slots that DrawActualBillboards reads,
 * and UpdateFriendlyShips sets the flags that DrawFriendlyShips checks. Likewise,
 * ActivateTransition arms the fade that UpdateTransition advances each frame and DrawTransition
 * renders, and LoadSounds fills the engine-sound pool that UpdateEnemyBoatSounds hands out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Draws the billboard buffer for one grid cell. Type 0 is trees, 1 is grass and 2 is
        /// rocks; any other value draws nothing. In a reflection pass, trees and rocks are skipped
        /// entirely and grass is drawn once.
        /// </summary>
        private void DrawActualBillboards(int x, int y, bool reflection, int Type)
        {
            switch (Type)
            {
                case 0:
                    // A null slot means no buffer was built for this cell, for example because its
                    // position list was empty, so nothing is drawn.
                    if (treeVertexBuffer[x, y] != null)
                    {
                        if (!reflection)
                        {

                            GraphicsDevice.SetVertexBuffer(treeVertexBuffer[x, y]);

                            // A triangle list uses three vertices per triangle, so this is the
                            // triangle count. For example, 10 positions give 60 vertices, which is
                            // 20 triangles, two per billboard.
                            int count = treeVertexBuffer[x, y].VertexCount / 3;


                            // The first pass runs with whatever depth and blend state the caller
                            // left on the device.
                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                            // The same triangles are drawn again with depth tested but not
                            // written, blended as non-premultiplied alpha, so this pass layers
                            // over the first without changing the depth buffer.
                            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                            GraphicsDevice.BlendState = BlendState.NonPremultiplied;


                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                            // The caller always gets opaque blending and default depth back,
                            // whatever state it had set before the call.
                            GraphicsDevice.BlendState = BlendState.Opaque;
                            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        }
                    }
                    break;
                case 1:
                    if (grassVertexBuffer[x, y] != null)
                    {
                        if (!reflection)
                        {

                            GraphicsDevice.SetVertexBuffer(grassVertexBuffer[x, y]);

                            int count = grassVertexBuffer[x, y].VertexCount / 3;


                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                            GraphicsDevice.BlendState = BlendState.NonPremultiplied;


                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                            GraphicsDevice.BlendState = BlendState.Opaque;
                            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        }
                        else
                        {

                            // The reflection pass for grass draws only the first pass, under the
                            // caller's state, with none of the blended second pass.
                            GraphicsDevice.SetVertexBuffer(grassVertexBuffer[x, y]);

                            int count = grassVertexBuffer[x, y].VertexCount / 3;


                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                        }
                    }
                    break;
                case 2:
                    if (rockVertexBuffer[x, y] != null)
                    {
                        if (!reflection)
                        {

                            GraphicsDevice.SetVertexBuffer(rockVertexBuffer[x, y]);

                            int count = rockVertexBuffer[x, y].VertexCount / 3;


                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                            GraphicsDevice.BlendState = BlendState.NonPremultiplied;


                            bbEffect.CurrentTechnique.Passes[0].Apply();
                            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, count);

                            GraphicsDevice.BlendState = BlendState.Opaque;
                            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Builds the billboard buffer for one cell from a list of positions. Type uses the same
        /// numbering as in DrawActualBillboards. An empty list creates no buffer and leaves the
        /// existing slot untouched.
        /// </summary>
        private void CreateBillboardVerticesFromList(int x, int y, List<Vector3> treeList, int type)
        {
            if (treeList.Count > 0)
            {
                // Each position becomes two triangles, six vertices in all.
                VertexPositionTexture[] tempVerts = new VertexPositionTexture[treeList.Count * 6];

                int i = 0;
                foreach (Vector3 treePosition in treeList)
                {
                    // All six vertices share the same position and differ only in texture
                    // coordinate: (0,0),(1,0),(1,1) and then (0,0),(1,1),(0,1). Any spread into a
                    // visible quad therefore has to come from how the effect uses those
                    // coordinates.
                    tempVerts[i++] = new VertexPositionTexture(treePosition, new Vector2(0, 0));

                    tempVerts[i++] = new VertexPositionTexture(treePosition, new Vector2(1, 0));
                    tempVerts[i++] = new VertexPositionTexture(treePosition, new Vector2(1, 1));

                    tempVerts[i++] = new VertexPositionTexture(treePosition, new Vector2(0, 0));
                    tempVerts[i++] = new VertexPositionTexture(treePosition, new Vector2(1, 1));
                    tempVerts[i++] = new VertexPositionTexture(treePosition, new Vector2(0, 1));
                }

                // A type outside 0 to 2 still fills tempVerts but stores nothing.
                switch (type)
                {
                    case 0:
                        // The buffer is sized in bytes. DrawActualBillboards divides by the
                        // vertex size again to recover the count, so the two must use the same
                        // vertex type.
                        treeVertexBuffer[x, y] = new VertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), tempVerts.Length, BufferUsage.WriteOnly);
                        treeVertexBuffer[x, y].SetData<VertexPositionTexture>(tempVerts);
                        // The matching declaration slot is set alongside each buffer, so both
                        // arrays stay filled for the same cells.
                        treeVertexDeclaration[x, y] = VertexPositionTexture.VertexDeclaration;
                        break;
                    case 1:
                        grassVertexBuffer[x, y] = new VertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), tempVerts.Length, BufferUsage.WriteOnly);
                        grassVertexBuffer[x, y].SetData<VertexPositionTexture>(tempVerts);
                        grassVertexDeclaration[x, y] = VertexPositionTexture.VertexDeclaration;
                        break;
                    case 2:
                        rockVertexBuffer[x, y] = new VertexBuffer(GraphicsDevice, typeof(VertexPositionTexture), tempVerts.Length, BufferUsage.WriteOnly);
                        rockVertexBuffer[x, y].SetData<VertexPositionTexture>(tempVerts);
                        rockVertexDeclaration[x, y] = VertexPositionTexture.VertexDeclaration;
                        break;
                }
            }
        }
        /// <summary>
        /// Projects the cannon's aim point to screen space to place the crosshair, then positions
        /// two heat bars relative to it.
        /// </summary>
        private void UpdateCrossHair(ref PlayerShip Play, Camera Cam)
        {
            // update crosshairs
            Vector3 crosshairs;

            // update crosshair position
            if (!MultiPlayer)
            {
                // The aim point lies 20 units along the cannon direction from the turret's world
                // position. It is projected with an identity world matrix because it is already in
                // world space.
                crosshairs = GraphicsDevice.Viewport.Project(Vector3.Add(Player.TurretWorld.Translation, Vector3.Multiply(Player.CannonDirection, 20.0f)), Cam.myProjection, Cam.myView, Matrix.Identity);
                // The stored position is 18 pixels up and to the left of the projected point.
                CrossHairPos.X = crosshairs.X - 18;
                CrossHairPos.Y = crosshairs.Y - 18;
            }
            else
            {
                // In multiplayer, the second split-screen camera's own viewport, projection and
                // view are used rather than Cam and the full device viewport, and the aim point
                // starts from the ship position.
                crosshairs = MultiplayerCamera2.myViewport.Project(Vector3.Add(Player.Position, Vector3.Multiply(Player.CannonDirection, 20.0f)), MultiplayerCamera2.myProjection, MultiplayerCamera2.myView, Matrix.Identity);
                CrossHairPos.X = crosshairs.X - 18;
                CrossHairPos.Y = crosshairs.Y - 18;
            }

            // update heat bar position
            if (Player.PrimaryWeaponOverHeated)
            {
                // While overheated, the counter drops once per call and the first bar blinks.
                // Starting from 20, it shows for 19 down to 11, hides for 10 down to 0, and at -1
                // resets to 20 with the flag left hidden. That makes a 21-call cycle: 9 calls
                // shown, 12 hidden.
                HeatBarCount--;
                if (HeatBarCount > 10)
                {
                    DisplayHeatBar = true;
                    HeatDest.X = (int)CrossHairPos.X + 45;
                    HeatDest.Y = (int)CrossHairPos.Y + 36;
                }
                else if (HeatBarCount < 0)
                    HeatBarCount = 20;
                else
                {
                    DisplayHeatBar = false;
                }
            }
            else
            {
                // When not overheated the bar is always shown and the counter is left where it
                // was, so the next overheat resumes the blink from that value.
                DisplayHeatBar = true;
                HeatDest.X = (int)CrossHairPos.X + 45;
                HeatDest.Y = (int)CrossHairPos.Y + 36;
            }
            // The second bar is always shown, 5 pixels left of the crosshair position and 36 below
            // it.
            DisplayHeatBar2 = true;
            HeatDest2.X = (int)CrossHairPos.X - 5;
            HeatDest2.Y = (int)CrossHairPos.Y + 36;
        }
        /// <summary>
        /// Chooses a world target for the on-screen guide arrow and turns it into a screen X
        /// position and a rotation.
        /// </summary>
        private void UpdateArrow(ref PlayerShip Play, ref Camera Cam)
        {
            // update position of the arrow
            // first update the vector with the current quest
            // show arrow, arrow target, and potential hint if edge of screen
            if (!BorderPirateMode)
            {
                if (Quests.Count > 0)
                {
                    ShowArrow = true;
                    // The most recently added quest, the last in the list, takes priority for both
                    // the target and the displayed text.
                    ArrowTarget = Quests[Quests.Count - 1].ArrowTarget;
                    QuestDisplayText = Quests[Quests.Count - 1].Text;
                }
                else
                {
                    // With no quest the text is cleared, and the arrow points at the first quest
                    // sphere if there is one.
                    QuestDisplayText = "";
                    if (QuestSpheres.Count > 0)
                    {
                        ShowArrow = true;
                        ArrowTarget = QuestSpheres[0].Position;
                    }
                    else
                        ShowArrow = false;
                }
            }
            else
            {
                ShowArrow = true;
                // In border mode the arrow is always shown. It points at the first enemy ship, or
                // at the map centre while ships are being removed or none remain.
                if (!RemovingShips)
                {
                    if (EnemyShips.Count > 0)
                        ArrowTarget = EnemyShips[0].Position;
                    else
                        ArrowTarget = CenterOfMap;
                }
                else
                    ArrowTarget = CenterOfMap;
            }

            // determine where to draw the texture2d
            if (ShowArrow)
            {
                // Projects with the sky projection, not the regular one. The result's X is in
                // pixels, and Z below 1 is treated as a target in front of the camera.
                Vector3 projected = Cam.myViewport.Project(ArrowTarget, Cam.SkyProjection, Cam.myView, Matrix.Identity);

                // y is always fixed so no worries
                ArrowPosition.Y = 350f;

                // x can be somewhere between 200 and 1080
                if (projected.Z < 1)
                    ArrowPosition.X = MathHelper.Clamp(projected.X, 200, 1080);
                else
                {
                    // A target behind the camera projects with X mirrored, so the arrow goes to
                    // the edge opposite the projected side, using 1280/2 as the screen midpoint.
                    // Rotation then follows the X value: exactly 200 gives PiOver2 and exactly
                    // 1080 gives -PiOver2. For example, X 1500 with Z 0.5 clamps to 1080 and
                    // rotates -PiOver2, while X 640 with Z 0.5 stays at 640 with rotation 0.
                    if (projected.X < 1280 / 2)
                        ArrowPosition.X = 1080;
                    else
                        ArrowPosition.X = 200;
                }

                // determine rotation of arrow
                if (ArrowPosition.X == 200)
                    ArrowRotation = MathHelper.PiOver2;
                else if (ArrowPosition.X == 1080)
                    ArrowRotation = -MathHelper.PiOver2;
                else
                    ArrowRotation = 0;
            }
        }
        /// <summary>
        /// Loads the background boat models and starts a new, empty friendly ship list, which
        /// replaces any list and ships already held.
        /// </summary>
        private void LoadFriendlyShips()
        {
            // load models
            BBS1 = Content.Load<Model>("Content/Models/Boats/Background/e33grn");
            BBS2 = Content.Load<Model>("Content/Models/Boats/Background/BlueSailBoat");

            // initialize list of background boats
            FriendlyShips = new List<FriendlyShip>();
        }
        private void UpdateFriendlyShips()
        {
            for (int i = 0; i < FriendlyShips.Count; i++)
            {
                // Only ships within 130 units of the player are updated and flagged for drawing.
                // Those farther away keep their last state and are hidden.
                if (Vector3.Distance(FriendlyShips[i].Position, Player.Position) < 130)
                {
                    FriendlyShips[i].UpdateDraw = true;
                    FriendlyShips[i].Update();
                }
                else
                {
                    FriendlyShips[i].UpdateDraw = false;
                }
            }
        }
        private void DrawFriendlyShips(Camera Cam)
        {
            for (int i = 0; i < FriendlyShips.Count; i++)
            {
                // This relies on the flag set by UpdateFriendlyShips, so a ship added after that
                // update is drawn according to whatever UpdateDraw it was created with.
                if (FriendlyShips[i].UpdateDraw)
                {
                    switch (FriendlyShips[i].Type)
                    {
                        case FriendlyShip.ShipType.Sailboat:
                            DrawModelFBXLighted(ref BBS2, ref FriendlyShips[i].World, ref Cam, false);
                            break;
                        case FriendlyShip.ShipType.OtherBoat:
                            DrawModelFBXLighted(ref BST, ref FriendlyShips[i].World, ref Cam, false);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Empties the per-frame model queue, so DrawDrawModels only draws models queued after this
        /// call.
        /// </summary>
        private void UpdateDrawModels()
        {
            ModelsToDraw.Clear();
        }
        private void DrawDrawModels(ref Camera Cam)
        {
            for (int i = 0; i < ModelsToDraw.Count; i++)
            {
                // The model and world matrix are passed by reference straight from the queued
                // entry.
                DrawModelFBXLighted(ref ModelsToDraw[i].Model, ref ModelsToDraw[i].World, ref Cam, false);
            }
        }
        private void LoadTransitions()
        {
            // A white overlay with alpha 0 is invisible until a transition raises the alpha.
            TransitionColor = Color.White;
            TransitionColor.A = 0;
        }
        /// <summary>
        /// Starts a fade towards a new sub-state, which is applied at the peak of the fade while
        /// the overlay covers the screen.
        /// </summary>
        private void ActivateTransition(GameSubState InState)
        {
            TransitionAlpha = 0;
            TransitionNextState = InState;
            TransitionActive = true;
            TransitionFirstHalf = true;
            MainStateTransition = false;
            TimbersTransitionActive = false;
            // Fading into the Timbers sub-state uses its own overlay texture instead of the white
            // one.
            if (InState == GameSubState.Timbers)
            {
                TimbersTransitionActive = true;
            }
            // Controller vibration is cleared as the fade starts.
            ResetVibration();
        }
        /// <summary>
        /// Starts a fade towards a new main game state. Setting MainStateTransition picks the
        /// main-state branch at the peak of the fade.
        /// </summary>
        private void ActivateTransition(GameState InState)
        {
            TransitionAlpha = 0;
            TransitionNextMainState = InState;
            TransitionActive = true;
            TransitionFirstHalf = true;
            MainStateTransition = true;
            TimbersTransitionActive = false;
            ResetVibration();
        }
        private void UpdateTransition()
        {
            if (TransitionFirstHalf)
            {
                // At +5 per call from 0, alpha reaches 255 on the 51st call, the first value above
                // 250, and the state switch runs there, under a fully opaque overlay.
                TransitionAlpha += 5;
                if (TransitionAlpha > 250)
                {
                    if (!MainStateTransition)
                    {
                        // These checks read the sub-state being left, before it is overwritten
                        // further down.
                        if (CurrentSubState == GameSubState.BorderMenu)
                            ResetPirateBorderMode(true);
                        if (CurrentSubState == GameSubState.Cutscene)
                        {
                            // The cutscene number picks what follows it. Values 0 and 1 start new
                            // games 1 and 2, and 2 begins a fresh fade to the menu. Any other
                            // value falls through unchanged.
                            switch (CutSceneMasterNumber)
                            {
                                case 0:
                                    NewGame(1);
                                    CutSceneLoaded = false;
                                    break;
                                case 1:
                                    NewGame(2);
                                    CutSceneLoaded = false;
                                    break;
                                case 2:
                                    // The menu fade starts over from here, so this peak must not
                                    // go on to clear its first half.
                                    ActivateTransition(GameState.Menu);
                                    return;
                            }
                        }
                        // Entering a cutscene loads it and also forces single-player as the main
                        // state.
                        if (TransitionNextState == GameSubState.Cutscene)
                        {
                            LoadCutscene();
                            CurrentGameState = GameState.SinglePlayer;
                        }

                        CurrentSubState = TransitionNextState;
                        ResetVibration();
                    }
                    else
                    {
                        // A main-state fade out of a cutscene first moves the sub-state to
                        // Playing, then returns to the menu on level 2, changing level only when
                        // another one is loaded.
                        if (CurrentSubState == GameSubState.Cutscene)
                        {
                            CurrentSubState = GameSubState.Playing;
                        }
                        CurrentGameState = GameState.Menu;
                        if (level != 2)
                            ChangeLevel(2);
                    }

                    // Both branches reset these first-run flags, stop any playing song, and switch
                    // to the fade-out half.
                    TimbersFirstRun = true;
                    if (MediaPlayer.State == MediaState.Playing)
                    {
                        MediaPlayer.Stop();
                    }
                    PauseFirstRun = true;
                    TransitionFirstHalf = false;
                    // Bloom is reapplied from the preset list at the current index.
                    bloom.settings = BloomPostprocess.BloomSettings.PresetSettings[bloomSettingsIndex]; 
                }
            }
            else
            {
                // Fading out at -3 per call from 255, alpha drops below 10 after 82 calls, at 9.
                // It is then clamped to 0 and the transition ends.
                TransitionAlpha -= 3;
                if (TransitionAlpha < 10)
                {
                    TransitionAlpha = 0;
                    TransitionActive = false;
                }
            }
            // The overlay colour's alpha is copied from the counter after every step, so the drawn
            // fade follows it.
            TransitionColor.A = TransitionAlpha;
        }
        /// <summary>
        /// Wraps DrawTransition in its own sprite batch for callers that are not already inside
        /// Begin and End.
        /// </summary>
        private void DrawTransitionWSpriteCall()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            DrawTransition();
            spriteBatch.End();
        }
        /// <summary>
        /// Needs an open sprite batch. The overlay is drawn at the screen origin and tinted by
        /// TransitionColor, so its alpha controls the fade.
        /// </summary>
        private void DrawTransition()
        {
            if (TimbersTransitionActive)
                spriteBatch.Draw(TimbersTransition, Vector2.Zero, TransitionColor);
            else
                spriteBatch.Draw(WhiteTransition, Vector2.Zero, TransitionColor);
        }
        /// <summary>
        /// Shares a fixed pool of engine-sound instances among active enemy ships, rebuilding the
        /// assignment from scratch on every call.
        /// </summary>
        private void UpdateEnemyBoatSounds()
        {
            for (int i = 0; i < EnemyBoatSoundInstances.Count; i++)
            {
                // Every instance is first paused and freed, so an instance not reassigned below
                // stays silent this frame.
                EnemyBoatSoundInstances[i].InUse = false;
                EnemyBoatSoundInstances[i].Instance.Pause();
            }

            for (int i = 0; i < EnemyShips.Count; i++)
            {
                // Ships claim free instances in list order, so once the pool is used up, later
                // active ships get no engine sound.
                if (EnemyShips[i].UpdateOk)
                {
                    for (int j = 0; j < EnemyBoatSoundInstances.Count; j++)
                    {
                        if (!EnemyBoatSoundInstances[j].InUse)
                        {
                            TempSoundPos3 = DetermineSoundAttributes(ref EnemyShips[i].Position);
                            EnemyBoatSoundInstances[j].Instance.Resume();
                            // Volume and pan come from the ship's position relative to the
                            // listener, with volume scaled by the enemy engine volume.
                            EnemyBoatSoundInstances[j].Instance.Volume = TempSoundPos3.Volume * EnemyBoatVolume;
                            EnemyBoatSoundInstances[j].Instance.Pan = TempSoundPos3.Pan;
                            EnemyBoatSoundInstances[j].Instance.Pitch = GlobalPitch;
                            EnemyBoatSoundInstances[j].InUse = true;
                            // Setting j to the count ends the inner search once one instance is
                            // claimed.
                            j = EnemyBoatSoundInstances.Count;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the subset of sounds used early on and prepares a looping instance of the main
        /// boat engine.
        /// </summary>
        private void LoadIntroSounds()
        {
            // situational
            HealthRecharging = Content.Load<SoundEffect>("Content/Sounds/Situational/HealthRecharging");
            BarrelRoll = Content.Load<SoundEffect>("Content/Sounds/Situational/BarrelRoll");

            // weapons
            RocketHitFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/MissileTorpedoExplosion");
            MissileFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/FireMissile");
            CannonFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/EnemyCannon");

            // engines
            EngineStart = Content.Load<SoundEffect>("Content/Sounds/Engines/EngineStart");
            EngineIdle = Content.Load<SoundEffect>("Content/Sounds/Engines/EngineItle");
            BoatEngine = Content.Load<SoundEffect>("Content/Sounds/Engine");
            // The engine uses one looping instance so it can be started, stopped and adjusted,
            // rather than fired once like the other effects.
            BoatEngineInstance = BoatEngine.CreateInstance();
            BoatEngineInstance.IsLooped = true;

            // global volume
            WeaponVolume = .25f;
        }
        /// <summary>
        /// Loads the menu, situational and weapon sounds and the songs, and builds the engine-sound
        /// pool and the looping combat theme.
        /// </summary>
        private void LoadSounds()
        {
            // situational
            MenuClick = Content.Load<SoundEffect>("Content/Sounds/Situational/MenuClick");
            MenuSelect = Content.Load<SoundEffect>("Content/Sounds/Situational/MenuSelect");
            FrigateDead = Content.Load<SoundEffect>("Content/Sounds/Situational/FrigateExplode");
            GruntDead = Content.Load<SoundEffect>("Content/Sounds/Situational/GruntExplode");
            PlayerDeath = Content.Load<SoundEffect>("Content/Sounds/Situational/PlayerDead");
            QuestActivated = Content.Load<SoundEffect>("Content/Sounds/Situational/QuestActivated");
            BackgroundNoise = Content.Load<Song>("Content/Sounds/Songs/BackgroundNoise");
            // Background noise is the default song that UpdateCombatSounds restarts after combat.
            ActiveSong = BackgroundNoise;

            // weapons
            Missile3FX = Content.Load<SoundEffect>("Content/Sounds/Weapon/Fire3Missile");
            ShotGunFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/Shotgun");
            BFCFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/BFCFire");
            MGFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/MachineGun");
            FlameThrowerFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/Flamethrower");
            TriShotFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/3Burst");
            ExplosionFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/ExplosionSound");
            FireMortar = Content.Load<SoundEffect>("Content/Sounds/Weapon/Mortar");
            FireTorpedoFX = Content.Load<SoundEffect>("Content/Sounds/Weapon/Torpedo");
            FireAdaminator = Content.Load<SoundEffect>("Content/Sounds/Weapon/Adaminator");
            FireMine = Content.Load<SoundEffect>("Content/Sounds/Weapon/Mine");
            StormBackground = Content.Load<Song>("Content/Sounds/Songs/StormBackground");

            BoatHitBoat = Content.Load<SoundEffect>("Content/Sounds/Situational/HitotherBoat");
            BoatHitLand = Content.Load<SoundEffect>("Content/Sounds/Situational/HitLand");
            RadioStatic = Content.Load<SoundEffect>("Content/Sounds/Situational/RadioStatic");
            PickUpRum = Content.Load<SoundEffect>("Content/Sounds/Situational/PickUpRum");
            QuestComplete = Content.Load<SoundEffect>("Content/Sounds/Situational/QuestComplete");

            LowHealthAlarm = Content.Load<SoundEffect>("Content/Sounds/Situational/LowHealthAlarm");
            GetMoney = Content.Load<SoundEffect>("Content/Sounds/Situational/GetMoney");
            TimbersBuy = Content.Load<SoundEffect>("Content/Sounds/Situational/TimbersBuy");

            EnemyBoatEngine = Content.Load<SoundEffect>("Content/Sounds/Engines/EnemyBoatEngine");

            RickTimbersSong = Content.Load<Song>("Content/Sounds/Songs/RickTimbersSong");

            // Six pooled instances means at most six enemy engines can be heard at once. The list
            // is appended to, not replaced, so each call adds six more.
            EnemyBoatSoundInstances.Add(new EnemyBoatEngineSound(EnemyBoatEngine.CreateInstance()));
            EnemyBoatSoundInstances.Add(new EnemyBoatEngineSound(EnemyBoatEngine.CreateInstance()));
            EnemyBoatSoundInstances.Add(new EnemyBoatEngineSound(EnemyBoatEngine.CreateInstance()));
            EnemyBoatSoundInstances.Add(new EnemyBoatEngineSound(EnemyBoatEngine.CreateInstance()));
            EnemyBoatSoundInstances.Add(new EnemyBoatEngineSound(EnemyBoatEngine.CreateInstance()));
            EnemyBoatSoundInstances.Add(new EnemyBoatEngineSound(EnemyBoatEngine.CreateInstance()));

            AttackTheme = Content.Load<SoundEffect>("Content/Sounds/Songs/AttackMusic");
            // The combat theme is a looping sound-effect instance, not a Song, so it can play and
            // pause alongside the media player.
            AttackThemeInstance = AttackTheme.CreateInstance();
            AttackThemeInstance.Volume = 1.0f;
            AttackThemeInstance.IsLooped = true;
        }
        /// <summary>
        /// Plays each queued sound once at its own volume and pan, with pitch 0, then empties the
        /// queue so nothing plays twice.
        /// </summary>
        private void PlayAllSounds()
        {
            for (int i = 0; i < SoundsToPlay.Count; i++)
            {
                SoundsToPlay[i].Sound.Play(SoundsToPlay[i].Vol, 0.0f, SoundsToPlay[i].Pan);
            }
            SoundsToPlay.Clear();
        }
        private void UpdateCombatSounds()
        {
            // On entering combat, the background song and the non-combat theme are paused and the
            // attack theme started. The state checks stop repeated calls from restarting a theme
            // that is already playing.
            if (InCombat)
            {
                if (InCombatFirstRun)
                {
                    if (MediaPlayer.State == MediaState.Playing)
                        MediaPlayer.Pause();

                    if (NonAttackInstanceLoaded)
                        if (NonAttackThemeInstance.State == SoundState.Playing)
                            NonAttackThemeInstance.Pause();

                    if (AttackThemeInstance.State != SoundState.Playing)
                        AttackThemeInstance.Play();
                    // InCombatFirstRun stays true here, so this block runs on every call while in
                    // combat. CombatFirstRun records that the leaving branch still has to run.
                    InCombatFirstRun = true;
                    CombatFirstRun = true;
                }
            }
            else
            {
                // On leaving combat, this block runs once, until CombatFirstRun is set again by a
                // later combat.
                if (CombatFirstRun)
                {
                    // The active song is stopped and played again, so it restarts rather than
                    // resuming from where it was paused.
                    MediaPlayer.Stop();
                    MediaPlayer.Play(ActiveSong);

                    if (!BorderPirateMode)
                    {
                        if (NonAttackInstanceLoaded)
                            if (NonAttackThemeInstance.State != SoundState.Playing)
                                NonAttackThemeInstance.Play();
                    }

                    // The attack theme is paused rather than stopped.
                    AttackThemeInstance.Pause();
                    CombatFirstRun = false;
                    InCombatFirstRun = true;
                }
            }
        }
        /// <summary>
        /// Plays a one-shot sound whose volume and pan come from a world position, using the global
        /// pitch. The shared TempSoundPos2 field is overwritten on each call.
        /// </summary>
        private void Play3DSound(ref Vector3 Pos, ref SoundEffect Sound)
        {
            TempSoundPos2 = DetermineSoundAttributes(ref Pos);
            Sound.Play(TempSoundPos2.Volume * 1.0f, GlobalPitch, TempSoundPos2.Pan);
        }
    }
}
