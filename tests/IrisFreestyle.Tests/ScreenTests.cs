/*
 * Drives a bare Screen subclass through its lifecycle with fixed 0.1-second frames, without
 * starting the program. It checks opening, fading to full, and closing back to zero before the
 * next state is returned. A second test gives a screen an overlay whose switch comes out of the
 * parent's Update.
 */
using System;
using LorlaRix;
using Microsoft.Xna.Framework;
using Xunit;

namespace IrisFreestyle.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Exposes the protected fade percentage and lets a test set the next state and start
        /// closing in one call.
        /// </summary>
        private class TestScreen : Screen
        {
            public TestScreen() : base(0, 0, 100, 100, null) { }
            public float PercentOpened { get { return mPercentOpened; } }
            public void Finish(GameStateSwitch eNext) { mNextState = eNext; Close(); }
        }

        /// <summary>
        /// Every Update gets 0.1 s of elapsed time, so each loop of five updates covers half a
        /// second.
        /// </summary>
        private static readonly GameTime ms_oFrame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));

        [Fact]
        public void Screen_OpensFadesInClosesAndThenReturnsItsNextState()
        {
            TestScreen oScreen = new TestScreen();
            GameStateSwitch eNext = new GameStateSwitch("Next");
            oScreen.Activate();
            oScreen.Open();
            // Open alone leaves the state Closed, and the first Update is what moves it to Open.
            Assert.Equal(ScreenState.Closed, oScreen.ScreenState);

            Assert.Equal(GameStateSwitch.None, oScreen.Update(ms_oFrame));
            Assert.Equal(ScreenState.Open, oScreen.ScreenState);
            for (int i = 0; i < 5; i++)
                oScreen.Update(ms_oFrame);
            // After six updates (0.6 s) the fade has reached its full 1.0.
            Assert.Equal(1.0f, oScreen.PercentOpened);

            oScreen.Finish(eNext);
            Assert.Equal(ScreenState.Closing, oScreen.ScreenState);
            // The first update while closing still returns None, and the loop allows up to five
            // more updates (0.5 s) for the switch to appear.
            Assert.Equal(GameStateSwitch.None, oScreen.Update(ms_oFrame));
            GameStateSwitch eResult = GameStateSwitch.None;
            for (int i = 0; i < 5 && eResult == GameStateSwitch.None; i++)
                eResult = oScreen.Update(ms_oFrame);
            Assert.Equal(ScreenState.Closed, oScreen.ScreenState);
            Assert.Equal(0.0f, oScreen.PercentOpened);
            // The switch that is returned is the same instance that was passed to Finish.
            Assert.Equal(eNext, eResult);
        }

        [Fact]
        public void Screen_PassesUpTheSwitchOfItsOverlayAndReportsOverlayState()
        {
            TestScreen oParent = new TestScreen();
            TestScreen oMenu = new TestScreen();
            GameStateSwitch eCredits = new GameStateSwitch("Credits");
            oParent.Activate();
            oParent.Open();
            oParent.Update(ms_oFrame);

            // Parent and overlay are linked both ways by hand, and with an overlay set the parent
            // reports Overlay instead of Open.
            oParent.Overlay = oMenu;
            oMenu.ParentScreen = oParent;
            oMenu.Activate();
            oMenu.Open();
            Assert.Equal(ScreenState.Overlay, oParent.ScreenState);
            // The menu itself is never updated, so it reaches Open only through its parent's
            // Update.
            Assert.Equal(GameStateSwitch.None, oParent.Update(ms_oFrame));
            Assert.Equal(ScreenState.Open, oMenu.ScreenState);

            oMenu.Finish(eCredits);
            GameStateSwitch eResult = GameStateSwitch.None;
            for (int i = 0; i < 10 && eResult == GameStateSwitch.None; i++)
                eResult = oParent.Update(ms_oFrame);
            Assert.Equal(eCredits, eResult);

            oMenu.CloseInstantly();
            // Once the overlay is cleared, the parent reports Open again.
            oParent.Overlay = null;
            Assert.Equal(ScreenState.Open, oParent.ScreenState);
        }
    }
}
