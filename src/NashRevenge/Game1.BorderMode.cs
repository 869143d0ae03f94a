/*
 * Renders the title and main-menu screen and runs the bookkeeping for the border pirate mode.
 * DrawMainMenu first renders the water's reflection and refraction maps, then draws the sky, a
 * backdrop sprite, 3D terrain, water, ships and menu text into MenuToBorderTarget, unbinds it and
 * draws it to the back buffer before bloom and full-screen overlays. UpdateBorderMenuAI drives the
 * player ship behind the menu with random turns and tricks, using UpdateShipTurnRotations to turn
 * steering input into rotation. The pirate-border methods handle level rewards, extra lives, the
 * flare warning, the spawn banner fade and the two kinds of reset after a death or game over.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Threading;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Draw Run

        #region MainMenu

        /// <summary>
        /// Draws one main-menu frame; what appears depends on CurrentMainMenuState and, for help
        /// screens, CurrentHelpSubState. Counters such as signInCount and MenuIntroAlpha are
        /// stepped here, so they advance once per drawn frame.
        /// </summary>
        void DrawMainMenu(GameTime gameTime)
        {
            // Game time in tenths of a second, passed to the water shader; for example 5000 ms
            // gives 50.
            float totalTime = (float)gameTime.TotalGameTime.TotalMilliseconds / 100;
            // The reflection and refraction maps must be rendered before the scene target is
            // bound, because DrawWater below samples them.
            DrawReflectionMap(gameTime, ref reflectionCam, false);
            DrawRefractionMap(gameTime, ref TitleScreenCamera, false);

            #region MenuToBorderTarget
            // Everything up to the end of the menu text is drawn off-screen into this target so it
            // can be composited, or handed to the transition effect, afterwards.
            GraphicsDevice.SetRenderTarget(MenuToBorderTarget);
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphics.GraphicsDevice.BlendState = BlendState.Additive;
            graphics.GraphicsDevice.Viewport = TitleScreenCamera.myViewport;


            // The skybox uses whatever camera it is given, so it is pointed at the title camera
            // before drawing.
            skyBox.Cam = TitleScreenCamera;
            skyBox.Draw(gameTime);

            // The backdrop sprite depends on the menu state; Intro and Main share one image, and
            // Campaign and Load share another. States not listed, such as LeaderBoard, draw no
            // backdrop here.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            switch (CurrentMainMenuState)
            {
                case MainMenuState.HelpOptions:
                    switch (CurrentHelpSubState)
                    {
                        case HelpSubState.Main:
                            spriteBatch.Draw(HelpBanner, Vector2.Zero, Color.White);
                            break;
                    }
                    break;
                case MainMenuState.Intro:
                case MainMenuState.Main:
                    spriteBatch.Draw(HorizonBackground, Vector2.Zero, Color.White);
                    break;
                case MainMenuState.Campaign:
                case MainMenuState.Load:
                    spriteBatch.Draw(CampaignBanner, Vector2.Zero, Color.White);
                    break;
            }
            spriteBatch.End();
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Opaque blending is restored before the 3D pass, since the terrain and models are
            // drawn after the sprite backdrop.
            GraphicsDevice.BlendState = BlendState.Opaque;

            //Lensflare changes a bunch of graphics device renderstates. doing it after this.

            lensFlare.View = TitleScreenCamera.myView;
            // The lens flare reads the camera's view and projection, which are copied in just
            // before its draw call.
            lensFlare.Projection = TitleScreenCamera.myProjection;
            lensFlare.Draw(gameTime, ref TitleScreenCamera);

            terrain.Draw(TitleScreenCamera, false);
            DrawBillboards(TitleScreenCamera, true);
            // The last argument selects the menu variant; reflectionCam is the same camera used
            // for the reflection map above.
            DrawWater(totalTime, TitleScreenCamera, reflectionCam, true);

            //Models
            DrawModelFBXLighted(ref BBS1, ref MainMenuShips[0].World, ref TitleScreenCamera, true);
            // Five menu ships are drawn, alternating between the two models BBS1 and BBS2, each at
            // its own world matrix.
            DrawModelFBXLighted(ref BBS2, ref MainMenuShips[1].World, ref TitleScreenCamera, true);
            DrawModelFBXLighted(ref BBS1, ref MainMenuShips[2].World, ref TitleScreenCamera, true);
            DrawModelFBXLighted(ref BBS2, ref MainMenuShips[3].World, ref TitleScreenCamera, true);
            DrawModelFBXLighted(ref BBS1, ref MainMenuShips[4].World, ref TitleScreenCamera, true);

            // The player ship is drawn through the title camera, so the ship steered by
            // UpdateBorderMenuAI appears behind the menu.
            DrawPlayerEverything(ref TitleScreenCamera, ref Player, gameTime, totalTime, true);
            #endregion

            #region FinalMenuDrawing

            // A second sprite batch draws the menu text on top of the 3D scene in the same render
            // target.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // Fixed layout for the Load screen: rows start at MenuY + 50 and are 40 pixels apart.
            float MenuX = 250;
            float MenuY = 360;
            // The highlighted option is drawn 1.5 times larger than its own Scale.
            float MenuScale = 1.5f;

            #region Draw States
            // The selector graphic is placed 40 pixels to the left of the highlighted text.
            Vector2 DepthOffset = new Vector2(-40, 0);

            // Every option is shifted up by 42 pixels per selected index, so the list scrolls and
            // the highlighted row stays near the same screen position; with index 2 every option
            // moves up 84 pixels.
            Vector2 StickyOffset = new Vector2(0, 42);
            Color ProperColor = new Color(R, G, B, MainMenuAlpha);
            // Text shadows use this fixed dark colour and fade with MainMenuAlpha in the same way
            // as the text.
            Color ShadowColor = new Color(3, 52, 72, (int)MainMenuAlpha);
            switch (CurrentMainMenuState)
            {
                #region Intro Main & Main
                case MainMenuState.Intro:
                case MainMenuState.Main:
                    // Each option is drawn twice: a shadow offset one pixel down and right, then
                    // the text itself. The highlighted option gets the selector, white text and
                    // the larger scale.
                    for (int i = 0; i < MainMenuOptions.Count; i++)
                    {
                        if (i == MenuSelectedIndex)
                        {
                            //Selecting, do a better drawing
                            spriteBatch.Draw(SelectorOverlay,
                                MainMenuOptions[i].Offset + DepthOffset - MenuSelectedIndex * StickyOffset,
                                new Color(255, 255, 255, (int)MainMenuAlpha));

                            spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text,
                                MainMenuOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                ShadowColor, 0, Vector2.Zero, MainMenuOptions[i].Scale * MenuScale, SpriteEffects.None, 0);


                            spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text,
                                MainMenuOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                new Color(255, 255, 255, (int)MainMenuAlpha), 0, Vector2.Zero, MainMenuOptions[i].Scale * MenuScale, SpriteEffects.None, 0);

                        }
                        else
                        {
                            spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text,
                                MainMenuOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                ShadowColor, 0, Vector2.Zero, MainMenuOptions[i].Scale, SpriteEffects.None, 0);

                            spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text,
                                MainMenuOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                ProperColor, 0, Vector2.Zero, MainMenuOptions[i].Scale, SpriteEffects.None, 0);
                        }
                    }
                    // signInCount counts down once per drawn frame, so the sign-in notice stays up
                    // for as many frames as the counter was set to.
                    if (signInCount > 0)
                    {
                        signInCount--;
                        spriteBatch.Draw(SignInNotification, Vector2.Zero, Color.White);
                    }
                    break;
                #endregion

                #region Campaign
                case MainMenuState.Campaign:
                    // The label of option 2 is rewritten every frame, and the difficulty name is
                    // drawn over the same spot as separate, coloured text.
                    CampaignOptions[2].Text = "Difficulty: ";
                    // Only the values 0, 7 and 20 are handled; any other value keeps the
                    // DifficultyText and DifficultyColor from a previous frame.
                    switch (GlobalDifficulty)
                    {
                        case 0:
                            DifficultyColor = Color.Yellow;
                            // The leading spaces push the difficulty name past the "Difficulty: "
                            // label, since both strings are drawn at the same offset.
                            DifficultyText = "            Amateur Hunter";
                            break;
                        case 7:
                            DifficultyColor = Color.Orange;
                            DifficultyText = "            Skilled Hunter";
                            break;
                        case 20:
                            DifficultyColor = Color.Red;
                            DifficultyText = "            Master Hunter";
                            // In trial mode the hardest difficulty is marked as locked.
                            if (Guide.IsTrialMode)
                                DifficultyText += " (LOCKED)";
                            break;
                    }
                    // Drawn the same way as the main options, with option 2 also getting the
                    // difficulty name in its difficulty colour.
                    for (int i = 0; i < CampaignOptions.Count; i++)
                    {
                        if (i == MenuSelectedIndex)
                        {
                            //Selecting, do a better drawing
                            spriteBatch.Draw(SelectorOverlay,
                                CampaignOptions[i].Offset + DepthOffset - MenuSelectedIndex * StickyOffset,
                                new Color(255, 255, 255, (int)MainMenuAlpha));

                            spriteBatch.DrawString(spriteFont, CampaignOptions[i].Text,
                                CampaignOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                ShadowColor, 0, Vector2.Zero, CampaignOptions[i].Scale * MenuScale, SpriteEffects.None, 0);


                            spriteBatch.DrawString(spriteFont, CampaignOptions[i].Text,
                                CampaignOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                new Color(255, 255, 255, (int)MainMenuAlpha), 0, Vector2.Zero, CampaignOptions[i].Scale * MenuScale, SpriteEffects.None, 0);
                            // The difficulty name copies the highlighted style: the same one-pixel
                            // shadow and 1.5 scale, with the colour faded by MainMenuAlpha.
                            if (i == 2)
                            {
                                spriteBatch.DrawString(spriteFont, DifficultyText,
                                CampaignOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                ShadowColor, 0, Vector2.Zero, CampaignOptions[i].Scale * MenuScale, SpriteEffects.None, 0);


                                spriteBatch.DrawString(spriteFont, DifficultyText,
                                    CampaignOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                    new Color(DifficultyColor, MainMenuAlpha), 0, Vector2.Zero, CampaignOptions[i].Scale * MenuScale, SpriteEffects.None, 0);
                            }
                        }
                        else
                        {
                            spriteBatch.DrawString(spriteFont, CampaignOptions[i].Text,
                                CampaignOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                ShadowColor, 0, Vector2.Zero, CampaignOptions[i].Scale, SpriteEffects.None, 0);

                            spriteBatch.DrawString(spriteFont, CampaignOptions[i].Text,
                                CampaignOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                ProperColor, 0, Vector2.Zero, CampaignOptions[i].Scale, SpriteEffects.None, 0);
                            // When not highlighted, the difficulty name uses the normal scale and
                            // its full colour without menu fading.
                            if (i == 2)
                            {
                                spriteBatch.DrawString(spriteFont, DifficultyText,
                                CampaignOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                ShadowColor, 0, Vector2.Zero, CampaignOptions[i].Scale, SpriteEffects.None, 0);

                                spriteBatch.DrawString(spriteFont, DifficultyText,
                                CampaignOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                DifficultyColor, 0, Vector2.Zero, CampaignOptions[i].Scale, SpriteEffects.None, 0);
                            }
                        }

                    }
                    if (signInCount > 0)
                    {
                        signInCount--;
                        spriteBatch.Draw(SignInNotification, Vector2.Zero, Color.White);
                    }
                    break;
                #endregion

                #region Future Leaderboard
                // This state draws nothing inside the render target; its scores are drawn after
                // bloom further down.
                case MainMenuState.LeaderBoard:
                    break;
                #endregion

                #region Help Options
                case MainMenuState.HelpOptions:
                    switch (CurrentHelpSubState)
                    {
                        #region Main
                        case HelpSubState.Main:
                            // Drawn with the same shadow, selector and scrolling offset as the
                            // main options.
                            for (int i = 0; i < HelpOptions.Count; i++)
                            {
                                if (i == MenuSelectedIndex)
                                {
                                    //Selecting, do a better drawing
                                    spriteBatch.Draw(SelectorOverlay,
                                        HelpOptions[i].Offset + DepthOffset - MenuSelectedIndex * StickyOffset,
                                        new Color(255, 255, 255, (int)MainMenuAlpha));

                                    spriteBatch.DrawString(spriteFont, HelpOptions[i].Text,
                                        HelpOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                        ShadowColor, 0, Vector2.Zero, HelpOptions[i].Scale * MenuScale, SpriteEffects.None, 0);


                                    spriteBatch.DrawString(spriteFont, HelpOptions[i].Text,
                                        HelpOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                        new Color(255, 255, 255, (int)MainMenuAlpha), 0, Vector2.Zero, HelpOptions[i].Scale * MenuScale, SpriteEffects.None, 0);

                                }
                                else
                                {
                                    spriteBatch.DrawString(spriteFont, HelpOptions[i].Text,
                                        HelpOptions[i].Offset + Vector2.One - MenuSelectedIndex * StickyOffset,
                                        ShadowColor, 0, Vector2.Zero, HelpOptions[i].Scale, SpriteEffects.None, 0);

                                    spriteBatch.DrawString(spriteFont, HelpOptions[i].Text,
                                        HelpOptions[i].Offset - MenuSelectedIndex * StickyOffset,
                                        ProperColor, 0, Vector2.Zero, HelpOptions[i].Scale, SpriteEffects.None, 0);
                                }
                            }
                            break;
                        #endregion

                        #region SubStates
                        case HelpSubState.Controls:
                            spriteBatch.Draw(TutorialImage, Vector2.Zero, Color.White);
                            break;
                        case HelpSubState.Tips:
                            spriteBatch.Draw(TipScreenMainMenu, Vector2.Zero, Color.White);
                            // Only the TipRectangle part of the tips texture is drawn at
                            // TipPosition, so the visible tip is chosen by moving that rectangle.
                            spriteBatch.Draw(TipsScreen, TipPosition, TipRectangle, Color.White);
                            break;
                        case HelpSubState.Contact:
                            spriteBatch.Draw(ContactImage, Vector2.Zero, Color.White);
                            break;
                        #endregion
                    }
                    break;

                #endregion

                #region Load
                case MainMenuState.Load:
                    // Save names are listed from y = 410 (MenuY + 50); row i sits 40 pixels lower
                    // per index, so row 1 is at 450. Each name gets a black shadow one pixel down
                    // and right.
                    for (int i = 0; i < Names.Count; i++)
                    {
                        spriteBatch.DrawString(spriteFont, Names[i].DisplayName, Vector2.One + new Vector2(MenuX, MenuY + 50 + 40 * i), new Color(0, 0, 0, (int)MainMenuAlpha));
                        if (i == MenuSelectedIndex)
                        {
                            spriteBatch.DrawString(spriteFont, Names[i].DisplayName,
                                new Vector2(MenuX, MenuY + 50 + 40 * i),
                                new Color(255, 255, 255, (int)MainMenuAlpha));
                            // Here the selector is placed 35 pixels left of the name, and the list
                            // does not scroll with the selection.
                            spriteBatch.Draw(SelectorOverlay, new Vector2(MenuX - 35, MenuY + 50 + 40 * i),
                                new Color(255, 255, 255, (int)MainMenuAlpha));
                        }
                        else
                            spriteBatch.DrawString(spriteFont, Names[i].DisplayName, new Vector2(MenuX, MenuY + 50 + 40 * i), ProperColor);
                    }
                    // A frame countdown like signInCount keeps the "Game Loaded" text visible for
                    // a set number of frames.
                    if (ShowGameLoadedNotificationCount > 0)
                    {
                        ShowGameLoadedNotificationCount--;
                        spriteBatch.DrawString(spriteFont, "Game Loaded", new Vector2(400, 400), Color.Green);
                    }
                    break;
                    #endregion
            }
            #endregion

            // The lock screen is drawn inside the same batch, over all menu states.
            if (ShowLockScreen)
            {
                DrawLock();
            }
            spriteBatch.End();
            #endregion

            #region PostMenu Drawing
            // The render target must be unbound before it is drawn as a texture, because the texture cannot be
            // read while it is still set as the target.
            GraphicsDevice.SetRenderTarget(null);
            // A render target is itself a texture, so it can be drawn directly once it is no
            // longer bound.
            MenuToBorderTargetTexture = MenuToBorderTarget;
            // While the title-to-menu transition runs, it is responsible for presenting the frame.
            // Otherwise the captured scene is drawn full screen, unless the menu-to-battle
            // transition is active.
            if (TitleToMainMenuTransitionActive)
            {
                DrawTitleToMainMenuTransition(gameTime);
            }
            else
            {
                if (!MenuToBattleTransition)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    spriteBatch.Draw(MenuToBorderTargetTexture, Vector2.Zero, Color.White);
                    spriteBatch.End();
                }
            }

            // Bloom runs after the scene is on the back buffer, so the overlays drawn after it are
            // not bloomed.
            bloom.Draw(gameTime);

            if (CurrentMainMenuState == MainMenuState.Intro && !TitleToMainMenuTransitionActive)
            {
                // The intro image fades in by 5 alpha steps per frame, reaching full opacity after
                // 51 frames from zero. The clamp is applied before the cast to byte, so the value
                // stops at 255 instead of wrapping.
                MenuIntroAlpha = (byte)MathHelper.Clamp(MenuIntroAlpha + 5, 0, 255);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                spriteBatch.Draw(MenuIntro, Vector2.Zero, new Color(Color.White, MenuIntroAlpha));
                spriteBatch.End();
            }

            // The leaderboard is drawn after bloom with its own sprite batch.
            if (CurrentMainMenuState == MainMenuState.LeaderBoard)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                DrawGlobalScores();
                spriteBatch.End();
            }
            if (CurrentMainMenuState == MainMenuState.AreYouSure)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                // Trial players see the purchase prompt with the trailer text cut from
                // ScreenRectangle into a 640 by 400 box under a mask. Other players see the
                // thank-you image.
                if (Guide.IsTrialMode)
                {
                    spriteBatch.Draw(AreYouSureImage, Vector2.Zero, Color.White);
                    spriteBatch.Draw(TrailerText, new Rectangle(320, 200, 640, 400), ScreenRectangle, Color.White);
                    spriteBatch.Draw(TrailerMask, Vector2.Zero, Color.White);
                }
                else
                { //thank you screen
                    spriteBatch.Draw(AreYouSureBoughtImage, Vector2.Zero, Color.White);
                }

                spriteBatch.End();
            }
            #endregion
        }
        #endregion

        #endregion
        #region Updates

        #region Shared
        /// <summary>
        /// Turns the ship's steering value into rotation each frame. desiredSideWaysRotation decays
        /// to 98 percent per call and is capped by throttle, and a small share of it turns
        /// DesiredRotation about the downward Y axis. Rotation then follows DesiredRotation only
        /// partly. For example, a desired value of 0.1 becomes 0.098, turnRotation 0.0784 and
        /// sideWayRotation 0.0049.
        /// </summary>
        void UpdateShipTurnRotations(ref PlayerShip Play)
        {
            Play.leftRightRot = 0;
            Play.sideWayRotation = 0;
            Play.desiredSideWaysRotation = MathHelper.Lerp(0, Play.desiredSideWaysRotation, .98f);
            Play.turnRotation = Play.desiredSideWaysRotation * .8f;
            // Because sideWayRotation was just zeroed, this works out to 5 percent of the decayed
            // desired value.
            Play.sideWayRotation = MathHelper.Lerp(Play.sideWayRotation, Play.desiredSideWaysRotation, .05f);

            //throttle changes max rotation
            float ThrottleEffect = 25f;
            // The cap is 25 times the absolute thrust in either direction; at thrust 0.002 the
            // desired value is held within ±0.05. It is applied after sideWayRotation is computed,
            // so it only takes effect on the next call.
            if (Play.desiredSideWaysRotation > 0)
                Play.desiredSideWaysRotation = Math.Min(Math.Abs(Play.thrust) * ThrottleEffect, Play.desiredSideWaysRotation);
            else
                Play.desiredSideWaysRotation = Math.Max(-Math.Abs(Play.thrust) * ThrottleEffect, Play.desiredSideWaysRotation);

            Quaternion SidewaysRotation = Quaternion.CreateFromAxisAngle(
                   new Vector3(0, -1, 0),
                   Play.sideWayRotation * Play.TurnDragFactor);

            Play.DesiredRotation = Play.DesiredRotation * SidewaysRotation;
            // Lerp weight 0.75 toward the current rotation means Rotation moves a quarter of the
            // way to DesiredRotation per call, which smooths the turn.
            Play.Rotation = Quaternion.Lerp(Play.DesiredRotation, Play.Rotation, .75f);
            // Accumulates the total sideways rotation applied over the frames.
            Play.SideWaysRotation += Play.sideWayRotation;

        }
        #endregion

        #region BorderMenu AI

        /// <summary>
        /// Drives the player ship behind the title screen with no player input. It runs the normal
        /// weapon, movement, collision, camera and wake updates, then adds random turns and tricks.
        /// Health is held at 95 percent of maximum.
        /// </summary>
        void UpdateBorderMenuAI(GameTime gameTime)
        {
            UpdateTricks();
            UpdateParticles(gameTime);
            activeLockIndex = lockedIndex;
            UpdateWeapons(ref Player);
            UpdateBulletPositions();
            UpdateTargetLock(ref Player);

            // Keeps the unattended ship within -200 to 680 on X and Z so it stays in the area the
            // title camera shows.
            Player.DesiredPosition.X = MathHelper.Clamp(Player.DesiredPosition.X, -200, 680);
            Player.DesiredPosition.Z = MathHelper.Clamp(Player.DesiredPosition.Z, -200, 680);



            UpdatePlayerShipNoInput(gameTime, ref Player, ref TitleScreenCamera, true);
            UpdateShipTurnRotations(ref Player);
            UpdateCollision(ref Player);
            UpdateCamera(SinglePlayerCamera, gameTime, ref Player);
            lensFlare.UpdateStuff(ref TitleScreenCamera);


            UpdateWake(ref Player);

            // EnemyInfo is emptied every frame before movie instances are updated.
            EnemyInfo.Clear();
            UpdateMovieInstances(gameTime, ref TitleScreenCamera);

            UpdateParticles(gameTime);
            base.Update(gameTime);

            #region Ship Updating

            #region ShipMagnetization
            // Guided weapons are processed only on frames when the weapon update reported a
            // change.
            if (WeaponsUpdated)
            {
                GuidedWeaponParticleAndRemove();
            }
            AddAllSplashes();

            #endregion

            // If acceleration drops below 0.001, it climbs by 0.0001 per frame until it reaches
            // that level.
            if (Player.acceleration < .001f)
            {
                Player.acceleration += .0001f;
            }
            // Tricks are picked at random out of 1000. Only the values 40 and 60
            // do anything, and only when no roll or backflip is running, so tricks do not overlap.
            switch (RandWake.Next(1000))
            {
                case 3:
                    break;
                case 20:
                    break;
                case 40:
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

            

            // While turning, each frame adds a random amount between 0 and 1/80 to the steering
            // value, positive for left and negative for right. UpdateShipTurnRotations then decays
            // and caps it.
            switch (currentTitleShipState)
            {
                case TitleShipState.left:
                    Player.desiredSideWaysRotation += (float)RandWake.NextDouble() / 80;
                    break;
                case TitleShipState.right:
                    Player.desiredSideWaysRotation -= (float)RandWake.NextDouble() / 80;
                    break;
            }
            // Pinned every frame so the title-screen ship never appears damaged.
            Player.health = Player.MaxHealth * .95f;
            UpdatePostProcessing();
            TurnCount--;
            // Each direction lasts a random 0 to 159 frames, then a new direction is picked at
            // random. A draw of 0 expires on the next frame.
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
            #endregion
        }
        #endregion

        #region Pirate Border
        /// <summary>
        /// Fades the spawn banner in and out as outSideBoundsCount passes from 100 to 300. Values
        /// from 101 to 199 fade in up to 254 and values from 200 to 299 fade out. For example, 150
        /// gives a factor of 0.5 and alpha 127, and 250 also gives 127 on the way out. All other
        /// values, including exactly 100, hide it.
        /// </summary>
        void UpdateEnemySpawnBanner()
        {
            if (outSideBoundsCount < 200 && outSideBoundsCount > 100)
            {
                EnemySpawnBannerFadeFactor = (outSideBoundsCount - 100f) / 100f;
                SpawnBannerAlpha = (byte)MathHelper.Lerp(0, 254, EnemySpawnBannerFadeFactor);
            }
            else if (outSideBoundsCount >= 200 && outSideBoundsCount < 300)
            {
                EnemySpawnBannerFadeFactor = (outSideBoundsCount - 200f) / 100f;
                SpawnBannerAlpha = (byte)MathHelper.Lerp(254, 0, EnemySpawnBannerFadeFactor);
            }
            else
                SpawnBannerAlpha = 0;
        }
        /// <summary>
        /// Must be called inside an open sprite batch. It draws the banner and the level number at
        /// the current fade alpha.
        /// </summary>
        void DrawEnemySpawnBanner()
        {
            spriteBatch.Draw(EnemySpawnBanner, EnemySpawnBannerPos, new Color(Color.White, SpawnBannerAlpha));
            int LevelNumber = BorderPirateLevelNumber;
            // Before the enemies spawn, the banner shows the number of the level about to start,
            // which is one above BorderPirateLevelNumber.
            if (!EnemiesSpawned)
                LevelNumber++;
            spriteBatch.DrawString(spriteFont, LevelNumber.ToString(), new Vector2(780, 355), new Color(Color.Red, SpawnBannerAlpha), 0, Vector2.Zero, 2, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Gets lives and genreates lives string. not borderspec
        /// </summary>
        void UpdateLivesString()
        {
            // Builds one "  @" mark per life and starts a new line after the fourth mark. Five
            // lives give four marks, a line break, then one mark; zero lives give an empty string.
            LivesString = "";
            for (int i = 0; i < Player.BorderLives; i++)
            {
                LivesString += "  @";
                if (i == 3)
                    LivesString += "\n";
            }
        }
        #region Flare Timer Funcs

        /// <summary>
        /// Clears the flare state so the warning can trigger again.
        /// </summary>
        void ResetFlareTimer()
        {
            FlarePressed = false;
            ShowFlareNotification = false;
            FlareTimer = 0;
        }
        /// <summary>
        /// Called once per frame. While no flare has been pressed, two or more incoming missiles
        /// turn the warning on, and it stays on until a flare is pressed. While it shows,
        /// FlareColor's alpha pulses by 3 per frame between roughly 5 and 250. After a flare is
        /// pressed, the warning is off and the timer resets after 600 frames.
        /// </summary>
        void UpdateFlareTimer()
        {
            if (!FlarePressed)
            {
                if (IncomingMissileCount > 1)
                {
                    ShowFlareNotification = true;
                }
                if (ShowFlareNotification)
                {
                    if (FlareColorUp)
                    {
                        // The bounds turn the pulse before the byte alpha can wrap past 255 or
                        // below 0.
                        FlareColor.A += 3;
                        if (FlareColor.A > 250)
                        {
                            FlareColorUp = false;
                        }
                    }
                    else
                    {
                        FlareColor.A -= 3;
                        if (FlareColor.A < 5)
                        {
                            FlareColorUp = true;
                        }
                    }
                }
            }
            else
            {
                FlareTimer++;
                if (FlareTimer > 600)
                {
                    ResetFlareTimer();
                }
                ShowFlareNotification = false;
            }
        }
        #endregion

        /// <summary>
        /// Gives the level-completion rewards. Score rises by (level - 1) × 2000 × lives / 4; level
        /// 3 with 3 lives adds 2 × 2000 × 0.75 = 3000, and level 1 adds nothing.
        /// </summary>
        void AddNextLevelStuff()
        {
            ResetFlareTimer();
            BorderPirateScore += (int)((BorderPirateLevelNumber - 1) * 2000 * (Player.BorderLives / 4f));
            // At most one extra life is checked per call. The target doubles each time it is
            // passed (15000, 30000, 60000), and LivesGiven counts even when the 8-life cap stops
            // the life itself from being added.
            if (BorderPirateScore > NextLifeTarget)
            {
                LivesGiven++;
                NextLifeTarget *= 2;
                if (Player.BorderLives < 8)
                {
                    Player.BorderLives++;
                    UpdateLivesString();
                }
            }
            // Money reward by level; any level number outside 1 to 10, including above 10, pays
            // 6500.
            switch (BorderPirateLevelNumber)
            {
                case 1:
                    AddPlayerMoney(250);
                    break;
                case 2:
                    AddPlayerMoney(400);
                    break;
                case 3:
                    AddPlayerMoney(550);
                    break;
                case 4:
                    AddPlayerMoney(750);
                    break;
                case 5:
                    AddPlayerMoney(1000);
                    break;
                case 6:
                    AddPlayerMoney(2000);
                    break;
                case 7:
                    AddPlayerMoney(3000);
                    break;
                case 8:
                    AddPlayerMoney(4000);
                    break;
                case 9:
                    AddPlayerMoney(5500);
                    break;
                case 10:
                    AddPlayerMoney(6500);
                    break;
                default:
                    AddPlayerMoney(6500);
                    break;
            }
        }

        /// <summary>
        /// Resets for reload.
        /// </summary>
        /// <param name="TotalReset">Total Reset vs. From Dead</param>
        void ResetPirateBorderMode(bool TotalReset)
        {
            // The player is reset in both cases. A total reset then restores a whole new run; a
            // death reset clears only the enemies and steps the level back.
            Player.Reset();
            if (TotalReset)
            {
                Sprites.Clear();
                GameOver = false;
                LivesGiven = 0;
                // First extra life is awarded above 15000 points; AddNextLevelStuff doubles this
                // after each award.
                NextLifeTarget = 15000;

                BorderPirateScore = 0;//reset to 0
                Player.BorderLives = 3; //starts as 3.
                UpdateLivesString();
                Player.Position = new Vector3(250, 0, 255);
                Player.DesiredPosition = Player.Position;
                Player.acceleration = .0005f;
                CurrentGameState = GameState.SinglePlayer;

                #region Pirate Level and Enemy Clear Stuff
                BorderPirateLevelCount = BorderPirateLevelCountStartValue;
                BorderModePiratesKilled = 0;                         //kills starts at 0
                BorderPirateLevelNumber = 0;                             //we use this + 1
                BorderPirateCount = 0;
                // Restores the counter that UpdateEnemySpawnBanner uses to time the banner fade.
                outSideBoundsCount = outSideBoundsCountValue;

                // With EnemiesSpawned false, the spawn banner shows BorderPirateLevelNumber + 1,
                // which is 1 after this reset.
                EnemiesSpawned = false; // resets spawning so that they wait
                BorderPirateCount = 0;
                EnemyShips.Clear();
                Turrets.Clear();
                FriendlyShips.Clear();
                GuidedWeapons.Clear();
                #endregion

                #region Flare Timer stuff should be encapsulated
                ResetFlareTimer();
                #endregion

                #region Cash and whatnot
                DeployerCount = 0; //PirateHQ STUFF
                Player.Money = 0; //zero out money
                Player.MoneyCollected = 0;
                // Reapplies the current weather as part of the reset.
                ChangeWeather(CurrentWeather);

                #region overlay stuff

                ShowLargeOverlayText = false;
                #endregion

                #region Tutorialish Class Variable Stuff
                // These flags put the run back into its first-time state, with the tutorial on and
                // the map hidden.
                BorderTutorial = true;
                ResetPlayerStats();
                ShowMap = false;
                BorderMenuFirstRun = true;
                HasBeenToTimbers = false;
                #endregion
                #endregion
            }
            else
            {
                EnemyShips.Clear();
                Turrets.Clear();
                FriendlyShips.Clear();
                DeployerCount = 0;

                #region Pirate Level and Enemy Clear Stuff
                // Steps the level count back by one; the life lost is taken off by BorderModeDead
                // before this call.
                BorderPirateLevelNumber--;
                UpdateLivesString();
                GuidedWeapons.Clear();
                #endregion

                // Marks that the next start comes from a death, not from a new game.
                FromDead = true;
            }
        }
        /// <summary>
        /// Switches to appropriate state.
        /// </summary>
        void BorderModeDead()
        {
            // On a normal death a life is removed, the level is partly reset and play resumes
            // through a transition. When GameOver is already set, everything is reset and the
            // transition goes back to the border menu.
            if (!GameOver)
            {
                Player.BorderLives--;
                UpdateLivesString();
                ResetPirateBorderMode(false);
                ActivateTransition(GameSubState.Playing);
            }
            else
            {
                ResetPirateBorderMode(true);
                ActivateTransition(GameSubState.BorderMenu);
            }
        }
        #endregion
        #endregion
    }
}
