/*
 * Builds weapons and ships directly, without running the game, and steps their Update by hand to
 * check guidance and sailing rules. Missile picks one of two GuidedWeapon constructors. With a
 * target it uses the locked form, aimed at that enemy ship. Without one it uses the form that
 * takes a friendly flag and aims at the player ship. Each test then counts updates, so the numbers
 * asserted are per-update distances and limits.
 */
using GT2FlightSim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace NashRevenge.Tests
{
    /// <summary>The rules that the weapons and the ships in play rest on, without the game around them.</summary>
    public class CombatRulesTests
    {
        static Game1.GuidedWeapon Missile(Vector3 from, Vector3 heading, EnemyShip target, PlayerShip player, bool friendly)
        {
            // Both constructors take the model by reference, so a local is needed even though no
            // model is loaded here.
            Model model = null;
            var stats = new Game1.Weapon(25, 0.25f, 120, 0.3f);
            return target != null
                ? new Game1.GuidedWeapon(from, heading, Game1.GuidedWeapon.WeaponType.missile, target, player, ref model, true, 0, stats)
                : new Game1.GuidedWeapon(from, heading, Game1.GuidedWeapon.WeaponType.missile, ref model, friendly, -1, player, stats);
        }

        [Fact]
        public void LockedMissileClimbsOffTheBoatThenHomesOntoItsTarget()
        {
            var player = new PlayerShip(PlayerIndex.One, 0, 0f);
            var target = new EnemyShip(new Vector3(0, 0, -20), EnemyShip.ShipType.BattleGrunt, EnemyShip.WeaponType.Cannon, 0f, 0);
            // The missile is fired sideways along +X while the target sits 20 units away along -Z,
            // so homing has to turn it.
            var missile = Missile(Vector3.Zero, Vector3.Right, target, player, true);
            Vector3 noFlare = Vector3.Zero;

            missile.Update(false, ref noFlare);
            // After one update the missile already points upward, climbing off the boat before it
            // turns on the target.
            Assert.True(missile.Direction.Y > 0.4f);

            bool hit = false;
            // Up to 300 updates are allowed for the missile to end inside the target's bounds.
            for (int i = 0; i < 300 && !hit; i++)
            {
                missile.Update(false, ref noFlare);
                hit = target.ShipBounds.Contains(missile.Position) == ContainmentType.Contains;
            }
            Assert.True(hit);
        }

        [Fact]
        public void EnemyMissileHomesOnThePlayerAndTurnsToAFlareInTheAir()
        {
            var player = new PlayerShip(PlayerIndex.One, 0, 0f);
            player.Position = new Vector3(0, 0, -30);
            // The flare is 30 units off to the side and 5 up, well away from the player 30 units
            // ahead.
            Vector3 flare = new Vector3(30, 5, 0);

            var missile = Missile(Vector3.Zero, Vector3.Forward, null, player, false);
            // With the flag false each update, the missile ignores the flare and ends within 25
            // units of the player after 40 updates.
            for (int i = 0; i < 40; i++)
                missile.Update(false, ref flare);
            Assert.True(Vector3.Distance(missile.Position, player.Position) < 25);

            var decoyed = Missile(Vector3.Zero, Vector3.Forward, null, player, false);
            // The same launch with the flag true ends near the flare and more than 30 units from
            // the player, so the flag alone turns it aside.
            for (int i = 0; i < 40; i++)
                decoyed.Update(true, ref flare);
            Assert.True(Vector3.Distance(decoyed.Position, flare) < 25);
            Assert.True(Vector3.Distance(decoyed.Position, player.Position) > 30);
        }

        [Fact]
        public void EnemyTorpedoThatDoesNotHomeKeepsItsHeading()
        {
            var player = new PlayerShip(PlayerIndex.One, 0, 0f);
            Model model = null;
            var torpedo = new Game1.GuidedWeapon(Vector3.Zero, Vector3.Forward, Game1.GuidedWeapon.WeaponType.torpedoUpgraded,
                ref model, false, -1, player, new Game1.Weapon(50, 0.25f, 200, 0.035f));
            Vector3 noFlare = Vector3.Zero;

            // Ten updates end at z = -2.5, 0.25 units per update straight along Forward (-Z), with
            // no drift in X toward the player at the origin.
            for (int i = 0; i < 10; i++)
                torpedo.Update(false, ref noFlare);
            Assert.Equal(-2.5f, torpedo.Position.Z, 3);
            Assert.Equal(0f, torpedo.Position.X, 3);
        }

        [Fact]
        public void FriendlyShipSailsItsWaypointsInALoopAndSinksWhenSunk()
        {
            var ship = new Game1.FriendlyShip(Vector3.Zero, Game1.FriendlyShip.ShipType.Sailboat);
            Vector3 first = new Vector3(0, 0, -10), second = new Vector3(10, 0, -10);
            ship.Waypoints.Add(first);
            ship.Waypoints.Add(second);

            // The distance to the first waypoint is only tracked once the ship has been within 1.7
            // of the second, so a close pass there proves it went back to the start of the list.
            float nearestSecond = float.MaxValue, nearestFirstAfter = float.MaxValue;
            for (int i = 0; i < 6000; i++)
            {
                ship.Update();
                nearestSecond = System.Math.Min(nearestSecond, Vector3.Distance(ship.Position, second));
                if (nearestSecond < 1.7f)
                    nearestFirstAfter = System.Math.Min(nearestFirstAfter, Vector3.Distance(ship.Position, first));
            }
            Assert.True(nearestSecond < 1.7f);
            Assert.True(nearestFirstAfter < 1.7f);

            // Negative health is enough to sink the ship, and two updates clear its route and
            // lower it below its floating height.
            ship.Health = -1;
            Vector3 afloat = ship.Position;
            ship.Update();
            ship.Update();
            Assert.Empty(ship.Waypoints);
            Assert.True(ship.Position.Y < afloat.Y);
        }
    }
}
