/*
 * Drives the game's illustrated cutscenes, along with turrets and scattered billboard scenery kept
 * in the same partial class. LoadCutscene fills Cutscenes with panels, each a 1280x800 region of
 * one large ActiveScene texture with a queue of timed voice lines, and sets CutSceneFirstRun.
 * After that, UpdateCutscene runs each frame: it counts down lines, pans between panels and hands
 * off to GoToNextScene, while DrawCutscene renders the current view. Turrets near the player aim
 * and fire through shared shot, missile and torpedo helpers. Billboard positions are generated per
 * cell of an 8x8 grid, turned into vertex buffers and drawn for active cells.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;

namespace NashRevenge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Game
    {
        /// <summary>
        /// Updates the current cutscene
        /// </summary>
        private void UpdateCutscene()
        {
            // The first update after LoadCutscene resets the pan and scene index, starts the first
            // panel's voice line and silences gameplay audio. Clearing the flag afterwards keeps
            // this reset from running again.
            if (CutSceneFirstRun == true)
            {
                CurrentCutscenePosition = Vector2.Zero;
                CutSceneDrawPosition = Vector2.Zero;
                CutSceneTransferAmount = 0.0f;
                cutsceneIndex = 0;

                // A line index of -1 marks a silent pause; any other value indexes CutSceneFX, the
                // list LoadCutscene fills alongside the panels.
                if (Cutscenes[cutsceneIndex].LineIndexs[0].LineIndex != -1)
                {
                    CutSceneSoundInstance = CutSceneFX[Cutscenes[cutsceneIndex].LineIndexs[0].LineIndex].CreateInstance();
                    CutSceneSoundInstance.Play();
                }

                // The attack theme is stopped outright, while the boat engine and each enemy boat
                // sound are only paused, and those enemy instances are marked as not in use.
                AttackThemeInstance.Stop();
                BoatEngineInstance.Pause();
                    for (int c = 0; c < EnemyBoatSoundInstances.Count; c++)
                    {
                        EnemyBoatSoundInstances[c].InUse = false;
                        EnemyBoatSoundInstances[c].Instance.Pause();
                    }

                CutSceneFirstRun = false;
            }

            // The background scroll advances on every update, whatever state the panel is in.
            UpdateCSMoving();
            // Only the head of the current panel's line queue counts down. The switch happens when
            // the count drops below zero, not at zero, so a count of 100 lasts 101 updates.
            Cutscenes[cutsceneIndex].LineIndexs[0].TimeTillNext--;
            if (Cutscenes[cutsceneIndex].LineIndexs[0].TimeTillNext < 0)
            {
                // The queue is consumed in place, so a panel cannot replay unless LoadCutscene
                // rebuilds its list. The last entry is never removed: its count keeps falling
                // below zero, so GoToNextScene is reached on every following update.
                if (Cutscenes[cutsceneIndex].LineIndexs.Count > 1)
                {
                    Cutscenes[cutsceneIndex].LineIndexs.RemoveAt(0);

                    // The new head's sound gets its own instance and replaces the reference in
                    // CutSceneSoundInstance, which the skip input uses to stop the voice.
                    if (Cutscenes[cutsceneIndex].LineIndexs[0].LineIndex != -1)
                    {
                        CutSceneSoundInstance = CutSceneFX[Cutscenes[cutsceneIndex].LineIndexs[0].LineIndex].CreateInstance();
                        CutSceneSoundInstance.Play();
                    }
                }
                else
                {
                    GoToNextScene();
                }
            }

            LCSKS = CSKS;
            CSKS = Keyboard.GetState();

            if ((CSKS.IsKeyDown(Keys.I) && LCSKS.IsKeyUp(Keys.I)) || CheckInput(Buttons.Start, Player))
            {
                // The voice is stopped before skipping so a line does not run on over the next
                // panel. The null check covers the case where no instance has been created yet.
                if(CutSceneSoundInstance != null)
                {
                    if (!CutSceneSoundInstance.IsDisposed)
                    {
                        CutSceneSoundInstance.Stop();
                    }
                }
                
                GoToNextScene();
            }

            // Guards the indexing below. The pan adds 0.01 per update, so moving between panels
            // takes about 100 updates. Once the amount reaches 1, the view snaps exactly to the
            // panel position, the equality DrawCutscene waits for before showing the Skip prompt.
            if (cutsceneIndex < Cutscenes.Count)
            {
                if (CutSceneTransferAmount < 1.0f)
                {
                    CutSceneTransferAmount += 0.01f;
                    // Example: panning from (0,0) to (1280,0), an amount of 0.25 gives a draw
                    // position of (320,0).
                    CutSceneDrawPosition = Vector2.Lerp(CurrentCutscenePosition, Cutscenes[cutsceneIndex].Position, CutSceneTransferAmount);
                }
                else
                {
                    CutSceneDrawPosition = Cutscenes[cutsceneIndex].Position;
                }
            }
        }

        /// <summary>
        /// Goes to next cutscene and if there are no cutscenes left then it checks out where to go to next
        /// </summary>
        private void GoToNextScene()
        {
            // Moving on starts a new pan from the panel just left, with the amount reset to zero.
            if (cutsceneIndex < Cutscenes.Count - 1)
            {
                CurrentCutscenePosition = Cutscenes[cutsceneIndex].Position;
                CutSceneDrawPosition = CurrentCutscenePosition;
                CutSceneTransferAmount = 0.0f;
                cutsceneIndex++;
                if (Cutscenes[cutsceneIndex].LineIndexs[0].LineIndex != -1)
                {
                    // This first line is played through SoundEffect.Play with no instance kept, so
                    // CutSceneSoundInstance still holds its earlier reference.
                    CutSceneFX[Cutscenes[cutsceneIndex].LineIndexs[0].LineIndex].Play();
                }
            }
            else
            {//once end of cutscene is reached return to correct game state
                // Reached once the final panel's last line runs out or is skipped. UpdateCutscene
                // keeps calling this on later updates, so the TransitionActive check keeps the
                // ending from starting a second transition.
                if (!TransitionActive)
                {
                    // Master numbers 0 and 1 return to play through a transition; 2 returns to the
                    // main menu and resets the menu selection and several player fields.
                    switch (CutSceneMasterNumber)
                    {
                        //must complete
                        case 0:
                            if (CutSceneSoundInstance != null)
                            {
                                if (!CutSceneSoundInstance.IsDisposed)
                                {
                                    CutSceneSoundInstance.Stop();
                                }
                            }
                            ActivateTransition(GameSubState.Playing);
                            break;
                        case 1:
                            if (CutSceneSoundInstance != null)
                            {
                                if (!CutSceneSoundInstance.IsDisposed)
                                {
                                    CutSceneSoundInstance.Stop();
                                }
                            }
                            ActivateTransition(GameSubState.Playing);

                            break;
                        //not necisarrily canon but good for testing
                        case 2:

                            if (CutSceneSoundInstance != null)
                            {
                                if (!CutSceneSoundInstance.IsDisposed)
                                {
                                    CutSceneSoundInstance.Stop();
                                }
                            }

                            ActivateTransition(GameState.Menu);
                            MainMenuFirstRun = true;
                            CurrentMainMenuState = MainMenuState.Main;
                            MenuSelectedIndex = 0;

                            // Health ends one below MaxHealth, and boost count, roll flags and
                            // controller vibration are cleared.
                            Player.BoostCount = 0;

                            Player.health = Player.MaxHealth - 1.0f;
                            Player.RollingLeft = false;
                            Player.RollingRight = false;
                            ResetVibration();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Loads the next level of cutscene
        /// </summary>
        private void LoadCutscene()
        {
            // Both content managers are emptied first. The cutscene's song, panel texture and
            // voice clips are then loaded into IntroContent, so the next call here frees them.
            levelContent.Unload();
            IntroContent.Unload();

            // The border comes from the main Content manager, which is not unloaded here, so it is
            // loaded only once and the flag records that.
            if (CSBorderAndMaskLoaded == false)
            {
                CutsceneBorder = Content.Load<Texture2D>("Content/Textures/Cutscenes/CutsceneBackground");
                CSBorderAndMaskLoaded = true;
            }


            // Each case builds its own panel list. Panel positions step through a grid of 1280x800
            // regions of one texture, matching the source rectangle DrawCutscene uses; for
            // example, (1280, 800) is the right-hand panel of the second row.
            switch (CutSceneMasterNumber)
            {
                //must complete
                case 0:
                    cutsceneIndex = 0;
                    CutSceneSong = IntroContent.Load<Song>("Content/Sounds/Songs/Explore Theme");

                    Cutscenes.Clear();

                    CutSceneFX.Clear();

                    // The same temporary list is refilled for each panel, so each Cutscene gets a
                    // copy. Passing the list itself would leave every panel sharing one list that
                    // the next Clear empties.
                    List<LineIndexAndTime> lines = new List<LineIndexAndTime>();

                    // Each panel opens with a silent pause (-1). The other line indices here, 0 to
                    // 3, line up with the four voice clips added to CutSceneFX below.
                    lines.Add(new LineIndexAndTime(100, -1));

                    lines.Add(new LineIndexAndTime(300, 0));
                    lines.Add(new LineIndexAndTime(100, 1));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 0.0f), new List<LineIndexAndTime>(lines)));

                    lines.Clear();
                    lines.Add(new LineIndexAndTime(200, -1));
                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 0.0f), new List<LineIndexAndTime>(lines)));


                    lines.Clear();
                    lines.Add(new LineIndexAndTime(100, -1));
                    lines.Add(new LineIndexAndTime(150, 2));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 800.0f), new List<LineIndexAndTime>(lines)));


                    lines.Clear();
                    lines.Add(new LineIndexAndTime(100, -1));
                    lines.Add(new LineIndexAndTime(250, 3));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 800.0f), new List<LineIndexAndTime>(lines)));

                    lines.Clear();

                    // DesiredCutScene is built from the emptied list, so it starts with no lines.
                    DesiredCutScene = new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 0.0f), new List<LineIndexAndTime>(lines));
                    ActiveScene = IntroContent.Load<Texture2D>("Content/Textures/Cutscenes/CS1");

                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1AA1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1AA2"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1AC1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1AC2"));
                    
                    break;
                case 1:
                    cutsceneIndex = 1;

                    CutSceneSong = IntroContent.Load<Song>("Content/Sounds/Songs/Explore Theme");

                    Cutscenes.Clear();
                    CutSceneFX.Clear();
                    // Six panels follow. Their line indices 0 to 8 line up in order with the nine
                    // clips added to CutSceneFX below.
                    List<LineIndexAndTime> contents = new List<LineIndexAndTime>();
                        
                    contents.Add(new LineIndexAndTime(200, -1));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 0.0f), new List<LineIndexAndTime>(contents)));
                    contents.Clear();

                    contents.Add(new LineIndexAndTime(100, -1));
                    contents.Add(new LineIndexAndTime(50, 0));
                    contents.Add(new LineIndexAndTime(100, 1));
                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 0.0f), new List<LineIndexAndTime>(contents)));
                    contents.Clear();

                    contents.Add(new LineIndexAndTime(100, -1));
                    contents.Add(new LineIndexAndTime(150, 2));
                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 800.0f), new List<LineIndexAndTime>(contents)));
                    contents.Clear();

                    contents.Add(new LineIndexAndTime(100, -1));
                    contents.Add(new LineIndexAndTime(100, 3));
                    contents.Add(new LineIndexAndTime(300, 4));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 800.0f), new List<LineIndexAndTime>(contents)));
                    contents.Clear();

                    contents.Add(new LineIndexAndTime(100, -1));
                    contents.Add(new LineIndexAndTime(200, 5));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 1600.0f), new List<LineIndexAndTime>(contents)));
                    contents.Clear();

                    contents.Add(new LineIndexAndTime(100, -1));
                    contents.Add(new LineIndexAndTime(250, 6));
                    contents.Add(new LineIndexAndTime(200, 7));
                    contents.Add(new LineIndexAndTime(450, 8));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 1600.0f), new List<LineIndexAndTime>(contents)));
                    contents.Clear();

                    DesiredCutScene = new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 0.0f), new List<LineIndexAndTime>(contents));
                    

                    ActiveScene = IntroContent.Load<Texture2D>("Content/Textures/Cutscenes/CS1B");

                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BB1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BC1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BC2"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/TimbersGunFire"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BD1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BE1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BF1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BF2"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1BF3"));

                    break;
                //not necisarrily canon but good for testing
                case 2:
                    cutsceneIndex = 0;
                    CutSceneSong = IntroContent.Load<Song>("Content/Sounds/Songs/Explore Theme");

                    Cutscenes.Clear();
                    CutSceneFX.Clear();

                    // The variable lines was declared in case 0. A switch shares one scope across
                    // its sections, so this case must assign it a new list before use.
                    lines = new List<LineIndexAndTime>();

                    lines.Add(new LineIndexAndTime(100, -1));

                    lines.Add(new LineIndexAndTime(300, 0));
                    lines.Add(new LineIndexAndTime(200, 1));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 0.0f), new List<LineIndexAndTime>(lines)));
                    lines.Clear();

                    lines.Add(new LineIndexAndTime(100, -1));
                    lines.Add(new LineIndexAndTime(100, 2));
                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 0.0f), new List<LineIndexAndTime>(lines)));

                    lines.Clear();
                    lines.Add(new LineIndexAndTime(200, -1));
                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 800.0f), new List<LineIndexAndTime>(lines)));

                    lines.Clear();
                    lines.Add(new LineIndexAndTime(600, -1));

                    Cutscenes.Add(new Cutscene(0.0f, 0.1f, new Vector2(1280.0f, 800.0f), new List<LineIndexAndTime>(lines)));

                    lines.Clear();


                    DesiredCutScene = new Cutscene(0.0f, 0.1f, new Vector2(0.0f, 0.0f), new List<LineIndexAndTime>(lines));

                    ActiveScene = IntroContent.Load<Texture2D>("Content/Textures/Cutscenes/CS1C");

                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1CA1"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1CA2"));
                    CutSceneFX.Add(IntroContent.Load<SoundEffect>("Content/Sounds/Cutscenes/CS1CB1"));
                    break;
            }
            
            // Only master numbers 0 and 1 start the song, at half volume; for case 2 the song is
            // loaded but MediaPlayer is not touched.
            if (CutSceneMasterNumber != 2)
            {
                MediaPlayer.Volume = 0.5f;
                MediaPlayer.Play(CutSceneSong);
            }

            

            // CutSceneLoaded lets DrawCutscene run, and CutSceneFirstRun makes the next
            // UpdateCutscene reset the pan, index and audio, so this must run before the cutscene
            // is updated or drawn.
            CutSceneLoaded = true;

            CutSceneFirstRun = true;
        }

        /// <summary>
        /// Scrolls CSMovingX left by 2 per update and wraps it to 0 once it passes -1280. The wrap
        /// happens at -1282, so one cycle takes 641 updates.
        /// </summary>
        private void UpdateCSMoving()
        {
            CSMovingX -= 2.0f;
            if (CSMovingX < -1280.0f)
            {
                CSMovingX = 0.0f;
            }
        }

        /// <summary>
        /// Draws the current cutscene
        /// </summary>
        private void DrawCutscene()
        {
            // Nothing is drawn until LoadCutscene has set ActiveScene and the panels.
            if (CutSceneLoaded == true)
            {
                // Deferred sorting keeps the draw order, so the panel is drawn first, the Skip
                // prompt over it and the border over everything.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

                // The draw position picks a 1280x800 source region of the panel sheet, which is
                // drawn at the screen origin.
                spriteBatch.Draw(ActiveScene, Vector2.Zero,
                        new Rectangle((int)CutSceneDrawPosition.X, (int)CutSceneDrawPosition.Y, 1280, 800), Color.White);

                // The prompt appears only once the pan has snapped exactly onto the panel
                // position, so it stays hidden while panning.
                if (CutSceneDrawPosition == Cutscenes[cutsceneIndex].Position)
                {
                    Vector2 OverlayLocation = new Vector2(900, 600);
                    spriteBatch.Draw(SelectorOverlay, OverlayLocation, Color.White);
                    spriteBatch.DrawString(spriteFont, "   "+ "Skip", OverlayLocation, Color.White);
                }

                spriteBatch.Draw(CutsceneBorder, Vector2.Zero, Color.White);
                spriteBatch.End();
            }

        }



        /// <summary>
        /// Calculates a 2d Manhattan distance between 2 vectors
        /// </summary>
        private float Distance2d(ref Vector2 One, ref Vector2 Two)
        {
            // Sums the absolute axis differences; for example, (1,2) and (4,-2) give 3 + 4 = 7.
            // The ref overload of Subtract writes its result into difference.
            Vector2 difference = Vector2.Zero;

            Vector2.Subtract(ref One, ref Two, out difference);

            return Math.Abs(difference.X) + Math.Abs(difference.Y);
        }

        /// <summary>
        /// The turret models come from the main Content manager, so the levelContent and
        /// IntroContent unloads in LoadCutscene do not affect them.
        /// </summary>
        private void LoadTurrets()
        {
            TurretModelM = Content.Load<Model>("Content/Models/Turret/MissileTurret");
            TurretModelC = Content.Load<Model>("Content/Models/Turret/CannonTurret");
        }

        /// <summary>
        /// Only turrets within 100 units of the player are updated; the rest are just flagged not
        /// to draw. A turret in range is updated and aimed along a unit vector toward the player.
        /// Once its FireCount is below zero, it fires only if a ray along its current Direction
        /// hits the ship's CombatBounds. Passing fields of Turrets[c] by ref compiles only because
        /// Turret is a class.
        /// </summary>
        private void UpdateTurrets(ref PlayerShip Play)
        {
            for (int c = 0; c < Turrets.Count; c++)
            {
                if (Vector3.Distance(Turrets[c].Position, Player.Position) < 100)
                {
                    Turrets[c].UpdateDraw = true;

                    Turrets[c].Update(Player);

                    Turrets[c].DesiredDirection = Player.Position - Turrets[c].Position;
                    Turrets[c].DesiredDirection.Normalize();

                    if (Turrets[c].FireCount < 0)
                    {

                        Ray facingRay = new Ray(Turrets[c].Position, Turrets[c].Direction);


                        // Intersects returns a nullable distance, with null meaning no hit. Only a
                        // non-negative distance counts, and a hit resets the countdown to
                        // FireCountValue.
                        if (facingRay.Intersects(Play.CombatBounds) != null)
                        {
                            if ((float)facingRay.Intersects(Play.CombatBounds) >= 0)
                            {

                                Turrets[c].FireCount = Turrets[c].FireCountValue;




                                // The turret type selects which firing helper spawns the
                                // projectile from the turret's position and facing.
                                switch (Turrets[c].Type)
                                {
                                    case Turret.TurretType.cannon:
                                        AddCannonShots(ref Turrets[c].Position, ref Turrets[c].Direction, false, 3, ref Play, false);
                                        break;
                                    case Turret.TurretType.missile:
                                        FireMissile(ref Turrets[c].Position, ref Turrets[c].Direction);
                                        break;

                                    case Turret.TurretType.torpedo:
                                        FireTorpedo(ref Turrets[c].Position, ref Turrets[c].Direction);
                                        break;
                                }
                            }
                        }
                    }


                    // A turret whose health has dropped below zero explodes at its position and is
                    // removed from the list.
                    if (Turrets[c].Health < 0)
                    {
                        addExplosion(ref Turrets[c].Position, ref Play, 10.0f);
                        Turrets.RemoveAt(c);
                    }
                }
                else
                {
                    Turrets[c].UpdateDraw = false;
                }
            }
        }

        /// <summary>
        /// Scatters points over integer x and z from 1 to 511 and groups them into an 8x8 array of
        /// lists by DetermineGridPos, so each cell can become one vertex buffer. Each grid point
        /// passes a random roll with chance frequency/10: Rand.Next(1000)/100 runs from 0 to 9.99
        /// in steps of 0.01, so frequency 2 passes for 200 of 1000 values (20%) and frequency 1 for
        /// 10%.
        /// </summary>
        private List<Vector3>[,] GenerateTreePositions(int frequency)
        {

            List<Vector3>[,] cells = new List<Vector3>[8, 8];

            for (int a = 0; a < 8; a++)
            {
                for (int b = 0; b < 8; b++)
                {
                    cells[a, b] = new List<Vector3>();
                }
            }

            Random Rand = new Random();

            for (int x = 1; x < 512; x++)
            {
                for (int z = 1; z < 512; z++)
                {
                    Vector3 testPos = new Vector3(x, 0, z);
                    float frq = Rand.Next(1000) / 100f;
                    if (frq < frequency)
                    {
                        // A candidate must sit more than 0.5 and less than 6 units above
                        // terrainHeight. Its height must also differ by less than 0.2 from its
                        // diagonal neighbour, which rejects steep ground.
                        if (GetHeight(ref testPos)>terrainHeight+0.5f && GetHeight(ref testPos)<terrainHeight+6.0f)
                        {
                            Vector3 diagonalPos = new Vector3(x + 1, 0, z + 1);

                            if (Math.Abs(GetAccurateHeight(ref testPos) - GetAccurateHeight(ref diagonalPos)) < 0.2f)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    // The point is moved by up to 0.999 in x and z so placements
                                    // do not line up on the grid.
                                    float xrand = Rand.Next(1000) / 1000f;
                                    float zrand = Rand.Next(1000) / 1000f;

                                    Vector3 Position = new Vector3(x + xrand, 0, z + zrand);

                                    // Y is stored relative to terrainHeight, as the lower of the
                                    // moved point and its diagonal neighbour; heights of 3.2 and
                                    // 2.9 above terrainHeight give 2.9, so the base sits at the
                                    // lower side of a slope.
                                    float Height = GetAccurateHeight(ref Position) - terrainHeight;

                                    Vector3 Position2 = new Vector3(x + xrand + 1, 0, z + zrand + 1);
                                    float Height2 = GetAccurateHeight(ref Position2) - terrainHeight;
                                    Position.Y = Math.Min(Height, Height2);

                                    cells[DetermineGridPos(Position.X), DetermineGridPos(Position.Z)].Add(Position);
                                }
                            }
                        }
                    }
                }
            }

            return cells;
        }

        /// <summary>
        /// Builds three separate sets of positions, types 0, 1 and 2, into the tree, grass and rock
        /// vertex buffers for each of the 64 cells. The first two sets use frequency 2 (20% of
        /// candidate points) and the third uses frequency 1 (10%). Each buffer slot is cleared
        /// before CreateBillboardVerticesFromList fills it.
        /// </summary>
        private void LoadBillBoards()
        {
            List<Vector3>[,] Trees = new List<Vector3>[8, 8];
            Trees = GenerateTreePositions(2);

            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    treeVertexBuffer[x, z] = null;
                    CreateBillboardVerticesFromList(x, z, Trees[x, z], 0);
                }
            }

            List<Vector3>[,] Trees2 = new List<Vector3>[8, 8];
            Trees2 = GenerateTreePositions(2);

            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    grassVertexBuffer[x, z] = null;
                    CreateBillboardVerticesFromList(x, z, Trees2[x, z], 1);
                }
            }

            List<Vector3>[,] Trees3 = new List<Vector3>[8, 8];
            Trees3 = GenerateTreePositions(1);

            for (int x = 0; x < 8; x++)
            {
                for (int z = 0; z < 8; z++)
                {
                    rockVertexBuffer[x, z] = null;
                    CreateBillboardVerticesFromList(x, z, Trees3[x, z], 2);
                }
            }

            // The billboard effect and textures come from the main Content manager, and the rock
            // billboards reuse the same texture object as treeTexture.
            bbEffect = Content.Load<Effect>("Content/Shaders/bbEffect");

            treeTexture = Content.Load<Texture2D>("Content/Textures/Terrain/GrassClump");
            grassTexture = Content.Load<Texture2D>("Content/Textures/Terrain/PalmTree");

            rockBillboardtexture = treeTexture;
        }

        /// <summary>
        /// Sets up the CylBillboard technique with the camera's matrices and position. Allowing
        /// rotation only about (0,1,0) turns each quad to face the camera around the vertical axis
        /// while it stays upright.
        /// </summary>
        void DrawBillboards(Camera Cam, bool reflection)
        {
            bbEffect.CurrentTechnique = bbEffect.Techniques["CylBillboard"];
            bbEffect.Parameters["xWorld"].SetValue(Matrix.Identity);
            bbEffect.Parameters["xView"].SetValue(Cam.myView);
            bbEffect.Parameters["xProjection"].SetValue(Cam.myProjection);
            bbEffect.Parameters["xCamPos"].SetValue(Cam.myPosition);
            bbEffect.Parameters["xAllowedRotDir"].SetValue(new Vector3(0, 1, 0));

            //fog distance dependent on game view
            bbEffect.Parameters["xFogDistance"].SetValue(FogDistance);
            bbEffect.Parameters["xBillboardTexture"].SetValue(grassTexture);

            // The billboard draws run only for the main pass; with reflection true, the effect
            // parameters are set and nothing is drawn. For each active GridPos cell, type 0 and
            // type 2 buffers are drawn in turn, with the texture switched between them.
            if(reflection==false)
            { 
            bbEffect.Parameters["xBillboardTexture"].SetValue(grassTexture);

            for (int x = 0; x < GridPos.Count; x++)
            {
                if (GridPos[x].Active == true)
                {
                    DrawActualBillboards(GridPos[x].x, GridPos[x].y, reflection, 0);
                }
            }
            bbEffect.Parameters["xBillboardTexture"].SetValue(rockBillboardtexture);

            for (int x = 0; x < GridPos.Count; x++)
            {
                if (GridPos[x].Active == true)
                {
                    DrawActualBillboards(GridPos[x].x, GridPos[x].y, reflection, 2);
                }
            }}
        }
    }
}
