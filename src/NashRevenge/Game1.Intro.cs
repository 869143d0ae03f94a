/*
 * Runs the game's start-up sequence as a state machine. It goes through a logo fade, a one-update
 * setup step, and a zoom screen with a spinning model of the player's boat and looping animated
 * sprites. It ends on a title screen that waits for Start or Enter before handing off to the main
 * menu. LoadIntro must run first, since it builds the cameras, render targets, animations and
 * textures the update and draw methods read. Each frame UpdateIntro advances shared fade counters
 * and positions, which DrawIntro turns into colors and sprite placement; both switch on
 * currentIntroState. During the title screen, the boat's shrink-and-turn animation and the fades
 * run as tasks queued on CollisionThread, and helpers for sound volume and pan, fog distance and
 * drifting target bars sit alongside.
 */
using System;
using System.IO.Compression;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Turns a world position into the volume and pan the player hears, writing both into the
        /// shared TempSoundPos field, which each call overwrites before returning it.
        /// </summary>
        SoundPos DetermineSoundAttributes(ref Vector3 Pos)
        {
            float dista;
            Vector3.Distance(ref Player.Position, ref Pos, out dista);
            // Volume falls linearly to silence at 50 units: 10 units gives 0.8, and 50 or more
            // gives 0.
            dista = MathHelper.Clamp(1f - dista/50, 0f, 1f);

            float angle;
            Vector3 vect;
            Vector3.Subtract(ref Player.Position, ref Pos, out vect);
            // Bearing from the sound to the player, measured against -Z and made relative to the
            // minimap rotation so that pan follows the player's heading; a negative result gets
            // one 2π added.
            angle = (float) Math.Atan2(vect.X, -vect.Z) - Player.MiniMapRotation;
            if (angle < 0)
            {
                angle += MathHelper.TwoPi;
            }
            float pan;
            // The two half-circles give pans of opposite sign. Pan peaks where the angle is π/2
            // away from either split, e.g. 3π/2 gives 1 and π/2 gives -1. At 0 or π, straight
            // behind or ahead, it is 0, centred.
            if (angle > MathHelper.Pi)
            {
                angle -= MathHelper.Pi;
                pan = 1f - Math.Abs(MathHelper.PiOver2 - angle) / MathHelper.PiOver2;
            }
            else
            {
                pan = 1f - Math.Abs(MathHelper.PiOver2 - angle) / MathHelper.PiOver2;
                pan *= -1f;
            }

            // Volume tops out at 0.9 even at zero distance, and pan is clipped to -0.95..0.9, so a
            // full pan of 1 plays at 0.9 and a full -1 at -0.95.
            TempSoundPos.Volume = MathHelper.Clamp(dista, 0f, 0.9f);
            TempSoundPos.Pan = MathHelper.Clamp(pan, -0.95f, 0.9f);
            return TempSoundPos;
        }

        /// <summary>
        /// Keeps the fog range in step across the game field, the terrain and the water shader;
        /// setting only one would leave water and terrain fogging at different distances.
        /// </summary>
        void ChangeFogDistance(float Distance)
        {
            FogDistance = Distance;
            terrain.FogDistance = Distance;
            WaterEffect.Parameters["FogDistance"].SetValue(FogDistance);
        }

        void LoadIntro()
        {
            // The intro camera sits at (100, 5, 100) with a fixed yaw and a π/3 (60°) vertical
            // field of view, drawing from 0.1 to 100 units; its aspect comes from defaultViewport
            // while the viewport itself is read from the device.
            IntroCamera = new Camera();
        	IntroCamera.Initialize();
            IntroCamera.myPosition = new Vector3(100, 5f, 100);
            IntroCamera.myViewport = graphics.GraphicsDevice.Viewport;
            IntroCamera.myRotation = new Quaternion(0f, 0.92587996f, 0f, -0.3877804f);
            IntroCamera.myProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2 / 1.5f, (float)defaultViewport.Width / defaultViewport.Height, 0.1f, 100f);

            // Textures loaded through IntroContent are released when Start is pressed on the title
            // screen, so assets needed after that (song, transitions, title mask, font) go through
            // Content instead.
            ScanBarX = IntroContent.Load<Texture2D>("Content/Textures/Intro/ScanBarX");
            ScanBarY = IntroContent.Load<Texture2D>("Content/Textures/Intro/ScanBarY");

            Engine[0] = LoadModel("Content/Models/Boats/Story/EngineC");
            Engine[1] = LoadModel("Content/Models/Boats/Story/EngineCC");
            BSH = LoadModel("Content/Models/Boats/Story/HeroBoatJ");

            MainTheme = Content.Load<Song>("Content/Sounds/Songs/Main Theme");
            // The main theme starts here and repeats for the rest of the intro.
            MediaPlayer.Play(MainTheme);
            MediaPlayer.IsRepeating = true;

            // The order of these Adds fixes the LoadingInstances indices: the four gizmos are 0 to
            // 3 and the Loading strip is 4, which the interval below and the BenderIntro step rely
            // on. The splash cover is held separately, outside the list.
            Texture2D movieSheet = IntroContent.Load<Texture2D>("Content/Textures/Intro/LoadingGizmo1");
            LoadingInstances.Add(new GameTraining360.MovieInstance(8, 7, ref movieSheet, true));
            movieSheet = IntroContent.Load<Texture2D>("Content/Textures/Intro/LoadingGizmo2");
            LoadingInstances.Add(new GameTraining360.MovieInstance(4, 4, ref movieSheet, true));
            movieSheet = IntroContent.Load<Texture2D>("Content/Textures/Intro/LoadingGizmo3");
            LoadingInstances.Add(new GameTraining360.MovieInstance(4, 4, ref movieSheet, true));
            movieSheet = IntroContent.Load<Texture2D>("Content/Textures/Intro/LoadingGizmo4");
            LoadingInstances.Add(new GameTraining360.MovieInstance(9, 4, ref movieSheet, true));
            movieSheet = IntroContent.Load<Texture2D>("Content/Textures/Intro/SplashCover");
            SplashCoverInstance = new GameTraining360.MovieInstance(8, 6, ref movieSheet, true);
            movieSheet = IntroContent.Load<Texture2D>("Content/Textures/Intro/Loading");
            LoadingInstances.Add(new GameTraining360.MovieInstance(6, 10, ref movieSheet, true));
            LoadingInstances[4].interval = 40f;

            InitializeWeather(true);
            LoadSpinningZoomThing();

            // The render targets must exist before the Zoom state draws into ZoomIntroTarget.
            SetUpMainMenuTransition();

            LoadingBarText = IntroContent.Load<Texture2D>("Content/Textures/Intro/LoadingBar");
            // The loading bar starts just above the top edge so it scrolls into view;
            // UpdateZoomIntroHelper moves it down and wraps it back to this same height.
            LoadingBarPos = new Vector2(1100, -LoadingBarText.Height);

            WhiteTransition = Content.Load<Texture2D>("Content/Textures/Transitions/WhiteScreen");
            TimbersTransition = Content.Load<Texture2D>("Content/Textures/Transitions/TimbersTransitionScreen");
            BlackTransition = Content.Load<Texture2D>("Content/Textures/Transitions/BlackScreen");
            CALVOVIKLogoScreen = IntroContent.Load<Texture2D>("Content/Textures/Intro/LogoHeadBackground");
            CALVOVIKLogoScreenOverlay = IntroContent.Load<Texture2D>("Content/Textures/Intro/LogoBackground");
            TitleScreenBackground = IntroContent.Load<Texture2D>("Content/Textures/Intro/TitleScreenBackground");
            TitleScreenMask = Content.Load<Texture2D>("Content/Textures/Intro/TitleTransitionMask");
            MainMenuImage = IntroContent.Load<Texture2D>("Content/Textures/Intro/MainMenuImage");

            ZoomBackground = IntroContent.Load<Texture2D>("Content/Textures/Intro/ZoomIntroBackground");
            ZoomBackgroundMap = IntroContent.Load<Texture2D>("Content/Textures/Intro/ZoomIntroMap");
            ZoomRadarOverlay = IntroContent.Load<Texture2D>("Content/Textures/Intro/ZoomRadarOverlay");
            // The map starts 252 px to the right and slides left during the zoom screen.
            ZoomIntroMapPos = new Vector2(252, 0);

            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>("Content/MainFont");
            // The fade alphas start at zero, so the logo overlays, black cover and title begin
            // fully transparent.
            OverlayAlpha = 0;
            OverlayAlpha2 = 0;
            IntroColor.A = 0;
            IntroColor2.A = 0;
            IntroColor3.A = 0;
            TitleScreenColor.A = 0;
        }

        void LoadSpinningZoomThing()
        {
            // Start pose of the zoom ship, tipped one radian about Z; the title-screen animation
            // later blends from (0.7, 1, 1) toward its end position.
            ZoomShipPosition = new Vector3(0.7f, 1, 1);
            ZoomShipRotation = Quaternion.Identity;
            ZoomShipRotation *= Quaternion.CreateFromAxisAngle(new Vector3(0, 0, 1), 1f);

            // The zoom camera shares the intro camera's rotation and projection but sits at (-4,
            // 1, -4) and uses defaultViewport.
            ZoomCamera = new Camera();
            ZoomCamera.myPosition = new Vector3(-4, 1f, -4);
            ZoomCamera.myViewport = defaultViewport;
            ZoomCamera.myRotation = new Quaternion(0f, 0.92587996f, 0f, -0.3877804f);
            ZoomCamera.myProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2 / 1.5f, (float)defaultViewport.Width / defaultViewport.Height, 0.1f, 100f);
        }

        /// <summary>
        /// Builds the zoom ship's world matrix as scale, a half turn about Y, the current rotation,
        /// then translation. While ZoomShipRotate is set, rotation gains 0.002 rad about Y per
        /// call, about 3142 calls per full turn.
        /// </summary>
        void UpdateSpinningZoomThing()
        {          
            ZoomCamera.Update();
            Player.EngineColor = Color.White;
            if (ZoomShipRotate)
                ZoomShipRotation *= Quaternion.CreateFromAxisAngle(new Vector3(0, 1, 0), .002f);
            ZoomShipWorld = Matrix.CreateScale(ZoomShipScale) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateFromQuaternion(ZoomShipRotation) * Matrix.CreateTranslation(ZoomShipPosition);
        }

        void DrawSpinningZoomThing()
        {
            // SpriteBatch leaves 2D blending and no depth testing set, so these are restored
            // before the 3D hull is drawn; without them the model's faces would blend and overlap
            // out of order.
            graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            
            // The hull, engine, each enabled weapon and the loaded missiles all share
            // ZoomShipWorld, so they move and spin as one model.
            DrawPlayerModel(ref BSH, ref ZoomShipWorld, ref ZoomCamera, true);
            DrawEngineModel(ref Engine[1], ref ZoomShipWorld, ref ZoomCamera, true);

            if (WeaponsLoaded)
            {
                for (int i = 0; i < WeaponsOnShip.Count; i++)
                {
                    if (WeaponsOnShip[i].Enabled)
                    {
                        DrawPlayerModel(ref WeaponsOnShip[i].Model, ref ZoomShipWorld, ref ZoomCamera, true);
                    }
                }

                // Draw Missiles Here //
                if (Player.EnabledSecondaryWeapons.Contains(PlayerShip.Weapon.missile2x))
                {
                    DrawModelFBXLighted(ref Missile3xLoadedOn, ref ZoomShipWorld, ref ZoomCamera, false);
                }
                if (Player.EnabledSecondaryWeapons.Contains(PlayerShip.Weapon.missile))
                {
                    DrawModelFBXLighted(ref MissileLoadedOn, ref ZoomShipWorld, ref ZoomCamera, false);
                }
            }
        }

        /// <summary>
        /// Advances the intro one step per call. States only move forward: the logo fade, the
        /// one-update BenderIntro step, Zoom, TitleScreen, and finally the main menu.
        /// </summary>
        void UpdateIntro(GameTime gameTime)
        {
            switch (currentIntroState)
            {
                case IntroState.CALVOVIKIntro:
                    // The screen fades to white at 2 alpha per call; from 0, for example, it goes
                    // 0, 2, ..., 244, 246, then snaps to 255.
                    if (whiteAlpha < 245)
                    {
                        whiteAlpha += 2;
                        WhiteColor.A = whiteAlpha;
                        OverlayAlpha2 = 0;
                    }
                    else
                    {
                        whiteAlpha = 255;
                        IntroCamera.Update();
                        // The logo overlay then fades in at 2 per call. Once the counter passes
                        // 270, the IntroColor3 black cover fades in at 2 per call. From 0 it
                        // reaches exactly 255 after 128 calls because the clamp turns 256 into
                        // 255, which ends the logo stage.
                        OverlayAlpha += 2;
                        IntroColor.A = (byte)MathHelper.Clamp(OverlayAlpha, 0, 255);
                        if (OverlayAlpha > 270)
                        {
                            if (OverlayAlpha == 271)
                                OverlayAlpha2 = 0;
                            OverlayAlpha2 = (byte)MathHelper.Clamp(OverlayAlpha2 + 2, 0, 255);
                            IntroColor.A = (byte)MathHelper.Clamp(OverlayAlpha, 0, 255);
                            IntroColor2.A = (byte)MathHelper.Clamp(OverlayAlpha, 0, 255);
                            IntroColor3.A = OverlayAlpha2;

                            if (OverlayAlpha2 == 255)
                            {
                                OverlayAlpha = 255;
                                OverlayAlpha = 0;
                                IntroColor.A = (byte)MathHelper.Clamp(OverlayAlpha, 0, 255);
                                currentIntroState = IntroState.BenderIntro;
                            }
                        }
                    }
                    break;
                case IntroState.BenderIntro:
                    // BenderIntro lasts a single update. It switches to Zoom at once, sets the
                    // pulse counter to 256 and IntroColor3 fully opaque, and gives the player
                    // every weapon so that the zoom model shows them all.
                    OverlayAlpha = 256;
                    currentIntroState = IntroState.Zoom;
                    EnableEveryWeapon(ref Player);
                    OverlayAlpha2 = 255;
                    IntroColor3 = Color.White;

                    // The four gizmo animations go in 200x200 rectangles near the corners and the
                    // Loading strip in a 187x60 one in the middle; all are set to loop.
                    LoadingInstances[0].Activate(new Rectangle(49, 37, 200, 200));
                    LoadingInstances[1].Activate(new Rectangle(49, 563, 200, 200));
                    LoadingInstances[2].Activate(new Rectangle(1031, 37, 200, 200));
                    LoadingInstances[3].Activate(new Rectangle(1031, 563, 200, 200));
                    LoadingInstances[4].Activate(new Rectangle(552, 370, 187, 60));
                    foreach (GameTraining360.MovieInstance MI in LoadingInstances)
                    {
                        MI.loop = true;
                    }
                    break;
                case IntroState.Zoom:
                    UpdateSpinningZoomThing();
                    // BlackCoverAlpha fades the zoom screen in from black at 2 per call. The >1
                    // guard stops it before it goes below zero, so an odd start such as 255 ends
                    // at 1 and an even one at 0.
                    if (BlackCoverAlpha > 1)
                        BlackCoverAlpha -= 2;
                    UpdateZoomIntroHelper(gameTime);

                    // TitleContentLoaded is set outside this method. When it is, the rotation the
                    // spin has reached is saved as the start of the title-screen blend, and the
                    // title color restarts fully transparent.
                    if (TitleContentLoaded)
                    {
                        currentIntroState = IntroState.TitleScreen;
                        InitialZoomShipRotation = ZoomShipRotation;
                        UpdateTitleScreenCamera();
                        OverlayAlpha2 = 255;
                        IntroColor3.A = (byte)MathHelper.Clamp(OverlayAlpha2, 0, 255);
                        ZoomFirstAlpha = 0;
                        TitleScreenColor = Color.White;
                        TitleScreenColor.A = ZoomFirstAlpha;
                    }
                    break;
                case IntroState.TitleScreen:
                    // TitleScreenThreadTasks is queued on CollisionThread on every update, so the
                    // boat animation and fades advance once per queued task rather than inside
                    // this method.
                    CollisionThread.AddTask(new Lotus.Threading.ThreadTask(TitleScreenThreadTasks));

                    UpdateZoomIntroHelper(gameTime);
                    IntroColor = Color.Red;
                    // The title screen proper only updates once the boat animation has finished
                    // and cleared ShowZoomBoat.
                    if (!SplashCoverInstance.done)
                        SplashCoverInstance.Update(gameTime);
                    if (!ShowZoomBoat)
                        UpdateTitleScreen(gameTime);

                    // Pulses the Press Start alpha between 0 and 255 in steps of 5. BenderIntro
                    // leaves it at 256, and the title entry does not reset it, so the turns come
                    // once it passes either end rather than on an exact value.
                    if (AlphaUp)
                    {
                        OverlayAlpha += 5;
                        if (OverlayAlpha >= 255)
                            AlphaUp = false;
                    }
                    else
                    {
                        OverlayAlpha -= 5;
                        if (OverlayAlpha <= 0)
                            AlphaUp = true;
                    }

                    IntroColor.A = (byte)MathHelper.Clamp(OverlayAlpha, 0, 255);

                    #region Check For Player1 Start
                    // Start on any of the four pads, or Enter on the keyboard, leaves the title.
                    // Enter is tested inside the pad loop, so it matches on the first pass and
                    // records PlayerIndex.One as the player's pad.
                    if (Player1Found == false)
                    {
                        if (GameContentLoaded)
                        {
                            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                            {
                                if (GamePad.GetState(p).Buttons.Start == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter))
                                {
                                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                                    Player.playerIndex = p;
                                    InitializeWeather(false);
                                    UpdateMainMenu(gameTime);
                                    FromTitleScreen = true;
                                    MainMenuFirstRun = true;
                                    CurrentGameState = GameState.Menu;
                                    CurrentMainMenuState = MainMenuState.Main;
                                    CurrentSubState = GameSubState.Playing;
                                    // Unloading IntroContent frees every intro texture and
                                    // animation sheet, so nothing loaded through it may be drawn
                                    // after this point. The break leaves only the pad loop, and
                                    // Player1Found keeps this block from running again.
                                    IntroContent.Unload();
                                    Player1Found = true;
                                    TitleToMainMenuTransitionActive = true;
                                    break;
                                }
                            }
                        } //End GameContentLoaded
                    }//End Player1Found
                    #endregion
                    break;
            }
        }

        /// <summary>
        /// Shared by Zoom and TitleScreen, so the animations, loading bar, map and radar keep
        /// moving across the switch between them.
        /// </summary>
        void UpdateZoomIntroHelper(GameTime gameTime)
        {
            foreach (GameTraining360.MovieInstance MI in LoadingInstances)
            {
                MI.Update(gameTime);
            }

            // The loading bar drops 3 px per call and wraps to just above the top once it passes
            // the bottom edge.
            LoadingBarPos.Y += 3;
            if (LoadingBarPos.Y > defaultViewport.Height)
            {
                LoadingBarPos.Y = -LoadingBarText.Height;
            }
            // The map slides 2 px left per call until X reaches -1476, which takes 864 calls from
            // its start of 252.
            if (ZoomIntroMapPos.X > -1476)
            {
                ZoomIntroMapPos.X -= 2;
            }

            // The radar sweeps backward 0.03 rad per call and jumps to 2π after going negative,
            // about 210 calls per turn.
            if (ZoomRadarRotation >= 0)
            {
                ZoomRadarRotation -= .03f;
            }
            else
            {
                ZoomRadarRotation = MathHelper.TwoPi;
            }
        }

        /// <summary>
        /// Runs once per queued task during the title screen. While ShowZoomBoat is set, the
        /// counter drives a 100-step linear blend of rotation, scale and position; at 50, for
        /// example, the scale is 0.012 and the position (0.35, -0.09, 0.5).
        /// </summary>
        void TitleScreenThreadTasks()
        {
            if (ShowZoomBoat)
            {
                ZoomScaleRotateCount++;
                // The world matrix is built here from the previous step's values, before this
                // step's blend is applied. The Y spin is then switched off so that it no longer
                // adds to the blended rotation.
                UpdateSpinningZoomThing();
                ZoomShipRotate = false;
                float ScaleEnd = .002f;
                Vector3 ShipPositionEnd = new Vector3(0, -1.18f, 0);
                Quaternion QuatEnd = new Quaternion(-0.663f, 0.23457f, 0.2304f, 0.6725f);
                float lerpValue = ZoomScaleRotateCount / 100f;
                ZoomShipRotation = Quaternion.Lerp(InitialZoomShipRotation, QuatEnd, lerpValue);
                UpdateTitleScreenCamera();
                ZoomShipScale = MathHelper.Lerp(.022f, ScaleEnd, lerpValue);
                ZoomShipPosition = Vector3.Lerp(new Vector3(.7f, 1, 1), ShipPositionEnd, lerpValue);

                // The count divided by 100f is exactly 1 at 100, so this equality catches the end
                // pose, stops the animation and starts the splash cover.
                if (lerpValue == 1)
                {
                    SplashCoverInstance.Activate(new Rectangle(570, 585, 150, 150));
                    ShowZoomBoat = false;
                }
            }

            // Fades IntroColor3 out from 255 at 3 per call; 255 is a multiple of 3, so it lands on
            // 0 after 85 calls and stops.
            if (OverlayAlpha2 > 0)
            {
                OverlayAlpha2 -= 3;
                IntroColor3.A = (byte)MathHelper.Clamp(OverlayAlpha2, 0, 255);
            }

            // ShowTitle is set by UpdateTitleScreenCamera once the camera is low enough; the title
            // then fades in at 3 per call up to full opacity.
            if (ShowTitle)
            {
                ZoomFirstAlpha = (byte)MathHelper.Clamp(ZoomFirstAlpha + 3, 0, 255);
                TitleScreenColor.A = ZoomFirstAlpha;
            }
        }

        /// <summary>
        /// Render targets match the back buffer's size and format, so their textures
        /// can be drawn full screen without scaling.
        /// </summary>
        void SetUpMainMenuTransition()
        {
            // The 24-bit depth plus stencil format lets the zoom ship be depth-tested when it is
            // drawn into ZoomIntroTarget.
            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;
            MainMenuTarget = new RenderTarget2D(graphics.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8);
            MenuToBorderTarget = new RenderTarget2D(graphics.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8);
            ZoomIntroTarget = new RenderTarget2D(graphics.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.Depth24Stencil8);
        }

        /// <summary>
        /// Moves the scan bars. Each call picks one sign for both axes, but each axis only takes a
        /// new random speed in [0, 5) with that sign on a 1-in-100 draw, and otherwise keeps its
        /// speed. Positions wrap at the viewport edges, so a bar leaving the left side reappears at
        /// the right.
        /// </summary>
        void UpdateTargetBars()
        {
            
            int mult = 1;
            if (RandWake.Next(2) == 1)
                mult = -1;
            if (RandWake.Next(100) == 2)
            {
                XbarSpeed = ((float)RandWake.NextDouble() * 5) * mult;
            }
            if (RandWake.Next(100) == 50)
            {
                YbarSpeed = ((float)RandWake.NextDouble() * 5) * mult;
            }

            XBarPos += XbarSpeed;
            YBarPos += YbarSpeed;

            if (XBarPos < 0) { XBarPos = defaultViewport.Width; }
            else if (XBarPos > defaultViewport.Width) { XBarPos = 0;}
            if (YBarPos < 0) { YBarPos = defaultViewport.Height; }
            else if (YBarPos > defaultViewport.Height) { YBarPos = 0; }
        }

        void DrawIntro(GameTime gameTime)
        {
            switch (currentIntroState)
            {
                case IntroState.CALVOVIKIntro:
                    // The white clear follows whiteAlpha. The layers are drawn in order, so the
                    // IntroColor3 black cover, drawn last, can fade the whole logo to black.
                    graphics.GraphicsDevice.Clear(new Color(Color.White, whiteAlpha));
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    spriteBatch.Draw(CALVOVIKLogoScreen, Vector2.Zero, null, WhiteColor, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
                    spriteBatch.Draw(CALVOVIKLogoScreenOverlay, Vector2.Zero, IntroColor);
                    spriteBatch.Draw(BlackTransition, Vector2.Zero, IntroColor3);
                    spriteBatch.End();
                    break;
                case IntroState.BenderIntro:
                    graphics.GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    spriteBatch.End();
                    break;
                case IntroState.Zoom:
                    // The zoom scene is composed off screen in ZoomIntroTarget, then drawn full
                    // size to the back buffer before bloom is applied.
                    DrawIntroZoomSprites();
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    spriteBatch.Draw(ZoomIntroTarget, Vector2.Zero, Color.White);
                    spriteBatch.End();
                    bloom.Draw(gameTime);
                    break;
                case IntroState.TitleScreen:
                    DrawTitleScreen(gameTime);

                    // While the boat animation runs, the ship is drawn after the title screen so
                    // it appears on top of it.
                    if (ShowZoomBoat)
                        DrawSpinningZoomThing();
                        
                    break;
            }
        }

        /// <summary>
        /// Must be called between spriteBatch.Begin and End. IntroProgress grows 0.02 per call and
        /// holds at 1, which it reaches after about 50 calls. Each entry is updated with it, then
        /// drawn twice: a shadow in SecondaryColor offset by (2, 2), then the text in PrimaryColor
        /// on top.
        /// </summary>
        void UpdateAndDrawShipTechSprites(Color PrimaryColor, Color SecondaryColor)
        {
            if (IntroProgress < 1)
            {
                IntroProgress += 0.02f;
            }
            else
            {
                IntroProgress = 1;
            }
            for (int i = 0; i < BoatTechInfo.Count; i++)
            {
                BoatTechInfo[i].Update(IntroProgress);
                spriteBatch.DrawString(spriteFont, BoatTechInfo[i].Text, BoatTechInfo[i].Position + new Vector2(2, 2), SecondaryColor, 0f, Vector2.Zero, BoatTechInfo[i].Scale, SpriteEffects.None, 0);
                spriteBatch.DrawString(spriteFont, BoatTechInfo[i].Text, BoatTechInfo[i].Position, PrimaryColor, 0f, Vector2.Zero, BoatTechInfo[i].Scale, SpriteEffects.None, 0);
            }
        }

        void DrawIntroZoomSprites()
        {
            graphics.GraphicsDevice.SetRenderTarget(ZoomIntroTarget);
            // Depth is cleared as well as color because the 3D ship drawn after the sprites
            // depth-tests against this target.
            graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.White, 1f, 0);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // The map is drawn first so that the background covers it and shows it only where the
            // background is transparent; the radar turns about its own center, placed at (640,
            // 400).
            spriteBatch.Draw(ZoomBackgroundMap, ZoomIntroMapPos, Color.White);
            spriteBatch.Draw(ZoomBackground, Vector2.Zero, Color.White);
            spriteBatch.Draw(ZoomRadarOverlay, new Vector2(640, 400), null, Color.White, ZoomRadarRotation, new Vector2(ZoomRadarOverlay.Width / 2, ZoomRadarOverlay.Height / 2), 1f, SpriteEffects.None, 0);

            foreach (GameTraining360.MovieInstance MI in LoadingInstances)
        	{
                spriteBatch.Draw(MI.Sprite, MI.destinationRect, MI.sourceRect, Color.White);
            }

            // The black cover goes over the sprites with BlackCoverAlpha, so lowering that value
            // fades the scene in. The batch ends before the ship is drawn because the ship sets 3D
            // device states.
            spriteBatch.Draw(BlackTransition, Vector2.Zero, new Color((byte)255, (byte)255, (byte)255, BlackCoverAlpha));
            spriteBatch.End();
            DrawSpinningZoomThing();
            // Returns to the back buffer so DrawIntro can draw the finished target.
            graphics.GraphicsDevice.SetRenderTarget(null);
        }

        void LoadTitleScreen()
        {
            // The title camera copies the single-player camera's settings except position, which
            // starts at (256, IntroHeight, 257).
            TitleScreenCamera.Frustum = SinglePlayerCamera.Frustum;
            TitleScreenCamera.GrassProjection = SinglePlayerCamera.GrassProjection;
            TitleScreenCamera.myPosition = new Vector3(256f, IntroHeight, 257f);
            TitleScreenCamera.myProjection = SinglePlayerCamera.myProjection;
            TitleScreenCamera.myRotation = SinglePlayerCamera.myRotation;
            TitleScreenCamera.myTarget = SinglePlayerCamera.myTarget;
            TitleScreenCamera.myView = SinglePlayerCamera.myView;
            TitleScreenCamera.myViewport = SinglePlayerCamera.myViewport;
            TitleScreenCamera.SkyProjection = SinglePlayerCamera.SkyProjection;
        }

        /// <summary>
        /// Each call moves the camera 2% of the remaining way toward the player in X and Z while
        /// turning it to face the player, with Y held at IntroHeight.
        /// </summary>
        void UpdateTitleScreenCamera()
        {

            Vector3 dir = Player.Position - TitleScreenCamera.myPosition;
            dir.Normalize();
            float AngleTowardPlayer = -(float)Math.Atan2(dir.X, -dir.Z);
            TitleScreenCamera.myPosition = Vector3.Lerp(TitleScreenCamera.myPosition, Player.Position, .02f);
            // Y takes IntroHeight before this call's easing. The height then closes 0.5% of its
            // gap to 1 per call, so from 10 it becomes 9.955, nearing 1 without reaching it.
            TitleScreenCamera.myPosition.Y = IntroHeight;
            IntroHeight = MathHelper.Lerp(IntroHeight, 1f, .005f);
            TitleScreenCamera.myRotation = Quaternion.CreateFromAxisAngle(new Vector3(0, 1, 0), AngleTowardPlayer) * Quaternion.CreateFromAxisAngle(new Vector3(1, 0, 0), IntroUpDownRotation);
            // Below a height of 5, the tilt eases toward level by 1.3% of itself per call; below
            // 2.3, the title is shown.
            if (IntroHeight < 5)
            {
                IntroUpDownRotation = MathHelper.Lerp(IntroUpDownRotation, 0, 0.013f);
            }
            if (IntroHeight < 2.3f)
            {
                ShowTitle = true;
            }
            TitleScreenCamera.Update();
            // The reflection camera mirrors the title camera through Y = 0 for the water
            // reflection.
            reflectionCam.myPosition = TitleScreenCamera.myPosition;
            reflectionCam.myRotation = TitleScreenCamera.myRotation;
            reflectionCam.myPosition.Y = reflectionCam.myPosition.Y * -1;
            reflectionCam.Update();

        }
    }
}
