/*
 * Runs border pirate mode: the HUD for score, count, level and lives, the wave logic that clamps
 * the player and spawns enemy ships, and the border menu with its map picker and loading spinner.
 * UpdateBounds counts outSideBoundsCount down on each call in BorderPirateMode. Below 200, with no
 * wave out, it builds a list of ship codes from BorderPirateLevelNumber, raises the level and
 * spawns each code on water near the player. Once the count passes below zero it rewinds to 400 so
 * the cycle repeats. UpdateBorderMenu reads input to change the map, queue a level load or start
 * play, and DrawBorderMenu draws the options from the same BattleMenuSelectedIndex. The draw
 * methods other than DrawBorderMenu call spriteBatch without Begin, so they rely on a batch the
 * caller has opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Highscores;
using Lotus.Threading;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Draws four HUD values (BorderPirateScore, DeployerCount, the level as "Lv n" and
        /// LivesString), each twice: first in LightGreen, then in HUDColor one pixel up and, for
        /// all but the level, one pixel left. The green copy then shows as an edge behind the main
        /// text.
        /// </summary>
        private void DrawBorderMode()
        {
            // Both branches use the same screen positions; multiplayer only adds MultiplayerOffset
            // to every one, so moving a HUD item means editing it in both branches.
            if (!MultiPlayer)
            {
                //totalscore
                spriteBatch.DrawString(
                    spriteFont, BorderPirateScore.ToString(),
                    new Vector2(496, 266), Color.LightGreen);
                spriteBatch.DrawString(
                    spriteFont, BorderPirateScore.ToString(),
                    new Vector2(495, 265), HUDColor);
                // DeployerCount sits at the right of the score's row and uses the same
                // green-then-HUDColor pair.
                spriteBatch.DrawString(
                    spriteFont, DeployerCount.ToString(),
                    new Vector2(801, 266), Color.LightGreen);
                spriteBatch.DrawString(
                    spriteFont, DeployerCount.ToString(),
                    new Vector2(800, 265), HUDColor);

                spriteBatch.DrawString(
                    spriteFont, "Lv " + BorderPirateLevelNumber,
                    new Vector2(220, 266), Color.LightGreen);
                // Unlike the other values, the level text keeps X at 220 in both copies, so its
                // green edge shows only below the text.
                spriteBatch.DrawString(
                    spriteFont, "Lv " + BorderPirateLevelNumber,
                    new Vector2(220, 265), HUDColor);

                // LivesString is drawn one row above the score, at the score's X positions, and is
                // used as it stands; this method does not build it.
                spriteBatch.DrawString(spriteFont,LivesString, new Vector2(496, 211), Color.LightGreen);
                spriteBatch.DrawString(spriteFont,LivesString, new Vector2(495, 210), HUDColor);
            }
            else
            {
                // Example: with a MultiplayerOffset of (0, 300) the score pair lands at (496, 566)
                // and (495, 565).
                spriteBatch.DrawString(
                    spriteFont, BorderPirateScore.ToString(),
                    new Vector2(496, 266) + MultiplayerOffset, Color.LightGreen);
                spriteBatch.DrawString(
                    spriteFont, BorderPirateScore.ToString(),
                    new Vector2(495, 265) +MultiplayerOffset, HUDColor);
                spriteBatch.DrawString(
                    spriteFont, DeployerCount.ToString(),
                    new Vector2(801, 266) +MultiplayerOffset, Color.LightGreen);
                spriteBatch.DrawString(
                    spriteFont, DeployerCount.ToString(),
                    new Vector2(800, 265) +MultiplayerOffset, HUDColor);

                spriteBatch.DrawString(
                    spriteFont, "Lv " + BorderPirateLevelNumber,
                    new Vector2(220, 266) + MultiplayerOffset, Color.LightGreen);
                spriteBatch.DrawString(
                    spriteFont, "Lv " + BorderPirateLevelNumber,
                    new Vector2(220, 265) + MultiplayerOffset, HUDColor);

                spriteBatch.DrawString(spriteFont, LivesString, new Vector2(496, 211) + MultiplayerOffset, Color.LightGreen);
                spriteBatch.DrawString(spriteFont, LivesString, new Vector2(495, 210) + MultiplayerOffset, HUDColor);
            }
        }

        /// <summary>
        /// Chooses what border mode shows over the scene: the full-screen tutorial image while
        /// BorderTutorial is set, otherwise the HUD and the enemy spawn banner.
        /// </summary>
        private void DrawBorderLevelInfo()
        {
            if (BorderTutorial)
            {
                // While a transition runs, the tutorial shows nothing from this method: neither
                // the image nor the HUD is drawn.
                if (!TransitionActive)
                {
                    spriteBatch.Draw(BorderTutorialImage, Vector2.Zero, Color.White);
                }
            }
            else
            {
                DrawBorderMode();
                DrawEnemySpawnBanner();
            }
        }

        /// <summary>
        /// Keeps a ship's target position inside the play area and, only in BorderPirateMode,
        /// drives the wave timer. The wave code reads and moves the Player field rather than Play,
        /// so every wave spawns around the main player.
        /// </summary>
        private void UpdateBounds(ref PlayerShip Play)
        {
            // Only DesiredPosition is clamped, to -200..680 on X and Z; Position and Y are not
            // touched here. Example: a target X of 700 becomes 680, and a Z of -250 becomes -200.
            Play.DesiredPosition.X = MathHelper.Clamp(
                Play.DesiredPosition.X, -200, 680);

            Play.DesiredPosition.Z = MathHelper.Clamp(
                Play.DesiredPosition.Z, -200, 680);

            // outSideBounds is set true on every call and cleared only when BorderPirateMode is
            // off, so it acts as the mode gate for the rest of this method.
            outSideBounds = true;

            // Outside border mode the warning is hidden and the timer is reset to
            // outSideBoundsCountValue, so entering the mode later starts a fresh countdown.
            if (BorderPirateMode == false)
            {
                outSideBounds = false;

                ShowBoundsWarning = false;
                outSideBoundsCount = outSideBoundsCountValue;
            }
            if (outSideBounds)
            {
                // BorderPirateCount is capped at the number of enemy ships in the list, so it can
                // fall as ships are removed but never exceed EnemyShips.Count; an empty list
                // forces it to 0.
                if (BorderPirateCount > EnemyShips.Count)
                {
                    BorderPirateCount = EnemyShips.Count;
                }
                // The timer runs while no counted pirates remain or once a wave has been spawned.
                // While ships remain and no new wave is out, the warning is hidden and the timer
                // holds.
                if (BorderPirateCount == 0 || EnemiesSpawned)
                {
                    ShowBoundsWarning = true;
                    if (
                        BorderTutorial == false
                    )
                    {
                        // The tutorial never counts down, so no wave is spawned there; outside it,
                        // the spawn banner is updated on each tick of the timer.
                        outSideBoundsCount--;
                        UpdateEnemySpawnBanner();
                    }
                }
                else
                {
                    ShowBoundsWarning = false;
                }

                // Ship codes for this wave, filled in spawn order by the level table below and
                // passed one by one to SpawnBattleModeShip.
                List<int> enemiestobepushed = new List<int>();

                // The wave fires once the timer drops below 200 with no wave out. EnemiesSpawned
                // then blocks it until the timer has run below 0 and been rewound to 400. Example:
                // counting from 400, the wave spawns on the call where the count reaches 199; the
                // count keeps falling to -1 and is then reset.
                if (
                    outSideBoundsCount < 200 &&
                    EnemiesSpawned == false
                ) //at the level up timer
                {
                    
                    
                    // While UpdatingEnemyShips is set no wave is built; EnemiesSpawned stays
                    // false, so the next call with the flag clear builds it instead.
                    if (UpdatingEnemyShips == false)
                    {
                        // Determine our needs
                        switch (BorderPirateLevelNumber)
                        {
                            // Each case appends a fixed number of each code, and loops with a
                            // bound of 0 add nothing. Level 0 gives the list 5, 1, 3: three ships
                            // in all.
                            case 0:
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                // MaxBorderPirates is set per level alongside the list. From level
                                // 3 on it is larger than the wave; for example, level 3 spawns 11
                                // ships and sets 12.
                                MaxBorderPirates = 4;
                                break;
                            // Level 1 gives 5, 6, 1, 1, 2, 3: six ships, matching its
                            // MaxBorderPirates of 6.
                            case 1:
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 6;
                                break;
                            case 2:
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 8;
                                break;

                            // Level 3 is the first table to add code 4; its total is 2+1+3+2+1+2 =
                            // 11.
                            case 3:
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 12;
                                break;
                            case 4:
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 0; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 17;
                                break;

                            // Code 7 first appears at level 5, which totals 2+3+3+3+3+3+1 = 18
                            // ships against a MaxBorderPirates of 22.
                            case 5:
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 22;
                                break;

                            case 6:
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 1; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 27;
                                break;

                            case 7:
                                for (int i = 0; i < 4; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 2; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 31;
                                break;

                                
                            case 8:
                                for (int i = 0; i < 4; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 35;
                                break;

                            case 9:
                                for (int i = 0; i < 5; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 40;
                                break;

                            // Every level from 10 upward, and any negative number, uses this
                            // largest table: 5+5+3+3+3+3+4 = 26 ships with MaxBorderPirates 45.
                            default:
                                for (int i = 0; i < 5; i++)
                                {
                                    enemiestobepushed.Add(5);
                                }
                                for (int i = 0; i < 5; i++)
                                {
                                    enemiestobepushed.Add(6);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(1);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(2);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(3);
                                }
                                for (int i = 0; i < 3; i++)
                                {
                                    enemiestobepushed.Add(4);
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    enemiestobepushed.Add(7);
                                }
                                MaxBorderPirates = 45;
                                break;

                        }
                        
                        // The level number rises right after its table is read, so the wave for
                        // level 0 is spawned and the HUD then shows "Lv 1".
                        BorderPirateLevelNumber++;
                        EnemiesSpawned = true;
                        // A normal level-up runs AddNextLevelStuff. After a death that call is
                        // skipped, and TransferToTimbersMenu runs instead if HasBeenToTimbers is
                        // false and the player has over 500 money. FromDead is then cleared, so
                        // only the first wave after a death takes that path.
                        if (FromDead == false)
                        {
                            AddNextLevelStuff();
                        }
                        else
                        {
                            if (HasBeenToTimbers == false && Player.Money > 500)
                            {
                                TransferToTimbersMenu();
                            }
                        }
                        FromDead = false;

                        // A player outside the 0..400 square on X or Z is moved to (256, 0, 250)
                        // before spawning, since spawn points are measured from Player.Position.
                        // Both Position and DesiredPosition are set, so the movement target
                        // matches the new spot.
                        if (
                            Player.Position.X < 0 ||
                            Player.Position.X > 400 ||
                            Player.Position.Z < 0 ||
                            Player.Position.Z > 400
                        )
                        {
                            Player.Position = new Vector3(256, 0, 250);
                            Player.DesiredPosition = new Vector3(256, 0, 250);
                        }
                        // Ships are spawned in list order, one spawn search per entry, all within
                        // this single call.
                        for (int i = 0; i < enemiestobepushed.Count; i++)
                        {
                            Vector3 offset = Vector3.Zero;
                            Vector3 spawnPosition = Vector3.Zero;
                            bool found = false;
                            float reach = 1;
                            // Positions are drawn again until the terrain there is lower than
                            // terrainHeight, so ships only spawn where that test passes. Each miss
                            // draws the spot nearer the player, who is on the water, so land all
                            // round the spot ahead cannot hold the wave back for ever.
                            while (found == false)
                            {
                                int sign = 1;

                                if (RandWake.Next(2) == 1)
                                {
                                    sign = -1;
                                }

                                // Each axis offset is 5..14 in size with a random sign, so ships
                                // in one wave scatter around the spot ahead instead of stacking;
                                // the offset is never zero.
                                offset.X =
                                    (RandWake.Next(10) + 5) * sign;

                                sign = 1;

                                if (RandWake.Next(2) == 1)
                                {
                                    sign = -1;
                                }

                                offset.Z =
                                    (RandWake.Next(10) + 5) * sign;

                                // The base spot is 75 units along CannonDirection plus the offset,
                                // all scaled by reach. Example: player at (200, 0, 200),
                                // CannonDirection (0, 0, 1) and offset (7, 0, -12) give (207, 0,
                                // 263). After one miss reach is 0.95, and a fresh offset is scaled
                                // the same way.
                                spawnPosition =
                                    Player.Position + ((Player.CannonDirection*75) + offset) * reach;

                                // GetAccurateHeight takes the position by ref, and its result is
                                // compared with terrainHeight; the loop ends on the first spot
                                // that passes.
                                if (GetAccurateHeight(ref spawnPosition) < terrainHeight)
                                {
                                    found = true;
                                }
                                // reach shrinks by 5% per miss. After 14 misses it is about 0.49,
                                // so the search closes in on the player.
                                reach *= 0.95f;
                            }
                            
                            // The code picked from the table is passed through unchanged with the
                            // found position. The next ship then starts its own search with reach
                            // back at 1.
                            SpawnBattleModeShip
                                (
                                    enemiestobepushed[i],
                                    spawnPosition
                                );
                            
                        }
                    }
                }
                else if (outSideBoundsCount < 0)
                {
                    // This branch is reached only once a wave is out and the timer has passed
                    // below 0. Rewinding to 400 and clearing EnemiesSpawned arms the next wave,
                    // which still waits for the timer to fall below 200 again.
                    outSideBoundsCount = 400;
                    EnemiesSpawned = false;
                }
            }
        }

        /// <summary>
        /// Loads the border menu's textures and song and appends to BorderMenuOptions and
        /// ImageRectangles without clearing them first.
        /// </summary>
        private void LoadBorderMenu()
        {
            
            EnemySpawnBanner
                    = Content.Load<Texture2D>("Content/Textures/BorderMenu/EnemySpawnBanner");

            BorderMenuSong = Content.Load<Song>("Content/Sounds/Songs/PirateLands");

            BorderBanner
               = Content.Load<Texture2D>("Content/Textures/BorderMenu/BattleModeBanner");
            BorderMenuMaps = Content.Load<Texture2D>("Content/Textures/BorderMenu/BorderMaps");

            // The map preview starts on the top-left 128x128 cell of BorderMaps, the same cell
            // UpdateBorderMenuMaps picks for level 3.
            BorderMenuMapRectangle = new Rectangle(0, 0, 128, 128);

            BorderTutorialImage
                = Content.Load<Texture2D>("Content/Textures/BorderMenu/BorderTutorialImage");

            BorderMenuOptions.Add("Change Map");

            BorderMenuBackground = Content.Load<Texture2D>("Content/Textures/BorderMenu/BorderMenuBackground"); ;

            // Twelve 150x150 cells are taken from a grid five cells wide and three high. An index
            // into this list picks a cell by this order, not by grid order. Example: index 0 is
            // column 2, row 0 (x 300), and index 6 is the top-left cell.
            ImageRectangles.Add(new Rectangle(300, 0, 150, 150));
            ImageRectangles.Add(new Rectangle(300, 150, 150, 150));
            ImageRectangles.Add(new Rectangle(450, 150, 150, 150));
            ImageRectangles.Add(new Rectangle(150, 300, 150, 150));
            ImageRectangles.Add(new Rectangle(150, 0, 150, 150));
            ImageRectangles.Add(new Rectangle(0, 300, 150, 150));
            ImageRectangles.Add(new Rectangle(0, 0, 150, 150));
            ImageRectangles.Add(new Rectangle(600, 150, 150, 150));
            ImageRectangles.Add(new Rectangle(0, 150, 150, 150));
            ImageRectangles.Add(new Rectangle(600, 0, 150, 150));
            ImageRectangles.Add(new Rectangle(450, 0, 150, 150));
            ImageRectangles.Add(new Rectangle(150, 150, 150, 150));
        }

        /// <summary>
        /// Sets the map title and the BorderMaps cell for DesiredBorderLevel 3, 4 or 5, the three
        /// values the map option cycles through. Any other value leaves the previous title and cell
        /// in place.
        /// </summary>
        private void UpdateBorderMenuMaps()
        {
            switch (DesiredBorderLevel)
            {
                case 3:
                    BorderMapTitle = "Sea of Aquilla";
                    BorderMenuMapRectangle = new Rectangle(0, 0, 128, 128);
                    break;
               case 4:
                    BorderMapTitle = "The Bay Of Nouadhibou";
                    BorderMenuMapRectangle = new Rectangle(128, 0, 128, 128);
                    break;
                case 5:
                    BorderMapTitle = "Galaxy Of Death";
                    BorderMenuMapRectangle = new Rectangle(0, 128, 128, 128);
                    break;
            }

        }

        /// <summary>
        /// Menu update on each call: it runs the menu AI, resets game state on first entry, then
        /// either handles menu input or, while the lock screen is up, only its dismissal.
        /// base.Update runs at the end on every path.
        /// </summary>
        private void UpdateBorderMenu(GameTime gameTime)
        {

            // The menu AI is skipped for as long as ThreadLoadingInProgress is set by the load
            // paths below.
            if (
                ThreadLoadingInProgress == false
            )
            {
                UpdateBorderMenuAI(gameTime);
            }

            // Runs once per entry to the menu. The flag is cleared here and set again by the paths
            // that leave the menu, so each return clears enemies, turrets and friendly ships. It
            // also stops the attack theme, gives the player every weapon and turns multiplayer
            // off.
            if (BorderMenuFirstRun)
            {
                Highscores.HighscoreComponent.Global.Enabled = true;
                EnableEveryWeapon(ref Player);
                AttackThemeInstance.Stop();

                BorderMenuFirstRun = false;

                EnemyShips.Clear();

                Turrets.Clear();

                FriendlyShips.Clear();

                ResetVibration();

                MachineGunFiring = false;

                MultiPlayer = false;
            }

            // Outside trial mode the lock screen is forced off every frame, so it can stay up only
            // in a trial.
            if (Guide.IsTrialMode == false)
            {
                ShowLockScreen = false;
            }

            if (ShowLockScreen == false)
            {

                // B acts only when no load and no menu transition is running, and the B key must
                // go from up to down this frame. ThreadLoadingInProgress is set at once so a
                // second press cannot queue another load; this method never clears it.
                if (
                    ThreadLoadingInProgress == false &&
                    MenuToBorderTransitionActive == false &&
                    ((CheckInput(Buttons.B, Player) ||
                     KS.IsKeyDown(Keys.B)) && LKS.IsKeyUp(Keys.B))
                )
                {
                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                    BorderMenuFirstRun = true;
                    ChangeWeapon();
                    BattleMenuSelectedIndex = 0;

                    ActivateMenuToBorderTransition(false);
                    ThreadLoadingInProgress = true;
                    // The load is queued on CollisionThread every time this path runs, whether or
                    // not the level has changed.
                    CollisionThread.AddTask(new ThreadTask(ThreadLoadLevel));
                }

                // Looks for a second player on each call. The resulting Player2Found decides
                // multiplayer when the play option is chosen.
                FindPlayer2();

                // Down moves the index forward and wraps to 0 past the end. The stick counts only
                // when it crosses -0.75 this frame, so holding it does not repeat.
                if ((
                    (Player.currentState.ThumbSticks.Left.Y < -.75f && Player.lastState.ThumbSticks.Left.Y > -.75f) ||
                    CheckInput(Buttons.DPadDown, Player) ||
                    (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                    )
                {
                    MenuClick.Play(MenuSoundVolume, 0, 0);
                    if (BattleMenuSelectedIndex < BattleMenuOptions.Count - 1)
                    {
                        BattleMenuSelectedIndex++;
                    }
                    else
                    {
                        BattleMenuSelectedIndex = 0;
                    }
                }

                // Up moves the index back and wraps to the last option.
                if ((
                    (Player.currentState.ThumbSticks.Left.Y > .75f && Player.lastState.ThumbSticks.Left.Y < .75f) ||
                    CheckInput(Buttons.DPadUp, Player) ||
                    (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                    )
                {
                    MenuClick.Play(MenuSoundVolume, 0, 0);
                    if (BattleMenuSelectedIndex > 0)
                    {
                        BattleMenuSelectedIndex--;
                    }
                    else
                    {
                        BattleMenuSelectedIndex = BattleMenuOptions.Count - 1;
                    }
                }

                // A acts on the highlighted option: 0 starts play, 1 cycles the map, and 2 moves
                // to level 2. This index order must match the order of BattleMenuOptions that
                // DrawBorderMenu draws.
                if (CheckInput(Buttons.A, Player) ||
                    (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)))
                {
                    MenuSelect.Play(MenuSoundVolume, 0, 0);

                    switch (BattleMenuSelectedIndex)
                    {
                        // Cycles the desired map 3 → 4 → 5 → 3. Any value below 5 just steps up,
                        // so after case 2 has set it to 2 the next press gives 3.
                        case 1:
                        {
                            if (DesiredBorderLevel < 5)
                            {
                                DesiredBorderLevel++;
                            }
                            else
                            {
                                DesiredBorderLevel = 3;
                            }
                        }
                            // LoadLevel runs here on the update thread, and only when the choice
                            // differs from the loaded level; the preview title and cell then
                            // follow the new level.
                            if (DesiredBorderLevel != level)
                            {
                                level = DesiredBorderLevel;
                                
                                LoadLevel(false);
                                
                                UpdateBorderMenuMaps();
                            }
                            break;

                        case 0: // Battle time
                        {
                            // In trial mode only level 3 may be played; any other level raises the
                            // lock screen instead.
                            if (
                                Guide.IsTrialMode == false ||
                                level == 3                               
                                )
                            {
                                if (Player2Found == true)
                                {
                                    MultiPlayer = true;
                                }
                                else
                                {
                                    MultiPlayer = false;
                                }

                                // The highscore component is turned off for play and turned back
                                // on by the first-run block when the menu is entered again.
                                Highscores.HighscoreComponent.Global.Enabled = false;

                                MediaPlayer.Stop();
                                MediaPlayer.Play(ActiveSong);
                                
                                MenuSelect.Play(MenuSoundVolume, 0, 0);

                                WeaponsAndUpgrades.Clear();

                                // The weapon loadout is rebuilt from scratch: both lists are
                                // emptied, then only the fast machine gun and the missile are
                                // enabled, with rectangle indexes 1 and 9.
                                Player.EnabledPrimaryWeapons.Clear();
                                Player.EnabledSecondaryWeapons.Clear();
                                PrimarySelection = PlayerShip.Weapon.machineGunFast;
                                PrimaryWeaponRectangleIndex = 1;
                                SecondarySelection = PlayerShip.Weapon.missile;
                                SecondaryWeaponRectangleIndex = 9;

                                EnableWeapon(PrimarySelection);
                                EnableWeapon(SecondarySelection);

                                UpdateWeaponsEnabled();
                                DeterminePurchaseableItems();
                                // Relies on the EnableWeapon and UpdateWeaponsEnabled calls above
                                // having put at least one entry in each list; an empty list would
                                // make the [0] index throw.
                                Player.SecondaryWeapon = Player.EnabledSecondaryWeapons[0];
                                Player.PrimaryWeapon = Player.EnabledPrimaryWeapons[0];
                                ChangeWeapon();

                                ActivateTransition(GameSubState.Playing);

                                Player.thrust = .2f;
                            }
                            else
                            {
                                ShowLockScreen = true;
                            }
                        }
                            break;

                        // Sets the desired level to 2 and loads it in the background only when it
                        // differs from the current level, then transitions out.
                        case 2:
                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                            BorderMenuFirstRun = true;
                            ChangeWeapon();
                            BattleMenuSelectedIndex = 0;
                            DesiredBorderLevel = 2;
                            if (level != DesiredBorderLevel)
                            {
                                ThreadLoadingInProgress = true;
                                CollisionThread.AddTask(new ThreadTask(ThreadLoadLevel));
                            }
                            ActivateMenuToBorderTransition(false);
                            break;
                    }

                }
            }
            else
            {
                // While the lock screen is up, menu input is ignored. UpdateLock runs, and B
                // closes the lock without taking any other action.
                UpdateLock();

                if (
                    CheckInput(Buttons.B, Player)
                    || CheckInput(Keys.B))
                {
                    ShowLockScreen = false;
                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the menu in its own sprite batch: banner, options with a drop shadow, map title,
        /// DrawFindPlayer2's output and the lock screen. DrawFindPlayer2 and DrawLock are called
        /// between Begin and End, so they draw into this batch.
        /// </summary>
        private void DrawBorderMenu(GameTime gameTime)
        {
            spriteBatch.Begin(
                SpriteSortMode.Deferred,
                BlendState.AlphaBlend
                );
            spriteBatch.Draw(BorderBanner, Vector2.Zero, Color.White);

            // The selector graphic is drawn 40 pixels left of the selected option's text.
            Vector2 offSet = new Vector2(-40, 0);
            Color menuColor = new Color(R, G, B, MainMenuAlpha);
            // The shadow takes the menu's alpha, so it fades in and out with the text.
            Color shadowColor = new Color(0, 0, 0, (int)MainMenuAlpha);
            float scaler = 1.5f;

            for (int i = 0; i < BattleMenuOptions.Count; i++)
            {
                // The selected option is drawn in white at 1.5 times its scale, with its shadow
                // one pixel right and down. The others use menuColor at their own scale.
                if (i == BattleMenuSelectedIndex)
                {
                    spriteBatch.Draw(SelectorOverlay,
                        BattleMenuOptions[i].Offset + offSet, new Color(
                        (byte)255,
                        (byte)255,
                        (byte)255,
                        MainMenuAlpha));

                    spriteBatch.DrawString(spriteFont, BattleMenuOptions[i].Text,
                        BattleMenuOptions[i].Offset + Vector2.One,
                        shadowColor, 0, Vector2.Zero,
                        BattleMenuOptions[i].Scale * scaler, SpriteEffects.None, 0);

                    spriteBatch.DrawString(spriteFont, BattleMenuOptions[i].Text,
                        BattleMenuOptions[i].Offset,
                        new Color(
                        (byte)255,
                        (byte)255,
                        (byte)255,
                        MainMenuAlpha), 0, Vector2.Zero,
                        BattleMenuOptions[i].Scale * scaler, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.DrawString(spriteFont, BattleMenuOptions[i].Text,
                        BattleMenuOptions[i].Offset + Vector2.One,
                        shadowColor,
                        0, Vector2.Zero,
                        BattleMenuOptions[i].Scale,
                        SpriteEffects.None, 0);

                    spriteBatch.DrawString(spriteFont, BattleMenuOptions[i].Text,
                        BattleMenuOptions[i].Offset, menuColor, 0,
                        Vector2.Zero,
                        BattleMenuOptions[i].Scale,
                        SpriteEffects.None, 0);

                }
            }

            // The map title set by UpdateBorderMenuMaps is drawn in red at twice the font size at
            // (200, 320).
            spriteBatch.DrawString(spriteFont, BorderMapTitle,
                        new Vector2(200,320), Color.Red,
                        0, Vector2.Zero,
                        2,
                        SpriteEffects.None, 0);

            DrawFindPlayer2();

            // The lock screen is drawn after everything else in the batch, so it covers the menu.
            if (ShowLockScreen)
            {
                DrawLock();
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Loads the four loading-screen textures and places the spinner at (640, 400). It must run
        /// before UpdateLoadingAnimation or DrawLoadingAnimation use these fields.
        /// </summary>
        private void LoadLoadingAnimation()
        {
            LoadingBackground
                = Content.Load<Texture2D>("Content/Textures/Loading/LoadingBackground");

            LoadingObject
                = Content.Load<Texture2D>("Content/Textures/Loading/LoadingImage");

            LoadingRose = Content.Load<Texture2D>("Content/Textures/Loading/LoadingRoseImage");

            LoadingText
                = Content.Load<Texture2D>("Content/Textures/Loading/LoadingImageText");

            LoadingObjectPosition = new Vector2(640, 400);

            // The origin is half of LoadingObject's size, so that sprite turns about its centre.
            // The rose and text reuse this origin, which centres them on the same point only when
            // they have that same size.
            LoadingObjectOffset = new Vector2(
                LoadingObject.Width / 2,
                LoadingObject.Height / 2);

            LoadingObjectRotation = 0.0f;
        }

        /// <summary>
        /// Turns the spinner by 0.1 radian per call, so its speed follows the call rate rather than
        /// elapsed time.
        /// </summary>
        private void UpdateLoadingAnimation()
        {
            LoadingObjectRotation += 0.1f;

            // Wrapping keeps the angle small over long loads. Example: after 63 calls it is 6.3,
            // past 2π (about 6.283), and becomes about 0.017.
            if (LoadingObjectRotation > MathHelper.TwoPi)
            {
                LoadingObjectRotation -= MathHelper.TwoPi;
            }
        }

        /// <summary>
        /// Draws inside a batch the caller has opened: background, then the rose, the rotating
        /// object and the text, each later sprite over the earlier ones. Only LoadingObject uses
        /// the rotation.
        /// </summary>
        private void DrawLoadingAnimation()
        {
            spriteBatch.Draw(LoadingBackground, Vector2.Zero, Color.White);

            spriteBatch.Draw(LoadingRose, LoadingObjectPosition, null,
                             Color.White, 0, LoadingObjectOffset,
                             1, SpriteEffects.None, 0);

            spriteBatch.Draw(LoadingObject, LoadingObjectPosition, null,
                             Color.White, LoadingObjectRotation, LoadingObjectOffset,
                             1, SpriteEffects.None, 0);

            spriteBatch.Draw(LoadingText, LoadingObjectPosition, null,
                             Color.White, 0, LoadingObjectOffset,
                             1, SpriteEffects.None, 0);
        }
    }
}
