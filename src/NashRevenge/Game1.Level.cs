/*
 * Loads and restores the game's levels and runs their per-frame logic. ChangeLevel and
 * RecoverGameData both go through LoadLevel, which brings in the terrain or the model layout,
 * resets the per-level lists and counters, and then adds each level's own content and weather.
 * UpdateLevel and DrawLevel run each frame; on level 1 they drive the tutorial steps through
 * subLevel, levelTimer, Level1TaskCompleted, SpriteAlpha and Sprites. SetGameData copies the live
 * game into gameData. RecoverGameData rebuilds the level from scratch and then lays that saved
 * state over it, so LoadLevel must run before anything saved is restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using GT2FlightSim;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Level Loading

        /// <summary>
        /// level is set first because LoadLevel switches on it and LoadTextFile builds its file
        /// path from it; a level change always takes the new-terrain path.
        /// </summary>
        private void ChangeLevel(int NewLevel)
        {
            level = NewLevel;
            LoadLevel(true);
        }

        /// <summary>
        /// Loads everything that belongs to the current level. NewTerrain is false only when the
        /// battle maps are cycled: levels 3 to 5 share one terrain, so only their model layout is
        /// read again.
        /// </summary>
        private void LoadLevel(bool NewTerrain)
        {
            if (NewTerrain)
            {
                LoadLevelTerrain();
            }
            else
            {
                LoadTextFile();
            }

            // These resets run after the terrain or layout has loaded and before the switch below
            // adds level content. QuestSpheres and RumBottles get new lists, while SpawnSpheres
            // and Sprites are emptied in place.
            LoadFriendlyShips();
            QuestSpheres = new List<QuestSphere>();
            SpawnSpheres.Clear();
            RumBottles = new List<RumBottle>();
            Sprites.Clear();
            SpriteAlpha = 0;
            QuestsDone = 0;
            // Only level 2 creates Timbers again, so on every other level RickTimbers stays null;
            // UpdateLevel calls UpdateTimbers only on level 2.
            RickTimbers = null;
            DrawTimbersNotification = false;

            switch (level)
            {
                // The tutorial: Jenna teaches the controls, then the pirates catch Nash.
                case 1:
                    ThrottleSprite = levelContent.Load<Texture2D>("Content/Textures/Tutorial/Throttle");
                    LookSprite = levelContent.Load<Texture2D>("Content/Textures/Tutorial/Look");
                    RollSprite = levelContent.Load<Texture2D>("Content/Textures/Tutorial/Roll");
                    BrakeSprite = levelContent.Load<Texture2D>("Content/Textures/Tutorial/Brake");
                    BoostSprite = levelContent.Load<Texture2D>("Content/Textures/Tutorial/Boost");
                    BackflipSprite = levelContent.Load<Texture2D>("Content/Textures/Tutorial/Backflip");
                    JennaThrottle = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaThrottle");
                    JennaLook = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaLook");
                    JennaRoll = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaRoll");
                    JennaBrake = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaBrake");
                    JennaBoost = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaBoost");
                    JennaFlip = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaFlip");
                    JennaScream = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/JennaScream");
                    FogLevelVoice = levelContent.Load<SoundEffect>("Content/Sounds/Jenna/FogLevel");
                    // With subLevel and levelTimer at 0, the first UpdateTutorial call starts step
                    // 0.
                    subLevel = 0;
                    levelTimer = 0;
                    Level1TaskCompleted = false;
                    CutSceneMasterNumber = 1;
                    CurrentWeather = WeatherState.Foggy;
                    break;
                // Area 1: two quest givers start the two quest chains, and Rick Timbers' shop.
                case 2:
                    SSR = levelContent.Load<Model>("Content/Models/Story/RumBottle");
                    Bartender1 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Bartender1");
                    Bartender2 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Bartender2");
                    FisherWoman1 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/FisherWoman1");
                    FisherWoman2 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/FisherWoman2");
                    Pirate1 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Pirate1");
                    Pirate2 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Pirate2");
                    Southern1 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Southern1");
                    Southern2 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Southern2");
                    Snoody1 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Snoody1");
                    Snoody2 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Snoody2");
                    Timbers6 = levelContent.Load<SoundEffect>("Content/Sounds/Quests/Timbers6");
                    // Each quest sphere sits at a sailboat's X and Z, 2 units above it, with
                    // radius 10.
                    QuestSpheres.Add(new QuestSphere(new Vector3(270, 2, 300), 10.0f, QuestNames.W1FindRum));
                    FriendlyShips.Add(new FriendlyShip(new Vector3(270, 0, 300), FriendlyShip.ShipType.Sailboat));
                    QuestSpheres.Add(new QuestSphere(new Vector3(180, 2, 180), 10.0f, QuestNames.W1FindSon));
                    FriendlyShips.Add(new FriendlyShip(new Vector3(180, 0, 180), FriendlyShip.ShipType.Sailboat));
                    RickTimbers = new Timbers(new Vector3(290, 0, 230), Vector3.Forward);
                    // The BST model is placed at RickTimbers' position.
                    AddLevelModel(BST, RickTimbers.Position, 0.0f, 0.1f);
                    CutSceneMasterNumber = 2;
                    CurrentWeather = WeatherState.Sunny;
                    break;
                // Level 3 has no case and falls to default, so it is sunny.
                case 4:
                    CurrentWeather = WeatherState.Stormy;
                    break;
                case 5:
                    CurrentWeather = WeatherState.Snowy;
                    break;
                default:
                    CurrentWeather = WeatherState.Sunny;
                    break;
            }

            // Threaded loads come from the menus, which set up the weapons themselves.
            if (!ThreadLoadingInProgress)
            {
                EnableWeapons(ref Player);
            }

            // The intro owns the weather and the music until the player presses Start.
            if (CurrentGameState != GameState.Intro)
            {
                ChangeWeather(CurrentWeather);
            }
        }

        /// <summary>
        /// Reads the level's model layout, in the format WriteToTextFile writes, into
        /// ModelPositions and the instance transforms of the whole map and of each grid section.
        /// </summary>
        private void LoadTextFile()
        {
            // For example, level 3 reads "Content/Levels/Level3.txt".
            FilePath = "Content/Levels/Level" + level + ".txt";
            // Called before any line is read, so the loop below adds to the instance lists it sets
            // up.
            SetUpInstanceModels();
            ModelPositions.Clear();
            // Reads every line at once from the title location; File.ReadAllLines throws if the
            // file does not exist.
            TextData = new List<string>(File.ReadAllLines(Path.Combine(StorageContainer.TitleLocation, FilePath)));

            foreach (string Line in TextData)
            {
                // Each line becomes one ModelPosition, which gives the model index, the position
                // and the world matrix.
                ModelPosition Placed = new ModelPosition(Line);
                ModelPositions.Add(Placed);
                // The same transform goes into two lists: the whole-map list for its model, and
                // the list of the grid section chosen from its X and Z. Both grid indices must
                // fall inside Sections, which the loops below visit as 8 by 8.
                ListOfAllModels[Placed.ModelIndex].instanceTransformsList.Add(Placed.world);
                Sections[DetermineGridPos(Placed.Position.X), DetermineGridPos(Placed.Position.Z)]
                    .ModelList[Placed.ModelIndex].instanceTransformsList.Add(Placed.world);
            }

            // The arrays are built only after every line is in, so each holds the full set. A
            // transform added to a list later would not reach its array until this runs again.
            foreach (ModelandSphere Entry in ListOfAllModels)
            {
                Entry.instanceTransforms = Entry.instanceTransformsList.ToArray();
            }
            // Every one of the 8 by 8 sections gets the same list-to-array step as the whole map.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    foreach (ModelandSphere Entry in Sections[i, j].ModelList)
                    {
                        Entry.instanceTransforms = Entry.instanceTransformsList.ToArray();
                    }
                }
            }
            // Runs only after all the arrays have been built.
            RemoveEmptyModelsFromList();
        }

        #endregion

        #region Level Update and Draw

        /// <summary>
        /// Runs every frame of campaign play: the level's own progress, its quests and its shop.
        /// </summary>
        private void UpdateLevel()
        {
            // Levels other than 1 and 2 have no per-frame logic here.
            switch (level)
            {
                case 1:
                    UpdateTutorial();
                    UpdateQuests();
                    break;
                case 2:
                    UpdateQuests();
                    UpdateTimbers();
                    break;
            }
        }

        /// <summary>
        /// Draws, inside DrawAllSprites' sprite batch, the level's prompts.
        /// </summary>
        private void DrawLevel()
        {
            // The skip prompt shows only during steps 0 to 6, the same range in which SkipTutorial
            // acts.
            if (level == 1 && subLevel < 7)
            {
                spriteBatch.Draw(SelectorOverlaySkip, new Vector2(900f, 600f), Color.White);
            }
            if (DrawTimbersNotification)
            {
                DrawTimbersNotificationImage();
            }
        }

        /// <summary>
        /// Level 1 steps: 0 waits for the opening line, 1 to 6 each show a control sprite and play
        /// Jenna's line until the player has done it, and 7 is the pirate chase. A step starts on
        /// the frame levelTimer is 0, and its sprite fades out before the next one starts.
        /// </summary>
        private void UpdateTutorial()
        {
            // levelTimer is 0 only on a step's first frame, because it is incremented right after.
            // This block therefore runs once per step: it clears the previous step's faded sprite
            // and then shows the new one. Step 0 has no case, so it shows nothing.
            if (levelTimer == 0)
            {
                Sprites.Clear();
                SpriteAlpha = 0;
                switch (subLevel)
                {
                    case 1:
                        ShowTutorialStep(ThrottleSprite, JennaThrottle);
                        break;
                    case 2:
                        ShowTutorialStep(LookSprite, JennaLook);
                        break;
                    case 3:
                        ShowTutorialStep(RollSprite, JennaRoll);
                        break;
                    case 4:
                        ShowTutorialStep(BrakeSprite, JennaBrake);
                        break;
                    case 5:
                        ShowTutorialStep(BoostSprite, JennaBoost);
                        break;
                    case 6:
                        ShowTutorialStep(BackflipSprite, JennaFlip);
                        break;
                    case 7:
                        ActivateQuest(QuestNames.W0Chase);
                        break;
                }
            }
            // levelTimer counts the step's frames before the task check. Step 0 finishes when
            // levelTimer reaches 301, which is the 301st frame of that step.
            levelTimer++;

            // From step 7 on, nothing here changes subLevel; levelTimer just keeps counting.
            if (subLevel < 7)
            {
                if (!Level1TaskCompleted)
                {
                    // The sprite fades in by 5 each frame, reaching 255 after 51 frames. The task
                    // is checked on every frame of the fade as well, so a task done early ends the
                    // step at once. The fade-out then starts from whatever alpha was reached: from
                    // 100 it takes 20 frames. Alpha stays a multiple of 5, so it lands on exactly
                    // 0 and the else branch runs.
                    if (SpriteAlpha < 255)
                    {
                        SpriteAlpha += 5;
                    }
                    Level1TaskCompleted = TutorialTaskDone();
                }
                else if (SpriteAlpha > 0)
                {
                    SpriteAlpha -= 5;
                }
                else
                {
                    // Resetting levelTimer makes the next call show the new step's sprite and play
                    // its line.
                    subLevel++;
                    levelTimer = 0;
                    Level1TaskCompleted = false;
                }
            }
        }

        private void ShowTutorialStep(Texture2D Sprite, SoundEffect Voice)
        {
            // Every tutorial sprite is drawn at the same screen point, (440, 120).
            Sprites.Add(new SpriteObject(Sprite, new Vector2(440f, 120f), 1.0f));
            // SoundEffect.Play takes volume, pitch and pan; pitch and pan are left at 0.
            Voice.Play(JennaIntroVolume, 0.0f, 0.0f);
        }

        private bool TutorialTaskDone()
        {
            // Step 6 is handled by the default case; step 7 is never checked, since UpdateTutorial
            // calls this only below step 7.
            switch (subLevel)
            {
                case 0:
                    return levelTimer > 300;
                case 1:
                    return Player.thrust > 0.1f;
                case 2:
                    // A right-stick push past half its range in either horizontal direction
                    // counts.
                    return Math.Abs(Player.currentState.ThumbSticks.Right.X) > 0.5f;
                case 3:
                    return Player.RollingLeft || Player.RollingRight;
                case 4:
                    return Player.braking;
                case 5:
                    // Any boost count above zero completes the step, including a count that was
                    // already above zero when the step began.
                    return Player.BoostCount > 0;
                default:
                    return Player.Backflip;
            }
        }

        /// <summary>
        /// Back on level 1: the control lessons are skipped and the chase starts next frame.
        /// </summary>
        private void SkipTutorial()
        {
            // The guard stops a repeat call during the chase from starting it again. The current
            // step's sprite is left in place here; the next frame's levelTimer 0 block clears it
            // and activates the chase.
            if (subLevel < 7)
            {
                subLevel = 7;
                levelTimer = 0;
                Level1TaskCompleted = false;
            }
        }

        #endregion

        #region HUD and Pause

        /// <summary>
        /// B on a quest offer: the HUD computer goes back to the sphere's "press A" screen, as on
        /// first contact, so the offer can be heard again or left by sailing away.
        /// </summary>
        private void ResetHUDComputer()
        {
            HUDTransition.Activate();
            // A 200 by 150 cell of the HUD computer sheet.
            HUDCompSourceRect = new Rectangle(0, 175, 200, 150);
            HUDBorderFlashActive = true;
            AllowQuestOption = true;
            OkUpdateQuestOption = false;
            SubtitlesDone = true;
            NoSubTitles = true;
            GuyTalking = 0;
            ActivateQuestPressXShowing = true;
            HUDCompActive = false;
        }

        /// <summary>
        /// The entries are in the order of UpdatePause's cases 0 to 5.
        /// </summary>
        private void LoadPause()
        {
            // Loaded through Content, while level assets go through levelContent.
            PauseBackground = Content.Load<Texture2D>("Content/Textures/Pause/PauseBackground");
            // The names are cleared first, so calling this again still leaves exactly six entries,
            // with Quicksave (index 0) selected.
            PauseMenuNames.Clear();
            PauseMenuNames.Add("Quicksave");
            PauseMenuNames.Add("Load");
            PauseMenuNames.Add("Save");
            PauseMenuNames.Add("Shop");
            PauseMenuNames.Add("End Current Game");
            PauseMenuNames.Add("Back");
            PauseMenuState = PauseState.Main;
            PauseMenuIndex = 0;
        }

        #endregion

        #region Save Data

        private void SetGameData()
        {
            // Every array below is sized from its list's current count, so an empty list gives an
            // empty array rather than null.
            gameData.Level = level;
            gameData.subLevel = subLevel;
            gameData.QuestsDone = QuestsDone;
            gameData.DifficultyLevel = GlobalDifficulty;
            gameData.BoarderLevelCount = BorderPirateLevelCount;
            gameData.MoneyFromBattle = MoneyCollectedInBattle;
            gameData.Upgrades = WeaponsAndUpgrades.ToArray();

            // Only position and rotation are saved; RecoverGameData sets the desired values from
            // them.
            gameData.PlayerInfo.Position = Player.Position;
            gameData.PlayerInfo.Direction = Player.Rotation;
            gameData.PlayerInfo.Money = Player.Money;
            gameData.PlayerInfo.Health = Player.health;
            gameData.PlayerInfo.thrust = Player.thrust;
            gameData.PlayerInfo.PiratesKilled = Player.PiratesKilled;
            gameData.PlayerInfo.MoneyCollected = Player.MoneyCollected;
            gameData.PlayerInfo.QuestsCompleted = Player.QuestsCompleted;
            gameData.PlayerInfo.DamageTaken = Player.DamageTaken;
            gameData.PlayerInfo.DamageGiven = Player.DamageGiven;
            gameData.PlayerInfo.Primary = Player.PrimaryWeapon;
            gameData.PlayerInfo.PrimaryWeaponIndex = Player.PrimaryWeaponIndex;
            gameData.PlayerInfo.SecondaryWeaponIndex = Player.SecondaryWeaponIndex;
            gameData.PlayerInfo.Secondary = Player.SecondaryWeapon;

            gameData.Mines = new Vector3[Mines.Count];
            for (int i = 0; i < gameData.Mines.Length; i++)
            {
                // A mine is saved only as the centre of its bounds and is rebuilt at that point.
                gameData.Mines[i] = Mines[i].Bounds.Center;
            }

            gameData.Turrets = new TurretData[Turrets.Count];
            for (int i = 0; i < gameData.Turrets.Length; i++)
            {
                gameData.Turrets[i].Position = Turrets[i].Position;
                gameData.Turrets[i].Type = Turrets[i].Type;
                gameData.Turrets[i].Health = Turrets[i].Health;
            }

            gameData.RumBottles = new Vector3[RumBottles.Count];
            for (int i = 0; i < gameData.RumBottles.Length; i++)
            {
                // A bottle is saved only as its sphere's centre.
                gameData.RumBottles[i] = RumBottles[i].Sphere.Center;
            }

            gameData.EShip = new EnemyShipData[EnemyShips.Count];
            for (int i = 0; i < gameData.EShip.Length; i++)
            {
                gameData.EShip[i].Position = EnemyShips[i].Position;
                gameData.EShip[i].Difficulty = EnemyShips[i].Difficulty;
                gameData.EShip[i].Weapon = EnemyShips[i].Weapon;
                gameData.EShip[i].QName = EnemyShips[i].QName;
                gameData.EShip[i].Type = EnemyShips[i].Type;
                gameData.EShip[i].Health = EnemyShips[i].Health;
            }

            gameData.FShip = new FriendlyShipData[FriendlyShips.Count];
            for (int i = 0; i < gameData.FShip.Length; i++)
            {
                gameData.FShip[i].Position = FriendlyShips[i].Position;
                // The ship type is stored as an int and cast back to FriendlyShip.ShipType on
                // load.
                gameData.FShip[i].Type = (int)FriendlyShips[i].Type;
            }

            gameData.QuestSphereArray = new QuestSphereData[QuestSpheres.Count];
            for (int i = 0; i < gameData.QuestSphereArray.Length; i++)
            {
                gameData.QuestSphereArray[i].Position = QuestSpheres[i].Position;
                gameData.QuestSphereArray[i].Radius = QuestSpheres[i].Radius;
                gameData.QuestSphereArray[i].Name = QuestSpheres[i].QuestName;
            }

            // A quest keeps only its name, three counters and Bool1. Its text is not saved; for
            // the rum quest, RecoverGameData rebuilds it.
            gameData.ActiveQuests = new QuestData[Quests.Count];
            for (int i = 0; i < gameData.ActiveQuests.Length; i++)
            {
                gameData.ActiveQuests[i].Count1 = Quests[i].Counter1;
                gameData.ActiveQuests[i].Count2 = Quests[i].Counter2;
                gameData.ActiveQuests[i].Count3 = Quests[i].Counter3;
                gameData.ActiveQuests[i].Bool1 = Quests[i].Bool1;
                gameData.ActiveQuests[i].Name = Quests[i].Name;
            }
        }

        /// <summary>
        /// Loads the saved level as NewGame does, then puts the saved state over the level's
        /// starting state.
        /// </summary>
        private void RecoverGameData()
        {
            // Difficulty is set before anything loads. LoadLevel's resets shown above do not touch
            // EnemyShips, Turrets or Quests, so those three are cleared here before the saved ones
            // are added.
            GlobalDifficulty = gameData.DifficultyLevel;
            EnemyShips.Clear();
            Turrets.Clear();
            Quests.Clear();
            level = gameData.Level;
            // LoadLevel sets up the level's starting state, including level 2's quest spheres and
            // sailboats. The saved state below replaces it: FriendlyShips, QuestSpheres and Mines
            // are cleared before refilling, and RumBottles is a fresh list from LoadLevel.
            LoadLevel(true);

            // LoadLevel set subLevel to 0 and levelTimer stays 0, so a saved tutorial step
            // restarts from its beginning, with its sprite and voice line played again.
            subLevel = gameData.subLevel;
            QuestsDone = gameData.QuestsDone;
            BorderPirateLevelCount = gameData.BoarderLevelCount;
            MoneyCollectedInBattle = gameData.MoneyFromBattle;

            Player.Position = gameData.PlayerInfo.Position;
            // The desired position and rotation are set equal to the restored ones, so the two
            // agree right after loading.
            Player.DesiredPosition = Player.Position;
            Player.Rotation = gameData.PlayerInfo.Direction;
            Player.DesiredRotation = Player.Rotation;
            Player.Money = gameData.PlayerInfo.Money;
            Player.health = gameData.PlayerInfo.Health;
            Player.thrust = gameData.PlayerInfo.thrust;
            Player.PiratesKilled = gameData.PlayerInfo.PiratesKilled;
            Player.MoneyCollected = gameData.PlayerInfo.MoneyCollected;
            Player.QuestsCompleted = gameData.PlayerInfo.QuestsCompleted;
            Player.DamageTaken = gameData.PlayerInfo.DamageTaken;
            Player.DamageGiven = gameData.PlayerInfo.DamageGiven;
            Player.PrimaryWeaponIndex = gameData.PlayerInfo.PrimaryWeaponIndex;
            Player.SecondaryWeaponIndex = gameData.PlayerInfo.SecondaryWeaponIndex;

            WeaponsAndUpgrades = new List<UpgradeItems>(gameData.Upgrades);
            UpdateWeaponsEnabled();
            DeterminePurchaseableItems();
            // The saved weapon choices are assigned after UpdateWeaponsEnabled and
            // DeterminePurchaseableItems have run on the restored upgrades, and ChangeWeapon runs
            // last.
            Player.PrimaryWeapon = gameData.PlayerInfo.Primary;
            Player.SecondaryWeapon = gameData.PlayerInfo.Secondary;
            ChangeWeapon();

            Mines.Clear();
            foreach (Vector3 MinePosition in gameData.Mines)
            {
                // The Mine constructor takes a ref argument, and a foreach variable cannot be
                // passed by ref, so the value is first copied to a local.
                Vector3 Position = MinePosition;
                Mines.Add(new Mine(ref Position));
            }

            foreach (TurretData Data in gameData.Turrets)
            {
                Turret SavedTurret = new Turret(Data.Position, Data.Type);
                SavedTurret.Health = Data.Health;
                Turrets.Add(SavedTurret);
            }

            foreach (Vector3 BottlePosition in gameData.RumBottles)
            {
                RumBottles.Add(new RumBottle(BottlePosition));
            }

            foreach (EnemyShipData Data in gameData.EShip)
            {
                EnemyShip Ship = new EnemyShip(Data.Position, Data.Type, Data.Weapon, 0, Data.QName, Data.Difficulty);
                // The saved health is written over whatever the constructor set.
                Ship.Health = Data.Health;
                EnemyShips.Add(Ship);
            }

            FriendlyShips.Clear();
            foreach (FriendlyShipData Data in gameData.FShip)
            {
                FriendlyShips.Add(new FriendlyShip(Data.Position, (FriendlyShip.ShipType)Data.Type));
            }

            QuestSpheres.Clear();
            foreach (QuestSphereData Data in gameData.QuestSphereArray)
            {
                QuestSpheres.Add(new QuestSphere(Data.Position, Data.Radius, Data.Name));
            }

            foreach (QuestData Data in gameData.ActiveQuests)
            {
                Quest SavedQuest = new Quest(Data.Name);
                SavedQuest.Counter1 = Data.Count1;
                SavedQuest.Counter2 = Data.Count2;
                SavedQuest.Counter3 = Data.Count3;
                SavedQuest.Bool1 = Data.Bool1;
                Quests.Add(SavedQuest);
                // The rum quest updates its text and arrow only when a bottle is picked up.
                if (Data.Name == QuestNames.W1FindRum && RumBottles.Count > 0)
                {
                    // With 3 bottles left, for example, the text ends in "3 Remain". Quests.Count
                    // - 1 is the index of the quest just added.
                    SavedQuest.Text = "Active Quest: Find Lost Rum Bottles \n" + RumBottles.Count + " Remain";
                    FindNextRumBottle(Quests.Count - 1);
                }
            }
        }

        #endregion
    }
}
