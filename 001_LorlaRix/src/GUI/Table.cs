/*
 * Implements a scrollable grid control. SetupTable builds one header button per column and sizes
 * the frame to whole rows, and AddRow adds one child control per column, chosen by column type.
 * UpdateRowControlPositions lays out only the window of rows that begins at
 * m_nVisibleRowStartIndex. BuildControlConnections links headers and visible cells as up, down,
 * left and right neighbours for focus movement, so it has to run again whenever rows, order or the
 * window change. Header and cell events are passed on to subscribers and also drive highlighting,
 * animators and sorting, while Draw, the focus overrides and UpdateInput handle grid lines, the
 * scroll bar and scrolling by one row or one page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix.Sensor;

namespace LorlaRix.GUI
{
    public class Table : Frame
    {
        /// <summary>
        /// Created by SetupTable; the Opacity setter and BuildControlConnections need SetupTable to
        /// have run first.
        /// </summary>
        private List<TableColumn> m_oColumns;
        /// <summary>
        /// Filled by AddRow and reordered in place by a header click; every row holds exactly one
        /// cell per column.
        /// </summary>
        private List<TableRow> m_oRows;
        /// <summary>
        /// Pixel height shared by the header row and every data row.
        /// </summary>
        private int m_nRowHeight = 10;

        private int m_nScrollBarWidth;

        /// <summary>
        /// Number of data rows that fit below the header row.
        /// </summary>
        private int m_nMaxVisibleRows;
        /// <summary>
        /// Index of the first shown row; rows from here up to, but not including, here plus
        /// m_nMaxVisibleRows are visible.
        /// </summary>
        private int m_nVisibleRowStartIndex;

        private SortDirection m_eCurrentSortedDirection;
        /// <summary>
        /// -1 means no column has been sorted yet, so the first click on any header sorts it
        /// ascending.
        /// </summary>
        private int m_nCurrentSortedColumn = -1;

        private int m_nCurrentSelectedColumn;
        /// <summary>
        /// Set to -1 while a header, rather than a cell, holds focus; UpdateInput treats that as
        /// relative row 0.
        /// </summary>
        private int m_nCurrentSelectedRow;

        private float m_fTextScale = 1;

        /// <summary>
        /// Cloned onto the other cells of the focused row and onto the headers that do not have
        /// focus.
        /// </summary>
        private ControlAnimator m_oSelectedRowAnimator;
        public ControlAnimator SelectedRowAnimator
        {
            get { return m_oSelectedRowAnimator; }
            set { m_oSelectedRowAnimator = value; }
        }

        /// <summary>
        /// Cloned onto the focused cell or the focused header.
        /// </summary>
        private ControlAnimator m_oSelectedCellAnimator;
        public ControlAnimator SelectedCellAnimator
        {
            get { return m_oSelectedCellAnimator; }
            set { m_oSelectedCellAnimator = value; }
        }
        
        public List<TableColumn> Columns
        {
            get { return m_oColumns; }
        }

        public List<TableRow> Rows
        {
            get { return m_oRows; }
        }

        public event TableCellEventHandler CellEvent;
        public event TableColumnHeaderEventHandler ColumnHeaderEvent;

        public Table(Rectangle bounds)
            : base(bounds)
        {
        }
        public Table(int x, int y, int width, int height)
            : base(x, y, width, height)
        {
        }
        public Table(Rectangle bounds, Frame parentFrame)
            : base(bounds, parentFrame)
        {
        }
        public Table(int x, int y, int width, int height, Frame parentFrame)
            : base(x, y, width, height, parentFrame)
        {
        }

        /// <summary>
        /// Makes the table focusable and gives it a 2-pixel white border.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            IsFocusable = true;
            IgnoreDefaultControlMovement = true;

            BorderColor = Color.White;
            BorderSize = 2;
            DrawBorder = true;
        }

        /// <summary>
        /// The setter pushes the new value to every header and to each row's cell in that column,
        /// so it needs SetupTable to have created the lists.
        /// </summary>
        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                base.Opacity = value;

                for (int i = 0; i < m_oColumns.Count; i++)
                {
                    m_oColumns[i].Header.Opacity = Opacity;

                    for (int j = 0; j < m_oRows.Count; j++)
                    {
                        m_oRows[j].Cells[i].Control.Opacity = Opacity;
                    }
                }
            }
        }

        /// <summary>
        /// Worked example: a 105-pixel-high frame with 10-pixel rows gives 105/10 - 1 = 9 visible
        /// rows and a new height of 99. The width becomes the sum of the column widths plus the
        /// scroll bar. Clearing Controls and replacing m_oRows throws away any rows added before.
        /// </summary>
        public void SetupTable(int nRowHeight, int nScrollBarWidth, float fTextScale, params TableColumn[] aoTableColumns)
        {
            m_nRowHeight = nRowHeight;

            m_fTextScale = fTextScale;

            // Integer division, so a leftover part-row is dropped; an nRowHeight of zero throws
            // DivideByZeroException.
            m_nMaxVisibleRows = (Bounds.Height / m_nRowHeight) - 1;
            m_nVisibleRowStartIndex = 0;

            Bounds = new Rectangle(Left, Top, Bounds.Width, (m_nMaxVisibleRows + 1) * nRowHeight - 1);

            m_nScrollBarWidth = nScrollBarWidth;

            Controls.Clear();

            m_oColumns = new List<TableColumn>(aoTableColumns.Length);
            m_oRows = new List<TableRow>();

            int nCurrentLeft = 0;

            for (int i = 0; i < aoTableColumns.Length; i++)
            {
                m_oColumns.Add(aoTableColumns[i]);

                Button oButton = new Button(nCurrentLeft, 0, aoTableColumns[i].Width, m_nRowHeight, this);
                oButton.TextAlign = TextAlign.Center;
                oButton.Text = aoTableColumns[i].Name;
                oButton.TextScale = m_fTextScale;
                // The Tag holds the TableColumn so that ColumnHeaderControlEvent can recover the
                // column from the sender.
                oButton.Tag = aoTableColumns[i];
                oButton.ControlEvent += new ControlEventHandler(ColumnHeaderControlEvent);
                oButton.IgnoreDefaultControlMovement = true;
                oButton.IsFocusable = true;
                oButton.BackColor = new Color(50, 250, 50, 80);
                // Headers are placed side by side from x 0, and cells in AddRow reuse these left
                // edges and widths.
                nCurrentLeft += oButton.Bounds.Width;

                aoTableColumns[i].Header = oButton;
            }

            Bounds = new Rectangle(Left, Top, nCurrentLeft + m_nScrollBarWidth, Bounds.Height);
        }

        /// <summary>
        /// For each column, the header links to the neighbouring headers and down to the first
        /// visible row's cell. Cells link sideways within their row and vertically to the rows
        /// before and after; only row 0 links up to its header. It ends by moving focus to the
        /// first column's header, so callers that want focus elsewhere set it again afterwards.
        /// This needs at least one column.
        /// </summary>
        public void BuildControlConnections()
        {
            for (int i = 0; i < m_oColumns.Count; i++)
            {
                if (i > 0)
                    m_oColumns[i].Header.AdjacentControls[(int)Orientation.Left] = m_oColumns[i - 1].Header;
                else
                    m_oColumns[i].Header.AdjacentControls[(int)Orientation.Left] = null;

                if (i < m_oColumns.Count - 1)
                    m_oColumns[i].Header.AdjacentControls[(int)Orientation.Right] = m_oColumns[i + 1].Header;
                else
                    m_oColumns[i].Header.AdjacentControls[(int)Orientation.Right] = null;

                if (m_oRows.Count > 0)
                    m_oColumns[i].Header.AdjacentControls[(int)Orientation.Down] = m_oRows[m_nVisibleRowStartIndex].Cells[i].Control;
                else
                    m_oColumns[i].Header.AdjacentControls[(int)Orientation.Down] = null;

                // Only the current window of rows is relinked; links on hidden rows keep their old
                // values.
                for (int j = m_nVisibleRowStartIndex; j < m_oRows.Count && j < m_nVisibleRowStartIndex + m_nMaxVisibleRows; j++)
                {
                    if (i > 0)
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Left] = m_oRows[j].Cells[i - 1].Control;
                    else
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Left] = null;

                    if (i < m_oColumns.Count - 1)
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Right] = m_oRows[j].Cells[i + 1].Control;
                    else
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Right] = null;

                    if (j > 0)
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Up] = m_oRows[j - 1].Cells[i].Control;
                    else
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Up] = m_oColumns[i].Header;

                    if (j < m_oRows.Count - 1)
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Down] = m_oRows[j + 1].Cells[i].Control;
                    else
                        m_oRows[j].Cells[i].Control.AdjacentControls[(int)Orientation.Down] = null;
                }
            }

            ClearFocusedControl();
            FocusControl(m_oColumns[0].Header);
            m_oColumns[0].Header.Enter();
        }

        /// <summary>
        /// Returns null until SetupTable has run. Missing values leave a cell's text unset, and
        /// values beyond the column count are ignored.
        /// </summary>
        public TableRow AddRow(params string[] aoValues)
        {
            if (m_oColumns != null)
            {
                List<TableCell> oRow = new List<TableCell>();

                Label oControl;

                for (int i = 0; i < m_oColumns.Count; i++)
                {
                    oControl = null;

                    switch (m_oColumns[i].TableColumnType)
                    {
                        case TableColumnType.Label:

                            // The y value is only provisional; UpdateRowControlPositions sets the
                            // real position once the row is added.
                            oControl = new Label(m_oColumns[i].Header.Left, Bounds.Height, m_oColumns[i].Header.Bounds.Width,
                                m_nRowHeight, this);

                            if (aoValues.Length > i)
                                oControl.Text = aoValues[i];

                            break;

                        case TableColumnType.TextBox:

                            oControl = new TextBox(m_oColumns[i].Header.Left, Bounds.Height, m_oColumns[i].Header.Bounds.Width,
                                m_nRowHeight, this);

                            if (aoValues.Length > i)
                                oControl.Text = aoValues[i];

                            break;

                        case TableColumnType.Button:

                            oControl = new Button(m_oColumns[i].Header.Left, Bounds.Height, m_oColumns[i].Header.Bounds.Width,
                                m_nRowHeight, this);

                            if (aoValues.Length > i)
                                oControl.Text = aoValues[i];

                            break;

                        case TableColumnType.CheckBox:

                            oControl = new CheckBox(m_oColumns[i].Header.Left, Bounds.Height, m_oColumns[i].Header.Bounds.Width,
                                m_nRowHeight, this);

                            if (aoValues.Length > i)
                            {
                                bool bValue = false;

                                try
                                {
                                    // bool.Parse accepts "True" or "False" in any letter case; any
                                    // other text throws, the catch swallows it, and the box stays
                                    // unchecked.
                                    bValue = bool.Parse(aoValues[i]);
                                    ((CheckBox)oControl).IsChecked = bValue;
                                    oControl.Text = bValue.ToString();
                                }
                                catch { }
                            }

                            ((CheckBox)oControl).CheckOnClick = false;

                            break;
                    }

                    oControl.TextAlign = m_oColumns[i].TextAlign;
                    oControl.TextScale = m_fTextScale;
                    oControl.Padding = 2;
                    oControl.TextScale = m_fTextScale;
                    oControl.IgnoreDefaultControlMovement = true;
                    oControl.IsFocusable = true;

                    // CellControlEvent reads the TableCell back from each control's Tag.
                    oControl.ControlEvent += new ControlEventHandler(CellControlEvent);

                    // The new cell takes the current row count as its row index, which is the
                    // index the row is about to get.
                    oRow.Add(new TableCell(m_oRows.Count, i, oControl));
                }

                TableRow oTableRow = new TableRow(this, m_oRows.Count, oRow);
                m_oRows.Add(oTableRow);
                // Focus links are not updated here, so BuildControlConnections must be called
                // after rows are added.
                UpdateRowControlPositions();

                return oTableRow;
            }

            return null;
        }

        /// <summary>
        /// Subscribers get the event first, and only while the table is enabled, before
        /// highlighting or sorting happens.
        /// </summary>
        private void ColumnHeaderControlEvent(Control sender, ControlEvents controlEvent)
        {
            TableColumn oTableColumn = sender.Tag as TableColumn;

            if (ColumnHeaderEvent != null && IsEnabled)
                ColumnHeaderEvent(oTableColumn, controlEvent);

            if (controlEvent == ControlEvents.Enter)
            {
                // -1 marks that a header, not a cell, is selected.
                m_nCurrentSelectedRow = -1;
                m_nCurrentSelectedColumn = m_oColumns.IndexOf(oTableColumn);

                for (int i = 0; i < m_oColumns.Count; i++)
                {
                    if (m_oColumns[i].Header != sender &&
                        m_oColumns[i].Header != null)
                    {
                        if (m_oSelectedRowAnimator != null)
                            m_oColumns[i].Header.ControlAnimator = m_oSelectedRowAnimator.Clone();
                    }
                }

                // Alpha 130 marks the focused header; the Exit branch puts back the normal alpha
                // of 80.
                sender.BackColor = new Color(50, 250, 50, 130);

                if (m_oSelectedCellAnimator != null)
                    sender.ControlAnimator = m_oSelectedCellAnimator.Clone();
            }

            if (controlEvent == ControlEvents.Exit)
            {
                for (int i = 0; i < m_oColumns.Count; i++)
                {
                    if (m_oColumns[i].Header != sender && m_oColumns[i].Header != null)
                    {
                        m_oColumns[i].Header.ControlAnimator = null;
                    }
                }

                sender.BackColor = new Color(50, 250, 50, 80);
                sender.ControlAnimator = null;
            }

            if (controlEvent == ControlEvents.Click)
            {
                int nOldColumnIndex = m_oColumns.IndexOf(oTableColumn);

                // Example: clicking column 2 while it is sorted ascending switches it to
                // descending, and clicking column 1 next sorts column 1 ascending.
                if (m_nCurrentSortedColumn == nOldColumnIndex)
                {
                    // Reverse the sort direction

                    if (m_eCurrentSortedDirection == SortDirection.Ascending)
                        m_eCurrentSortedDirection = SortDirection.Descending;
                    else
                        m_eCurrentSortedDirection = SortDirection.Ascending;
                }
                else
                {
                    m_eCurrentSortedDirection = SortDirection.Ascending;
                }

                // The sort key and direction are static fields on TableRow, so they are set before
                // List.Sort compares rows, and every Table shares them.
                TableRow.ms_nCurrentSortColumn = m_nCurrentSortedColumn = nOldColumnIndex;
                TableRow.ms_eSortDirection = m_eCurrentSortedDirection;

                m_oRows.Sort();

                // The sorted rows get new indices, positions and links; since
                // BuildControlConnections moves focus to column 0, the clicked header is
                // highlighted and focused again afterwards.
                UpdateRowControlPositions();
                BuildControlConnections();
                oTableColumn.Header.BackColor = new Color(50, 250, 50, 130);
                FocusControl(oTableColumn.Header);
            }
        }

        /// <summary>
        /// Bounds.Height is used as a running y cursor. It starts at one row height and grows by
        /// one row for each visible row, and the original bounds are put back at the end. Example:
        /// with 10-pixel rows, start 3 and 9 visible rows, row 3 is placed at y 10, row 4 at y 20,
        /// and row 11 at y 90.
        /// </summary>
        private void UpdateRowControlPositions()
        {
            Rectangle oBounds = Bounds;
            Bounds = new Rectangle(Left, Top, Bounds.Width, m_nRowHeight);

            for (int i = 0; i < m_oRows.Count; i++)
            {
                // Rows and cells are renumbered to match list order, which keeps indices correct
                // after a sort.
                m_oRows[i].RowIndex = i;

                // Stripes follow list position: even rows get alpha 125 and odd rows are fully
                // transparent.
                if (i % 2 == 0)
                    m_oRows[i].DefaultControlBackColor = new Color(25, 25, 100, 125);
                else
                    m_oRows[i].DefaultControlBackColor = new Color(25, 25, 100, 0);

                for (int j = 0; j < m_oColumns.Count; j++)
                {
                    m_oRows[i].Cells[j].RowIndex = i;

                    // Rows outside the window are hidden but keep their last bounds.
                    if (i >= m_nVisibleRowStartIndex && i < m_nVisibleRowStartIndex + m_nMaxVisibleRows)
                    {
                        m_oRows[i].Cells[j].Control.Bounds = new Rectangle(m_oColumns[j].Header.Left, Bounds.Height,
                        m_oColumns[j].Header.Bounds.Width, m_nRowHeight);
                    }

                    if (i >= m_nVisibleRowStartIndex && i < m_nVisibleRowStartIndex + m_nMaxVisibleRows)
                        m_oRows[i].Cells[j].Control.IsVisible = true;
                    else
                        m_oRows[i].Cells[j].Control.IsVisible = false;

                    m_oRows[i].Cells[j].Control.BackColor = m_oRows[i].DefaultControlBackColor;
                }

                if (i >= m_nVisibleRowStartIndex && i < m_nVisibleRowStartIndex + m_nMaxVisibleRows)
                    Bounds = new Rectangle(Left, Top, Bounds.Width, Bounds.Height + m_nRowHeight);
            }

            Bounds = oBounds;
        }

        /// <summary>
        /// Uses the cell's RowIndex, which UpdateRowControlPositions keeps in step with the list.
        /// On Enter, the whole row is lit: the focused cell gets alpha 100 and the cell animator,
        /// and the rest get alpha 50 and the row animator. On Exit, the row's stripe colour comes
        /// back and its animators are cleared.
        /// </summary>
        private void CellControlEvent(Control sender, ControlEvents controlEvent)
        {
            TableCell oTableCell = sender.Tag as TableCell;

            if (CellEvent != null && IsEnabled)
                CellEvent(oTableCell, controlEvent);

            if (controlEvent == ControlEvents.Enter)
            {
                m_nCurrentSelectedColumn = oTableCell.ColumnIndex;
                m_nCurrentSelectedRow = oTableCell.RowIndex;

                for (int i = 0; i < m_oColumns.Count; i++)
                {
                    if (i == oTableCell.ColumnIndex)
                    {
                        m_oRows[oTableCell.RowIndex].Cells[i].Control.BackColor = new Color(255, 255, 255, 100);

                        if (m_oSelectedCellAnimator != null)
                            m_oRows[oTableCell.RowIndex].Cells[i].Control.ControlAnimator = m_oSelectedCellAnimator.Clone();
                    }
                    else
                    {
                        m_oRows[oTableCell.RowIndex].Cells[i].Control.BackColor = new Color(255, 255, 255, 50);

                        if (m_oSelectedRowAnimator != null)
                            m_oRows[oTableCell.RowIndex].Cells[i].Control.ControlAnimator = m_oSelectedRowAnimator.Clone();
                    }
                }
            }

            if (controlEvent == ControlEvents.Exit)
            {
                for (int i = 0; i < m_oColumns.Count; i++)
                {
                    m_oRows[oTableCell.RowIndex].Cells[i].Control.BackColor = m_oRows[oTableCell.RowIndex].DefaultControlBackColor;
                    m_oRows[oTableCell.RowIndex].Cells[i].Control.ControlAnimator = null;
                }
            }
        }

        public override void Draw()
        {
            base.Draw();
            
            // Draws the line under the header row, stopping short of the scroll bar.
            GameCore.mSpriteBatch.Draw(Control.DefaultTexture, new Rectangle(FinalBounds.Left,
                FinalBounds.Top + m_nRowHeight - 1,
                    Bounds.Width - m_nScrollBarWidth, 1), Color.White);

            int nXPosition, nBottomHeight;
            int nRow;
            Rectangle oRowBounds;

            for (nXPosition = 0; nXPosition < m_oColumns.Count; nXPosition++)
            {
                nBottomHeight = 0;

                // Example: with 10-pixel rows and start 0, the line for row 0 is drawn at top +
                // 19, the last pixel of that row. nBottomHeight keeps the lowest line so the
                // column's vertical divider can reach it.
                for (nRow = m_nVisibleRowStartIndex; nRow < m_oRows.Count && nRow < m_nVisibleRowStartIndex + m_nMaxVisibleRows; nRow++)
                {
                    oRowBounds = new Rectangle(FinalBounds.Left,
                        FinalBounds.Top + ((nRow + 2 - m_nVisibleRowStartIndex) * m_nRowHeight) - 1,
                        Bounds.Width - m_nScrollBarWidth, 1);

                    GameCore.mSpriteBatch.Draw(Control.DefaultTexture, oRowBounds, Color.White);

                    if (oRowBounds.Bottom > nBottomHeight)
                        nBottomHeight = oRowBounds.Bottom;
                }

                // Draws the vertical divider on the right edge of this column's header, from the
                // table top down to the last row line.
                GameCore.mSpriteBatch.Draw(Control.DefaultTexture, new Rectangle(m_oColumns[nXPosition].Header.FinalBounds.Right - 1,
                    FinalBounds.Top, 1, nBottomHeight - FinalBounds.Top), Color.White);
            }

            // With no rows, no scroll bar is drawn.
            if (m_oRows.Count == 0)
                return;
            
            // Calculate the scroll bar location

            int nScrollBarTop = 0;
            int nHeight = Bounds.Height;

            if(m_oRows.Count > 0)
            {
                // Example: 40 rows, start 10, 9 visible rows and a height of 99 give a thumb
                // offset of 0.25 × 99 = 24.75, rounded to 25, and a thumb height of 0.225 × 99,
                // rounded to 22. Both fractions are capped at 1, so a table with fewer rows than
                // fit gets a full-height thumb.
                float fPercentage = Convert.ToSingle(m_nVisibleRowStartIndex) / Convert.ToSingle(m_oRows.Count);
                if (fPercentage > 1f)
                    fPercentage = 1f;

                nScrollBarTop = FinalBounds.Top + Convert.ToInt32(fPercentage * Convert.ToSingle(Bounds.Height));

                fPercentage = Convert.ToSingle(m_nMaxVisibleRows) / Convert.ToSingle(m_oRows.Count);
                if (fPercentage > 1f)
                    fPercentage = 1f;

                nHeight = Convert.ToInt32(fPercentage * Convert.ToSingle(Bounds.Height));
            }
            
            // The track is drawn at alpha 75 across the full height, with the thumb drawn over it
            // in opaque white.
            GameCore.mSpriteBatch.Draw(Control.DefaultTexture, new Rectangle(FinalBounds.Right - m_nScrollBarWidth, FinalBounds.Top,
                m_nScrollBarWidth, FinalBounds.Height), new Color(255, 255, 255, 75));

            GameCore.mSpriteBatch.Draw(Control.DefaultTexture, new Rectangle(FinalBounds.Right - m_nScrollBarWidth, nScrollBarTop,
                m_nScrollBarWidth, nHeight), Color.White); 
        }

        public override bool FocusUpControl()
        {
            // Scrolling happens only when the normal move fails; at the top of the list the method
            // returns false.
            if (!base.FocusUpControl())
            {
                if (m_nVisibleRowStartIndex > 0)
                {
                    m_nVisibleRowStartIndex--;
                    
                    // The focused control is saved before the rebuild, because
                    // BuildControlConnections moves focus to the first header.
                    Control oControl = FocusedControl;

                    UpdateRowControlPositions();
                    BuildControlConnections();

                    // After the rebuild, focus goes to the saved control's new up neighbour, or
                    // stays on that control if it has none.
                    if (oControl.AdjacentControls[(int)Orientation.Up] != null)
                        return FocusControl(oControl.AdjacentControls[(int)Orientation.Up]);
                    else
                        return FocusControl(oControl);
                }

                return false;
            }

            return true;
        }

        public override bool FocusDownControl()
        {
            if (!base.FocusDownControl())
            {
                // Scrolls down one row only while rows remain below the window; otherwise it
                // returns false.
                if (m_nVisibleRowStartIndex + m_nMaxVisibleRows < m_oRows.Count)
                {
                    m_nVisibleRowStartIndex++;

                    Control oControl = FocusedControl;

                    UpdateRowControlPositions();
                    BuildControlConnections();

                    if (oControl.AdjacentControls[(int)Orientation.Down] != null)
                        return FocusControl(oControl.AdjacentControls[(int)Orientation.Down]);
                    else
                        return FocusControl(oControl);
                }

                return false;
            }

            return true;
        }

        public override bool UpdateInput()
        {
            // Either trigger pushed past 0.75, or PageUp or PageDown, pages the view; the pad that
            // triggered it vibrates briefly.
            PlayerIndex? pi = SensorXNAGamePad.WasLeftTriggerValueJustBroughtOver(0.75f);
            PlayerIndex? p2 = SensorXNAGamePad.WasRightTriggerValueJustBroughtOver(0.75f);

            if (pi.HasValue ||
                SensorXNAKeyboard.WasKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.PageUp))
            {
                // One page up

                int nOldRow = m_nCurrentSelectedRow;
                int nOldColumn = m_nCurrentSelectedColumn;

                // The selection keeps its offset within the window. Example: start 20, 9 visible
                // rows and selected row 24 give offset 4, so after paging up the start is 11 and
                // focus goes to row 15 in the same column.
                int nRelativeRow = nOldRow - m_nVisibleRowStartIndex;

                if (m_nCurrentSelectedRow == -1)
                    nRelativeRow = 0;

                if (pi.HasValue)
                    SensorXNAGamePad.SetVibration(pi.Value, 0.75f, 0.75f, 0.2f);

                int nOldStartIndex = m_nVisibleRowStartIndex;

                m_nVisibleRowStartIndex -= m_nMaxVisibleRows;

                if(m_nVisibleRowStartIndex < 0)
                    m_nVisibleRowStartIndex = 0;

                UpdateRowControlPositions();
                BuildControlConnections();

                // If the window was already at row 0 it cannot move, so focus goes to the selected
                // column's header.
                if (nOldStartIndex != m_nVisibleRowStartIndex)
                {
                    FocusControl(m_oRows[m_nVisibleRowStartIndex + nRelativeRow].Cells[nOldColumn].Control);
                }
                else
                {
                    FocusControl(m_oColumns[nOldColumn].Header);
                }

                return true;
            }
            else if(p2.HasValue ||
                SensorXNAKeyboard.WasKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.PageDown))
            {
                // One page down

                int nOldRow = m_nCurrentSelectedRow;
                int nOldColumn = m_nCurrentSelectedColumn;

                int nRelativeRow = nOldRow - m_nVisibleRowStartIndex;

                if (m_nCurrentSelectedRow == -1)
                    nRelativeRow = 0;

                if (p2.HasValue)
                    SensorXNAGamePad.SetVibration(p2.Value, 0.75f, 0.75f, 0.2f);

                int nOldStartIndex = m_nVisibleRowStartIndex;

                m_nVisibleRowStartIndex += m_nMaxVisibleRows;

                // The start is clamped so the last page stays full. Example: 30 rows, 9 visible
                // rows and start 18 would become 27, but it is clamped to 21. The second clamp
                // covers tables with fewer rows than fit.
                if(m_nVisibleRowStartIndex > m_oRows.Count - m_nMaxVisibleRows)
                    m_nVisibleRowStartIndex = m_oRows.Count - m_nMaxVisibleRows;

                if (m_nVisibleRowStartIndex < 0)
                    m_nVisibleRowStartIndex = 0;

                UpdateRowControlPositions();
                BuildControlConnections();

                if (nOldStartIndex != m_nVisibleRowStartIndex)
                {
                    FocusControl(m_oRows[m_nVisibleRowStartIndex + nRelativeRow].Cells[nOldColumn].Control);
                }
                else if (m_oRows.Count > 0)
                {
                    FocusControl(m_oRows[m_oRows.Count - 1].Cells[nOldColumn].Control);
                }

                // Paging consumes the input; anything else goes to the base handling.
                return true;
            }

            return base.UpdateInput();
        }
    }
}
