/*
 * Divides a world rectangle into square cells and tracks which cell each registered game object's
 * position lies in, so collision checks can be limited to a cell and its eight linked neighbours.
 * The constructor widens the rectangle to a whole number of cells, builds the cells and links
 * their neighbours once. AddObject, Update and RemoveObject keep each object's CollisionCell and
 * that cell's Objects list in step through PlaceObject. Update has to be called after objects
 * move. Draw builds the border lines on its first call and reuses them afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorlaRix.Graphics;

namespace LorlaRix
{
    /// <summary>
    /// One cell of a CollisionGrid2D: the objects whose position lies in it, and its 8 neighbours
    /// (0 = W, 1 = NW, 2 = N, 3 = NE, 4 = E, 5 = SE, 6 = S, 7 = SW; null at the grid's edge).
    /// </summary>
    public class CollisionCell2D
    {
        public Vector2 MinCellPoint;
        public Vector2 MaxCellPoint;
        /// <summary>
        /// Filled by the grid's constructor in the same index order as its offset tables, and left
        /// null where a neighbour would fall off the grid.
        /// </summary>
        public CollisionCell2D[] AdjacentCells = new CollisionCell2D[8];
        public List<GameObject> Objects = new List<GameObject>();

        public CollisionCell2D(Vector2 oMinCellPoint, Vector2 oMaxCellPoint)
        {
            MinCellPoint = oMinCellPoint;
            MaxCellPoint = oMaxCellPoint;
        }
    }

    /// <summary>
    /// A uniform grid over a rectangle of the world, for broad-phase collision between game objects.
    /// </summary>
    public class CollisionGrid2D
    {
        private Vector2 m_oMinWorldPoint;
        private Vector2 m_oMaxWorldPoint;
        private float m_fCellSize;
        private int m_nGridWidth;
        private int m_nGridHeight;
        private CollisionCell2D[][] m_aoCells;
        private List<GameObject> m_oObjects = new List<GameObject>();
        private List<Line> m_oDebugLines = null;

        public CollisionGrid2D(Vector2 oMinWorldPoint, Vector2 oMaxWorldPoint, float fCellSize)
        {
            m_oMinWorldPoint = oMinWorldPoint;
            m_oMaxWorldPoint = oMaxWorldPoint;
            m_fCellSize = fCellSize;

            // Make sure the grid and cells are a perfect fit
            float fXOverlap = (m_oMaxWorldPoint.X - m_oMinWorldPoint.X) % m_fCellSize;
            // The leftover is split evenly between both sides, which keeps the centre in place.
            // For example, a width of 100 with cells of 30 leaves 10, so each side grows by 10,
            // giving a width of 120 and 4 cells.
            if (fXOverlap != 0)
            {
                m_oMinWorldPoint.X -= ((m_fCellSize - fXOverlap) * 0.5f);
                m_oMaxWorldPoint.X += ((m_fCellSize - fXOverlap) * 0.5f);
            }
            float fYOverlap = (m_oMaxWorldPoint.Y - m_oMinWorldPoint.Y) % m_fCellSize;
            if (fYOverlap != 0)
            {
                m_oMinWorldPoint.Y -= ((m_fCellSize - fYOverlap) * 0.5f);
                m_oMaxWorldPoint.Y += ((m_fCellSize - fYOverlap) * 0.5f);
            }

            // Rounding absorbs float error left by the widening, so a width like 119.9999 divided
            // by 30 still gives 4 cells.
            m_nGridWidth = (int)Math.Round((m_oMaxWorldPoint.X - m_oMinWorldPoint.X) / m_fCellSize);
            m_nGridHeight = (int)Math.Round((m_oMaxWorldPoint.Y - m_oMinWorldPoint.Y) / m_fCellSize);

            // Cells are indexed [x][y], and cell (i, j) starts at the minimum world point plus (i,
            // j) times the cell size.
            m_aoCells = new CollisionCell2D[m_nGridWidth][];
            for (int nXIndex = 0; nXIndex < m_nGridWidth; nXIndex++)
            {
                m_aoCells[nXIndex] = new CollisionCell2D[m_nGridHeight];
                for (int nYIndex = 0; nYIndex < m_nGridHeight; nYIndex++)
                {
                    Vector2 oCellMinPoint = new Vector2(m_oMinWorldPoint.X + (nXIndex * m_fCellSize), m_oMinWorldPoint.Y + (nYIndex * m_fCellSize));
                    m_aoCells[nXIndex][nYIndex] = new CollisionCell2D(oCellMinPoint, oCellMinPoint + new Vector2(m_fCellSize, m_fCellSize));
                }
            }

            // Link each cell to its neighbours
            int[] anXOffsets = { -1, -1, 0, 1, 1, 1, 0, -1 };
            int[] anYOffsets = { 0, -1, -1, -1, 0, 1, 1, 1 };
            // Offset pair i fills AdjacentCells[i]. For example, i = 2 is (0, -1), the cell one
            // row lower in y. Neighbours that fall outside the grid are skipped.
            for (int nXIndex = 0; nXIndex < m_nGridWidth; nXIndex++)
            {
                for (int nYIndex = 0; nYIndex < m_nGridHeight; nYIndex++)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        int nX = nXIndex + anXOffsets[i];
                        int nY = nYIndex + anYOffsets[i];
                        if (nX >= 0 && nX < m_nGridWidth && nY >= 0 && nY < m_nGridHeight)
                            m_aoCells[nXIndex][nYIndex].AdjacentCells[i] = m_aoCells[nX][nY];
                    }
                }
            }
        }

        public List<GameObject> Objects
        {
            get { return m_oObjects; }
        }

        /// <summary>
        /// The cell holding this world point, or null outside the grid
        /// </summary>
        public CollisionCell2D GetCell(float fXPos, float fYPos)
        {
            // Maximum edges are excluded, so a point lying exactly on the maximum X or Y is
            // outside the grid.
            if (fXPos < m_oMinWorldPoint.X || fXPos >= m_oMaxWorldPoint.X || fYPos < m_oMinWorldPoint.Y || fYPos >= m_oMaxWorldPoint.Y)
                return null;

            // Math.Min catches float division that lands on the width just below the maximum edge,
            // which would otherwise index past the last cell.
            int nXIndex = Math.Min((int)((fXPos - m_oMinWorldPoint.X) / m_fCellSize), m_nGridWidth - 1);
            int nYIndex = Math.Min((int)((fYPos - m_oMinWorldPoint.Y) / m_fCellSize), m_nGridHeight - 1);
            return m_aoCells[nXIndex][nYIndex];
        }

        public void AddObject(GameObject oObject)
        {
            // An object already in the list is not added twice, but it is still re-placed so its
            // cell matches its current position.
            if (!m_oObjects.Contains(oObject))
                m_oObjects.Add(oObject);
            PlaceObject(oObject);
        }

        public void RemoveObject(GameObject oObject)
        {
            m_oObjects.Remove(oObject);
            // Clearing CollisionCell lets a later AddObject place the object again from scratch.
            if (oObject.CollisionCell != null)
                oObject.CollisionCell.Objects.Remove(oObject);
            oObject.CollisionCell = null;
        }

        /// <summary>
        /// Moves every object into the cell of its current position
        /// </summary>
        public void Update()
        {
            // An object outside the grid gets a null cell here and is placed again once it comes
            // back inside.
            for (int i = 0; i < m_oObjects.Count; i++)
                PlaceObject(m_oObjects[i]);
        }

        private void PlaceObject(GameObject oObject)
        {
            CollisionCell2D oCell = GetCell(oObject.mPosition.X, oObject.mPosition.Y);
            // Returning early for an unchanged cell keeps an object from being added to the same
            // cell list twice.
            if (oCell == oObject.CollisionCell)
                return;

            if (oObject.CollisionCell != null)
                oObject.CollisionCell.Objects.Remove(oObject);
            // An object outside the grid belongs to no cell list.
            if (oCell != null)
                oCell.Objects.Add(oObject);
            oObject.CollisionCell = oCell;
        }

        /// <summary>
        /// Draws the cell borders
        /// </summary>
        public void Draw(float fLineWidth, Color oLineColor)
        {
            // Built once, since the grid's bounds and cell count never change after the
            // constructor.
            if (m_oDebugLines == null)
            {
                // Holds one more vertical line than there are columns and one more horizontal line
                // than there are rows.
                m_oDebugLines = new List<Line>(m_nGridWidth + m_nGridHeight + 2);
                for (int i = 0; i <= m_nGridWidth; i++)
                {
                    float fX = m_oMinWorldPoint.X + i * m_fCellSize;
                    m_oDebugLines.Add(new Line(new Vector2(fX, m_oMinWorldPoint.Y), new Vector2(fX, m_oMaxWorldPoint.Y)));
                }
                for (int i = 0; i <= m_nGridHeight; i++)
                {
                    float fY = m_oMinWorldPoint.Y + i * m_fCellSize;
                    m_oDebugLines.Add(new Line(new Vector2(m_oMinWorldPoint.X, fY), new Vector2(m_oMaxWorldPoint.X, fY)));
                }
            }

            GameCore.mLineManager.Draw(m_oDebugLines, fLineWidth, oLineColor, null);
        }
    }
}
