/*
 * Builds an enemy ship and a player ship directly and steps the enemy's Update by hand, passing
 * the player by reference each time. The tests cover its states: attacking, running when badly
 * hurt and close, evading a threat, following waypoints, and waiting. They also cover pushing back
 * after collisions and sinking to its dead height. Ship seeds the ship's private random generator
 * so that its random choices repeat on every run.
 */
using System;
using System.Reflection;
using GT2FlightSim;
using Microsoft.Xna.Framework;
using NashRevenge;
using Xunit;

namespace NashRevenge.Tests
{
    public class EnemyShipTests
    {
        static EnemyShip Ship(Vector3 pos, EnemyShip.ShipType type = EnemyShip.ShipType.Grunt, int seed = 2)
        {
            var ship = new EnemyShip(pos, type, EnemyShip.WeaponType.Cannon, 0f, 0);
            // The ship's random evades are seeded so that each run takes the same path.
            typeof(EnemyShip).GetField("Rand", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ship, new Random(seed));
            return ship;
        }

        static PlayerShip Player(Vector3 pos)
        {
            var player = new PlayerShip(PlayerIndex.One, 0, 0f);
            player.Position = pos;
            return player;
        }

        [Fact]
        public void AttackingShipTurnsAndClosesOnThePlayer()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(30, 0, 0));
            float start = Vector3.Distance(ship.Position, player.Position);
            // The loop stops early if the ship leaves Attack, and the next assert then fails
            // rather than measuring a different state.
            for (int i = 0; i < 60 && ship.State == EnemyShip.EnemyState.Attack; i++)
                ship.Update(ref player);

