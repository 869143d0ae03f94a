/*
 * Runs the frame loop for this part of Game1: Initialize builds the viewports, projections and
 * cameras, and LoadContent queues the bulk of asset loading on EnemyShipThread while the intro
 * loads on the calling thread. Each Update first saves the previous keyboard, mouse and gamepad
 * states and then reads the new ones. It passes control to UpdateThread, which branches on
 * CurrentGameState and then on CurrentSubState. In the Playing sub-state, per-frame work is queued
 * on the worker threads, and enemy-ship removal waits until the UpdatingEnemyShips and
 * CollisionDone flags allow it. Draw renders the world once per camera with DrawEverything,
 * base.Draw and DrawPlayerEverything, then adds each sub-state's overlays. UnloadContent stops the
 * worker threads before it releases the three content managers.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using BloomPostprocess;
using LensFlare;
using Lotus.Threading;
using TerrainLOD;

#endregion

namespace NashRevenge
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{

		#region Fields

		#region Player and borrowed Stuffs

		void DeviceChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Fits the viewports to the window, with the single player view filling it and the two
		/// multiplayer views stacked as top and bottom halves. With a 1280x720 window, each half is
		/// 1280x360 and camera 2 starts at Y = 360. Only the viewports change here; the projection
		/// matrices keep the values that Initialize gave them.
		/// </summary>
		public void Resize(object sender, EventArgs e)
		{
			SinglePlayerCamera.myViewport.Width = Window.ClientBounds.Width;
			SinglePlayerCamera.myViewport.Height = Window.ClientBounds.Height;
			MultiplayerCamera1.myViewport.Width = Window.ClientBounds.Width;
			MultiplayerCamera1.myViewport.Height = Window.ClientBounds.Height / 2;
			MultiplayerCamera2.myViewport.Width = Window.ClientBounds.Width;
			MultiplayerCamera2.myViewport.Height = Window.ClientBounds.Height / 2;
			// Camera 2's offset is read from camera 1's new height, so this line must come after
			// camera 1's viewport is resized.
			MultiplayerCamera2.myViewport.Y = MultiplayerCamera1.myViewport.Height;
		}

		#endregion

		#endregion

		#region Initialization Stuff

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// The settings are applied before the viewport is read, so defaultViewport describes
			// the device after the change.
			graphics.PreferMultiSampling = true;
			graphics.SynchronizeWithVerticalRetrace = true;
			graphics.ApplyChanges();
			// Viewport is a struct, so topViewport and bottomViewport are independent copies, and
			// halving their heights leaves defaultViewport full size.
			defaultViewport = graphics.GraphicsDevice.Viewport;
			topViewport = defaultViewport;
			bottomViewport = defaultViewport;
			topViewport.Height /= 2;
			bottomViewport.Height /= 2;
			// The bottom half starts right below the top half, so with 720 pixels it begins at
			// Y = 360 and the top half covers rows 0 to 359.
			bottomViewport.Y = topViewport.Height;

			// These two locals are reassigned before each projection below, and each matrix takes
			// the values they hold at its own call. The devMode widening to 25000 therefore
			// reaches only projectionMatrix and halfprojectionMatrix, because the sky, grass and
			// reflection projections set their own far planes afterwards.
			float nearClipPlane = 1;
			float farClipPlane = 150f;

			if (devMode)
			{
				farClipPlane = 25000;
				FogDistance = 1000;
			}

			// Create Single player Camera stuff
			projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)defaultViewport.Width / (float)defaultViewport.Height,
				nearClipPlane, farClipPlane);
			// Every projection uses a 60 degree field of view. This one takes the half-height
			// aspect ratio: at 1280x360 that is about 3.56, against 1.78 for the full 1280x720
			// view, so each split-screen half is not stretched.
			halfprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)topViewport.Width / (float)topViewport.Height,
				nearClipPlane, farClipPlane);

			nearClipPlane = 1;
			farClipPlane = 3000f;
			// A far plane of 3000 lets sky geometry draw well past the 150-unit far plane of the
			// scene projection.
			Matrix skyprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)defaultViewport.Width / (float)defaultViewport.Height,
				nearClipPlane, farClipPlane);

			nearClipPlane = 1;
			farClipPlane = 150f;
			// The far plane is set back to 150 just above, so grass keeps a 150-unit range even
			// when devMode has widened the scene projection.
			Matrix grassprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)defaultViewport.Width / (float)defaultViewport.Height,
				nearClipPlane, farClipPlane);

			graphics.IsFullScreen = false;
			// Each reflection camera gets the viewport of the view it serves: reflectionCam the
			// full screen, reflectionCamM1 the top half and reflectionCamM2 the bottom half.
			SinglePlayerCamera = new Camera();
			reflectionCam = new Camera();
			reflectionCamM1 = new Camera();
			reflectionCamM2 = new Camera();
			reflectionCam.Initialize();
			reflectionCamM1.Initialize();
			reflectionCamM2.Initialize();

			SinglePlayerCamera.Initialize();
			SinglePlayerCamera.myViewport = defaultViewport;
			SinglePlayerCamera.SkyProjection = skyprojectionMatrix;

			reflectionCam.myViewport = defaultViewport;
			reflectionCam.SkyProjection = SinglePlayerCamera.SkyProjection;
			reflectionCamM1.myViewport = topViewport;
			reflectionCamM2.myViewport = bottomViewport;

			// The half-height sky projection is shared by both multiplayer cameras and both
			// multiplayer reflection cameras. Matrix is a struct, so each camera holds its own
			// copy.
			Matrix halfskyprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)topViewport.Width / (float)topViewport.Height,
				1, 3000f);
			reflectionCamM1.SkyProjection = halfskyprojectionMatrix;
			reflectionCamM2.SkyProjection = halfskyprojectionMatrix;

			SinglePlayerCamera.myProjection = projectionMatrix;
			SinglePlayerCamera.GrassProjection = grassprojectionMatrix;

			// Reflections are clipped at 75 units, half the scene range. The same far plane is
			// used for the full-screen reflection matrix and for the half-height matrix below.
			nearClipPlane = 1;
			farClipPlane = 75;
			Matrix reflectionprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)defaultViewport.Width / (float)defaultViewport.Height,
				nearClipPlane, farClipPlane);
			reflectionCam.myProjection = reflectionprojectionMatrix;

			Matrix hreflectionprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(
				MathHelper.ToRadians(60),
				(float)topViewport.Width / (float)topViewport.Height,
				nearClipPlane, farClipPlane);
			reflectionCamM1.myProjection = hreflectionprojectionMatrix;
			reflectionCamM2.myProjection = hreflectionprojectionMatrix;

			// Create Multi player camera stuff

			MultiplayerCamera1 = new Camera();
			MultiplayerCamera1.Initialize();
			MultiplayerCamera1.myViewport = topViewport;
			MultiplayerCamera1.myProjection = halfprojectionMatrix;

			MultiplayerCamera2 = new Camera();
			MultiplayerCamera2.Initialize();
			MultiplayerCamera2.myViewport = bottomViewport;
			MultiplayerCamera2.myProjection = halfprojectionMatrix;

			MultiplayerCamera1.SkyProjection = halfskyprojectionMatrix;
			MultiplayerCamera2.SkyProjection = halfskyprojectionMatrix;

			Xbox = false;

			Xbox = true;

			// Game.Initialize initializes the components and then calls LoadContent, so every
			// camera built above exists before any loading starts.
			base.Initialize();
		}

		#endregion
		
		#region Content Loading

		/// <summary>
		/// LoadContent will be called once per game to load all of your content.
		/// </summary>
		protected override void LoadContent()
		{


			// LoadGameContent runs as a task on EnemyShipThread while LoadIntro runs here on the
			// calling thread. Its progress shows through the TitleContentLoaded, TerrainLoaded and
			// GameContentLoaded flags that it sets as it goes.
			EnemyShipThread.AddTask(new ThreadTask(LoadGameContent));

			LoadIntro();

		}

		/// <summary>
		/// Runs from LoadGameContent after ChangeLevel and before GameContentLoaded is set. It
		/// loads the main menu, the skull overlay texture, the FBX shader, the grid bounding
		/// spheres and the transitions.
		/// </summary>
		void LoadOtherGameContent()
		{
			LoadMainMenu();
			overlayTexture = Content.Load<Texture2D>("Content/Textures/overlaySkull");
			FBXEffect = Content.Load<Effect>("Content/Shaders/FBXEffect");
			SetupGridBoundingSpheres();
			LoadTransitions();
		}

		/// <summary>
		/// Runs at the very end of LoadGameContent, after GameContentLoaded is already true, so
		/// these assets may still be loading after that flag is set.
		/// </summary>
		void LoadStuffDuringMenu()
		{
			LoadHUDComputerParts();
			// This model comes through the content field rather than Content, so it is released by
			// content.Unload in UnloadContent.
			cannonTurretModel = content.Load<Model>("Content/BSM-MG");
			LoadMiniMap();
			ExclamationPoint = LoadModel("Content/Models/Story/Flag");
			BST = LoadModel("Content/Models/Boats/Story/BSR");
			LoadPirateBoats();
			LoadTurrets();
			LoadPause();
			
		}

		/// <summary>
		/// Clears both readiness flags first and then raises them in stages. TitleContentLoaded
		/// becomes true once the sky, water, title, intro sounds, weapons, particles, movies and
		/// Timbers menu are ready. TerrainLoaded follows after ChangeLevel, and GameContentLoaded
		/// after the remaining menus and friendly ships.
		/// </summary>
		void LoadGameContent()
		{
			GameContentLoaded = false;
			TitleContentLoaded = false;


			ResetAllWeapons();
			SunnyWeather = Content.Load<TextureCube>("Content/Textures/Terrain/SunnySky");
			FoggyWeather = Content.Load<TextureCube>("Content/Textures/Terrain/FoggySky");
			skyBox = new SkyBox(this, "Content/Models/skybox", "Content/Shaders/skybox", "Content/Textures/Terrain/SunnySky");
			skyBox.DrawOrder = 1;





			// Global fog runs from distance 0 to 50 in the colour held by FogColor, but it starts
			// switched off.
			GlobalShaderFog.FogAltitudeScale = .5f;

			GlobalShaderFog.FogColor = FogColor;
			GlobalShaderFog.FogFar = 50;
			GlobalShaderFog.FogNear = 0;
			GlobalShaderFog.FogThining = 200;
			GlobalShaderFog.FogOn = false;
			IsMouseVisible = true;

			// The bloom component's Initialize and LoadContent are called directly here. Draw
			// calls bloom.Draw explicitly in the Dead, Playing, WeaponSelect and non-transitioning
			// BorderMenu sub-states, but not in Paused.
			bloom = new BloomComponent(this);
			bloom.Visible = 1 == 1;
			bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[0];
			bloom.DrawOrder = 500;
			bloom.Initialize();
			bloom.LoadContent();

			// The lens flare light comes from direction (0, 0.1, 0.5). DrawEverything sets the
			// flare's view and projection once for each camera, and the Playing update refreshes
			// it through UpdateStuff.
			lensFlare = new LensFlareComponent(this);
			lensFlare.DrawOrder = 9;
			lensFlare.LightDirection = new Vector3(0, .1f, .5f);
			lensFlare.Initialize();
			lensFlare.LoadContent();

			// waterHeightOffset is the surface height that the model and the player are placed at.
			// A backflip in UpdateRollInput also returns DesiredPosition.Y to this height.
			waterHeightOffset = -.05f;
			CurrentModelPos = new Vector3((10), 0 + waterHeightOffset, (10));


			// The start position is assigned before Reset is called on the player.
			Player.Position = new Vector3(0, 0 + waterHeightOffset, 40f);
			Player.Reset();



			LoadSkyDome();
			InitializeWater();
			skyBox.LoadContent();

			SetUpWater();

			LoadTitleScreen();
			LoadIntroSounds();

			// WeaponsLoaded is raised after the weapons on the ship are loaded and before the
			// particles and the other weapons load; EnableWeapons runs only after all of these.
			LoadWeaponsOnShip();
			WeaponsLoaded = true;
			InitializeParticleStuff();
			LoadWeapons();
			LoadMovieInstances();
			LoadTimbersMenu();
			EnableWeapons(ref Player);
			TitleContentLoaded = true;





			// Each texture is paired with the normal map at the same index: 0 dirt, 1 grass, 2
			// rock, 3 snow.
			string[] terrainTextures = new string[4];
			string[] normalMaps = new string[4];
			terrainTextures[0] = "Content/Textures/Terrain/Dirt";
			terrainTextures[1] = "Content/Textures/Terrain/Grass";
			terrainTextures[2] = "Content/Textures/Terrain/Rock";
			terrainTextures[3] = "Content/Textures/Terrain/Snow2";
			normalMaps[0] = "Content/Textures/Terrain/DirtNormal";
			normalMaps[1] = "Content/Textures/Terrain/GrassNormal";
			normalMaps[2] = "Content/Textures/Terrain/RockNormal";
			normalMaps[3] = "Content/Textures/Terrain/Snow2Normal";
			CloudyWeather = Content.Load<TextureCube>("Content/Textures/SpaceSphere1");

			LoadSounds();
			LoadWeaponSelector();
			LoadInstanceModels();

			
			// Seeds lastMouseLocation with the cursor position at load time.
			lastMouseLocation = new Vector2(Mouse.GetState().X, Mouse.GetState().Y);


			GameTime GT = new GameTime();

			LoadDead();
			// Loads the current level; TerrainLoaded is set only after this call returns.
			ChangeLevel(level);

			TerrainLoaded = true;

			LoadOtherGameContent();
			LoadBorderMenu();
			
			LoadFriendlyShips();

			GameContentLoaded = true;
			LoadStuffDuringMenu();
		}

		/// <summary>
		/// Content.Load caches assets by name, so asking for the same name again returns the
		/// instance already loaded.
		/// </summary>
		private Model LoadModel(string assetName)
		{
			return Content.Load<Model>(assetName);
		}

		#endregion

		#region Unloaded Content

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content loaded at load time.
		/// </summary>
		protected override void UnloadContent()
		{
				// However the game ends, the worker threads stop as Quit stops them, before the content they use goes.
				CollisionThread.Kill();
				EnemyShipThread.Kill();
				MiniThread.Kill();
				TricksThread.Kill();

				// Each content manager releases only its own assets, so all three are unloaded.
				content.Unload();

				levelContent.Unload();

				Content.Unload();

		}
		
		#endregion

		#region Update Stuff

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			// Each previous state is saved before the fresh read, so every pair covers exactly one
			// frame. Checks for a press in this frame, such as in UpdateChangingWeaponInput2, need
			// a button to be down now and up in the last state.
			LKS = KS;
			KS = Keyboard.GetState();

			LMouseS = MouseS;
			MouseS = Mouse.GetState();

			Player.lastState = Player.currentState;
			// Player one's pad is read through Player.playerIndex. In multiplayer, the second pad
			// is read from Player2Index into currentState2 on the same PlayerShip object.
			Player.currentState = GamePad.GetState(Player.playerIndex);

			if (!MultiPlayer)
			{
				// Only one camera is passed in, SinglePlayerCamera or MultiplayerCamera1; the
				// Playing branch reaches MultiplayerCamera2 directly through its field.
				UpdateThread(gameTime, ref SinglePlayerCamera);
			}
			else
			{
				Player.lastState2 = Player.currentState2;
				Player.currentState2 = GamePad.GetState(Player2Index);
				UpdateThread(gameTime, ref MultiplayerCamera1);
				
			}
		}

		/// <summary>
		/// Does its work on the thread that calls it. It branches first on CurrentGameState and
		/// then, for SinglePlayer, on CurrentSubState.
		/// </summary>
		void UpdateThread(GameTime gameTime, ref Camera Cam)
		{
			switch (CurrentGameState)
			{
				case GameState.Intro:
					{
						UpdateIntro(gameTime);
						break;
					}
				case GameState.Menu:
					{
						UpdateMainMenu(gameTime);
						UpdateLoadingAnimation();
						if (TransitionActive)
						{
							UpdateTransition();
						}
						break;
					}
				case GameState.SinglePlayer:
					if (TransitionActive)
					{
						UpdateTransition();
					}

					switch (CurrentSubState)
					{
						case GameSubState.Timbers:
							{
								UpdateTimbersMenu(gameTime);
								break;
							}
						case GameSubState.Paused:
							{
								UpdatePause(gameTime);

								break;
							}
						// The border menu updates only when MenuToBattleTransition is set;
						// otherwise main-menu input is processed. The menu-to-border transition
						// waits while ThreadLoadingInProgress is true, but weather and the loading
						// animation update every frame in this sub-state.
						case GameSubState.BorderMenu:
							{
								UpdateCamera(Cam, gameTime, ref Player);
								if (MenuToBattleTransition)
								{
									UpdateBorderMenu(gameTime);
								}
								else
								{
									UpdateMainMenu(gameTime);
								}
								if (!ThreadLoadingInProgress)
								{
									UpdateMenuToBorderTransition();
								}
								
								UpdateWeather();
								UpdateLoadingAnimation();
								
								break;
							}
						case GameSubState.Playing:
							{
								
								// The target lock index is copied once per frame, before the
								// worker tasks below are queued.
								activeLockIndex = lockedIndex;

								// Stores this frame's time in a field before the worker tasks are
								// queued.
								globalGameTime = gameTime;


								// Outside devMode, collision, trick and enemy-ship work is queued
								// on separate worker threads every frame, while the MiniThread
								// task is queued in both modes. That work can still be running
								// during the rest of this branch.
								if (devMode == false)
								{
									CollisionThread.AddTask(new ThreadTask(CollisionThreadTasks));
									TricksThread.AddTask(new ThreadTask(UpdateTricksThreadTasks));
									EnemyShipThread.AddTask(new ThreadTask(EnemyShipThreadTasks));
								}
								MiniThread.AddTask(new ThreadTask(MiniThreadTasks));

								//Dev mode uses a different camera.
								if (devMode)
								{
									// GridUpdated is false while the grid moves and true
									// afterwards. DrawEverything draws instance models only when
									// it is true, and in devMode the grid follows the camera
									// instead of the player.
									DevModeCamera(Cam);
									GridUpdated = false;
									UpdateGridPositions(ref Cam);
									GridUpdated = true;
								}
								else
								{
									// The camera is updated after the player ship and the
									// crosshair, and the lens flare, wake and enemy placement
									// follow it.
									UpdateParticles(gameTime);

									GridUpdated = false;
									UpdateGridPositions(ref Player);
									GridUpdated = true;
									UpdateTargetLock(ref Player);
									UpdateArrow(ref Player, ref Cam);
									UpdateFlareTimer();
									UpdatePlayerShip(gameTime, ref Player, ref Cam);
									UpdateCrossHair(ref Player, Cam);
									UpdateCamera(Cam, gameTime, ref Player);



									lensFlare.UpdateStuff(ref Cam);

									UpdateWake(ref Player);



									if (BorderPirateMode == false)
									{
										// Spawn spheres and level progress advance only outside
										// BorderPirateMode.
										UpdateSpawnSpheres();
										UpdateLevel();
									}

									//Update camera info for enemy ships so they know where they are.
									EnemyInfo.Clear();
									DetermineEnemyInfoPos(Cam);
									UpdateMovieInstances(gameTime, ref Cam);
									UpdateBulletPositions();

									if (MultiPlayer)
									{
										// EnemyInfo is not cleared between the calls for camera 1
										// and camera 2.
										DetermineEnemyInfoPos(MultiplayerCamera2);
										Update2ndMovieInstances(gameTime, ref MultiplayerCamera2);
									}

									if (ShowHUDComputer)
									{
										UpdateHUDComputer(gameTime);
									}
								}
								// base.Update, which updates the game's components, runs only in
								// the Playing sub-state.
								base.Update(gameTime);
								// Ships are removed only when the enemy-ship task is not updating
								// and the collision task has finished; otherwise removal waits for
								// a later frame. RemovingShips stays true for the whole removal,
								// and guided-weapon cleanup also needs WeaponsUpdated.
								if ((UpdatingEnemyShips == false) && CollisionDone)
								{
									RemovingShips = true;
									if (WeaponsUpdated)
									{
										GuidedWeaponParticleAndRemove();
									}
									AddAllSplashes();
									RemoveEnemyShips();
									RemovingShips = false;
								}
								break;
							}
						case GameSubState.WeaponSelect:
							{
								UpdateTimbersWeaponSelect();
								break;
							}
						case GameSubState.Dead:
							{
								// While dead, enemy ships are updated directly on this thread
								// rather than through EnemyShipThread.
								UpdateDead(ref Player);
								UpdateMovieInstances(gameTime, ref Cam);
								UpdatePlayerShip(gameTime, ref Player, ref Cam);
								UpdateDeadCamera(ref Cam, ref Player);
								UpdateEnemyShips(ref Player);
								if (TransitionActive)
								{
									UpdateTransition();
								}
								break;
							}
						case GameSubState.Cutscene:
							{
								UpdateCutscene();
								break;
							}
					}
					break;
			}
		}

		#endregion

		#region Drawing Stuff

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			// Time is the total game time in tenths of a second; after 2.5 s it is 25. It goes to
			// DrawWater through DrawEverything.
			float Time = (float)gameTime.TotalGameTime.TotalMilliseconds / 100.0f;
			graphics.GraphicsDevice.Clear(Color.White);

			switch (CurrentGameState)
			{
				case GameState.Intro:
					{
						DrawIntro(gameTime);
						break;
					}
				case GameState.Menu:
					{
						DrawMainMenu(gameTime);
						if (TransitionActive)
						{
							DrawTransitionWSpriteCall();
						}
						break;
					}
				case GameState.SinglePlayer:

					switch (CurrentSubState)
					{
						// Paused, Dead, Playing and WeaponSelect share one scene pass. In
						// multiplayer, the reflection map is drawn once, then each half is drawn
						// with its own camera, with Player1 true for the top and false for the
						// bottom. base.Draw runs between the world and the player ship in each
						// pass.
						case GameSubState.Paused:
							{
								if (!MultiPlayer)
								{
									DrawEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
								}
								else
								{
									DrawMultiplayerReflectionMap(gameTime);
									DrawEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);

									DrawEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
								}
								// Paused adds weather, sprites and the pause screen, without
								// bloom.
								DrawWeather(gameTime, SinglePlayerCamera);
								DrawAllSprites();
								DrawPause();
								break;
							}
					case GameSubState.Dead:
							{
								if (!MultiPlayer)
								{
									DrawEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
								}
								else
								{
									DrawMultiplayerReflectionMap(gameTime);
									DrawEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);

									DrawEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
								}
								// Dead applies bloom before the weather and the dead screen.
								bloom.Draw(gameTime);
								DrawWeather(gameTime, SinglePlayerCamera);
								DrawDead();
								break;
							}
						case GameSubState.Playing:
							{
								if (!MultiPlayer)
								{
									DrawEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
								}
								else
								{
									DrawMultiplayerReflectionMap(gameTime);
									DrawEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);

									DrawEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
								}
								// Playing draws sprites before bloom, then weather, then any
								// transition.
								DrawAllSprites();
								bloom.Draw(gameTime);
								DrawWeather(gameTime, SinglePlayerCamera);

								if (TransitionActive)
								{
									DrawTransitionWSpriteCall();
								}
								break;
							}
						case GameSubState.WeaponSelect:
							{
								if (!MultiPlayer)
								{
									DrawEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref SinglePlayerCamera, ref Player, gameTime, Time, true);
								}
								else
								{
									DrawMultiplayerReflectionMap(gameTime);
									DrawEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera1, ref Player, gameTime, Time, true);

									DrawEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
									base.Draw(gameTime);
									DrawPlayerEverything(ref MultiplayerCamera2, ref Player, gameTime, Time, false);
								}
								bloom.Draw(gameTime);
								DrawWeather(gameTime, SinglePlayerCamera);
								DrawAllSprites();
								// The weapon selector gets its own alpha-blended sprite batch,
								// after bloom, weather and sprites.
								spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
								DrawTimbersWeaponSelect();
								spriteBatch.End();
								break;
							}
						case GameSubState.BorderMenu:
							{
								// Outside the menu-to-border transition, the border scene is drawn
								// by DrawBorderTarget and MainMenuTarget is drawn at the screen
								// origin. Bloom comes next, then any transition in a batch of its
								// own.
								if (!MenuToBorderTransitionActive)
								{
								
									DrawBorderTarget(gameTime);
									spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
									spriteBatch.Draw(MainMenuTarget, Vector2.Zero, Color.White);
									spriteBatch.End();
									bloom.Draw(gameTime);
									spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
									if (TransitionActive)
									{
										DrawTransition();
									}
									spriteBatch.End();
								}
								else
								{
									
									DrawMenuToBorderTransition(gameTime);
									// The loading animation is drawn over the transition only
									// while thread loading is in progress.
									if (ThreadLoadingInProgress == true)
									{
										spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
										DrawLoadingAnimation();
										spriteBatch.End();
									}
								}


								
								break;
							}
						case GameSubState.Timbers:
							{
								DrawTimbersMenu();
								break;
							}
						case GameSubState.Cutscene:
							{
								DrawCutscene();
								if (TransitionActive)
								{
									DrawTransitionWSpriteCall();
								}
								break;
							}
					}
					break;
			}
		}

		#region Player Drawing Components

		/// <summary>
		/// Draws the player ship, its mounted weapons, weapon effects and other particles. It is
		/// called after base.Draw, so these draw after the components.
		/// </summary>
		public void DrawPlayerEverything(ref Camera Cam, ref PlayerShip Play, GameTime gameTime, float Time, bool Player1)
		{
			DrawPlayerShip(Play, Cam, true);
			DrawWeaponsOnShip(ref Play, ref Cam);
			DrawWeapons(Cam);
			DrawOtherParticles(gameTime);
		}

		/// <summary>
		/// Outside devMode, single player renders the refraction and reflection maps on every call,
		/// using reflectionCam for the reflection. Multiplayer renders no map here and points
		/// refractionMap at OceanReflection.
		/// </summary>
		public void DrawEverything(ref Camera Cam, ref PlayerShip Play, GameTime gameTime, float Time, bool Player1)
		{
			if (!devMode)
			{
				if (!MultiPlayer)
				{
					DrawRefractionMap(gameTime, ref Cam, false);
					DrawReflectionMap(gameTime, ref reflectionCam, false);
				}
				else
				{
					refractionMap = OceanReflection;
				}
			}
			#region Standard Stuff
			// The camera's viewport is set only after the map passes above, and blending is
			// additive.
			base.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

			graphics.GraphicsDevice.BlendState = BlendState.Additive;
			graphics.GraphicsDevice.Viewport = Cam.myViewport;


			#endregion
			#region Skybox Stuffs
			skyBox.Cam = Cam;
			skyBox.Draw(gameTime);






			// Counter-clockwise culling is set after the skybox draw, so it applies to the
			// instance models and everything drawn after them.
			base.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

			if (GridUpdated)
			{
				DrawInstanceModels(Cam, false);
			}

			#endregion
			#region Dev Mode Blocks

			if (devMode)
			{
				DrawDevMode(Cam);
			}

			#endregion
			#region Ocean, Terrain, Etc..

			// Single player draws water with reflectionCam. In multiplayer, the top half uses
			// reflectionCamM1 with true and the bottom half uses reflectionCamM2 with false.
			if (!MultiPlayer)
			{
				lensFlare.View = Cam.myView;
				lensFlare.Projection = Cam.myProjection;
				lensFlare.Draw(gameTime, ref Cam);
				DrawWater(Time, Cam, reflectionCam, true);
			}
			else
			{
				if (Player1)
				{
					lensFlare.View = Cam.myView;
					lensFlare.Projection = Cam.myProjection;
					lensFlare.Draw(gameTime, ref Cam);
					DrawWater(Time, Cam, reflectionCamM1, true);
				}
				else
				{
					lensFlare.View = Cam.myView;
					lensFlare.Projection = Cam.myProjection;
					lensFlare.Draw(gameTime, ref Cam);
					DrawWater(Time, Cam, reflectionCamM2, false);
				}
			}
			
			// Terrain LOD is set to 35 on every call. Terrain, billboards, ships, models, enemies
			// and particles follow, and quests are drawn only outside BorderPirateMode.
			terrain.LOD = 35;
			terrain.Draw(Cam, false);
			DrawBillboards(Cam, false);

			DrawFriendlyShips(Cam);
			DrawDrawModels(ref Cam);
			DrawEnemyShips(Cam, false);


			DrawParticles(Cam);
			if (!BorderPirateMode)
			{
				DrawQuests(ref Cam);
			}

			#endregion

		}



		#endregion

		#endregion







		/// <summary>
		/// Second pad: X pressed this frame (down now, up last frame) opens weapon select and
		/// prepares the choices and the secondary-weapon box.
		/// </summary>
		private void UpdateChangingWeaponInput2(ref PlayerShip Play)
		{
			if (Play.currentState2.IsButtonDown(Buttons.X) && (Play.lastState2.IsButtonUp(Buttons.X)))
			{
				CurrentSubState = GameSubState.WeaponSelect;
				DetermineWeaponsToSelect();
				DetermineSecondaryWeaponEnabledBox();
			}
		}

		/// <summary>
		/// Same as UpdateChangingWeaponInput2, but for the first player's input through CheckInput.
		/// </summary>
		private void UpdateChangingWeaponInput(ref PlayerShip Play)
		{
			if (CheckInput(Buttons.X, Play))
			{
				CurrentSubState = GameSubState.WeaponSelect;
				DetermineWeaponsToSelect();
				DetermineSecondaryWeaponEnabledBox();
			}


		}

		/// <summary>
		/// Holding both shoulders starts a backflip when the ship is not overheated, not already
		/// flipping, and tilted less than 45 degrees. A roll angle of 30 degrees passes this check
		/// and 50 does not. The flip cancels rolls, adds heat, zeroes the roll, drops the desired
		/// height to the water and turns the ship 180 degrees.
		/// </summary>
		private void UpdateRollInput(ref PlayerShip Play)
		{

			if ((Play.currentState.IsButtonDown(Buttons.RightShoulder)) && (Play.currentState.IsButtonDown(Buttons.LeftShoulder)))
			{
				if (Play.OverHeated == false)
				{
					if (!Play.Backflip)
					{
						if (Math.Abs(Play.rollAngle) < MathHelper.ToRadians(45))
						{
							Play.RollingLeft = false;
							Play.RollingRight = false;
							Play.OverHeat += RollHeatValue;
							Play.rollAngle = 0;
							Play.DesiredPosition.Y = 0 + waterHeightOffset;
							Play.SideWaysRotation += MathHelper.ToRadians(180);
							Play.Backflip = true;
						}
					}
				}
			}

			// Right takes precedence over left. A roll starts only when no roll or backflip is
			// under way and the ship is not overheated. A backflip started above in the same frame
			// has set Backflip, so no roll starts with it.
			if (CheckInput(Buttons.RightShoulder, Play))
			{
				if ((Play.RollingLeft == false) && (Play.RollingRight == false))
				{
					if (Play.Backflip == false)
					{
						if (Play.OverHeated == false)
						{
							Play.OverHeat += RollHeatValue;
							BarrelRoll.Play();
							Play.RollingRight = true;
						}
					}
				}
			}
			else if (CheckInput(Buttons.LeftShoulder, Play))
			{
				if ((Play.RollingLeft == false) && (Play.RollingRight == false))
				{
					if (Play.Backflip == false)
					{
						if (Play.OverHeated == false)
						{
							Play.OverHeat += RollHeatValue;
							BarrelRoll.Play();
							Play.RollingLeft = true;
						}
					}
				}
			}
		}
	}
}
