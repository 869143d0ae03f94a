/*
 * Holds the full state of one player's boat and advances its per-frame movement, heat and
 * collision bookkeeping. The constructor stores the water height and player numbering, then calls
 * Reset, which puts the ship at a fixed start point on the water and restores health, heat and
 * bounds. UpdatePlayerShip runs once per call: it eases Position toward DesiredPosition, cools
 * both heat meters, turns a pending Collision into a small push of DesiredPosition, counts weapon
 * timers down, and rebuilds the probe points and bounding spheres around the new Position.
 * Direction and Right are read but not written here, so callers must keep them current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NashRevenge {
  public class PlayerShip {
    public Vector3 Position = Vector3.One;

    public Vector3 DesiredPosition;

    public Quaternion Rotation;
    /// <summary>
    /// Sideways vector paired with Direction; it offsets the left, right and diagonal probes and
    /// drives the sideways collision pushes.
    /// </summary>
    public Vector3 Right = Vector3.One;

    /// <summary>
    /// The constructor sets only element 0 to identity.
    /// </summary>
    public Matrix[] World = new Matrix[2];
    public Vector3 CannonDirection = Vector3.One;
    public Quaternion CannonRotation;
    public float rollAngle = 0;
    public float BackflipTurnAngle = 0;

    public bool BackflipTwist = false;

    public int BoostCount;

    public bool Backflip = false;

    public float BackflipAngle = 0;

    public bool RollingLeft = false;

    public bool RollingRight = false;

    public bool bobUp = false;

    /// <summary>
    /// Forward vector used for the front, back and diagonal probes and for front and back collision
    /// pushes; this class does not update it.
    /// </summary>
    public Vector3 Direction = Vector3.One;

    public Quaternion DesiredCannonRotation;

    public Quaternion DesiredCannonTargetRotation;

    public Vector3 TargetDirection;

    public bool OverHeated;

    public Quaternion DesiredRotation;

    public BoundingSphere DodgeBounds;

    public BoundingSphere CombatBounds;

    public BoundingSphere ShipBounds;

    public Vector3 ShipFront;

    public Vector3 ShipLeft;

    public Vector3 ShipRight;

    public Vector3 ShipFrontRight;

    public Vector3 ShipFrontLeft;

    public Vector3 ShipBack;

    public Color EngineColor;

    public int ButtonCount = 0;

    public Matrix TurretWorld = Matrix.Identity;

    public Matrix TurretWorld2 = Matrix.Identity;

    public int SecondaryWeaponIndex = 0;

    public int PrimaryWeaponIndex = 0;

    public float turnRotation;

    public GamePadState currentState;

    public GamePadState lastState;

    public GamePadState currentState2;

    public GamePadState lastState2;

    public int flameCount = 0;

    public int BorderLives = 0;

    public int Money = 0;

    public int PiratesKilled = 0;

    public int MoneyCollected = 0;

    public int QuestsCompleted = 0;

    public int DamageTaken = 0;

    public int DamageGiven = 0;

    public int BoostCountValue = 120;

    public float SpeedFactor = 0.65f;

    public int OverHeatValue = 250;

    public int HealthRechargeCount = 60;

    public float MaxHealth = 100;

    /// <summary>
    /// Primary weapon heat, cooled by one per update while under 100; reaching 100 locks the weapon
    /// through PrimaryWeaponOverHeated.
    /// </summary>
    public float PrimaryWeaponOverHeatValue = 0;

    public bool PrimaryWeaponOverHeated = false;

    public int PrimaryWeaponCountValue = 10;

    public PlayerIndex playerIndex;

    public float desiredSideWaysRotation;

    public float boost;

    public float Speed;

    public float SideWaysRotation;

    public float health;

    public Weapon PrimaryWeapon;

    public int PrimaryWeaponCount;

    public float SecondaryWeaponCount;

    public Weapon SecondaryWeapon;

    public float OverHeat;

    public float BoostVal;

    public float leftRightRot;

    public float updown;

    public float CannonTurretRotateAngle;

    public float CannonTurretDesiredRotateAngle;

    public Vector3 CannonDrawRotation;

    public float sideWayRotation;

    public List<Weapon> EnabledSecondaryWeapons;

    public List<Weapon> EnabledPrimaryWeapons;

    public float MiniMapRotation;

    public enum CollisionType {
      front,
      left,
      right,
      back,
      frontRight,
      frontLeft,
      general,
      none
    }

    public enum Weapon {
      none,
      Mine,
      machineGun,
      machineGunFast,
      shotgun,
      missile2x,
      missile,
      torpedo,
      torpedoFast,
      grenade,
      clusterMissile,
      threeRoundBurst,
      bigCannon,
      diveMissiles,
      flameThrower,
      batteringRam
    }

    public bool braking;

    public float thrust;

    public float TurnDragFactor;

    public float acceleration;

    public float BoostAngle;

    public float DesiredBoostAngle;

    /// <summary>
    /// Set from outside when a contact is found; UpdatePlayerShip consumes a directional value
    /// once, pushing DesiredPosition away and setting it back to none.
    /// </summary>
    public CollisionType Collision = CollisionType.none;

    public int PlayerNumber;

    public Vector3 DrawPointLeft;

    public Vector3 DrawPointRight;

    public Vector3 DrawPointFront;

    public int DeadCount;

    public float waterheight;

    public int OverheatCount;

    /// <summary>
    /// waterheight must be stored before Reset, because Reset uses it as the start height.
    /// </summary>
    public PlayerShip(PlayerIndex Index, int Number, float water) {
      EnabledSecondaryWeapons = new List<Weapon>();
      EnabledPrimaryWeapons = new List<Weapon>();
      waterheight = water;
      PlayerNumber = Number;
      playerIndex = Index;
      World[0] = Matrix.Identity;
      Reset();
    }

    public PlayerShip(PlayerShip Player) {
    }

    /// <summary>
    /// Health restarts at MaxHealth - 20, so 80 with the default MaxHealth of 100. All three
    /// spheres are centred on Position with radii 1, 5 and 20.
    /// </summary>
    public void Reset() {
      DeadCount = 0;
      boost = 0.0f;
      BoostVal = 0.0003f;
      Position = new Vector3(256, waterheight, 250);
      DesiredPosition = Position;
      Rotation = Quaternion.Identity;
      SideWaysRotation = 0f;
      DesiredRotation = Quaternion.Identity;
      ShipBounds = new BoundingSphere(Position, 1.0f);
      DodgeBounds = new BoundingSphere(Position, 5.0f);
      CombatBounds = new BoundingSphere(Position, 20.0f);
      thrust = 0;
      health = MaxHealth - 20;
      acceleration = 0.0f;
      OverHeat = 0f;
      OverHeated = false;
    }

    public void UpdatePlayerShip() {
      // Moves a fifth of the remaining gap per call: with Position.X 0 and DesiredPosition.X 10, X
      // becomes 2, then 3.6, easing in without a snap.
      Vector3.Lerp(ref Position, ref DesiredPosition, 0.2f, out Position);
      // Cools by one per call, kept between 1 and OverHeatValue: 300 becomes 250, and 1 stays 1.
      OverHeat = Math.Min(Math.Max(1, OverHeat - 1), OverHeatValue);

      // At 100 the weapon locks. OverheatCount then runs from 100 down to -1, so the lock lasts
      // 101 calls. After that the value restarts at 99 and decays again.
      if (!PrimaryWeaponOverHeated) {
        if (PrimaryWeaponOverHeatValue < 100) {
          if (PrimaryWeaponOverHeatValue > 0) {
            PrimaryWeaponOverHeatValue--;
          }
        }
        else {
          PrimaryWeaponOverHeated = true;
          OverheatCount = 100;
        }
      }
      else {
        OverheatCount--;
        if (OverheatCount < 0) {
          PrimaryWeaponOverHeated = false;
          PrimaryWeaponOverHeatValue = 99;
        }
      }

      // Hysteresis: with OverHeatValue 250 the flag sets once OverHeat passes 249 and clears only
      // below 125, so it does not flicker at the limit.
      if (!OverHeated) {
        if (OverHeat > OverHeatValue - 1) {
          OverHeated = true;
        }
      }
      else {
        if (OverHeat < OverHeatValue * 0.5f) {
          OverHeated = false;
        }
      }

      // Any contact damps thrust by 10%. Only the six directional values push and clear; general
      // changes thrust alone.
      if (Collision != CollisionType.none) {
        thrust *= 0.9f;

        float pushDistance = 0.07f;


        if (Collision == CollisionType.front) {
          DesiredPosition -= Direction * pushDistance;
          Collision = CollisionType.none;
        }


        else if (Collision == CollisionType.left) {
          DesiredPosition += Right * pushDistance;
          Collision = CollisionType.none;
        }
        else if (Collision == CollisionType.right) {
          DesiredPosition -= Right * pushDistance;
          Collision = CollisionType.none;
        }
        else if (Collision == CollisionType.frontLeft) {
          // Subtracting Direction - Right moves the ship back and to the right, away from a
          // front-left hit; frontRight mirrors this to back and left.
          DesiredPosition -= (Direction - Right) * pushDistance;
          Collision = CollisionType.none;
        }
        else if (Collision == CollisionType.frontRight) {
          DesiredPosition -= (Direction + Right) * pushDistance;
          Collision = CollisionType.none;
        }
        else if (Collision == CollisionType.back) {
          DesiredPosition += Direction * pushDistance;
          Collision = CollisionType.none;
        }
      }

      // Both counters drop by one on every call with no lower bound.
      PrimaryWeaponCount--;
      SecondaryWeaponCount--;

      // Probes and spheres follow the eased Position, not DesiredPosition. With Position at the
      // origin, Direction (0,0,1) and Right (1,0,0): ShipLeft is (-1,0,0) and ShipFrontRight is
      // (1,0,1).
      ShipBounds.Center = Position;
      float length = 1.0f;
      Vector3 offset = Vector3.Multiply(Right, length);
      ShipLeft = Vector3.Subtract(Position, offset);
      ShipRight = Vector3.Add(Position, offset);
      ShipFrontRight = Vector3.Add(Vector3.Add(Position, Direction), offset);
      ShipFrontLeft = Vector3.Subtract(Vector3.Add(Position, Direction), offset);
      // offset is reused as twice Direction, so with the example above ShipFront is (0,0,2) and
      // ShipBack is (0,0,-2).
      offset = Vector3.Multiply(Vector3.Multiply(Direction, 2), length);
      ShipFront = Vector3.Add(Position, offset);
      ShipBack = Vector3.Subtract(Position, offset);


      DodgeBounds.Center = Position;
      CombatBounds.Center = Position;
    }
  }
}
