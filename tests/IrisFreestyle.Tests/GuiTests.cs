/*
 * Builds table, track bar and frame controls directly, with no fixture or running program. Each
 * test drives a control through its public calls and checks the resulting order, values or focus
 * and events.
 */
using System.Collections.Generic;
using System.Linq;
using LorlaRix.GUI;
using Xunit;

namespace IrisFreestyle.Tests
{
    // The GUI rules the menus rest on: table sorting, track bar limits, focus moving between adjacent controls.
    public class GuiTests
    {
        [Fact]
        public void Table_HeaderClickSortsAscendingThenDescending()
        {
            Table oTable = new Table(0, 0, 300, 200);
            oTable.SetupTable(20, 10, 1.0f, new TableColumn("Name", TableColumnType.Label, TextAlign.Left, 100));
            oTable.AddRow("b");
            oTable.AddRow("c");
            oTable.AddRow("a");

            // The first header click sorts ascending ("a", "b", "c") and a second click on the
            // same header reverses it.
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

            // Values outside 0 to 10 clamp to the nearer bound: 12 becomes 10 and -3 becomes 0.
            oTrackBar.Value = 12.0f;
            Assert.Equal(10.0f, oTrackBar.Value);
            oTrackBar.Value = -3.0f;
            Assert.Equal(0.0f, oTrackBar.Value);

            // A maximum below the minimum of 0 is raised to 0.
            oTrackBar.Maximum = -5.0f;
            Assert.Equal(0.0f, oTrackBar.Maximum);
        }

        [Fact]
        public void Frame_MovesFocusToTheAdjacentControlAndRaisesExitAndEnter()
        {
            Frame oFrame = new Frame(0, 0, 200, 200);
            Button oTop = new Button(0, 0, 100, 20, oFrame);
            Button oBottom = new Button(0, 30, 100, 20, oFrame);
            // Adjacency is wired by hand in both directions; FocusDownControl follows the Down
            // link of the focused control.
            oTop.AdjacentControls[(int)Orientation.Down] = oBottom;
            oBottom.AdjacentControls[(int)Orientation.Up] = oTop;
            List<string> oEvents = new List<string>();
            oTop.ControlEvent += (oSender, eEvent) => oEvents.Add("top " + eEvent);
            oBottom.ControlEvent += (oSender, eEvent) => oEvents.Add("bottom " + eEvent);

            Assert.True(oFrame.FocusControl(oTop));
            // Events from the first focus are cleared so that only the two moves are recorded.
            oEvents.Clear();
            Assert.True(oFrame.FocusDownControl());
            Assert.True(oBottom.IsFocused);
            Assert.False(oTop.IsFocused);
            // Bottom has no Down neighbour, so the call returns false and focus stays on bottom.
            Assert.False(oFrame.FocusDownControl());

            oFrame.FocusNextControl();
            Assert.True(oTop.IsFocused);
            // Each move raises Exit on the control losing focus before Enter on the one gaining
            // it.
            Assert.Equal(new[] { "top Exit", "bottom Enter", "bottom Exit", "top Enter" }, oEvents);
        }
    }
}
