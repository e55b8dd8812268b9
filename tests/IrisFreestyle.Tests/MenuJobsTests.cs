/*
 * xUnit tests that drive the main menu's jobs by pressing keys through the shared program fixture,
 * running frames, and then checking screen states, focus, config values and score tables, often by
 * reading private fields through reflection. Choose is the usual entry: it waits for the menu with
 * WaitFor, moves the focus down with MoveTo and presses Enter. StartGame and EndGame bracket a
 * real match for the pause tests. The tests share global state: the config, the high score tables,
 * the trial flag and the storage device. Each test copies what it changes and puts it back in a
 * finally block, and the constructor and Dispose put back the next difficulty and the menu's
 * focus.
 */
using System;
using System.IO;
using System.Reflection;
using Gravity;
using Gravity.Game_Objects;
using LorlaRix;
using LorlaRix.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IrisFreestyle.Tests
{
    /// <summary>
    /// The jobs of the main menu driven with the keyboard as a user does (how to play, options, high scores,
    /// accomplishments, credits, tell your friends, purchase, storage, quit, pause), and the rules they rest on.
    /// Each test starts and ends with the main menu shown over the visualizer; it leaves the menu's focus on
    /// New Game and the chosen difficulty as it found them.
    /// </summary>
    [Collection("Program")]
    public class MenuJobsTests : IDisposable
    {
        /// <summary>
        /// One program instance is shared by every test in the "Program" collection, so what one
        /// test leaves on screen is what the next one starts from.
        /// </summary>
        private readonly ProgramFixture m_oFixture;
        private readonly Difficulty m_eNextDifficulty;

        public MenuJobsTests(ProgramFixture oFixture)
        {
            m_oFixture = oFixture;
            // xUnit builds a new instance for each test, so this holds the value from before the
            // current test, for example before DifficultyLocks picks Extreme or Epic.
            m_eNextDifficulty = Globals.NextDifficulty;
        }

        public void Dispose()
        {
            Globals.NextDifficulty = m_eNextDifficulty;
            // Focus is reset by pressing keys, not by setting the field, so the frame's own focus
            // handling stays consistent.
            Frame oFrame = (Frame)Field(Core.mMainMenuScreen, "m_oMainFrame");
            Control oNewGame = (Control)Field(Core.mMainMenuScreen, "m_oBtnNewGame");
            // At most 12 presses, so a menu that never reaches New Game cannot hang cleanup.
            // Nothing is pressed while the menu is not shown.
            for (int i = 0; i < 12 && m_oFixture.MainMenuShown && oFrame.FocusedControl != oNewGame; i++)
            {
                m_oFixture.Press(Keys.Down);
            }
        }

        private GravityCore Core
        {
            // Shorthand for the fixture's core, which owns every screen used below.
            get { return m_oFixture.Core; }
        }

        #region Helpers

        private static object Field(object oObject, string szName)
        {
            // Reads an instance field, public or private, by name. A misspelled name makes
            // GetField return null, and the GetValue call then throws a NullReferenceException
            // that fails the test.
            return oObject.GetType().GetField(szName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oObject);
        }

        /// <summary>Runs until the screen is the open overlay of the visualizer and has faded in, as a user waits to see it.</summary>
        private void WaitFor(Screen oScreen)
        {
            // Both conditions are needed: the overlay is set before the screen finishes opening,
            // and keys sent too early could be lost. 10 is the RunUntil limit.
            Assert.True(m_oFixture.RunUntil(() => Core.mVisualizerScreen.Overlay == oScreen && oScreen.ScreenState == ScreenState.Open, 10), oScreen.GetType().Name + " did not open");
            // Extra running time so the fade-in ends before the next key press.
            m_oFixture.RunFor(0.3);
        }

        /// <summary>Runs until the prompt is shown and has faded in (it takes keys only then).</summary>
        private void WaitFor(PopUpPrompt oPrompt)
        {
            // A prompt has no screen state of its own to poll, so Visible is the signal. The 0.6
            // that follows covers its longer fade.
            Assert.True(m_oFixture.RunUntil(() => oPrompt.Visible, 5), "the prompt did not show");
            m_oFixture.RunFor(0.6);
        }

        /// <summary>Presses the key until the control in the screen's field has the focus of the screen's frame.</summary>
        private void MoveTo(Screen oScreen, string szControl, Keys eKey)
        {
            Frame oFrame = (Frame)Field(oScreen, "m_oMainFrame");
            Control oTarget = (Control)Field(oScreen, szControl);
            // Each press is followed by a short run so the frame handles the key before the focus
            // is compared again. Twelve tries is more than any menu here needs to cycle round.
            for (int i = 0; i < 12 && oFrame.FocusedControl != oTarget; i++)
            {
                m_oFixture.Press(eKey);
                m_oFixture.RunFor(0.05);
            }
            // Fails with the expected control named if twelve presses never reached it.
            Assert.Same(oTarget, oFrame.FocusedControl);
        }

        /// <summary>On the main menu: moves down to the item and presses Enter.</summary>
        private void Choose(string szButton)
        {
            WaitFor(Core.mMainMenuScreen);
            // The main menu's items are reached by moving down only.
            MoveTo(Core.mMainMenuScreen, szButton, Keys.Down);
            m_oFixture.Press(Keys.Enter);
        }

        /// <summary>The volume of the media stand-in's player (its MediaPlayer shares its name with MonoGame's).</summary>
        private static float PlayerVolume()
        {
            // The type is fetched by its full name from the assembly that holds GameConfig, so the
            // player that this program actually drives is the one read. Volume is static, hence
            // the null target.
            return (float)typeof(GameConfig).Assembly.GetType("Microsoft.Xna.Framework.Media.MediaPlayer").GetProperty("Volume").GetValue(null);
        }

        /// <summary>What a new start loads: the config the program saved on the stand-in's device.</summary>
        private static GameConfig LoadSavedConfig()
        {
            // The same device, folder and file name that SaveConfig writes to. Storage_ reads the
            // raw file under the fixture's StorageFolder at the matching path.
            return GameConfig.LoadFromFile(GravityCore.ms_oMainStorageDevice, "Gravity", "GravityConfig.dat");
        }

        /// <summary>New Game (answering No to a first-run How to Play prompt) on Noob, player 1 starts: the game runs.</summary>
        private void StartGame()
        {
            Choose("m_oBtnNewGame");
            m_oFixture.RunFor(0.7);
            // The prompt appears only while the config's bShowHowToPlayPrompt flag is set. Back
            // answers No and goes on to the difficulty screen.
            if (Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible)
            {
                m_oFixture.Press(Keys.Back);
            }
            WaitFor(Core.mSelectDifficultyScreen);
            // Up to m_oBtnEasy, the item shown as Noob.
            MoveTo(Core.mSelectDifficultyScreen, "m_oBtnEasy", Keys.Up);
            m_oFixture.Press(Keys.Enter);
            WaitFor(Core.mPlayerSelectScreen);
            // Without this wait, the Enter below would arrive before the screen accepts it.
            m_oFixture.RunFor(1.0); // the Start hint fades in first
            m_oFixture.Press(Keys.Enter);
            // GameStarted alone is not enough: the overlay must also be cleared so that keys reach
            // the game and not a screen.
            Assert.True(m_oFixture.RunUntil(() => Globals.GameStarted && Core.mVisualizerScreen.Overlay == null, 10), "the game did not start");
        }

        /// <summary>Ends the running game by the game's own rule (a player without mass dies) and goes from the results to the menu.</summary>
        private void EndGame()
        {
            foreach (PlayerWell oPlayer in GravityGame.ms_oPlayerWells)
            {
                // Every player loses all of its tokens. The game's end check then fires, and the
                // results screen opens.
                oPlayer.RemoveTokens(oPlayer.m_nNumTokens, true);
            }
            WaitFor(Core.mGameResultsScreen);
            m_oFixture.RunFor(0.5);
            // Back leaves the results and returns to the menu.
            m_oFixture.Press(Keys.Back);
            WaitFor(Core.mMainMenuScreen);
        }

        #endregion

        #region How to Play

        [Fact]
        public void HowToPlay_ThreePagesForwardAndBack_AndTheFirstNewGameOffersIt()
        {
            // Forces the first-run state, so New Game is sure to offer How to Play whatever an
            // earlier test left.
            Globals.mGameConfig.bShowHowToPlayPrompt = true; // as a new config has it

            Choose("m_oBtnHowToPlay");
            WaitFor(Core.mHowToPlayScreen);
            // Enter, Enter goes from page 1 to page 3, and Back, Back returns to page 1. The
            // screen stays open on every step, so Back only closes it from page 1.
            foreach (Keys eKey in new Keys[] { Keys.Enter, Keys.Enter, Keys.Back, Keys.Back })
            {
                m_oFixture.Press(eKey);
                m_oFixture.RunFor(0.1);
                Assert.Equal(ScreenState.Open, Core.mHowToPlayScreen.ScreenState);
            }
            m_oFixture.Press(Keys.Back); // Close on page 1
            WaitFor(Core.mMainMenuScreen);

            Choose("m_oBtnNewGame");
            WaitFor(Core.mMainMenuScreen.mShowHowToPlayPrompt);
            // The flag is cleared as soon as the prompt is shown, before it is answered. This is
            // why the prompt appears only once.
            Assert.False(Globals.mGameConfig.bShowHowToPlayPrompt);
            m_oFixture.Press(Keys.Enter); // Yes: How to Play, then the difficulty
            WaitFor(Core.mHowToPlayScreen);
            m_oFixture.Press(Keys.Enter);
            m_oFixture.Press(Keys.Enter);
            // Enter on the last page closes the screen. Because it was reached from New Game, the
            // difficulty screen follows instead of the menu.
            m_oFixture.Press(Keys.Enter); // Close on page 3
            WaitFor(Core.mSelectDifficultyScreen);
            // Back from the difficulty screen returns to the menu, ready for the next Choose.
            m_oFixture.Press(Keys.Back);

            Choose("m_oBtnNewGame"); // asked only once
            WaitFor(Core.mSelectDifficultyScreen);
            // With the flag now false, New Game goes straight to the difficulty screen.
            Assert.False(Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible);
            m_oFixture.Press(Keys.Back);
            WaitFor(Core.mMainMenuScreen);
        }

        #endregion

        #region Options

        [Fact]
        public void Options_InvertColorsAndMusicVolume_ReachTheScreenAndPlayer_AndAreKeptInTheConfig()
        {
            // The config object is held, not copied, so the changes made through the screen show
            // up in oConfig directly.
            GameConfig oConfig = Globals.mGameConfig;
            bool bInvert = oConfig.bInvertColors;
            float fMusicVolume = oConfig.MusicVolume;
            try
            {
                Choose("m_oBtnOptions");
                WaitFor(Core.mOptionsScreen);

                // Up and Down go one item up and down the screen (Game Rumble at the bottom, Music Volume at the top), round the ends
                MoveTo(Core.mOptionsScreen, "m_oBtnGameRumble", Keys.Down);
                // From Game Rumble, two Up presses go through Pop Up Text to Invert Colors.
                foreach (string szItem in new string[] { "m_oBtnPopUpText", "m_oBtnInvertColors" })
                {
                    m_oFixture.Press(Keys.Up);
                    Assert.Same(Field(Core.mOptionsScreen, szItem), ((Frame)Field(Core.mOptionsScreen, "m_oMainFrame")).FocusedControl);
                }
                // Three Down presses from Invert Colors go through Pop Up Text and Game Rumble,
                // then wrap to Music Volume at the top.
                foreach (string szItem in new string[] { "m_oBtnPopUpText", "m_oBtnGameRumble", "m_oTrkMusicVolume" })
                {
                    m_oFixture.Press(Keys.Down);
                    Assert.Same(Field(Core.mOptionsScreen, szItem), ((Frame)Field(Core.mOptionsScreen, "m_oMainFrame")).FocusedControl);
                }
                // Up from the top item wraps to the bottom one.
                m_oFixture.Press(Keys.Up);
                Assert.Same(Field(Core.mOptionsScreen, "m_oBtnGameRumble"), ((Frame)Field(Core.mOptionsScreen, "m_oMainFrame")).FocusedControl);

                MoveTo(Core.mOptionsScreen, "m_oBtnInvertColors", Keys.Up);
                // Enter on a toggle flips the value in the config at once, before any save.
                m_oFixture.Press(Keys.Enter);
                Assert.Equal(!bInvert, oConfig.bInvertColors);
                m_oFixture.RunFor(0.2);
                Color[] aoCorner = new Color[1];
                // After a short run to draw a frame, one pixel near the top-left corner is read
                // back from the back buffer to check that the inversion reached the screen.
                GameCore.GraphicsDevice.GetBackBufferData(new Rectangle(2, 2, 1, 1), aoCorner, 0, 1);
                Assert.Equal(oConfig.bInvertColors ? Color.White : Color.Black, aoCorner[0]); // the black space around the arena

                MoveTo(Core.mOptionsScreen, "m_oTrkMusicVolume", Keys.Down);
                // Holding Left moves the slider down for half a second, so some volume must be
                // lost.
                m_oFixture.Hold(0.5, Keys.Left);
                Assert.True(oConfig.MusicVolume < fMusicVolume);
                // The player is expected at half the config value, to 3 decimal places. For
                // example, a config volume of 0.8 gives a player volume of 0.4.
                Assert.Equal(oConfig.MusicVolume * 0.5f, PlayerVolume(), 3);

                m_oFixture.Press(Keys.Back);
                WaitFor(Core.mMainMenuScreen);

                // Saving and then loading from the device shows that both settings survive into
                // the next start.
                Core.SaveConfig(false);
                GameConfig oLoaded = LoadSavedConfig();
                Assert.Equal(oConfig.bInvertColors, oLoaded.bInvertColors);
                Assert.Equal(oConfig.MusicVolume, oLoaded.MusicVolume);
            }
            finally
            {
                // Old values are put back and saved again, so the file on the device also matches
                // them for later tests.
                oConfig.bInvertColors = bInvert;
                oConfig.MusicVolume = fMusicVolume;
                Core.SaveConfig(false);
            }
        }

        #endregion

        #region High Scores

        [Fact]
        public void HighScores_PageUpDownCycleTheFourTables_EmptyRowsSayNoHighScoreSet()
        {
            HighScores oExtreme = Globals.GetHighScores(Difficulty.Extreme);
            // The arrays are cloned so the finally block can restore the originals even if
            // AddScore writes into the same arrays.
            int[] anScores = (int[])oExtreme.mHighScores.Clone();
            string[] aszNames = (string[])oExtreme.mNames.Clone();
            try
            {
                // The Extreme table is expected to hold only this score, which is why row 0 is
                // checked below and rows 1 to 9 are expected empty.
                Globals.GetHighScores(Difficulty.Extreme).AddScore(12345, "Tester");

                Choose("m_oBtnHighScores");
                WaitFor(Core.mHighScoresScreen);
                Difficulty eFirst = (Difficulty)Field(Core.mHighScoresScreen, "m_eCurrentViewedDifficulty");
                // The screen opens on the table of the difficulty that New Game would use next.
                Assert.Equal(Globals.NextDifficulty, eFirst);

                // Label texts in enum order, indexed by the difficulty's int value.
                string[] aszDifficulties = new string[] { "Noob", "Normal", "Epic", "ex7r3m3!" };
                bool bSawExtreme = false;
                for (int i = 1; i <= 4; i++)
                {
                    m_oFixture.Press(Keys.PageDown);
                    Difficulty eViewed = (Difficulty)Field(Core.mHighScoresScreen, "m_eCurrentViewedDifficulty");
                    // Each PageDown advances one table and wraps after four. For example, with
                    // eFirst at 2 and i at 3, (2 + 3) % 4 gives table 1.
                    Assert.Equal((Difficulty)(((int)eFirst + i) % 4), eViewed);
                    // (v + 3) % 4 is the previous table with wrapping. For a viewed value of 0,
                    // this gives index 3, the last text.
                    Assert.Equal(aszDifficulties[((int)eViewed + 3) % 4], ((Label)Field(Core.mHighScoresScreen, "m_oLblPreviousDiff")).Text);
                    Assert.Equal(aszDifficulties[((int)eViewed + 1) % 4], ((Label)Field(Core.mHighScoresScreen, "m_oLblNextDiff")).Text);
                    if (eViewed == Difficulty.Extreme)
                    {
                        bSawExtreme = true;
                        System.Collections.Generic.List<Label> aoNames = (System.Collections.Generic.List<Label>)Field(Core.mHighScoresScreen, "m_oNameLabels");
                        System.Collections.Generic.List<Label> aoScores = (System.Collections.Generic.List<Label>)Field(Core.mHighScoresScreen, "m_oScoreLabels");
                        Assert.Equal("Tester", aoNames[0].Text);
                        // The score is shown with a thousands separator.
                        Assert.Equal("12,345", aoScores[0].Text);
                        for (int nRow = 1; nRow < 10; nRow++)
                        {
                            Assert.Equal("[No High Score Set]", aoNames[nRow].Text);
                        }
                    }
                }
                // Four presses visit every table, so Extreme must have been seen once.
                Assert.True(bSawExtreme);
                m_oFixture.Press(Keys.PageUp);
                // After four PageDowns the view is back at eFirst, and PageUp steps back one,
                // which is the same as three steps forward.
                Assert.Equal((Difficulty)(((int)eFirst + 3) % 4), (Difficulty)Field(Core.mHighScoresScreen, "m_eCurrentViewedDifficulty"));

                // Enter closes the screen as well as Back does.
                m_oFixture.Press(Keys.Enter);
                WaitFor(Core.mMainMenuScreen);
            }
            finally
            {
                oExtreme.mHighScores = anScores;
                oExtreme.mNames = aszNames;
            }
        }

        #endregion

        #region Accomplishments

        [Fact]
        public void Accomplishments_ShowTheSignedInGamersLevels_AndAreKeptInTheConfig()
        {
            // The level is kept as an int so it can be cast back for restoring.
            int nOld = (int)Accomplishments.IsAccomplishmentUnlocked("Tester", AccomplishmentID.Score10K);
            try
            {
                // Accomplishments are stored per gamer name. "Tester" is the signed-in gamer the
                // screen shows.
                Accomplishments.SetAccomplishment("Tester", AccomplishmentID.Score10K, AccomplishmentLevel.Silver);

                Choose("m_oBtnAccomplishments");
                WaitFor(Core.mAccomplishmentsScreen);
                Assert.Equal("Tester", ((Label)Field(Core.mAccomplishmentsScreen, "m_oLblPlayerName")).Text);
                System.Collections.Generic.List<Label> aoLevels = (System.Collections.Generic.List<Label>)Field(Core.mAccomplishmentsScreen, "m_oAccompUnlockLevels");
                // A Silver level is displayed with the text "Normal".
                Assert.Equal("Normal", aoLevels[(int)AccomplishmentID.Score10K].Text);
                for (int i = 0; i < 10; i++)
                {
                    // Every accomplishment with a stored level of 0 must read "Locked". The loop
                    // assumes 10 accomplishments.
                    if (Globals.mGameConfig.AccompDict["Tester"][i] == 0)
                        Assert.Equal("Locked", aoLevels[i].Text);
                }

                m_oFixture.Press(Keys.PageDown); // one gamer: nobody to switch to
                Assert.Equal("Tester", ((Label)Field(Core.mAccomplishmentsScreen, "m_oLblPlayerName")).Text);
                m_oFixture.Press(Keys.Back);
                WaitFor(Core.mMainMenuScreen);

                Core.SaveConfig(false);
                // The level set in memory is written by SaveConfig and read back from the device.
                Assert.Equal((int)AccomplishmentLevel.Silver, LoadSavedConfig().AccompDict["Tester"][(int)AccomplishmentID.Score10K]);
            }
            finally
            {
                // The old level is restored and saved again, so the file does not keep Silver.
                Accomplishments.SetAccomplishment("Tester", AccomplishmentID.Score10K, (AccomplishmentLevel)nOld);
                Core.SaveConfig(false);
            }
        }

        #endregion

        #region Credits, Tell your Friends

        [Fact]
        public void Credits_OpenAndCloseWithEnterOrBackspace()
        {
            // The same open-and-close round is run once with each key.
            foreach (Keys eKey in new Keys[] { Keys.Enter, Keys.Back })
            {
                Choose("m_oBtnCredits");
                WaitFor(Core.mCreditsScreen);
                m_oFixture.Press(eKey);
                WaitFor(Core.mMainMenuScreen);
            }
        }

        [Fact]
        public void TellYourFriends_TheMessageGoesNowhereWithoutAnError()
        {
            Choose("m_oBtnTellYourFriends");
            m_oFixture.RunFor(0.7);
            // Sending the message must not raise the invalid-friends prompt, and the menu stays
            // open with nothing else on top.
            Assert.False(Core.mMainMenuScreen.mInvalidFriendsPrompt.Visible);
            Assert.True(m_oFixture.MainMenuShown);
            Assert.Equal(ScreenState.Open, Core.mMainMenuScreen.ScreenState);
        }

        #endregion

        #region Purchase

        [Fact]
        public void Purchase_InTrial_MenuAndEpicOfferTheMarketplace_WhichBuysNothing()
        {
            // A precondition: the fixture runs in trial mode, which the rest of the test depends
            // on.
            Assert.True(Guide.IsTrialMode);

            Choose("m_oBtnUnlock"); // "Purchase G!"
            m_oFixture.RunFor(0.7);
            Assert.False(Core.mMainMenuScreen.mInvalidPurchasePrompt.Visible);
            Assert.True(Guide.IsTrialMode);
            // Purchase G! stays focusable because nothing was bought.
            Assert.True(((Control)Field(Core.mMainMenuScreen, "m_oBtnUnlock")).IsFocusable);

            Choose("m_oBtnNewGame");
            m_oFixture.RunFor(0.7);
            if (Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible)
            {
                m_oFixture.Press(Keys.Back);
            }
            WaitFor(Core.mSelectDifficultyScreen);
            // m_oBtnHard is the Epic item, which is locked in trial.
            MoveTo(Core.mSelectDifficultyScreen, "m_oBtnHard", Keys.Down);
            // In trial, the accept hint on the Epic item reads "Unlock" instead of "Accept".
            Assert.Equal("Unlock", ((Label)Field(Core.mSelectDifficultyScreen, "m_oCtrlAcceptLabel")).Text);
            m_oFixture.Press(Keys.Enter);
            // Enter on the locked Epic item offers the purchase prompt instead of starting a game.
            WaitFor(Core.mSelectDifficultyScreen.mPurchasePrompt);
            m_oFixture.Press(Keys.Enter); // Yes: the marketplace
            m_oFixture.RunFor(0.7);
            Assert.False(Core.mSelectDifficultyScreen.mInvalidPurchasePrompt.Visible);
            Assert.True(Guide.IsTrialMode);
            // mNextState stays None, so nothing moves on to player selection.
            Assert.Equal(GameStateSwitch.None, Core.mSelectDifficultyScreen.mNextState); // no game on Epic
            Assert.Equal(ScreenState.Open, Core.mSelectDifficultyScreen.ScreenState);

            m_oFixture.Press(Keys.Back);
            WaitFor(Core.mMainMenuScreen);
        }

        [Fact]
        public void DifficultyLocks_EpicOpensOnceBought_ExtremeOnceAllAccomplishmentsAreEpic()
        {
            // Null records that no entry existed, so the finally block removes the key instead of
            // putting back stale levels.
            int[] anAccomplishments = Globals.mGameConfig.AccompDict.ContainsKey("Tester") ? (int[])Globals.mGameConfig.AccompDict["Tester"].Clone() : null;
            try
            {
                Choose("m_oBtnNewGame");
                m_oFixture.RunFor(0.7);
                if (Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible)
                {
                    m_oFixture.Press(Keys.Back);
                }
                WaitFor(Core.mSelectDifficultyScreen);

                // Extreme stays locked while one accomplishment is below Epic
                for (int i = 0; i < 10; i++)
                {
                    // Accomplishment 0 is set to Silver and the other nine to Gold, so exactly one
                    // is below the level that unlocks Extreme.
                    Accomplishments.SetAccomplishment("Tester", (AccomplishmentID)i, i == 0 ? AccomplishmentLevel.Silver : AccomplishmentLevel.Gold);
                }
                MoveTo(Core.mSelectDifficultyScreen, "m_oBtnExtreme", Keys.Down);
                m_oFixture.Press(Keys.Enter);
                m_oFixture.RunFor(0.3);
                // Enter on locked Extreme does nothing: no next state is set.
                Assert.Equal(GameStateSwitch.None, Core.mSelectDifficultyScreen.mNextState);

                // Raising the last one to Gold meets the rule. The focus then leaves Extreme and
                // comes back before Enter is pressed again.
                Accomplishments.SetAccomplishment("Tester", (AccomplishmentID)0, AccomplishmentLevel.Gold);
                MoveTo(Core.mSelectDifficultyScreen, "m_oBtnHard", Keys.Up);
                MoveTo(Core.mSelectDifficultyScreen, "m_oBtnExtreme", Keys.Down);
                m_oFixture.Press(Keys.Enter);
                WaitFor(Core.mPlayerSelectScreen);
                // Accepting Extreme sets it as the difficulty for the next game.
                Assert.Equal(Difficulty.Extreme, Globals.NextDifficulty);
                m_oFixture.Press(Keys.Back);
                WaitFor(Core.mSelectDifficultyScreen);

                // Epic: bought while it has the focus, the screen unlocks it at once
                MoveTo(Core.mSelectDifficultyScreen, "m_oBtnHard", Keys.Up);
                // Leaving trial mode while Epic has the focus.
                Guide.SimulateTrialMode = false;
                // One short run lets the screen update the hint for the focused item.
                m_oFixture.RunFor(0.1);
                Assert.Equal("Accept", ((Label)Field(Core.mSelectDifficultyScreen, "m_oCtrlAcceptLabel")).Text);
                m_oFixture.Press(Keys.Enter);
                WaitFor(Core.mPlayerSelectScreen);
                // Epic is now accepted like any unlocked difficulty.
                Assert.Equal(Difficulty.Hard, Globals.NextDifficulty);
                Guide.SimulateTrialMode = true; // before the menu sees the full version and hides Purchase G! for good
                m_oFixture.Press(Keys.Back);
                WaitFor(Core.mSelectDifficultyScreen);
                m_oFixture.Press(Keys.Back);
                WaitFor(Core.mMainMenuScreen);
            }
            finally
            {
                // Trial mode is always restored, even if an assert failed while the full version
                // was simulated.
                Guide.SimulateTrialMode = true;
                if (anAccomplishments != null)
                    Globals.mGameConfig.AccompDict["Tester"] = anAccomplishments;
                else
                    Globals.mGameConfig.AccompDict.Remove("Tester");
            }
        }

        #endregion

        #region Storage

        [Fact]
        public void Storage_DecliningPlaysWithoutSaving_ChoosingTheDeviceLoadsTheConfig()
        {
            GameConfig oSaved = Globals.mGameConfig;
            // The config is saved first, so the file's bytes are a known reference for the
            // no-saving check.
            Core.SaveConfig(false);
            string szFile = Path.Combine(m_oFixture.StorageFolder, "Gravity", "GravityConfig.dat");
            byte[] abSaved = File.ReadAllBytes(szFile);
            try
            {
                // A start where no device is obtained: the program asks, No asks again, Yes plays without saving
                GravityCore.ms_bSimulateDeviceNotObtained = true;
                // With no config and no device, the running program goes through its start-up path
                // again and asks for storage.
                Globals.mGameConfig = null;
                GravityCore.ms_oMainStorageDevice = null;
                WaitFor(Core.mSavePrompt);
                // The save prompt is shown on its own, with no screen over the visualizer.
                Assert.Null(Core.mVisualizerScreen.Overlay);
                // Back answers No, and the program asks again.
                m_oFixture.Press(Keys.Back);
                WaitFor(Core.mSavePrompt);
                // Enter answers Yes: play without saving.
                m_oFixture.Press(Keys.Enter);
                WaitFor(Core.mMainMenuScreen);
                Assert.True(GravityCore.ms_bIgnoreStorageDevice);
                Assert.NotNull(Globals.mGameConfig);
                // A fresh config is made, not the one that was saved.
                Assert.NotSame(oSaved, Globals.mGameConfig);

                Globals.mGameConfig.bShowPopUpText = !oSaved.bShowPopUpText;
                Core.SaveConfig(false);
                // While the device is ignored, SaveConfig leaves the file byte for byte as it was,
                // even after a setting changed.
                Assert.Equal(abSaved, File.ReadAllBytes(szFile));

                // A start where the device is chosen: the saved config is loaded
                GravityCore.ms_bSimulateDeviceNotObtained = false;
                GravityCore.ms_bIgnoreStorageDevice = false;
                // The menu is closed at once; the test then waits for the program to obtain a
                // device.
                Core.mVisualizerScreen.Overlay.CloseInstantly();
                Assert.True(m_oFixture.RunUntil(() => GravityCore.ms_oMainStorageDevice != null, 5));
                WaitFor(Core.mMainMenuScreen);
                // The values match the saved config, not the fresh one whose pop-up setting was
                // flipped.
                Assert.Equal(oSaved.bShowPopUpText, Globals.mGameConfig.bShowPopUpText);
                Assert.Equal(oSaved.bInvertColors, Globals.mGameConfig.bInvertColors);
            }
            finally
            {
                GravityCore.ms_bSimulateDeviceNotObtained = false;
                GravityCore.ms_bIgnoreStorageDevice = false;
                // If the test failed before a device was obtained, this waits for one, so later
                // tests have storage.
                if (GravityCore.ms_oMainStorageDevice == null)
                {
                    m_oFixture.RunUntil(() => GravityCore.ms_oMainStorageDevice != null, 5);
                }
                // Waits for the menu, which every test expects at its start.
                m_oFixture.RunUntil(() => m_oFixture.MainMenuShown, 5);
            }
        }

        #endregion

        #region Quit, Pause

        [Fact]
        public void Quit_WithoutAGame_ExitsTheProgramAtOnce()
        {
            int nExiting = 0;
            // The handler counts exit requests and cancels each one, so the test process keeps
            // running.
            EventHandler<ExitingEventArgs> oHandler = delegate(object oSender, ExitingEventArgs e) { nExiting++; e.Cancel = true; };
            m_oFixture.Program.Exiting += oHandler;
            try
            {
                Choose("m_oBtnQuit");
                Assert.True(m_oFixture.RunUntil(() => nExiting > 0, 5), "Quit G! did not exit");
                // Without a game running, Quit exits at once with no confirmation prompt.
                Assert.False(Core.mMainMenuScreen.mExitGamePrompt.Visible);
            }
            finally
            {
                m_oFixture.Program.Exiting -= oHandler;
                // The exit was cancelled: open the visualizer again, which then shows the menu
                Core.mMainMenuScreen.mNextState = GameStateSwitch.None;
                Core.mVisualizerScreen.Overlay = null;
                // Activating and opening the visualizer again brings the menu back for the next
                // test.
                Core.mVisualizerScreen.Activate();
                Core.mVisualizerScreen.Open();
                WaitFor(Core.mMainMenuScreen);
            }
        }

        [Fact]
        public void Pause_DeleteOpensTheMenuOnResume_BackspaceResumes_NewGameAndQuitAskFirst()
        {
            int nExiting = 0;
            EventHandler<ExitingEventArgs> oHandler = delegate(object oSender, ExitingEventArgs e) { nExiting++; e.Cancel = true; };
            m_oFixture.Program.Exiting += oHandler;
            // The Noob table is copied because the game played below may record a score in it.
            HighScores oNoob = Globals.GetHighScores(Difficulty.Easy);
            int[] anScores = (int[])oNoob.mHighScores.Clone();
            string[] aszNames = (string[])oNoob.mNames.Clone();
            try
            {
                StartGame();
                // Waits until the start countdown ends, so game time is counting before the pause.
                Assert.True(m_oFixture.RunUntil(() => GravityGame.ms_fStartCountdownTimer <= 0.0f, 10), "the match did not start");

                // Delete during a game pauses it and shows the menu over the game.
                m_oFixture.Press(Keys.Delete);
                WaitFor(Core.mMainMenuScreen);
                Assert.True(Globals.bIsPaused);
                // While paused, the menu's focus starts on Resume.
                Assert.Same(Field(Core.mMainMenuScreen, "m_oBtnResume"), ((Frame)Field(Core.mMainMenuScreen, "m_oMainFrame")).FocusedControl);
                float fTime = GravityGame.ms_oGravityWellManager.m_fTotalGameTime;
                m_oFixture.RunFor(0.5);
                // Game time does not move while the menu is open.
                Assert.Equal(fTime, GravityGame.ms_oGravityWellManager.m_fTotalGameTime);

                // Back on the pause menu resumes the game.
                m_oFixture.Press(Keys.Back); // resume
                Assert.True(m_oFixture.RunUntil(() => Core.mVisualizerScreen.Overlay == null, 5));
                m_oFixture.RunFor(0.5);
                Assert.False(Globals.bIsPaused);
                // Game time moves again after resuming.
                Assert.True(GravityGame.ms_oGravityWellManager.m_fTotalGameTime > fTime);

                // Pausing again. Choose then waits for the menu before moving to New Game.
                m_oFixture.Press(Keys.Delete);
                Choose("m_oBtnNewGame");
                // During a game, New Game asks first.
                WaitFor(Core.mMainMenuScreen.mNewGamePrompt);
                m_oFixture.Press(Keys.Back); // No: the game goes on
                m_oFixture.RunFor(0.3);
                Assert.Equal(ScreenState.Open, Core.mMainMenuScreen.ScreenState);

                Choose("m_oBtnQuit");
                WaitFor(Core.mMainMenuScreen.mExitGamePrompt);
                // Back answers No, so the exit count must stay at 0 and the game remains started.
                m_oFixture.Press(Keys.Back); // No: nothing quits
                m_oFixture.RunFor(0.5);
                Assert.Equal(0, nExiting);
                Assert.True(Globals.GameStarted);

                // Back resumes, and EndGame then ends the match through the game's own rule.
                m_oFixture.Press(Keys.Back); // resume, then the game ends
                Assert.True(m_oFixture.RunUntil(() => Core.mVisualizerScreen.Overlay == null, 5));
                EndGame();
                // After the results screen, no game is running.
                Assert.False(Globals.GameStarted);
            }
            finally
            {
                m_oFixture.Program.Exiting -= oHandler;
                // The old Noob table is restored in case this match recorded a score.
                oNoob.mHighScores = anScores;
                oNoob.mNames = aszNames;
            }
        }

        #endregion
    }
}
