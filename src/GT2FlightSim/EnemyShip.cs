/*
 * Simulates one enemy vessel per instance. Initialize derives its stats from the ship type, weapon
 * and difficulty, and Update then runs one frame in a fixed order. The behaviour step for the
 * current EnemyState only steers, by writing DesiredDirection, ShipSpeed and the state timers.
 * UpdateShipHealth starts sinking at zero health. UpdateShipPhysics turns Direction toward
 * DesiredDirection, eases Position toward DesiredPosition, holds living ships on the water and
 * rebuilds the world matrices, and UpdateCollision then pushes the ship out of whatever Collision
 * was flagged. ChangeState and EnemyStateCount tie the states together, with random timers
 * returning evading and fleeing ships to Attack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using NashRevenge;
namespace GT2FlightSim
{
    public class EnemyShip
    {
        /// <summary>
        /// Shared by both constructors. Per-type values are assigned first and the difficulty
        /// scaling afterwards, so MaxSpeed, turnSpeed and MaxHealth must be set before the scaling
        /// lines run. Fields a case does not assign keep their declared or default values:
        /// DeadHeight stays 0 for a Pirate, and fireCountValue stays 0 for a Pirate without a
        /// cannon.
        /// </summary>
        private void Initialize(Vector3 Pos, ShipType type, WeaponType weapon, float WaterHeight, int Difficulty)
        {
            this.Difficulty = Difficulty;
            Rand = new Random();
            Position = Pos;
            DesiredPosition = Pos;
            Direction = Vector3.Forward;
            Right = Vector3.Right;
            Up = Vector3.Up;
            Type = type;
            Weapon = weapon;
            Waypoints = new List<Vector3>();
            currentWaypoint = 0;
            waterHeight = WaterHeight;
            dead = false;

            // BattleGrunt and Grunt share one set of numbers, as do Deployer and Frigate. The
            // small ships take their speed, turn rate and scale from the weapon, while the large
            // ships use the weapon only for the secondary fire interval.
            switch (Type)
            {
                case ShipType.BattleGrunt:
                case ShipType.Grunt:
                    DeadHeight = -0.1f;
                    switch (Weapon)
                    {
                        case WeaponType.Cannon:
                            publicName = PublicName.Hornet;
                            fireCountValue = 40;
                            Scale = 0.007f;
                            MaxSpeed = 0.045f;
                            turnSpeed = 0.05f;
                            MaxHealth = 25;
                            break;
                        case WeaponType.Missile:
                            publicName = PublicName.Raptor;
                            MaxSpeed = 0.04f;
                            turnSpeed = 0.025f;
                            Scale = 0.01f;
                            MaxHealth = 25;
                            fireCountValue = 500;
                            break;
                        case WeaponType.Torpedo:
                            publicName = PublicName.HammerHead;
                            MaxSpeed = 0.03f;
                            turnSpeed = 0.025f;
                            Scale = 0.01f;
                            MaxHealth = 25;
                            fireCountValue = 500;
                            break;
                        case WeaponType.Kamikaze:
                            publicName = PublicName.Kamikaze;
                            MaxSpeed = 0.03f;
                            turnSpeed = 0.025f;
                            Scale = 0.01f;
                            MaxHealth = 25;
                            fireCountValue = 0;
                            break;
                    }
                    // Float division gives the small ships a smooth bonus. At Difficulty 3 a
                    // cannon Hornet goes from 0.045 to about 0.061 top speed, and from 0.05 to
                    // 0.06 turn rate.
                    MaxSpeed += Difficulty / 190f;
                    turnSpeed += Difficulty / 300f;
                    break;
                case ShipType.Pirate:
                    publicName = PublicName.Hornet;
                    MaxHealth = 25;
                    MaxSpeed = 0.9f;
                    Scale = 0.01f;
                    turnSpeed = 0.125f;
                    switch (Weapon)
                    {
                        case WeaponType.Cannon:
                            fireCountValue = 50;
                            break;
                    }
                    break;
                case ShipType.Deployer:
                case ShipType.Frigate:
                    publicName = PublicName.Deployer;
                    DeadHeight = -1.3f;
                    MaxHealth = 300;
                    MaxSpeed = 0.02f;
                    Scale = 0.03f;
                    turnSpeed = 0.006f;
                    fireCountValue = 50;
                    switch (Weapon)
                    {
                        case WeaponType.Missile:
                            fireCountValue2 = 100;
                            break;
                        case WeaponType.Torpedo:
                            fireCountValue2 = 400;
                            break;
                    }
                    // Deployer and Frigate prime the secondary counter with its full interval
                    // here. For every other type fireCount2 starts at its default of 0.
                    fireCount2 = fireCountValue2;
                    break;
                case ShipType.Boss:
                    publicName = PublicName.Executor;
                    DeadHeight = -3.0f;
                    MaxHealth = 1500;
                    MaxSpeed = 0.02f;
                    Scale = 0.1f;
                    turnSpeed = 0.01f;
                    fireCountValue2 = 20;
                    fireCountValue = 10;
                    break;
            }

            // NextDouble lies in [0, 1), so with the default SpawnCountValue of 300 the first
            // count is 60 to 359 frames. A draw of 0.5 gives (int)(300 * 0.7) = 210.
            SpawnCount = (int)(SpawnCountValue * (Rand.NextDouble() + 0.2f));

            // Collision radii grow with Scale: a cannon Hornet gets 0.28 and 0.7, the Boss 4 and
            // 10. Later only the centres are moved, in UpdateShipPhysics.
            ShipBounds = new BoundingSphere(Position, 40 * Scale);
            BigShipBounds = new BoundingSphere(Position, 100 * Scale);

            // Difficulty / 15 is integer division, so health steps up only every 15 levels.
            // Difficulty 0 to 14 keeps the base value and 15 to 29 doubles it, so a Deployer at
            // Difficulty 20 has 600.
            MaxHealth *= (1 + Difficulty / 15);

            Health = MaxHealth;
            // New ships start attacking with EnemyStateCount at 0. State is set directly, so no
            // random timer is drawn here.
            State = EnemyState.Attack;
            ShipSpeed = MaxSpeed;

            fireCount = fireCountValue;
        }

        /// <summary>
        /// Selects which of the two slots in World and TurretWorld receives this frame's matrices,
        /// so it must stay 0 or 1.
        /// </summary>
        public int MatrixIndex = 0;
        public bool onFire = false;
        public int flameCount = 0;
        /// <summary>
        /// Base frame count for the spawn timer rolled in Initialize. SpawnCount is counted down
        /// only for Deployer, Frigate and Boss.
        /// </summary>
        public int SpawnCountValue = 300;
        public int SpawnCount = 0;
        public bool Braking = false;
        public enum ShipType
        {
            BattleGrunt = 0,
            Deployer,
            Grunt,
            Pirate,
            Frigate,
            ship,
            Boss
        }
        public enum WeaponType
        {
            Kamikaze = 0,
            Cannon,
            Missile,
            Torpedo,
        }
        public enum EnemyState
        {
            Waypoint,
            Attack,
            Evade,
            EvadeLeft,
            EvadeRight,
            Run

        }
        public enum QuestName
        {
            None = 0,
            W0Chase = 1,
            W1FindRum,
            W1Kill20Pirates,
            W1FindSon,
            W1PirateRaid,
            W1KillPirates,
            W1Boss
        }
        public enum CollisionType
        {
            front = 0,
            left,
            right,
            back,
            frontRight,
            frontLeft,
            general,
            none

        }
        public enum PublicName
        {
            Deployer = 0,
            Raptor,
            HammerHead,
            Hornet,
            Executor,
            Kamikaze,
        }
        public Matrix[] World = new Matrix[2];
        public Matrix[] TurretWorld = new Matrix[2];

        public Vector3 Position;
        public Vector3 DesiredPosition;
        public Vector3 TurretPosition;

        public Vector3 Direction;
        public Vector3 TurretDirection;
        public Vector3 DesiredTurretDirection;
        public Vector3 DesiredDirection;
        public Vector3 Velocity;
        public Vector3 Up;
        public Vector3 Right;
        public float Scale;
        public bool UpdateOk;
        public bool Draw;
        public BoundingSphere PlayerDetectionBounds;
        public BoundingSphere ShipBounds;
        public BoundingSphere BigShipBounds;

        /// <summary>
        /// Probe points around the hull, recomputed every frame by UpdateShipPhysics from Position,
        /// Direction and Right. They are not scaled by the ship's size.
        /// </summary>
        public Vector3 ShipFront;
        public Vector3 ShipLeft;
        public Vector3 ShipRight;
        public Vector3 ShipFrontRight;
        public Vector3 ShipFrontLeft;
        public Vector3 ShipBack;


        public EnemyState State;
        public List<Vector3> Waypoints;
        public int currentWaypoint;

        public float Health;
        /// <summary>
        /// Added to Health each frame while Health is below MaxHealth. At the default of 0, ships
        /// never heal.
        /// </summary>
        public float HealthRegenAmount = 0;

        /// <summary>
        /// Frames left in the current timed state. UpdateState returns Evade, EvadeLeft, EvadeRight
        /// and Run to Attack once it drops below zero.
        /// </summary>
        public int EnemyStateCount = 0;

        public ShipType Type;
        public WeaponType Weapon;

        public float ShipSpeed;
        public float MaxSpeed;
        public float waterHeight;

        public bool dead = false;
        public bool Damaged = false;
        Random Rand;

        public float turnSpeed;

        public float SecondaryWeaponTurretOffset = 0;
        public bool ShowMissile = true;

        /// <summary>
        /// fireCount and fireCount2 count down each frame in Attack and in the evade states.
        /// Initialize loads fireCount from fireCountValue, and loads fireCount2 from
        /// fireCountValue2 only for Deployer and Frigate.
        /// </summary>
        public int fireCount;
        public int fireCountValue;
        public int fireCount2;
        public int fireCountValue2;

        public int flashCount = 0;
        public int InLandCount = 0;
        /// <summary>
        /// Depth below waterHeight that the sinking hull must pass before dead is set.
        /// </summary>
        float DeadHeight = 0;
        public bool PlayDeadSounds = false;
        public bool PlayedDeadSounds = false;
        public bool Sinking = false;
        public float MaxHealth;
        /// <summary>
        /// UpdateCollision consumes only front, left, right, frontLeft, frontRight and back. A
        /// general value stays set there, so colliding frames keep being counted.
        /// </summary>
        public CollisionType Collision = CollisionType.none;

        public QuestName QName;
        public int Difficulty;
        public PublicName publicName;
        public EnemyShip(Vector3 Pos, ShipType type, WeaponType weapon, float WaterHeight, QuestName QName, int Difficulty)
        {
            this.QName = QName;
            Initialize(Pos, type, weapon, WaterHeight, Difficulty);
        }
        public EnemyShip(Vector3 Pos, ShipType type, WeaponType weapon, float WaterHeight, int Difficulty)
        {
            this.QName = QuestName.None;
            Initialize(Pos, type, weapon, WaterHeight, Difficulty);
        }

        /// <summary>
        /// The behaviour step runs before health and physics, so a new DesiredDirection or speed
        /// takes effect in the same frame. UpdateCollision runs last so that its push overrides the
        /// position the physics step just produced.
        /// </summary>
        public void Update(ref PlayerShip Player)

        {
            switch (State)
            {
                case EnemyState.Waypoint:
                    UpdateWaypoint(ref Player);
                    break;
                case EnemyState.Attack:
                    UpdateAttack(ref Player);
                    break;
                case EnemyState.Evade:
                case EnemyState.EvadeLeft:
                case EnemyState.EvadeRight:
                    UpdateEvade(ref Player);
                    break;
                case EnemyState.Run:
                    UpdateRun(ref Player);
                    break;
            }

            UpdateShipHealth();
            UpdateShipPhysics();
            UpdateCollision(ref Player);
        }

        /// <summary>
        /// Chases the player, occasionally breaks into an evade, and hands over to Run when badly
        /// damaged and close.
        /// </summary>
        void UpdateAttack(ref PlayerShip Play)
        {
            fireCount--;
            fireCount2--;
            Vector3.Subtract(ref Play.Position, ref Position, out DesiredDirection);

            // The target is the player's position moved back along the player's heading by twice
            // its thrust. With thrust 0 the ship aims straight at the player.
            DesiredDirection -= Play.Direction * Play.thrust * 2;
            DesiredDirection.Normalize();
            // Next(70) returns 0 to 69, so each frame has a 1 in 70 chance of starting an evade.
            if (Rand.Next(70) == 10)
            {
                ChangeState(EnemyState.Evade);
            }
            // A ship flees only when it is at or below a quarter of MaxHealth and within 20 units.
            // A Deployer with 300 MaxHealth qualifies at 75 or less.
            if (Health <= (MaxHealth / 4))
            {
                if (Vector3.Distance(Position, Play.Position) < 20)
                {
                    ChangeState(EnemyState.Run);
                }
            }
            // Speed recovers by 0.0005 per frame after braking or collisions. Because the test
            // comes before the add, speed can end up as much as 0.0005 above MaxSpeed.
            if (ShipSpeed < MaxSpeed)
            {
                ShipSpeed += 0.0005f;
            }

            UpdateTurret(ref Play);
        }

        /// <summary>
        /// Keeps the heading that Evade picked; it only restores speed, tracks the turret and runs
        /// the state timer.
        /// </summary>
        void UpdateEvade(ref PlayerShip Play)
        {
            fireCount--;
            fireCount2--;
            if (ShipSpeed < MaxSpeed)
            {
                ShipSpeed += 0.0005f;
            }
            UpdateTurret(ref Play);
            UpdateState();
        }

        /// <summary>
        /// Only Deployer, Frigate and Boss have a turret. Other types leave TurretDirection
        /// untouched.
        /// </summary>
        void UpdateTurret(ref PlayerShip Play)
        {
            switch (Type)
            {
                case ShipType.Deployer:
                case ShipType.Frigate:
                case ShipType.Boss:
                    Vector3.Subtract(ref Play.Position, ref Position, out DesiredTurretDirection);
                    DesiredTurretDirection -= Play.Direction * Play.thrust * 2;
                    DesiredTurretDirection.Normalize();

                    // The turret covers 30% of the remaining angle each frame, so it swings far
                    // faster than the hull, whose turnSpeed is 0.006 to 0.01 for these types.
                    TurretDirection = Vector3.Lerp(TurretDirection, DesiredTurretDirection, 0.3f);
                    break;
            }
        }

        /// <summary>
        /// Flees straight away from the player at full speed. It returns to Attack once more than
        /// 20 units away, or when the timer drawn by ChangeState runs out.
        /// </summary>
        void UpdateRun(ref PlayerShip Play)
        {
            Vector3 awayFromPlayer = Position - Play.Position;
            awayFromPlayer.Normalize();
            DesiredDirection = awayFromPlayer;
            ShipSpeed = MaxSpeed;
            if (Vector3.Distance(Position, Play.Position) > 20)
            {
                ChangeState(EnemyState.Attack);
            }
            UpdateState();
        }

        /// <summary>
        /// Collision is set outside this class and cleared here once it has been handled.
        /// InLandCount counts consecutive colliding frames. After more than 2 such frames the ship
        /// jumps 5 units directly away from the player and faces that way; after more than 4 it is
        /// killed.
        /// </summary>
        void UpdateCollision(ref PlayerShip Play)
        {
            if (Collision != CollisionType.none)
            {
                InLandCount++;
                Vector3 awayFromPlayer;

                if (InLandCount > 2 && InLandCount <= 4)
                {
                    awayFromPlayer = Vector3.Subtract(Position, Play.Position);
                    awayFromPlayer.Normalize();
                    Position += (awayFromPlayer * 5f);
                    DesiredPosition = Position;
                    DesiredDirection = awayFromPlayer;
                    Direction = DesiredDirection;
                }
                else if (InLandCount > 4)
                {
                    Health = -1;
                }
                // Each colliding frame also sheds 10% of speed.
                ShipSpeed *= 0.9f;
                // The push grows with top speed: a cannon Hornet at Difficulty 0 is moved 0.14 +
                // 0.045 * 5 = 0.365 units.
                float pushDistance = 0.14f + MaxSpeed*5f;                
                // Each handled case moves DesiredPosition along the heading or the Right axis and
                // clears Collision. General is not handled and stays set unless cleared elsewhere,
                // so InLandCount keeps rising and the ship is killed on its fifth consecutive
                // frame.
                switch (Collision)
                {
                    case CollisionType.front:
                        DesiredPosition += (Direction * pushDistance);
                        Collision = CollisionType.none;
                        break;
                    case CollisionType.left:
                        DesiredPosition -= (Right * pushDistance);
                        Collision = CollisionType.none;
                        break;
                    case CollisionType.right:
                        DesiredPosition += (Right * pushDistance);
                        Collision = CollisionType.none;
                        break;  
                    case CollisionType.frontLeft:
                        DesiredPosition += ((Direction - Right) * pushDistance);
                        Collision = CollisionType.none;
                        break;
                    case CollisionType.frontRight:
                        DesiredPosition += ((Direction + Right) * pushDistance);
                        Collision = CollisionType.none;
                        break;
                    case CollisionType.back:
                       DesiredPosition -= (Direction * pushDistance);
                        Collision = CollisionType.none;
                        break;
                }
                // Position is set outright rather than eased, so the push shows at once.
                Position = DesiredPosition;
            }
            else
            {
                // Any frame without a collision resets the counter, so only consecutive collisions
                // lead to the jump or the kill.
                InLandCount = 0;
            }
        }

        /// <summary>
        /// Patrols Waypoints in a loop and switches to Attack when the player comes within 20
        /// units.
        /// </summary>
        void UpdateWaypoint(ref PlayerShip Play)
        {
            if (Waypoints.Count > 0)
            {
                // A waypoint counts as reached within 5 units. The heading is recomputed only on
                // arrival, so between waypoints the ship keeps the last heading it was given.
                BoundingSphere WayPointBounds = new BoundingSphere(Waypoints[currentWaypoint], 5);
                if (WayPointBounds.Contains(Position) == ContainmentType.Contains)
                {
                    if (currentWaypoint < Waypoints.Count - 1)
                    {
                        currentWaypoint++;
                    }
                    else
                    {
                        // After the last waypoint the route starts over from the first.
                        currentWaypoint = 0;
                    }
                    Vector3 toWaypoint = Waypoints[currentWaypoint] - Position;
                    toWaypoint.Normalize();
                    DesiredDirection = toWaypoint;
                    ShipSpeed = MaxSpeed;
                }
            }
            else
            {
                // With no waypoints the ship holds still until the player comes near.
                ShipSpeed = 0;
            }
            PlayerDetectionBounds = new BoundingSphere(Position, 20);
            if (PlayerDetectionBounds.Contains(Play.Position) == ContainmentType.Contains)
            {
                // State is assigned directly rather than through ChangeState, so EnemyStateCount
                // is not redrawn.
                State = EnemyState.Attack;
            }
        }
        /// <summary>
        /// Called only from the evade and run steps; Attack and Waypoint are not timed.
        /// </summary>
        void UpdateState()
        {
            EnemyStateCount--;
            if (EnemyStateCount < 0)
            {
                switch (State)
                {
                    case EnemyState.Evade:
                    case EnemyState.EvadeLeft:
                    case EnemyState.EvadeRight:
                    case EnemyState.Run:
                        ChangeState(EnemyState.Attack);
                        break;
                }
            }
        }

        /// <summary>
        /// ChangeState(Waypoint) does nothing. The evade cases act only when the ship is not
        /// already in that exact state, so a repeated request neither picks a new heading nor
        /// restarts the timer. Attack and Run always draw a new timer of 0 to 499 frames.
        /// </summary>
        public void ChangeState(EnemyState inState)
        {
            switch (inState)
            {
                case EnemyState.Evade:
                    if (State != EnemyState.Evade)
                    {
                        int sign = 1;
                        // Next(0, 2) returns 0 or 1, so each side has an even chance.
                        if (Rand.Next(0, 2) == 1)
                        {
                            sign = -1;
                        }
                        Evade(sign);
                        State = inState;
                    }
                    break;
                case EnemyState.EvadeLeft:
                    if (State != EnemyState.EvadeLeft)
                    {
                        Evade(1);
                        State = inState;
                    }
                    break;
                case EnemyState.EvadeRight:
                    if (State != EnemyState.EvadeRight)
                    {
                        Evade(-1);
                        State = inState;
                    }
                    break;
                case EnemyState.Attack:
                    State = inState;
                    EnemyStateCount = Rand.Next(0, 500);
                    break;
                case EnemyState.Run:
                    State = inState;
                    EnemyStateCount = Rand.Next(0, 500);
                    break;
            }
        }

        /// <summary>
        /// Swings DesiredDirection by adding a random 0 to 1, times sign, to both X and Z. From a
        /// heading of (0, 0, -1), with sign 1 and draws of 0.5 and 0.5, this gives (0.5, 0, -0.5),
        /// normalised to about (0.71, 0, -0.71): a 45 degree swing. The evade lasts 0 to 149
        /// frames.
        /// </summary>
        void Evade(int sign)
        {
            DesiredDirection.X += (float)(sign * Rand.NextDouble());
            DesiredDirection.Z += (float)(sign * Rand.NextDouble());
            DesiredDirection.Normalize();
            EnemyStateCount = Rand.Next(0, 150);
        }
        /// <summary>
        /// Makes the ship back off from a given point. It stops, faces directly away at once
        /// instead of turning gradually, and stays in Evade for 50 to 199 frames while UpdateEvade
        /// brings its speed back.
        /// </summary>
        public void Evade(ref Vector3 inPosition)
        {
            ShipSpeed = 0;
            State = EnemyState.Evade;
            DesiredDirection = Vector3.Subtract(Position, inPosition);
            DesiredDirection.Normalize();
            Direction = DesiredDirection;
            EnemyStateCount = Rand.Next(50, 200);
        }

        void UpdateShipHealth()
        {
            // A sunk hull drops 0.01 per frame. A grunt reaches DeadHeight, 0.1 below the water,
            // after about 10 frames, and the Boss reaches 3.0 below after about 300. Only then is
            // dead set.
            if (Health <= 0)
            {
                Sinking = true;
                // Sinking works on DesiredPosition, which UpdateShipPhysics stops holding at the
                // water once Health is at or below zero.
                DesiredPosition.Y -= 0.01f;
                PlayDeadSounds = true;
                if (DesiredPosition.Y < waterHeight + DeadHeight)
                {
                    dead = true;
                }
            }

            // Regeneration also runs while Health is at or below zero. With HealthRegenAmount 0 it
            // has no effect.
            if (Health < MaxHealth)
            {
                Health += HealthRegenAmount;
            }
        }

        /// <summary>
        /// Roll angle in radians for the small ships. UpdateShipPhysics eases it toward the
        /// requested tilt and applies it around the model's Z axis.
        /// </summary>
        float TiltAngle;

        /// <summary>
        /// Places the bounds and probe points, steers, moves and builds the world matrices. It
        /// relies on Right from the previous frame, because Right is recomputed only near the end.
        /// </summary>
        void UpdateShipPhysics()
        {
            float Radius = 1f;
            Vector3 offset = Vector3.Zero;

            // Pirate and the ship type match neither case, so their bounds and probes keep their
            // last values and TiltAngle is unchanged.
            switch (Type)
            {
                case ShipType.BattleGrunt:
                case ShipType.Grunt:

                    ShipBounds.Center = Position;
                    BigShipBounds.Center = Position;
                    // Side probes sit 1 unit to either side of the centre; the front corners sit 1
                    // unit ahead and 1 to the side.
                    offset = Vector3.Multiply(Right, Radius);
                    ShipLeft = Vector3.Subtract(Position, offset);
                    ShipRight = Vector3.Add(Position, offset);
                    ShipFrontRight = Vector3.Add(Vector3.Add(Position, Direction), offset);
                    ShipFrontLeft = Vector3.Subtract(Vector3.Add(Position, Direction), offset);

                    // offset is twice the heading, so the small ships probe 4 units ahead and 2
                    // behind, while the large ships below probe 2 each way.
                    offset = Vector3.Multiply(Vector3.Multiply(Direction, 2), Radius);
                    ShipFront = Vector3.Add(Position, offset * 2);
                    ShipBack = Vector3.Subtract(Position, offset);

                    // Tilt towards the turn between the current and the desired heading,
                    // braking on sharp turns.
                    float directionAngle = (float)Math.Atan2(Direction.X, -Direction.Z);
                    // Headings are measured with atan2(X, -Z), so facing (0, 0, -1) is 0 and
                    // facing (1, 0, 0) is about 1.571. WrapAngle keeps the difference within -pi
                    // to pi, so a turn from 170 to -170 degrees counts as 20 degrees, not 340. A
                    // turn from (0, 0, -1) to (1, 0, 0) requests 1.571 rad, which brakes, is
                    // clamped to 0.6, and first moves TiltAngle to 0.03.
                    float requestedTilt = MathHelper.WrapAngle((float)Math.Atan2(DesiredDirection.X, -DesiredDirection.Z) - directionAngle);

                    // A turn of more than 0.8 rad sheds 3% of speed per frame and sets Braking.
                    // The tilt itself is limited to 0.6 rad.
                    if (Math.Abs(requestedTilt) > 0.8f)
                    {
                        Braking = true;
                        ShipSpeed *= 0.97f;
                    }
                    else
                    {
                        Braking = false;
                    }


                    requestedTilt = MathHelper.Clamp(requestedTilt, -0.6f, 0.6f);

                    // Gradually move the tilt angle towards the requested tilt amount,
                    // which was specified in radians.
                    TiltAngle = MathHelper.Lerp(
                                           TiltAngle,
                                           requestedTilt,
                                            0.05f);

                    break;
                case ShipType.Deployer:
                case ShipType.Frigate:
                case ShipType.Boss:
                    ShipBounds.Center = Position;
                    BigShipBounds.Center = Position;
                    offset = Vector3.Multiply(Right, Radius);
                    ShipLeft = Vector3.Subtract(Position, offset);
                    ShipRight = Vector3.Add(Position, offset);
                    ShipFrontRight = Vector3.Add(Vector3.Add(Position, Direction), offset);
                    ShipFrontLeft = Vector3.Subtract(Vector3.Add(Position, Direction), offset);

                    offset = Vector3.Multiply(Vector3.Multiply(Direction, 2), Radius);
                    ShipFront = Vector3.Add(Position, offset);
                    ShipBack = Vector3.Subtract(Position, offset);

                    // Large ships never tilt, and only they count SpawnCount down.
                    TiltAngle = 0;
                    SpawnCount--;
                    break;
            }


            // Direction eases toward DesiredDirection by turnSpeed each frame. Mid-turn the lerped
            // vector is shorter than 1 and is only normalised later, so the move below is slightly
            // shorter: halfway from (0, 0, -1) to (1, 0, 0) the length is about 0.71.
            Vector3.Lerp(ref Direction, ref DesiredDirection, turnSpeed, out Direction);
            // Flattening keeps heading and movement horizontal. Height is handled separately,
            // through DesiredPosition.Y.
            Direction.Y = 0;
            // Evading ships move at three times ShipSpeed and others at twice: 0.135 against 0.09
            // units per frame for a cannon Hornet at Difficulty 0.
            if (State == EnemyState.Evade)
            {
                DesiredPosition += (Direction * ShipSpeed * 3);
            }
            else
            {
                DesiredPosition += (Direction * ShipSpeed * 2);
            }

            // Position covers 30% of the gap to DesiredPosition each frame, smoothing travel as
            // well as the sinking.
            Vector3.Lerp(ref Position, ref DesiredPosition, 0.3f, out Position);

            // While alive, a ship above the water is pulled down 0.05 per frame, and one at or
            // below it is held at waterHeight. Dead ships skip this so they can sink.
            if (Health > 0)
            {
                if (Position.Y > waterHeight)
                {
                    DesiredPosition.Y -= 0.05f;
                }
                else
                {
                    DesiredPosition.Y = waterHeight;
                }
            }

            // Normalised here so that CreateWorld and the Right cross product get a unit heading.
            Direction.Normalize();
            World[MatrixIndex] = Matrix.CreateScale(Scale) * Matrix.CreateWorld(Position, Direction, Vector3.Up);
            Up = Vector3.Up;
            // Direction × Up gives the starboard axis, for example (1, 0, 0) when facing (0, 0,
            // -1). UpdateCollision and the next frame's probe points use it.
            Vector3.Cross(ref Direction, ref Up, out Right);
            // The roll is multiplied in first, so it turns the model about its own long axis
            // before scaling and placement.
            World[MatrixIndex] = Matrix.CreateRotationZ(-TiltAngle) * World[MatrixIndex];
            switch (Type)
            {

                case ShipType.Deployer:
                case ShipType.Frigate:
                case ShipType.Boss:
                    TurretPosition = Position;
                    // The turret sits 1.25 units ahead of the centre regardless of Scale, and it
                    // takes no tilt.
                    TurretPosition += Vector3.Multiply(Direction, 1.25f);
                    TurretWorld[MatrixIndex] = Matrix.CreateScale(Scale) * Matrix.CreateWorld(TurretPosition, TurretDirection, Vector3.Up);
                    break;
            }
        }
    }
}
