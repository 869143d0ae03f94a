/*
 * Runs the HUD, damage and editor side of the game: it draws subtitles, turns health into bloom,
 * overlay and sound feedback, and places lock-on info boxes over a projected target. It also loads
 * the shared instanced models, wraps them in an 8x8 grid of map sections, and draws either the
 * whole editor set or only the active grid cells. In dev mode, DevModeCamera flies the camera and
 * adds or removes placements. It keeps ModelPositions in step with each model's
 * instanceTransformsList and instanceTransforms array, which DrawInstanceModels and DrawDevMode
 * read and WriteToTextFile saves. LoadInstanceModels must run before SetUpInstanceModels, and that
 * must run before AddLevelModel or ClearLevelModels touch Sections.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BloomPostprocess;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using Microsoft.Xna.Framework.Storage;
using GT2FlightSim;

namespace NashRevenge
{


    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Draws the subtitle header and text at fixed screen spots, 30 pixels apart. As with any
        /// SpriteBatch.DrawString call, it must run between spriteBatch.Begin and End.
        /// </summary>
        void DrawHUDSubtitles()
        {
            spriteBatch.DrawString(spriteFont, ActiveSubtitleUpperLine, new Vector2(390, 570), Color.Orange);
            spriteBatch.DrawString(spriteFont, ActiveSubtitleText, new Vector2(390, 600), Color.Orange);
        }

        /// <summary>
        /// Stores, in overlayRotation, the horizontal bearing from the player to Pos. Pos is passed
        /// by ref only to avoid a copy and is not changed.
        /// </summary>
        void UpdateOverlayRotation(ref Vector3 Pos)
        { 
            Vector3 Tracking = Pos - Player.Position;
            Tracking.Normalize();

            // Atan2(X, -Z) gives 0 for a target straight along -Z and π/2 for one along +X. For
            // example, Tracking (1,0,0) gives Atan2(1, 0) = π/2. The Y part shrinks X and Z
            // equally, so it does not change the angle.
            overlayRotation = (float)Math.Atan2(Tracking.X, -Tracking.Z);
        }


        #region PostProcessing

        /// <summary>
        /// Gives feedback only while health is more than 0.25 below its maximum. Once the player is
        /// near full health, the bloom settings, overlay alpha and both sound latches keep their
        /// last values.
        /// </summary>
        void UpdatePostProcessing()
        {
            // Health is sampled before any regeneration below, so the bloom and overlay values
            // this call reflect the health before it rose.
            tempHealth = Player.health;

            tempMaxHealth = Player.MaxHealth;
            GlobalPitch = 0.0f;

            if (tempHealth < tempMaxHealth - 0.25f)
            {

                // HealthUnder25 is a latch, so the alarm plays once per drop below a quarter of
                // max health. For example, with max 100 it plays when health first falls under 25,
                // and it can play again only after health climbs back to 25 or more.
                if (tempHealth < tempMaxHealth * 0.25f)
                {
                    if (!HealthUnder25)
                    {
                        HealthUnder25 = true;
                        LowHealthAlarm.Play(SitEffectVol, GlobalPitch, 0);
                    }
                }
                else
                {
                    HealthUnder25 = false;
                }

                if (tempHealth < tempMaxHealth * 0.5f)
                {
                    GlobalPitch = 0.0f;
                }

                // lastHitCount counts down once per call. Regeneration waits until it goes below
                // zero, so something that sets it higher delays the recharge by that many calls.
                lastHitCount--;

                // Health grows by 0.25 per call. Since this branch only runs while health is below
                // max − 0.25, one step can never push health past max.
                if (lastHitCount < 0)
                {
                    Player.health += 0.25f;
                    // HealthIsRecharging works like HealthUnder25, so the recharge sound plays
                    // once at the start of each recharge run and is rearmed when lastHitCount is
                    // not negative.
                    if (!HealthIsRecharging)
                    {
                        HealthIsRecharging = true;
                        HealthRecharging.Play(SitEffectVol, GlobalPitch, 0);
                    }
                }
                else
                {
                    HealthIsRecharging = false;
                }

                BloomSettings PostSettings = BloomSettings.PresetSettings[bloomSettingsIndex];

                // Base intensity follows the health fraction minus 0.1. For example, with max 100
                // and health 50 it is 0.4, and with health 5 it is -0.05.
                PostSettings.BaseIntensity = tempHealth / tempMaxHealth - 0.1f;
                // Blur grows as health falls, with a floor of 0.5. The +0.1 keeps health 0 from
                // dividing by zero. For example, with max 100, health 50, OverallBlurIntensity 1
                // and ThresholdBeforeBlurStarts 1, the blur is 100/50.1 − 1 ≈ 0.996.
                PostSettings.BlurAmount = Math.Max(0.5f, (tempMaxHealth / (tempHealth + 0.1f))  * OverallBlurIntensity - ThresholdBeforeBlurStarts);

                bloom.settings = PostSettings;


                // Overlay alpha equals the missing health, and the clamp keeps the byte cast in
                // range. For example, max 100 and health 30 give alpha 70, and a max above 255 can
                // saturate at 255.
                overlayAlpha = tempMaxHealth - tempHealth;

                OverlayHitColor.A = (byte)MathHelper.Clamp(overlayAlpha, 0, 255);

            }
        }

        #endregion


        /// <summary>
        /// Adds one EnemyShipInfo entry for the locked target if its projected depth falls in (0.8,
        /// 0.985). Ships are used unless turretLock is set, in which case turrets are used. Both
        /// guards check the list length and null before indexing with activeLockIndex.
        /// </summary>
        void DetermineEnemyInfoPos(Camera Cam)
        {
            float tempZ;
            Vector3 ScreenPos;
            if (lockedOn)
            {
                // The lock-on colours take the current EInfoAlpha before any entry is built, even
                // when no entry is added.
                GreenLockedOnColor.A = EInfoAlpha;
                BlackLockedOnColor.A = EInfoAlpha;

                if (!turretLock)
                {
                    if (EnemyShips.Count > activeLockIndex && EnemyShips[activeLockIndex] != null)
                    {
                        // Projects with an identity world matrix because Position is already in
                        // world space. X and Y come out in viewport pixels and Z is the depth in
                        // the viewport's depth range.
                        ScreenPos = Cam.myViewport.Project(EnemyShips[activeLockIndex].Position,
                            Cam.myProjection,
                            Cam.myView,
                            Matrix.Identity);



                        tempZ = ScreenPos.Z;

                        if (tempZ < 0.985f && tempZ > 0.8f)
                        {
                            // The info anchor sits 25 pixels left of and 60 pixels above the
                            // projected point, and the health bar is placed 20 pixels above that
                            // anchor.
                            EnemyInfoX = ScreenPos.X - 25;
                            EnemyInfoY = ScreenPos.Y - 60;

                            // Bar width is 50 pixels scaled by the health fraction. For example,
                            // health 30 of 60 gives (int)(50 × 0.5) = 25, and the cast truncates
                            // any fraction.
                            int EnemyHealthBarWidth = (int)(50 * (EnemyShips[activeLockIndex].Health / EnemyShips[activeLockIndex].MaxHealth));
                            int EnemyHealthBarHeight = 10;

                            Rectangle HealthBarPos = new Rectangle((int)EnemyInfoX, (int)EnemyInfoY - 20, EnemyHealthBarWidth, EnemyHealthBarHeight);

                            Infos = EnemyShips[activeLockIndex].publicName.ToString();

                            EnemyInfo.Add(new EnemyShipInfo(new Vector2(EnemyInfoX, EnemyInfoY),
                                HealthBarPos, Infos, new Rectangle(39, 0, 25, 25)));
                        }
                    }
                }
                else if (turretLock && Turrets.Count > activeLockIndex && Turrets[activeLockIndex] != null)
                {
                    ScreenPos = Cam.myViewport.Project(Turrets[activeLockIndex].Position,
                        Cam.myProjection,
                        Cam.myView,
                        Matrix.Identity);



                    tempZ = ScreenPos.Z;

                    EnemyInfoX = ScreenPos.X - 25;
                    EnemyInfoY = ScreenPos.Y - 60;

                    int EnemyHealthBarWidth = (int)(50 * (Turrets[activeLockIndex].Health / Turrets[activeLockIndex].MaxHealth));
                    int EnemyHealthBarHeight = 10;

                    Rectangle HealthBarPos = new Rectangle((int)EnemyInfoX, (int)EnemyInfoY - 20, EnemyHealthBarWidth, EnemyHealthBarHeight);

                    // The turret branch builds the bar before the depth test, but an entry is
                    // added only inside the same depth window used for ships. The label comes from
                    // the turret's Type instead of a name.
                    if (tempZ < 0.985f && tempZ > 0.8f)
                    {
                        string tempString = Turrets[activeLockIndex].Type.ToString();

                        EnemyInfo.Add(new EnemyShipInfo(new Vector2(EnemyInfoX, EnemyInfoY),
                    HealthBarPos, tempString, new Rectangle(39, 0, 25, 25)));
                    }
                }
            }
        }


        #region Instance Model Loading
        /// <summary>
        /// Loads through the game's ContentManager, which hands back the same cached object when
        /// the same asset name is loaded again.
        /// </summary>
        InstancedModel LoadInstanceModel(string asset)
        {
            return Content.Load<InstancedModel>(asset);
        }

        /// <summary>
        /// Files a single, separately drawn model into the section cell chosen by DetermineGridPos
        /// for its X and Z. Sections must already be filled by SetUpInstanceModels.
        /// </summary>
        void AddLevelModel(Model model, Vector3 Position, float Rotation, float Scale)
        {
            int gridX = DetermineGridPos(Position.X);
            int gridZ = DetermineGridPos(Position.Z);

            Sections[gridX, gridZ].LevelModels.Add(new LevelSpecificModel(model, Position, Rotation, Scale));
        }

        /// <summary>
        /// Replaces every cell's LevelModels list with an empty one. The hard-coded 8 by 8 bounds
        /// must match the Sections array.
        /// </summary>
        void ClearLevelModels()
        {
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    Sections[i, j].LevelModels = new List<LevelSpecificModel>();
                }
            }
        }

        /// <summary>
        /// Drops wrappers that have no instances, by list or by array, from every cell's ModelList,
        /// so drawing skips them.
        /// </summary>
        void RemoveEmptyModelsFromList()
        {
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    for (int k = 0; k < Sections[i, j].ModelList.Count; k++)
                    {
                        if (Sections[i, j].ModelList[k].instanceTransformsList.Count == 0
                            || Sections[i, j].ModelList[k].instanceTransforms.Length == 0)
                        {
                            Sections[i, j].ModelList.RemoveAt(k);
                            // Stepping k back after RemoveAt makes the element that shifted into
                            // slot k get checked. For example, if entries 3 and 4 are both empty,
                            // removing 3 leaves k at 3 on the next pass, which now holds the old
                            // entry 4.
                            k--;
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Loads and initializes 29 instanced models: two terrain pieces, the palm and 26 houses.
        /// Every model must be loaded here before SetUpInstanceModels wraps these fields.
        /// </summary>
        void LoadInstanceModels()
        {
            TR1 = LoadInstanceModel("Content/Models/Terrain/TR1");
            TR1.Initialize(GraphicsDevice);
            TR2 = LoadInstanceModel("Content/Models/Terrain/TR2");
            TR2.Initialize(GraphicsDevice);
            
            ArabPalm = LoadInstanceModel("Content/Models/Houses/ArabPalm");
            House01 = LoadInstanceModel("Content/Models/Houses/House01");
            House02 = LoadInstanceModel("Content/Models/Houses/House02");
            House03 = LoadInstanceModel("Content/Models/Houses/House03");
            House04 = LoadInstanceModel("Content/Models/Houses/House04");
            House05 = LoadInstanceModel("Content/Models/Houses/House05");
            House06 = LoadInstanceModel("Content/Models/Houses/House06");
            House07 = LoadInstanceModel("Content/Models/Houses/House07");
            House08 = LoadInstanceModel("Content/Models/Houses/House08");
            House09 = LoadInstanceModel("Content/Models/Houses/House09");
            House10 = LoadInstanceModel("Content/Models/Houses/House10");
            House11 = LoadInstanceModel("Content/Models/Houses/House11");
            House12 = LoadInstanceModel("Content/Models/Houses/House12");
            House13 = LoadInstanceModel("Content/Models/Houses/House13");
            House14 = LoadInstanceModel("Content/Models/Houses/House14");
            House15 = LoadInstanceModel("Content/Models/Houses/House15");
            House16 = LoadInstanceModel("Content/Models/Houses/House16");
            House17 = LoadInstanceModel("Content/Models/Houses/House17");
            House18 = LoadInstanceModel("Content/Models/Houses/House18");
            House19 = LoadInstanceModel("Content/Models/Houses/House19");
            House20 = LoadInstanceModel("Content/Models/Houses/House20");
            House21 = LoadInstanceModel("Content/Models/Houses/House21");
            House22 = LoadInstanceModel("Content/Models/Houses/House22");
            House23 = LoadInstanceModel("Content/Models/Houses/House23");
            House24 = LoadInstanceModel("Content/Models/Houses/House24");
            House25 = LoadInstanceModel("Content/Models/Houses/House25");
            House26 = LoadInstanceModel("Content/Models/Houses/House26");


            ArabPalm.Initialize(GraphicsDevice);
            House01.Initialize(GraphicsDevice);
            House02.Initialize(GraphicsDevice);
            House03.Initialize(GraphicsDevice);
            House04.Initialize(GraphicsDevice);
            House05.Initialize(GraphicsDevice);
            House06.Initialize(GraphicsDevice);
            House07.Initialize(GraphicsDevice);
            House08.Initialize(GraphicsDevice);
            House09.Initialize(GraphicsDevice);
            House10.Initialize(GraphicsDevice);
            House11.Initialize(GraphicsDevice);
            House12.Initialize(GraphicsDevice);
            House13.Initialize(GraphicsDevice);
            House14.Initialize(GraphicsDevice);
            House15.Initialize(GraphicsDevice);
            House16.Initialize(GraphicsDevice);
            House17.Initialize(GraphicsDevice);
            House18.Initialize(GraphicsDevice);
            House19.Initialize(GraphicsDevice);
            House20.Initialize(GraphicsDevice);
            House21.Initialize(GraphicsDevice);
            House22.Initialize(GraphicsDevice);
            House23.Initialize(GraphicsDevice);
            House24.Initialize(GraphicsDevice);
            House25.Initialize(GraphicsDevice);
            House26.Initialize(GraphicsDevice);

            
        }

        void SetUpInstanceModels()
        {
            // The order of ListOfAllModels defines modelIndex: 0 is TR1, 1 is TR2, 2 is ArabPalm
            // and 3–28 are House01–House26. Saved ModelPosition indices depend on this order, so
            // reordering changes what a saved file loads.
            ListOfAllModels.Clear();
            ListOfAllModels.Add(new ModelandSphere(TR1, false));
            ListOfAllModels.Add(new ModelandSphere(TR2, false));
            
            ListOfAllModels.Add(new ModelandSphere(ArabPalm, false));
            ListOfAllModels.Add(new ModelandSphere(House01, false));
            ListOfAllModels.Add(new ModelandSphere(House02, false));
            ListOfAllModels.Add(new ModelandSphere(House03, false));
            ListOfAllModels.Add(new ModelandSphere(House04, false));
            ListOfAllModels.Add(new ModelandSphere(House05, false));
            ListOfAllModels.Add(new ModelandSphere(House06, false));
            ListOfAllModels.Add(new ModelandSphere(House07, false));
            ListOfAllModels.Add(new ModelandSphere(House08, false));
            ListOfAllModels.Add(new ModelandSphere(House09, false));
            ListOfAllModels.Add(new ModelandSphere(House10, false));
            ListOfAllModels.Add(new ModelandSphere(House11, false));
            ListOfAllModels.Add(new ModelandSphere(House12, false));
            ListOfAllModels.Add(new ModelandSphere(House13, false));
            ListOfAllModels.Add(new ModelandSphere(House14, false));
            ListOfAllModels.Add(new ModelandSphere(House15, false));
            ListOfAllModels.Add(new ModelandSphere(House16, false));
            ListOfAllModels.Add(new ModelandSphere(House17, false));
            ListOfAllModels.Add(new ModelandSphere(House18, false));
            ListOfAllModels.Add(new ModelandSphere(House19, false));
            ListOfAllModels.Add(new ModelandSphere(House20, false));
            ListOfAllModels.Add(new ModelandSphere(House21, false));
            ListOfAllModels.Add(new ModelandSphere(House22, false));
            ListOfAllModels.Add(new ModelandSphere(House23, false));
            ListOfAllModels.Add(new ModelandSphere(House24, false));
            ListOfAllModels.Add(new ModelandSphere(House25, false));
            ListOfAllModels.Add(new ModelandSphere(House26, false));

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // Each cell gets a new MapSections, which drops any LevelModels added earlier.
                    // Each cell also gets its own ModelandSphere wrappers around the shared
                    // models, so instance transforms are kept per cell.
                    Sections[i, j] = new MapSections();

                    Sections[i, j].ModelList.Add(new ModelandSphere(TR1, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(TR2, false));

                    Sections[i, j].ModelList.Add(new ModelandSphere(ArabPalm, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House01, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House02, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House03, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House04, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House05, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House06, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House07, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House08, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House09, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House10, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House11, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House12, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House13, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House14, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House15, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House16, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House17, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House18, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House19, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House20, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House21, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House22, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House23, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House24, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House25, false));
                    Sections[i, j].ModelList.Add(new ModelandSphere(House26, false));
                    
                    
                }
            }
        }

        /// <summary>
        /// The Lighted parameter is not read. Blending is set to opaque before any model is drawn.
        /// </summary>
        public void DrawInstanceModels(Camera Cam, bool Lighted)
        {
            GraphicsDevice.BlendState = BlendState.Opaque;


            // In dev mode, every model's editor-wide instance array is drawn with no grid culling,
            // so the placements from DevModeCamera show at once.
            if (devMode)
            {
                for (int i = 0; i < ListOfAllModels.Count; i++)
                {
                    ListOfAllModels[i].model.DrawInstances(ListOfAllModels[i].instanceTransforms, 
                        Cam.myView, Cam.myProjection, Cam.myPosition, FogDistance);
                }
            }
            else
            {
                // Outside dev mode, only cells flagged Active in GridPos are drawn. Their GridPos
                // x and y index straight into Sections, and each cell draws its level-specific
                // models first and then its instanced models.
                for (int i = 0; i < GridPos.Count; i++)
                {
                    if (GridPos[i].Active)
                    {
                        for (int j = 0; j < Sections[GridPos[i].x, GridPos[i].y].LevelModels.Count; j++)
                        {
                            DrawModelFBXLighted(ref Sections[GridPos[i].x, GridPos[i].y].LevelModels[j].Model,
                                ref Sections[GridPos[i].x, GridPos[i].y].LevelModels[j].World, ref Cam, true);
                        }
                        for (int j = 0; j < Sections[GridPos[i].x, GridPos[i].y].ModelList.Count; j++)
                        {
                            Sections[GridPos[i].x, GridPos[i].y].ModelList[j].model.DrawInstances(
                                Sections[GridPos[i].x, GridPos[i].y].ModelList[j].instanceTransforms, 
                                Cam.myView, Cam.myProjection, Cam.myPosition, FogDistance);
                        }
                    }
                }

                
            }

           

        }
        #endregion

        #region Level Building/Design Mode
        /// <summary>
        /// Swaps in a new camera at (100, 0, 100), so the editor camera starts from a fixed spot
        /// whatever camera was in use.
        /// </summary>
        public void InitializeDevMode()
        {
            SinglePlayerCamera = new Camera();
            SinglePlayerCamera.myPosition = new Vector3(100, 0, 100);
        }
        /// <summary>
        /// Draws the editor preview: the model about to be placed, or in delete mode a blinking,
        /// enlarged copy of the selected placement.
        /// </summary>
        public void DrawDevMode(Camera Cam)
        {
            // deleteModeCount decrements on every call. In delete mode it is reset to 10 at 0, so
            // over each 10-call cycle the highlight shows at counts 5 down to 0, which is 6 calls,
            // and hides at counts 9 to 6.
            deleteModeCount--;
            Matrix WorldMatrix;
            Matrix[] instanceTransforms;

            if (DeleteMode)
            {
                if (deleteModeCount <= 5)
                {
                    // deleteModeIndex can equal ModelPositions.Count, since N and M allow that
                    // value. In that case nothing is drawn and no placement is selected.
                    if (deleteModeIndex < ModelPositions.Count)
                    {
                        // The scale is applied before the stored world matrix, so the highlight is
                        // 1.5 times larger in model space around the model's own origin.
                        WorldMatrix = Matrix.CreateScale(1.5f) * ModelPositions[deleteModeIndex].world;
                        ActiveModel = ListOfAllModels[ModelPositions[deleteModeIndex].ModelIndex].model;
                        instanceTransforms = new Matrix[1];
                        instanceTransforms[0] = WorldMatrix;

                        ActiveModel.DrawInstances(instanceTransforms, Cam.myView, Cam.myProjection, Cam.myPosition, FogDistance);
                    }
                }
                if (deleteModeCount <= 0)
                {
                    deleteModeCount = 10;
                }
            }
            else
            {
                // The preview transform applies scale, then a half turn about Y, then the user's
                // rotation, then the move to CurrentModelPos.
                WorldMatrix = Matrix.CreateScale(new Vector3(CurrentModelScale, CurrentModelScale, CurrentModelScale)) * Matrix.CreateRotationY(MathHelper.Pi)
                    * Matrix.CreateFromQuaternion(CurrentModelRotation) * Matrix.CreateTranslation(CurrentModelPos);

                ActiveModel = ListOfAllModels[modelIndex].model;

                instanceTransforms = new Matrix[1];

                instanceTransforms[0] = WorldMatrix;

                ActiveModel.DrawInstances(instanceTransforms, Cam.myView, Cam.myProjection, Cam.myPosition, FogDistance);
            }

        }

        /// <summary>
        /// Runs the editor each call: it moves the free camera, steers and adjusts the placement
        /// cursor, and handles place, delete, undo, select, mode toggle and save. Buttons and keys
        /// act on the press edge by comparing the current and last states.
        /// </summary>
        private void DevModeCamera(Camera Cam)
        {
            // The mouse state is shifted into LMS before MS is refreshed, so comparing MS with LMS
            // detects a fresh click.
            LMS = MS;
            MS = Mouse.GetState();

            MouseState ms = Mouse.GetState();
            Vector2 DeltaMouseLocation = new Vector2(lastMouseLocation.X - ms.X, lastMouseLocation.Y - ms.Y);

            lastMouseLocation = new Vector2(ms.X, ms.Y);

            // The base step is 0.1. Space raises it to 1.0 and right Ctrl lowers it to 0.01, and
            // Ctrl wins when both are held because it is checked last.
            float Speed = 0.1f;

            if (Keyboard.GetState().IsKeyDown(Keys.Space))
                Speed = 1.0f;

            if (Keyboard.GetState().IsKeyDown(Keys.RightControl))
                Speed = 0.01f;

            if (Keyboard.GetState().IsKeyDown(Keys.Q)) Cam.Translate(new Vector3(0, Speed, 0));
            if (Keyboard.GetState().IsKeyDown(Keys.E)) Cam.Translate(new Vector3(0, -Speed, 0));

            if (Keyboard.GetState().IsKeyDown(Keys.A)) Cam.Translate(new Vector3(-Speed, 0, 0));
            if (Keyboard.GetState().IsKeyDown(Keys.D)) Cam.Translate(new Vector3(Speed, 0, 0));

            if (Keyboard.GetState().IsKeyDown(Keys.W)) Cam.Translate(new Vector3(0, 0, -Speed));
            if (Keyboard.GetState().IsKeyDown(Keys.S)) Cam.Translate(new Vector3(0, 0, Speed));

            // The cursor distance follows the scroll wheel's running total. For example, a total
            // of 2000 gives 5 + 2 = 7 units ahead of the camera.
            ModelDistance = 5.0f + (MS.ScrollWheelValue / 1000.0f);

            // The forward vector is taken before this call's mouse yaw is applied, so the cursor
            // uses the heading from the previous call.
            Vector3 CurrentForward = Vector3.Transform(new Vector3(0, 0, -1), Cam.myRotation);
            CurrentForward.Normalize();
            Vector3 LevelForward = CurrentForward;
            LevelForward.Y = 0;
            LevelForward.Normalize();

            Vector3 CurrentLeft = Vector3.Cross(Vector3.Up, LevelForward);
            CurrentLeft.Normalize();

            // Only horizontal mouse motion is used, yawing the camera 0.01 radians per pixel
            // moved.
            Cam.Rotate(new Vector3(0, 1, 0), DeltaMouseLocation.X * 0.01f);
            Cam.Update();

            // Only X and Z follow the point ahead of the camera. Y is left to the Up and Down
            // keys, so the cursor height does not change as the camera moves.
            Vector3 temp = Cam.myPosition + (CurrentForward * ModelDistance);

            CurrentModelPos.X = temp.X;
            CurrentModelPos.Z = temp.Z;

            

            if (KS.IsKeyDown(Keys.Up))
            {
                CurrentModelPos.Y += 0.01f;
            }

            if (KS.IsKeyDown(Keys.Down))
            {
                CurrentModelPos.Y -= 0.01f;
            }

            // Shift keys change scale by 0.0001 per call while held. Left Shift stops at 0.00001,
            // so the scale never reaches zero or goes negative.
            if (KS.IsKeyDown(Keys.RightShift))
            {
                CurrentModelScale += 0.0001f;
            }

            if (KS.IsKeyDown(Keys.LeftShift))
            {
                CurrentModelScale = Math.Max(CurrentModelScale -= 0.0001f, 0.00001f);
            }

            // Left and Right turn the cursor 0.05 radians per call about the downward Y axis, in
            // opposite directions.
            Quaternion addRot;
            if (KS.IsKeyDown(Keys.Left))
            {
                addRot = Quaternion.CreateFromAxisAngle(new Vector3(0, -1, 0), 0.05f);
                CurrentModelRotation *= addRot;
            }

            if (KS.IsKeyDown(Keys.Right))
            {
                addRot = Quaternion.CreateFromAxisAngle(new Vector3(0, -1, 0), -0.05f);
                CurrentModelRotation *= addRot;
            }
            // A left click or a P press either deletes the selected placement in delete mode or
            // places the cursor model.
            if ((MS.LeftButton == ButtonState.Pressed && LMS.LeftButton == ButtonState.Released) ||
                (KS.IsKeyDown(Keys.P) && LKS.IsKeyUp(Keys.P)))
            {
                if (DeleteMode)
                {
                    if (ModelPositions.Count > deleteModeIndex)
                    {
                        // After a removal from the middle, every model's list and array are
                        // rebuilt from ModelPositions, because the removed matrix cannot be
                        // located in its model's list by index alone.
                        ModelPositions.RemoveAt(deleteModeIndex);

                        foreach(ModelandSphere i in ListOfAllModels)
                        {
                            i.instanceTransformsList = new List<Matrix>();
                        }
                        foreach (ModelPosition i in ModelPositions)
                        {
                            ListOfAllModels[i.ModelIndex].instanceTransformsList.Add(i.world);
                        }
                        foreach (ModelandSphere i in ListOfAllModels)
                        {
                            Array.Resize(ref i.instanceTransforms, i.instanceTransformsList.Count);
                            for (int j = 0; j < i.instanceTransformsList.Count; j++)
                            {
                                i.instanceTransforms[j] = i.instanceTransformsList[j];
                            }
                        }
                    }
                }
                else
                {
                    // A placement records position, rotation, scale and model index. Its world
                    // matrix is appended to that model's list, and the array is resized and
                    // refilled so DrawInstances sees the new instance.
                    ModelPosition tempPosition = new ModelPosition(CurrentModelPos, CurrentModelRotation, CurrentModelScale, modelIndex);
                    ModelPositions.Add(tempPosition);

                    ListOfAllModels[tempPosition.ModelIndex].instanceTransformsList.Add(tempPosition.world);

                    Array.Resize(ref ListOfAllModels[tempPosition.ModelIndex].instanceTransforms,
                        ListOfAllModels[tempPosition.ModelIndex].instanceTransformsList.Count);

                    for (int j = 0; j < ListOfAllModels[tempPosition.ModelIndex].instanceTransformsList.Count; j++)
                    {
                        ListOfAllModels[tempPosition.ModelIndex].instanceTransforms[j] =
                            ListOfAllModels[tempPosition.ModelIndex].instanceTransformsList[j];
                    }



                }
            }

            // A right click or a Z press undoes the latest placement. The same full rebuild keeps
            // every model's array matching ModelPositions.
            if ((MS.RightButton == ButtonState.Pressed && LMS.RightButton == ButtonState.Released) ||
                (KS.IsKeyDown(Keys.Z) && LKS.IsKeyUp(Keys.Z)))
            {
                if (ModelPositions.Count > 0)
                {
                    ModelPositions.RemoveAt(ModelPositions.Count - 1);

                    foreach (ModelandSphere i in ListOfAllModels)
                    {
                        i.instanceTransformsList = new List<Matrix>();
                    }
                    foreach (ModelPosition i in ModelPositions)
                    {
                        ListOfAllModels[i.ModelIndex].instanceTransformsList.Add(i.world);
                    }
                    foreach (ModelandSphere i in ListOfAllModels)
                    {
                        Array.Resize(ref i.instanceTransforms, i.instanceTransformsList.Count);
                        for (int j = 0; j < i.instanceTransformsList.Count; j++)
                        {
                            i.instanceTransforms[j] = i.instanceTransformsList[j];
                        }
                    }
                }
            }

            // M steps forward. Normal mode wraps modelIndex through 0 to Count−1. Delete mode lets
            // deleteModeIndex reach ModelPositions.Count and then wraps to 0: with 3 placements, 2
            // goes to 3 and 3 goes to 0.
            if (KS.IsKeyDown(Keys.M) && LKS.IsKeyUp(Keys.M))
            {
                if (!DeleteMode)
                {
                    if (modelIndex < ListOfAllModels.Count - 1)
                    {
                        modelIndex += 1;
                    }
                    else
                    {
                        modelIndex = 0;
                    }
                }
                else
                {
                    if (deleteModeIndex < ModelPositions.Count)
                    {
                        deleteModeIndex += 1;
                    }
                    else
                    {
                        deleteModeIndex = 0;
                    }
                }
            }

            // N steps backward. modelIndex wraps from 0 to the last model, and deleteModeIndex
            // wraps from 0 to ModelPositions.Count, which selects nothing.
            if (KS.IsKeyDown(Keys.N) && LKS.IsKeyUp(Keys.N))
            {
                if (!DeleteMode)
                {
                    if (modelIndex > 0)
                    {
                        modelIndex -= 1;
                    }
                    else
                    {
                        modelIndex = ListOfAllModels.Count - 1;
                    }
                }
                else
                {
                    if (deleteModeIndex > 0)
                    {
                        deleteModeIndex -= 1;
                    }
                    else
                    {
                        deleteModeIndex = ModelPositions.Count;
                    }
                }
            }

            // L toggles between placing and deleting. The selection indices keep their values
            // across the switch.
            if (KS.IsKeyDown(Keys.L) && LKS.IsKeyUp(Keys.L))
            {
                if (DeleteMode)
                {
                    DeleteMode = false;
                }
                else
                {
                    DeleteMode = true;
                }
            }

            // T saves every placement made so far.
            if (KS.IsKeyDown(Keys.T) && LKS.IsKeyUp(Keys.T))
            {
                WriteToTextFile();
            }
            // The player's position and desired position are pinned to the camera on every call.
            Player.Position = Cam.myPosition;
            Player.DesiredPosition = Cam.myPosition;

        }

        /// <summary>
        /// Writes one line per placement, in ModelPositions order, to FilePath under the title
        /// location.
        /// </summary>
        void WriteToTextFile()
        {

            string pathString = Path.Combine(StorageContainer.TitleLocation, FilePath);

            // This StreamWriter constructor overwrites any existing file at the path instead of
            // appending to it.
            StreamWriter writer = new StreamWriter(pathString);

            foreach (ModelPosition i in ModelPositions)
            {
                // Each line has nine comma-separated fields: position X,Y,Z, then rotation W,X,Y,Z
                // (W comes first), then scale, then the model index, in the invariant culture. A
                // reader must use the same order.
                writer.WriteLine((i.Position.X).ToString(CultureInfo.InvariantCulture) + "," + (i.Position.Y).ToString(CultureInfo.InvariantCulture) + "," + (i.Position.Z).ToString(CultureInfo.InvariantCulture) + "," +
                (i.rotation.W).ToString(CultureInfo.InvariantCulture) + "," + (i.rotation.X).ToString(CultureInfo.InvariantCulture) + "," + (i.rotation.Y).ToString(CultureInfo.InvariantCulture) + "," + (i.rotation.Z).ToString(CultureInfo.InvariantCulture) + "," +
                    (i.scale).ToString(CultureInfo.InvariantCulture) + "," + (i.ModelIndex).ToString(CultureInfo.InvariantCulture));

            }
            // Closing flushes the buffered lines. Until then, the file on disk may be incomplete.
            writer.Close();
        }
        #endregion
    }
}
