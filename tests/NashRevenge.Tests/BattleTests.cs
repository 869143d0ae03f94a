/*
 * Battle scenarios played end to end: each test runs the game in GameDriver.Play, walks the menus
 * to a battle with pad presses, then steps frames and checks the game's private state, read by
 * name through Get or reached by reflection. Input goes in as pad axes, held buttons and keys, and
 * Until steps frames until its condition holds, within the budget of frames it is given. Fight
 * plays one frame as a simple bot. The leaderboard test runs the game twice over one storage
 * folder, so the second run reads what the first saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using GT2FlightSim;
using Highscores;
using Lotus.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NashRevenge.Tests
{
    public class BattleTests
    {
        static List<EnemyShip> Pirates(GameDriver game)
        {
            return game.Get<List<EnemyShip>>("EnemyShips");
        }

        /// <summary>
        /// One frame as a player plays it: steers at the nearest pirate (or at a deployer when not
        /// firing), turns the gun onto it and fires the machine gun in range and a missile on a lock.
        /// </summary>
        static void Fight(GameDriver game, bool fire, float near)
        {
            PlayerShip player = game.Player;
            EnemyShip target = null;
            // Starting at float.MaxValue lets the first living pirate always win, and target stays
            // null when none is alive.
            float best = float.MaxValue;
            foreach (EnemyShip pirate in Pirates(game).ToArray())
            {
                // Dead ships can still sit in the list, so null entries and any with no health are
                // skipped rather than chased.
                if (pirate == null || pirate.Health <= 0)
                    continue;
                // A deployer's rank drops by 1000 when not firing, so it beats any pirate less
                // than 1000 units nearer: a deployer at 200 ranks -800 against another pirate at
                // 50.
                float rank = Vector3.Distance(pirate.Position, player.Position) - (!fire && pirate.Type == EnemyShip.ShipType.Deployer ? 1000 : 0);
                if (rank < best)
                {
                    best = rank;
                    target = pirate;
                }
            }
            // With no pirate about, sail where the gun points: the next wave spawns ahead of it.
            Vector3 way = target != null ? target.Position - player.Position : player.CannonDirection * 1000;
            float distance = way.Length();
            // WrapAngle keeps the error within plus or minus pi, so the gun turns the short way:
            // bearings 3.0 and -3.0 give 6.0, wrapped to about -0.28.
            float aim = MathHelper.WrapAngle(GameDriver.Bearing(way) - GameDriver.Bearing(player.CannonDirection));
            float heading = MathHelper.WrapAngle(GameDriver.Bearing(way) - GameDriver.Bearing(player.Direction));
            // The heading error is scaled by 3 and clamped, so the stick is fully over once the
            // error passes a third of a radian and eases off as the bow comes round.
            game.Axis(0, Math.Clamp(heading * 3, -1, 1));
            // Held at -1 while farther than near and released to 0 once within it.
            game.Axis(1, distance > near ? -1 : 0);
            // Scaled by 8, so the gun turns at full rate until it is within 0.125 radian of the
            // target.
            game.Axis(2, Math.Clamp(aim * 8, -1, 1));
            // The machine gun's axis reads 1 only when firing, within 30 units and aimed to within
            // 0.1 radian; in every other case it is -1.
            game.Axis(5, fire && distance < 30 && Math.Abs(aim) < 0.1f ? 1 : -1);
            game.Axis(4, fire && game.Get<bool>("lockedOn") && player.SecondaryWeaponCount < 0 ? 1 : -1);
            game.Hold(Buttons.A, !fire && distance < near);
            // One frame per call, so a caller's loop counter is a frame count.
            game.Frames(1);
        }

        [Fact]
        public void ArcadeModeStartsABattleAndAWaveOfPiratesSpawns()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                Assert.Equal(3, game.Get<int>("level"));
                Assert.Equal("Sea of Aquilla", game.Get<string>("BorderMapTitle"));
                game.StartBattle();
                Assert.Empty(Pirates(game));
                // The list is empty right after StartBattle, so the wave comes from the timer:
                // first the banner, then three pirates, each wait with its own budget of 300
                // frames.
                game.Until(() => game.Get<byte>("SpawnBannerAlpha") > 0, 300, "the spawn banner");
                game.Until(() => Pirates(game).Count == 3, 300, "the first wave");
                Assert.Equal(1, game.Get<int>("BorderPirateLevelNumber"));
            });
        }

        [Fact]
        public void TheGunKeepsItsBearingWhenTheBattleStarts()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                // The bearing is read in the menu, before the battle starts, and must match
                // afterwards to 3 decimal places.
                float gun = GameDriver.Bearing(game.Player.CannonDirection);
                game.StartBattle();
                Assert.Equal(gun, GameDriver.Bearing(game.Player.CannonDirection), 3);
            });
        }

        [Fact]
        public void AWaveFacingLandSpawnsOnTheWater()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                // On the frame before the wave spawns, land all round the spot 75 units ahead of
                // the gun, where it spawns.
                game.Until(() => game.Get<int>("outSideBoundsCount") <= 200, 600, "the wave's timer");
                // heightMap is indexed [z, x] and is the terrain's own array, so writing to it
                // changes the land the game checks; 10 counts as land.
                float[,] heights = game.Get<TerrainLOD.Components.Terrain>("terrain").heightMap;
                Vector3 ahead = game.Player.Position + game.Player.CannonDirection * 75;
                // The loops cover a square from 35 below to 35 above the spot on each axis, around
                // 71 units a side.
                for (int z = (int)ahead.Z - 35; z <= ahead.Z + 35; z++)
                    for (int x = (int)ahead.X - 35; x <= ahead.X + 35; x++)
                        heights[z, x] = 10;
                game.Until(() => Pirates(game).Count == 3, 300, "the first wave");
                // None is on the land, a few units in from its shore.
                foreach (EnemyShip pirate in Pirates(game))
                    Assert.False(Math.Abs(pirate.Position.X - ahead.X) < 30 && Math.Abs(pirate.Position.Z - ahead.Z) < 30);
            });
        }

        [Fact]
        public void OnTheKeyboardSReversesWithoutPausingAndEnterPauses()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                // The keyboard steers only where the game does not take the pad.
                typeof(Game1).GetField("Xbox", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game.Game, false);
                // The mouse rests mid-screen, where it neither boosts nor brakes.
                Mouse.SetPosition(640, 400);
                game.Frames(1);
                // Sampled after a settling frame; holding S for 10 frames must lower it while the
                // state stays Playing.
                float accel = game.Player.acceleration;
                game.Key(Keys.S, true);
                game.Frames(10);
                game.Key(Keys.S, false);
                game.Frames(1);
                Assert.Equal("Playing", game.SubState);
                Assert.True(game.Player.acceleration < accel);
                game.Key(Keys.Enter, true);
                // Enter is held for two frames before release, and the state must then read
                // Paused.
                game.Frames(2);
                game.Key(Keys.Enter, false);
                game.Frames(1);
                Assert.Equal("Paused", game.SubState);
            });
        }

        [Fact]
        public void AShipDeadAheadOrBehindIsHeardFromTheCentre()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                // DetermineSoundAttributes is private, so it is found by reflection, called with a
                // world position, and its result's Pan field is read by reflection too.
                MethodInfo soundAt = typeof(Game1).GetMethod("DetermineSoundAttributes", BindingFlags.NonPublic | BindingFlags.Instance);
                // Points 10 units ahead of and behind the bow, along Direction; both must pan to 0
                // within 2 decimal places.
                foreach (float way in new[] { 10f, -10f })
                {
                    object sound = soundAt.Invoke(game.Game, new object[] { game.Player.Position + game.Player.Direction * way });
                    Assert.Equal(0f, (float)sound.GetType().GetField("Pan").GetValue(sound), 2);
                }
            });
        }

        [Fact]
        public void ClosingTheWindowInABattleStopsTheWorkerThreadsAsTheGameEnds()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                game.Until(() => Pirates(game).Count == 3, 600, "the first wave");
                game.CloseWindow();
                Assert.True(game.Exiting);
                // Every private instance field of Game1 that holds a ManagedThread is checked;
                // ManagedThread keeps its thread private, and it ends only after Kill sets killed
                // and any running task returns. The field's name is the failure message.
                foreach (FieldInfo field in typeof(Game1).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                    if (field.GetValue(game.Game) is ManagedThread worker)
                        Assert.False(((Thread)typeof(ManagedThread).GetField("thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(worker)).IsAlive, field.Name);
            });
        }

        [Fact]
        public void ClearingAWaveMovesTheBattleToTheNextLevel()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                game.Until(() => Pirates(game).Count > 0, 400, "the first wave");
                // Plays while the level number is still 1, firing and closing to 12 units, and
                // fails after 3000 frames.
                for (int frame = 0; game.Get<int>("BorderPirateLevelNumber") == 1; frame++)
                {
                    Assert.True(frame < 3000, "the first wave was not cleared");
                    Fight(game, true, 12);
                }
                // The second wave must be there, six strong, within 10 frames of the level
                // changing.
                game.Until(() => Pirates(game).Count == 6, 10, "the second wave");
                Assert.True(game.Get<int>("BorderModePiratesKilled") >= 3);
                // Level 2's reward: 1500 points with three lives left, and 400 on top of level 1's 250.
                Assert.True(game.Get<int>("BorderPirateScore") >= 1500 + 3 * 50);
                Assert.Equal(650, game.Player.Money);
            });
        }

        /// <summary>Main menu row 2: the scores kept on this machine and the shared ones, best first.</summary>
        static void AssertLeaderboardShows(GameDriver game, int score)
        {
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Assert.Equal("LeaderBoard", game.MenuState);
            // Exactly one shared score, as Guest, the name SetNewScore gives when no gamer is
            // signed in on that pad; only one is possible because the folder is new for each run
            // of the test.
            Assert.Equal(1, game.Get<int>("NumGlobalScores"));
            Highscore shared = game.Get<Highscore[]>("GlobalScores")[0];
            Assert.Equal(("Guest", score), (shared.Gamer, shared.Score));
            Assert.Equal(score, game.Get<List<Game1.NHighScore>>("ScoreList")[0].Score);
        }

        [Fact]
        public void LosingAllLivesRecordsTheScoreOnTheLeaderboard()
        {
            // A new Guid folder under the temp path gives each run an empty score file; both Play
            // calls get it, so the second start reads the score the first saved.
            string folder = Path.Combine(Path.GetTempPath(), "NashRevengeTests", Guid.NewGuid().ToString());
            // -1 marks the score as not yet taken; it is taken once, on the first Dead frame that
            // has GameOver set.
            int score = -1;
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                game.StartBattle();
                for (int frame = 0; game.SubState != "BorderMenu"; frame++)
                {
                    Assert.True(frame < 10000, "the battle did not end");
                    if (game.SubState == "Dead")
                    {
                        if (game.Get<bool>("GameOver") && score < 0)
                            score = game.Get<int>("BorderPirateScore");
                        game.Press(Buttons.A);
                    }
                    else
                        Fight(game, game.Get<int>("BorderModePiratesKilled") == 0, 5);
                }
                // Above 0 only when a GameOver frame was seen and its score taken.
                Assert.True(score > 0);

                game.Press(Buttons.B);
                // The main menu must be up, with no background loading, within 600 frames before
                // the leaderboard is opened.
                game.Until(() => game.State == "Menu" && game.MenuState == "Main" && !game.Get<bool>("ThreadLoadingInProgress"), 600, "the main menu");
                AssertLeaderboardShows(game, score);
            }, folder);
            // The next start of the game shows them again.
            GameDriver.Play(game =>
            {
                game.ToMainMenu();
                game.Press(Buttons.X);
                AssertLeaderboardShows(game, score);
            }, folder);
        }

        [Fact]
        public void InTrialASecondPadAndAnotherMapShowTheLock()
        {
            GameDriver.Play(game =>
            {
                game.ToBattleMenu();
                // Down and A pick level 4, another map; up and A on it then show the lock screen
                // while staying on the battle menu, and B hides it.
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                Assert.Equal(4, game.Get<int>("level"));
                game.Press(Buttons.DPadUp);
                game.Press(Buttons.A);
                Assert.True(game.Get<bool>("ShowLockScreen"));
                Assert.Equal("BorderMenu", game.SubState);
                game.Press(Buttons.B);
                Assert.False(game.Get<bool>("ShowLockScreen"));

                // A second pad at index 1 pressing A also meets the lock, and it does not join.
                game.PlugIn(1);
                game.Press(Buttons.A, 1);
                Assert.True(game.Get<bool>("ShowLockScreen"));
                Assert.False(game.Get<bool>("Player2Found"));
            });
        }

        [Fact]
        public void UnlockedASecondPadJoinsAndTheBattleSplitsTheScreen()
        {
            GameDriver.Play(game =>
            {
                // Trial mode is static and shared with the other tests, which expect it on, so the
                // finally block turns it back on even when an assertion fails.
                Guide.IsTrialMode = false;
                try
                {
                    game.ToBattleMenu();
                    game.PlugIn(1);
                    game.Press(Buttons.A, 1);
                    Assert.True(game.Get<bool>("Player2Found"));
                    Assert.Equal(PlayerIndex.Two, game.Get<PlayerIndex>("Player2Index"));
                    game.StartBattle();
                    Assert.True(game.Get<bool>("MultiPlayer"));
                    Camera top = game.Get<Camera>("MultiplayerCamera1");
                    Camera bottom = game.Get<Camera>("MultiplayerCamera2");
                    Assert.Equal(0, top.myViewport.Y);
                    // The bottom half starts right below the top half and ends with the back buffer.
                    Assert.Equal(top.myViewport.Height, bottom.myViewport.Y);
                    Assert.Equal(game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight, bottom.myViewport.Y + bottom.myViewport.Height);

                    // Player two's right stick turns the gun that the bottom camera follows.
                    float gun = GameDriver.Bearing(game.Player.CannonDirection);
                    // The third argument picks pad 1, player two; the stick is held for 20 frames,
                    // then released for 20 to let the camera settle.
                    game.Axis(2, 1, 1);
                    game.Frames(20);
                    game.Axis(2, 0, 1);
                    game.Frames(20);
                    Assert.True(Math.Abs(MathHelper.WrapAngle(GameDriver.Bearing(game.Player.CannonDirection) - gun)) > 0.5f);
                    // The bottom camera's forward is Vector3.Forward turned by its rotation; it
                    // must point within 0.1 radian of the gun, which itself turned by more than
                    // 0.5 radian.
                    Vector3 look = Vector3.Transform(Vector3.Forward, bottom.myRotation);
                    Assert.True(Math.Abs(MathHelper.WrapAngle(GameDriver.Bearing(look) - GameDriver.Bearing(game.Player.CannonDirection))) < 0.1f);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            });
        }
    }
}
