/*
 * Declares the instance state of the partial Game1 class, which derives from the XNA Game class.
 * The fields hold content managers, textures, models, particle systems, sounds, songs, render
 * targets, cameras, viewports, input snapshots and the values behind HUD, menus, quests,
 * transitions and loading. None of the shown fields run any logic. Fields without an initializer
 * start at the language defaults: zero, false or null, and Quaternion.Identity only where it is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Particle3DSample;
using BloomPostprocess;


namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Declared const, so the value 0.0f is fixed at compile time. The separate
        /// waterHeightOffset field is the adjustable part beside it.
        /// </summary>
        const float waterHeight = 0.0f;
        /// <summary>
        /// A count of 1000, fixed at compile time. Because it is const, changing it means
        /// rebuilding every member that reads it.
        /// </summary>
        const int InitialInstanceCount = 1000;
        /// <summary>
        /// Plain ints with no initializer, so both start at 0 until assigned. They sit beside the
        /// Min/Max bounds declared further down.
        /// </summary>
        int xGridpos, yGridpos;
        #region Fields

        /// <summary>
        /// Static, so every Game1 instance sees the same GraphicsDeviceManager rather than owning
        /// one each.
        /// </summary>
        private static GraphicsDeviceManager graphics;

        // Content objects
        ContentManager content, levelContent;

        /// <summary>
        /// Starts at (0, 0), because new Vector2() with no arguments zero-fills both components.
        /// </summary>
        Vector2 lastMouseLocation = new Vector2();
        /// <summary>
        /// Starts at 0, so the initial total of waterHeight plus this offset is 0.0f.
        /// </summary>
        float waterHeightOffset = 0;

        // Miscellaneous textures
        Texture2D ThrottleSprite, LookSprite, RollSprite, BrakeSprite, BoostSprite, BackflipSprite;

        /// <summary>
        /// Identity means no rotation at all. Any code that blends toward this value starts from an
        /// unrotated camera.
        /// </summary>
        Quaternion DesiredCameraRotation = Quaternion.Identity;
        /// <summary>
        /// A Vector3 struct with no initializer, so it is (0, 0, 0) until set.
        /// </summary>
        Vector3 DesiredCameraPosition;

        // Fonts
        SpriteFont spriteFont;

        // SpriteBatch
        SpriteBatch spriteBatch;

        /// <summary>
        /// Holds current and previous keyboard snapshots. Comparing such a pair tells a key that
        /// went down this frame apart from one that is being held.
        /// </summary>
        KeyboardState KS, LKS;

        // For the model
        Vector3 CurrentModelPos = new Vector3(0, 20, 0);

        Effect FBXEffect;

        /// <summary>
        /// (0, 1, 0) is the unit vector along +Y.
        /// </summary>
        Vector3 ArrowTarget = new Vector3(0, 1, 0);

        Model ArrowModel, cannonTurretModel, MissileModel, MGShell, MissileOnBoat, MissileCase, BSH, BPFM, BPFT, BPGC, BPGK, BPGM, BPGT;

        InstancedModel TR1;
        InstancedModel TR2;

        /// <summary>
        /// A current/previous mouse pair, kept separately from the MouseS/LMouseS pair declared
        /// below.
        /// </summary>
        MouseState MS, LMS;

        BloomComponent bloom;
        SkyBox skyBox;
        float terrainHeight;

        /// <summary>
        /// Two cameras declared together, alongside the top and bottom viewports and the
        /// half-height projection matrix.
        /// </summary>
        Camera MultiplayerCamera1, MultiplayerCamera2;

        /// <summary>
        /// Two projection matrices kept side by side, one of them named for half of the view.
        /// </summary>
        Matrix halfprojectionMatrix, projectionMatrix;
        Viewport defaultViewport, topViewport, bottomViewport;

        /// <summary>
        /// These four ints are bounds for xGridpos and yGridpos. All of them start at 0.
        /// </summary>
        int xGridposMin;
        int xGridposMax;
        int yGridposMin;
        int yGridposMax;

        Model BST;
        Model ExclamationPoint;
        InstancedModel ActiveModel;

        // set up intro content
        ContentManager IntroContent;

        /// <summary>
        /// Stored as a field so the same component instance stays reachable after it is created.
        /// </summary>
        GamerServicesComponent GamerServices;

        TextureCube CloudyWeather, SunnyWeather, FoggyWeather;

        /// <summary>
        /// A second current/previous mouse pair, independent of MS/LMS. Each pair only holds what
        /// is assigned to it.
        /// </summary>
        MouseState MouseS, LMouseS;


        /// <summary>
        /// A float with no initializer, so it is 0 until assigned.
        /// </summary>
        float AutoAimFactor;
        /// <summary>
        /// A bool despite its name, so it holds only false (the default) or true.
        /// </summary>
        bool EngineIndex;
        Vector3 addVector;
        Texture2D DeadScreen;
        Texture2D GameOverScreen;


        Texture2D TipScreenMainMenu;
        Rectangle TipRectangle;

        Model BPFC, BPB1, BPFMD, BPFTD;


        /// <summary>
        /// Ten ParticleSystem references in one declaration. Each stays null until it is
        /// constructed.
        /// </summary>
        ParticleSystem explosionParticles, turnSplashParticles, splashParticles, InnerWakeParticles, EnemyWakeParticles, smokePlumeParticles, MissileSmokePlumeParticles, GunShotParticles, fireParticles, BoostParticles;
        Effect particleEffect;
        /// <summary>
        /// Holds a GameTime reference. It is null until assigned.
        /// </summary>
        GameTime globalGameTime;

        Texture2D MiniMap, MiniMapIcons;
        Vector2 GreyFogPos;
        Viewport MiniMapPort;
        Vector2 BlackFogPos;

        Rectangle BoostSource, HealthSource, BoostDest, HealthDest, HeatDest, HeatDest2, HeatSource, HealthBackgroundSource;
        Vector2 HealthBackgroundDest;

        //Training
        Rectangle MiniMapYButton, MiniMapAButton;
        Vector2 MiniMapYPos, MiniMapAPos, MoneyPosition, MoneyCampaignPosition;
        Texture2D RadarImage, PlayerIcon, HUDBackground, MiniMapBorder;
        Vector2 RadarOffset, PlayerIconOffset;
        Rectangle MiniMapBorderRectangle, MiniMapTextSourceRect, MiniMapTextDestRect, PrimaryIconSource, SecondaryIconSource;
        Vector2 PrimaryIconPos, SecondaryIconPos;
        MiniMapObject PlayerMiniMapObject;

        Texture2D WeaponSelectorBackground;
        Vector2 WeaponSelectorPos, WeaponSelectorTextPos;
        Color WeaponSelectorColor;

        Texture2D TipsScreen;

        Texture2D WeaponSelectorSelector;
        Vector2 WeaponSSPos, WeaponSSOffset;
        int WeaponIndex;
        Texture2D WeaponIconTexture;

        Texture2D WeaponImages;

        //Massive variable list for getting the shotgun to work on the boat
        Model FlameThrowerOn, ShotGunOn, CannonOn, MissileOn, MissileLoadedOn, Missile3xLoadedOn, TriMissileOn, TorpedoOn, AdaminatorOn, MortarOn, MGOnBoat, BFCOnBoat, CannonFire, ShotFire, BurstFire, BFCShot;
        /// <summary>
        /// Each ModelBone here is paired with a Matrix field named for the same part: Shotgun, BFC,
        /// MG and Cannon. MGBone and MGBarrelBone share the single MGTransform.
        /// </summary>
        ModelBone ShotgunBone;
        Matrix ShotgunTransform;
        ModelBone BFCBone;
        Matrix BFCTransform;
        ModelBone MGBone;
        ModelBone MGBarrelBone;
        Matrix MGTransform;
        ModelBone CannonBone;
        Matrix CannonTransform;

        int GuyTalking; //0 if jenna will talk, 1 if enemy will talk

        //HUD Variables
        Vector2 HUDCompScreenPos, HUDBorderPos;
        Rectangle HUDBorderSource, LastHUDCompSourceRect;
        GameTraining360.MovieInstance HUDTransition;
        Texture2D HUDText;
        Vector2 HUDFinalBorderPos, HUDInteriorPos, HUDCompStart, HUDCompEnd;
        /// <summary>
        /// A float, distinct from the int OverlayAlpha declared in the intro section. The two names
        /// differ only in letter case.
        /// </summary>
        float overlayAlpha;
        Texture2D overlayTexture;

        //Enemy Info
        float EnemyInfoX, EnemyInfoY;
        string Infos;

        /// <summary>
        /// One palm model followed by 26 house models, House01 to House26. Each one is a separate
        /// InstancedModel reference.
        /// </summary>
        InstancedModel ArabPalm;
        InstancedModel House01;
        InstancedModel House02;
        InstancedModel House03;
        InstancedModel House04;
        InstancedModel House05;
        InstancedModel House06;
        InstancedModel House07;
        InstancedModel House08;
        InstancedModel House09;
        InstancedModel House10;
        InstancedModel House11;
        InstancedModel House12;
        InstancedModel House13;
        InstancedModel House14;
        InstancedModel House15;
        InstancedModel House16;
        InstancedModel House17;
        InstancedModel House18;
        InstancedModel House19;
        InstancedModel House20;
        InstancedModel House21;
        InstancedModel House22;
        InstancedModel House23;
        InstancedModel House24;
        InstancedModel House25;
        InstancedModel House26;

        //Training Weapon Hack
        Weapon Cannon, EnemyCannon, x3Cannon, Shotgun, MachineGun, BFC, Missile, EnemyMissile, x3Missile,
            Torpedo, EnemyTorpedo, Adominator, Grenade, FlameThrower, MineLayer;
        /// <summary>
        /// Five models declared next to the weapon fields above. They are separate objects from the
        /// Weapon instances.
        /// </summary>
        Model MineModel, GrenadeModel, MachineGunTracer, CannonTracer, ShotGunTracer;
        /// <summary>
        /// As a byte, this alpha holds only 0 to 255. Arithmetic on it yields int and must be cast
        /// back, which wraps past 255 in unchecked code.
        /// </summary>
        byte EInfoAlpha;
        Model skyDome;
        Texture2D cloudMap;
        Effect SeriesEffects;
        RenderTarget2D cloudsRenderTarget;

        //stuff for skydome
        Texture2D cloudStaticMap;
        /// <summary>
        /// Paired with fullScreenVertices. Each VertexPositionTexture carries only a position and
        /// one texture coordinate.
        /// </summary>
        VertexDeclaration fullScreenVertexDeclaration;
        VertexPositionTexture[] fullScreenVertices;

        //Boat Quest Variables and Code
        List<QuestSphere> QuestSpheres;
        bool PirateKilled;
        bool ShowLargeOverlayText;
        String BigText;
        String BigSubText;
        QuestNames QuestOptionName;
        /// <summary>
        /// Starts at 0. The QuestSpheres list it goes with has no initializer, so the list is null
        /// until created.
        /// </summary>
        int QuestSphereIndex;

        bool OKfinishQuest;
        Model SSR;

        SoundEffect FogLevelVoice;

        GameData gameData;

        //Pause Stuff
        Texture2D PauseBackground;
        Texture2D SelectorOverlayB, SelectorOverlayBack, SelectorOverlayY, SelectorOverlaySkip;

        LeaderBoardData LeaderBoard;
        SaveNameData savedNamesOnDevice;

        /// <summary>
        /// Holds a previous PauseState value, so the current pause state can be compared against
        /// it.
        /// </summary>
        PauseState LastPauseState;
        Texture2D SelectorOverlay;
        StorageDevice storageDevice;
        bool ShowAutoSaved;
        /// <summary>
        /// Starts at 0, next to the ShowAutoSaved flag, which starts false.
        /// </summary>
        int AutoSaveCount;

        LensFlare.LensFlareComponent lensFlare;

        Timbers RickTimbers;
        Quaternion TShipRotation;
        Vector3 TShipPosition;
        Camera TimbersCamera;
        Vector3 TimbersCameraNormal, TimbersCameraZoomed;
        Matrix TShipWorld;
        Texture2D TimbersBackground;
        Texture2D TimbersAButton;
        Vector2 TimbersAButtonPos;
        Texture2D TimbersWeaponRing;
        Texture2D TimbersMoneyStrikeThrough;
        Texture2D TimbersMenuWeaponSelectBackground;

        PurchaseableItem SecondaryWeaponBox;

        // Our fancy new render targets and textures!
        RenderTarget2D reflectionRenderTarget, reflectionRenderTarget2, refractionRenderTarget;
        Texture2D refractionMap; // world above water level
        /// <summary>
        /// Starts false, like every bool field without an initializer.
        /// </summary>
        bool reflectionsDone;
        Effect WaterEffect;

        Texture2D ReflectionMap, ReflectionMap2;

        VertexBuffer waterVertexBuffer;
        VertexDeclaration waterVertexDeclaration;
        Texture2D waterBumpMap;

        TerrainLOD.Components.Terrain terrain;
        Texture2D sandTexture;
        Texture2D grassTexture;
        Texture2D rockTexture;
        Texture2D snowTexture;
        Effect gridEffect;
        Texture2D displacementTexture;
        Texture2D displacementNormal;

        Texture2D OceanReflection;

        public WeatherDemo.Weather Weather;
        Texture2D ActiveScene;

        Cutscene DesiredCutScene;

        KeyboardState CSKS;
        KeyboardState LCSKS;

        SoundEffectInstance CutSceneSoundInstance;
        Song CutSceneSong;

        Texture2D CutsceneBorderMask;
        Texture2D CutsceneBorder;
        Texture2D CutsceneClouds;
        Model TurretModelM, TurretModelC;
        Texture2D treeTexture;
        Texture2D rockBillboardtexture;

        Effect bbEffect;

        Vector2 CrossHairPos;

        /// <summary>
        /// An int counter that starts at 0.
        /// </summary>
        int HeatBarCount;

        Model BBS2;
        Model BBS1;

        Texture2D WhiteTransition, TimbersTransition, BlackTransition;
        /// <summary>
        /// Stores a GameSubState as the transition target, while TransitionNextMainState stores the
        /// GameState target.
        /// </summary>
        GameSubState TransitionNextState;
        /// <summary>
        /// A byte, so this alpha, like ScanningTextAlpha below, stays within 0 to 255. Stepping it
        /// by a fixed amount must be clamped or it wraps around.
        /// </summary>
        byte TransitionAlpha;
        Color TransitionColor;
        GameState TransitionNextMainState;

        SoundEffect JennaThrottle, JennaLook, JennaBoost, JennaScream, JennaBrake, JennaRoll, JennaFlip;
        SoundEffect BoatEngine, ShotGunFX, BFCFX, MGFX, CannonFX, MissileFX, Missile3FX, TriShotFX, FlameThrowerFX, RocketHitFX;
        SoundEffect BoatHitBoat, BoatHitLand, EngineIdle, EngineStart, GetMoney, LowHealthAlarm, HealthRecharging, RadioStatic;
        SoundEffect PickUpRum, ExplosionFX, QuestComplete, QuestActivated, TimbersBuy, EnemyBoatEngine;
        SoundEffect FireMortar, FireTorpedoFX, FireAdaminator, FireMine, BarrelRoll;
        SoundEffect Bartender1, Bartender2, FisherWoman1, FisherWoman2, Pirate1, Pirate2, Timbers6, Snoody1, Snoody2, Stoner1, Stoner2, Southern1, Southern2;
        SoundEffectInstance BoatEngineInstance;
        SoundEffect PlayerDeath, FrigateDead, GruntDead;

        Song RickTimbersSong, BackgroundNoise, ActiveSong, StormBackground;
        SoundEffect MenuClick, MenuSelect;

        SoundEffect AttackTheme, NonAttackTheme;
        SoundEffectInstance AttackThemeInstance, NonAttackThemeInstance;

        SoundPos TempSoundPos, TempSoundPos2, TempSoundPos3;

        //Intro
        Texture2D CALVOVIKLogoScreen;
        Texture2D CALVOVIKLogoScreenOverlay;
        Texture2D TitleScreenBackground;
        Texture2D TitleScreenMask;
        /// <summary>
        /// An int, unlike the float overlayAlpha in the HUD section, so code that mixes the two
        /// must convert between them.
        /// </summary>
        int OverlayAlpha;
        IntroState currentIntroState;
        Camera IntroCamera;

        //Menu
        Song MainTheme;
        Texture2D MainMenuImage;

        GameTraining360.MovieInstance SplashCoverInstance;

        //Update zoom intro.
        Texture2D ZoomBackground, ZoomBackgroundMap, ZoomRadarOverlay;
        Vector2 ZoomIntroMapPos;
        Texture2D LoadingBarText;
        Vector2 LoadingBarPos;
        Vector3 ZoomShipPosition;
        Quaternion ZoomShipRotation, InitialZoomShipRotation;
        Camera ZoomCamera;
        Matrix ZoomShipWorld;
        RenderTarget2D ZoomIntroTarget;
        /// <summary>
        /// Another byte alpha with the same 0 to 255 range and wraparound rule as TransitionAlpha.
        /// </summary>
        byte ScanningTextAlpha;
        Texture2D ScanBarX, ScanBarY;

        List<MovableString> BoatTechInfo;

        Texture2D HorizonBackground;
        Texture2D CampaignBanner;
        Texture2D HelpBanner;
        Texture2D HighScoreScreen;
        Texture2D AreYouSureImage;
        Texture2D TrailerMask;
        Texture2D AreYouSureBoughtImage;
        Texture2D TutorialImage;
        Texture2D ContactImage;
        Texture2D Lock;

        Song MainMenuTheme;

        Texture2D SignInNotification;

        Texture2D TrailerText;
        Song TrailerTheme;
        MainMenuState MainMenuNext;
        /// <summary>
        /// A PlayerIndex is an enum, so this defaults to its first value, PlayerIndex.One, until
        /// assigned.
        /// </summary>
        PlayerIndex Player2Index;
        Texture2D MenuIntro;

        RenderTarget2D MainMenuTarget;

        Texture2D BorderMenuMaps;
        Rectangle BorderMenuMapRectangle;
        int BorderModePiratesKilled;
        Texture2D BorderMenuBackground;
        Texture2D BorderTutorialImage;
        Texture2D EnemySpawnBanner;

        Song BorderMenuSong;
        PlayerShip.Weapon PrimarySelection;
        PlayerShip.Weapon SecondarySelection;

        Texture2D BorderBanner;

        /// <summary>
        /// Starts at 0, which is the first entry if it is used as a list index.
        /// </summary>
        int BattleMenuSelectedIndex;

        // stuff for loading screen
        Texture2D LoadingObject, LoadingRose, LoadingText, LoadingBackground;
        /// <summary>
        /// Both vectors start at (0, 0).
        /// </summary>
        Vector2 LoadingObjectPosition, LoadingObjectOffset;

        // we use this variable to check if we need to restart the thread
        bool ThreadLoadingInProgress = false;

        
        /// <summary>
        /// A render target kept beside a Texture2D field of a related name.
        /// </summary>
        RenderTarget2D MenuToBorderTarget;
        Texture2D MenuToBorderTargetTexture;
        /// <summary>
        /// Writes the mask. Depth testing is off and StencilFunction.Always passes every pixel, and
        /// StencilOperation.Replace then writes the reference value 1 into the stencil buffer. So
        /// every pixel drawn with this state becomes part of the mask, whatever lies in front of
        /// it. A stencil buffer must exist on the target for this to have any effect.
        /// </summary>
        DepthStencilState StencilMaskWrite = new DepthStencilState { DepthBufferEnable = false, StencilEnable = true, StencilFunction = CompareFunction.Always, StencilPass = StencilOperation.Replace, ReferenceStencil = 1 };
        /// <summary>
        /// Tests against the mask. With CompareFunction.Equal and ReferenceStencil 1, only pixels
        /// whose stencil value is already 1 are drawn. StencilPass is left at its default of Keep,
        /// so the mask is not changed by this pass. Drawing a shape with StencilMaskWrite first and
        /// content with this state second clips that content to the shape.
        /// </summary>
        DepthStencilState StencilMaskTest = new DepthStencilState { DepthBufferEnable = false, StencilEnable = true, StencilFunction = CompareFunction.Equal, ReferenceStencil = 1 };

        #endregion
    }
}
