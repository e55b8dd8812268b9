/*
 * Checks the state a fully started program reaches, using the shared ProgramFixture that every
 * test in the "Program" collection receives through its constructor. The tests read the fixture's
 * program and core directly or step it with RunUntil. The shockwave test changes the visualizer's
 * post-process and resets it afterwards, because that object is shared.
 */
using System.IO;
using Gravity;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IrisFreestyle.Tests
{
    [Collection("Program")]
    public class ProgramStartTests
    {
        private readonly ProgramFixture m_oFixture;

        public ProgramStartTests(ProgramFixture oFixture)
        {
            m_oFixture = oFixture;
        }

        [Fact]
        public void Start_LoadsAllContentAndOpensTheMainMenuOverTheVisualizer()
        {
            Assert.True(m_oFixture.MainMenuShown);
            // An empty content stack on every preloader means each queued asset was loaded.
            foreach (BaseContentPreLoader oPreLoader in GravityCore.msPreLoaders)
                Assert.Empty(oPreLoader.ContentStack);
            Assert.NotNull(Globals.mGameConfig);
            Assert.NotNull(GravityCore.ms_oMainStorageDevice);
            Assert.Equal("Tester", m_oFixture.Core.m_oSignedInGamers[0].Gamertag);

            // A click on the splash screen goes on to the content loading, as a key or the timeout does
            SplashScreen oSplash = new SplashScreen(m_oFixture.Program);
            oSplash.ProcessMouse(MouseEvent.MousePressed, MouseButtons.LeftMouseButton);
            Assert.True(oSplash.mNextState == GravityGameStateSwitch.LoadingContent);
        }

        [Fact]
        public void Start_HostsTheVisualizerSharingSessionAfterEightSeconds()
        {
            // RunUntil steps the program until the networking thread exists or the limit of 20
            // runs out, and returns whether the condition was met.
            Assert.True(m_oFixture.RunUntil(() => NetworkManager.ms_oNetworkingThread != null, 20));
            Assert.True(NetworkManager.ms_oNetworkingThread.IsAlive);
        }

        [Fact]
        public void ShockwavePostProcess_TheColourSetWhileLookingInTheViewDirectionIsDrawnOnceThatStops()
        {
            ShockwavePostProcess oShockwavePP = m_oFixture.Core.mVisualizerScreen.m_oShockwavePP;
            try
            {
                oShockwavePP.ViewDirection = true;
                oShockwavePP.WaveColor = Color.Red;
                // The colour set while ViewDirection was true must still reach the effect once it
                // turns false, as the colored technique with a red WaveColor parameter.
                oShockwavePP.ViewDirection = false;
                Assert.Equal("ShockwaveColored", oShockwavePP.Effect.CurrentTechnique.Name);
                Assert.Equal(Color.Red.ToVector4(), oShockwavePP.Effect.Parameters["WaveColor"].GetValueVector4());
            }
            finally
            {
                // The post-process is reset to false and white so that later tests on the shared
                // visualizer start from those values.
                oShockwavePP.ViewDirection = false;
                oShockwavePP.WaveColor = Color.White;
            }
        }
    }
}
