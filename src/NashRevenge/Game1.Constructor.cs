/*
 * Declares most of Game1's game-wide state as field initializers and supplies the constructor that
 * sets up graphics, content and service components. C# runs every initializer before the
 * constructor body, so the two player ships, the ManagedThread workers and all the lists exist
 * before any GraphicsDeviceManager or ContentManager does. The constructor creates three
 * ContentManager instances on the shared service provider, registers gamer services and a
 * high-score component, and hooks the window's resize and device-change events. Back-buffer size,
 * depth format and fixed time step are set here as preferences, which XNA applies when it creates
 * the device after construction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GT2FlightSim;
using GameTraining360;
using Highscores;
using Lotus.Threading;
using Particle3DSample;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Runs during field initialization, before the constructor creates the graphics device or
        /// any content manager, so the PlayerShip constructor cannot rely on either. The two ships
        /// differ in PlayerIndex (One or Two) and in the second argument (0 or 1).
        /// </summary>
        private PlayerShip Player = new PlayerShip(PlayerIndex.One, 0, 0f);
        /// <summary>
        /// Created even when MultiPlayer stays false, so the second ship always exists as an
        /// object; whether it is used depends on the mode flags.
        /// </summary>
        private PlayerShip Player2 = new PlayerShip(PlayerIndex.Two, 1, 0f);
        private List<ThinWake> Wakes = new List<ThinWake>();
        private List<EnemyShip> EnemyShips = new List<EnemyShip>();
        
        /// <summary>
        /// Paired with BarrelRollLength below; the two values are kept as separate fields so either
        /// can be tuned alone.
        /// </summary>
        private float BarrelRollHeight = 0.025f;
        float BarrelRollLength = 0.2f;
        private Random RandWake = new Random();
        /// <summary>
        /// Array elements of a reference type start as null, so these three Thrust slots and the
        /// two Engine slots below hold nothing until models are assigned.
        /// </summary>
        private Model[] Thrust = new Model[3];
        private List<string> TextData = new List<string>();
        List<ModelandSphere> ListOfAllModels = new List<ModelandSphere>();
        List<ModelPosition> ModelPositions = new List<ModelPosition>();
        private int modelIndex = 0;
        private Quaternion CurrentModelRotation = Quaternion.Identity;
        /// <summary>
        /// Starting scale of the current model, paired with CurrentModelRotation, which starts as
        /// Quaternion.Identity (no rotation).
        /// </summary>
        private float CurrentModelScale = 0.0025f;
        private int deleteModeIndex = 0;
        private int deleteModeCount = 0;
        List<GuidedWeapon> GuidedWeapons = new List<GuidedWeapon>();
        private string FilePath = "";

        private int subLevel = 1;
        private int levelTimer = 0;
        private bool Xbox = false;
        private int bloomSettingsIndex = 1;

        List<SpriteObject> Sprites = new List<SpriteObject>();
        byte SpriteAlpha = 0;
        Camera SinglePlayerCamera = new Camera();
        private bool ShowArrow = false;
        private bool ShowMap = true;
        private bool outSideBounds = false;
        private int BorderPirateCount = 0;
        private int DeployerCount = 0;
        private float brakeFactor = 1f;
        /// <summary>
        /// With components (3, -2, 5) the light points downward (negative Y) and toward positive X
        /// and Z.
        /// </summary>
        Vector3 lightDirection = new Vector3(3f, -2f, 5f);
        private bool DeleteMode = false;
        private bool CollisionDone = false;
        private bool WeaponsUpdated = false;
        List<SpriteObject> NonStaticSprites = new List<SpriteObject>();
        Quaternion tricksRotation = Quaternion.Identity;
        private int UpdateBuffer = 0;
        private int DrawBuffer = 0;
        private bool devMode = false;
        bool MultiPlayer = false;
        bool BorderPirateMode = false;
        /// <summary>
        /// FogDistance and the two fog colours describe the same fog in two forms.
        /// </summary>
        float FogDistance = 120f;
        /// <summary>
        /// Floats in the 0 to 1 range. Multiplied by 255 they give about (235, 232, 215), close to
        /// but not exactly the byte values of FogColor below, so changing one fog colour does not
        /// update the other.
        /// </summary>
        Vector3 FBXFogColor = new Vector3(0.9218f, 0.9101f, 0.844f);
        Color FogColor = new Color(236, 233, 216);
        /// <summary>
        /// The game starts in GameState.Intro with the sub-state already set to Playing. The
        /// sub-state has its own field, so it keeps its value while the main state changes.
        /// </summary>
        GameState CurrentGameState = GameState.Intro;
        GameSubState CurrentSubState = GameSubState.Playing;
        private int level = 0;
        /// <summary>
        /// All four load flags start false, which marks each content group as not yet loaded when
        /// the game is constructed.
        /// </summary>
        private bool GameContentLoaded = false;
        private bool TitleContentLoaded = false;
        private bool WeaponsLoaded = false;
        private bool TerrainLoaded = false;

        bool RemovingShips = false;

        float MouseFactor = 0f;

        // Create a camera that looks at the ship from behind, the turret position
        private Vector3 CameraTurretPos = new Vector3(256f, 1f, 256f);
        /// <summary>
        /// Offsets of the first player's turret camera. The second set below starts with the same
        /// three values but is stored separately, so each player's camera can be tuned alone.
        /// </summary>
        private float TurretForward = -0.2f;
        private float TurretRight = 0.5f;
        private float TurretUp = 35f;


        private Model[] Engine = new Model[2];
        private float TurretForward2 = -0.2f;
        private float TurretRight2 = 0.5f;
        private float TurretUp2 = 35f;

        private float turnSpeedMultiplier = 1f;

        private bool PlayerDamaged = false;
        private bool DeadFirstRun = true;
        private bool GameOver = false;
        /// <summary>
        /// The drop position sits 4 pixels right of and 4 pixels below DeadScorePos (774 vs 770,
        /// 454 vs 450), so text drawn there first in DropColor forms a shadow offset behind the
        /// score.
        /// </summary>
        private Vector2 DeadScorePos = new Vector2(770f, 450f);
        private Vector2 DeadScoreDropPos = new Vector2(774f, 454f);
        float TextScale = 0.83f;
        /// <summary>
        /// Black with alpha 191 of 255, about 75 percent opaque.
        /// </summary>
        Color DropColor = new Color(Color.Black, 191);
        /// <summary>
        /// Written as 504 - 465 to show how it was derived; the result is a vertical step of 39
        /// pixels and no horizontal shift.
        /// </summary>
        Vector2 DeadScoreOffset = new Vector2(0f, 504f - 465f);
        int StatScreenValue = 500;

        Rectangle TempTipRectangle = Rectangle.Empty;

        /// <summary>
        /// Covers x from 500 to 800 and y from 355 to 580 (width 300, height 225).
        /// </summary>
        Rectangle TipPosition = new Rectangle(500, 355, 300, 225);
        bool InCombat = false;
        bool UpdatingEnemyShips = false;

        int CollisionFXCount = 20;

        /// <summary>
        /// The count starts equal to its value field (both 400). Keeping the starting value in its
        /// own field lets the count be reset to the same number later.
        /// </summary>
        int outSideBoundsCountValue = 400;
        int outSideBoundsCount = 400;
        Vector2 BoundsWarningPos = new Vector2(550f, 520f);
        bool ShowBoundsWarning = false;

        /// <summary>
        /// The level count starts equal to BorderPirateLevelCountStartValue (both 2), the same
        /// counter-and-start-value pairing used for the bounds count.
        /// </summary>
        int BorderPirateLevelCount = 2;
        int BorderPirateLevelNumber = 1;
        int BorderPirateLevelCountStartValue = 2;

        // The maximum number of border pirates spawned if difficulty is higher
        int MaxBorderPirates = 0;
        // The maximum number of enemy ships for challenge
        int MaxEnemyShips = 25;

        bool EnemiesSpawned = false;
        
        List<Int2> GridPos = new List<Int2>();
        /// <summary>
        /// An 8 by 8 grid of 64 BoundingSphere structs, each starting with a zero centre and zero
        /// radius. Sections and the tree, grass and rock vertex arrays further down use the same 8
        /// by 8 shape.
        /// </summary>
        private BoundingSphere[,] GridBoundingSpheres = new BoundingSphere[8, 8];
        int RollHeatValue = 100;

        List<Particle> images = new List<Particle>();
        List<Projectile> projectiles = new List<Projectile>();

        /// <summary>
        /// Public, unlike most fields here. TimeSpan.Zero means the first projectile needs no
        /// waiting time.
        /// </summary>
        public TimeSpan timeToNextProjectile = TimeSpan.Zero;

        /// <summary>
        /// Positions are gathered in these lists as Vector3 values; each list holds positions only,
        /// with no timing or effect data.
        /// </summary>
        List<Vector3> SplashesToAdd = new List<Vector3>();
        List<Vector3> EnemyShotSmokeToAdd = new List<Vector3>();
        List<Vector3> TurnSplashesToAdd = new List<Vector3>();
        
        List<Vector3> Fires = new List<Vector3>();
        List<Vector3> FlamethrowerFires = new List<Vector3>();
        List<Vector3> FlamethrowerShots = new List<Vector3>();

        List<Vector3> GunShotSmokes = new List<Vector3>();
        List<MovieInstance> BigExplosions = new List<MovieInstance>();
        List<MovieInstance> HitMovieInstances = new List<MovieInstance>();
        List<MovieInstance> BulletInstances = new List<MovieInstance>();
        List<MovieInstance> GroundHitInstances = new List<MovieInstance>();
        List<MovieInstance> ExplosionInstances = new List<MovieInstance>();

        /// <summary>
        /// A second set of movie-instance lists mirrors the four lists above one for one, giving
        /// two separately held collections of each kind.
        /// </summary>
        List<MovieInstance> HitMovieInstances2 = new List<MovieInstance>();
        List<MovieInstance> BulletInstances2 = new List<MovieInstance>();
        List<MovieInstance> GroundHitInstances2 = new List<MovieInstance>();
        List<MovieInstance> ExplosionInstances2 = new List<MovieInstance>();

        Matrix SphereWorld = Matrix.Identity;

        /// <summary>
        /// Four ManagedThread instances are created during field initialization, each with its own
        /// constructor argument. Because they are fields, they exist for the whole life of Game1.
        /// </summary>
        ManagedThread MiniThread = new ManagedThread(3);
        ManagedThread TricksThread = new ManagedThread(1);
        ManagedThread CollisionThread = new ManagedThread(5);
        ManagedThread EnemyShipThread = new ManagedThread(4);

        /// <summary>
        /// These Updated flags start false, so nothing reads as updated until the code sets them.
        /// </summary>
        bool MiniMapUpdated = false;
        bool GridUpdated = false;
        List<MiniMapObject> MiniMapObjects = new List<MiniMapObject>();
        Vector2 MultiplayerOffset = new Vector2(0f, 200f);
        bool MiniMode = true;
        bool ChangeMiniMap = false;
        int MiniCounter = 0;
        bool ChangeMiniMapFirstRun = true;
        bool ChangeToMini = true;
        /// <summary>
        /// Both the current and desired minimap view sizes start at zero. Keeping them separate
        /// lets the current size move toward the desired one rather than jumping to it.
        /// </summary>
        Vector2 MiniMapViewSize = Vector2.Zero;
        Vector2 DesiredMiniMapViewSize = Vector2.Zero;
        Vector2 MiniMiniSize = new Vector2(50f, 50f);

        /// <summary>
        /// Screen-space offsets in pixels. MiniMiniOffset pairs with the 50 by 50 MiniMiniSize
        /// above.
        /// </summary>
        Vector2 MiniMapBigOffset = new Vector2(400f, 150f);
        Vector2 MiniMapPortOffset = Vector2.Zero;
        Vector2 MiniMiniOffset = new Vector2(950f, 200f);

        Vector2 MiniMapPlayerPos = Vector2.Zero;
        Vector2 MiniMapPosition = Vector2.Zero;
        bool RemovingQuestSpheres = false; 

        float MiniMapScaleFactor = 1f;
        
        /// <summary>
        /// BoxCenter is BoxPosition plus (50, 50), the centre of a box 100 pixels wide and high at
        /// that position.
        /// </summary>
        Vector2 BoxPosition = new Vector2(100f, 600f);
        Vector2 BoxCenter = new Vector2(150f, 650f);

        Rectangle WeaponImageRec = new Rectangle();
        float WeaponSelectorScale = 0f;
        bool WeaponSelectorEnabled = false;
        List<UpgradeItems> WeaponsAndUpgrades = new List<UpgradeItems>();

        Color SelectedIconColor = Color.Gray;

        float DifficultyFactor = 1f;

        string WeaponDisplayText = "";

        /// <summary>
        /// Twelve slots, indexed 0 to 11.
        /// </summary>
        WeaponIcon[] IconsOfWeapons = new WeaponIcon[12];

        float WeaponSelectorAlpha = 0f;
        bool WeaponFadeIn = false;
        bool WeaponSelectorMoved = false;
        float SelectWeaponAngle = 0f;
        List<WeaponModelOnShip> WeaponsOnShip = new List<WeaponModelOnShip>();
        bool DrawMissile = false;
        bool DrawMissile2 = false;
        Color OverHeatColor = Color.Red;
        float turretAngle = 0f;
        float turretSpeed = 0f;

        Rectangle HUDCompSourceRect = new Rectangle();
        bool HUDBorderFlash = false;
        bool HUDBorderFlashActive = false;
        int HUDBorderFlashCount = 0;
        bool ShowHUDComputer = false;

        string ActiveSubtitleText = "";
        int SubtitleIndex = 0;
        int LetterCount = 0;
        string ActiveSubtitleLine = "";
        string ActiveSubtitleUpperLine = "";
        bool SubtitlesDone = true;
        int lastHitCount = 0;
        float overlayRotation = 0f;

        Color OverlayHitColor = Color.White;
        Vector2 OverlayOffset = new Vector2(640f, 400f);

        bool HealthUnder25 = false;
        bool HealthIsRecharging = false;
        float tempHealth = 0f;
        float tempMaxHealth = 0f;

        /// <summary>
        /// Together with OverallBlurIntensity, these two values are the only blur tuning held here.
        /// </summary>
        float ThresholdBeforeBlurStarts = .3f;      // only blur when below this percent
        float OverallBlurIntensity = 0.45f;          // overall amount of blur

        List<EnemyShipInfo> EnemyInfo = new List<EnemyShipInfo>();
        Color GreenLockedOnColor = Color.Green;
        Color BlackLockedOnColor = Color.Black;

        /// <summary>
        /// Same 8 by 8 layout as GridBoundingSpheres, so a section and its bounding sphere share
        /// the same pair of indices.
        /// </summary>
        MapSections[,] Sections = new MapSections[8, 8];

        float ModelDistance = 5f;

        List<Mine> Mines = new List<Mine>();

        List<Bullet> bulletList = new List<Bullet>();
        Random DistRand = new Random();

        /// <summary>
        /// Shotgun and cannon ranges are whole numbers, with the cannon's 30 being three times the
        /// shotgun's 10.
        /// </summary>
        int shotgunRange = 10;
        int cannonRange = 30;
        int burstCount = 0;
        int burstTimer = 0;

        // Machine gun stuff

        bool MachineGunFiring = false;
        int MachineGunCount = 0;
        int MachineGunFXCount = 0;

        /// <summary>
        /// Starts at 10000, far above any index these lists reach when the game starts, since they
        /// are all empty then.
        /// </summary>
        int lockedIndex = 10000;
        bool turretLock = false;
        int activeLockIndex = 0;
        /// <summary>
        /// LockCount starts at 2 while LockCountValue holds 15, so the first lock count does not
        /// match the value the count is presumably reset to.
        /// </summary>
        float LockCount = 2f;
        float LockCountValue = 15f;
        bool LockChanged = false;
        bool HitLockOn = false;
        float LockedShipDistance = 0f;
        float MinLockDistance = 0f;

        // Enemy Missiles
        int IncomingMissileCount = 0;

        // Flare
        bool FlareActive = false;
        Vector3 FlarePos = new Vector3();

        List<BulletCasing> BulletCasings = new List<BulletCasing>();

        /// <summary>
        /// Quest state: the counter, the quest and rum-bottle lists, and three text lines start
        /// empty or zero.
        /// </summary>
        int QuestsDone = 0;
        List<Quest> Quests = new List<Quest>();
        List<RumBottle> RumBottles = new List<RumBottle>();
        string QuestLine1 = String.Empty;
        string QuestLine2 = String.Empty;
        string QuestLine3 = String.Empty;
        bool NoSubTitles = true;
        bool AllowQuestOption = false;
        bool OkUpdateQuestOption = false;
        int LargeTextOverlayCount = 0;
        bool HUDCompActive = false;
        bool ActivateQuestPressXShowing = false;
        bool StopShowingHUDComp = false;
        float VoiceVolume = 1f;
        List<SpawnSphere> SpawnSpheres = new List<SpawnSphere>();

        bool Level1TaskCompleted = false;
        /// <summary>
        /// The reward values below are plain integers, for example one FrigateValue of 300 equals
        /// four KamikazeValue rewards of 75 or fifteen CannonGruntValue rewards of 20.
        /// </summary>
        int MoneyCollectedInBattle = 0;
        int FrigateValue = 300;
        int KamikazeValue = 75;
        int CannonGruntValue = 20;
        int MissileGruntValue = 75;
        int TorpedoGruntValue = 75;
        int FoundRumValue = 0;
        int RumQuestCompletedValue = 750;
        int PirateRaidCompletedValue = 500;
        int KillPiratesCompletedValue = 1000;
        int Level1BossCompletedValue = 2000;
        int Kill20CompletedValue = 250;
        int FindSonCompletedValue = 500;

        /// <summary>
        /// Holds the same number as KamikazeValue (75) but is a separate field, so changing the
        /// kamikaze reward does not change the damage, or the other way round.
        /// </summary>
        int KamikazeDamage = 75;

        bool operationPending;
        /// <summary>
        /// Save and load selection indices start at different values, 2 and 0.
        /// </summary>
        int saveGameIndex = 2;
        int loadGameIndex = 0;
        Vector2 SaveLoadTextPos = new Vector2(570f, 562f);
        bool PauseFirstRun = true;
        
        bool StorageDeviceWasConnected = false;
        PauseState PauseMenuState = PauseState.Main;
        int PauseMenuIndex = 0;
        List<string> PauseMenuNames = new List<string>();
        string ScrollingText = String.Empty;
        int ScrollTextPosition = 0;
        int ScrollTextCount = 0;
        /// <summary>
        /// Unselected pause text is a dark gold (167, 140, 0). Selected text is a much lighter
        /// (233, 226, 181), so the chosen entry stands out.
        /// </summary>
        Color PauseTextColor = new Color(167, 140, 0);
        Color PauseSelectedTextColor = new Color(233, 226, 181);

        /// <summary>
        /// The notification counters all start at zero, so no load, save or invalid-file
        /// notification is showing when the game starts.
        /// </summary>
        int PendingCount = 0;
        int ShowGameLoadedNotificationCount = 0;
        int ShowGameSavedNotificationCount = 0;
        int ShowInvalidFileNotificationCount = 0;

        bool savedNamesLoaded = false;
        List<SaveName> Names = new List<SaveName>();
        bool DrawTimbersNotification = false;
        bool TimbersFirstRun = true;
        bool TimbersWeaponSelect = false;
        List<PurchaseableItem> Inventory = new List<PurchaseableItem>();
        List<PurchaseableItem> WeaponsToSelect = new List<PurchaseableItem>();
        int WeaponSelectIndex = 0;

        List<PurchaseableItem> PurchaseableItems = new List<PurchaseableItem>();
        
        /// <summary>
        /// A list of lists: each inner list is a group of PurchaseableItem entries. categoryIndex
        /// and selectedIndex below then pick an inner list and an entry within it.
        /// </summary>
        List<List<PurchaseableItem>> MainItemList = new List<List<PurchaseableItem>>();
        bool TimbersWeaponSelectFirstRun = true;
        int TimbersDrawWeaponIndex = 0;
        int selectedIndex = 0;
        int categoryIndex = 0;

        /// <summary>
        /// These are the reflection cameras.  Remember that shaders are tough with reflections
        /// so actual model reflections are in the personal game
        /// </summary>
        private Camera reflectionCam = new Camera();
        /// <summary>
        /// Two more reflection cameras, each its own Camera instance, alongside reflectionCam
        /// above.
        /// </summary>
        private Camera reflectionCamM1 = new Camera();
        private Camera reflectionCamM2 = new Camera();

        /// <summary>
        /// This is the information which determines when and how the water will draw
        /// </summary>
        public List<Vector2> DrawPoints = new List<Vector2>();
        // This is the World/View/Projection used on the water quad and passed
        // to the water effect file.
        private Matrix waterMatrix = Matrix.Identity;

        /// <summary>
        /// Cutscene List and information
        /// </summary>
        List<Cutscene> Cutscenes = new List<Cutscene>();
        /// <summary>
        /// Cutscene playback state: the index, the first-run flag and positions start at zero or
        /// true, and the sound and loaded flags start empty or false.
        /// </summary>
        int cutsceneIndex = 0;
        int CutSceneMasterNumber = 0;
        bool CutSceneFirstRun = true;
        float CutSceneTransferAmount = 0f;
        Vector2 CutSceneDrawPosition = new Vector2(0f, 0f);
        Vector2 CurrentCutscenePosition = Vector2.Zero;
        List<SoundEffect> CutSceneFX = new List<SoundEffect>();
        bool CutSceneLoaded = false;
        bool CSBorderAndMaskLoaded = false;
        float CSMovingX = 0f;
        float CSMovingY = 0f;
        List<Turret> Turrets = new List<Turret>();
        Matrix EffectBillboard = Matrix.Identity;

        /// <summary>
        /// Environment Vertex Buffers and Declarations
        /// </summary>
        private VertexBuffer[,] treeVertexBuffer = new VertexBuffer[8, 8];
        /// <summary>
        /// Each environment vertex buffer array has a matching vertex declaration array of the same
        /// 8 by 8 shape, so a buffer and its declaration share the same indices.
        /// </summary>
        private VertexDeclaration[,] treeVertexDeclaration = new VertexDeclaration[8, 8];
        private VertexBuffer[,] grassVertexBuffer = new VertexBuffer[8, 8];
        private VertexDeclaration[,] grassVertexDeclaration = new VertexDeclaration[8, 8];
        private VertexBuffer[,] rockVertexBuffer = new VertexBuffer[8, 8];
        private VertexDeclaration[,] rockVertexDeclaration = new VertexDeclaration[8, 8];

        bool DisplayHeatBar = true;
        bool DisplayHeatBar2 = true;
        float ArrowRotation = 0f;
        Vector2 ArrowPosition = new Vector2(0f, 0f);
        /// <summary>
        /// Shares its X and Z (256, 256) with CameraTurretPos, differing only in height (0 against
        /// 1).
        /// </summary>
        Vector3 CenterOfMap = new Vector3(256f, 0f, 256f);
        string QuestDisplayText = String.Empty;

        List<FriendlyShip> FriendlyShips = new List<FriendlyShip>();
        /// <summary>
        /// Models to Draw
        /// </summary>
        List<DrawModels> ModelsToDraw = new List<DrawModels>();
        
        /// <summary>
        /// Transition between levels needs to be done for better flow
        /// </summary>
        bool TransitionActive = false;
        bool MainStateTransition = false;
        bool TransitionFirstHalf = false;
        bool TimbersTransitionActive = false;
        

        /// <summary>
        /// Sound Effect Volume Levels
        /// </summary>
        float JennaIntroVolume = 0.9f;
        /// <summary>
        /// XNA's SoundEffect takes volumes from 0 to 1 and pitch from -1 to 1. Every volume below
        /// falls inside that range, and a pitch of 0 means no shift.
        /// </summary>
        float GlobalPitch = 0f;
        float WeaponVolume = 0.35f;
        float BoatEngineVolume = 0.15f;
        float MenuVolume = 1f;
        float SitEffectVol = 0.7f;
        float EnemyBoatVolume = 0.45f;
        List<EnemyBoatEngineSound> EnemyBoatSoundInstances = new List<EnemyBoatEngineSound>();
        float MenuSoundVolume = 0.7f;

        /// <summary>
        /// This contains a structure for all sounds to play
        /// </summary>
        List<SoundVolPan> SoundsToPlay = new List<SoundVolPan>();
        /// <summary>
        /// A separate Random used for sound choices, apart from RandWake and DistRand.
        /// </summary>
        Random SoundRand = new Random();

        /// <summary>
        /// First Run booleans for changing states or levels
        /// </summary>
        bool CombatFirstRun = true;
        /// <summary>
        /// Both first-run flags start true, the usual state for code that must run once on entering
        /// a state or level.
        /// </summary>
        bool InCombatFirstRun = true;

        /// <summary>
        /// Intro Screen Information
        /// </summary>
        Color IntroColor = Color.White;
        Color IntroColor2 = Color.White;
        Color TitleScreenColor = Color.White;
        Color IntroColor3 = Color.White;
        byte OverlayAlpha2 = 0;
        /// <summary>
        /// Its X of 1280 equals the back-buffer width the constructor requests, so at the default
        /// window size the background starts at the right edge of the screen.
        /// </summary>
        Vector2 InitialBackgroundPos = new Vector2(1280f, 0f);
        bool AlphaUp = false;
        List<MovieInstance> LoadingInstances = new List<MovieInstance>(); 
        byte whiteAlpha = 0;
        Color WhiteColor = Color.White;
        byte ZoomFirstAlpha = 0;
        float ZoomRadarRotation = 0f;
        /// <summary>
        /// ZoomShip draws during the Intro stage
        /// </summary>
        float ZoomShipScale = 0.022f;
        bool ZoomShipRotate = true;
        int ZoomScaleRotateCount = 0;
        /// <summary>
        /// Byte alpha starts at 254, one below fully opaque, as does ZoomToTitleTransitionAlpha
        /// further down.
        /// </summary>
        byte BlackCoverAlpha = 254;
        int ZoomIntroCounter = 0;
        bool ShowZoomBoat = true;
        bool Player1Found = false;
        float XBarPos = 800f;
        float YBarPos = 300f;
        float XbarSpeed = 0f;
        float YbarSpeed = 0f;
        float IntroProgress = 0f;
        /// <summary>
        /// The title screen has its own Camera instance, separate from SinglePlayerCamera and the
        /// reflection cameras.
        /// </summary>
        Camera TitleScreenCamera = new Camera();
        float TitleCameraBackFactor = 1000f;
        float IntroHeight = 40f;
        float IntroUpDownRotation = -1.2f;
        bool ShowTitle = false;
        bool TitleScreenFirstRun = true;
        int TurnCount = 0;
        TitleShipState currentTitleShipState = TitleShipState.straight;
        byte ZoomToTitleTransitionAlpha = 254;
        bool TitleToMainMenuTransitionActive = false;
        float TitleTransitionZoom = 0f;

        /// <summary>
        /// Main Menu Information
        /// </summary>
        int MenuSelectedIndex = 0;
        /// <summary>
        /// Each menu level keeps its own option list; MenuSelectedIndex and MenuSavedIndex hold
        /// positions inside them.
        /// </summary>
        List<MainMenuOption> MainMenuOptions = new List<MainMenuOption>();
        List<MainMenuOption> BattleMenuOptions = new List<MainMenuOption>();
        List<MainMenuOption> CampaignOptions = new List<MainMenuOption>();
        List<MainMenuOption> HelpOptions = new List<MainMenuOption>();

        int signInCount = 0;

        bool EndVideoLoaded = false;

        List<FriendlyShip> MainMenuShips = new List<FriendlyShip>();
        bool MainMenuFirstRun = true;
        bool FromTitleScreen = true;
        MainMenuState CurrentMainMenuState = MainMenuState.Main;
        bool SinglePlayerFirstRun = true;
        int MenuSavedIndex = 0;

        bool Player2Found = false;
        bool NonAttackInstanceLoaded = false;
        bool BobUp = false;
        bool Rock1 = false;
        

        float RollAngle = 0f;
        bool ShowLockScreen = false;

        HelpSubState CurrentHelpSubState = HelpSubState.Main;
        byte MenuIntroAlpha = 0;

        bool InitialDataLoaded = false;
        int ScreenCount = 0;
        int ScreenCountValue = 24;
        /// <summary>
        /// A 320 by 200 rectangle at the origin, used with the ScreenCount counter and its value
        /// field of 24.
        /// </summary>
        Rectangle ScreenRectangle = new Rectangle(0, 0, 320, 200); 
        bool ShowSignIn = false;

        /// <summary>
        /// This is all of the difficulty information used throughout the game
        /// </summary>
        string DifficultyText = String.Empty;
        Color DifficultyColor = Color.OrangeRed;

        /// <summary>
        /// Color for main menu options
        /// </summary>
        byte MainMenuAlpha = 255;
        byte R = 117;
        byte G = 153;
        byte B = 159;
        int DesiredBorderLevel = 3;

        /// <summary>
        /// The spawn banner starts with zero fade, zero position and fully transparent alpha.
        /// </summary>
        float EnemySpawnBannerFadeFactor = 0f;
        Vector2 EnemySpawnBannerPos = Vector2.Zero;
        byte SpawnBannerAlpha = 0;

        string LivesString = String.Empty;

        bool BorderTutorial = false;

        bool FromDead = false;

        int LivesGiven = 0;

        bool FlarePressed = false;
        bool ShowFlareNotification = false;
        int FlareTimer = 0;
        Color FlareColor = Color.White;
        bool FlareColorUp = false;
        bool HasBeenToTimbers = false;

        /// <summary>
        /// A score threshold of 15000, next to LivesGiven, which starts at 0.
        /// </summary>
        int NextLifeTarget = 15000;

        int GameOverCount = 0;

        Color HUDColor = new Color(11, 78, 24);

        Vector2 FlareTextPos = new Vector2(0f, 0f);
        Vector2 BackArmoryPos = new Vector2(180f, 255f);

       
        List<string> BorderMenuOptions = new List<string>();
        string BorderMapTitle = String.Empty;
        WeatherState CurrentWeather = WeatherState.Sunny;
        int PrimaryWeaponRectangleIndex = 0;
        int SecondaryWeaponRectangleIndex = 0;
        bool BorderMenuFirstRun = true;
        List<Rectangle> ImageRectangles = new List<Rectangle>();

        float LoadingObjectRotation = 0f;

        bool MenuToBorderTransitionActive = false;
        bool MenuToBattleTransition = false;

        /// <summary>
        /// Two separate lists, so the sorted list can be rebuilt without changing the order of
        /// ScoreList.
        /// </summary>
        List<NHighScore> ScoreList = new List<NHighScore>();
        List<NHighScore> SortedScoreList = new List<NHighScore>();
        int BorderPirateScore = 0;

        /*************************************
         Catapult Varibales
        *************************************/

        Highscore[] GlobalScores = new Highscore[50];
        /// <summary>
        /// Starts at zero against the 50-slot GlobalScores array above, whose Highscore elements
        /// start as null.
        /// </summary>
        int NumGlobalScores = 0;

        /// <summary>
        /// Used with all the Game Content
        /// </summary>
        float LowRumble= 0f;
        /// <summary>
        /// Rumble motor strengths start at zero, meaning no vibration.
        /// </summary>
        float HighRumble = 0f;
        bool lockedOn = false;
        bool AimLockOn = false;
        float LockOnRange = 30f;
        int GlobalDifficulty = 7;  // this is used when difficulty isn't selected from classic gun game

        /// <summary>
        /// A 37 by 36 source rectangle covering x from 0 to 37 and y from 326 to 362 of its
        /// texture.
        /// </summary>
        Rectangle CrossHairSource = new Rectangle(0, 326, 37, 36);

        /// <summary>
        /// Constructor for Game1
        /// </summary>
        public Game1()
        {
            // XNA needs the GraphicsDeviceManager created in the Game constructor. The preferences
            // set on it further down take effect when the device is created after construction,
            // not at this line.
            graphics = new GraphicsDeviceManager(this);
            // Three content managers share the game's Services. Each tracks its own loaded assets,
            // so one can be unloaded without affecting the others. With RootDirectory set to an
            // empty string, asset names passed to Load must carry their full folder path.
            content = new ContentManager(Services);
            IntroContent = new ContentManager(Services);
            IntroContent.RootDirectory = "";
            levelContent = new ContentManager(Services);
            content.RootDirectory = "";
            
            // Added to Components so the Game updates this component along with the others each
            // frame. Gamer services in XNA depend on it being registered this way.
            GamerServices = new GamerServicesComponent(this);
            Components.Add(GamerServices);

            // Requests a 24-bit depth buffer with an 8-bit stencil buffer.
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            // Also added to Components so it is updated along with the game.
            HighscoreComponent c = new HighscoreComponent(this, null, "ObvoRa Save Data");
            Components.Add(c);

            // Because the window can be resized, Resize runs whenever the client area changes and
            // DeviceChanged runs when the window moves to another display device.
            Window.AllowUserResizing = true;
            Window.ClientSizeChanged += new EventHandler<EventArgs>(Resize);
            Window.ScreenDeviceNameChanged += new EventHandler<EventArgs>(DeviceChanged);
            // A 1280 by 800 back buffer has a 16:10 aspect ratio, and several screen positions in
            // the fields above fall within these bounds.
            graphics.PreferredBackBufferHeight = 800;
            graphics.PreferredBackBufferWidth = 1280;
            // With a fixed time step, XNA calls Update at the TargetElapsedTime interval (1/60 s
            // by default) and may skip Draw calls to keep up, so per-frame counters here advance
            // once per update tick.
            IsFixedTimeStep = true;
            
        }
    }
}
