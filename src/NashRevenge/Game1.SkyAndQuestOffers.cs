/*
 * Renders an animated cloud texture and the sky dome that samples it, switches fog, sky, lens
 * flare, precipitation and music for a chosen weather, and runs quest offers from approaching a
 * quest sphere to spawning that quest's ships, pickups, turrets and spawn points.
 * GeneratePerlinNoise draws into cloudsRenderTarget and hands it to cloudMap, which DrawSkyDome
 * binds as the texture of every sky mesh effect. UpdateQuestSpheres is the per-frame entry: an A
 * press near a sphere records its quest and list index, and UpdateQuestOption, which runs only
 * while OkUpdateQuestOption is set, accepts that offer through ActivateQuest, removes the sphere
 * and autosaves. ActivateQuest appends a Quest record, adds entities to the shared EnemyShips,
 * RumBottles, SpawnSpheres and Turrets lists, and starts the large banner that
 * UpdateLargeTextOverlay counts down.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using GT2FlightSim;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Draws two triangles from fullScreenVertices with the PerlinNoise technique into
        /// cloudsRenderTarget, with cloudStaticMap as the source texture; xTime is the time
        /// argument divided by 1800, so a time of 900 gives 0.5.
        /// </summary>
        private void GeneratePerlinNoise(float time)
        {
            GraphicsDevice.SetRenderTarget(cloudsRenderTarget);
            // Colour and depth are both cleared, the colour to white and the depth to 1.0.
            GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.White, 1.0f, 0);
            SeriesEffects.CurrentTechnique = SeriesEffects.Techniques["PerlinNoise"];
            SeriesEffects.Parameters["xTexture"].SetValue(cloudStaticMap);
            SeriesEffects.Parameters["xOvercast"].SetValue(1.1f);
            SeriesEffects.Parameters["xTime"].SetValue(time / 1800); // Speed of Weather adjust here
            foreach (EffectPass pass in SeriesEffects.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleStrip, fullScreenVertices, 0, 2);
            }
            // The back buffer has to be restored before the target is used as a texture, because the
            // texture is read once it is unbound.
            GraphicsDevice.SetRenderTarget(null);
            // cloudMap now refers to the render target object itself, so each later call redraws
            // the texture that DrawSkyDome samples.
            cloudMap = cloudsRenderTarget;
        }

        /// <summary>
        /// Draws skyDome centred on SinglePlayerCamera's position, using the view and projection of
        /// the Cam argument, and textures it with whatever cloudMap holds at the time of the call.
        /// </summary>
        private void DrawSkyDome(Camera Cam)
        {
            // DepthRead tests against the depth buffer without writing to it, so geometry drawn
            // after the dome is not hidden behind it; the state is put back to Default at the end
            // of the method.
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            Matrix[] Transforms = new Matrix[skyDome.Bones.Count];
            skyDome.CopyAbsoluteBoneTransformsTo(Transforms);
            // Row-vector order: the dome is lowered 0.3 model units, then scaled by 100 (making
            // the drop 30 world units), then moved to the camera, so it travels with the player.
            Matrix Trans = Matrix.CreateTranslation(0, -0.3f, 0) * Matrix.CreateScale(100) * Matrix.CreateTranslation(SinglePlayerCamera.myPosition);
            foreach (ModelMesh Mesh in skyDome.Meshes)
            {
                foreach (Effect Effect in Mesh.Effects)
                {
                    // The world matrix combines the mesh's bone transform with the dome placement
                    // and is set on every effect of the mesh before Mesh.Draw runs.
                    Matrix World = Transforms[Mesh.ParentBone.Index] * Trans;
                    Effect.CurrentTechnique = Effect.Techniques["SkyDome"];
                    Effect.Parameters["xWorld"].SetValue(World);
                    Effect.Parameters["xView"].SetValue(Cam.myView);
                    Effect.Parameters["xProjection"].SetValue(Cam.myProjection);
                    Effect.Parameters["xTexture"].SetValue(cloudMap);
                }
                Mesh.Draw();
            }

            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        /// <summary>
        /// Shows the banner for 400 updates, taking its text from the entry in Quests whose Name
        /// matches; passing Start as false adds " Completed" to the subtitle. Without a match the
        /// previous BigText and BigSubText stay in place, and with several matches the last one
        /// wins because the loop does not stop early.
        /// </summary>
        private void ActivateLargeTextOverlay(QuestNames Name, bool Start)
        {
            ShowLargeOverlayText = true;
            LargeTextOverlayCount = 400;
            for (int Q = 0; Q < Quests.Count; Q++)
            {
                if (Quests[Q].Name == Name)
                {
                    BigText = Quests[Q].BigName;
                    BigSubText = Quests[Q].BigSubName;
                    if (Start == false)
                    {
                        BigSubText += " Completed";
                    }
                }
            }
        }

        /// <summary>
        /// The counter falls by one per call, and the flag is cleared only once it drops below
        /// zero: starting from 400 it reaches 0 after 400 calls, and the 401st call brings it to -1
        /// and hides the banner.
        /// </summary>
        private void UpdateLargeTextOverlay()
        {
            LargeTextOverlayCount--;
            if (LargeTextOverlayCount < 0)
            {
                ShowLargeOverlayText = false;
            }
        }

        /// <summary>
        /// Each case sets the fog distance (Sunny 120, Foggy 20, Stormy 80, Snowy 50), the particle
        /// flags, the sky environment, the lens flare and ActiveSong. Only Stormy picks
        /// StormBackground, and only Snowy builds the Polar climate. A value with no case changes
        /// only CurrentWeather and replays the previous ActiveSong.
        /// </summary>
        private void ChangeWeather(WeatherState InState)
        {
            CurrentWeather = InState;
            switch(InState)
            {
                case WeatherState.Sunny:
                    ChangeFogDistance(120f);
                    Weather.Active = false;
                    Weather.Snowing = false;
                    skyBox.environ = SunnyWeather;
                    // UpdateShader is called after environ is assigned in every case, so the sky
                    // shader is refreshed with the new environment.
                    skyBox.UpdateShader();
                    lensFlare.Enabled = true;
                    lensFlare.Visible = true;
                    ActiveSong = BackgroundNoise;                    
                    Weather.BuildWeather(WeatherDemo.Climate.Tropical);
                    break;
                case WeatherState.Foggy:
                    ChangeFogDistance(20f);
                    Weather.Active = false;
                    Weather.Snowing = false;
                    skyBox.environ = FoggyWeather;
                    skyBox.UpdateShader();
                    lensFlare.Enabled = false;
                    lensFlare.Visible = false;
                    ActiveSong = BackgroundNoise;
                    Weather.BuildWeather(WeatherDemo.Climate.Tropical);
                    break;
                case WeatherState.Stormy:
                    ChangeFogDistance(80f);
                    Weather.Active = true;
                    Weather.Snowing = false;
                    skyBox.environ = CloudyWeather;
                    skyBox.UpdateShader();
                    lensFlare.Enabled = false;
                    lensFlare.Visible = false;
                    Weather.BuildWeather(WeatherDemo.Climate.Tropical);
                    ActiveSong = StormBackground;
                    break;
                case WeatherState.Snowy:
                    ChangeFogDistance(50f);
                    Weather.Active = true;
                    Weather.Snowing = true;
                    Weather.BuildWeather(WeatherDemo.Climate.Polar);
                    skyBox.environ = CloudyWeather;
                    skyBox.UpdateShader();
                    lensFlare.Enabled = false;
                    lensFlare.Visible = false;
                    ActiveSong = BackgroundNoise;
                    break;
            }
            // Stop comes before Play, so the music restarts from the beginning even when the song
            // is unchanged; nothing is played during the intro or in BorderPirateMode.
            if (CurrentGameState != GameState.Intro && !BorderPirateMode)
            {
                MediaPlayer.Stop();
                MediaPlayer.Play(ActiveSong);
            }
        }

        /// <summary>
        /// Accepts the pending offer on A (gamepad through CheckInput, or keyboard A) and declines
        /// it on gamepad B only; both branches can run in the same frame. Accepting activates the
        /// quest stored in QuestOptionName and clears OkUpdateQuestOption, so this method is no
        /// longer called from UpdateQuestSpheres.
        /// </summary>
        public void UpdateQuestOption()
        {
            if (CheckInput(Buttons.A, Player) || Keyboard.GetState().IsKeyDown(Keys.A) == true)
            {
                ActivateQuest(QuestOptionName);
                GuyTalking = 0;
                AllowQuestOption = false;
                SubtitlesDone = true;
                OkUpdateQuestOption = false;
                HUDTransition.Activate();
                RemovingQuestSpheres = true;
                // QuestSphereIndex was recorded by UpdateQuestSpheres and must still point at the
                // same sphere; removing it shifts every later sphere down by one index.
                QuestSpheres.RemoveAt(QuestSphereIndex);
                RemovingQuestSpheres = false;
                // Restores the HUD image saved in LastHUDCompSourceRect when the sphere was first
                // contacted.
                HUDCompSourceRect = new Rectangle(LastHUDCompSourceRect.X, LastHUDCompSourceRect.Y, LastHUDCompSourceRect.Width, LastHUDCompSourceRect.Height);
                HUDCompActive = false;
                // The autosave runs after the quest's entities have been added by ActivateQuest.
                Autosave(true);
            }
            if (CheckInput(Buttons.B, Player))
            {
                ResetHUDComputer();
            }
        }

        /// <summary>
        /// Runs any pending accept or decline, clears NonStaticSprites, then sorts every sphere
        /// into a distance band: under 15 opens or advances the offer, over 15 up to 75 withdraws
        /// an unanswered prompt, and over 75 withdraws any contact. A distance of exactly 15
        /// matches no band, so nothing happens for that sphere in that frame.
        /// </summary>
        public void UpdateQuestSpheres()
        {
            // Because the offer is handled first, an accepted sphere is already gone from
            // QuestSpheres before the loop reads the list.
            if (OkUpdateQuestOption) { UpdateQuestOption(); }
            NonStaticSprites.Clear();
            for (int Q = 0; Q < QuestSpheres.Count; Q++)
            {
                float Distance = Vector3.Distance(Player.Position, QuestSpheres[Q].Position);
                // A W1Boss sphere counts as in range at any distance, so its prompt can appear
                // anywhere on the map.
                if (Distance < 15 || QuestSpheres[Q].QuestName == QuestNames.W1Boss)
                {
                    if (!HUDCompActive)
                    {
                        ShowHUDComputer = true;
                        // FirstContact makes this setup run once per approach: the current HUD
                        // image is saved in LastHUDCompSourceRect before it is swapped for the 200
                        // by 150 region at (0, 175), and the flag stays false until an outer band
                        // resets it.
                        if (QuestSpheres[Q].FirstContact)
                        {
                            NoSubTitles = true;
                            QuestSpheres[Q].FirstContact = false;
                            AllowQuestOption = true;
                            HUDBorderPos = HUDCompStart;
                            HUDFinalBorderPos = HUDCompEnd;
                            HUDTransition.Activate();
                            HUDBorderFlashActive = true;
                            LastHUDCompSourceRect = new Rectangle(HUDCompSourceRect.X, HUDCompSourceRect.Y, HUDCompSourceRect.Width, HUDCompSourceRect.Height);
                            HUDCompSourceRect = new Rectangle(0, 175, 200, 150);
                            ActivateQuestPressXShowing = true;
                        }
                        if (OkUpdateQuestOption == false)
                        {
                            // On A, the sphere's quest and index are stored for UpdateQuestOption,
                            // the portrait comes from QuestGuyTalking and subtitles start. Setting
                            // HUDCompActive then skips this whole block on later frames.
                            if (CheckInput(Buttons.A, Player) || Keyboard.GetState().IsKeyDown(Keys.A) == true)
                            {
                                ActivateQuestPressXShowing = false;
                                QuestOptionName = QuestSpheres[Q].QuestName;
                                QuestSphereIndex = Q;
                                HUDTransition.Activate();
                                HUDCompSourceRect = QuestGuyTalking(QuestSpheres[Q].QuestName, true);
                                HUDBorderFlashActive = false;
                                ActivateSubtitles();
                                HUDCompActive = true;
                            }
                        }
                    }
                }
                else if (Distance > 15 && Distance <= 75)
                {
                    // In the middle band the offer is withdrawn only while the press-A prompt is
                    // still showing; after A has been pressed that flag is false, so backing off
                    // this far keeps the conversation open.
                    if (QuestSpheres[Q].FirstContact == false && ActivateQuestPressXShowing)
                    {
                        StopShowingHUDComp = true;
                        HUDFinalBorderPos = HUDCompStart;
                        HUDTransition.Activate();
                        HUDCompSourceRect = new Rectangle(LastHUDCompSourceRect.X, LastHUDCompSourceRect.Y, LastHUDCompSourceRect.Width, LastHUDCompSourceRect.Height);
                        HUDBorderFlashActive = false;
                        AllowQuestOption = false;
                        SubtitlesDone = true;
                        QuestSpheres[Q].FirstContact = true;
                        OkUpdateQuestOption = false;
                        HUDCompActive = false;
                    }
                }
                else if (Distance > 75)
                {
                    // Beyond 75 any contacted sphere is withdrawn, even after A was pressed, and
                    // FirstContact is set back to true so that coming near again reopens the
                    // prompt.
                    if (QuestSpheres[Q].FirstContact == false)
                    {
                        StopShowingHUDComp = true;
                        HUDFinalBorderPos = HUDCompStart;
                        HUDTransition.Activate();
                        HUDCompSourceRect = new Rectangle(LastHUDCompSourceRect.X, LastHUDCompSourceRect.Y, LastHUDCompSourceRect.Width, LastHUDCompSourceRect.Height);
                        HUDBorderFlashActive = false;
                        AllowQuestOption = false;
                        SubtitlesDone = true;
                        QuestSpheres[Q].FirstContact = true;
                        OkUpdateQuestOption = false;
                        HUDCompActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Plays the activation sound, resets the flare timer, builds the named quest, then shows
        /// its start banner. A name with no case adds nothing, and the banner then shows whichever
        /// Quest entry matches, or the old text if none does.
        /// </summary>
        public void ActivateQuest(QuestNames Name)
        {
            QuestActivated.Play(SitEffectVol, GlobalPitch, 0.0f);
            ResetFlareTimer();
            switch (Name)
            {
                case QuestNames.W0Chase:
                    JennaScream.Play(JennaIntroVolume, 0.0f, 0f);
                    Quests.Add(new Quest(QuestNames.W0Chase));
                    Vector3 FlameFight = new Vector3();
                    bool VFound = false;
                    float reach = 1;
                    // Random offsets of 10 to 39 on x and z (Next excludes its upper bound) are
                    // retried until the point lies below terrainHeight. Each miss draws the spot
                    // nearer the player, who is on the water, so land there cannot hold it for ever.
                    while (!VFound)
                    {
                        // Offsets are positive on both x and z, so the spot always lies on the +x,
                        // +z side of the player. After 10 misses reach is 0.95^10, about 0.6,
                        // shrinking offsets of 10 to 39 to about 6 to 23.
                        FlameFight = Player.Position + new Vector3(RandWake.Next(10, 40), 0, RandWake.Next(10, 40)) * reach;
                        if (GetAccurateHeight(ref FlameFight) < terrainHeight)
                        {
                            VFound = true;
                        }
                        reach *= 0.95f;
                    }
                    // All three grunts start at the same spot found above and get identical speed,
                    // turn and fire settings.
                    EnemyShips.Add(new EnemyShip(FlameFight, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].fireCountValue = 100000;
                    EnemyShips[EnemyShips.Count - 1].MaxSpeed = .1f;
                    EnemyShips[EnemyShips.Count - 1].turnSpeed = .04f;
                    EnemyShips.Add(new EnemyShip(FlameFight, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].fireCountValue = 100000;
                    EnemyShips[EnemyShips.Count - 1].turnSpeed = .04f;
                    EnemyShips[EnemyShips.Count - 1].MaxSpeed = .1f;                    
                    EnemyShips.Add(new EnemyShip(FlameFight, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].turnSpeed = .04f;
                    EnemyShips[EnemyShips.Count - 1].fireCountValue = 100000;
                    EnemyShips[EnemyShips.Count - 1].MaxSpeed = .1f;
                    break;

                case QuestNames.W1FindRum:
                    Quests.Add(new Quest(QuestNames.W1FindRum));
                    // A fresh list replaces any earlier bottles, so bottles left from a previous
                    // run of this quest are dropped.
                    RumBottles = new List<RumBottle>();
                    RumBottles.Add(new RumBottle(new Vector3(277, 0, 171)));
                    RumBottles.Add(new RumBottle(new Vector3(297, 0, 111)));
                    RumBottles.Add(new RumBottle(new Vector3(117, 0, 101)));
                    RumBottles.Add(new RumBottle(new Vector3(47, 0, 261)));
                    RumBottles.Add(new RumBottle(new Vector3(267, 0, 241)));
                    RumBottles.Add(new RumBottle(new Vector3(127, 0, 311)));
                    // FindNextRumBottle is called with the index of every W1FindRum entry in
                    // Quests, which includes an older entry if the quest was added before.
                    for (int Q = 0; Q < Quests.Count; Q++)
                    {
                        if (Quests[Q].Name == QuestNames.W1FindRum)
                        {
                            FindNextRumBottle(Q);
                        }
                    }

                    SpawnSpheres.Add(new SpawnSphere(new Vector3(95, 0, 113), SpawnSphereType.Grunt3, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(305, 0, 83), SpawnSphereType.Grunt3M, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(305, 0, 156), SpawnSphereType.Grunt3, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(95, 0, 272), SpawnSphereType.Grunt3T, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(235, 0, 253), SpawnSphereType.Grunt3M, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(355, 0, 253), SpawnSphereType.Grunt3K, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(105, 0, 383), SpawnSphereType.Grunt3, 1));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(285, 0, 383), SpawnSphereType.Grunt3, 1));
                    break;
                case QuestNames.W1PirateRaid:
                    Quests.Add(new Quest(QuestNames.W1PirateRaid));
                    Vector3 TempPos = new Vector3(207, 0, 337);
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Kamikaze, 0, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                    // Counter2 takes the size of the whole EnemyShips list, including ships still
                    // alive from earlier quests, not only the eight added here; with 3 ships
                    // already present it becomes 11.
                    Quests[Quests.Count - 1].Counter2 = EnemyShips.Count;
                    // Every raid ship starts at TempPos, so the arrow points at that spawn point
                    // as it is at this moment.
                    ArrowTarget = EnemyShips[EnemyShips.Count - 1].Position;
                    break;
                case QuestNames.W1PirateCove:
                    Quests.Add(new Quest(QuestNames.W1PirateCove));
                    //Add pirates to north west cave!
                    TempPos = new Vector3(381, 0, 63);
                    // Three cannon grunts at the first point, two frigates at the second and three
                    // ships at the third, each switched to Waypoint state right after creation,
                    // followed by five turrets.
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    TempPos = new Vector3(417, 0, 53);
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Torpedo, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    TempPos = new Vector3(447, 0, 71);
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Torpedo, 0, EnemyShip.QuestName.W1KillPirates, GlobalDifficulty));
                    EnemyShips[EnemyShips.Count - 1].State = EnemyShip.EnemyState.Waypoint;
                    Turrets.Add(new Turret(new Vector3(375, 0, 55), Turret.TurretType.cannon));
                    Turrets.Add(new Turret(new Vector3(395, 0, 84), Turret.TurretType.missile));
                    Turrets.Add(new Turret(new Vector3(401, 0, 48), Turret.TurretType.cannon));
                    Turrets.Add(new Turret(new Vector3(410, 0, 68), Turret.TurretType.missile));
                    Turrets.Add(new Turret(new Vector3(441, 0, 49), Turret.TurretType.cannon));

                    break;
                case QuestNames.W1Kill20Pirates:
                    Quests.Add(new Quest(QuestNames.W1Kill20Pirates));
                    // The kill counter starts from 0 for the nine spawn spheres below.
                    Quests[Quests.Count - 1].Counter1 = 0;
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(425, 0, 170), SpawnSphereType.Grunt3, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(335, 0, 100), SpawnSphereType.Grunt3M, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(235, 0, 90), SpawnSphereType.Grunt3, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(155, 0, 140), SpawnSphereType.Grunt3T, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(105, 0, 210), SpawnSphereType.Grunt3M, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(165, 0, 320), SpawnSphereType.Grunt3K, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(225, 0, 350), SpawnSphereType.Grunt3, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(355, 0, 390), SpawnSphereType.Grunt3, 2));
                    SpawnSpheres.Add(new SpawnSphere(new Vector3(385, 0, 310), SpawnSphereType.Grunt3, 2));

                    break;
                case QuestNames.W1FindSon:
                    Quests.Add(new Quest(QuestNames.W1FindSon));
                    TempPos = new Vector3(407, 0, 341);
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Torpedo, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    // Only this missile frigate carries the W1FindSon quest tag; the other seven
                    // ships use the constructor without one.
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1FindSon, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Kamikaze, 0, GlobalDifficulty));
                    // As with the raid, Counter2 counts every ship in the list, not just the eight
                    // added here.
                    Quests[Quests.Count - 1].Counter2 = EnemyShips.Count;
                    break;
                case QuestNames.W1Boss:
                    Quests.Add(new Quest(QuestNames.W1Boss));
                    Quests[Quests.Count - 1].Counter1 = 0;
                    TempPos = new Vector3(180, 0, 280);
                    // One boss ship tagged W1Boss is added first, followed by eleven untagged
                    // escorts, all at TempPos.
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Boss, EnemyShip.WeaponType.Missile, 0, EnemyShip.QuestName.W1Boss, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Deployer, EnemyShip.WeaponType.Torpedo, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Deployer, EnemyShip.WeaponType.Torpedo, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Deployer, EnemyShip.WeaponType.Missile, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Deployer, EnemyShip.WeaponType.Missile, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Kamikaze, 0, GlobalDifficulty));
                    EnemyShips.Add(new EnemyShip(TempPos, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0, GlobalDifficulty));
                    Quests[Quests.Count - 1].Counter2 = EnemyShips.Count;    
                    break;
            }
            // The banner is started after the Quest entry has been added, so its lookup finds the
            // new quest, and Start is true so no " Completed" suffix is added.
            ActivateLargeTextOverlay(Name, true);
        }
    }
}
