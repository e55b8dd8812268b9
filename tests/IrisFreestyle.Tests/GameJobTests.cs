/*
 * Drives the game end to end through the ProgramFixture shared by the "Program" collection. One
 * test presses keys from the main menu through difficulty and player select, plays a match, and
 * goes on to the results, the high scores and the saved config. The other tests start a match
 * directly with Game.NewGame and advance it with StepFrame, which calls GravityGame.Update with
 * fixed 1/30 s frames while the fixture's main menu stays up. Private fields of the score texts
 * and result screens are read by reflection. Each test puts back the difficulty, the pop-up
 * setting and the Tester accomplishments in finally, because later tests run against the same
 * program.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Gravity;
using Gravity.Editing.Widgets.Space;
using Gravity.Game_Objects;
using Gravity.Screens;
using Gravity.UI;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IrisFreestyle.Tests
{
    // The job "play a game of G!": driven by keys from the main menu to the results, the high scores and the
    // saved config; and the rules a game rests on, stepped frame by frame through GravityGame while the main menu stays up.
    [Collection("Program")]
    public class GameJobTests
    {
        /// <summary>
        /// The fixed frame length StepFrame advances by. Comet speed checks multiply velocity by
        /// it.
        /// </summary>
        private const float mc_fFrame = 1.0f / 30.0f;
        /// <summary>
        /// The signed-in gamer's name; player 1's results and high score entries are expected to
        /// carry it.
        /// </summary>
        private const string mc_szGamertag = "Tester";

        /// <summary>
        /// Flags for the private instance fields that ShownTexts, ResultText and HighScoreLabel
        /// read.
        /// </summary>
        private static readonly BindingFlags ms_ePrivate = BindingFlags.Instance | BindingFlags.NonPublic;

        private readonly ProgramFixture m_oFixture;
        /// <summary>
        /// Total game time passed to Update. It grows by one frame per StepFrame, and xUnit builds
        /// a new test object per test, so it starts at 0 each time.
        /// </summary>
        private double m_fGameSeconds;
        /// <summary>
        /// The next three fields hold values StartGame saves and EndGame or
        /// RestoreTesterAccomplishments put back.
        /// </summary>
        private Difficulty m_eNextDifficulty;
        private bool m_bShowPopUpText;
        private int[] m_anAccomplishments;

        public GameJobTests(ProgramFixture oFixture)
        {
            m_oFixture = oFixture;
        }

        private GravityCore Core
        {
            get { return m_oFixture.Core; }
        }

        private GravityGame Game
        {
            // The game the visualizer screen runs; StepFrame updates it directly, bypassing the
            // fixture's loop.
            get { return Core.mVisualizerScreen.m_oGravityGame; }
        }

        [Fact]
        public void PlayingAGame_ByKeys_FromNewGameThroughDifficultyAndPlayersToTheResultsTheHighScoresAndStorage()
        {
            Assert.True(m_oFixture.MainMenuShown);
            Assert.True(m_oFixture.RunUntil(() => Core.mMainMenuScreen.ScreenState == ScreenState.Open));
            // Accomplishments saved before play, because playing as Tester can earn some and
            // change the shared config.
            SaveTesterAccomplishments();
            try
            {
                // New Game -> (first time: "Show How to Play?" -> Backspace) -> difficulty, focused on Normal
                m_oFixture.Press(Keys.Enter);
                // The how-to-play prompt appears only on the first New Game, so either outcome is
                // accepted here.
                Assert.True(m_oFixture.RunUntil(() => Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible || IsOpen(Core.mSelectDifficultyScreen)));
                if (Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible)
                {
                    m_oFixture.RunFor(0.7);
                    m_oFixture.Press(Keys.Back);
                }
                Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mSelectDifficultyScreen)));
                m_oFixture.RunFor(0.3);

                // Epic stays locked in trial: it offers the purchase, Backspace declines
                m_oFixture.Press(Keys.Down);
                m_oFixture.RunFor(0.3);
                m_oFixture.Press(Keys.Enter);
                Assert.True(m_oFixture.RunUntil(() => Core.mSelectDifficultyScreen.mPurchasePrompt.Visible));
                m_oFixture.RunFor(0.7);
                m_oFixture.Press(Keys.Back);
                Assert.True(m_oFixture.RunUntil(() => !Core.mSelectDifficultyScreen.mPurchasePrompt.Visible));
                Assert.True(IsOpen(Core.mSelectDifficultyScreen));

                // Up twice: Noob
                m_oFixture.Press(Keys.Up);
                m_oFixture.RunFor(0.3);
                m_oFixture.Press(Keys.Up);
                m_oFixture.RunFor(0.3);
                m_oFixture.Press(Keys.Enter);
                Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mPlayerSelectScreen)));
                Assert.Equal(Difficulty.Easy, Globals.NextDifficulty);

                // Player 1 is joined already: Enter starts the match with the countdown
                m_oFixture.RunFor(1.0);
                m_oFixture.Press(Keys.Enter);
                // The match counts as running once no overlay is left and the state is InProgress.
                Assert.True(m_oFixture.RunUntil(() => Core.mVisualizerScreen.Overlay == null && GravityGame.ms_eMainGameState == GravityMainGameState.InProgress));
                Assert.Single(GravityGame.ms_oPlayerWells);
                Assert.Equal(Difficulty.Easy, Globals.CurrentDifficulty);
                PlayerWell oPlayer = GravityGame.ms_oPlayerWells[0];
                // The countdown texts come through the score text manager; GO! is allowed up to 10
                // s to appear.
                Assert.True(m_oFixture.RunUntil(() => ShownTexts().Contains("Match starts in...")));
                Assert.True(m_oFixture.RunUntil(() => ShownTexts().Contains("GO!"), 10));

                // Arrows move player 1
                Vector3 oStart = oPlayer.mPosition;
                m_oFixture.Hold(1.0, Keys.Left);
                Assert.True(oPlayer.mPosition.X < oStart.X - 50);

                // Steer onto tokens until one is collected, then into the gravity wells until no mass is left
                Assert.True(Steer(oPlayer, () => oPlayer.m_nCurrentScore > 0, true), "no token collected");
                Assert.True(Steer(oPlayer, () => !oPlayer.bIsAlive, false), "the gravity wells did not take the mass");
                Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mGameResultsScreen), 10));

                // Results: rank, final score and its place in the Noob table
                int nScore = oPlayer.m_nCurrentScore;
                // The highest rank holding this score in the Noob table; 0 or above means the
                // score was entered.
                int nPosition = Globals.GetHighScores(Difficulty.Easy).GetHighestRankMatchingScore(nScore);
                Assert.True(nPosition >= 0);
                Assert.Equal(mc_szGamertag, Globals.GetHighScores(Difficulty.Easy).mNames[nPosition]);
                // A lone player ranks 1st. The score uses "#,##0" (12345 shows as "12,345") and
                // the position is 1-based, so index 0 shows as "#1".
                Assert.Equal("1st", ResultText(0, "Rank"));
                Assert.Equal(nScore.ToString("#,##0"), ResultText(0, "FinalScoreText"));
                Assert.Equal("New High Score! Position #" + (nPosition + 1), ResultText(0, "HighScoreText"));

                // RightShift: the Noob high scores show the entry; Enter: back to the main menu
                m_oFixture.Press(Keys.RightShift);
                Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mHighScoresScreen)));
                Assert.Equal(mc_szGamertag, HighScoreLabel("m_oNameLabels", nPosition));
                Assert.Equal(nScore.ToString("#,##0"), HighScoreLabel("m_oScoreLabels", nPosition));
                m_oFixture.Press(Keys.Enter);
                Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown && Core.mMainMenuScreen.ScreenState == ScreenState.Open));

                // Saved through the storage stand-in and loaded as the next start loads it
                Core.SaveConfig(false);
                GameConfig oLoaded = GameConfig.LoadFromFile(GravityCore.ms_oMainStorageDevice, "Gravity", "GravityConfig.dat");
                Assert.NotNull(oLoaded);
                HighScores oNoob = oLoaded.mHighScoresDictionary.mHighScoreObjects[(int)Difficulty.Easy];
                Assert.Equal(nScore, oNoob.mHighScores[nPosition]);
                Assert.Equal(mc_szGamertag, oNoob.mNames[nPosition]);
            }
            finally
            {
                // If an assert fails midway, Back is pressed up to five times, a second apart, to
                // get back to the main menu for the next test.
                RestoreTesterAccomplishments();
                for (int i = 0; i < 5 && !m_oFixture.MainMenuShown; i++)
                {
                    m_oFixture.RunFor(1.0);
                    m_oFixture.Press(Keys.Back);
                }
                m_oFixture.RunUntil(() => m_oFixture.MainMenuShown);
            }
            Assert.True(m_oFixture.MainMenuShown);
        }

        [Fact]
        public void Tokens_ScoreTheirValueTimesMassTimesMultiplier_AndTheMultiplierRisesAfterFivePickups()
        {
            StartGame(Difficulty.Normal, PlayerIndex.One);
            try
            {
                PlayerWell oPlayer = GravityGame.ms_oPlayerWells[0];
                // A fresh player starts at multiplier 1. The pickups still needed for five are 5
                // minus the requisite count already reached.
                Assert.Equal(1, oPlayer.m_nCurrentMultiplier);
                int nMass = oPlayer.m_nNumTokens;
                int nScore = oPlayer.m_nCurrentScore;
                int nPickups = 5 - oPlayer.m_nCurrentMultiplierRequisiteCount;

                // Single tokens score 3 per mass; the pickup that completes five raises the multiplier and already counts double
                PutTokensOn(oPlayer, nPickups, 1);
                StepFrame();
                for (int i = 1; i <= nPickups; i++)
                    nScore += 3 * (nMass + i) * (i == nPickups ? 2 : 1);
                nMass += nPickups;
                Assert.Equal(nMass, oPlayer.m_nNumTokens);
                Assert.Equal(2, oPlayer.m_nCurrentMultiplier);
                Assert.Equal(nScore, oPlayer.m_nCurrentScore);
                Assert.Contains("2x Multiplier", ShownTexts());

                // A triple token adds 3 mass and scores 12 per mass
                PutTokensOn(oPlayer, 1, 3);
                StepFrame();
                Assert.Equal(nMass + 3, oPlayer.m_nNumTokens);
                Assert.Equal(nScore + 12 * (nMass + 3) * 2, oPlayer.m_nCurrentScore);
                Assert.Contains((12 * (nMass + 3) * 2).ToString(), ShownTexts());
            }
            finally
            {
                EndGame();
            }
        }

        [Fact]
        public void GravityWellsAndComets_TakeMassAndTheMultiplier_AndNoMassLeftKillsThePlayer()
        {
            StartGame(Difficulty.Normal, PlayerIndex.One);
            try
            {
                PlayerWell oPlayer = GravityGame.ms_oPlayerWells[0];
                // Six tokens are attached straight from the free pool, so the mass is high enough
                // for two well hits.
                for (int i = 0; i < 6; i++)
                {
                    PlayerToken oToken = GravityGame.ms_oFreePlayerTokens.Dequeue();
                    oToken.Attach(null, oPlayer);
                    GravityGame.ms_oActivePlayerTokens.Add(oToken);
                }
                int nMass = oPlayer.m_nNumTokens;

                // A gravity well takes a third of the mass, at least 5, resets the multiplier and is used up
                oPlayer.m_nCurrentMultiplier = 3;
                GravityWell oWell = HitByGravityWell(oPlayer);
                // Integer division; the test expects the first hit to take exactly a third. For
                // the second hit the minimum of 5 applies: mass 12 loses 5, not 4.
                nMass -= nMass / 3;
                Assert.Equal(nMass, oPlayer.m_nNumTokens);
                Assert.Equal(1, oPlayer.m_nCurrentMultiplier);
                // The well is used up at once but leaves the active list only on the next frame.
                StepFrame();
                Assert.False(oWell.bIsAlive);
                Assert.DoesNotContain(oWell, GravityGame.ms_oActiveGravityWells);

                HitByGravityWell(oPlayer);
                nMass -= Math.Max(nMass / 3, 5);
                Assert.Equal(nMass, oPlayer.m_nNumTokens);

                // A launched comet flies at its own speed: one move a frame
                Comet oFlying = GravityGame.ms_oFreeComets.Dequeue();
                oFlying.Launch(UtilityFunctions.Vec3ToVec2(oPlayer.mPosition));
                GravityGame.ms_oActiveComets.Add(oFlying);
                Vector3 v3Start = oFlying.mPosition;
                float fStep = oFlying.mVelocity.Length() * mc_fFrame;
                StepFrame();
                Assert.InRange((oFlying.mPosition - v3Start).Length(), 0.9f * fStep, 1.1f * fStep);
                oFlying.bIsAlive = false;
                StepFrame();

                // A comet takes 3 and resets the multiplier
                oPlayer.m_nCurrentMultiplier = 2;
                HitByComet(oPlayer);
                nMass -= 3;
                Assert.Equal(nMass, oPlayer.m_nNumTokens);
                Assert.Equal(1, oPlayer.m_nCurrentMultiplier);
                Assert.Contains("-3 Mass", ShownTexts());

                // The hit that leaves no mass kills: "PWNED!", its gravity is gone, the game is over for one player
                while (oPlayer.m_nNumTokens > 0)
                    HitByComet(oPlayer);
                Assert.Contains("PWNED!", ShownTexts());
                StepFrame();
                Assert.False(oPlayer.bIsAlive);
                Assert.DoesNotContain(oPlayer.m_oMainGravitySource, GravitySource.Sources);
                Assert.True(GravityGame.AllPlayersDead);
            }
            finally
            {
                EndGame();
            }
        }

        [Fact]
        public void Boost_CostsOneMass_Explosion_CostsThree_AndNeitherFiresWithoutTheMassItNeeds()
        {
            StartGame(Difficulty.Normal, PlayerIndex.One);
            try
            {
                PlayerWell oPlayer = GravityGame.ms_oPlayerWells[0];
                // Five tokens are attached so both abilities can be paid for.
                for (int i = 0; i < 5; i++)
                {
                    PlayerToken oToken = GravityGame.ms_oFreePlayerTokens.Dequeue();
                    oToken.Attach(null, oPlayer);
                    GravityGame.ms_oActivePlayerTokens.Add(oToken);
                }
                int nMass = oPlayer.m_nNumTokens;
                int nShockwaves = GravityGame.ms_oActiveShockwaves.Count;

                // Right trigger: a speed boost for one mass
                PullTriggers(0.0f, 1.0f);
                Assert.Equal(nMass - 1, oPlayer.m_nNumTokens);
                Assert.True(oPlayer.m_fSpeedBoostPerc > 0.0f);

                // Left trigger: a mass explosion (a shockwave) for three
                PullTriggers(1.0f, 0.0f);
                Assert.Equal(nMass - 4, oPlayer.m_nNumTokens);
                Assert.Equal(nShockwaves + 1, GravityGame.ms_oActiveShockwaves.Count);

                // An explosion needs more than three mass, a boost more than one
                oPlayer.RemoveTokens(oPlayer.m_nNumTokens - 1, false);
                PullTriggers(1.0f, 1.0f);
                Assert.Equal(1, oPlayer.m_nNumTokens);
                Assert.Equal(nShockwaves + 1, GravityGame.ms_oActiveShockwaves.Count);
            }
            finally
            {
                // Releases the pad state so later tests do not start with triggers held.
                SensorXNAGamePad.PreviousState[0] = SensorXNAGamePad.CurrentState[0] = new GamePadState();
                EndGame();
            }
        }

        [Fact]
        public void LastSurvivor_Gets10000AndDoublePointsFor30Seconds_ThenLosesItsMass()
        {
            StartGame(Difficulty.Normal, PlayerIndex.One, PlayerIndex.Two);
            try
            {
                PlayerWell oFirst = GravityGame.ms_oPlayerWells[0];
                PlayerWell oSurvivor = GravityGame.ms_oPlayerWells[1];
                int nScore = oSurvivor.m_nCurrentScore;
                Assert.False(GravityGame.ms_bEndGameCountDownStarted);

                // Killing one of two players starts the 35 s end countdown and gives the survivor
                // a 10000 bonus.
                oFirst.RemoveTokens(oFirst.m_nNumTokens, true);
                StepFrame();
                Assert.False(oFirst.bIsAlive);
                Assert.True(GravityGame.ms_bEndGameCountDownStarted);
                Assert.Equal(35.0f, GravityGame.ms_fEndGameCountDownTimer);
                Assert.Equal(nScore + 10000, oSurvivor.m_nCurrentScore);
                Assert.Contains("30 seconds remaining!", ShownTexts());
                Assert.Contains("Points doubled!", ShownTexts());

                // Points are doubled for the survivor
                nScore = oSurvivor.m_nCurrentScore;
                PutTokensOn(oSurvivor, 1, 1);
                StepFrame();
                // Survivor scoring is 3 × mass × multiplier, doubled again.
                Assert.Equal(nScore + 3 * oSurvivor.m_nNumTokens * oSurvivor.m_nCurrentMultiplier * 2, oSurvivor.m_nCurrentScore);
                Assert.True(GravityGame.ms_fEndGameCountDownTimer < 35.0f);

                // When the countdown runs out (shortened here) the survivor loses all its mass and dies
                GravityGame.ms_fEndGameCountDownTimer = 0.1f;
                StepFrame();
                StepFrame();
                Assert.True(oSurvivor.m_nNumTokens > 0);
                while (GravityGame.ms_fEndGameCountDownTimer > 0.0f)
                    StepFrame();
                Assert.Equal(0, oSurvivor.m_nNumTokens);
                StepFrame();
                Assert.False(oSurvivor.bIsAlive);
                Assert.True(GravityGame.AllPlayersDead);
            }
            finally
            {
                EndGame();
            }
        }

        [Fact]
        public void EndOfGame_RanksTheScoresIntoThePlayedDifficultysTable_AndShowsTheResults5SecondsLater()
        {
            StartGame(Difficulty.Easy, PlayerIndex.One, PlayerIndex.Two);
            try
            {
                PlayerWell oLower = GravityGame.ms_oPlayerWells[0];
                PlayerWell oHigher = GravityGame.ms_oPlayerWells[1];
                oLower.AddScore(3000, false, false, Vector2.Zero);
                oHigher.AddScore(7000, false, false, Vector2.Zero);
                // Copies of the other difficulties' tables, to prove the end of game touches only
                // the Easy one.
                int[][] aanOtherTables = new int[][] { (int[])Globals.GetHighScores(Difficulty.Normal).mHighScores.Clone(), (int[])Globals.GetHighScores(Difficulty.Hard).mHighScores.Clone(), (int[])Globals.GetHighScores(Difficulty.Extreme).mHighScores.Clone() };

                // Both lose their mass in the same frame: no survivor, the scores go into the Noob table, to be saved
                GravityCore.ms_bSaveNeeded = false;
                oLower.RemoveTokens(oLower.m_nNumTokens, true);
                oHigher.RemoveTokens(oHigher.m_nNumTokens, true);
                // Both die in one frame, so nobody survives, no countdown starts and no bonus is
                // given.
                StepFrame();
                Assert.True(GravityGame.AllPlayersDead);
                Assert.False(GravityGame.ms_bEndGameCountDownStarted);
                HighScores oNoob = Globals.GetHighScores(Difficulty.Easy);
                int nHigher = oNoob.GetHighestRankMatchingScore(oHigher.m_nCurrentScore);
                int nLower = oNoob.GetHighestRankMatchingScore(oLower.m_nCurrentScore);
                Assert.True(nHigher >= 0 && nLower > nHigher);
                // Player 2 has no gamertag and is entered as "Player 2"; player 1 is entered as
                // Tester.
                Assert.Equal("Player 2", oNoob.mNames[nHigher]);
                Assert.Equal(mc_szGamertag, oNoob.mNames[nLower]);
                Assert.Equal(aanOtherTables[0], Globals.GetHighScores(Difficulty.Normal).mHighScores);
                Assert.Equal(aanOtherTables[1], Globals.GetHighScores(Difficulty.Hard).mHighScores);
                Assert.Equal(aanOtherTables[2], Globals.GetHighScores(Difficulty.Extreme).mHighScores);
                Assert.True(GravityCore.ms_bSaveNeeded);
                // GameStarted stays true until the results show.
                Assert.True(Globals.GameStarted);

                // Backspace resumes the game from the menu: 5 seconds after the last death the results show the ranks
                Assert.True(m_oFixture.RunUntil(() => Core.mMainMenuScreen.ScreenState == ScreenState.Open));
                m_oFixture.Press(Keys.Back);
                Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mGameResultsScreen), 15));
                Assert.False(Globals.GameStarted);
                // Ranks order the match's players by score, so the lower scorer in slot 0 is 2nd.
                Assert.Equal("2nd", ResultText(0, "Rank"));
                Assert.Equal("1st", ResultText(1, "Rank"));
                Assert.Equal(oLower.m_nCurrentScore.ToString("#,##0"), ResultText(0, "FinalScoreText"));
                Assert.Equal("New High Score! Position #" + (nLower + 1), ResultText(0, "HighScoreText"));
                Assert.Equal("New High Score! Position #" + (nHigher + 1), ResultText(1, "HighScoreText"));

                m_oFixture.Press(Keys.Back);
                Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown && Core.mMainMenuScreen.ScreenState == ScreenState.Open));
            }
            finally
            {
                EndGame();
            }
        }

        #region Helpers

        private static bool IsOpen(Screen oScreen)
        {
            // Both checks are needed: a screen can already be the overlay while it is still
            // opening or closing.
            return GravityCore.Instance.mVisualizerScreen.Overlay == oScreen && oScreen.ScreenState == ScreenState.Open;
        }

        /// <summary>Starts a match as the player select screen does, with the main menu left up, and steps through the countdown.</summary>
        private void StartGame(Difficulty eDifficulty, params PlayerIndex[] aePlayers)
        {
            // Difficulty and the pop-up setting are saved for EndGame to restore. Pop-ups are
            // forced on because several asserts read the shown texts.
            Assert.True(m_oFixture.MainMenuShown);
            SaveTesterAccomplishments();
            m_eNextDifficulty = Globals.NextDifficulty;
            m_bShowPopUpText = Globals.mGameConfig.bShowPopUpText;
            Globals.NextDifficulty = eDifficulty;
            Globals.mGameConfig.bShowPopUpText = true;
            List<PlayerIndex> oPlayers = new List<PlayerIndex>(aePlayers);
            Game.NewGame(oPlayers.Contains(PlayerIndex.One), oPlayers.Contains(PlayerIndex.Two), oPlayers.Contains(PlayerIndex.Three), oPlayers.Contains(PlayerIndex.Four));
            // Steps frames until the start countdown ends, so each test begins with the match in
            // play.
            while (GravityGame.ms_fStartCountdownTimer > 0.0f)
                StepFrame();
            Assert.Equal(eDifficulty, Globals.CurrentDifficulty);
        }

        /// <summary>Ends the match as its players' deaths do and leaves the main menu up as the results screen leaves it.</summary>
        private void EndGame()
        {
            // Players still alive lose all their mass, so the game moves on to its end.
            foreach (PlayerWell oPlayer in GravityGame.ms_oPlayerWells)
            {
                if (oPlayer.bIsAlive)
                    oPlayer.RemoveTokens(oPlayer.m_nNumTokens, false);
            }
            // At most 300 frames (10 s of game time) while the match is in progress and an overlay
            // is up, then the real fixture loop runs until the main menu shows.
            for (int i = 0; i < 300 && GravityGame.ms_eMainGameState == GravityMainGameState.InProgress && Core.mVisualizerScreen.Overlay != null; i++)
                StepFrame();
            m_oFixture.RunUntil(() => m_oFixture.MainMenuShown);
            Game.FadeOutControls();
            Globals.NextDifficulty = m_eNextDifficulty;
            Globals.mGameConfig.bShowPopUpText = m_bShowPopUpText;
            RestoreTesterAccomplishments();
            Assert.True(m_oFixture.MainMenuShown);
            Assert.False(Globals.GameStarted);
        }

        /// <summary>Player 1's pad: the triggers go from released to these values for one game frame, then back.</summary>
        private void PullTriggers(float fLeft, float fRight)
        {
            // The first frame has a released previous state and a pulled current state, which
            // makes a press. The second frame makes the release, so nothing fires twice.
            SensorXNAGamePad.PreviousState[0] = new GamePadState();
            SensorXNAGamePad.CurrentState[0] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(fLeft, fRight), new GamePadButtons(), new GamePadDPad());
            StepFrame();
            SensorXNAGamePad.PreviousState[0] = SensorXNAGamePad.CurrentState[0];
            SensorXNAGamePad.CurrentState[0] = new GamePadState();
            StepFrame();
        }

        private void StepFrame()
        {
            m_fGameSeconds += mc_fFrame;
            Game.Update(new GameTime(TimeSpan.FromSeconds(m_fGameSeconds), TimeSpan.FromSeconds(mc_fFrame)));
        }

        /// <summary>Lays free game tokens of the given value on the player and moves the others far away from it (never two on one spot).</summary>
        private static void PutTokensOn(PlayerWell oPlayer, int nCount, int nValue)
        {
            // The far spot is on the side opposite the player in each axis. Skipped tokens are
            // stacked 45 units apart towards the centre: with fFarY 400, token i goes to Y = 400 −
            // 45i.
            float fFarX = oPlayer.mPosition.X > 0 ? -420 : 420;
            float fFarY = oPlayer.mPosition.Y > 0 ? -400 : 400;
            for (int i = 0; i < GravityGame.ms_oActiveGameTokens.Count; i++)
            {
                GameToken oToken = GravityGame.ms_oActiveGameTokens[i];
                // Only active tokens with no tag are used. Chosen tokens sit 3 units apart along
                // X, and the assert fails if too few were free.
                if (oToken.m_bActive && oToken.mTag == null && nCount > 0)
                {
                    oToken.m_nNumTokens = nValue;
                    oToken.mPosition = oPlayer.mPosition + new Vector3(3 * i, 0, 0);
                    nCount--;
                }
                else
                {
                    oToken.mPosition = new Vector3(fFarX, fFarY - Math.Sign(fFarY) * 45 * i, 0);
                }
            }
            Assert.Equal(0, nCount);
        }

        /// <summary>Spawns a gravity well as the GravityWellManager does, far from the player, lets it grow, and puts the player onto it.</summary>
        private GravityWell HitByGravityWell(PlayerWell oPlayer)
        {
            // The well is spawned far from the player and stepped up to 120 frames until spawned.
            // Player and gravity source are then moved onto it, and all tokens are cleared away so
            // no pickup mixes in.
            GravityWell oWell = GravityGame.ms_oFreeGravityWells.Dequeue();
            oWell.m_fSize = 1.0f;
            oWell.Spawn(new Vector2(oPlayer.mPosition.X > 0 ? -400 : 400, oPlayer.mPosition.Y > 0 ? -400 : 400), false);
            GravityGame.ms_oActiveGravityWells.Add(oWell);
            for (int i = 0; i < 120 && !oWell.m_bSpawned; i++)
                StepFrame();
            Assert.True(oWell.m_bSpawned);
            oPlayer.mPosition = oWell.mPosition;
            oPlayer.m_oMainGravitySource.Position = UtilityFunctions.Vec3ToVec2(oWell.mPosition);
            PutTokensOn(oPlayer, 0, 1);
            StepFrame();
            // A size of 0 after one frame shows the well hit the player and was used up.
            Assert.Equal(0.0f, oWell.m_fSize);
            return oWell;
        }

        /// <summary>Launches a free comet as the GravityWellManager does, from where it meets the player.</summary>
        private void HitByComet(PlayerWell oPlayer)
        {
            // Aimed at the player and then placed on it, so the single frame must end in a hit
            // that kills the comet.
            Comet oComet = GravityGame.ms_oFreeComets.Dequeue();
            oComet.Launch(UtilityFunctions.Vec3ToVec2(oPlayer.mPosition));
            oComet.mPosition = oPlayer.mPosition;
            GravityGame.ms_oActiveComets.Add(oComet);
            StepFrame();
            Assert.False(oComet.bIsAlive);
        }

        /// <summary>Holds player 1's arrow keys towards the nearest token (or gravity well) until the condition holds.</summary>
        private bool Steer(PlayerWell oPlayer, Func<bool> oDone, bool bTokens)
        {
            // Real-time limit. Each pass picks the nearest target by squared distance and skips
            // void or dead wells.
            DateTime oEnd = DateTime.Now.AddSeconds(120);
            while (!oDone() && DateTime.Now < oEnd)
            {
                Vector3? oTarget = null;
                if (bTokens)
                {
                    foreach (GameToken oToken in GravityGame.ms_oActiveGameTokens)
                    {
                        if (oToken.m_bActive && (oTarget == null || Vector3.DistanceSquared(oToken.mPosition, oPlayer.mPosition) < Vector3.DistanceSquared(oTarget.Value, oPlayer.mPosition)))
                            oTarget = oToken.mPosition;
                    }
                }
                else
                {
                    foreach (GravityWell oWell in GravityGame.ms_oActiveGravityWells)
                    {
                        if (oWell.bIsAlive && !oWell.m_bVoid && (oTarget == null || Vector3.DistanceSquared(oWell.mPosition, oPlayer.mPosition) < Vector3.DistanceSquared(oTarget.Value, oPlayer.mPosition)))
                            oTarget = oWell.mPosition;
                    }
                }
                List<Keys> oKeys = new List<Keys>();
                if (oTarget != null)
                {
                    Vector3 oDelta = oTarget.Value - oPlayer.mPosition;
                    // A dead zone of 10 units per axis stops the steering from jittering. Up is
                    // pressed for positive Y, so Up raises Y in game space.
                    if (Math.Abs(oDelta.X) > 10)
                        oKeys.Add(oDelta.X > 0 ? Keys.Right : Keys.Left);
                    if (Math.Abs(oDelta.Y) > 10)
                        oKeys.Add(oDelta.Y > 0 ? Keys.Up : Keys.Down);
                }
                m_oFixture.Hold(0.1, oKeys.ToArray());
            }
            return oDone();
        }

        private static List<string> ShownTexts()
        {
            // Reads two parallel private arrays; a text counts as shown while its timer is above
            // 0.
            string[] aszTexts = (string[])typeof(ScoreTextManager).GetField("m_aszText", ms_ePrivate).GetValue(GravityGame.ms_oScoreTextManager);
            float[] afTimers = (float[])typeof(ScoreTextManager).GetField("m_afTimer", ms_ePrivate).GetValue(GravityGame.ms_oScoreTextManager);
            List<string> oShown = new List<string>();
            for (int i = 0; i < aszTexts.Length; i++)
            {
                if (afTimers[i] > 0)
                    oShown.Add(aszTexts[i]);
            }
            return oShown;
        }

        private string ResultText(int nPlayer, string szControl)
        {
            // One frame per active player, in player order; the control is looked up by name.
            Frame[] aoFrames = (Frame[])typeof(GameResultsScreen).GetField("m_aoActivePlayerFrames", ms_ePrivate).GetValue(Core.mGameResultsScreen);
            return (aoFrames[nPlayer].AutoCreateDictionary[szControl] as Label).Text;
        }

        private string HighScoreLabel(string szList, int nRow)
        {
            // Reads the private label list by name; the row matches the rank index.
            return ((List<Label>)typeof(HighScoresScreen).GetField(szList, ms_ePrivate).GetValue(Core.mHighScoresScreen))[nRow].Text;
        }

        // Accomplishments earned by the signed-in gamer are the program's, kept for other tests as they were.
        private void SaveTesterAccomplishments()
        {
            int[] anLevels;
            // A clone, so changes during the test cannot reach the saved copy; null when Tester
            // had no entry.
            m_anAccomplishments = Globals.mGameConfig.AccompDict.TryGetValue(mc_szGamertag, out anLevels) ? (int[])anLevels.Clone() : null;
        }

        private void RestoreTesterAccomplishments()
        {
            // The entry is removed and the saved one re-added. Pending accomplishment queues for
            // all four players are cleared so pop-ups do not carry into later tests.
            Globals.mGameConfig.AccompDict.Remove(mc_szGamertag);
            if (m_anAccomplishments != null)
                Globals.mGameConfig.AccompDict.Add(mc_szGamertag, m_anAccomplishments);
            for (int i = 0; i < 4; i++)
                Accomplishments.AccompQueue[i].Clear();
        }

        #endregion
    }
}
