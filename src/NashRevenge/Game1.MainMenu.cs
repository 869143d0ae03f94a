/*
 * Runs the main menu each frame and holds a few helpers for leaving it. UpdateMainMenu starts with
 * a one-time reset guarded by MainMenuFirstRun. That reset puts the player, cameras, lists, sounds
 * and music back into a title-screen pose. Per-frame upkeep follows: the idle ship, the mirrored
 * reflection camera, storage-device acquisition, particles and base.Update. Last comes a state
 * machine on CurrentMainMenuState that reads input and moves between screens. All lists share one
 * cursor, MenuSelectedIndex, and MenuSavedIndex holds the main-menu position so a back press can
 * restore it. SwitchToBorderModeFromMenu and a successful save load set MainMenuFirstRun back to
 * true, so the next visit to the menu runs the reset again.
 */
using System.Resources;
using System.Threading;
using System.Xml.Serialization;
using BloomPostprocess;
using Lotus.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace NashRevenge
{
    public partial class Game1 : Game
    {
        #region main menu

        /// <summary>
        /// Called once per frame while the main menu is active. Except for the reset, the order is
        /// fixed: the player ship and cameras update before the state machine, so the menu screens
        /// read state that is already current this frame.
        /// </summary>
        void UpdateMainMenu(GameTime gameTime)
        {
            // The reset runs on the first menu frame only, because the flag is cleared at the end
            // of the block. It runs again only after some code sets MainMenuFirstRun to true, such
            // as SwitchToBorderModeFromMenu or a successful load below.
            if (MainMenuFirstRun)
            {
                ShowHUDComputer = false;
                for (var i = 0; i < MainMenuShips.Count; i++)
                {
                    MainMenuShips[i].Update();
                }
                // Vibration, tutorial and map flags, weapons and trick angles are reset so no
                // gameplay effect carries over into the menu scene.
                ResetVibration();
                BorderTutorial = false;
                ShowMap = true;
                EnableEveryWeapon(ref Player);
                Player.rollAngle = 0;
                Player.BoostAngle = 0;
                Player.BackflipTurnAngle = 0;
                Player.BackflipAngle = 0;
                UpdateTricks();
                // Health is set to one below MaxHealth, not to the full value.
                Player.health = Player.MaxHealth - 1;
                UpdatePostProcessing();
                tricksRotation = Quaternion.Identity;
                Player2Found = false;
                MultiPlayer = false;
                // Applies the bloom preset at the current index. Both exits in this file that set
                // MainMenuFirstRun also set bloomSettingsIndex to 0 first.
                bloom.settings = BloomPostprocess.BloomSettings.PresetSettings[bloomSettingsIndex];
                WeaponVolume = 0.4f;
                CurrentMainMenuState = MainMenuState.Main;
                
                // The camera and the player share the same fixed rotation. The player's Position
                // sits about (1.34, 0, 2.54) away from its DesiredPosition, and DesiredRotation
                // copies Rotation.
                TitleScreenCamera.myRotation = new Quaternion(0, 0.92588f, 0, -0.38778f);
                TitleScreenCamera.myPosition = new Vector3(256, 1, 230);
                Player.Position = new Vector3(257.33502f, 0, 232.53903f);
                Player.DesiredPosition = new Vector3(256, 0, 230);
                Player.Rotation = new Quaternion(0, 0.92588f, 0,
                    -0.38778f);
                Player.DesiredRotation = Player.Rotation;
                // Refreshes the title camera from the pose just assigned, before anything else
                // this frame reads it.
                TitleScreenCamera.Update();
              
                // Empties the session lists so no quest, quest sphere, ship or turret from the
                // last session is left in the menu world.
                Quests.Clear();
                QuestSpheres.Clear();
                FriendlyShips.Clear();
                EnemyShips.Clear();
                Turrets.Clear();
                // The global highscore component is turned on only after the single-player
                // first-run setup has finished; SinglePlayerFirstRun is cleared further down.
                if (!SinglePlayerFirstRun)
                {
                    Highscores.HighscoreComponent.Global.Enabled = true;
                }
                // The non-attack instance is loaded on TricksThread in the background, and only if
                // it has not been loaded yet. Because it may not exist yet, the pause at the null
                // check below is guarded.
                if (!NonAttackInstanceLoaded)
                {
                    TricksThread.AddTask(new ThreadTask(LoadNonAttackInstance));
                }
                // Every gameplay sound is paused so the menu plays only its own music.
                for (int i = 0; i < EnemyBoatSoundInstances.Count; i++)
                {                    
                    EnemyBoatSoundInstances[i].Instance.Pause();
                }
                AttackThemeInstance.Pause();
                BoatEngineInstance.Pause();
                if (NonAttackThemeInstance != null)
                {
                    NonAttackThemeInstance.Pause();
                }
                // On arrival from the title screen, the ending video is queued on MiniThread.
                // Trial mode opens on the Intro screen, and the flag is cleared. Later visits take
                // the else branch and restart the menu theme instead.
                if (FromTitleScreen)
                {
                    MiniThread.AddTask(new ThreadTask(LoadEndingVideo));

                    if(Guide.IsTrialMode == true)
                    {
                        CurrentMainMenuState = MainMenuState.Intro;
                    }
                    FromTitleScreen = false;
                }
                else
                {
                    MediaPlayer.Stop();
                    MediaPlayer.Play(MainMenuTheme);
                }                
                MainMenuFirstRun = false;
            }
            // The player ship keeps moving without reading input, using the title camera, so the
            // menu background stays animated.
            UpdatePlayerShipNoInput(gameTime, ref Player, ref TitleScreenCamera, false);


            // Mirrors the title camera across the plane Y = 0. Rotation and X/Z are copied and Y
            // is negated, so a camera at Y = 1 gives a reflection camera at Y = -1.
            reflectionCam.myPosition = TitleScreenCamera.myPosition;
            reflectionCam.myRotation = TitleScreenCamera.myRotation;
            reflectionCam.myPosition.Y *= -1;
            reflectionCam.Update();          

            // Outside trial mode the lock flag is cleared every frame, so the Main case below
            // cannot switch to Lock.
            if (!Guide.IsTrialMode)
            {
                ShowLockScreen = false;
            }

            // Until a connected storage device exists, this block keeps trying to get one.
            // PendingCount drops by one per frame. It clears operationPending when it reaches 1.
            // For example, 3 becomes 2, then 1 (the flag clears), then 0, and then it stops.
            if (SinglePlayerFirstRun)
            {             
                if (PendingCount > 0)
                {
                    PendingCount--;
                    if (PendingCount == 1)
                    {                      
                       operationPending = false;                      
                    }
                }
                   
                // Once a connected device is present, initial data loading is queued on
                // EnemyShipThread a single time, because SinglePlayerFirstRun is cleared here.
                // Otherwise the selector is opened asynchronously with FindStorageDevice as its
                // callback. operationPending keeps it from being reopened while a request is
                // outstanding.
                if (storageDevice != null && storageDevice.IsConnected)
                {
                    SinglePlayerFirstRun = false;
                    EnemyShipThread.AddTask(new ThreadTask(GetAllInitialData));
                }
                else if (!Guide.IsVisible && !operationPending)
                {
                    Guide.BeginShowStorageDeviceSelector(FindStorageDevice, "");
                    operationPending = true;
                }
            }

            // update main menu ships
            for (var i = 0; i < MainMenuShips.Count; i++)
            {
                // Menu ships advance every frame, after the first-run block.
                MainMenuShips[i].Update();
            }

            if (TitleToMainMenuTransitionActive)
            {
                // The title-to-menu transition is advanced only while active. While it runs, the
                // Main case ignores selection.
                UpdateTitleToMainMenuTransition(gameTime);
            }
            TitleScreenCamera.Update();
            CheckAndSwitchToFullMode();
            UpdateParticles(gameTime);
            base.Update(gameTime);
            // Screen state machine. A state change made here takes effect on the next frame,
            // because each case handles only the current state.
            switch (CurrentMainMenuState)
            {
                case MainMenuState.Intro:

                    // The Intro screen is left with the X button or the A key.
                    if (CheckInput(Buttons.X, Player) || CheckInput(Keys.A))
                    {
                        CurrentMainMenuState = MainMenuState.Main;
                    }
                    break;
                case MainMenuState.Lock:
                    // The Lock screen closes on its own once trial mode ends. B also closes it and
                    // clears ShowLockScreen. UpdateLock runs on every frame spent in this state.
                    if (!Guide.IsTrialMode)
                    {
                        CurrentMainMenuState = MainMenuState.Main;
                    }
                    if (CheckInput(Buttons.B, Player) || CheckInput(Keys.B))
                    {
                        CurrentMainMenuState = MainMenuState.Main;
                        ShowLockScreen = false;
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                    }
                    UpdateLock();

                    break;
                case MainMenuState.Main:
                    // A pending lock request sends Main to Lock. The rest of Main still runs this
                    // frame.
                    if (ShowLockScreen)
                    {
                        CurrentMainMenuState = MainMenuState.Lock;
                    }

                    // Down moves only on the frame the stick crosses -0.75. For example, a last
                    // value of -0.5 and a current value of -0.8 moves once; holding at -0.8 does
                    // not repeat. Past the last option the cursor wraps to 0: with six options,
                    // index 5 goes to 0.
                    if ((Player.currentState.ThumbSticks.Left.Y < -0.75f &&
                         Player.lastState.ThumbSticks.Left.Y > -0.75f) ||
                        CheckInput(Buttons.DPadDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        if (MenuSelectedIndex < MainMenuOptions.Count - 1)
                        {
                            MenuSelectedIndex++;
                        }
                        else
                        {
                            MenuSelectedIndex = 0;
                        }
                    }
                    // Up mirrors Down: it fires when the stick crosses +0.75 and wraps from 0 to
                    // the last index.
                    if ((Player.currentState.ThumbSticks.Left.Y > 0.75f &&
                         Player.lastState.ThumbSticks.Left.Y < 0.75f) ||
                       CheckInput(Buttons.DPadUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        if (MenuSelectedIndex > 0)
                        {
                            MenuSelectedIndex--;
                        }
                        else
                        {
                            MenuSelectedIndex = MainMenuOptions.Count - 1;
                        }
                    }

                    // Selection is ignored while a threaded load or the title transition is
                    // running. This keeps a second press from queuing another load. Index 4 also
                    // accepts A held on any of the four pads, read directly from GamePad.GetState,
                    // not only on Player's pad.
                    if (!ThreadLoadingInProgress &&
                        !TitleToMainMenuTransitionActive &&
                        (CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A))
                        || ((MenuSelectedIndex == 4) && ((GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A)) ||
                            (GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.A)) ||
                            (GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.A)) ||
                            (GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.A))))))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        // The main-menu cursor is saved so back presses in submenus can restore
                        // it. It is then reset to 0 after the switch, so each submenu list opens
                        // on its first row.
                        MenuSavedIndex = MenuSelectedIndex;
                        switch (MenuSelectedIndex)
                        {
                            // Border mode: ThreadLoadingInProgress is set before ThreadLoadLevel
                            // is queued on CollisionThread, so the guard above blocks further
                            // selections while the load runs. Then the game state switches away
                            // from the menu.
                            case 0:
                                ActivateMenuToBorderTransition(true);
                                ThreadLoadingInProgress = true;
                                CollisionThread.AddTask(new ThreadTask(ThreadLoadLevel));
                                SwitchToBorderModeFromMenu();
                                break;
                            case 1:
                                CurrentMainMenuState = MainMenuState.Campaign;
                                break;
                            case 2:
                                // High scores are refreshed before the leaderboard screen is
                                // shown.
                                UpdateHighScores();
                                CurrentMainMenuState = MainMenuState.LeaderBoard;
                                break;
                            case 3:
                                CurrentMainMenuState = MainMenuState.HelpOptions;

                                break;
                            case 4:
                                // In trial mode, index 4 opens the purchase flow for each pad
                                // whose A button is held. Otherwise it goes to the quit
                                // confirmation.
                                if (Guide.IsTrialMode)
                                {
                                    for (var PI = PlayerIndex.One; PI <= PlayerIndex.Four; PI++)
                                    {
                                        if (GamePad.GetState(PI).IsButtonDown(Buttons.A))
                                            BuyScreen(PI);
                                    }
                                }
                                else
                                {
                                    CurrentMainMenuState = MainMenuState.AreYouSure;
                                    if (EndVideoLoaded)
                                    {
                                        if (Guide.IsTrialMode)
                                        {
                                            UpdateTrailer();
                                            MediaPlayer.Stop();
                                            MediaPlayer.Play(TrailerTheme);
                                        }
                                    }
                                }

                                break;
                            case 5:
                                // Index 5 goes to the quit confirmation. The trailer and its music
                                // start only when the ending video is loaded and the game is in
                                // trial mode.
                                CurrentMainMenuState = MainMenuState.AreYouSure;
                                if (EndVideoLoaded)
                                {
                                    if (Guide.IsTrialMode)
                                    {
                                        UpdateTrailer();
                                        MediaPlayer.Stop();
                                        MediaPlayer.Play(TrailerTheme);
                                    }
                                }       
                                break;
                        }
                        MenuSelectedIndex = 0;
                                           
                    }

                    



                    break;
                case MainMenuState.Campaign:
                    // While the lock flag is set, Campaign input goes to the lock handling in the
                    // else branch, not to the menu rows.
                    if (!ShowLockScreen)
                    {
                        if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                        {
                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                            CurrentMainMenuState = MainMenuState.Main;
                            MenuSelectedIndex = MenuSavedIndex;
                        }

                        // Same edge-triggered vertical navigation as Main, wrapping within
                        // CampaignOptions.
                        if ((Player.currentState.ThumbSticks.Left.Y < -0.75f &&
                             Player.lastState.ThumbSticks.Left.Y > -0.75f) ||
                            CheckInput(Buttons.DPadDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                        {
                            MenuClick.Play(MenuSoundVolume, 0, 0);
                            if (MenuSelectedIndex < CampaignOptions.Count - 1)
                            {
                                MenuSelectedIndex++;
                            }
                            else
                            {
                                MenuSelectedIndex = 0;
                            }
                        }
                        if ((Player.currentState.ThumbSticks.Left.Y > 0.75f &&
                             Player.lastState.ThumbSticks.Left.Y < 0.75f) ||
                            CheckInput(Buttons.DPadUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                        {
                            MenuClick.Play(MenuSoundVolume, 0, 0);
                            if (MenuSelectedIndex > 0)
                            {
                                MenuSelectedIndex--;
                            }
                            else
                            {
                                MenuSelectedIndex = CampaignOptions.Count - 1;
                            }
                        }

                        // Row 2 is the difficulty row. Right cycles 0 → 7 → 20 → 0 and left cycles
                        // 0 → 20 → 7 → 0. Any other value matches no branch and stays as it is.
                        if (MenuSelectedIndex == 2)
                        {
                            if ((Player.currentState.ThumbSticks.Left.X > 0.75f &&
                                 Player.lastState.ThumbSticks.Left.X < 0.75f) ||
                                CheckInput(Buttons.DPadRight, Player) || (KS.IsKeyDown(Keys.Right) && LKS.IsKeyUp(Keys.Right)))
                            {
                                if (GlobalDifficulty == 0)
                                {
                                    GlobalDifficulty = 7;
                                }
                                else if (GlobalDifficulty == 7)
                                {
                                    GlobalDifficulty = 20;
                                }
                                else if (GlobalDifficulty == 20)
                                {
                                    GlobalDifficulty = 0;
                                }
                            }
                            if ((Player.currentState.ThumbSticks.Left.X < -0.75f &&
                                 Player.lastState.ThumbSticks.Left.X > -0.75f) ||
                                CheckInput(Buttons.DPadLeft, Player) || (KS.IsKeyDown(Keys.Left) && LKS.IsKeyUp(Keys.Left)))
                            {
                                if (GlobalDifficulty == 0)
                                {
                                    GlobalDifficulty = 20;
                                }
                                else if (GlobalDifficulty == 20)
                                {
                                    GlobalDifficulty = 7;
                                }
                                else if (GlobalDifficulty == 7)
                                {
                                    GlobalDifficulty = 0;
                                }
                            }
                        }

                        // Confirm on the current campaign row.
                        if (CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)))
                        {
                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                            switch (MenuSelectedIndex)
                            {
                                case 0:
                                    // A new campaign is refused only in trial mode at difficulty
                                    // 20, which raises the lock screen instead. Otherwise it
                                    // starts at level 1, cutscene 0, with highscores disabled, and
                                    // transitions to the Cutscene substate.
                                    if (!Guide.IsTrialMode || GlobalDifficulty != 20)
                                    {
                                        CutSceneMasterNumber = 0;
                                        level = 1;
                                        Highscores.HighscoreComponent.Global.Enabled = false;
                                        ActivateTransition(GameSubState.Cutscene);
                                    }
                                    else
                                    {
                                        ShowLockScreen = true;
                                    }
                                    break;
                                case 1:
                                    // Loading a save is locked in trial mode. Otherwise it opens
                                    // the Load screen with highscores disabled.
                                    if (Guide.IsTrialMode)
                                    {
                                        ShowLockScreen = true;
                                    }
                                    else
                                    {
                                        Highscores.HighscoreComponent.Global.Enabled = false;
                                        CurrentMainMenuState = MainMenuState.Load;
                                    }
                                    break;
                                case 2:
                                    // Pressing A on the difficulty row advances it in the same
                                    // forward cycle as pushing right.
                                    if (GlobalDifficulty == 0)
                                    {
                                        GlobalDifficulty = 7;
                                    }
                                    else if (GlobalDifficulty == 7)
                                    {
                                        GlobalDifficulty = 20;
                                    }
                                    else if (GlobalDifficulty == 20)
                                    {
                                        GlobalDifficulty = 0;
                                    }
                                    break;
                                case 3:
                                    // The last row returns to Main and restores the saved
                                    // main-menu cursor.
                                    CurrentMainMenuState = MainMenuState.Main;
                                    MenuSelectedIndex = MenuSavedIndex;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Dismissing the campaign lock screen with B also restarts the music on
                        // TrailerTheme.
                        if (CheckInput(Buttons.B, Player) || CheckInput(Keys.B))
                        {
                            ShowLockScreen = false;
                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                            MediaPlayer.Stop();
                            MediaPlayer.Play(TrailerTheme);
                        }
                        UpdateLock();
                    }

                    break;
                case MainMenuState.HelpOptions:
                    // Help has its own substate. Tips, Controls and Contact return to its Main
                    // substate with B, not directly to the main menu.
                    switch (CurrentHelpSubState)
                    {
                        case HelpSubState.Main:
                            if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                            {
                                MenuSelect.Play(MenuSoundVolume, 0, 0);
                                MenuSelectedIndex = MenuSavedIndex;
                                CurrentMainMenuState = MainMenuState.Main;
                            }

                            if ((Player.currentState.ThumbSticks.Left.Y < -0.75f &&
                                 Player.lastState.ThumbSticks.Left.Y > -0.75f) ||
                                CheckInput(Buttons.DPadDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                            {
                                MenuClick.Play(MenuSoundVolume, 0, 0);
                                if (MenuSelectedIndex < HelpOptions.Count - 1)
                                {
                                    MenuSelectedIndex++;
                                }
                                else
                                {
                                    MenuSelectedIndex = 0;
                                }
                            }
                            if ((Player.currentState.ThumbSticks.Left.Y > 0.75f &&
                                 Player.lastState.ThumbSticks.Left.Y < 0.75f) ||
                                CheckInput(Buttons.DPadUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                            {
                                MenuClick.Play(MenuSoundVolume, 0, 0);
                                if (MenuSelectedIndex > 0)
                                {
                                    MenuSelectedIndex--;
                                }
                                else
                                {
                                    MenuSelectedIndex = HelpOptions.Count - 1;
                                }
                            }

                            if (CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)))
                            {
                                MenuSelect.Play(MenuSoundVolume, 0, 0);
                                switch (MenuSelectedIndex)
                                {
                                    case 0:
                                        CurrentHelpSubState = HelpSubState.Tips;
                                        // A new tip area is picked when entering Tips and again on
                                        // each A press while in Tips.
                                        DetermineTipRectangle();
                                        break;
                                    case 1:
                                        CurrentHelpSubState = HelpSubState.Controls;
                                        break;
                                    case 2:
                                        CurrentHelpSubState = HelpSubState.Contact;
                                        break;
                                    case 3:
                                        CurrentMainMenuState = MainMenuState.Main;
                                        MenuSelectedIndex = MenuSavedIndex;
                                        break;

                                }
                            }


                            break;
                        case HelpSubState.Tips:
                            if (CheckInput(Buttons.A, Player) || CheckInput(Keys.A))
                            {
                                DetermineTipRectangle();
                            }
                            if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                            {
                                MenuSelect.Play(MenuSoundVolume, 0, 0);
                                CurrentHelpSubState = HelpSubState.Main;
                            }
                            break;
                        case HelpSubState.Controls:
                        case HelpSubState.Contact:
                            if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                            {
                                MenuSelect.Play(MenuSoundVolume, 0, 0);
                                CurrentHelpSubState = HelpSubState.Main;
                            }
                            break;
                    }
                    break;

                case MainMenuState.Load:
                    // The save list uses the same cursor. With an empty Names list, Down gives 0
                    // and Up from 0 gives -1. The bounds check on A below then prevents a load.
                    if ((Player.currentState.ThumbSticks.Left.Y < -0.75f &&
                             Player.lastState.ThumbSticks.Left.Y > -0.75f) ||
                            CheckInput(Buttons.DPadDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        if (MenuSelectedIndex < Names.Count - 1)
                        {
                            MenuSelectedIndex++;
                        }
                        else
                        {
                            MenuSelectedIndex = 0;
                        }
                    }
                    if ((Player.currentState.ThumbSticks.Left.Y > 0.75f &&
                         Player.lastState.ThumbSticks.Left.Y < 0.75f) ||
                        CheckInput(Buttons.DPadUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                    {
                        MenuClick.Play(MenuSoundVolume, 0, 0);
                        if (MenuSelectedIndex > 0)
                        {
                            MenuSelectedIndex--;
                        }
                        else
                        {
                            MenuSelectedIndex = Names.Count - 1;
                        }
                    }
                    if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        // Back returns to Campaign with the cursor on row 1, the Load row that
                        // opened this screen.
                        MenuSelectedIndex = 1;
                        CurrentMainMenuState = MainMenuState.Campaign;
                    }

                    // Without a connected device, the selector is requested the same way as in the
                    // first-run block, guarded by operationPending.
                    if (storageDevice != null && storageDevice.IsConnected)
                    {
                        // A loads only while the selected index is within Names: the list opens
                        // with the campaign row's index and is empty until the save names are read.
                        if ((CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A))) &&
                            MenuSelectedIndex >= 0 && MenuSelectedIndex < Names.Count)
                        {
                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                            LoadGame(storageDevice, Names[MenuSelectedIndex]);
                            // Success is judged by ShowGameLoadedNotificationCount being positive
                            // after LoadGame. On success the game enters single-player play with
                            // bloom preset 0 and ActiveSong, and flags the menu reset for the next
                            // visit. On failure the Load screen stays open.
                            if (ShowGameLoadedNotificationCount > 0)
                            {
                                BorderPirateMode = false;
                                bloomSettingsIndex = 0;
                                CurrentGameState = GameState.SinglePlayer;
                                CurrentSubState = GameSubState.Playing;
                                MediaPlayer.Stop();
                                MediaPlayer.Play(ActiveSong);
                                MainMenuFirstRun = true;
                            }

                        }
                    }
                    else if (!Guide.IsVisible && !operationPending)
                    {
                        Guide.BeginShowStorageDeviceSelector(FindStorageDevice, "");
                        operationPending = true;
                    }
                    break;
                case MainMenuState.LeaderBoard:
                    if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        CurrentMainMenuState = MainMenuState.Main;
                        MenuSelectedIndex = MenuSavedIndex;
                    }
                    break;
                case MainMenuState.AreYouSure:
                    // The trailer advances on every frame spent on the quit confirmation.
                    UpdateTrailer();
                    // B cancels, restoring the menu theme and the saved cursor.
                    if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        CurrentMainMenuState = MainMenuState.Main;
                        MediaPlayer.Stop();
                        MediaPlayer.Play(MainMenuTheme);
                        MenuSelectedIndex = MenuSavedIndex;
                    }
                    if (CheckInput(Buttons.A, Player) || CheckInput(Keys.A))
                    {
                       Quit();
                    }

                    // Y on any of the four pads opens the purchase flow for that pad and returns
                    // to Main with the menu theme. This runs after the A check, so on a frame with
                    // both pressed, Quit is called first.
                    for (var PI = PlayerIndex.One; PI <= PlayerIndex.Four; PI++)
                    {
                        if (GamePad.GetState(PI).IsButtonDown(Buttons.Y))
                        {
                            BuyScreen(PI);
                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                            CurrentMainMenuState = MainMenuState.Main;
                            MenuSelectedIndex = MenuSavedIndex;
                            MediaPlayer.Stop();
                            MediaPlayer.Play(MainMenuTheme);
                        }
                    }
                    break;
                case MainMenuState.Unlock:
                    // The Unlock screen only reacts to B, which returns to Main.
                    if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        CurrentMainMenuState = MainMenuState.Main;
                        MenuSelectedIndex = MenuSavedIndex;
                    }
                    break;
            }
        }
        /// <summary>
        /// Leaves the menu for border pirate mode. The player and border state are reset before the
        /// game state changes. MainMenuFirstRun is set so the menu reset runs again on return. Case
        /// 0 calls this right after queuing ThreadLoadLevel.
        /// </summary>
        void SwitchToBorderModeFromMenu()
        {
            Player.Reset();
            ResetPirateBorderMode(true);
            BorderPirateMode = true;
            bloomSettingsIndex = 0;
            CurrentGameState = GameState.SinglePlayer;
            CurrentSubState = GameSubState.BorderMenu;
            MediaPlayer.Stop();
            MediaPlayer.Play(ActiveSong);
            MainMenuFirstRun = true;
        }
        /// <summary>
        /// Starts the given level. Session lists are cleared and level is assigned before
        /// LoadLevel(true) runs. Bloom preset 1 is applied immediately, not on the next menu visit.
        /// Only level 1 zeroes the player stats and plays the fog-level voice line. Music volume is
        /// set back to 1.0 before ActiveSong starts.
        /// </summary>
        void NewGame(int lev)
        {
            EnemyShips.Clear();
            WeaponSelectIndex = 0;
            Turrets.Clear();
            Quests.Clear();
            level = lev;
            LoadLevel(true);
            BorderPirateMode = false;
            Player.Reset();
            bloomSettingsIndex = 1;
            bloom.settings = BloomPostprocess.BloomSettings.PresetSettings[bloomSettingsIndex];
            if (level == 1)
            {
                ResetPlayerStats();
                CutSceneSoundInstance = FogLevelVoice.CreateInstance();
                CutSceneSoundInstance.Play();
            }
            ShowMap = true;
            BorderTutorial = false;
            MediaPlayer.Stop();
            MediaPlayer.Volume = 1.0f;
            MediaPlayer.Play(ActiveSong);
        }

        /// <summary>
        /// Opens the marketplace for a pad only if a signed-in gamer on that PlayerIndex is signed
        /// in to Live and the guide is not already visible. If no such gamer is found, it sets
        /// signInCount to 100 and does nothing else.
        /// </summary>
        public void BuyScreen(PlayerIndex player)
        {
            var connected = false;
            // Every signed-in gamer is checked. One match on the requested index with
            // IsSignedInToLive is enough.
            for (var i = 0; i < Gamer.SignedInGamers.Count; i++)
            {
                if (Gamer.SignedInGamers[i].PlayerIndex == player)
                {
                    if (Gamer.SignedInGamers[i].IsSignedInToLive)
                    {
                        connected = true;
                    }
                }
            }
            if (connected)
            {
                if (!Guide.IsVisible)
                {
                    Guide.ShowMarketplace(player);
                }
            }
            else
            {
                signInCount = 100;
            }

        }
        /// <summary>
        /// Zeros the six progress counters kept on Player. Health, position and weapons are left
        /// unchanged.
        /// </summary>
        void ResetPlayerStats()
        {
            Player.MoneyCollected = 0;
            Player.DamageGiven = 0;
            Player.DamageTaken = 0;
            Player.PiratesKilled = 0;
            Player.QuestsCompleted = 0;
            Player.Money = 0;
        }

        #endregion
    }
}
