/*
 * Checks the GUI controls and the mouse sensor without a running input loop. PlaceMouse writes the
 * mouse sensor's private static position fields through reflection, which stands in for real mouse
 * input. The tests that touch the mouse save SensorXNAMouse.CurrentScreen, clear it, and restore
 * it in a finally block. This matters because that state is static and shared with the other tests
 * in the "Program" collection. The focus test wires neighbours by hand and records the Exit and
 * Enter events in the order they are raised.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IrisFreestyle.Tests
{
    // The GUI rules the menus rest on: table sorting, track bar limits and clicks, focus moving between adjacent controls,
    // the mouse cursor (with the program's sensors).
    [Collection("Program")]
    public class GuiTests
    {
        /// <summary>
        /// Both fields are static, so the position stays set for every later test until it is
        /// overwritten.
        /// </summary>
        private static void PlaceMouse(int x, int y)
        {
            typeof(SensorXNAMouse).GetField("mMouseX", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, x);
            typeof(SensorXNAMouse).GetField("mMouseY", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, y);
        }

        [Fact]
        public void Table_HeaderClickSortsAscendingThenDescending()
        {
            Table oTable = new Table(0, 0, 300, 200);
            oTable.SetupTable(20, 10, 1.0f, new TableColumn("Name", TableColumnType.Label, TextAlign.Left, 100));
            oTable.AddRow("b");
            oTable.AddRow("c");
            oTable.AddRow("a");

            // The first click on a header sorts its column ascending and the second click reverses
            // it, so the order b, c, a becomes a, b, c and then c, b, a.
            oTable.Columns[0].Header.Click();
            Assert.Equal(new[] { "a", "b", "c" }, oTable.Rows.Select(oRow => ((Label)oRow.Cells[0].Control).Text));

            oTable.Columns[0].Header.Click();
            Assert.Equal(new[] { "c", "b", "a" }, oTable.Rows.Select(oRow => ((Label)oRow.Cells[0].Control).Text));
        }

        [Fact]
        public void TrackBar_ClampsItsValueToTheRange()
        {
            TrackBar oTrackBar = new TrackBar(0, 0, 100, 10);
            oTrackBar.Minimum = 0.0f;
            oTrackBar.Maximum = 10.0f;

            oTrackBar.Value = 12.0f;
            Assert.Equal(10.0f, oTrackBar.Value);
            oTrackBar.Value = -3.0f;
            Assert.Equal(0.0f, oTrackBar.Value);

            // A maximum below the minimum is not kept: with a minimum of 0, a maximum of -5 reads
            // back as 0.
            oTrackBar.Maximum = -5.0f;
            Assert.Equal(0.0f, oTrackBar.Maximum);
        }

        [Fact]
        public void TrackBar_AClickSetsTheValueAlongItsFillDirection()
        {
            Frame oFrame = new Frame(0, 0, 400, 400);
            TrackBar oTrackBar = new TrackBar(100, 100, 200, 100, oFrame);
            oTrackBar.Maximum = 10.0f;
            Assert.True(oFrame.FocusControl(oTrackBar));
            // The current screen is cleared for the clicks below and put back in the finally
            // block, since it is shared static state.
            Screen oScreen = SensorXNAMouse.CurrentScreen;
            SensorXNAMouse.CurrentScreen = null;
            try
            {
                // A quarter of the way across, three quarters of the way down
                PlaceMouse(150, 175);
                // The bar spans x 100 to 300 and y 100 to 200, so the mouse at (150, 175) sits at
                // 0.25 across and 0.75 down. With a maximum of 10, that gives 2.5 left to right
                // and 7.5 right to left. It gives 7.5 top to bottom and 2.5 bottom to top.
                foreach ((TrackBarFillDirection eDirection, float fValue) in new[] { (TrackBarFillDirection.LeftToRight, 2.5f),
                    (TrackBarFillDirection.RightToLeft, 7.5f), (TrackBarFillDirection.TopToBottom, 7.5f), (TrackBarFillDirection.BottomToTop, 2.5f) })
                {
                    oTrackBar.FillDirection = eDirection;
                    oTrackBar.ProcessMouse(MouseEvent.MousePressed, MouseButtons.LeftMouseButton);
                    Assert.Equal(fValue, oTrackBar.Value, 3);
                }

                // Dragging to y 350, below the bar, with the last direction bottom to top, drives
                // the value past its low end, where it is clamped to 0.
                PlaceMouse(150, 350);
                oTrackBar.ProcessMouse(MouseEvent.MouseDragged, MouseButtons.LeftMouseButton);
                Assert.Equal(0.0f, oTrackBar.Value);
            }
            finally
            {
                SensorXNAMouse.CurrentScreen = oScreen;
            }
        }

        [Fact]
        public void GamePadCursor_MovesWithTheThumbstick_AndTheLastPositionIsWhereItWas()
        {
            Screen oScreen = SensorXNAMouse.CurrentScreen;
            SensorXNAMouse.CurrentScreen = null;
            SensorXNAMouse.UseGamePadCursor = true;
            try
            {
                PlaceMouse(100, 100);
                // The left stick at (1, -1) moves the cursor right and down, because a negative
                // stick Y increases the screen Y.
                SensorXNAGamePad.CurrentState[0] = new GamePadState(new GamePadThumbSticks(new Vector2(1.0f, -1.0f), Vector2.Zero),
                    new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
                SensorXNAMouse.Update(0.016f);

                // The asserts show that one Update moves the cursor by GamePadCursorSpeed,
                // truncated to whole pixels, in each axis, regardless of the 0.016 elapsed time.
                int nStep = (int)SensorXNAMouse.GamePadCursorSpeed;
                Assert.Equal(new Point(100 + nStep, 100 + nStep), new Point(SensorXNAMouse.MouseXPosition, SensorXNAMouse.MouseYPosition));
                Assert.Equal(new Point(100, 100), new Point(SensorXNAMouse.LastMouseXPosition, SensorXNAMouse.LastMouseYPosition));
            }
            finally
            {
                SensorXNAMouse.UseGamePadCursor = false;
                // Player one's pad state and the cursor mode are static, so they are reset for the
                // tests that follow.
                SensorXNAGamePad.CurrentState[0] = new GamePadState();
                SensorXNAMouse.CurrentScreen = oScreen;
            }
        }

        [Fact]
        public void Frame_MovesFocusToTheAdjacentControlAndRaisesExitAndEnter()
        {
            Frame oFrame = new Frame(0, 0, 200, 200);
            Button oTop = new Button(0, 0, 100, 20, oFrame);
            Button oBottom = new Button(0, 30, 100, 20, oFrame);
            oTop.AdjacentControls[(int)Orientation.Down] = oBottom;
            oBottom.AdjacentControls[(int)Orientation.Up] = oTop;
            List<string> oEvents = new List<string>();
            oTop.ControlEvent += (oSender, eEvent) => oEvents.Add("top " + eEvent);
            oBottom.ControlEvent += (oSender, eEvent) => oEvents.Add("bottom " + eEvent);

            Assert.True(oFrame.FocusControl(oTop));
            // Clearing here drops the events raised by the first focus, so only the moves below
            // are compared.
            oEvents.Clear();
            Assert.True(oFrame.FocusDownControl());
            Assert.True(oBottom.IsFocused);
            Assert.False(oTop.IsFocused);
            // The bottom button has no Down neighbour, so the move fails and focus stays where it
            // is.
            Assert.False(oFrame.FocusDownControl());

            // Next focus from the last control wraps to the first, raising Exit on the bottom
            // button before Enter on the top one.
            oFrame.FocusNextControl();
            Assert.True(oTop.IsFocused);
            Assert.Equal(new[] { "top Exit", "bottom Enter", "bottom Exit", "top Enter" }, oEvents);
        }
    }
}
