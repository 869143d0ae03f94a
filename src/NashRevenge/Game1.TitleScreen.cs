/*
 * Runs the title-screen demo, draws it, and loads and drives the menus that follow. Each title
 * update flies the player ship on autopilot with random tricks, secondary fire and turns. Each
 * draw renders the scene into MainMenuTarget, copies that to the screen and applies bloom. The
 * zoom out of the title grows a stencil mask whose draw pass reveals the menu border texture.
 * Other methods load the menu assets and build the option lists and sailboats, look for a second
 * player, bob and rock the ship, trim the menu outside trial mode and pick trailer frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Title Screen
        /// <summary>
        /// One title-screen frame: ship and weapon updates run first, then the random autopilot
        /// choices that the next frame will act on.
        /// </summary>
        private void UpdateTitleScreen(GameTime gameTime)
        {
            // One-time setup; clearing the flag first means later frames skip this block.
            if (TitleScreenFirstRun)
            {
                TitleScreenFirstRun = false;
                // Four splash particles with zero velocity at the ship's start position.
                splashParticles.AddParticle(Player.Position, Vector3.Zero);
                splashParticles.AddParticle(Player.Position, Vector3.Zero);
                splashParticles.AddParticle(Player.Position, Vector3.Zero);
                splashParticles.AddParticle(Player.Position, Vector3.Zero);
                // Both demo weapons are set before ChangeWeapon runs.
                Player.PrimaryWeapon = NashRevenge.PlayerShip.Weapon.machineGunFast;
                Player.SecondaryWeapon = NashRevenge.PlayerShip.Weapon.missile2x;
                ChangeWeapon();

            }

            UpdateTricks();

            UpdateParticles(gameTime);

            // activeLockIndex is copied from lockedIndex before UpdateTargetLock runs.
            activeLockIndex = lockedIndex;

            UpdateTargetLock(ref Player);

            // Limits the steering target to -200..680 on X and Z before the ship update moves
            // toward it, e.g. a desired X of 700 becomes 680.
            Player.DesiredPosition.X = MathHelper.Clamp(Player.DesiredPosition.X, -200, 680);
            Player.DesiredPosition.Z = MathHelper.Clamp(Player.DesiredPosition.Z, -200, 680);

            UpdatePlayerShip(gameTime, ref Player, ref TitleScreenCamera);

            UpdateCrossHair(ref Player, TitleScreenCamera);
            // The follow camera update gets SinglePlayerCamera, while the ship and crosshair above
            // use TitleScreenCamera.
            UpdateCamera(SinglePlayerCamera, gameTime, ref Player);

            UpdateTitleScreenCamera();

            UpdateWeapons(ref Player);

            UpdateBulletPositions();
            lensFlare.UpdateStuff(ref TitleScreenCamera);

            UpdateWake(ref Player);

            // Enemy info is emptied every frame; no enemies are tracked on the title screen.
            EnemyInfo.Clear();

            UpdateMovieInstances(gameTime, ref TitleScreenCamera);

            base.Update(gameTime);

            // Once the title camera is below height 4, the zoom overlay alpha drops by 2 per
            // update while above 1. From 255 it passes through odd values to 1, about 127 updates,
            // and DrawTitleScreen stops drawing the overlay at 1.
            if (TitleScreenCamera.myPosition.Y < 4)
            {
                if (ZoomToTitleTransitionAlpha > 1)
                {
                    ZoomToTitleTransitionAlpha -= 2;
                }
            }

            // Guided weapon particles are handled only on frames where WeaponsUpdated is set.
            if (WeaponsUpdated)
            {
                GuidedWeaponParticleAndRemove();
            }

            AddAllSplashes();

            // Acceleration creeps up by 0.0001 per update until it reaches 0.001, about ten
            // updates from zero.
            if (Player.acceleration < 0.001f)
            {
                Player.acceleration += 0.0001f;
            }

            // An out-of-bounds ship is put back at (256, 0, 250). Its desired position is set to
            // match so it does not steer straight back out. The flag is then cleared.
            if (outSideBounds)
            {
                Player.Position = new Vector3(256, 0, 250);
                Player.DesiredPosition = Player.Position;
                outSideBounds = false;
            }


            // Next returns 0 to 999, so each case fires about once in 1000 updates.
            switch (RandWake.Next(1000))
            {
                // Cases 3 and 80 do nothing, so only 20, 40 and 60 trigger an action.
                case 3:
                    break;
                case 20:
                    // Secondary fire only once the terrain has loaded.
                    if (TerrainLoaded)
                    {
                        FireSecondaryWeapon(ref Player);
                    }
                    break;
                case 40:
                    // A roll starts only when no roll or backflip is in progress, so tricks never
                    // overlap. ButtonCount is reset for the new roll.
                    if (!Player.RollingLeft && !Player.RollingRight && !Player.Backflip)
                    {
                        BarrelRoll.Play();
                        Player.ButtonCount = 0;
                        Player.RollingLeft = true;
                    }
                    break;
                case 60:
                    if (!Player.RollingLeft && !Player.RollingRight && !Player.Backflip)
                    {
                        BarrelRoll.Play();
                        Player.RollingRight = true;
                        Player.ButtonCount = 0;
                    }
                    break;
                case 80:
                    break;
            }

            // While turning left, desiredSideWaysRotation grows each update by a random 0 to
            // 0.0125 (NextDouble/80); turning right shrinks it by the same range.
            switch (currentTitleShipState)
            {
                case TitleShipState.left:
                    Player.desiredSideWaysRotation += (float)((RandWake.NextDouble() / 80));
                    break;
                case TitleShipState.right:
                    Player.desiredSideWaysRotation -= (float)((RandWake.NextDouble() / 80));
                    break;
            }

            // Health is pinned at 95% of MaxHealth every frame, whatever the demo ship runs into.
            Player.health = Player.MaxHealth * 0.95f;



            UpdatePostProcessing();

            // Counts down the current turn. At zero or below it picks a new length of 0 to 159
            // updates and a random direction. A length of 0 makes the very next update choose
            // again.
            TurnCount--;

            if (TurnCount <= 0)
            {
                TurnCount = RandWake.Next(160);

                switch (RandWake.Next(2))
                {
                    case 0:
                        currentTitleShipState = TitleShipState.right;
                        break;
                    case 1:
                        currentTitleShipState = TitleShipState.left;
                        break;
                }
            }

        }

        #endregion


        #region Title Screen Drawing

        /// <summary>
        /// Renders the title scene into MainMenuTarget: sky, lens flare, water, zoom overlay,
        /// sprites and the ship. It then unbinds the target, draws the result to the back buffer
        /// and runs bloom.
        /// </summary>
        private void DrawTitleScreen(GameTime gameTime)
        {

            // Total game time in tenths of a second for the water animation, e.g. 5000 ms gives
            // 50.
            float currentTime = (float)gameTime.TotalGameTime.TotalMilliseconds / 100f;


            // Grab everything we need in terms of the Render Targets
            DrawReflectionMap(gameTime, ref reflectionCam, true);
            // The reflection and refraction passes run before MainMenuTarget is bound, so their
            // own render target switches finish before the main scene starts.
            DrawRefractionMap(gameTime, ref TitleScreenCamera, true);

            GraphicsDevice.SetRenderTarget(MainMenuTarget);
            // The colour is cleared to white and depth to 1, the farthest value.
            GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1f, 0);
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // The sky and lens flare are drawn with additive blending.
            graphics.GraphicsDevice.BlendState = BlendState.Additive;
            graphics.GraphicsDevice.Viewport = TitleScreenCamera.myViewport;

            skyBox.Cam = TitleScreenCamera;
            skyBox.Draw(gameTime);

            lensFlare.View = TitleScreenCamera.myView;
            lensFlare.Projection = TitleScreenCamera.myProjection;
            lensFlare.Draw(gameTime, ref TitleScreenCamera);

            DrawWater(currentTime, TitleScreenCamera, reflectionCam, true);

            Color ZoomSpaceColor;
            Color ZoomOceanColor;

            // The zoom overlay is drawn only while its alpha is above 1. Every sprite in it uses
            // the same tint, so they all fade together as UpdateTitleScreen lowers the alpha.
            if (ZoomToTitleTransitionAlpha > 1)
            {
                ZoomSpaceColor = new Color(255, 255, 255, (int)ZoomToTitleTransitionAlpha);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                spriteBatch.Draw(ZoomBackgroundMap, ZoomIntroMapPos, ZoomSpaceColor);
                spriteBatch.Draw(ZoomBackground, Vector2.Zero, ZoomSpaceColor);
                // The radar overlay is rotated about its own centre, which sits at screen point
                // (640, 400).
                spriteBatch.Draw(ZoomRadarOverlay, new Vector2(640, 400), null, ZoomSpaceColor, ZoomRadarRotation, new Vector2(ZoomRadarOverlay.Width / 2, ZoomRadarOverlay.Height / 2), 1f, SpriteEffects.None, 0f);
         
                foreach (GameTraining360.MovieInstance instance in LoadingInstances)
                {
                    spriteBatch.Draw(instance.Sprite, instance.destinationRect, instance.sourceRect, ZoomSpaceColor);
                }

                ZoomOceanColor = Color.Black;
                ZoomOceanColor = new Color(140, 197, 247, (int)ZoomToTitleTransitionAlpha);
                spriteBatch.End();
            }


            
                
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // The splash cover is drawn until its animation reports done.
            if (!SplashCoverInstance.done)
            {
                spriteBatch.Draw(SplashCoverInstance.Sprite, SplashCoverInstance.destinationRect, SplashCoverInstance.sourceRect, Color.White);
            }

            DrawMovieInstances();

            // The title background is tinted by TitleScreenColor over the movie instances drawn
            // before it.
            spriteBatch.Draw(TitleScreenBackground, Vector2.Zero, TitleScreenColor);

            
            
            // Press Start to Begin
            if (GameContentLoaded)
            {
                // The prompt appears only once game content is loaded and ShowTitle is set. It is
                // drawn twice, in black one pixel down and right as a shadow, then in colour on
                // top.
                if (ShowTitle)
                {
                    spriteBatch.DrawString(spriteFont, "Press Start",
                        new Vector2(561, 631), Color.Black, 0f, Vector2.Zero, 1.3f, SpriteEffects.None, 0f);
                    spriteBatch.DrawString(spriteFont, "Press Start",
                        new Vector2(560, 630), new Color(7, 55, 58), 0f, Vector2.Zero, 1.3f, SpriteEffects.None, 0f);
                }
            }


            spriteBatch.End();
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Opaque blending and default depth are restored before the 3D ship pass.
            GraphicsDevice.BlendState = BlendState.Opaque;


            
            // The ship, its weapons and particles are drawn only while the title zoom is below 0.8
            // and the splash cover is past frame 10. From a zoom of 0 they vanish after about 54
            // transition updates.
            if (TitleTransitionZoom < 0.8f)
            {
                if (SplashCoverInstance.currentFrameCount > 10)
                {
                    DrawPlayerShip(Player, TitleScreenCamera,true);
                    DrawWeaponsOnShip(ref Player, ref TitleScreenCamera);
                    DrawWeapons(TitleScreenCamera);
                    DrawParticles(TitleScreenCamera);
                    base.Draw(gameTime);
                }
            }

            // Reset the Render Target
            GraphicsDevice.SetRenderTarget((RenderTarget2D)null);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(MainMenuTarget, Vector2.Zero, Color.White);
            spriteBatch.End();

            bloom.Draw(gameTime);

        }



        #endregion

        #region Title To Main Menu Transition

        /// <summary>
        /// The zoom grows by 0.015 per call and the transition ends once it reaches 2, about 134
        /// calls when starting from 0.
        /// </summary>
        private void UpdateTitleToMainMenuTransition(GameTime gameTime)
        {
            TitleTransitionZoom += .015f;

            if (TitleTransitionZoom >= 2f)
            {
                TitleToMainMenuTransitionActive = false;
            }

        }

        /// <summary>
        /// Three passes in a fixed order: the full title image first, then the mask into the
        /// stencil buffer, then the border texture drawn only where the mask was written. Swapping
        /// the last two would test an unwritten stencil.
        /// </summary>
        private void DrawTitleToMainMenuTransition(GameTime gameTime)
        {
            // Draw the rendered title screen over the whole screen
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(MainMenuTarget, Vector2.Zero, Color.White);
            spriteBatch.End();

            // Enable Stencil
            // Write the reference value into the stencil buffer wherever the mask is drawn


            // Draw the growing mask
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, StencilMaskWrite, null);
            // The mask is centred on screen point (640, 600) and scaled by TitleTransitionZoom, so
            // the revealed area widens each update.
            spriteBatch.Draw(TitleScreenMask, new Vector2(640f, 600f), null, Color.White, 0f, new Vector2(TitleScreenMask.Width / 2, TitleScreenMask.Height / 2), TitleTransitionZoom, SpriteEffects.None, 1f);
            spriteBatch.End();

            // Enable Stencil again
            // Only draw where stencil == 1

            // Draw the menu border inside the mask
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, StencilMaskTest, null);
            // The menu border texture shows only inside the mask under the StencilMaskTest state.
            spriteBatch.Draw(MenuToBorderTargetTexture, Vector2.Zero, Color.White);
            spriteBatch.End();


        }

        #endregion

        #region Lock

        /// <summary>
        /// Polls all four pads in order. Each pad holding X calls BuyScreen with its own index, so
        /// two pads holding X both call it in the same update.
        /// </summary>
        private void UpdateLock()
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GamePad.GetState(i).IsButtonDown(Buttons.X))
                {
                    BuyScreen(i);
                }
            }
        }

        private void DrawLock()
        {
            spriteBatch.Draw(Lock, Vector2.Zero, Color.White);

            // signInCount counts down once per draw, so the sign-in notice stays up for that many
            // draws after being set.
            if (signInCount > 0)
            {
                signInCount--;
                spriteBatch.Draw(SignInNotification, Vector2.Zero, Color.White);
            }
        }        
        #endregion


        #region LoadFinalVideo
        /// <summary>
        /// Loads the collage texture and trailer song, then sets EndVideoLoaded.
        /// </summary>
        private void LoadEndingVideo()
        {
            TrailerText = Content.Load<Texture2D>("Content/Textures/Menu/UberCollage");
            TrailerTheme = Content.Load<Song>("Content/Sounds/Songs/Emriff");

            EndVideoLoaded = true;
        }

        #endregion

        #region LoadMainMenu
        /// <summary>
        /// Loads the menu textures and appends every option and sailboat. The lists are added to,
        /// not cleared, so the indices used below assume they start empty.
        /// </summary>
        private void LoadMainMenu(){

            LoadLoadingAnimation();

            SelectorOverlaySkip = Content.Load<Texture2D>("Content/Textures/Pause/PressToSkip");
            SelectorOverlayBack = Content.Load<Texture2D>("Content/Textures/Pause/SelectorBack");
            SelectorOverlay = Content.Load<Texture2D>("Content/Textures/Pause/Selector");
            SelectorOverlayB = Content.Load<Texture2D>("Content/Textures/Pause/SelectorB");
            SelectorOverlayY = Content.Load<Texture2D>("Content/Textures/Pause/FlareWarning");
            HighScoreScreen = Content.Load<Texture2D>("Content/Textures/Menu/HighScoreScreen");
            Lock = Content.Load<Texture2D>("Content/Textures/Menu/Lock");
            SignInNotification = Content.Load<Texture2D>("Content/Textures/Menu/SignInNotification");

            // MainMenuTheme takes whatever MainTheme holds at this point.
            MainMenuTheme = MainTheme;

            TrailerMask = Content.Load<Texture2D>("Content/Textures/Menu/AreYouSureMask");

            CampaignBanner = Content.Load<Texture2D>("Content/Textures/Menu/CampaignModeBanner");
            HorizonBackground = Content.Load<Texture2D>("Content/Textures/Menu/HorizonBackground");

            AreYouSureImage = Content.Load<Texture2D>("Content/Textures/Menu/AreYouSure");

            HelpBanner = Content.Load<Texture2D>("Content/Textures/Menu/HelpBanner");
            
            AreYouSureBoughtImage = Content.Load<Texture2D>("Content/Textures/Menu/AreYouSureBought");


            TutorialImage = Content.Load<Texture2D>("Content/Textures/Menu/Tutorial");
            ContactImage = Content.Load<Texture2D>("Content/Textures/Menu/Credits");

            // Menus

            MenuIntro = Content.Load<Texture2D>("Content/Textures/Menu/MenuIntro");

            //Main Menu Options
            Vector2 MainMenuBasePosition = new Vector2(275, 445);//Basepositions, where list starts
            // Each option sits 42 pixels below the one before, MainMenuCounter steps apart, e.g.
            // "Help" at counter 3 lands at (275, 571).
            Vector2 MainMenuPositionStep = new Vector2(0, 42);//StepInPosition, steps between options
            float MainMenuCounter = 0;//How many steps until draw

            {
                MainMenuOptions.Add(new MainMenuOption("Arcade Mode", MainMenuBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                MainMenuOptions.Add(new MainMenuOption("Story Mode", MainMenuBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;


                MainMenuOptions.Add(new MainMenuOption("High Scores", MainMenuBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                MainMenuOptions.Add(new MainMenuOption("Help", MainMenuBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                // "Unlock Full Game" is index 4 and "Return To Dashboard" index 5;
                // CheckAndSwitchToFullMode edits these two positions.
                MainMenuOptions.Add(new MainMenuOption("Unlock Full Game", MainMenuBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                MainMenuOptions.Add(new MainMenuOption("Return To Dashboard", MainMenuBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;
            }
            // The counter is reset so the next list starts at its own base position.
            MainMenuCounter = 0;

            //Campaign Menu
            Vector2 CampaignBasePosition = new Vector2(275, 505);//Basepositions, where list starts

            {
                // The campaign list starts 60 pixels lower than the main menu, at y 505.
                CampaignOptions.Add(new MainMenuOption("Start", CampaignBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                CampaignOptions.Add(new MainMenuOption("Load Game", CampaignBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                CampaignOptions.Add(new MainMenuOption("Difficulty Level:", CampaignBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;


                CampaignOptions.Add(new MainMenuOption("Return To Main Menu", CampaignBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;
            }
            MainMenuCounter = 0;

            //Help Menu
            Vector2 HelpBasePosition = new Vector2(275, 505);//Basepositions, where list starts

            {
                // The help list uses the same 505 base and 42-pixel step as the campaign list.
                HelpOptions.Add(new MainMenuOption("Tips", HelpBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                HelpOptions.Add(new MainMenuOption("Controls", HelpBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                HelpOptions.Add(new MainMenuOption("Credits", HelpBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;


                HelpOptions.Add(new MainMenuOption("Return To Main Menu", HelpBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

            }
            MainMenuCounter = 0;

            //BattleMode
            Vector2 ModeBasePosition = new Vector2(275, 445);//Basepositions, where list starts
            
            {
                // The battle list starts at the main menu's y of 445.
                BattleMenuOptions.Add(new MainMenuOption("Start", ModeBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                BattleMenuOptions.Add(new MainMenuOption("Change Map", ModeBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

                BattleMenuOptions.Add(new MainMenuOption("Return To Main Menu", ModeBasePosition + (MainMenuPositionStep * MainMenuCounter), 1));
                MainMenuCounter++;

            }

            // Five sailboats, each with a start point, two waypoints and a speed. They are
            // addressed as [0] to [4] in Add order, which matches only if MainMenuShips was empty.
            MainMenuShips.Add(new FriendlyShip(new Vector3(271, 0, 241), FriendlyShip.ShipType.Sailboat));
            MainMenuShips[0].Waypoints.Add(new Vector3(290, 0, 270));
            MainMenuShips[0].Waypoints.Add(new Vector3(253, 0, 300));
            MainMenuShips[0].Speed = 0.04f;
            MainMenuShips.Add(new FriendlyShip(new Vector3(300, 0, 241), FriendlyShip.ShipType.Sailboat));
            MainMenuShips[1].Waypoints.Add(new Vector3(300, 0, 270));
            MainMenuShips[1].Waypoints.Add(new Vector3(286, 0, 323));
            MainMenuShips[1].Speed = 0.03f;

            MainMenuShips.Add(new FriendlyShip(new Vector3(293, 0, 296), FriendlyShip.ShipType.Sailboat));
            MainMenuShips[2].Waypoints.Add(new Vector3(260, 0, 280));
            MainMenuShips[2].Waypoints.Add(new Vector3(286, 0, 300));
            MainMenuShips[2].Speed = 0.05f;
            MainMenuShips.Add(new FriendlyShip(new Vector3(270, 0, 276), FriendlyShip.ShipType.Sailboat));
            MainMenuShips[3].Waypoints.Add(new Vector3(310, 0, 270));
            MainMenuShips[3].Waypoints.Add(new Vector3(286, 0, 263));
            MainMenuShips[3].Speed = 0.06f;
            MainMenuShips.Add(new FriendlyShip(new Vector3(290, 0, 268), FriendlyShip.ShipType.Sailboat));
            MainMenuShips[4].Waypoints.Add(new Vector3(300, 0, 300));
            MainMenuShips[4].Waypoints.Add(new Vector3(286, 0, 323));
            MainMenuShips[4].Speed = 0.043f;

            
        }

        #endregion


        #region MainMenuTransition

        /// <summary>
        /// Only records the requested state; the switch happens on the next
        /// UpdateMainMenuTransition.
        /// </summary>
        private void ActivateMainMenuTransition(MainMenuState MainMenuNextState)
        {
            MainMenuNext = MainMenuNextState;
        }

        /// <summary>
        /// The state changes on the first update after activation. Alpha then rises 10 per update
        /// while at or below 245, e.g. from 0 it stops at 250.
        /// </summary>
        private void UpdateMainMenuTransition()
        {
            if (CurrentMainMenuState != MainMenuNext)
            {
                CurrentMainMenuState = MainMenuNext;
            }

            if (MainMenuAlpha <= 245)
            {
                MainMenuAlpha += 10;
            }
        }

        #endregion


        #region NonAttackInstance

        /// <summary>
        /// Loads the theme and makes a looping instance at 40% volume; nothing here starts
        /// playback.
        /// </summary>
        private void LoadNonAttackInstance()
        {
            NonAttackTheme = Content.Load<SoundEffect>("Content/Sounds/Songs/TorinoXAttack");
            NonAttackThemeInstance = NonAttackTheme.CreateInstance();
            NonAttackThemeInstance.Volume = .4f;
            NonAttackThemeInstance.IsLooped = true;
            NonAttackInstanceLoaded = true;
        }
        #endregion

        #region FindPlayer2
        /// <summary>
        /// Before player 2 joins, pads are scanned from One to Four. The first pad with A pressed,
        /// or PlayerIndex.One whenever Enter is held, ends the scan. It counts only if it is not
        /// player 1's pad, and in trial mode it opens the lock screen instead. After joining, B on
        /// player 2's pad drops them and turns multiplayer off.
        /// </summary>
        private void FindPlayer2()
        {
            if (!Player2Found)
            {
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    // Search for A button or Keyboard Enter
                    if (GamePad.GetState(i).Buttons.A == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter))
                    {
                        if (i != Player.playerIndex)
                        {
                            if (!Guide.IsTrialMode)
                            {
                                Player2Found = true;
                                Player2Index = i;
                            }
                            else
                            {
                                ShowLockScreen = true;
                            }
                        }

                        // The break also runs when player 1's own pad matches, so a later pad
                        // pressing A in the same frame is not seen until the next call.
                        break;
                    }
                }
            }
            else
            {
                if (GamePad.GetState(Player2Index).IsButtonDown(Buttons.B))
                {
                    Player2Found = false;
                    MultiPlayer = false;
                }
            }
        }

        /// <summary>
        /// The player 1 line is drawn only on Xbox, and the player 2 row sits 30 pixels below it.
        /// Each string gets a black shadow offset by one pixel, faded by MainMenuAlpha.
        /// </summary>
        private void DrawFindPlayer2()
        {

            Vector2 Player1BasePosition = new Vector2(800, 440);

            if (Xbox == true)
            {
                spriteBatch.DrawString(spriteFont, "Player 1: Active", Player1BasePosition + new Vector2(50,10) + Vector2.One, new Color(0, 0, 0, (int)MainMenuAlpha), 0.0f, Vector2.Zero,0.7f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(spriteFont, "Player 1: Active", Player1BasePosition + new Vector2(50,10), new Color(R, G, B, MainMenuAlpha), 0f, Vector2.Zero,0.7f, SpriteEffects.None, 0f);
            }

            Player1BasePosition += new Vector2(0, 30);
            //Player 2
            if (Player2Found == true)
            {
                spriteBatch.Draw(SelectorOverlayB, Player1BasePosition, Color.White);
                spriteBatch.DrawString(spriteFont, "Player 2: Active", Player1BasePosition + new Vector2(50,10) + Vector2.One, new Color(0, 0, 0, (int)MainMenuAlpha), 0.0f, Vector2.Zero,0.7f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(spriteFont, "Player 2: Active", Player1BasePosition + new Vector2(50,10), new Color(R, G, B, MainMenuAlpha), 0f, Vector2.Zero,0.7f, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(SelectorOverlay, Player1BasePosition, Color.White);
                spriteBatch.DrawString(spriteFont, "Player 2: Join Co Op", Player1BasePosition + new Vector2(50,10) + Vector2.One, new Color(0, 0, 0, (int)MainMenuAlpha), 0.0f, Vector2.Zero,0.7f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(spriteFont, "Player 2: Join Co Op", Player1BasePosition + new Vector2(50,10), new Color(255, 255, 255, (int)MainMenuAlpha), 0f, Vector2.Zero,0.7f, SpriteEffects.None, 0f);
            }
        }
        #endregion

        #region ShipBob

        /// <summary>
        /// Moves the ship's height between about -0.02 and 0.02 at 0.0001 per call, 400 calls per
        /// sweep. The roll angle swings between about -0.06 and 0.06 at 0.0005 per call, 240 calls
        /// per sweep. The differing periods keep the bob and rock out of step. The roll is returned
        /// as a rotation about Vector3.Forward.
        /// </summary>
        private Quaternion UpdateShipBob()
        {
            if (BobUp)
            {
                if (Player.Position.Y < .02f)
                {
                    Player.Position.Y += .0001f;
                }
                else
                {
                    BobUp = false;
                }
            }

            else
            {
                if (Player.Position.Y > -.02f)
                {
                    Player.Position.Y -= .0001f;
                }
                else
                {
                    BobUp = true;
                }
            }


            if (Rock1)
            {
                if (RollAngle < .06f)
                {
                    RollAngle += .0005f;
                }
                else
                {
                    Rock1 = false;
                }
            }

            else
            {
                if (RollAngle > -.06f)
                {
                    RollAngle -= .0005f;
                }
                else
                {
                    Rock1 = true;
                }
            }

            return Quaternion.CreateFromAxisAngle(Vector3.Forward, RollAngle);
        }

        #endregion

        #region CheckAndSwitchtoFullMode
        /// <summary>
        /// Outside trial mode, entry 4 takes the dashboard label and the old sixth entry is
        /// removed, leaving five options. The count check makes repeat calls harmless, but entry 4
        /// must exist.
        /// </summary>
        private void CheckAndSwitchToFullMode()
        {
            if (!Guide.IsTrialMode)
            {
                MainMenuOptions[4].Text = "Return To Dashboard";
                if (MainMenuOptions.Count == 6)
                {
                    MainMenuOptions.RemoveAt(5);
                }
            }
        }
        #endregion

        #region UpdateTrailer

        /// <summary>
        /// Counts down, and once below zero resets to ScreenCountValue and picks a random cell of
        /// an 8 by 8 grid of 320 by 200 cells. A pick therefore happens every ScreenCountValue + 1
        /// calls; e.g. Next(8) returning 3 gives X 960.
        /// </summary>
        private void UpdateTrailer()
        {
            ScreenCount--;
            if (ScreenCount < 0)
            {
                ScreenCount = ScreenCountValue;
                ScreenRectangle.X = RandWake.Next(8) * 320;
                ScreenRectangle.Y = RandWake.Next(8) * 200;
            }

        }
        #endregion

    }
}
