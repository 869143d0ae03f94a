/*
 * Runs the pause screen and the storage behind it: saving and loading game slots, reading and
 * writing the save-name list and high scores, plus the scrolling stat ticker and the shop entry
 * prompt. UpdatePause is a per-frame state machine over PauseMenuState (Main, Save, Load,
 * Question), and DrawPause draws the same states from the same shared fields, chiefly the Names
 * slot list and the menu, save and load indices. Storage work needs a connected storageDevice;
 * without one, the Guide device selector is opened asynchronously and FindStorageDevice stores
 * whatever device comes back. Names can be indexed only after LoadSaveNames has run, and
 * operationPending stops a second selector request until a storage call or the PendingCount
 * countdown clears it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace NashRevenge
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Pause State
        
        /// <summary>
        /// Called once per frame while paused. The frame after PauseFirstRun is set does setup only
        /// and reads no input; later frames run the menu. Keyboard checks compare KS with LKS, so a
        /// held key fires once, on the frame it goes down.
        /// </summary>
        private void UpdatePause(GameTime gameTime)
        {
            // PendingCount is set to 200 when a device selection finishes and counts down one per
            // paused frame. On the 199th frame it reaches 1, which clears operationPending so the
            // selector can be requested again; the next frame takes it to 0, where it stays.
            if (PendingCount > 0)
            {
                --PendingCount;

                //This is for Guide calls that have finished lasting how every long they do
                if (PendingCount == 1)
                {
                    operationPending = false;
                }
            }

            // Setup for a new pause: stops rumble and engine audio, resets the load cursor, makes
            // sure save names are available, and puts the menu cursor on the first visible item.
            // That item is index 3 in BorderPirateMode, because the quicksave, load and save
            // entries (0 to 2) are hidden there.
            if (PauseFirstRun)
            {
                //Stop vibration
                ResetVibration();
                //Pause engine sounds
                AttackThemeInstance.Pause();
                // These are paused, not stopped, so the sounds can resume from the same point
                // after the pause ends.
                BoatEngineInstance.Pause();
                //Select a default option on the load menu if needed
                loadGameIndex = 0;
                //Pause the enemy boat engines
                for (int i = 0; i < EnemyBoatSoundInstances.Count; i++)
                {
                    // Each enemy engine instance is also marked not in use before it is paused.
                    EnemyBoatSoundInstances[i].InUse = false;
                    EnemyBoatSoundInstances[i].Instance.Pause();
                }
                // Names are read only once per load (savedNamesLoaded). With no connected device,
                // the selector is opened only when the Guide is not already showing and no request
                // is outstanding; its result arrives later in FindStorageDevice, not on this
                // frame.
                if (storageDevice != null && storageDevice.IsConnected)
                {
                    if (savedNamesLoaded == false)
                        LoadSaveNames(storageDevice);
                }
                else if (Guide.IsVisible == false && operationPending == false)
                {
                    // The callback runs when the player closes the selector. Until then
                    // storageDevice keeps its old value, so save and load stay unavailable.
                    Guide.BeginShowStorageDeviceSelector((AsyncCallback)FindStorageDevice, "");
                    operationPending = true;
                }

                //Set the menu selector
                PauseMenuIndex = BorderPirateMode ? 3 : 0;
                
                //Make sure it only runs once
                PauseFirstRun = false;
            }
            else
            {
                // Outside trial mode the lock screen is cleared every frame, so it can only stay
                // up in a trial.
                if (Guide.IsTrialMode == false)
                {
                    ShowLockScreen = false;
                }

                #region Menu Check
                
                if (ShowLockScreen == false)
                {
                    switch (PauseMenuState)
                    {
                        #region Main
                        case PauseState.Main:

                            // B resumes play. Setting PauseFirstRun again means the next pause
                            // repeats the setup branch.
                            if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                            {
                                MenuSelect.Play(MenuSoundVolume, 0, 0);
                                CurrentSubState = GameSubState.Playing;
                                PauseFirstRun = true;
                            }

                            // Moves the cursor up and wraps around. With six menu names, index 0
                            // wraps to 5; in BorderPirateMode the floor is 3, so 3 wraps to 5 and
                            // items 0 to 2 can never be selected.
                            if (CheckInput(Buttons.LeftThumbstickUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                            {
                                MenuClick.Play(MenuSoundVolume, 0, 0);

                                if (PauseMenuIndex > (BorderPirateMode ? 3 : 0))
                                    PauseMenuIndex--;
                                else
                                    PauseMenuIndex = PauseMenuNames.Count - 1;

                            }

                            // Moving down wraps back to the lowest visible item: from the last
                            // index to 0, or to 3 in BorderPirateMode.
                            if (CheckInput(Buttons.LeftThumbstickDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                            {
                                MenuClick.Play(MenuSoundVolume, 0, 0);

                                if (PauseMenuIndex < PauseMenuNames.Count - 1)
                                    PauseMenuIndex++;
                                else
                                    PauseMenuIndex = BorderPirateMode ? 3 : 0;

                            }

                            // A acts on the highlighted item. The case numbers are positions in
                            // PauseMenuNames, so reordering that list changes what each item does.
                            if (CheckInput(Buttons.A, Player) || (KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)))
                            {
                                MenuSelect.Play(MenuSoundVolume, 0, 0);

                                switch (PauseMenuIndex)
                                {
                                    #region Quicksave
                                    // Quicksave. In a trial it only raises the lock screen; in
                                    // BorderPirateMode it does nothing. Without a device it asks
                                    // for one, and the player must choose Quicksave again
                                    // afterwards.
                                    case 0:
                                        {
                                            if (Guide.IsTrialMode == false)
                                            {
                                                if (BorderPirateMode == false)
                                                {
                                                    if (storageDevice != null && storageDevice.IsConnected)
                                                    {
                                                        if (savedNamesLoaded == false)
                                                            LoadSaveNames(storageDevice);

                                                        // Names[1] is the quicksave slot set up in
                                                        // RecoverSaveNameData. LoadSaveNames must run first
                                                        // so that the Names list exists; it stays empty
                                                        // when the names could not be read.
                                                        if (Names.Count > 1)
                                                            SaveGame(storageDevice, Names[1]);
                                                        // Autosave(false) also writes the same game state
                                                        // into Names[0], the most recent slot, without the
                                                        // autosave message. A quicksave therefore updates
                                                        // both slot 0 and slot 1.
                                                        Autosave(false);
                                                    }
                                                    else if (Guide.IsVisible == false && operationPending == false)
                                                    {
                                                        Guide.BeginShowStorageDeviceSelector((AsyncCallback)FindStorageDevice, "");
                                                        operationPending = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ShowLockScreen = true;
                                            }
                                            break;
                                        }
                                    #endregion
                                    #region Load
                                    // Opens the Load page. Names are loaded first so that the page
                                    // draws the current slot list on its first frame.
                                    case 1:
                                        {
                                            if (Guide.IsTrialMode == false)
                                            {
                                                if (BorderPirateMode == false)
                                                {
                                                    if (storageDevice != null && storageDevice.IsConnected)
                                                    {
                                                        if (savedNamesLoaded == false)
                                                            LoadSaveNames(storageDevice);

                                                        PauseMenuState = PauseState.Load;
                                                        loadGameIndex = 0;
                                                    }
                                                    else if (Guide.IsVisible == false && operationPending == false)
                                                    {
                                                        Guide.BeginShowStorageDeviceSelector((AsyncCallback)FindStorageDevice, "");
                                                        operationPending = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ShowLockScreen = true;
                                            }
                                            break;
                                        }
                                    #endregion
                                    #region Save
                                    // Opens the Save page. saveGameIndex keeps its last value,
                                    // unlike loadGameIndex, which is reset to 0.
                                    case 2:
                                        {
                                            if (Guide.IsTrialMode == false)
                                            {
                                                if (BorderPirateMode == false)
                                                {
                                                    if (storageDevice != null && storageDevice.IsConnected)
                                                    {
                                                        if (savedNamesLoaded == false)
                                                            LoadSaveNames(storageDevice);

                                                        PauseMenuState = PauseState.Save;
                                                    }
                                                    else if (Guide.IsVisible == false && operationPending == false)
                                                    {
                                                        Guide.BeginShowStorageDeviceSelector((AsyncCallback)FindStorageDevice, "");
                                                        operationPending = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ShowLockScreen = true;
                                            }
                                            break;
                                        }
                                    #endregion
                                    #region Shop
                                    // Enters the shop directly from the pause menu. This is the
                                    // one item still reachable in BorderPirateMode besides End
                                    // Current Game and Back.
                                    case 3:
                                        TransferToTimbersMenu();
                                        HasBeenToTimbers = true;
                                        break;
                                    #endregion
                                    #region End Current Game
                                    // Asks for confirmation. LastPauseState records where B on the
                                    // question should return to.
                                    case 4:
                                        {
                                            PauseMenuState = PauseState.Question;
                                            LastPauseState = PauseState.Main;
                                            break;
                                        }
                                    #endregion
                                    #region  Back
                                    // Same effect as pressing B on the main page.
                                    case 5:
                                        {
                                            MenuSelect.Play(MenuSoundVolume, 0, 0);
                                            CurrentSubState = GameSubState.Playing;
                                            PauseFirstRun = true;
                                            break;
                                        }
                                    #endregion
                                    default: break;
                                }
                            }
                            break;
                        #endregion
                        #region Save
                        // Save page. Only slots from index 2 upward can be chosen here, so the
                        // most-recent and quicksave slots are written only by Autosave and
                        // Quicksave.
                        case PauseState.Save:
                            {
                                if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                                {
                                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                                    PauseMenuState = PauseState.Main;
                                }

                                if (CheckInput(Buttons.LeftThumbstickUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                                {
                                    MenuClick.Play(MenuSoundVolume, 0, 0);

                                    
                                    // Cursor range is 2 to Names.Count - 1. With six names: moving
                                    // up from 2 gives 5, and moving down from 5 gives 2.
                                    if (saveGameIndex > 2)
                                        saveGameIndex--;
                                    else
                                        saveGameIndex = Names.Count - 1;
                                    
                                }

                                if (CheckInput(Buttons.LeftThumbstickDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                                {
                                    MenuClick.Play(MenuSoundVolume, 0, 0);

                                    if (saveGameIndex < Names.Count - 1)
                                        saveGameIndex++;
                                    else
                                        saveGameIndex = 2;

                                }


                                // With no connected device the page still moves the cursor but
                                // cannot save. B still returns to Main.
                                if (storageDevice != null && storageDevice.IsConnected)
                                {
                                    // A needs a fresh press, so the A that opened this page does
                                    // not save into a slot the player has not chosen. An empty
                                    // Names list (the save names could not be read) has no slot.
                                    if (((KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)) ||
                                        CheckInput(Buttons.A, Player)) && saveGameIndex < Names.Count)
                                    {
                                        // Returning to Main right away lets the main page draw
                                        // "Game Saved" for as many frames as SaveGame set in
                                        // ShowGameSavedNotificationCount.
                                        SaveGame(storageDevice, Names[saveGameIndex]);
                                        PauseMenuState = PauseState.Main;
                                    }
                                }
                                break;
                            }
                        #endregion
                        #region Load
                        // Load page. Unlike Save, every slot from 0 is listed, so the most recent
                        // save and the quicksave can be loaded.
                        case PauseState.Load:
                            {
                                if (CheckInput(Buttons.LeftThumbstickUp, Player) || (KS.IsKeyDown(Keys.Up) && LKS.IsKeyUp(Keys.Up)))
                                {
                                    MenuClick.Play(MenuSoundVolume, 0, 0);

                                    // Cursor range is 0 to Names.Count - 1, wrapping at both ends.
                                    if (loadGameIndex > 0)
                                        loadGameIndex--;
                                    else
                                        loadGameIndex = Names.Count - 1;

                                }

                                if (CheckInput(Buttons.LeftThumbstickDown, Player) || (KS.IsKeyDown(Keys.Down) && LKS.IsKeyUp(Keys.Down)))
                                {
                                    MenuClick.Play(MenuSoundVolume, 0, 0);

                                    if (loadGameIndex < Names.Count - 1)
                                        loadGameIndex++;
                                    else
                                        loadGameIndex = 0;

                                }

                                if (storageDevice != null && storageDevice.IsConnected)
                                {
                                    // A needs a fresh press, so the A that opened this page does
                                    // not load a slot the player has not chosen.
                                    if ((KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)) ||
                                        CheckInput(Buttons.A, Player))
                                    {
                                        // The select sound plays on each A press, whether or not
                                        // the load then succeeds.
                                        MenuSelect.Play(MenuSoundVolume, 0, 0);


                                        // LoadSaveNames can run here even though the names were
                                        // already loaded on entry, because a newly selected device
                                        // can change the list. If they still could not be read,
                                        // Names is empty and there is no slot to load.
                                        if (savedNamesLoaded == false)
                                            LoadSaveNames(storageDevice);

                                        // loadGameIndex can outlast a change to Names (for example
                                        // after a different device is chosen), so it is checked
                                        // against the current count before indexing.
                                        if (loadGameIndex < Names.Count)
                                            LoadGame(storageDevice, Names[loadGameIndex]);

                                        // LoadGame clears ShowGameLoadedNotificationCount and sets
                                        // it to 100 only when a file was found and read, so play
                                        // resumes only after a successful load. A missing file
                                        // keeps the player on the Load page.
                                        if (ShowGameLoadedNotificationCount > 0)
                                        {
                                            PauseMenuState = PauseState.Main;
                                            CurrentSubState = GameSubState.Playing;
                                            PauseFirstRun = true;
                                        }
                                    }
                                }
                                // B is checked after A, so on a frame where a load succeeds the
                                // state has already moved to Main; B then only sets Main again.
                                if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                                {
                                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                                    PauseMenuState = PauseState.Main;
                                }
                                break;
                            }
                        #endregion
                        #region Question
                        // Confirmation for ending the current game. A leaves to a menu; B goes
                        // back to the page that asked.
                        case PauseState.Question:
                            {
                                //Yes
                                if (CheckInput(Buttons.A, Player) ||(KS.IsKeyDown(Keys.A) && LKS.IsKeyUp(Keys.A)))
                                {
                                    MenuSelect.Play(MenuSoundVolume, 0, 0);

                                    //Return to Start Menu
                                    if (BorderPirateMode)
                                    {
                                        // In BorderPirateMode the game returns to the border menu,
                                        // and the score is added to the high-score list only when
                                        // it is not zero. Otherwise it returns to the main menu.
                                        // The matching FirstRun flag is set so that menu redoes
                                        // its own setup.
                                        ActivateTransition(GameSubState.BorderMenu);
                                        BorderMenuFirstRun = true;

                                        //Save Pirate Score
                                        if (BorderPirateScore != 0)
                                            AddHighScore(BorderPirateScore);
                                    }
                                    else
                                    {
                                        ActivateTransition(GameState.Menu);
                                        MainMenuFirstRun = true;
                                    }
                                    //Send the pause function into its first run mode for next use
                                    PauseMenuState = PauseState.Main;
                                    // Main plus PauseFirstRun means the next pause opens on the
                                    // main page with full setup.
                                    PauseFirstRun = true;
                                }
                                //No
                                else if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                                {
                                    MenuSelect.Play(MenuSoundVolume, 0, 0);
                                    // Returns to whichever page set LastPauseState; in this file
                                    // that is always Main.
                                    PauseMenuState = LastPauseState;
                                }
                                break;
                            }
                        #endregion
                        default: break;
                    }
                }
                #endregion
                #region Locked Content Check
                else
                {
                    // While the lock screen is up, menu input is skipped and only UpdateLock and B
                    // (to close it) are handled.
                    UpdateLock();

                    if (CheckInput(Buttons.B, Player) || (KS.IsKeyDown(Keys.B) && LKS.IsKeyUp(Keys.B)))
                    {
                        MenuSelect.Play(MenuSoundVolume, 0, 0);
                        ShowLockScreen = false;
                    }
                }
                #endregion


            }
            // Runs on every paused frame, the setup frame included, so base game components keep
            // updating during pause.
            base.Update(gameTime);
        }

        #endregion
        #region Scrolling Text

        /// <summary>
        /// Handles the speed and function of text that scrolls along the bottom of the screen.
        /// </summary>
        private void UpdateScrolling()
        {
            // The ticker moves one character every fourth call: the counter runs 4, 3, 2, 1, and
            // on reaching 0 the text is rebuilt and the counter is reset.
            ScrollTextCount--;
            if (ScrollTextCount <= 0)
            {
                ScrollTextCount = 4;
                #region Set Text
                //Data that is displayed by scrolling text, also can be seen pausing the game
                //Note: be careful to add only letters that should be displayed
                int dataSize = 48;
                // The window starts at ScrollTextPosition. rawText is rebuilt from live player
                // stats each time, so the ticker always shows current numbers.
                int index = ScrollTextPosition;
                ScrollingText = "";
                String rawText = ("  Pirates Killed:" + Player.PiratesKilled +
                                ", Quests Completed:" + Player.QuestsCompleted +
                                ", Damage Taken:" + Player.DamageTaken +
                                ", Damage Given:" + Player.DamageGiven +
                                ", Money Collected:" + Player.MoneyCollected +
                                ", Scrolling Stuff is Fun yay    ");

                // Copies 48 characters starting at index and wraps to 0 at the end of rawText. For
                // example, if rawText is 200 characters long and index is 190, the window is
                // characters 190 to 199 followed by 0 to 37. A string shorter than 48 simply
                // repeats.
                for (int i = 0; i < dataSize; i++)
                {
                    ScrollingText += rawText[index];
                    if (index == rawText.Length - 1)
                        index = 0;
                    else
                        index++;
                }

                // Advancing the start by one each rebuild is what makes the text appear to scroll
                // left. The start wraps to 0 after the last character.
                if (ScrollTextPosition == rawText.Length - 1)
                    ScrollTextPosition = 0;
                else
                    ScrollTextPosition++;



                #endregion

                //This code does not physically move the text, as we feed it one letter at a time with a cleverly calculated index
            }
        }

        #endregion
        #region Draw Pause

        /// <summary>
        /// Draws the pause screen for the current PauseMenuState inside a single Begin/End pair.
        /// Most text is drawn twice: in black offset by one pixel as a shadow, then in its colour
        /// on top.
        /// </summary>
        private void DrawPause()
        {
            spriteBatch.Begin();
            // The background is drawn 50 pixels down from the top-left corner, and all text
            // positions below are absolute screen coordinates.
            spriteBatch.Draw(PauseBackground, new Vector2(0, 50), Color.White);

            #region Text Position
            
            // Menu rows start at y 350 and are 40 pixels apart. The selector image sits 50 pixels
            // left of the text.
            const float BorderX = 485;
            const float BorderY = 350;
            float InitialBorderOffset = 50;
            #endregion
            #region Draw Text

            switch (PauseMenuState)
            {
                #region Main Pause
                case PauseState.Main:


                    // BorderPirateMode shows the current score at y 270 and the top entry of
                    // ScoreList about 95 pixels lower. An empty ScoreList shows a blank high
                    // score.
                    if (BorderPirateMode)
                    {
                        //First
                        spriteBatch.DrawString(spriteFont, "Score: \n" + BorderPirateScore, new Vector2(BorderX + 1, 270 + 1), Color.Black);
                        spriteBatch.DrawString(spriteFont, "Score: \n" + BorderPirateScore, new Vector2(BorderX + 0, 270 + 0), PauseTextColor);

                        //Second
                        spriteBatch.DrawString(spriteFont, "High Score: \n" + ((ScoreList.Count > 0) ? ScoreList[0].Score.ToString() : "") , new Vector2(BorderX + 1, 270 + 96), Color.Black);
                        spriteBatch.DrawString(spriteFont, "High Score: \n" + ((ScoreList.Count > 0) ? ScoreList[0].Score.ToString() : ""), new Vector2(BorderX + 0, 270 + 95), PauseTextColor);
                    }
                    // Row y comes from the item's own index, not its visible position. In
                    // BorderPirateMode the first drawn item, index 3, sits at 350 + 120 = 470,
                    // which leaves room for the score panel above.
                    for (int i = BorderPirateMode ? 3 : 0; i < PauseMenuNames.Count; i++)
                    {
                        spriteBatch.DrawString(spriteFont,
                                               PauseMenuNames[i],
                                               Vector2.One + new Vector2(BorderX, BorderY + 40 * (i)),
                                               Color.Black);
                        // Only the highlighted row gets the selected colour and the selector
                        // image.
                        if (i == PauseMenuIndex)
                        {
                            //Selected text
                            spriteBatch.DrawString(spriteFont,
                                                   PauseMenuNames[i],
                                                   new Vector2(BorderX, BorderY + 40 * (i)),
                                                   PauseSelectedTextColor);


                            spriteBatch.Draw(SelectorOverlay,
                                             new Vector2(BorderX - InitialBorderOffset, BorderY + 40 * (i)),
                                             Color.White);
                        }
                        else
                        {
                            //Normal text
                            spriteBatch.DrawString(spriteFont,
                                                   PauseMenuNames[i],
                                                   new Vector2(BorderX, BorderY + 40 * (i)),
                                                   PauseTextColor);
                        }
                    }
                    
                    // These notification counters count down once per drawn frame, so their length
                    // depends on how often DrawPause runs. A value of 100 shows the message for
                    // 100 draws of this page.
                    if (ShowGameSavedNotificationCount > 0)
                    {
                        ShowGameSavedNotificationCount--;
                        spriteBatch.DrawString(spriteFont,
                                               "Game Saved",
                                               SaveLoadTextPos,
                                               Color.Green);
                    }

                    break;
                #endregion
                #region Save
                case PauseState.Save:
                    {
                        // Slot names are drawn at three quarters size so that longer names, such
                        // as a saved date and time, fit the column.
                        float SaveLoadButtonScale = .75f;
                        // The Save page starts at index 2 to match the range saveGameIndex can
                        // take in UpdatePause.
                        for (int i = 2; i < Names.Count; i++)
                        {
                            spriteBatch.DrawString(spriteFont,
                                Names[i].DisplayName,
                                                   Vector2.One + new Vector2(BorderX, BorderY + 40 * (i)),
                                                   Color.Black, 0, Vector2.Zero, SaveLoadButtonScale, SpriteEffects.None, 0);
                            if (i == saveGameIndex)
                            {
                                //Selected text
                                spriteBatch.DrawString(spriteFont,
                                    Names[i].DisplayName,
                                                   new Vector2(BorderX, BorderY + 40 * (i)),
                                                   PauseSelectedTextColor, 0, Vector2.Zero, SaveLoadButtonScale, SpriteEffects.None, 0);


                                spriteBatch.Draw(SelectorOverlay,
                                                 new Vector2(BorderX - InitialBorderOffset, BorderY + 40 * (i)),
                                                 Color.White);
                            }
                            else
                            {
                                //Normal text
                                spriteBatch.DrawString(spriteFont,
                                      Names[i].DisplayName,
                                                       new Vector2(BorderX, BorderY + 40 * (i)),
                                                       PauseTextColor, 0, Vector2.Zero, SaveLoadButtonScale, SpriteEffects.None, 0);
                            }
                        }

                        // Set by LoadGame when a file is missing or cannot be read.
                        if (ShowInvalidFileNotificationCount > 0)
                        {
                            ShowInvalidFileNotificationCount--;
                            spriteBatch.DrawString(spriteFont,
                                                   "Invalid Storage Selection",
                                                   new Vector2(400, 400),
                                                   Color.Green);
                        }

                        if (ShowGameSavedNotificationCount > 0)
                        {
                            ShowGameSavedNotificationCount--;
                            spriteBatch.DrawString(spriteFont,
                                                   "Game Saved",
                                                   SaveLoadTextPos,
                                                   Color.Green);
                        }

                        break;
                    }
                #endregion
                #region Load
                case PauseState.Load:
                    {
                        float SaveLoadButtonScale = .75f;
                        // All slots are listed from row 0. With six names the rows run from y 350
                        // to 550.
                        for (int i = 0; i < Names.Count; i++)
                        {
                            spriteBatch.DrawString(spriteFont,
                                Names[i].DisplayName,
                                                   Vector2.One + new Vector2(BorderX, BorderY + 40 * (i)),
                                                   Color.Black, 0, Vector2.Zero, SaveLoadButtonScale, SpriteEffects.None, 0);
                            if (i == loadGameIndex)
                            {
                                //Selected text
                                spriteBatch.DrawString(spriteFont,
                                    Names[i].DisplayName,
                                                   new Vector2(BorderX, BorderY + 40 * (i)),
                                                   PauseSelectedTextColor, 0, Vector2.Zero, SaveLoadButtonScale, SpriteEffects.None, 0);


                                spriteBatch.Draw(SelectorOverlay,
                                                 new Vector2(BorderX - InitialBorderOffset, BorderY + 40 * (i)),
                                                 Color.White);
                            }
                            else
                            {
                                //Normal text
                                spriteBatch.DrawString(spriteFont,
                                      Names[i].DisplayName,
                                                       new Vector2(BorderX, BorderY + 40 * (i)),
                                                       PauseTextColor, 0, Vector2.Zero, SaveLoadButtonScale, SpriteEffects.None, 0);
                            }
                        }

                        if (ShowInvalidFileNotificationCount > 0)
                        {
                            ShowInvalidFileNotificationCount--;
                            spriteBatch.DrawString(spriteFont,
                                                   "Invalid Storage Selection",
                                                   new Vector2(400, 400),
                                                   Color.Green);
                        }

                        // LoadGame sets this, but a successful load moves the pause state to Main
                        // in the same update. This page therefore shows "Game Loaded" only while
                        // the state is still Load.
                        if (ShowGameLoadedNotificationCount > 0)
                        {
                            ShowGameLoadedNotificationCount--;
                            spriteBatch.DrawString(spriteFont,
                                                   "Game Loaded",
                                                   SaveLoadTextPos,
                                                   Color.Green);
                        }

                        break;
                    }
                #endregion
                #region Question
                case PauseState.Question:
                    {
                        // The three question lines sit at rows 0, 1 and 2 of the menu grid. All
                        // shadows are drawn first, then the coloured text.
                        spriteBatch.DrawString(spriteFont,
                                               "Are You Sure",
                                               Vector2.One + new Vector2(BorderX, BorderY + 0),
                                               Color.Black);
                        spriteBatch.DrawString(spriteFont,
                                               "A - Main Menu",
                                               Vector2.One + new Vector2(BorderX, BorderY + 40),
                                               Color.Black);
                        spriteBatch.DrawString(spriteFont,
                                               "B - Back",
                                               Vector2.One + new Vector2(BorderX, BorderY + 80),
                                               Color.Black);


                        spriteBatch.DrawString(spriteFont,
                                               "Are You Sure",
                                               new Vector2(BorderX, BorderY + 0),
                                               PauseTextColor);
                        spriteBatch.DrawString(spriteFont,
                                               "A - Main Menu",
                                               new Vector2(BorderX, BorderY + 40),
                                               PauseSelectedTextColor);
                        spriteBatch.DrawString(spriteFont,
                                               "B - Back",
                                               new Vector2(BorderX, BorderY + 80),
                                               PauseSelectedTextColor);
                        break;
                    }
                #endregion
                default: break;
            }
            // The lock overlay is drawn after the menu, so it covers it.
            if (ShowLockScreen)
            {
                DrawLock();
            }
            #endregion

            // The transition is drawn last, so it covers the lock overlay and the menu.
            DrawTransition();

            spriteBatch.End();
        }

        #endregion
        #region Save & Load

        /// <summary>
        /// Callback for the device selector. A null device (none chosen) leaves storage
        /// unavailable, but the PendingCount countdown still starts.
        /// </summary>
        private void FindStorageDevice(IAsyncResult result)
        {
            //Find the storage device
            storageDevice = Guide.EndShowStorageDeviceSelector(result);
            // Starts the 200-frame countdown that UpdatePause uses to clear operationPending.
            PendingCount = 200;
            if (storageDevice != null)
            {
                // Names are reloaded here only when a device had been chosen before. On the first
                // selection the lazy savedNamesLoaded checks in UpdatePause load them instead.
                if (StorageDeviceWasConnected == true)
                {
                    LoadSaveNames(storageDevice);
                }
                StorageDeviceWasConnected = true;
            }
        }

        /// <summary>
        /// The automatic save function - can be set to display text upon completion
        /// </summary>
        private void Autosave(bool DisplayText)
        {
            //Save Game If There's a connected Storage Device and the save names were read
            if (storageDevice != null && storageDevice.IsConnected && Names.Count > 0)
            {
                SaveGame(storageDevice, Names[0]);
                if (DisplayText)
                {
                    // The caller-visible signal is ShowAutoSaved with AutoSaveCount frames.
                    ShowAutoSaved = true;
                    AutoSaveCount = 100;
                    // -1 keeps "Game Saved", which SaveGame just set to 100, from also being drawn
                    // on the pause pages.
                    ShowGameSavedNotificationCount = -1;
                }
            }
        }

        /// <summary>
        /// Bring up the current game's saves for loading
        /// </summary>
        private void AutoLoad()
        {
            //Display the load page
            PauseMenuState = PauseState.Load;
            // If PauseFirstRun is set when the pause begins, its setup branch resets loadGameIndex
            // to 0 again.
            loadGameIndex = 0;

            //Activate the pause state with the first run flag
            ActivateTransition(GameSubState.Paused);
        }

        private void SaveHighScore()
        {
            // Copies the in-memory ScoreList into LeaderBoard so that the serializer writes the
            // current scores.
            LeaderBoard.HighScoreData = ScoreList.ToArray();
            SaveHighScores(storageDevice);
        }

        /// <summary>
        /// Writes gameData as XML to the slot's file, then updates the slot's display name and
        /// rewrites the whole save-name list. Any exception inside is swallowed. On failure only
        /// operationPending is cleared, so no "Game Saved" appears.
        /// </summary>
        private void SaveGame(StorageDevice storageDevice, SaveName inName)
        {
            // SetGameData runs before the file is opened.
            SetGameData();

            try
            {
                using StorageContainer container = storageDevice.OpenContainer("Nash Revenge Save Data");
                // The slot's filePath is relative to the container, so each slot maps to one file
                // in "Nash Revenge Save Data".
                string filePath = Path.Combine(container.Path, inName.filePath);
                using FileStream fs = new FileStream(filePath, FileMode.Create);
                XmlSerializer serializer = new XmlSerializer(typeof(GameData));
                serializer.Serialize(fs, gameData);
                fs.Close();
                container.Dispose();

                operationPending = false;
                // Shows "Game Saved" for 100 draws of the pause page.
                ShowGameSavedNotificationCount = 100;

                SaveName newSave = inName;

                // Only player slots (Type 0) are renamed, with the current date and time when the
                // UI language is English and "NR Save" otherwise. Most-recent (Type 1) and
                // quicksave (Type 2) keep their fixed names.
                if (newSave.Type == 0)
                {
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en")
                        newSave.DisplayName = DateTime.Now.ToString();
                    else
                        newSave.DisplayName = "NR Save";

                }


                // SaveName is a struct, so newSave is a copy and must be written back.
                // PositionIndex has to match the slot's place in Names, or the wrong entry is
                // replaced.
                Names[newSave.PositionIndex] = newSave;
                // The updated list is saved at once, so the new display name is still there after
                // a restart.
                savedNamesOnDevice.SaveNames = Names.ToArray();
                SaveSaveNames(storageDevice);

            }
            catch
            {
                operationPending = false;
            }
        }
        /// <summary>
        /// Reads a slot's XML back into gameData and applies it with RecoverGameData. On success
        /// ShowGameLoadedNotificationCount becomes 100; otherwise it stays 0 and
        /// ShowInvalidFileNotificationCount becomes 100.
        /// </summary>
        private void LoadGame(StorageDevice storageDevice, SaveName inName)
        {
            // Cleared first so that the caller can treat a positive value as a successful load.
            ShowGameLoadedNotificationCount = 0;
            try
            {
                using StorageContainer container = storageDevice.OpenContainer("Nash Revenge Save Data");
                string filePath = Path.Combine(container.Path, inName.filePath);

                // A slot with no file, or one that cannot be read, sets the invalid notification
                // instead of the loaded one, so UpdatePause keeps the player on the Load page.
                if (File.Exists(filePath))
                {
                    using FileStream fs = new FileStream(filePath, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(GameData));
                    // A deserialize failure jumps to the catch, skipping RecoverGameData, so the
                    // current game state is left as it was.
                    gameData = (GameData)serializer.Deserialize(fs);
                    fs.Close();
                    operationPending = false;
                    container.Dispose();
                    // Applied only after the file is fully read and the container is released.
                    RecoverGameData();
                    ShowGameLoadedNotificationCount = 100;
                }
                else
                {
                    ShowInvalidFileNotificationCount = 100;
                    container.Dispose();
                    operationPending = false;
                }


            }
            catch
            {
                ShowInvalidFileNotificationCount = 100;
                operationPending = false;
            }
        }
        /// <summary>
        /// Overwrites the save-name list file with savedNamesOnDevice. There is no try here, so
        /// failures reach the caller; both callers in this file call it inside a try.
        /// </summary>
        private void SaveSaveNames(StorageDevice storageDevice)
        {
            StorageContainer container = storageDevice.OpenContainer("Nash Revenge Save Data");
            string filePath = Path.Combine(container.Path, "SaveNamesList1.sav");
            FileStream fs = new FileStream(filePath, FileMode.Create);
            XmlSerializer serializer = new XmlSerializer(typeof(SaveNameData));
            serializer.Serialize(fs, savedNamesOnDevice);
            fs.Close();
            container.Dispose();
            operationPending = false;
        }
        /// <summary>
        /// Overwrites the high-score file with LeaderBoard. There is no try here, so errors reach
        /// the caller.
        /// </summary>
        private void SaveHighScores(StorageDevice storageDevice)
        {
            StorageContainer container = storageDevice.OpenContainer("Nash Revenge Save Data");
            string filePath = Path.Combine(container.Path, "HighScoreList1.sav");
            FileStream fs = new FileStream(filePath, FileMode.Create);
            XmlSerializer serializer = new XmlSerializer(typeof(LeaderBoardData));
            serializer.Serialize(fs, LeaderBoard);
            fs.Close();
            container.Dispose();
            operationPending = false;
        }
        /// <summary>
        /// Reads the high-score file into LeaderBoard and rebuilds ScoreList from it. When the file
        /// does not exist, default scores are set up and written out. Read errors are swallowed,
        /// and ScoreList is left as it was.
        /// </summary>
        private void LoadHighScores(StorageDevice storageDevice)
        {
            try
            {
                StorageContainer container = storageDevice.OpenContainer("Nash Revenge Save Data");
                string filePath = Path.Combine(container.Path, "HighScoreList1.sav");

                if (File.Exists(filePath))
                {


                    FileStream fs = new FileStream(filePath, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(LeaderBoardData));
                    LeaderBoard = (LeaderBoardData)serializer.Deserialize(fs);
                    fs.Close();
                    operationPending = false;
                    container.Dispose();
                    // Called after the container is disposed, because RecoverHighScoreData may
                    // open the container again to write.
                    RecoverHighScoreData(true);
                }
                else
                {
                    container.Dispose();
                    // Writes the defaults through the storageDevice field, not this method's
                    // parameter.
                    RecoverHighScoreData(false);
                    operationPending = false;
                }


            }
            catch
            {
                operationPending = false;
            }
        }
        /// <summary>
        /// Loads the slot list into Names from the save-name file, or creates and saves the default
        /// slots when the file is absent.
        /// </summary>
        private void LoadSaveNames(StorageDevice storageDevice)
        {
            try
            {
                //Open a storage container.
                using StorageContainer container = storageDevice.OpenContainer("Nash Revenge Save Data");

                //Get the path of the save game.
                string filePath = Path.Combine(container.Path, "SaveNamesList1.sav");

                //Open the file.
                if (File.Exists(filePath))
                {

                    using FileStream fs = new FileStream(filePath, FileMode.Open);

                    //Read the data from the file.
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveNameData));
                    // Replaces savedNamesOnDevice with the file's contents.
                    savedNamesOnDevice = (SaveNameData)serializer.Deserialize(fs);

                    fs.Close();
                    operationPending = false;
                    container.Dispose();

                    // Called after the container is released, because the not-found path writes
                    // through a new container.
                    RecoverSaveNameData(true);
                }
                else
                {
                    container.Dispose();
                    RecoverSaveNameData(false);
                    operationPending = false;
                }
                // Set only when no exception occurred, so a failed read leaves it false and the
                // next check tries again.
                savedNamesLoaded = true;

            }
            catch
            {
                operationPending = false;
            }
        }
        /// <summary>
        /// true: ScoreList becomes a list copied from the loaded array. false: SetupLeaderboard
        /// fills ScoreList with defaults, which are then saved.
        /// </summary>
        private void RecoverHighScoreData(bool DataFound)
        {
            if (DataFound)
            {
                ScoreList = new System.Collections.Generic.List<NHighScore>(LeaderBoard.HighScoreData);
            }
            else
            {
                //No Save Found, Initialize High Scores
                SetupLeaderboard();
                LeaderBoard.HighScoreData = ScoreList.ToArray();
                // Exceptions from this write surface in LoadHighScores' catch.
                SaveHighScores(storageDevice);
            }
        }
        /// <summary>
        /// true: Names becomes a list copied from the stored array, with as many slots as the file
        /// held. false: six default slots are built and saved.
        /// </summary>
        private void RecoverSaveNameData(bool DataFound)
        {
            if (DataFound)
            {
                // A new list, so later edits to Names do not change savedNamesOnDevice.SaveNames
                // until it is reassigned.
                Names = new System.Collections.Generic.List<SaveName>(savedNamesOnDevice.SaveNames);
            }
            else
            {
                // Default layout: slot 0 is the most recent save (Type 1), slot 1 is the quicksave
                // (Type 2), and slots 2 to 5 are player slots (Type 0). Each slot's PositionIndex
                // equals its index in Names, which SaveGame relies on when writing a slot back.
                Names.Clear();
                // The same struct variable is reused for every slot. Each Add stores a copy, so
                // changing sn afterwards does not change entries already added.
                SaveName sn;
                sn.DisplayName = "Most Recent Save";
                sn.filePath = "Nash0000A.sav";
                sn.Type = 1;
                sn.PositionIndex = 0;
                Names.Add(sn);

                sn.DisplayName = "Quicksave";
                sn.filePath = "Nash0000Q.sav";
                sn.Type = 2;
                sn.PositionIndex = 1;
                Names.Add(sn);

                sn.DisplayName = "New Save";
                sn.filePath = "Nash00001.sav";
                sn.Type = 0;
                sn.PositionIndex = 2;
                Names.Add(sn);

                sn.DisplayName = "New Save";
                sn.filePath = "Nash00002.sav";
                sn.Type = 0;
                sn.PositionIndex = 3;
                Names.Add(sn);

                sn.DisplayName = "New Save";
                sn.filePath = "Nash00003.sav";
                sn.Type = 0;
                sn.PositionIndex = 4;
                Names.Add(sn);

                sn.DisplayName = "New Save";
                sn.filePath = "Nash00004.sav";
                sn.Type = 0;
                sn.PositionIndex = 5;
                Names.Add(sn);

                // The defaults are written at once, so the next LoadSaveNames finds a file.
                savedNamesOnDevice.SaveNames = Names.ToArray();
                SaveSaveNames(storageDevice);
            }
        }
        #endregion
        #region Timbers

        private void UpdateTimbers()
        {
            // The prompt shows only out of combat while the player's ship overlaps the shop's
            // contact area. X then opens the shop.
            if (InCombat == false && Player.ShipBounds.Intersects(RickTimbers.ContactBounds) == true)
            {
                DrawTimbersNotification = true;

                // X is read only while the prompt is showing.
                if (CheckInput(Buttons.X, Player) || (KS.IsKeyDown(Keys.X) && LKS.IsKeyUp(Keys.X)))
                {
                    MenuClick.Play(MenuSoundVolume, 0, 0);
                    TransferToTimbersMenu();
                }
            }
            else
            {
                DrawTimbersNotification = false;
            }
        }

        private void TransferToTimbersMenu()
        {
            // Starts the transition to the Timbers sub-state and fills the shop's purchasable
            // items.
            ActivateTransition(GameSubState.Timbers);
                DeterminePurchaseableItems();
        }

        /// <summary>
        /// The "X to Enter" Notification
        /// </summary>
        private void DrawTimbersNotificationImage()
        {
            // Has no Begin or End, so it must be called between spriteBatch.Begin and End. Both
            // lines are drawn at twice the font size.
            spriteBatch.DrawString(spriteFont, "Press X to Enter", new Vector2(250, 200), Color.Orange, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
            spriteBatch.DrawString(spriteFont, "Rick Timbers Shop", new Vector2(400, 300), Color.Orange, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
        }
        #endregion
    }
}
