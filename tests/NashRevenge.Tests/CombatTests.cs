/*
 * Plays battle mode, entered from the main menu, with the game pad driven as a player would.
 * Helpers turn geometry into stick and button input: Turn gives the shortest signed angle between
 * two bearings from GameDriver.Bearing, and NearestGrunt picks a live target. SailTo and Engage
 * use both, and Engage is called once per frame inside Until so the inputs follow the target as it
 * moves. Each test starts a fresh battle and waits for the first pirate wave when it needs an
 * enemy.
 */
using System;
using System.Collections.Generic;
using GameTraining360;
using GT2FlightSim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NashRevenge.Tests
{
    /// <summary>Play in a battle (main menu row 0), driven with the game pad as a player does.</summary>
    public class CombatTests
    {
        static float Turn(float from, float to)
        {
            // Wrapping keeps the result between -π and π, so steering always takes the short way
            // round. From 3.0 to -3.0 the raw -6.0 becomes about 0.28.
            return MathHelper.WrapAngle(to - from);
        }

        /// <summary>
        /// Considers only BattleGrunts that still have health and returns the closest to the
        /// player. If none is afloat it returns null, which the tests wait on to know a wave has
        /// arrived.
        /// </summary>
        static EnemyShip NearestGrunt(GameDriver game)
        {
            EnemyShip nearest = null;
            Vector3 at = game.Player.Position;
            foreach (EnemyShip ship in game.Get<List<EnemyShip>>("EnemyShips"))
                if (ship.Type == EnemyShip.ShipType.BattleGrunt && ship.Health > 0 &&
                    (nearest == null || Vector3.Distance(ship.Position, at) < Vector3.Distance(nearest.Position, at)))
                    nearest = ship;
            return nearest;
        }

        /// <summary>Steers with the left stick and holds the throttle until the boat is within range of the target.</summary>
        static void SailTo(GameDriver game, Func<Vector3> target, float range)
        {
            // The condition sets the stick each frame before testing range, so steering is
            // re-aimed at the moving target until the boat is within range.
            game.Until(() =>
            {
                PlayerShip player = game.Player;
                float turn = Turn(GameDriver.Bearing(player.Direction), GameDriver.Bearing(target() - player.Position));
                // Steering is proportional to the turn left: 0.2 radians gives 0.6, and anything
                // past a third of a radian is full lock.
                game.Axis(0, MathHelper.Clamp(turn * 3, -1, 1));
                game.Axis(1, -1);
                return Vector3.Distance(player.Position, target()) < range;
            }, 1500, "the boat to reach its target");
            game.Axis(0, 0);
            game.Axis(1, 0);
        }

        /// <summary>
        /// One frame's input to fight a target: the left stick and throttle keep the boat near
        /// it, braking when close, and the right stick, pushed past its dead zone, turns the
        /// turret onto it.
        /// </summary>
        static void Engage(GameDriver game, EnemyShip target)
        {
            PlayerShip player = game.Player;
            Vector3 to = target.Position - player.Position;
            game.Axis(0, MathHelper.Clamp(Turn(GameDriver.Bearing(player.Direction), GameDriver.Bearing(to)) * 3, -1, 1));
            // The throttle is on beyond 15 units and the brake under 10, so between 10 and 15 the
            // boat coasts.
            game.Axis(1, to.Length() > 15 ? -1 : 0);
            game.Hold(Buttons.A, to.Length() < 10);
            float turn = Turn(GameDriver.Bearing(player.CannonDirection), GameDriver.Bearing(to));
            // Turret push falls to 0 under 0.002 radians. Otherwise it starts at 0.27 and rises to
            // full at 0.05 radians: a turn of 0.025 gives 0.27 + 0.73 × 0.5 = 0.635.
            float push = Math.Abs(turn) < 0.002f ? 0 : 0.27f + 0.73f * Math.Min(1, Math.Abs(turn) / 0.05f);
            game.Axis(2, Math.Sign(turn) * push);
        }

        [Fact]
        public void SailingMovesAndTurnsTheBoatAndTheCameraFollows()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                PlayerShip player = game.Player;
                Vector3 start = player.Position;
                Vector3 ahead = player.Direction;

                game.Axis(1, -1);
                // Full throttle for 120 frames must build thrust and carry the boat over 5 units
                // along its starting heading.
                game.Frames(120);
                Assert.True(player.thrust > 0.1f);
                Assert.True(Vector3.Dot(player.Position - start, ahead) > 5);

                float heading = GameDriver.Bearing(player.Direction);
                // Full right on the steering axis for 60 frames must turn the heading by more than
                // 0.3 radians.
                game.Axis(0, 1);
                game.Frames(60);
                Assert.True(Turn(heading, GameDriver.Bearing(player.Direction)) > 0.3f);
                game.Axis(0, 0);
                game.Axis(1, 0);

                Vector3 camera = game.Get<Camera>("SinglePlayerCamera").myPosition;
                // The single-player camera stays within 5 units of the boat, so it follows rather
                // than staying at the start.
                Assert.True(Vector3.Distance(camera, player.Position) < 5);

                float thrust = player.thrust;
                // Holding A brakes, cutting thrust by over a fifth within 60 frames.
                game.Hold(Buttons.A, true);
                game.Frames(60);
                Assert.True(player.braking);
                Assert.True(player.thrust < thrust * 0.8f);
                game.Hold(Buttons.A, false);

                // A Y press uses a boost, and thrust keeps rising afterward.
                game.Press(Buttons.Y);
                Assert.True(player.BoostCount > 0);
                float boosted = player.thrust;
                game.Frames(30);
                Assert.True(player.thrust > boosted);
            });
        }

        [Fact]
        public void RollingHeatsTheBoatUntilItOverheats()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                PlayerShip player = game.Player;

                // Both shoulders together start a backflip, which must end before rolls are tried.
                game.Hold(Buttons.LeftShoulder, true);
                game.Hold(Buttons.RightShoulder, true);
                game.Frames(3);
                Assert.True(player.Backflip);
                game.Hold(Buttons.LeftShoulder, false);
                game.Hold(Buttons.RightShoulder, false);
                game.Until(() => !player.Backflip, 300, "the backflip to end");

                int rolls = 0;
                // Each right roll must raise the heat, and the boat must overheat after 2 to 4
                // rolls, with 10 as a cap.
                while (!player.OverHeated && rolls < 10)
                {
                    float heat = player.OverHeat;
                    game.Press(Buttons.RightShoulder);
                    Assert.True(player.RollingRight);
                    Assert.True(player.OverHeat > heat);
                    rolls++;
                    game.Until(() => !player.RollingRight, 300, "the roll to end");
                }
                Assert.True(player.OverHeated);
                Assert.InRange(rolls, 2, 4);

                // While overheated a left roll is refused, and once the boat cools the same press
                // rolls it.
                game.Press(Buttons.LeftShoulder);
                Assert.False(player.RollingLeft);
                game.Until(() => !player.OverHeated, 600, "the boat to cool");
                game.Press(Buttons.LeftShoulder);
                Assert.True(player.RollingLeft);
            });
        }

        [Fact]
        public void FiringThePrimaryAndSecondaryWeaponsDamagesAnEnemyShip()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                // X opens weapon select, where A picks the missile and B returns to play.
                game.Press(Buttons.X);
                Assert.Equal("WeaponSelect", game.SubState);
                game.Press(Buttons.A);
                game.Press(Buttons.B);
                Assert.Equal("Playing", game.SubState);
                Assert.Equal(PlayerShip.Weapon.missile, game.Player.SecondaryWeapon);

                game.Until(() => NearestGrunt(game) != null, 600, "a wave of pirates");
                EnemyShip target = NearestGrunt(game);
                // Axis 5 is held at 1 while engaging until the target first takes damage, the
                // machine-gun hit, and then set to -1.
                game.Axis(5, 1);
                game.Until(() =>
                {
                    Engage(game, target);
                    return target.Health < target.MaxHealth;
                }, 1200, "a machine gun hit");
                game.Axis(5, -1);
                float health = target.Health;

                game.Until(() =>
                {
                    Engage(game, target);
                    // The lock must be on this target: lockedIndex indexes the game's enemy list.
                    return game.Get<bool>("lockedOn") && game.Get<List<EnemyShip>>("EnemyShips")[game.Get<int>("lockedIndex")] == target;
                }, 1200, "a lock on the target");
                // Missiles go while the lock holds and the launcher is ready, until one hits.
                game.Until(() =>
                {
                    Engage(game, target);
                    // A negative SecondaryWeaponCount is what these tests treat as the launcher
                    // being ready, so the fire axis is pushed only then and only while the lock
                    // holds.
                    game.Axis(4, game.Get<bool>("lockedOn") && game.Player.SecondaryWeaponCount < 0 ? 1 : -1);
                    return target.Health < health;
                }, 900, "a missile to hit");
                game.Axis(4, -1);
                game.Axis(0, 0);
                game.Axis(2, 0);

                game.Until(() => !game.Get<List<EnemyShip>>("EnemyShips").Contains(target), 300, "the pirate to sink");
                // The sunk pirate leaves a big explosion still playing, 50 score and one kill.
                Assert.Contains(game.Get<List<MovieInstance>>("BigExplosions"), explosion => !explosion.done);
                Assert.Equal(50, game.Get<int>("BorderPirateScore"));
                Assert.Equal(1, game.Player.PiratesKilled);
            });
        }

        [Fact]
        public void AMissileFiredWithoutALockHitsAShipOnce()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                // Waiting for UpdateOk as well makes sure the target is active before the missile
                // is moved into it.
                game.Until(() => NearestGrunt(game) != null && NearestGrunt(game).UpdateOk, 600, "a wave of pirates");
                EnemyShip target = NearestGrunt(game);
                List<Game1.GuidedWeapon> weapons = game.Get<List<Game1.GuidedWeapon>>("GuidedWeapons");
                game.Until(() => game.Player.SecondaryWeaponCount < 0, 300, "the launcher");
                game.Axis(4, 1);
                // A missile must appear within 30 of the wait's limit after the fire axis is
                // pushed.
                game.Until(() => weapons.Count > 0, 30, "a missile");
                game.Axis(4, -1);
                Game1.GuidedWeapon missile = weapons[0];
                // Without a lock the friendly missile has neither an enemy ship nor a turret to
                // home on.
                Assert.True(missile.Friendly && missile.enemyShip == null && missile.turret == null);

                // Where the missile meets the pirate it hits once and is spent.
                int given = game.Player.DamageGiven;
                // Moving the missile to the centre of the ship's bounds forces the hit without
                // relying on its flight.
                missile.Position = target.ShipBounds.Center;
                game.Frames(10);
                // Over 10 frames DamageGiven rises by exactly one missile's damage, cast to int,
                // so the hit counted once, and the missile is gone from the list.
                Assert.Equal(given + (int)missile.Damage, game.Player.DamageGiven);
                Assert.DoesNotContain(missile, weapons);
            });
        }

        [Fact]
        public void AnEnemyShipAttacksThePlayer()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                game.Until(() => NearestGrunt(game) != null, 600, "a wave of pirates");
                EnemyShip pirate = NearestGrunt(game);
                SailTo(game, () => pirate.Position, 25);
                // Braking keeps the boat near the pirate instead of sailing past it.
                game.Hold(Buttons.A, true);
                PlayerShip player = game.Player;
                // Until a hit the boat recharges to within 0.25 of full health, so any hit leaves it below full.
                game.Until(() => player.DamageTaken > 0, 1200, "a hit on the player");
                // The hit must leave the boat below full health.
                Assert.True(player.health < player.MaxHealth);
            });
        }

        [Fact]
        public void DeathShowsTheDeadScreenAndRespawns()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                game.Until(() => NearestGrunt(game) != null, 600, "a wave of pirates");
                EnemyShip pirate = NearestGrunt(game);
                // The boat is brought closer, within 15, and held there braking until the pirates
                // sink it, with a 5000 limit.
                SailTo(game, () => pirate.Position, 15);
                game.Hold(Buttons.A, true);
                PlayerShip player = game.Player;
                game.Until(() => game.SubState == "Dead", 5000, "the player's death");
                game.Hold(Buttons.A, false);
                Assert.True(player.health <= 0);
                // Three lives remain at the moment of death, and the respawn below takes one.
                Assert.Equal(3, player.BorderLives);

                // The dead screen stays for 30 frames without input and shows a 400 by 300 tip
                // panel.
                game.Frames(30);
                Assert.Equal("Dead", game.SubState);
                Assert.Equal(new Point(400, 300), game.Get<Rectangle>("TipRectangle").Size);
                game.Press(Buttons.A);
                game.Until(() => game.SubState == "Playing", 300, "the respawn");
                Assert.Equal(2, player.BorderLives);
                Assert.True(player.health > 0);
                // Respawning clears every enemy ship from the battle.
                Assert.Empty(game.Get<List<EnemyShip>>("EnemyShips"));
            });
        }
    }
}
