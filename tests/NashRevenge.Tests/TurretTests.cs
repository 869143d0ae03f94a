/*
 * Builds turrets directly, with a player ship, and calls Update by hand. This checks that a turret
 * turns toward DesiredDirection and that FireCount counts down across updates.
 */
using Microsoft.Xna.Framework;
using NashRevenge;
using Xunit;

namespace NashRevenge.Tests
{
    public class TurretTests
    {
        [Fact]
        public void TurretTurnsTowardItsDesiredDirection()
        {
            var turret = new Turret(Vector3.Zero, Turret.TurretType.cannon);
            turret.DesiredDirection = Vector3.Right;
            var player = new PlayerShip(PlayerIndex.One, 0, 0f);
            float before = Vector3.Dot(turret.Direction, Vector3.Right);
            turret.Update(player);
            Assert.True(Vector3.Dot(turret.Direction, Vector3.Right) > before);
            // These 30 updates plus the one above make 31 in all, which must bring Direction
            // within a dot product of 0.99 of Right.
            for (int i = 0; i < 30; i++)
                turret.Update(player);
            Assert.True(Vector3.Dot(turret.Direction, Vector3.Right) > 0.99f);
        }

        [Fact]
        public void FireCountRunsBelowZeroAfterFireCountValueUpdates()
        {
            var turret = new Turret(Vector3.Zero, Turret.TurretType.missile);
            var player = new PlayerShip(PlayerIndex.One, 0, 0f);
            // The loop runs FireCountValue updates, so FireCount must still be non-negative here
            // and go below zero on the very next update.
            for (int i = 0; i < turret.FireCountValue; i++)
                turret.Update(player);
            Assert.False(turret.FireCount < 0);
            turret.Update(player);
            Assert.True(turret.FireCount < 0);
        }
    }
}
