/*
 * Runs the quest layer of the game. UpdateQuests advances every active quest in Quests on each
 * call, reading and changing the shared EnemyShips, RumBottles, QuestSpheres and SpawnSpheres
 * lists and moving each quest's ArrowTarget. When a quest's Completed flag becomes true, the same
 * pass opens the HUD computer, with QuestGuyTalking supplying the closing voice line, subtitles
 * and portrait. It then pays the reward, places any follow-up quest sphere and friendly ship,
 * removes the quest and autosaves. Once QuestsDone reaches five, a boss quest sphere appears at
 * the map centre. DrawQuests renders quest spheres and, while the rum quest is active, the
 * bottles, and UpdateSpawnSpheres turns each spawn sphere the player enters into a one-time enemy
 * group.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using GT2FlightSim;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {


        /// <summary>
        /// Plays the quest giver's voice line and sets the three subtitle lines for the quest's
        /// start or end. GuyTalking is set to 75% of the clip's whole duration in milliseconds. The
        /// returned rectangle is the 200x150 portrait source on the HUD sheet.
        /// </summary>
        public Rectangle QuestGuyTalking(QuestNames QName, bool StartOfQuest)
        {
            // The cast to int drops any fraction after scaling, so a 4000 ms clip gives GuyTalking
            // = 3000 and a 1001 ms clip gives 750.
            float scale = 0.75f;
            switch (QName)
            {
                case QuestNames.W1FindRum:

                   
                    if (StartOfQuest)
                    {
                        Bartender1.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Bartender1.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "This is a disaster, the rum I was";
                        QuestLine2 = "suppose to get in today for the party all";
                        QuestLine3 = "fell overboard.  Please help me find it.     ";
                    }
                    else
                    {
                        Bartender2.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Bartender2.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Thanks you saved the party. ";
                        QuestLine2 = "Here's some cold hard cash.      ";
                        QuestLine3 = " ";

                    }

                    // The five non-boss portraits are stacked in one column at X 225 (Y 1, 153,
                    // 303, 455 and 605), and the boss portrait uses the next column at X 425.
                    return new Rectangle(225, 1, 200, 150);

                   

                case QuestNames.W1PirateCove:

                   
                    if (StartOfQuest)
                    {
                        Pirate1.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Pirate1.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "I like your ship.";
                        QuestLine2 = "I think i'll kill you";
                        QuestLine3 = "and take it! ";

                    }
                    else
                    {
                        Pirate2.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Pirate2.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Damn you Pirate Hunter";
                        QuestLine2 = "  ";
                        QuestLine3 = " ";

                    }

                    return new Rectangle(225, 455, 200, 150);

                  

                case QuestNames.W1PirateRaid:

                 
                    if (StartOfQuest)
                    {
                        Southern1.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Southern1.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Please help us!";
                        QuestLine2 = "The pirates are attacking the village";
                        QuestLine3 = "    ";

                    
                    }
                    else
                    {
                        Southern2.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Southern2.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Thanks, here's something for your trouble.";
                        QuestLine2 = "    ";
                        QuestLine3 = " ";

                    }

                    return new Rectangle(225, 605, 200, 150);

                 

                case QuestNames.W1FindSon:

                    if (StartOfQuest)
                    {
                        FisherWoman1.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((FisherWoman1.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Help my son has been kidnapped! ";
                        QuestLine2 = "If you find him I'll do anything....";
                        QuestLine3 = "           ";

                    }
                    else
                    {
                        FisherWoman2.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((FisherWoman2.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Oh thank god he's safe.";
                        QuestLine2 = "You're a real hero,";
                        QuestLine3 = "stop by anytime..      ";

                    }

                    return new Rectangle(225, 153, 200, 150);

                    

                case QuestNames.W1Kill20Pirates:

                   
                    if (StartOfQuest)
                    {
                        Snoody1.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Snoody1.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "You're that Pirate Hunter guy.";
                        QuestLine2 = "If you could take out some poachers around";
                        QuestLine3 = "here I would pay you handsomly.       ";
                    }
                    else
                    {
                        Snoody2.Play(VoiceVolume, 0.0f, 0.0f);
                        GuyTalking = (int)((Snoody2.Duration.TotalMilliseconds) * scale);
                        QuestLine1 = "Very decent.";
                        QuestLine2 = "Here's something for your trouble.    ";
                        QuestLine3 = " ";
                    }

                    return new Rectangle(225, 303, 200, 150);

              

                  case QuestNames.W1Boss:

                   
                      if (StartOfQuest)
                      {
                          Timbers6.Play(VoiceVolume, 0.0f, 0.0f);
                          GuyTalking = (int)((Timbers6.Duration.TotalMilliseconds) * scale);
                          QuestLine1 = "Nash, I've been able to track down";
                          QuestLine2 = "one of the pirates who was involved";
                          QuestLine3 = "in the raid on your boat";
                      }
                      else
                      {
                          
                      }

                      return new Rectangle(425, 1, 200, 150);

            }

            // Any quest name without a case above, such as W0Chase, plays nothing and leaves
            // GuyTalking and the three subtitle lines as they were. It returns Rectangle.Empty,
            // which is what UpdateQuests stores as the HUD source rectangle when the chase quest
            // completes.
            return Rectangle.Empty;
        }

        /// <summary>
        /// Points the given quest's arrow at the rum bottle nearest the player. It runs a linear
        /// scan that keeps the smallest Vector3.Distance seen so far.
        /// </summary>
        private void FindNextRumBottle(int QuestIndex)
        {

            // The scan starts with a best distance of 1000, so a bottle counts as closer only when
            // it is under 1000 units away. If none is, NewTargetIndex stays 0 and the arrow goes
            // to the first bottle in the list.
            float CurrentDist = 1000.0f;
            float CheckedDist = 0.0f;
            int NewTargetIndex = 0;
            for (int i = 0; i < RumBottles.Count; i++)
            {
                CheckedDist = Vector3.Distance(Player.Position, RumBottles[i].Sphere.Center);
                if (CheckedDist < CurrentDist)
                {
                    CurrentDist = CheckedDist;
                    NewTargetIndex = i;
                }
            }
            // This reads RumBottles[NewTargetIndex] even when the loop found nothing, so the list
            // must hold at least one bottle when this method is called.
            Quests[QuestIndex].ArrowTarget = RumBottles[NewTargetIndex].Sphere.Center;



        }

        /// <summary>
        /// Called once per game update. Each branch of the switch below only checks or advances its
        /// own quest's state and decides whether Completed should be set. All completion effects
        /// (HUD, voice, rewards, follow-up spheres, removal, autosave) are handled together after
        /// the switch, in the same iteration.
        /// </summary>
        private void UpdateQuests()
        {
            // UpdateQuestSpheres runs only while no quest is active, so quest spheres are offered
            // only while the player has no quest in progress.
            if (Quests.Count == 0)
            {
                UpdateQuestSpheres();
            }

            if (ShowLargeOverlayText)
            {

                UpdateLargeTextOverlay();

            }

            // The five non-boss W1 quests each add one to QuestsDone on completion below. The boss
            // sphere, radius 10 at (256, 0, 256), is added once that count is 5, the HUD computer
            // is closed and no other quest sphere is waiting. The empty-list check keeps it from
            // being added again on every following update.
            if ((QuestsDone == 5) && (!ShowHUDComputer) && (QuestSpheres.Count == 0))
            {
                QuestSpheres.Add(new QuestSphere(new Vector3(256, 0, 256), 10.0f, QuestNames.W1Boss));
            }



            // Quests may shrink inside this loop through RemoveAt(i). The loop re-reads
            // Quests.Count on each pass, but the quest that shifts into slot i is only visited on
            // the next update.
            for (int i = 0; i < Quests.Count; i++)
            {
                switch (Quests[i].Name)
                {

                   

                    // Chase quest: the player must get within 1.25 units of any enemy ship.
                    // Counter1 counts calls since the quest began, and it limits how long ships
                    // can be slowed down.
                    case QuestNames.W0Chase:

                        Quests[i].Counter1++;

                        for (int j = 0; j < EnemyShips.Count; j++)
                        {

                            float Dist = Vector3.Distance(EnemyShips[j].Position, Player.Position);

                            // The slowdown needs all three conditions: the player is within 2
                            // units, the player's thrust is above 0.02, and fewer than 600 updates
                            // have passed since the quest began.
                            if ((Dist < 2.0f) && (Player.thrust > 0.02f) && (Quests[i].Counter1 < 600))
                            {
                                // The factor compounds on each qualifying update. After 10 such
                                // updates a ship keeps 0.97^10 ≈ 0.74 of its speed, and after 20
                                // about 0.54, so a pursuing player can close the last gap to 1.25
                                // units.
                                EnemyShips[j].ShipSpeed *= 0.97f;

                            }
                            if (Dist < 1.25f)
                            {
                                Quests[i].Completed = true;
                            }

                        }



                        // The chase quest never shows the guidance arrow. It hides the arrow again
                        // on every update, whatever the other quests did before it in this loop.
                        ShowArrow = false;


                        break;




                    // Rum quest: the player collects a bottle by entering its bounding sphere.
                    // Each pickup pays FoundRumValue into both Money and the MoneyCollected total.
                    case QuestNames.W1FindRum:

                        for (int j = 0; j < RumBottles.Count; j++)
                        {

                            // The player position must lie fully inside the sphere
                            // (ContainmentType.Contains); touching the edge does not count.
                            if (RumBottles[j].Sphere.Contains(Player.Position) == ContainmentType.Contains)
                            {
                                PickUpRum.Play(SitEffectVol, GlobalPitch, 0.0f);
                                RumBottles.RemoveAt(j);
                                // Setting j to the list's Count ends the scan right after the
                                // removal. At most one bottle is collected per update, and the
                                // loop never reads the index the removed bottle left behind.
                                j = RumBottles.Count;
                                Quests[i].Counter1++;
                                Player.Money += FoundRumValue;
                                Player.MoneyCollected += FoundRumValue;
                                // Completion needs Counter1 above 5, so the sixth bottle picked up
                                // finishes the quest. On pickups one to five, the text shows how
                                // many bottles are left in the list and the arrow moves to the
                                // nearest remaining one.
                                if (Quests[i].Counter1 > 5)
                                {

                                    Quests[i].Completed = true;

                                }
                                else
                                {
                                    Quests[i].Text = "Active Quest: Find Lost Rum Bottles \n" + RumBottles.Count + " Remain";
                                    FindNextRumBottle(i);
                                    
                                }
                            }



                        }

                        break;

                    // Pirate raid quest: this branch defends the town against waves of ships
                    // tagged W1PirateRaid. Counter3 holds the wave state: 0 means no wave spawned
                    // yet, 1 means the first wave is out, and 2 means the second wave is out.
                    case QuestNames.W1PirateRaid:

                        // Counter1 is rebuilt from scratch on each update as the number of tagged
                        // raid ships still in EnemyShips. It is not a running total.
                        Quests[i].Counter1 = 0;
                        bool FoundShip = false;
                        for (int j = 0; j < EnemyShips.Count; j++)
                        {
                            if (EnemyShips[j].QName == EnemyShip.QuestName.W1PirateRaid)
                            {
                                Quests[i].Counter1++;
                                if (FoundShip == false)
                                {
                                    Quests[i].ArrowTarget = EnemyShips[j].Position;
                                    FoundShip = true;
                                }
                            }
                        }

                        // With no raid ship left, the arrow falls back to the first enemy ship of
                        // any kind. If EnemyShips is empty, the arrow keeps its previous target.
                        if (FoundShip == false)
                        {
                            if (EnemyShips.Count > 0)
                            {
                                Quests[i].ArrowTarget = EnemyShips[0].Position;
                            }
                        }

                        // A new wave is spawned only when every tagged ship is gone. So on the
                        // first update after the quest starts, wave one spawns at once, and the
                        // second wave follows only when the first is cleared.
                        if (Quests[i].Counter1 == 0)
                        {
                            // Wave one is eight ships, all at (247, 0, 337): seven Grunts (four
                            // cannon, one missile, one torpedo, one kamikaze) and a torpedo
                            // Frigate. All carry the W1PirateRaid tag so the count above can track
                            // them.
                            if (Quests[i].Counter3 == 0)
                            {
                                Quests[i].Text = "Active Quest: Defend Town\n2 Waves Remaining";
                                Quests[i].Counter1 = 0;
                                Quests[i].Counter3 = 1;
                                Vector3 Spawn = new Vector3(247, 0, 337);
                                                               
                              

                              

                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Kamikaze, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Torpedo, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                




                            }
                            else if (Quests[i].Counter3 == 1)
                            {
                                // Wave two is eight more tagged ships. After the field overwrites,
                                // the spawn point is (320, 0, 400): seven Grunts (five cannon, two
                                // missile) and a missile Frigate.
                                Quests[i].Counter1 = 0;
                                Quests[i].Counter3 = 2;
                                Vector3 Spawn = new Vector3(247, 0, 337);
                                Spawn.X = 320;
                                Spawn.Z = 400;
                                Spawn.Y = 0;
                                Quests[i].Text = "Active Quest: Defend Town\n1 Wave Remaining";
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));
                                EnemyShips.Add(new EnemyShip(Spawn, EnemyShip.ShipType.Frigate, EnemyShip.WeaponType.Missile, 0.0f, EnemyShip.QuestName.W1PirateRaid, GlobalDifficulty));

                            }
                            else if (OKfinishQuest == true)
                            {
                                // With Counter3 at 2 and no raid ships left, the quest completes
                                // only while OKfinishQuest is true; otherwise it stays active and
                                // is checked again on the next update.
                                Quests[i].Completed = true;
                            }
                        }

                        break;


                    // Pirate cove quest: this branch tracks ships tagged W1KillPirates, not
                    // W1PirateCove. The arrow follows the first such ship in the list.
                    case QuestNames.W1PirateCove:

                        bool ShipsRemain = false;
                        int ShipCount = 0;
                        for (int j = 0; j < EnemyShips.Count; j++)
                        {
                            if (EnemyShips[j].QName == EnemyShip.QuestName.W1KillPirates)
                            {
                                ShipCount++;
                                if (ShipsRemain == false)
                                {

                                    ShipsRemain = true;
                                    Quests[i].ArrowTarget = EnemyShips[j].Position;

                                }
                            }
                        }

                        // Unlike the raid quest, this completion requires OKfinishQuest to be
                        // false. So with no tagged ship present, the quest finishes on its first
                        // update unless OKfinishQuest is true.
                        if ((ShipCount == 0) && (OKfinishQuest == false))
                        {
                            Quests[i].Completed = true;
                        }


                        break;


                    // Kill-20 quest: PirateKilled is a single flag that is cleared here once it is
                    // counted. If two kills set it before this update runs, only one is counted.
                    case QuestNames.W1Kill20Pirates:
                        if (PirateKilled == true)
                        {
                            PirateKilled = false;
                            Quests[i].Counter1++;
                        }
                        // Counter1 must reach 20, so it takes 20 counted kills. The text shows 20 -
                        // Counter1; after 5 kills it reads "15 Remain".
                        if (Quests[i].Counter1 >= 20)
                        {
                            Quests[i].Completed = true;
                        }
                        else
                        {
                            Quests[i].Text = "Active Quest: Kill 20 Pirates \n" + (20 - Quests[i].Counter1).ToString() + " Remain";
                        }

                        // While any enemy ship exists, the arrow points to the first remaining
                        // spawn sphere, or to the map centre (256, 0, 256) once all spawn spheres
                        // are used up. With no enemy ships, the arrow keeps its last target.
                        if (EnemyShips.Count > 0)
                        {
                            if (SpawnSpheres.Count > 0)
                            {
                                Quests[i].ArrowTarget = SpawnSpheres[0].Bounds.Center;
                            }
                            else
                            {
                                Quests[i].ArrowTarget = new Vector3(256, 0, 256);
                            }
                        }

                        break;


                    // Find-son quest: this branch tracks ships tagged W1FindSon. The loop does not
                    // stop at the first match, so the arrow ends on the last tagged ship in the
                    // list.
                    case QuestNames.W1FindSon:
                        bool FoundSon = false;
                        for (int j = 0; j < EnemyShips.Count; j++)
                        {
                            if (EnemyShips[j].QName == EnemyShip.QuestName.W1FindSon)
                            {
                                Quests[i].ArrowTarget = EnemyShips[j].Position;

                                FoundSon = true;

                            }
                        }

                        // The quest completes once no tagged ship is left and OKfinishQuest is
                        // false, the same rule the cove and boss quests use.
                        if ((OKfinishQuest == false) && (FoundSon == false))
                        {
                            Quests[i].Completed = true;
                        }




                        break;

                    // Boss quest: this branch follows the same pattern as the find-son quest for
                    // ships tagged W1Boss. The arrow tracks the last tagged ship, and the quest
                    // completes when none remain while OKfinishQuest is false.
                    case QuestNames.W1Boss:
                        bool BossAlive = false;
                        for (int j = 0; j < EnemyShips.Count; j++)
                        {
                            if (EnemyShips[j].QName == EnemyShip.QuestName.W1Boss)
                            {
                                Quests[i].ArrowTarget = EnemyShips[j].Position;

                                BossAlive = true;

                            }
                        }

                        if ((BossAlive == false) && (OKfinishQuest == false))
                        {
                            Quests[i].Completed = true;
                        }

                        break;

                    default:
                        break;

                }



                // Completion effects run in the same pass that set Completed. The shared HUD and
                // voice steps come first, then a per-quest switch for rewards and follow-ups, then
                // the completion sound and autosave.
                if (Quests[i].Completed == true)
                {

                    // This opens the HUD computer panel towards its final position, with the
                    // border flash off, for the closing dialogue.
                    HUDFinalBorderPos = HUDCompEnd;
                    ShowHUDComputer = true;
                    HUDTransition.Activate();
                    // QuestGuyTalking is called with StartOfQuest false. It plays the quest's
                    // closing voice clip, sets GuyTalking and the subtitle lines that
                    // ActivateSubtitles then shows, and returns the portrait rectangle.
                    HUDCompSourceRect=QuestGuyTalking(Quests[i].Name, false);
                    HUDBorderFlashActive = false;
                    ActivateSubtitles();

                    // Each case reads Quests[i].Name, for the overlay, before calling
                    // Quests.RemoveAt(i). After the removal, slot i holds a different quest or is
                    // out of range, so that order must be kept.
                    switch (Quests[i].Name)
                    {
                        // The chase quest closes the HUD computer that was just opened, pays no
                        // reward and does not add to QuestsDone. It clears the CollisionThread and
                        // EnemyShipThread task lists before switching to a cutscene.
                        case QuestNames.W0Chase:
                            ShowHUDComputer = false;
                            CollisionThread.tasks.Clear();
                            EnemyShipThread.tasks.Clear();
                            Quests.RemoveAt(i);
                            ActivateTransition(GameSubState.Cutscene);
                            break;

                        // Finishing the rum quest places the pirate raid quest sphere and a
                        // friendly sailboat near (220, 250). Its bottle pickups have already paid
                        // out, and RumQuestCompletedValue is paid on top of them.
                        case QuestNames.W1FindRum:
                            QuestSpheres.Add(new QuestSphere(new Vector3(220, 2, 250), 10.0f, QuestNames.W1PirateRaid));
                            


                            FriendlyShips.Add(new FriendlyShip(new Vector3(220, 0, 250), FriendlyShip.ShipType.Sailboat));
                            GetMoney.Play(SitEffectVol, GlobalPitch, 0.0f);
                            Player.Money += RumQuestCompletedValue;
                            Player.MoneyCollected += RumQuestCompletedValue;

                            ActivateLargeTextOverlay(Quests[i].Name, false);

                            Quests.RemoveAt(i);
                            Player.QuestsCompleted++;
                            QuestsDone++;


                           
                            
                            break;

                        // Finishing the raid quest places the cove quest sphere and sailboat at
                        // (366, 70) only if no cove sphere already exists. This avoids a duplicate
                        // if the cove has already been offered by another path.
                        case QuestNames.W1PirateRaid:
                            bool alreadyfound = false;
                            for (int j = 0; j < QuestSpheres.Count; j++)
                            {
                                if (QuestSpheres[j].QuestName == QuestNames.W1PirateCove)
                                {
                                    alreadyfound = true;


                                }
                            }

                            if (alreadyfound == false)
                            {
                                QuestSpheres.Add(new QuestSphere(new Vector3(366, 2, 70), 10.0f, QuestNames.W1PirateCove));
                                FriendlyShips.Add(new FriendlyShip(new Vector3(366, 0, 70), FriendlyShip.ShipType.Sailboat));

                            }


                            GetMoney.Play(SitEffectVol, GlobalPitch, 0.0f);
                            Player.Money += PirateRaidCompletedValue;
                            Player.MoneyCollected += PirateRaidCompletedValue;
                            ActivateLargeTextOverlay(Quests[i].Name, false);
                            Quests.RemoveAt(i);
                            Player.QuestsCompleted++;
                            QuestsDone++;

                            break;

                        // Finishing the cove quest only pays the reward and counts the quest done;
                        // it places no follow-up sphere.
                        case QuestNames.W1PirateCove:


                            GetMoney.Play(SitEffectVol, GlobalPitch, 0.0f);
                            Player.Money += KillPiratesCompletedValue;
                            Player.MoneyCollected += KillPiratesCompletedValue;
                            
                            ActivateLargeTextOverlay(Quests[i].Name, false);

                       
                            Quests.RemoveAt(i);
                            Player.QuestsCompleted++;
                            QuestsDone++;
                            break;

                        // Finishing the find-son quest places the kill-20 quest sphere and a
                        // friendly sailboat at (366, 200).
                        case QuestNames.W1FindSon:

                            QuestSpheres.Add(new QuestSphere(new Vector3(366, 2, 200), 10.0f, QuestNames.W1Kill20Pirates));
                            FriendlyShips.Add(new FriendlyShip(new Vector3(366, 0, 200), FriendlyShip.ShipType.Sailboat));
                            GetMoney.Play(SitEffectVol, GlobalPitch, 0.0f);
                            Player.Money += FindSonCompletedValue;
                            Player.MoneyCollected += FindSonCompletedValue;

                            ActivateLargeTextOverlay(Quests[i].Name, false);

                            Quests.RemoveAt(i);
                            Player.QuestsCompleted++;
                            QuestsDone++;
                            break;

                        // Finishing the kill-20 quest pays Kill20CompletedValue and counts the
                        // quest done; it places no follow-up sphere.
                        case QuestNames.W1Kill20Pirates:

                            GetMoney.Play(SitEffectVol, GlobalPitch, 0.0f);
                            Player.Money += Kill20CompletedValue;
                            Player.MoneyCollected += Kill20CompletedValue;
                            
                            ActivateLargeTextOverlay(Quests[i].Name, false);
                            Quests.RemoveAt(i);
                            Player.QuestsCompleted++;
                            QuestsDone++;
                            break;

                        // The boss quest shows no large text overlay. After paying
                        // Level1BossCompletedValue and counting the quest, it switches straight to
                        // a cutscene.
                        case QuestNames.W1Boss:
                            GetMoney.Play(SitEffectVol, GlobalPitch, 0.0f);
                            Player.Money += Level1BossCompletedValue;
                            Player.MoneyCollected += Level1BossCompletedValue;
                            
                            Quests.RemoveAt(i);
                            Player.QuestsCompleted++;
                            QuestsDone++;
                            ActivateTransition(GameSubState.Cutscene);
                            break;
                            
                    }

                    // These run for every completed quest, the chase quest included, after its
                    // case above has run.
                    QuestComplete.Play(SitEffectVol, GlobalPitch, 0.0f);
                    Autosave(true);
                    


                }





            }



        }

        /// <summary>
        /// The quest spheres are drawn first, then any quest-specific objects.
        /// </summary>
        private void DrawQuests(ref Camera Cam)
        {

        

            for (int i = 0; i < QuestSpheres.Count; i++)
            {
                // Every waiting quest sphere is drawn with the ExclamationPoint model at its own
                // world matrix, whether or not a quest is active.
                DrawQuestSpheres(ref ExclamationPoint, ref QuestSpheres[i].World, ref Cam, true);
            }


            for (int i = 0; i < Quests.Count; i++)
            {
                switch (Quests[i].Name)
                {
                    // Rum bottles are drawn with the SSR model only while a W1FindRum quest is in
                    // Quests. Once that quest is removed, any bottles still left in RumBottles
                    // stop being drawn.
                    case QuestNames.W1FindRum:
                        for (int j = 0; j < RumBottles.Count; j++)
                        {
                            DrawModelFBXLighted(ref SSR, ref RumBottles[j].world, ref Cam, true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Spawn spheres are one-time triggers. When the player is fully inside one, a group of
        /// enemy ships is created at its centre and the sphere is removed so it cannot fire again.
        /// </summary>
        private void UpdateSpawnSpheres()
        {

            for (int i = 0; i < SpawnSpheres.Count; i++)
            {
                if (SpawnSpheres[i].Bounds.Contains(Player.Position) == ContainmentType.Contains)
                {
                    // All groups are untagged Grunts made with the constructor that takes no quest
                    // name, so the tag-based quest checks in UpdateQuests do not count them.
                    // Grunt3 spawns six cannon ships; Grunt3M, Grunt3T and Grunt3K each spawn four
                    // cannon ships plus two missile, torpedo or kamikaze ships in that order;
                    // GruntTM spawns eight: four cannon, two torpedo and two missile.
                    switch (SpawnSpheres[i].Type)
                    {
                        case SpawnSphereType.Grunt3:
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            break;
                        case SpawnSphereType.Grunt3M:
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            break;
                        case SpawnSphereType.Grunt3T:
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            break;
                        case SpawnSphereType.Grunt3K:
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Kamikaze, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Kamikaze, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            break;
                        case SpawnSphereType.GruntTM:
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Cannon, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Torpedo, 0.0f, GlobalDifficulty));
                            EnemyShips.Add(new EnemyShip(SpawnSpheres[i].Bounds.Center, EnemyShip.ShipType.Grunt, EnemyShip.WeaponType.Missile, 0.0f, GlobalDifficulty));

                            break;
                        default:
                            break;
                    }
                    // After the removal, the next sphere shifts into slot i and the loop's i++
                    // passes over it, so it is tested on the next call. A type with no case above
                    // is still removed without spawning anything.
                    SpawnSpheres.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Runs the three level loaders in a fixed order: the text file first, then the terrain,
        /// then the billboards.
        /// </summary>
        private void LoadLevelTerrain()
        {
            LoadTextFile();
            LoadTerrain();
            LoadBillBoards();
        }

    }
}
