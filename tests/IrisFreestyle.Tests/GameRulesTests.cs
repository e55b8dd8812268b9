/*
 * Exercises the game's shared global state through the program fixture. It saves the config and
 * reloads it from storage, unlocks accomplishments for a player well added to the static list, and
 * feeds single frequency bands into a controller data set. It also builds every registered widget
 * by ID and writes a custom visualizer to a packet and back. Each test that changes globals
 * restores them in finally, because the "Program" collection shares one fixture and its state
 * across the tests in it.
 */
using System.IO;
using System.Reflection;
using Gravity;
using Gravity.Editing;
using Gravity.Editing.Widgets;
using Gravity.Game_Objects;
using Gravity.Visualization.Visualizers;
using Microsoft.Xna.Framework;
using Xunit;

namespace IrisFreestyle.Tests
{
    // The game's own rules under the jobs: config and accomplishments in storage, the frequency groups that drive
    // the visualizer, the widget registry and the visualizer packet format.
    [Collection("Program")]
    public class GameRulesTests
    {
        private readonly ProgramFixture m_oFixture;

        /// <summary>
        /// xUnit passes in the fixture shared by the Program collection, so Core and RunUntil here
        /// act on the one running program.
        /// </summary>
        public GameRulesTests(ProgramFixture oFixture)
        {
            m_oFixture = oFixture;
        }

        [Fact]
        public void GameConfig_IsReloadedFromStorageAndAnOldBuildKeepsOnlyTheHighScores()
        {
            GameConfig oConfig = Globals.mGameConfig;
            // The running build number is kept so the second half can write a config from a
            // different build and check that the number comes back.
            int nBuild = oConfig.mBuildNumber;
            oConfig.mBorderMode = 1;
            oConfig.bShowPopUpText = false;
            // Difficulty is cast to index the per-difficulty high score table; the score 4321 is
            // the marker checked after each reload.
            oConfig.mHighScoresDictionary.mHighScoreObjects[(int)Difficulty.Hard].AddScore(4321, "Saved");
            m_oFixture.Core.SaveConfig(false);

            // Prompting for the storage device again reloads the config; the test waits until the
            // main menu is back before reading it.
            m_oFixture.Core.PromptForStorageDevice();
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown));
            // A different instance proves the values came from storage rather than from the object
            // still in memory.
            Assert.NotSame(oConfig, Globals.mGameConfig);
            Assert.Equal(1, Globals.mGameConfig.mBorderMode);
            Assert.False(Globals.mGameConfig.bShowPopUpText);
            Assert.Equal(4321, Globals.GetHighScores(Difficulty.Hard).mHighScores[0]);

