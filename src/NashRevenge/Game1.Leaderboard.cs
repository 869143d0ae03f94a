/*
 * Runs the animated change between the main menu and the border level, the local and global
 * high-score lists, controller rumble, and the in-game sprite HUD, and declares small data types
 * used elsewhere in the game. ActivateMenuToBorderTransition picks the direction and starting
 * zoom. UpdateMenuToBorderTransition steps the zoom on each call until it leaves its range.
 * DrawMenuToBorderTransition composites the frame with that zoom and checks
 * ThreadLoadingInProgress, which ThreadLoadLevel holds true while a level loads. Scores flow from
 * AddHighScore to the global component and into UpdateLeaderBoard, which keeps ScoreList as a
 * descending top ten that DrawGlobalScores shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Renders the full single-player scene into MainMenuTarget, then restores the back buffer.
        /// The refraction and reflection passes run before MainMenuTarget is bound, and the scene
        /// pass then draws sky, lens flare, water, terrain, billboards, particles, components,
        /// player, weather and the border menu in that order.
        /// </summary>
        private void DrawBorderTarget(GameTime gameTime)
        {
            DrawRefractionMap(gameTime, ref SinglePlayerCamera, false);
            DrawReflectionMap(gameTime, ref reflectionCam, false);
            GraphicsDevice.SetRenderTarget(MainMenuTarget);
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphics.GraphicsDevice.BlendState = BlendState.Additive;
            graphics.GraphicsDevice.Viewport = SinglePlayerCamera.myViewport;
            skyBox.Cam = SinglePlayerCamera;
            skyBox.Draw(gameTime);
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            lensFlare.View = SinglePlayerCamera.myView;
            lensFlare.Projection = SinglePlayerCamera.myProjection;
            lensFlare.Draw(gameTime, ref SinglePlayerCamera);
            // Total elapsed milliseconds divided by 100, so 5000 ms gives 50.0; the same value
            // drives both the water and the player drawing below.
            float totalTime = (float)gameTime.TotalGameTime.TotalMilliseconds / 100.0f;
            DrawWater(totalTime, SinglePlayerCamera, reflectionCam, true);
            // LOD is assigned on every call just before terrain.Draw, so this pass always draws at
            // 35 whatever value was set before.
            terrain.LOD = 35;
            terrain.Draw(SinglePlayerCamera, false);
            DrawBillboards(SinglePlayerCamera, false);
            DrawParticles(SinglePlayerCamera);
            // Game.Draw draws the registered drawable components, so they land in MainMenuTarget
            // between the particles and the player.
            base.Draw(gameTime);
            DrawPlayerEverything(ref SinglePlayerCamera, ref Player, gameTime, totalTime, true);
            DrawWeather(gameTime, SinglePlayerCamera);
            DrawBorderMenu(gameTime);
            // Switching back to the back buffer lets DrawMenuToBorderTransition's sprite passes
            // composite the target onto the screen.
            GraphicsDevice.SetRenderTarget(null);
        }

		/// <summary>
		/// While the loading thread runs, the 3D scene is not redrawn; the previously rendered
		/// target is shown full screen, bloom is applied, and the loading animation goes on top.
		/// Otherwise the target scene is redrawn each frame and revealed through a stencil mask
		/// whose size follows TitleTransitionZoom.
		/// </summary>
		private void DrawMenuToBorderTransition(GameTime gameTime)
		{
            if (!ThreadLoadingInProgress)
            {
                if (MenuToBattleTransition)
                {
                    DrawBorderTarget(gameTime);
                }
                else
                {
                    DrawMainMenu(gameTime);
                }
            }
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // During a load on the way back to the menu, the last MainMenuTarget frame stands in
            // as the backdrop; in every other case MenuToBorderTargetTexture does.
            if (!MenuToBattleTransition && ThreadLoadingInProgress)
            {
                spriteBatch.Draw(MainMenuTarget, Vector2.Zero, Color.White);
            }
            else
            {
                spriteBatch.Draw(MenuToBorderTargetTexture, Vector2.Zero, Color.White);
            }
            spriteBatch.End();
            if (!ThreadLoadingInProgress)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, StencilMaskWrite, null);
                // The origin is the mask's centre, so scaling by TitleTransitionZoom grows or
                // shrinks it about the point (640, 600); at zoom 0 it covers nothing.
                spriteBatch.Draw(TitleScreenMask, new Vector2(640.0f, 600.0f), null, Color.White, 0f, new Vector2(TitleScreenMask.Width / 2, TitleScreenMask.Height / 2), TitleTransitionZoom, SpriteEffects.None, 0f);
                spriteBatch.End();
                // The second pass draws MainMenuTarget under StencilMaskTest, which compares
                // against the stencil values the mask pass above left in the buffer.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, StencilMaskTest, null);
                spriteBatch.Draw(MainMenuTarget, Vector2.Zero, Color.White);
                spriteBatch.End();
            }
            // Bloom runs every frame, including while loading, and the loading animation is drawn
            // after it, so the bloom does not affect that animation.
            bloom.Draw(gameTime);
            if (ThreadLoadingInProgress)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                DrawLoadingAnimation();
                spriteBatch.End();
            }
        }

		/// <summary>
		/// Towards battle the zoom starts at 0 and grows; back to the menu it starts at 2 and
		/// shrinks. UpdateMenuToBorderTransition steps it by 0.015 until it leaves the range 0
		/// to 2.
		/// </summary>
		private void ActivateMenuToBorderTransition(bool MenuToBattle)
		{
                MenuToBattleTransition = MenuToBattle;
                if (MenuToBattle)
                {
                    // ThreadLoadLevel copies DesiredBorderLevel into level, so this choice of 3
                    // toward battle or 2 toward the menu decides what gets loaded.
                    DesiredBorderLevel = 3;
                    TitleTransitionZoom = 0.0f;
                }
                else
                {
                        DesiredBorderLevel = 2;
                    TitleTransitionZoom = 2.0f;
                }
                MenuToBorderTransitionActive = true;
		}

		/// <summary>
		/// ThreadLoadingInProgress is true for the whole load and map refresh;
		/// DrawMenuToBorderTransition reads it to stop redrawing the scene and to show the loading
		/// animation instead.
		/// </summary>
		private void ThreadLoadLevel()
		{
			ThreadLoadingInProgress = true;
			level = DesiredBorderLevel;
			LoadLevel( true);
			UpdateBorderMenuMaps();
			ThreadLoadingInProgress = false;
		}

		/// <summary>
		/// Each call moves the zoom by 0.015, so crossing the 0 to 2 range takes about 134 calls:
		/// from 0, step 133 gives about 1.995 and step 134 about 2.01, which ends it. The zoom is
		/// not clamped, so it finishes just past the bound. Only the return to the menu changes
		/// CurrentGameState and the menu state; the battle direction only clears the active flag.
		/// </summary>
		private void UpdateMenuToBorderTransition()
		{
            if (MenuToBattleTransition)
            {
                TitleTransitionZoom += 0.015f;
                if (TitleTransitionZoom > 2.0f)
                {
                    MenuToBorderTransitionActive = false;
                }
            }
            else
            {
                TitleTransitionZoom -= 0.015f;
                if (TitleTransitionZoom < 0.0f)
                {
                    MenuToBorderTransitionActive = false;
                    CurrentGameState = GameState.Menu;
                    CurrentMainMenuState = MainMenuState.Main;
                }
            }
		}

        /// <summary>
        /// Appends ten placeholder entries scoring 0 without clearing the list first, so a second
        /// call leaves twenty. These entries let UpdateLeaderBoard's ten selection passes always
        /// find a candidate.
        /// </summary>
        private void SetupLeaderboard()
        {
            NHighScore highscore;
            for (int i = 0; i < 10; i++)
            {
                highscore.Name = "Nobody";
                highscore.Score = 0;
                ScoreList.Add(highscore);
            }
        }

        /// <summary>
        /// Returns the gamertag of the first signed-in gamer whose PlayerIndex matches, or "Guest"
        /// when no signed-in gamer has that index.
        /// </summary>
        public static String NameFromPlayer(PlayerIndex player)
        {
            String name = "Guest";
            
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == player)
                {
                    name = gamer.Gamertag;
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// The last entry is the lowest only because this method leaves the list sorted in
        /// descending order. A score equal to that entry does not qualify. A qualifying score is
        /// appended, then a selection sort runs ten passes. Each pass takes the highest remaining
        /// entry, and on ties the earliest one, because the comparison is strict. Whatever is left
        /// after ten passes is dropped. Example: with scores 900 down to 0 and a new 450, the new
        /// entry is placed by score and the 0 entry falls off. Each pass needs a remaining entry
        /// scoring at least 0, so the list must hold ten such entries after the append.
        /// </summary>
        private void UpdateLeaderBoard(int score)
        {
            if (ScoreList.Count <= 0) return;
            if (score > ScoreList[ScoreList.Count - 1].Score)
            {
                NHighScore nscore;
                nscore.Score = score;
                nscore.Name = NameFromPlayer(Player.playerIndex);
                ScoreList.Add(nscore);
                SortedScoreList.Clear();
                for (int i = 0; i < 10; i++)
                {
                    int highestScore = -1;
                    int highestScoreIndex = -1;
                    for (int j = 0; j < ScoreList.Count; j++)
                    {
                        if (ScoreList[j].Score > highestScore)
                        {
                            highestScore = ScoreList[j].Score;
                            highestScoreIndex = j;
                        }
                    }
                    // Removing the chosen entry keeps it from being picked again in a later pass;
                    // the new score sits last, so an existing entry with the same score stays
                    // above it.
                    SortedScoreList.Add(ScoreList[highestScoreIndex]);
                    ScoreList.RemoveAt(highestScoreIndex);
                }
                // ScoreList becomes a separate copy, so clearing SortedScoreList on the next
                // update leaves ScoreList intact.
                ScoreList = new List<NHighScore>(SortedScoreList);
                SaveHighScore();
            }
        }

        /// <summary>
        /// Loads save names and marks InitialDataLoaded, then loads local high scores and fetches
        /// global ones. Only after that does it hand the storage device to the global highscore
        /// component and enable it.
        /// </summary>
        private void GetAllInitialData()
        {
            LoadSaveNames(storageDevice);
            InitialDataLoaded = true;
            LoadHighScores(storageDevice);
            UpdateHighScores();
            Highscores.HighscoreComponent.Global.storage_ = storageDevice;
            Highscores.HighscoreComponent.Global.GoodToGetStorage = true;
             Highscores.HighscoreComponent.Global.Enabled = true;
        }

        /// <summary>
        /// Without a connected storage device, neither the global component nor the local
        /// leaderboard receives the score.
        /// </summary>
        private void AddHighScore(int Score)
        {
            if (storageDevice != null && storageDevice.IsConnected)
            {
                Highscores.HighscoreComponent.Global.SetNewScore(Player.playerIndex, Score, "Did It Work?");
                UpdateLeaderBoard(Score);
            }
        }

        private void UpdateHighScores()
        {
            if (storageDevice != null && storageDevice.IsConnected)
            {
                Highscores.HighscoreComponent.Global.userWantsToLoad_ = true;
                // GetHighscores fills GlobalScores, and its return value is kept as the count that
                // DrawGlobalScores trusts.
                NumGlobalScores = Highscores.HighscoreComponent.Global.GetHighscores(GlobalScores);
            }
        }

		/// <summary>
		/// Must run inside an open spriteBatch Begin/End, because it never begins a batch itself.
		/// Global rows start at y 337, 27 pixels apart, so row three sits at 391. Names are at x
		/// 530 and scores 200 pixels to their right. Math.Min keeps a short list from indexing past
		/// its end.
		/// </summary>
		private void DrawGlobalScores()
		{
			spriteBatch.Draw(HighScoreScreen, Vector2.Zero, Color.White);
			float xcord = 530.0f;
			float ycord = 337.0f;
			float gap = 27.0f;
			float scale = 0.75f;

			for (int i = 0; i < Math.Min(10, NumGlobalScores); ++i)
			{
				spriteBatch.DrawString(spriteFont, GlobalScores[i].Gamer.ToString(), new Vector2(xcord, ycord + i * gap), new Color(239, 170, 37), 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
				spriteBatch.DrawString(spriteFont, GlobalScores[i].Score.ToString(), new Vector2(xcord + 200, ycord + i * gap), new Color(239, 170, 37), 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);

			}


			// The top three local entries reuse the same columns in a separate block starting at y
			// 256 with a 26-pixel gap.
			ycord = 256;
			gap = 26;
			for (int i = 0; i < Math.Min(3, ScoreList.Count); ++i)
			{
				spriteBatch.DrawString(spriteFont, ScoreList[i].Name, new Vector2(xcord, ycord + gap * i), new Color(249, 241, 169), 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
				spriteBatch.DrawString(spriteFont, ScoreList[i].Score.ToString(), new Vector2(xcord + 200, ycord + gap * i), new Color(249, 241, 169), 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0);
			}
		}

        /// <summary>
        /// Both motor strengths are recomputed from zero on each call. Each active condition can
        /// only raise a motor through Math.Max, so the strongest one wins; with boost and a roll
        /// together the low motor gets max(0.25, 0.4) = 0.4.
        /// </summary>
        private void UpdateRumble()
        {
            LowRumble = 0.0f;
            HighRumble = 0.0f;

            if (Player.boost > 0.0f)
            {
                LowRumble = Math.Max(LowRumble, 0.25f);
                
            }

            if (Player.health < (Player.MaxHealth * 0.5f))
            {
                // Applies only below half health and grows as health falls, because the factor is
                // one minus the health-to-maximum ratio, times 0.6.
                LowRumble = Math.Max(LowRumble, (1.0f - (Player.health / Player.MaxHealth)) * 0.6f);
               
            }

            if (MachineGunFiring)
            {
                HighRumble = Math.Max(HighRumble, 0.1f);
               
            }

            if (Player.RollingLeft || Player.RollingRight)
            {
                LowRumble = Math.Max(LowRumble, 0.4f);
              
            }

            // Damage overrides everything else with full strength on both motors and clears
            // PlayerDamaged, so the jolt lasts a single call unless the flag is set again.
            if (PlayerDamaged)
            {
                PlayerDamaged = false;
                LowRumble = 1.0f;
                HighRumble = 1.0f;
            }

            // In multiplayer the second pad gets the same strengths, and they are still computed
            // from Player's state alone.
            if (!MultiPlayer)
            {
                GamePad.SetVibration(Player.playerIndex, LowRumble, HighRumble);
            }
            else
            {
                GamePad.SetVibration(Player.playerIndex, LowRumble, HighRumble);
                GamePad.SetVibration(Player2Index, LowRumble, HighRumble);
            }
            
        }

        /// <summary>
        /// Stops both pads whether or not a multiplayer game is running.
        /// </summary>
        private void ResetVibration()
        {
            GamePad.SetVibration(Player.playerIndex, 0, 0);
            GamePad.SetVibration(Player2Index, 0, 0);
        }

        /// <summary>
        /// Draws the HUD in one sprite batch on the single-player viewport. Developer mode replaces
        /// the gameplay HUD with model-placement help text, and the minimap is drawn after the
        /// batch ends, outside it.
        /// </summary>
        void DrawAllSprites()
        {
            graphics.GraphicsDevice.Viewport= SinglePlayerCamera.myViewport;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // The crosshair and the direction arrow are drawn only when the map is shown or
            // developer mode is on; the crosshair turns red on HitLockOn.
            if (ShowMap || devMode)
            {
                
                if (ShowHUDComputer)
                {
                    DrawHUDComputer();
                }

                if (HitLockOn)
                {
                    spriteBatch.Draw(HUDText, CrossHairPos, CrossHairSource, Color.Red);
                }
                else
                {
                    spriteBatch.Draw(HUDText, CrossHairPos, CrossHairSource, Color.White);
                }

                if (ShowArrow)
                {
                    if (!MultiPlayer)
                    {
                        spriteBatch.Draw(HUDText, ArrowPosition, new Rectangle(43, 327, 11, 14), Color.Red, ArrowRotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // In multiplayer the arrow is drawn 400 pixels higher than its stored
                        // position.
                        spriteBatch.Draw(HUDText, ArrowPosition - new Vector2(0, 400), new Rectangle(43, 327, 11, 14), Color.Red, ArrowRotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                    }
                }
            }

            if (devMode)
            {
                spriteBatch.DrawString(spriteFont, CurrentModelPos.ToString(), new Vector2(700, 200), Color.Black);
                if (!DeleteMode)
                {
                    spriteBatch.DrawString(spriteFont, "Place Mode", new Vector2(700, 100), Color.Black);
                    spriteBatch.DrawString(spriteFont, "P - Place Model", new Vector2(700, 250), Color.Black);
                    spriteBatch.DrawString(spriteFont, "Z - Remove Last Model", new Vector2(700, 300), Color.Black);
                    spriteBatch.DrawString(spriteFont, "M - next model", new Vector2(700, 350), Color.Black);
                    spriteBatch.DrawString(spriteFont, "N - previous model", new Vector2(700, 400), Color.Black);
                    spriteBatch.DrawString(spriteFont, "T - save", new Vector2(700, 450), Color.Black);
                    spriteBatch.DrawString(spriteFont, "L -ChangeMode", new Vector2(700, 500), Color.Black);
                }
                else
                {
                    spriteBatch.DrawString(spriteFont, "Delete Mode", new Vector2(700, 100), Color.Black);
                    spriteBatch.DrawString(spriteFont, "P - Delete Selected Model", new Vector2(700, 250), Color.Black);
                    spriteBatch.DrawString(spriteFont, "Z - Remove Last Model", new Vector2(700, 300), Color.Black);
                    spriteBatch.DrawString(spriteFont, "M - select next model", new Vector2(700, 350), Color.Black);
                    spriteBatch.DrawString(spriteFont, "N - select previous model", new Vector2(700, 400), Color.Black);
                    spriteBatch.DrawString(spriteFont, "T - save", new Vector2(700, 450), Color.Black);
                    spriteBatch.DrawString(spriteFont, "L -ChangeMode", new Vector2(700, 500), Color.Black);
                }
                
            }
            else
            {
               
                for (int i = 0; i < Sprites.Count; i++)
                {
                    // Static sprites share one fading alpha taken from SpriteAlpha, while
                    // non-static sprites below are always drawn fully opaque.
                    spriteBatch.Draw(Sprites[i].Texture, Sprites[i].Position, null, new Color(255, 255, 255, (int)SpriteAlpha), 0f, Vector2.Zero, Sprites[i].Scale, SpriteEffects.None, 0);
                }
                for (int i = 0; i < NonStaticSprites.Count; i++)
                {
                    spriteBatch.Draw(NonStaticSprites[i].Texture, NonStaticSprites[i].Position, null, Color.White, 0f, Vector2.Zero, NonStaticSprites[i].Scale, SpriteEffects.None, 0);
                }

                for (int i = 0; i < EnemyInfo.Count; ++i)
                {
                    // Rect is the destination on screen and ImageRectangle is the source region
                    // within MiniMapIcons.
                    spriteBatch.Draw(MiniMapIcons, EnemyInfo[i].Rect, EnemyInfo[i].ImageRectangle, GreenLockedOnColor);
                    spriteBatch.DrawString(spriteFont, EnemyInfo[i].Text, EnemyInfo[i].Pos, BlackLockedOnColor);
                }

                DrawMovieInstances();
                if (MultiPlayer)
                {
                    DrawMultiplayerMovieInstances();
                }

                if (!BorderTutorial)
                {
                    if (WeaponSelectorEnabled)
                    {
                        DrawWeaponSelector();
                    }
                    DrawShipStatusBars();
                }

                // The position and the origin are both OverlayOffset, so the texture point at
                // OverlayOffset lands there and the overlay turns about it by overlayRotation,
                // tinted by OverlayHitColor.
                spriteBatch.Draw(overlayTexture, OverlayOffset, null, OverlayHitColor, overlayRotation, OverlayOffset, 1, SpriteEffects.None, 0);
                
                if (ShowLargeOverlayText)
                {
                    // A black copy offset one pixel right and down is drawn before the orange
                    // text, which gives the text a drop shadow.
                    spriteBatch.DrawString(spriteFont, BigText, Vector2.One + new Vector2(200, 312), new Color(0, 0, 0, 255), 0.0f, Vector2.Zero, 1.7f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(spriteFont, BigSubText, Vector2.One + new Vector2(300, 375), new Color(0, 0, 0, 255), 0.0f, Vector2.Zero, 0.85f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(spriteFont, BigText, new Vector2(200, 312), Color.Orange, 0.0f, Vector2.Zero, 1.7f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(spriteFont, BigSubText, new Vector2(300, 375), Color.Orange, 0.0f, Vector2.Zero, 0.85f, SpriteEffects.None, 1);
                }

                if (ShowAutoSaved)
                {
                    // The count drops once per draw and the notice hides once it goes below zero,
                    // yet it still draws on that frame: starting from 60 it shows for 61 frames.
                    AutoSaveCount--;
                    if (AutoSaveCount < 0) ShowAutoSaved = false;
                    spriteBatch.DrawString(spriteFont, "AutoSaved", BoundsWarningPos, Color.Red);
                }
				

                // The bounds warning takes priority, and the border mode display appears only when
                // no warning is shown.
                if (ShowBoundsWarning)
                {
                    DrawBorderLevelInfo();
                }
                else if (BorderPirateMode)
                {
                    DrawBorderMode();
                }

                DrawLevel();
                if (ShowFlareNotification)
                {
                    spriteBatch.Draw(SelectorOverlayY, FlareTextPos, FlareColor);
                }
            }
            spriteBatch.End();
            // The minimap depends only on MiniMapUpdated and the tutorial flag, so it is also
            // drawn in developer mode.
            if (MiniMapUpdated && !BorderTutorial)
            {
                DrawMiniMap();
            }
        }

        /// <summary>
        /// Pairs an InstancedModel with per-instance transforms and bounding spheres. Both lists
        /// start empty, and instanceTransforms stays null until something assigns it.
        /// </summary>
        public class ModelandSphere
        {
            public Matrix[] instanceTransforms;
            public List<Matrix> instanceTransformsList = new List<Matrix>();
            public List<BoundingSphere> Bounds = new List<BoundingSphere>();
            public InstancedModel model;
            public Boolean collisionActive;

            public ModelandSphere(InstancedModel mod, Boolean collision)
            {
                model = mod;
                collisionActive = collision;
            }
        }

        /// <summary>
        /// A sprite that DrawAllSprites draws at Position with a uniform Scale and no rotation.
        /// </summary>
        public class SpriteObject
        {
            public Vector2 Position;
            public Texture2D Texture;
            public float Scale;

            public SpriteObject(Texture2D texture, Vector2 pos, float scale)
            {
                Position = pos;
                Texture = texture;
                Scale = scale;
            }
        }

        /// <summary>
        /// A placed model instance whose world matrix is built once at construction, so changing
        /// Position, rotation or scale later does not update world.
        /// </summary>
        private class ModelPosition
        {
            public Vector3 Position;
            public Quaternion rotation;
            public float scale;
            public int ModelIndex;
            public Matrix world;

            public ModelPosition(Vector3 position, Quaternion Rotation, float Scale, int Index)
            {
                Position = position;
                rotation = Rotation;
                scale = Scale;
                ModelIndex = Index;
                // XNA matrices multiply left to right: scale first, then a half turn about Y, then
                // the quaternion rotation, then the translation.
                world = Matrix.CreateScale(scale, scale, scale) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(Position);
            }

            //Used to load from Data
            public ModelPosition(String Data)
            {
                // Expects nine comma-separated fields: X, Y, Z, quaternion W, X, Y, Z, scale,
                // model index. Fewer fields throw IndexOutOfRangeException. Numbers are read in
                // the invariant culture, as WriteToTextFile writes them.
                string[] strArr = Data.Split(',');

                Vector3 Pos = new Vector3();

                Pos.X = (float)Convert.ToDouble(strArr[0], CultureInfo.InvariantCulture);
                Pos.Y = (float)Convert.ToDouble(strArr[1], CultureInfo.InvariantCulture);
                Pos.Z = (float)Convert.ToDouble(strArr[2], CultureInfo.InvariantCulture);

                Position = Pos;
                Quaternion quat = new Quaternion();
                quat.W = (float)Convert.ToDouble(strArr[3], CultureInfo.InvariantCulture);
                quat.X = (float)Convert.ToDouble(strArr[4], CultureInfo.InvariantCulture);
                quat.Y = (float)Convert.ToDouble(strArr[5], CultureInfo.InvariantCulture);
                quat.Z = (float)Convert.ToDouble(strArr[6], CultureInfo.InvariantCulture);
                rotation = quat;
                scale = (float)Convert.ToDouble(strArr[7], CultureInfo.InvariantCulture);
                ModelIndex = Convert.ToInt32(strArr[8], CultureInfo.InvariantCulture);
                // Same composition as the other constructor, so a model loaded from text ends up
                // with the same world matrix as one placed in code.
                world = Matrix.CreateScale(scale, scale, scale) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(Position);
            }
        }

        /// <summary>
        /// Active is not set by the constructor and starts false.
        /// </summary>
        public class Int2
        {
            public int x;
            public int y;
            public bool Active;

            public Int2(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        private struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;

            public Particle(Vector3 position, Vector3 velocity)
            {
                Position = position;
                Velocity = velocity;
            }
        }

        /// <summary>
        /// A minimap entry holding a screen position and the MiniMapType it should be drawn as.
        /// </summary>
        private class MiniMapObject
        {
            public Vector2 Pos;
            public MiniMapType Type;

            public MiniMapObject(Vector2 pos, MiniMapType type)
            {
                Pos = pos;
                Type = type;
            }

            public enum MiniMapType
            {
                enemy,
                deployer,
                player,
                island,
                rock,
                Quest,
                RickTimbers
            }
        }

        /// <summary>
        /// WeaponImageRect is not set by the constructor, so it stays an empty Rectangle until it
        /// is assigned.
        /// </summary>
        class WeaponIcon
        {
            public Vector2 Position;
            public Rectangle ImageRect;
            public Rectangle WeaponImageRect;
            public Rectangle SelectorRect;
            public String Text;
            public UpgradeItems Type;

            public WeaponIcon(Vector2 Pos, Rectangle ImageRect, Rectangle SelectorRect, String Text, UpgradeItems Type)
            {
                this.Type = Type;
                Position = Pos;
                this.SelectorRect = SelectorRect;
                this.ImageRect = ImageRect;
                this.Text = Text;
            }
        }

		class WeaponModelOnShip
		{
			public Model Model;
			public PlayerShip.Weapon Name;
			public Boolean Enabled = false;

			/// <summary>
			/// Although Model is passed by ref, only the reference is stored, so assigning the
			/// caller's variable afterwards does not change this object.
			/// </summary>
			public WeaponModelOnShip(PlayerShip.Weapon name, ref Model Model)
			{
				Name = name;
				this.Model = Model;
				Enabled = false;
			}
		}

        /// <summary>
        /// Filled for each locked-on enemy and drawn by DrawAllSprites as an icon with its text.
        /// </summary>
        public class EnemyShipInfo
        {
            public Vector2 Pos;
            public Rectangle Rect;
            public String Text;
            public Rectangle ImageRectangle;

            public EnemyShipInfo(Vector2 Position, Rectangle rect, String text, Rectangle ImageRectangle)
            {
                Pos = Position;
                Rect = rect;
                Text = text;
                this.ImageRectangle = ImageRectangle;
            }
        }

		private class MapSections
		{
			public List<ModelandSphere> ModelList = new List<ModelandSphere>();
            public List<LevelSpecificModel> LevelModels = new List<LevelSpecificModel>();
			/// <summary>
			/// Replaces the initializer's list with another empty one, so a new instance starts
			/// with no models.
			/// </summary>
			public MapSections()
			{
				ModelList = new List<ModelandSphere>();
			}

			/// <summary>
			/// Copies the given list, so adding or removing entries in Models later does not change
			/// ModelList; the ModelandSphere objects themselves are shared.
			/// </summary>
			public MapSections(List<ModelandSphere> Models)
			{
				ModelList = new List<ModelandSphere>(Models);
			}
		}

        /// <summary>
        /// Per-weapon stats bundle; Heat is an integer while the other three values are floats.
        /// </summary>
        public class Weapon
        {
            public float Damage;
            public float Speed;
            public int Heat;
            public float TurnSpeed;

            public Weapon(float Damage, float Speed, int Heat, float Turnspeed)
            {
                this.Damage = Damage;
                this.Speed = Speed;
                this.Heat = Heat;
                this.TurnSpeed = Turnspeed;
            }
        }

        public partial class GuidedWeapon
        {
            public Vector3 Position;
            public Vector3 Direction;
            public Vector3 Up;
            public Vector3 Right;
            public float Speed;
            public float Damage;
            public Boolean Friendly;
            public WeaponType Type;
            public int lifeTime;
            /// <summary>
            /// playerShip, enemyShip and turret are separate references on every guided weapon,
            /// alongside the Friendly flag.
            /// </summary>
            public PlayerShip playerShip;
            public GT2FlightSim.EnemyShip enemyShip;
            public Turret turret;
            public Model WeaponModel;
            public float Scale;
            public int Tag;
        }
    }
}
