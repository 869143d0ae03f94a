/*
 * Plays the story campaign end to end with game-pad input through GameDriver, reading the game's
 * fields by name with game.Get and, on objects in its lists, with Field. Every test starts at the
 * opening cutscene through StartCampaign. The quest tests go further through ToLevelTwo, which
 * chains cutscene skipping, the Back press that skips the tutorial, and the pirates' cutscene.
 * Sail and Near then steer player one's boat each frame until a condition holds. Meanwhile Until
 * fails the test with its message if the game does not reach the awaited state within the given
 * limit.
 */
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace NashRevenge.Tests
{
    public class CampaignTests
    {
        [Fact]
        public void NewGamePlaysItsCutsceneThenLevelOneAndItsTutorial()
        {
            GameDriver.Play(game =>
            {
                StartCampaign(game, false);
                game.Until(() => game.SubState == "Playing", 3000, "the cutscene to end and level 1 to start");
                Assert.Equal(1, game.Get<int>("level"));
                // The displacement texture's asset name identifies the loaded level map, so it
                // shows that level 1's world was built, not just that the level counter changed.
                Assert.Equal("Content/Textures/Levels/Level1World", game.Get<Texture2D>("displacementTexture").Name);
                Assert.NotEmpty(game.Get<IList>("ModelPositions"));
                // After Jenna's opening line the first lesson shows.
                game.Until(() => game.Get<IList>("Sprites").Count > 0, 3000, "the first lesson");
                // The first lesson is sub-level 1, and its sprite is the throttle lesson.
                Assert.Equal(1, game.Get<int>("subLevel"));
                Assert.Equal("Content/Textures/Tutorial/Throttle", Field<Texture2D>(game.Get<IList>("Sprites")[0], "Texture").Name);
            });
        }

        [Fact]
        public void BackSkipsTheTutorialAndThePiratesCatchLeadsToLevelTwo()
        {
            GameDriver.Play(game =>
            {
                StartCampaign(game, false);
                SkipCutscene(game);
                game.Until(() => game.Get<IList>("Sprites").Count > 0, 3000, "the first lesson");
                // Back during the lesson jumps subLevel straight to 7, clears the lesson sprites
                // and sets the chase quest as the first quest.
                game.Press(Buttons.Back);
                Assert.Equal(7, game.Get<int>("subLevel"));
                Assert.Empty(game.Get<IList>("Sprites"));
                Assert.Equal("W0Chase", Field<object>(game.Get<IList>("Quests")[0], "Name").ToString());
                game.Until(() => game.SubState == "Cutscene", 3000, "the pirates to catch Nash");
                SkipCutscene(game);
                Assert.Equal(2, game.Get<int>("level"));
                Assert.Equal("Content/Textures/Levels/Level2Terrain", game.Get<Texture2D>("displacementTexture").Name);
                // Level 2 is loaded with two quest spheres, the mother's and the bartender's used
                // by the quest tests.
                Assert.Equal(2, game.Get<IList>("QuestSpheres").Count);
            });
        }

        [Fact]
        public void QuestSphereOffersItsQuestAndFindingTheRumCompletesIt()
        {
            GameDriver.Play(game =>
            {
                ToLevelTwo(game);

                // The lost son's mother starts talking, but Nash sails off to the bartender.
                Vector3 mother = new Vector3(180, 0, 180), bartender = new Vector3(270, 0, 300);
                // Stops within 8 units of the mother on the water plane, without boost.
                Sail(game, () => mother, Near(game, mother), false);
                game.Press(Buttons.A);
                // Pressing A at a quest giver opens the HUD computer panel, which stays up while
                // Nash sails to the bartender.
                Assert.True(game.Get<bool>("HUDCompActive"));
                Sail(game, () => bartender, Near(game, bartender), false);
                game.Press(Buttons.A);
                game.Until(() => game.Get<bool>("OkUpdateQuestOption"), 3000, "the bartender's offer");
                Assert.StartsWith("This is a disaster", game.Get<string>("QuestLine1"));
                // The third quest line is the one shown as the spoken subtitle while the offer
                // waits.
                Assert.Equal(game.Get<string>("QuestLine3"), game.Get<string>("ActiveSubtitleText"));
                // A accepts the offer, which replaces the first quest with the rum hunt and places
                // six bottles.
                game.Press(Buttons.A);
                object quest = game.Get<IList>("Quests")[0];
                Assert.Equal("W1FindRum", Field<object>(quest, "Name").ToString());
                Assert.Equal(6, game.Get<IList>("RumBottles").Count);

                // The arrow leads from bottle to bottle.
                Sail(game, () => Field<Vector3>(quest, "ArrowTarget"), () => game.Get<IList>("Quests").Count == 0, true);
                PlayerShip ship = game.Player;
                // Money and MoneyCollected both equal the 750 reward, so the player held no money
                // before the quest.
                Assert.Equal(750, ship.Money);
                Assert.Equal(750, ship.MoneyCollected);
                Assert.Equal(1, ship.QuestsCompleted);
                Assert.StartsWith("Thanks you saved the party", game.Get<string>("QuestLine1"));
            });
        }

        [Fact]
        public void StartSkipsTheCutscenePanelByPanel()
        {
            GameDriver.Play(game =>
            {
                StartCampaign(game, false);
                // Start is pressed only after the fade ends.
                game.Until(() => !game.Get<bool>("TransitionActive"), 600, "the fade into the cutscene");
                int panels = game.Get<IList>("Cutscenes").Count;
                // Each Start press advances cutsceneIndex by one. With 3 panels, the loop presses
                // twice and sees 1 then 2, and the press after it, on the last panel, starts the
                // fade into play instead.
                for (int panel = 1; panel < panels; panel++)
                {
                    game.Press(Buttons.Start);
                    Assert.Equal(panel, game.Get<int>("cutsceneIndex"));
                }
                game.Press(Buttons.Start);
                Assert.True(game.Get<bool>("TransitionActive"));
                game.Until(() => game.SubState == "Playing", 300, "level 1");
                Assert.Equal(1, game.Get<int>("level"));
            });
        }

        [Fact]
        public void QuestGiverTalksForHerWholeLineAndHerPanelClosesOnceNashSailsOff()
        {
            GameDriver.Play(game =>
            {
                ToLevelTwo(game);

                // The placeholder lines last a tenth of a second; the mother's runs 1.1 seconds here, and
                // she talks for 75% of its 1100 ms.
                Vector3 mother = new Vector3(180, 0, 180), bartender = new Vector3(270, 0, 300);
                Sail(game, () => mother, Near(game, mother), false);
                typeof(Game1).GetField("FisherWoman1", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game.Game, new SoundEffect(new byte[48510], 22050, AudioChannels.Mono));
                game.Press(Buttons.A);
                // The range leaves room for the talking count to have run down a little from 825
                // by the time it is read.
                Assert.InRange(game.Get<int>("GuyTalking"), 800, 825);
                game.Until(() => game.Get<int>("GuyTalking") == 0, 900, "her line to end");
                // The offer becomes answerable only once her talking count has run out.
                Assert.True(game.Get<bool>("OkUpdateQuestOption"));

                // Sailing off with the offer unanswered withdraws it, and its panel closes.
                Sail(game, () => bartender, () => Vector3.Distance(game.Player.Position * new Vector3(1, 0, 1), mother) > 80, false);
                Assert.False(game.Get<bool>("HUDCompActive"));
                game.Until(() => !game.Get<bool>("ShowHUDComputer"), 300, "the panel to close");
            });
        }

        /// <summary>
        /// Reads a public instance field by reflection, because the quest, sprite and other list
        /// items are typed only as object here. The cast unboxes value-type fields such as Vector3,
        /// and a name not found as a public field leaves GetField null and throws.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name).GetValue(owner);
        }

        /// <summary>Main menu, Story Mode, then Start, on easy difficulty if asked: the opening cutscene.</summary>
        static void StartCampaign(GameDriver game, bool easy)
        {
            game.ToMainMenu();
            // X, down and A pick Story Mode from the main menu, which must land on the Campaign
            // menu.
            game.Press(Buttons.X);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Assert.Equal("Campaign", game.MenuState);
            if (easy)
            {
                // Two downs reach the difficulty row and left changes it, then the two ups undo
                // the two downs so the next A presses the same row as a normal start.
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadLeft);
                game.Press(Buttons.DPadUp);
                game.Press(Buttons.DPadUp);
            }
            game.Press(Buttons.A);
            game.Until(() => game.SubState == "Cutscene", 300, "the opening cutscene");
            // The cutscene is a sub-state of single-player play, so both states are checked.
            Assert.Equal("SinglePlayer", game.State);
        }

        /// <summary>An easy campaign past the tutorial and the pirates' catch: level 2, where the quests are.</summary>
        static void ToLevelTwo(GameDriver game)
        {
            StartCampaign(game, true);
            SkipCutscene(game);
            game.Press(Buttons.Back);
            game.Until(() => game.SubState == "Cutscene", 3000, "the pirates to catch Nash");
            SkipCutscene(game);
        }

        /// <summary>
        /// Presses Start until a fade begins, which happens after the last panel, with 20 presses
        /// as a cap on panels. Stopping at the fade keeps extra presses from reaching the level,
        /// and the final wait needs both play and the fade's end.
        /// </summary>
        static void SkipCutscene(GameDriver game)
        {
            game.Until(() => !game.Get<bool>("TransitionActive"), 600, "the fade into the cutscene");
            for (int i = 0; i < 20 && !game.Get<bool>("TransitionActive"); i++)
                game.Press(Buttons.Start);
            game.Until(() => game.SubState == "Playing" && !game.Get<bool>("TransitionActive"), 600, "play");
        }

        /// <summary>
        /// Multiplying by (1, 0, 1) drops the height, so only distance on the water counts. A boat
        /// at (183, 2, 184) becomes (183, 0, 184), 5 units from (180, 0, 180), and is near.
        /// </summary>
        static Func<bool> Near(GameDriver game, Vector3 spot)
        {
            return () => Vector3.Distance(game.Player.Position * new Vector3(1, 0, 1), spot) < 8;
        }

        /// <summary>Steers player one's boat at the target with throttle and left stick (and boost if asked) until done.</summary>
        static void Sail(GameDriver game, Func<Vector3> target, Func<bool> done, bool boost)
        {
            // The throttle stays full for the whole trip, and only the steering axis changes each
            // frame.
            game.Axis(1, -1);
            for (int i = 0; !done(); i++)
            {
                // After 8000 frames without reaching done, the test fails rather than looping
                // forever.
                Assert.True(i < 8000, "Gave up sailing");
                // A cutscene or any other sub-state starting mid-trip fails the test, since
                // steering input would then go nowhere.
                Assert.Equal("Playing", game.SubState);
                PlayerShip ship = game.Player;
                Vector3 to = target() - ship.Position;
                to.Y = 0;
                to.Normalize();
                // (-Dz, 0, Dx) is the heading turned a quarter circle in the water plane, so
                // side's sign tells which side the target lies on. With heading (1, 0, 0) the
                // perpendicular is (0, 0, 1), and a target straight toward +Z gives side 1.
                float side = Vector3.Dot(to, new Vector3(-ship.Direction.Z, 0, ship.Direction.X));
                // A target behind the bow gets full steering lock toward its side, and the 0.001
                // makes a target dead astern, where side is 0, still turn rather than steer
                // straight. Otherwise steering is proportional: side 0.2 gives 0.6, and anything
                // past 1/3 is clamped to full.
                game.Axis(0, Vector3.Dot(to, ship.Direction) < 0 ? Math.Sign(side + 0.001f) : MathHelper.Clamp(side * 3, -1, 1));
                // Boost is held on the first 3 frames of every 40, i % 40 being 0, 1 or 2, so it
                // is pressed and released repeatedly rather than held.
                game.Hold(Buttons.Y, boost && i % 40 < 3);
                game.Frames(1);
            }
            // All inputs are released so the next step starts with the boat coasting and not
            // steering.
            game.Hold(Buttons.Y, false);
            game.Axis(0, 0);
            game.Axis(1, 0);
        }
    }
}