            // Saving with build number plus one makes the stored config look as if a different
            // build wrote it.
            Globals.mGameConfig.mBuildNumber = nBuild + 1;
            m_oFixture.Core.SaveConfig(false);
            m_oFixture.Core.PromptForStorageDevice();
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown));
            // After that reload the test expects border mode 2 and pop-up text on, while the Hard
            // high score of 4321 survives and the build number is the running one again.
            Assert.Equal(2, Globals.mGameConfig.mBorderMode);
            Assert.True(Globals.mGameConfig.bShowPopUpText);
            Assert.Equal(4321, Globals.GetHighScores(Difficulty.Hard).mHighScores[0]);
            Assert.Equal(nBuild, Globals.mGameConfig.mBuildNumber);
        }

        [Fact]
        public void Accomplishments_UnlockAboveTheirThresholdAtTheDifficultysLevelAndKeepTheBest()
        {
            // The well is added to the static list and GameStarted is set so that
            // UpdateAccomplishments sees a player in a match; finally undoes both.
            PlayerWell oWell = new PlayerWell(PlayerIndex.One);
            GravityGame.ms_oPlayerWells.Add(oWell);
            Globals.GameStarted = true;
            try
            {
                Globals.CurrentDifficulty = Difficulty.Easy;
                oWell.m_nCurrentScore = 10000;
                Accomplishments.UpdateAccomplishments();
                // Exactly 10000 on Easy unlocks nothing, and 10001 gives Bronze, so the threshold
                // is strictly above.
                Assert.Equal(AccomplishmentLevel.None, Accomplishments.IsAccomplishmentUnlocked("Tester", AccomplishmentID.Score10K));

                oWell.m_nCurrentScore = 10001;
                Accomplishments.UpdateAccomplishments();
                Assert.Equal(AccomplishmentLevel.Bronze, Accomplishments.IsAccomplishmentUnlocked("Tester", AccomplishmentID.Score10K));
                Assert.Equal(AccomplishmentLevel.None, Accomplishments.IsAccomplishmentUnlocked("Tester", AccomplishmentID.Score100K));

                // An update on Normal raises the level to Silver, and a later update on Easy keeps
                // Silver; the queue of player one then holds two entries, Bronze and Silver.
                Globals.CurrentDifficulty = Difficulty.Normal;
                Accomplishments.UpdateAccomplishments();
                Globals.CurrentDifficulty = Difficulty.Easy;
                Accomplishments.UpdateAccomplishments();
                Assert.Equal(AccomplishmentLevel.Silver, Accomplishments.IsAccomplishmentUnlocked("Tester", AccomplishmentID.Score10K));
                Assert.Equal(2, Accomplishments.AccompQueue[0].Count);
            }
            finally
            {
                GravityGame.ms_oPlayerWells.Remove(oWell);
                Globals.GameStarted = false;
                Globals.CurrentDifficulty = Difficulty.Normal;
                Accomplishments.AccompQueue[0].Clear();
                Globals.mGameConfig.AccompDict.Remove("Tester");
            }
        }

        [Fact]
        public void ControllerDataSet_GroupsEveryFrequencyBandUpTo220IntoExactlyOneGroup()
        {
            Microsoft.Xna.Framework.Media.VisualizationData oData = new Microsoft.Xna.Framework.Media.VisualizationData();
            // The private frequency array is fetched by reflection so the test can set band levels
            // directly before each Update.
            float[] afFrequencies = (float[])oData.GetType().GetField("m_afFrequencies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oData);
            ControllerDataSet oDataSet = new ControllerDataSet(oData);

            for (int nBand = 0; nBand <= 220; nBand++)
            {
                afFrequencies[nBand] = 1.0f;
                oDataSet.Update(new GameTime());
                Assert.Single(oDataSet.m_FrequencyDataGroups, oGroup => oGroup.AverageLevel == 1.0f);
                // Resetting the band keeps only one band at 1.0 on each pass, so each check sees a
                // single band.
                afFrequencies[nBand] = 0.0f;
            }
        }

        [Fact]
        public void WidgetDictionary_CreatesEachRegisteredWidgetByItsID()
        {
            Assert.NotEmpty(WidgetDictionary.m_DictionaryByID);
            foreach (int nID in WidgetDictionary.m_DictionaryByID.Keys)
            {
                IWidget oWidget = WidgetDictionary.CreateWidgetByID(nID);
                Assert.Equal(nID, oWidget.GetWidgetClassID());
                // The widget's registry entry must also appear in the list kept for its category.
                Assert.Contains(WidgetDictionary.m_DictionaryByID[nID], WidgetDictionary.m_CategoryDictionary[WidgetDictionary.m_DictionaryByID[nID].Category]);
            }
            // An ID that is not registered, here -1, yields null instead of a widget.
            Assert.Null(WidgetDictionary.CreateWidgetByID(-1));
        }

        [Fact]
        public void CustomVis_ReadsBackWhatItWroteToAPacketUnchanged()
        {
            // One widget of each registered ID is added so that every widget's packet code is
            // written and read.
            CustomVis oVis = new CustomVis("Round Trip");
            foreach (int nID in WidgetDictionary.m_DictionaryByID.Keys)
                oVis.ObjectWidgets.m_oWidgets.Add(WidgetDictionary.CreateWidgetByID(nID));
            byte[] abWritten = Write(oVis);

            CustomVis oRead = new CustomVis(new BinaryReader(new MemoryStream(abWritten)));
            Assert.False(oRead.InvalidVisualizer);
            Assert.Equal(oVis.Id, oRead.Id);
            Assert.Equal("Round Trip", oRead.Name);
            Assert.Equal(oVis.ObjectWidgets.m_oWidgets.Count, oRead.ObjectWidgets.m_oWidgets.Count);
            // Writing the read-back visualizer must give the same bytes, which also covers fields
            // the asserts above do not name.
            Assert.Equal(abWritten, Write(oRead));
        }

        private static byte[] Write(CustomVis oVis)
        {
            MemoryStream oStream = new MemoryStream();
            oVis.WriteToPacket(new BinaryWriter(oStream));
            return oStream.ToArray();
        }
    }
}
