/*
 * Builds a PlayerShip on its own, without a running game. It checks what Reset and single
 * UpdatePlayerShip calls do to its public fields: respawn, roll heat, primary weapon heat and
 * collision push-back.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace NashRevenge.Tests
{
    public class PlayerShipTests
    {
        [Fact]
        public void ResetRespawnsOnTheWaterAndKeepsTheMoney()
        {
            var ship = new PlayerShip(PlayerIndex.One, 0, 0.5f);
            ship.Position = new Vector3(10, 3, 10);
            ship.health = 1;
            ship.OverHeat = 300;
            ship.OverHeated = true;
            ship.Money = 250;
            ship.Reset();

            // Reset moves the ship to (256, 0.5, 250), with Y the 0.5f given to the constructor.
            // It sets health to 20 under MaxHealth and clears the heat, but keeps the money.
            Assert.Equal(new Vector3(256, 0.5f, 250), ship.Position);
            Assert.Equal(ship.Position, ship.ShipBounds.Center);
            Assert.Equal(ship.MaxHealth - 20, ship.health);
            Assert.False(ship.OverHeated);
            Assert.Equal(0f, ship.OverHeat);
            Assert.Equal(250, ship.Money);
        }

        [Fact]
        public void RollHeatOverheatsAtTheTopAndCoolsBelowHalf()
        {
            var ship = new PlayerShip(PlayerIndex.One, 0, 0f);
            ship.OverHeat = ship.OverHeatValue + 10;
            ship.UpdatePlayerShip();
            Assert.Equal(ship.OverHeatValue, ship.OverHeat);
            Assert.True(ship.OverHeated);

            // At half plus one, the ship stays overheated for one more update and clears on the
            // next.
            ship.OverHeat = ship.OverHeatValue * 0.5f + 1;
            ship.UpdatePlayerShip();
            Assert.True(ship.OverHeated);
            ship.UpdatePlayerShip();
            Assert.False(ship.OverHeated);
        }

        [Fact]
        public void PrimaryWeaponLocksAtFullHeatFor101Updates()
        {
            var ship = new PlayerShip(PlayerIndex.One, 0, 0f);
            ship.PrimaryWeaponOverHeatValue = 100;
            ship.UpdatePlayerShip();
            Assert.True(ship.PrimaryWeaponOverHeated);

            // The update at 100 set the lock, which still holds after 100 more updates (101 in
            // all). The 102nd update clears it with the heat at 99.
            for (int i = 0; i < 100; i++)
                ship.UpdatePlayerShip();
            Assert.True(ship.PrimaryWeaponOverHeated);
            ship.UpdatePlayerShip();
            Assert.False(ship.PrimaryWeaponOverHeated);
            Assert.Equal(99, ship.PrimaryWeaponOverHeatValue);
        }

        [Fact]
        public void CollisionPushesTheBoatAwayOnceAndEasesTowardIt()
        {
            var ship = new PlayerShip(PlayerIndex.One, 0, 0f);
            ship.Direction = Vector3.Forward;
            ship.Right = Vector3.Right;
            ship.thrust = 1f;
            Vector3 start = ship.Position;
            ship.Collision = PlayerShip.CollisionType.front;
            // One update handles a front hit: the collision clears, DesiredPosition goes 0.07 back
            // along Direction (Forward is -Z, so toward +Z), and thrust drops from 1 to 0.9. The
            // next update moves Position toward DesiredPosition.
            ship.UpdatePlayerShip();

            Assert.Equal(PlayerShip.CollisionType.none, ship.Collision);
            Assert.Equal(start - Vector3.Forward * 0.07f, ship.DesiredPosition);
            Assert.Equal(0.9f, ship.thrust, 5);
            ship.UpdatePlayerShip();
            Assert.True(ship.Position.Z > start.Z);
        }
    }
}
