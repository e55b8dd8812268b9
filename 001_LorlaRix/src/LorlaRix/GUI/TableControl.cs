using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.GUI
{
	/// <summary>
	/// Simple Table column which provides a header that will sort the table when the column header is activated
	/// </summary>
	public class TableColumn
	{		
		/// <summary>
		/// What this column contains
		/// </summary>
		private TableColumnType m_eTableColumnType;

		/// <summary>
		/// Name of the column
		/// </summary>
		private string m_szName = "";

		/// <summary>
		/// Name of the column
		/// </summary>
		public string Name
		{
			get { return m_szName; }
			set { m_szName = value; }
		}


		/// <summary>
		/// What this column contains
		/// </summary>
		public TableColumnType TableColumnType
		{
			get { return m_eTableColumnType; }
		}

		/// <summary>
		/// Width of the table column
		/// </summary>
		private int m_nWidth = 100;

		/// <summary>
		/// Width of the table column
		/// </summary>
		public int Width
		{
			get { return m_nWidth; }
		}

		/// <summary>
		/// Header cell
		/// </summary>
		private Control m_ctrlHeader;

		/// <summary>
		/// Header cell
		/// </summary>
		public Control Header
		{
			get { return m_ctrlHeader; }
			set { m_ctrlHeader = value; }
		}

		/// <summary>
		/// Tag
		/// </summary>
		private object m_oTag;

		/// <summary>
		/// Tag
		/// </summary>
		public object Tag
		{
			get { return m_oTag; }
			set { m_oTag = value; }
		}

		/// <summary>
		/// Text align
		/// </summary>
		private TextAlign m_eTextAlign;

		/// <summary>
		/// Text align
		/// </summary>
		public TextAlign TextAlign
		{
			get { return m_eTextAlign; }
			set { m_eTextAlign = value; }
		}

		/// <summary>
		/// TableColumn constructor
		/// </summary>
		/// <param name="szName">Name of the column</param>
		/// <param name="eTableColumnType">What the column contains</param>
		/// <param name="eTextAlign">Text align of the column</param>
		/// <param name="nWidth">Width of the column</param>
		public TableColumn(string szName, TableColumnType eTableColumnType, TextAlign eTextAlign, int nWidth)
		{
			m_szName = szName;
			m_eTableColumnType = eTableColumnType;
			// Width has no setter, so it is fixed at construction.
			m_nWidth = nWidth;
			m_eTextAlign = eTextAlign;
		}
	}

	/// <summary>
	/// Simple Table Row
	/// </summary>
	public class TableRow : IComparable
	{
		/// <summary>
		/// Current sort column, accessible by this and explicit comparers
		/// </summary>
		public static int ms_nCurrentSortColumn;

		/// <summary>
		/// Current sort direction, accessible by this and explicit comparers
		/// </summary>
		public static SortDirection ms_eSortDirection;

		/// <summary>
		/// All the cells in this row
		/// </summary>
		private List<TableCell> m_oCells;

		/// <summary>
		/// Tag
		/// </summary>
		private object m_oTag;

		/// <summary>
		/// Parent table
		/// </summary>
		private Table m_oTable;

		/// <summary>
		/// Parent table
		/// </summary>
		public Table Table
		{
			get { return m_oTable; }
		}

		/// <summary>
		/// Row index
		/// </summary>
		private int m_nRowIndex = 0;

		/// <summary>
		/// Row index
		/// </summary>
		public int RowIndex
		{
			get { return m_nRowIndex; }
			set { m_nRowIndex = value; }
		}

		/// <summary>
		/// Cells
		/// </summary>
		public List<TableCell> Cells
		{
			get { return m_oCells; }
		}

		/// <summary>
		/// Tag
		/// </summary>
		public object Tag
		{
			get { return m_oTag; }
			set { m_oTag = value; }
		}

		/// <summary>
		/// A custom item back color for the "even" or "odd" columns.
		/// Will be overriden by the color of the base Table.EvenControlsBackColor,
		/// or OddControlsBackColor color, but will be overriden by the color of any cell
		/// that's explicity got its color set via a table method.
		/// </summary>
		private Color m_oDefaultControlBackColor = Color.Transparent;

		/// <summary>
		/// A custom item back color for the "even" or "odd" columns.
		/// Will be overriden by the color of the base Table.EvenControlsBackColor,
		/// or OddControlsBackColor color, but will be overriden by the color of any cell
		/// that's explicity got its color set via a table method.
		/// </summary>
		public Color DefaultControlBackColor
		{
			get { return m_oDefaultControlBackColor; }
			set { m_oDefaultControlBackColor = value; }
		}

		/// <summary>
		/// TableRow constructor
		/// </summary>
		/// <param name="oParentTable">Parent table</param>
		/// <param name="nRowIndex">Row index</param>
		/// <param name="oCells">Cells of the row</param>
		public TableRow(Table oParentTable, int nRowIndex, List<TableCell> oCells)
		{
			m_oTable = oParentTable;
			m_nRowIndex = nRowIndex;
			// The list is kept by reference, so later changes to it show up in the row.
			m_oCells = oCells;
		}

		#region IComparable Members

		/// <summary>
		/// Explicit comparer that checks both rows in a specific table column and gets the sort direction from
		/// the ms_eSortdirection variable. It's static so you can also invert the darn things however you want.
		/// </summary>
		/// <param name="obj">Row to compare with</param>
		/// <returns>Sort order of this row relative to the other row</returns>
		public int CompareTo(object obj)
		{
			// Sort column and direction are static and shared by every row and table. Set both
			// before sorting. Objects that are not rows compare as equal.
			if (obj is TableRow)
			{
				TableRow oOtherTableRow = obj as TableRow;

				//HACK: We're assuming everything is a label
				TableCell oOtherTableCell = oOtherTableRow.m_oCells[ms_nCurrentSortColumn];
				// Every cell in the sort column must hold a Label. Otherwise the cast gives null
				// and the comparison throws.
				Label oOtherLabel = oOtherTableCell.Control as Label;

				//HACK: We're assuming everything is a label
				TableCell oTableCell = m_oCells[ms_nCurrentSortColumn];
				Label oLabel = oTableCell.Control as Label;

				// This is a string comparison, so "10" sorts before "9". Descending order just
				// negates the result.
				return oLabel.Text.CompareTo(oOtherLabel.Text) * (ms_eSortDirection == SortDirection.Ascending ? 1 : -1);
			}

			return 0;
		}

		#endregion
	}

	/// <summary>
	/// Simple table cell
	/// </summary>
	public class TableCell
	{
		/// <summary>
		/// Row index
		/// </summary>
		private int m_nRowIndex;

		/// <summary>
		/// Row index
		/// </summary>
		public int RowIndex
		{
			get { return m_nRowIndex; }
			set { m_nRowIndex = value; }
		}

		/// <summary>
		/// Column index
		/// </summary>
		private int m_nColumnIndex;

		/// <summary>
		/// Column index
		/// </summary>
		public int ColumnIndex
		{
			get { return m_nColumnIndex; }
		}

		/// <summary>
		/// Control
		/// </summary>
		private Control m_oControl;

		/// <summary>
		/// Control
		/// </summary>
		public Control Control
		{
			get { return m_oControl; }
		}

		/// <summary>
		/// TableCell constructor
		/// </summary>
		/// <param name="nRowIndex">Row index</param>
		/// <param name="nColumnIndex">Column index</param>
		/// <param name="oControl">Control shown in the cell</param>
		public TableCell(int nRowIndex, int nColumnIndex, Control oControl)
		{
			m_nRowIndex = nRowIndex;
			m_nColumnIndex = nColumnIndex;
			m_oControl = oControl;
			// A cell may have no control.
			if (m_oControl != null)
			{
				// The cell replaces any earlier Tag on its control. A label placed in a cell
				// therefore never takes the track-bar path in Label.Update.
				m_oControl.Tag = this;
			}
		}
	}
}
