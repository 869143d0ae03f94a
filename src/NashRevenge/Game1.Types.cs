/*
 * Declares the nested data types of the Game1 partial class. These cover weapons that steer toward
 * a target each frame, friendly boats that loop through waypoints, bullets, casings, mines and
 * pickups, quest and spawn markers, helpers that animate menus and cutscenes, and plain structs
 * holding level, player, save and leaderboard data. Most classes keep a public World matrix built
 * as scale first, then orientation and translation, so a caller can draw the model with it
 * directly. The Update methods advance one frame per call, so every lifetime, speed and turn rate
 * here counts in calls, not seconds.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


#endregion

namespace NashRevenge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Classes

       //Nested Classes
        public partial class GuidedWeapon
        {
            /// <summary>
            /// The type picks the model scale in the constructors and the homing and altitude rules
            /// in Update. Grenade gets special values only in the constructor for shots aimed at
            /// the player.
            /// </summary>
            public enum WeaponType
            {
                missile,missile3x,torpedo,torpedoUpgraded,grenade
            }

            /// <summary>
            /// Update writes only World[MatrixIndex], so MatrixIndex picks which of the two slots
            /// is current and must stay 0 or 1.
            /// </summary>
            public Matrix[] World = new Matrix[2];
            public int MatrixIndex = 0;
           
            /// <summary>
            /// This is the fraction of the gap Direction closes toward the desired direction per
            /// Update. Every constructor overwrites it with weapon.TurnSpeed, so 0.1 never survives
            /// construction.
            /// </summary>
            public float turnSpeed = 0.1f;

            //This is for weapons the player fires @ enemies.
            public GuidedWeapon(Vector3 pos, Vector3 direction, WeaponType type, GT2FlightSim.EnemyShip enemyship,
                                PlayerShip playership, ref Model model, bool friendly,int tag, Weapon weapon)
            {
                // The player-fired version keeps enemyship as its homing target. Update only uses
                // that target when friendly is true.
                Tag = tag;
                Position = pos;
                Direction = direction;
                Up = Vector3.Up;
                Right = Vector3.Right;
                Type = type;
                Friendly = friendly;
                // Update decrements lifeTime before checking it, so missiles climb while it is
                // above 380. Starting from 400, that covers the first 19 calls (399 down to 381).
                lifeTime = 400;
                enemyShip = enemyship;
                playerShip = playership;
                WeaponModel = model;
                // Speed is the distance added along Direction on each Update.
                Speed = weapon.Speed;
                Damage = weapon.Damage;
                turnSpeed = weapon.TurnSpeed;
                


                // Grenade and any other unlisted type fall to default and leave Scale unchanged.
                switch (Type)
                {
                    
                    case WeaponType.torpedo:
                        Scale = 0.5f;
                        break;
                    case WeaponType.torpedoUpgraded:
                        Scale = .6f;
                        break;
                    case WeaponType.missile:
                    case WeaponType.missile3x:
                        Scale = 0.15f;
                        break;
                    default:
                        break;
                }
                

            }

            //This is for the weapons turrets fire
            public GuidedWeapon(Vector3 pos, Vector3 direction, WeaponType type, Turret tTurret,
                                PlayerShip playership,ref Model model, bool friendly, int tag, Weapon weapon)
            {
                //For the guidance system to switch over.
                Tag = tag;
                // The turret-fired version stores tTurret but not an enemy ship. Update checks
                // enemyShip before turret, so the turret is the target only while enemyShip is
                // null.
                Position = pos;
                Direction = direction;
                Up = Vector3.Up;
                Right = Vector3.Right;
                Type = type;
                Friendly = friendly;
                lifeTime = 400;
                turret = tTurret;
                playerShip = playership;
                WeaponModel = model;
                Speed = weapon.Speed;
                Damage = weapon.Damage;
                turnSpeed = weapon.TurnSpeed;

                // This is the same scale table as the player-fired constructor.
                switch (Type)
                {

                    case WeaponType.torpedo:
                        Scale = 0.5f;
                        break;
                    case WeaponType.torpedoUpgraded:
                        Scale = .6f;
                        break;
                    case WeaponType.missile:
                    case WeaponType.missile3x:
                        Scale = 0.15f;
                        break;
                    default:
                        break;
                }
            }

            //This is for weapons enemybosss or turrets or enemy ships fire @ the plsyer.
            public GuidedWeapon(Vector3 pos, Vector3 direction, WeaponType type, 
                                ref Model model, bool friendly,int tag, PlayerShip playership, Weapon weapon)
            {
                // The version aimed at the player sets enemyShip to null and stores no turret.
                // With friendly false, Update homes missiles and torpedoes on playership.
                Tag = tag;
                Position = pos;
                Direction = direction;
                Up = Vector3.Up;
                Right = Vector3.Right;
                Type = type;
                Friendly = friendly;
                lifeTime = 400;
                enemyShip = null;
                playerShip = playership;
                WeaponModel = model;
                Speed = weapon.Speed;
                Damage = weapon.Damage;
                turnSpeed = weapon.TurnSpeed;

                switch (Type)
                {

                    case WeaponType.torpedo:
                        Scale = 0.5f;
                        break;
                    case WeaponType.torpedoUpgraded:
                        Scale = .6f;
                        break;
                    case WeaponType.missile:
                    case WeaponType.missile3x:
                        // Missiles aimed at the player use 0.25, larger than the 0.15 the other
                        // two constructors give them.
                        Scale = 0.25f;
                        break;
                    // Grenades get half the usual lifetime, 200 Update calls instead of 400.
                    case WeaponType.grenade:
                        Scale = 0.25f;
                        lifeTime = 200;
                        Direction = direction;
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Each call works through a fixed order. It counts down lifeTime, picks a desired
            /// direction, and applies per-type altitude rules. It then blends Direction toward the
            /// target by turnSpeed, moves by Speed, and rebuilds a perpendicular basis and the
            /// world matrix. FlarePos is passed by ref but only read.
            /// </summary>
            public void Update(bool FlareActive, ref Vector3 FlarePos)
            {
                // Update never acts on lifeTime reaching zero; here it only bounds the missile
                // climb window.
                lifeTime--;

                Vector3 desiredDirection = Vector3.Zero;
                  
                    // Friendly shots home on enemyShip first, then turret. With neither, they keep
                    // their current heading.
                    if (Friendly)
                    {
                        if (enemyShip != null)
                        {
                            // This raw difference is normalized once below, after every branch has
                            // chosen.
                            desiredDirection = (enemyShip.Position - Position);
                        }
                        else if (turret != null)
                        {
                            desiredDirection = turret.Position - Position;
                        }
                        else
                        {
                            // Desired equals the current heading, so the blend below leaves it
                            // unchanged apart from the missile altitude tweaks.
                            desiredDirection = Direction;
                        }

                    }
                    else
                    {
                        // Only missile and torpedo home on the player. Missile3x,
                        // torpedoUpgraded and grenade on this path keep their own heading.
                        switch (this.Type)
                        {
                            case WeaponType.missile:
                                // An active flare replaces the player as the target for hostile
                                // missiles and torpedoes.
                                if (!FlareActive)
                                {
                                    desiredDirection = (playerShip.Position - Position);
                                }
                                else
                                {
                                    desiredDirection = (FlarePos - Position);
                                }
                                break;
                            case WeaponType.torpedo:
                                if (!FlareActive)
                                {
                                    desiredDirection = (playerShip.Position - Position);
                                }
                                else
                                {
                                    desiredDirection = (FlarePos - Position);
                                    // Zeroing Y stops a torpedo steering up toward a flare. Its
                                    // height is also pinned every frame below.
                                    desiredDirection.Y = 0;
                                }
                                break;
                            default:
                                desiredDirection = Direction;
                                break;
                        }
                    }
                   
                    
                    // Normalizing makes the turn rate depend only on turnSpeed, not on distance. A
                    // target 100 units away and one 1 unit away pull the heading equally hard.
                    desiredDirection.Normalize();
                    switch (this.Type)
                    {
                        case WeaponType.torpedo:
                        case WeaponType.torpedoUpgraded:
                            // Torpedoes are clamped to a fixed height just below zero on every
                            // call, whatever Direction.Y says, so they never leave that plane.
                            Position.Y = -0.025f;
                            break;
                        case WeaponType.missile:
                        case WeaponType.missile3x:
                            // During the climb window Y eases toward 1 at twice turnSpeed. With
                            // turnSpeed 0.1, Y goes 0 → 0.2 → 0.36 on successive calls.
                            if (this.lifeTime > 380)
                            {
                                Direction.Y = MathHelper.Lerp(Direction.Y, 1, turnSpeed * 2);
                            }
                            else if(enemyShip == null  && Friendly && turret == null)
                            { 
                                // Only friendly missiles with no ship or turret target dive after
                                // the climb, easing Y toward -1 at half turnSpeed.
                                Direction.Y = MathHelper.Lerp(Direction.Y, -1, turnSpeed / 2);
                            }
                            break;
                        case WeaponType.grenade:
                            break;
                        default:
                            break;
                    }

                    // Position advances by the blended vector before it is normalized, so a hard
                    // turn shortens that frame's step. With opposite unit vectors and turnSpeed
                    // 0.1 the blend is 0.9d − 0.1d = 0.8d, giving a step of 0.8 × Speed.
                    Direction = Vector3.Lerp(Direction, desiredDirection, turnSpeed);
                    Position += Direction * Speed;
                    Direction.Normalize();
                    
                    // Up is normalized here, and the two cross products that follow make Right and
                    // Up perpendicular to Direction again. The rebuilt Up is normalized on the
                    // next call.
                    Up.Normalize();
                    Right = Vector3.Cross(Direction, Up);
                    Up = Vector3.Cross(Right, Direction);


                    // Scale is applied first so the model is sized in its own space, then oriented
                    // along Direction/Up and placed at Position.
                    World[MatrixIndex] = Matrix.CreateScale(Scale) * Matrix.CreateWorld(Position, Direction, Up);
                 

            }
        }


        /// <summary>
        /// A non-hostile boat that loops through its Waypoints by easing toward a lead point, and
        /// sinks once Health goes below zero.
        /// </summary>
        public class FriendlyShip
        {
            public enum ShipType
            {
                OtherBoat,
                Sailboat
            }




            /// <summary>
            /// Position eases toward DesiredPosition, and DesiredPosition runs ahead along
            /// Direction, so the boat trails a moving lead point.
            /// </summary>
            public Vector3 Position;

            Vector3 Direction;
            public float Speed;
            Vector3 DesiredDirection;
            public bool UpdateDraw;
            public List<Vector3> Waypoints = new List<Vector3>();
            /// <summary>
            /// Starts at 0 and wraps to 0 after the last waypoint, so the list is travelled as a
            /// closed loop.
            /// </summary>
            int WayPointIndex;
            public BoundingSphere Bounds;
            public float Health;

            public Vector3 DesiredPosition;
            /// <summary>
            /// Both ShipType values set this in the constructor; a value outside the switch would
            /// leave it 0.
            /// </summary>
            float Scale = 0.0f;

            public ShipType Type;



            public Matrix World;


            public FriendlyShip(Vector3 position, ShipType type)
            {
                Position = position;
                DesiredPosition = Position;
                Direction = Vector3.Forward;
                Type = type;
                Speed = 0.04f;
                Health = 100;
                // The 1.7 radius is also the arrival distance for waypoints in Update.
                Bounds = new BoundingSphere(position, 1.7f);

                switch(Type)
                {
                    case ShipType.OtherBoat:
                        Scale = 0.1f;
                        break;
                    case ShipType.Sailboat:
                        Scale = 0.035f;
                        break;
                }
            }

            public void Update()
            {

                // The centre is taken before this frame's move, so the arrival test uses last
                // frame's position.
                Bounds.Center = Position;

                // With no waypoints the boat neither turns nor moves; only sinking and the matrix
                // update still run.
                if (Waypoints.Count > 0)
                {
                    DesiredDirection = Waypoints[WayPointIndex] - Position;
                    DesiredDirection.Normalize();
                    // Heading closes only 0.3% of the gap per call, so a large course change takes
                    // hundreds of calls.
                    Direction = Vector3.Lerp(Direction, DesiredDirection, 0.003f);
                    // Position closes 10% of its gap, then the lead moves 0.04 further. The steady
                    // gap g satisfies g = 0.9g + 0.04, so the boat trails its lead point by 0.4
                    // units at default Speed.
                    Position = Vector3.Lerp(Position, DesiredPosition, 0.1f);
                    DesiredPosition += Direction * Speed;
                    // A waypoint counts as reached once it lies inside the 1.7-radius bounds; the
                    // index then advances.
                    if (Bounds.Contains(Waypoints[WayPointIndex]) == ContainmentType.Contains)
                    {
                        if (WayPointIndex < Waypoints.Count - 1)
                        {
                            WayPointIndex++;
                        }
                        else
                        {
                            WayPointIndex = 0;
                        }
                    }
                }

                // Health of exactly 0 does not sink the boat. Below 0, the waypoints are dropped
                // so movement stops, and Y falls 0.01 per call with no lower limit. A new list is
                // assigned, so any other reference to the old list keeps its points.
                if (Health < 0)
                {
                
                    Waypoints = new List<Vector3>();
                    Position.Y -= .01f;
                
                }



                // The matrix always uses Vector3.Up and the blended Direction, which is not
                // renormalized in this method.
                World = Matrix.CreateScale(Scale) * Matrix.CreateWorld(Position,Direction, Vector3.Up);
            }
        }



        /// <summary>
        /// A stationary mine. Its bounds and matrix are fixed at construction, and Timer starts at
        /// 30 but this class never changes it.
        /// </summary>
        private class Mine
        {
            public BoundingSphere Bounds;
            public int Timer;
            public Matrix World;
            public Mine(ref Vector3 Position)
            {
                Timer = 30;
                Bounds = new BoundingSphere(Position, .5f);
                World = Matrix.CreateWorld(Position, Vector3.Forward, Vector3.Up);
                // Prepending the scale shrinks the model in its own space before placement.
                World = Matrix.CreateScale(0.03f) * World;
            }
        }


       
       
        /// <summary>
        /// Reset holds all initialisation and the constructor only calls it, so a finished bullet
        /// can be reused by calling Reset again.
        /// </summary>
        private class Bullet
        {
            public Vector3 position;
            public Vector3 Direction;
            public int Time;
            public float Speed;
            public bool Friendly;
            public bool Dead;
            public bool MG;
            public Matrix World;
    

            public Bullet(Vector3 Pos, Vector3 Dir, bool Friendly, bool MG)
            {
                Reset(Pos, Dir, Friendly, MG);
            }
            public void Reset(Vector3 Pos, Vector3 Dir, bool Friendly, bool MG)
            {
                this.MG = MG;
                position = Pos;
                Direction = Dir;

                this.Friendly = Friendly;
                // Update decrements before checking Time < 0, so Dead is set on the 4th call
                // (3→2→1→0→-1). By then the bullet has moved 4 × 3 = 12 units.
                Time = 3;
                Speed = 3;
                Dead = false;
                World = Matrix.CreateScale(0.04f) * Matrix.CreateWorld(position, Direction, Vector3.Up);
            }

            public void Update()
            {
                position += Direction * Speed;
                Time--;

                if (Time < 0)
                {
                    Dead = true;
                }

                // Only the translation changes; the scale and orientation from Reset stay valid
                // because Direction is not touched here.
                World.Translation = position;
            }
        }

        /// <summary>
        /// The declared layout is position as three floats at offset 0, then point size as one
        /// float at offset 12. The field order, these offsets and SizeInBytes (16) must agree.
        /// </summary>
        private struct VertexPointSprite
        {
            Vector3 position;
            float pointSize;
            public VertexPointSprite(Vector3 position, float pointSize)
            {
                this.position = position;
                this.pointSize = pointSize;
            }

            public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, VertexElementFormat.Vector3,
                VertexElementUsage.Position, 0),
                new VertexElement(sizeof(float) * 3,
                VertexElementFormat.Single,
                VertexElementUsage.PointSize, 0)
            };
            public static int SizeInBytes = sizeof(float) * 4;
        }

        /// <summary>
        /// A reusable ejected shell. Activate resets it and marks it InUse, and Update moves it
        /// under gravity; neither method clears InUse when LifeTime runs out.
        /// </summary>
        private class BulletCasing
        {
            public bool InUse;

            public int LifeTime;

            public Vector3 Position;
            public Vector3 Direction;
            public Vector3 Velocity;
            Vector3 Gravity;
            public Matrix World;

            public BulletCasing()
            {
                this.InUse = false;
            }

            public void Activate(Vector3 Position, Vector3 InitialVelocity, Vector3 Direction)
            {
                Gravity = new Vector3(0, -0.01f, 0);
                this.Direction = Direction;
                this.Position = Position;
                // A fixed upward kick of 0.1 is added to the given velocity. With gravity of -0.01
                // per call and no other vertical speed, the casing rises for 10 calls and after
                // all 20 ends 0.1 below where it started (0.1·20 − 0.005·20·21 = −0.1).
                Velocity = InitialVelocity + new Vector3(0,0.1f,0);
                this.InUse = true;
                this.LifeTime = 20;
                World = Matrix.CreateScale(.007f) * Matrix.CreateWorld(Position, Direction, Vector3.Up);
            }

            public void Update()
            {
                LifeTime--;
                Velocity += Gravity;
                Position += Velocity;

                // Only the translation moves, so the casing keeps its initial orientation and does
                // not tumble.
                World.Translation = Position;
            }
        }

        #region Class RumBottles
        /// <summary>
        /// A pickup with a radius-2 sphere, drawn at 0.01 scale at the sphere centre.
        /// </summary>
        private class RumBottle
        {
            public BoundingSphere Sphere;
            public Matrix world;


            public RumBottle(Vector3 pos)
            {
                Sphere = new BoundingSphere(pos, 2);

                world = new Matrix();
                world= Matrix.Identity;
                // The axes written are the identity's own, so the final matrix equals a 0.01 scale
                // followed by a translation to the centre.
                world.Forward = Vector3.Forward;
                world.Up = Vector3.Up;
                world.Right = Vector3.Right;
                world.Translation = Sphere.Center;


                world = Matrix.CreateScale(0.01f) * world ;
            }
        }
        #endregion

        /// <summary>
        /// Holds a quest's display strings and general counters. Apart from Counter1 being zeroed,
        /// the constructor sets only text chosen by name, and Update does nothing.
        /// </summary>
        private class Quest
        {
            public bool Completed;
            public int Counter1;
            public int Counter2;
            public int Counter3;
            public bool Bool1 = false;
            public string BigName;
            public string BigSubName;
            public Vector3 ArrowTarget;
            public string Text;
            public QuestNames Name;
            public Quest(QuestNames name)
            {
                this.Name = name;
                Counter1 = 0;
                Completed = false;
                switch (name)
                {
                    case QuestNames.W0Chase:
                        BigName = "Watch Out For Pirates!";
                        BigSubName = "Run";
                        Text = "Run From Pirates";
                        break;
                    case QuestNames.W1FindRum:
                        BigName = "FIND RUM QUEST";
                        BigSubName = "FIND ALL 6 BOTTLES OF RUM";
                        // The remaining count is baked into Text at construction; this class never
                        // rewrites it as progress changes.
                        Text = "Active Quest: Find Lost Rum Bottles \n6 Remain";
                        break;
                    case QuestNames.W1PirateCove:
                        BigName = "ASSAULT PIRATE BASE";
                        BigSubName = "Kill All Pirates In Cove";
                        Text = "Active Quest: Assault Pirate Base";
                        break;
                    case QuestNames.W1PirateRaid:
                        BigName = "DEFEND TOWN";
                        BigSubName = "DEFEAT INCOMING WAVES OF PIRATES";
                        Text = "Active Quest: Defend Town\n3 Waves Remaining";
                        break;
                    case QuestNames.W1Kill20Pirates:
                        BigName = "KILL PIRATES";
                        BigSubName = "KILL 20 PIRATE SHIPS";
                        Text = "Active Quest: Kill 20 Pirates \n20 Remain";
                        break;
                    case QuestNames.W1FindSon:
                        BigName = "FIND LOST SON";
                        BigSubName = "FIND THE LOST SON";
                        Text = "Active Quest: Find Hot Mama's Son";
                        break;
                    case QuestNames.W1Boss:
                        BigName = "Defeat Boss";
                        BigSubName = "Kill Pirate Boss";
                        Text = "Active Quest: Area 1 Boss";
                        break;
                    // Every QuestNames value has a case, so default is reached only by a cast
                    // value, which also leaves BigName and BigSubName null.
                    default:
                        Text = " InsertSOMETHING";
                        break;
                }
            }

            public void Update()
            {
            }
        }

        private class QuestSphere
        {
            public Vector3 Position;
            public float Radius;
            public bool FirstContact = true;
            public QuestNames QuestName;
            public Matrix World;
            public float RadioStrength;
            public QuestSphere(Vector3 Pos, float Rad, QuestNames quest)
            {
                Position = Pos;
                Radius = Rad;
                QuestName = quest;
                RadioStrength = 0;

                // The model is scaled, turned half a circle about Y, then placed at Position. The
                // identity quaternion adds no rotation.
                World = Matrix.CreateScale(0.05f) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateFromQuaternion(Quaternion.Identity) * Matrix.CreateTranslation(Position); ;
            }
        }


        private class SpawnSphere
        {
            public BoundingSphere Bounds;
            public SpawnSphereType Type;
            public int Difficulty;

            public SpawnSphere(Vector3 Pos, SpawnSphereType type, int Difficulty)
            {
                // Every spawn sphere has a fixed radius of 60 regardless of type or difficulty.
                Bounds = new BoundingSphere(Pos, 60);
                Type = type;
                this.Difficulty = Difficulty;
            }
        }

        private class LevelSpecificModel
        {
            public Matrix World;
            public Model Model;
            public LevelSpecificModel(Model Model, Vector3 Position, float Rotation, float Scale)
            {
                this.Model = Model;
                World = Matrix.Identity;
                // Scale, then yaw by Rotation radians, then translation; this overwrites the
                // identity assigned just above.
                World = Matrix.CreateScale(Scale) * Matrix.CreateRotationY(Rotation) * Matrix.CreateTranslation(Position);
                
            }
        }

        private class Timbers
        {
            public Vector3 Position;
            public Vector3 Direction;
            public float Speed;
            public BoundingSphere ContactBounds;
            public Matrix World;
            public Timbers(Vector3 Pos, Vector3 Dir)
            {
                Position = Pos;
                Direction = Dir;

                // World is built once here; Update does not refresh it, and Speed is not read by
                // this class.
                World = Matrix.CreateScale(0.1f) * Matrix.CreateWorld(Position, Direction, Vector3.Up);
               
                ContactBounds = new BoundingSphere(Position, 10.0f);
                
            }

            public void Update()
            {
                // The radius-10 contact sphere is rebuilt from Position on every call, so it
                // follows any change made to Position.
                ContactBounds = new BoundingSphere(Position, 10.0f);

            }
        }

        private class PurchaseableItem
        {
            public Vector2 Position;
            public Rectangle ImageSource;
            public int Cost;
            public int level;
            public string Info;
            public bool Selected;
            public UpgradeItems Name;
            /// <summary>
            /// Position and Selected are not set here and start at their defaults (zero vector,
            /// false).
            /// </summary>
            public PurchaseableItem(UpgradeItems Name, int level,
                                    Rectangle ImageSource, int Cost, string info)
            { 
                this.Name = Name;
                this.level = level;
                this.ImageSource = ImageSource;
                this.Cost = Cost;
                this.Info = info;


            }

        }

        /// <summary>
        /// Items come in groups of four, a base and tiers 1 to 3, giving 16 groups. Each base has
        /// an underlying value that is a multiple of 4 (Cannon 0, x3Cannon 4, MachineGun 8), and
        /// inserting a member shifts the values of all later ones.
        /// </summary>
        public enum UpgradeItems
        {
           Cannon,Cannon1,Cannon2,Cannon3,x3Cannon,x3Cannon1,x3Cannon2,x3Cannon3,
           MachineGun,MachineGun1,MachineGun2,MachineGun3,BFC,
           BFC1,BFC2,BFC3,Shotgun,Shotgun1,Shotgun2,Shotgun3,
           Missile,Missile1,Missile2,Missile3,x3Missile,x3Missile1,x3Missile2,x3Missile3,
           Torpedo,Torpedo1,Torpedo2,Torpedo3,Adominator,Adominator1,Adominator2,Adominator3,
           Flare,Flare1,Flare2,Flare3,FlameThrower,FlameThrower1,FlameThrower2,FlameThrower3,
            Mine,Mine1,Mine2,Mine3,Health,Health1,Health2,Health3,Boost,Boost1,Boost2,Boost3,
            HealthCharge,HealthCharge1,HealthCharge2,HealthCharge3,Engine,Engine1,Engine2,Engine3
        }
        private class LineIndexAndTime
        {
            public int TimeTillNext;
            public int LineIndex;
            /// <summary>
            /// Pairs a line index with the delay before the next line.
            /// </summary>
            public LineIndexAndTime(int TimeUntilNextLine, int lineIndex)
            {
                TimeTillNext = TimeUntilNextLine;
                LineIndex = lineIndex;
            }
        }

        private class Cutscene 
        {
            public float Rotation;
            public Vector2 Position;
            public float Speed;
            public int Number;
            public List<LineIndexAndTime> LineIndexs;
            public int CurrentLineIndex;

            /// <summary>
            /// CurrentLineIndex starts at 0; Number is not set here.
            /// </summary>
            public Cutscene(float rotation, float speed, Vector2 position, List<LineIndexAndTime> Indexes)
            {
                this.Rotation = rotation;
                this.Speed = speed;
                this.Position = position;
                LineIndexs = Indexes;
                CurrentLineIndex = 0;
            }

            /// <summary>
            /// This uses the target scene's Speed as the SmoothStep amount, measured from the
            /// current values on each call, so repeated calls approach the target without a fixed
            /// duration. With Speed 0.1 the eased amount is 3·0.01 − 2·0.001 = 0.028, closing 2.8%
            /// of the gap per call.
            /// </summary>
            public void Lerp(Cutscene nextScene)
            {
                Rotation = MathHelper.SmoothStep(Rotation, nextScene.Rotation, nextScene.Speed);
                Position = Vector2.SmoothStep(Position, nextScene.Position, nextScene.Speed);

            }

            /// <summary>
            /// Snaps only Rotation and Position; Speed, Number and the line list stay unchanged.
            /// </summary>
            public void SetEqual(Cutscene nextScene)
            {
                Rotation = nextScene.Rotation;
                Position = nextScene.Position;
            }
            
        }


        private enum GameState //Used for the initital switchs in update and draw, to perform methods once.
        {
            Intro,
            Loading,
            Menu,
            SinglePlayer,
            Multiplayer,
            Credits,
            Options
        }

        public enum IntroState
        {
            CALVOVIKIntro,
            BenderIntro,
            Zoom,
            TitleScreen
        }
        /// <summary>
        /// The intro starts at the first of the four intro states.
        /// </summary>
        IntroState introState = IntroState.CALVOVIKIntro;

        private enum HelpSubState
        {
            Main,
            Tips,
            Controls,
            Contact
        }

        HelpSubState helpSubState = HelpSubState.Main;

        private enum GameSubState //The actual game during the progress.
        {
            Playing,
            BorderMenu,
            Timbers,
            Paused,
            Dead,
            Cutscene,
            WeaponSelect
        }

        private enum MainMenuState
        {
            Intro,
            Main,
            Campaign,
            AreYouSure,
            LeaderBoard,
            HelpOptions,
            Load,
            Lock,
            Unlock
        }

        public enum PauseState
        {
            Main,
            Load,
            Question,
            Save
        }




        /// <summary>
        /// Update takes absolute progress from start to end rather than a step, so calling it with
        /// 0 to 1 moves the text and scale from start to end.
        /// </summary>
        private class MovableString
        {
            private Vector2 EndPosition;
            private Vector2 StartPosition;
            public Vector2 Position;
            public string Text;
            public float Scale;
            private float EndScale;
            private float StartScale;

            public MovableString(string Text, Vector2 StartPos, Vector2 EndPos, float StartScale, float EndScale)
            { 
                this.Text = Text;
                EndPosition = EndPos;
                StartPosition = StartPos;
                this.StartScale = StartScale;
                this.EndScale = EndScale;

                Scale = StartScale;
                Position = StartPosition;
            }

            public void Update(float MovementProgress)
            {
                Scale = MathHelper.Lerp(StartScale, EndScale, MovementProgress);
                Position = Vector2.Lerp(StartPosition, EndPosition, MovementProgress);
            }

            /// <summary>
            /// This swaps the endpoints, using the current position and scale as the new start.
            /// After Update(1) from A to B, Reverse makes progress 0→1 run B back to A; reversing
            /// at 0.5 starts the return from the midpoint.
            /// </summary>
            public void Reverse()
            {
                EndPosition = StartPosition;
                StartPosition = Position;
                EndScale = StartScale;
                StartScale = Scale;
            }

        }

        private class MainMenuOption
        {
            public Vector2 Offset;
            public float Scale;
            public string Text;

            public MainMenuOption(string Text, Vector2 Offset, float Scale)
            {
                this.Offset = Offset;
                this.Scale = Scale;
                this.Text = Text;
            }

        }



        public struct LeaderBoardData
        {
            public NHighScore[] HighScoreData;
        }

        /// <summary>
        /// A plain snapshot of level state using arrays and value structs. Ships, turrets, mines
        /// and bottles are stored as positions plus type and health rather than live objects.
        /// </summary>
        public struct GameData
        {
            public Vector3[] Mines;
            public TurretData[] Turrets;
            public Vector3[] RumBottles;
            public int BoarderLevelCount;
            public EnemyShipData[] EShip;
            public FriendlyShipData[] FShip;
            public PlayerData PlayerInfo;
            public int MoneyFromBattle;
            public UpgradeItems[] Upgrades;
            public int Level;

            public int subLevel;
            public int QuestsDone;
            public int DifficultyLevel;
            public QuestSphereData[] QuestSphereArray;
            public QuestData[] ActiveQuests;
        }

        public struct TurretData
        {
            public Vector3 Position;
            public Turret.TurretType Type;
            public float Health;
        }

        public struct FriendlyShipData
        {
            public Vector3 Position;
            /// <summary>
            /// This is an int rather than ShipType; as a cast, OtherBoat is 0 and Sailboat is 1.
            /// </summary>
            public int Type;
        }

        public struct EnemyShipData
        {
            public Vector3 Position;
            public int Difficulty;
            public GT2FlightSim.EnemyShip.WeaponType Weapon;
            public GT2FlightSim.EnemyShip.QuestName QName;
            public GT2FlightSim.EnemyShip.ShipType Type;
            public float Health;
        }

        public struct PlayerData
        {
            public Vector3 Position;
            /// <summary>
            /// The heading is kept as a quaternion, not a direction vector.
            /// </summary>
            public Quaternion Direction;
            public int Money;
            public float Health;
            public float thrust;
            public int PiratesKilled;
            public int MoneyCollected;
            public int QuestsCompleted;
            public int DamageTaken;
            public int DamageGiven;
            public PlayerShip.Weapon Primary;
            public int PrimaryWeaponIndex;
            public int SecondaryWeaponIndex;
            public PlayerShip.Weapon Secondary;
        }

        public struct QuestSphereData
        {
            public Vector3 Position;
            public float Radius;
            public QuestNames Name;
        }

        public struct QuestData
        {
            public int Count1;
            public int Count2;
            public int Count3;
            public bool Bool1;
            public QuestNames Name;
        }

        public struct SaveName
        {
            public string filePath;
            public string DisplayName;
            public int Type;
            public int PositionIndex;
        }

        public struct SaveNameData
        {
            public SaveName[] SaveNames;
        }

        #region Struct NHighScore
        public struct NHighScore
        {
            public int Score;
            public string Name;
        }
        #endregion
        #endregion

        #region enums




        private class DrawModels
        {
            public Matrix World;
            public Model Model;
            /// <summary>
            /// Matrix is a struct, so the field holds a copy; later changes to the caller's matrix
            /// do not affect it despite the ref parameter.
            /// </summary>
            public DrawModels(ref Matrix World, ref Model Model)
            {
                this.World = World;
                this.Model = Model;
            }
        }

        public enum QuestNames
        {
            /// <summary>
            /// Quest order fixes the underlying values, which QuestData and QuestSphereData store
            /// as QuestNames.
            /// </summary>
            W0Chase,W1FindRum, W1PirateRaid,W1PirateCove,W1FindSon,W1Kill20Pirates, W1Boss
        }

        public struct SoundPos
        {
            public float Volume;
            public float Pan;
        }
        #endregion

      
      

        private class EnemyBoatEngineSound
        {
            public SoundEffectInstance Instance;
            /// <summary>
            /// Each wrapper starts free with InUse false; the flag marks the instance as taken.
            /// </summary>
            public bool InUse;

            public EnemyBoatEngineSound(SoundEffectInstance instance)
            {
                Instance = instance;
                InUse = false;
            }
        }

        private class SoundVolPan
        {
            public float Vol;
            public float Pan;
            public SoundEffect Sound;

            /// <summary>
            /// Pairs a sound with the volume and pan it should be played at.
            /// </summary>
            public SoundVolPan(ref SoundEffect Sound, float Vol, float Pan)
            {
                this.Vol = Vol;
                this.Pan = Pan;
                this.Sound = Sound;
            }
        }

        private enum ParticleState
        {
            Explosions, SmokePlume, RingOfFire
        }

        private enum WeatherState
        {
            Sunny, Stormy, Snowy, Foggy
        }

        private enum SpawnSphereType
        {
            /// <summary>
            /// Read through SpawnSphere.Type.
            /// </summary>
            Grunt3, Grunt3M, Grunt3T, Grunt3K, GruntTM, Frigate, Grunt3Frigate
        }

        private enum TitleShipState
        {
            straight, left, right
        }
    }
}