            Assert.Equal(EnemyShip.EnemyState.Attack, ship.State);
            // The player is along +X, so after up to 60 updates the ship must point almost
            // straight at it and be closer than at the start.
            Assert.True(ship.Direction.X > 0.9f);
            Assert.True(Vector3.Distance(ship.Position, player.Position) < start);
        }

        [Fact]
        public void BadlyDamagedShipRunsFromANearPlayerAndAttacksAgainWhenFar()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(10, 0, 0));
            // A quarter of full health with the player 10 units away puts the ship into Run on the
            // first update.
            ship.Health = ship.MaxHealth / 4;
            ship.Update(ref player);
            Assert.Equal(EnemyShip.EnemyState.Run, ship.State);

            ship.Update(ref player);
            // On the next update the ship wants to head along -X, directly away from the player at
            // +X.
            Assert.True(ship.DesiredDirection.X < -0.99f);

            // With the player 100 units away the ship goes back to attacking.
            player.Position = new Vector3(100, 0, 0);
            ship.Update(ref player);
            Assert.Equal(EnemyShip.EnemyState.Attack, ship.State);
        }

        [Fact]
        public void EvadeTurnsAwayAndTimesOutBackToAttack()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(0, 0, -50));
            Vector3 threat = new Vector3(5, 0, 0);
            // Evade acts at once: a threat at +X turns the ship to face -X and stops it.
            ship.Evade(ref threat);
            Assert.Equal(EnemyShip.EnemyState.Evade, ship.State);
            Assert.Equal(-Vector3.UnitX, ship.Direction);
            Assert.Equal(0f, ship.ShipSpeed);

            int frames = 0;
            // Updates are capped at 300, and the evade must time out back to Attack after 50 to
            // 201 of them.
            while (ship.State == EnemyShip.EnemyState.Evade && frames < 300)
            {
                ship.Update(ref player);
                frames++;
            }
            Assert.Equal(EnemyShip.EnemyState.Attack, ship.State);
            Assert.InRange(frames, 50, 201);
        }

        [Fact]
        public void WaypointRouteLoopsAndAttacksWhenThePlayerComesNear()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(500, 0, 500));
            ship.State = EnemyShip.EnemyState.Waypoint;
            ship.Waypoints.Add(new Vector3(0, 0, -40));
            ship.Waypoints.Add(new Vector3(1, 0, 0));
            // Starting at index 1, the last of two waypoints, where the ship already is, the
            // update wraps the index to 0 and aims at (0, 0, -40), straight along -Z.
            ship.currentWaypoint = 1;

            ship.Update(ref player);
            Assert.Equal(0, ship.currentWaypoint);
            Assert.Equal(-Vector3.UnitZ, ship.DesiredDirection);
            Assert.True(ship.ShipSpeed > 0);

            // The player coming within 10 units breaks off the route for an attack.
            player.Position = new Vector3(10, 0, 0);
            ship.Update(ref player);
            Assert.Equal(EnemyShip.EnemyState.Attack, ship.State);
        }

        [Fact]
        public void ShipWithoutWaypointsWaitsForThePlayer()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(100, 0, 0));
            ship.State = EnemyShip.EnemyState.Waypoint;
            // With an empty route and the player 100 units away, the ship stays in Waypoint and
            // does not move.
            ship.Update(ref player);
            Assert.Equal(EnemyShip.EnemyState.Waypoint, ship.State);
            Assert.Equal(0f, ship.ShipSpeed);
        }

        [Fact]
        public void CollisionPushesTheShipBackAndAShipStuckInLandJumpsAwayFromThePlayer()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(0, 0, 50));
            ship.State = EnemyShip.EnemyState.Waypoint;
            // One front collision is cleared on the next update, counts 1 in InLandCount and moves
            // the ship back to negative Z.
            ship.Collision = EnemyShip.CollisionType.front;
            ship.Update(ref player);
            Assert.Equal(EnemyShip.CollisionType.none, ship.Collision);
            Assert.Equal(1, ship.InLandCount);
            Assert.True(ship.Position.Z < 0);

            // Two more collisions bring the count to 3, and the ship is then moved beyond z = -5
            // and turned to face -Z, away from the player at +Z.
            ship.Collision = EnemyShip.CollisionType.left;
            ship.Update(ref player);
            ship.Collision = EnemyShip.CollisionType.left;
            ship.Update(ref player);
            Assert.Equal(3, ship.InLandCount);
            Assert.True(ship.Position.Z < -5);
            Assert.True(ship.Direction.Z < -0.9f);

            // An update with no collision resets the count to 0.
            ship.Update(ref player);
            Assert.Equal(0, ship.InLandCount);
        }

        [Fact]
        public void SunkShipSinksUntilItsDeadHeight()
        {
            var ship = Ship(Vector3.Zero);
            var player = Player(new Vector3(0, 0, 100));
            // At zero health the first update starts the sinking and its sounds, but the ship is
            // not yet dead.
            ship.Health = 0;
            ship.Update(ref player);
            Assert.True(ship.Sinking);
            Assert.True(ship.PlayDeadSounds);
            Assert.False(ship.dead);

            // Twelve more updates take it below the water line to dead.
            for (int i = 0; i < 12; i++)
                ship.Update(ref player);
            Assert.True(ship.dead);
            Assert.True(ship.Position.Y < 0);
        }

        [Fact]
        public void ShipsRideAndSinkAtTheWaterHeightTheyAreBuiltFor()
        {
            var player = Player(new Vector3(0, 2, 100));
            // Both constructors get 2f and the ship is placed at height 2, so each must stay level
            // between 1.9 and 2.1 while sailing. After sinking for 13 updates it must be dead
            // between 1.5 and 2, relative to that height rather than to 0.
            foreach (var ship in new[] {
                new EnemyShip(new Vector3(0, 2, 0), EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 2f, 0),
                new EnemyShip(new Vector3(0, 2, 0), EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 2f, EnemyShip.QuestName.W1PirateRaid, 0) })
            {
                ship.State = EnemyShip.EnemyState.Waypoint;
                for (int i = 0; i < 30; i++)
                    ship.Update(ref player);
                Assert.InRange(ship.Position.Y, 1.9f, 2.1f);
                Assert.Equal(0f, ship.Direction.Y, 3);

                ship.Health = 0;
                for (int i = 0; i < 13; i++)
                    ship.Update(ref player);
                Assert.True(ship.dead);
                Assert.InRange(ship.Position.Y, 1.5f, 2f);
            }
        }
    }
}
