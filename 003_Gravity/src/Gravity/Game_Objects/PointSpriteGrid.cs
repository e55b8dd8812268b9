/*
 * Keeps a fixed pool of particle vertices for a world rectangle split into a uniform grid of
 * square cells. Each cell owns a contiguous block of the vertex array, and the tail of the array
 * is a pool of orphan slots for sprites held by no cell. The constructor sizes the grid and
 * arrays, links every cell to its neighbours and starts two worker threads that share state with
 * the grid through static fields. Each frame Update advances all cells and all occupied orphan
 * slots, on those workers when Globals.UseThreads is set, then runs each cell's UpdateQueues and
 * moves sprites queued by OrphanSprite into free orphan slots. Draw renders the whole vertex
 * array, either as point sprites through an effect or one by one through the sprite batch.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;

using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Graphics;


namespace Gravity.Game_Objects
{
    /////////////////////////////////////////////////////////////////////////////
    ///
    /// Class - PointSpriteGrid
    ///
    /////////////////////////////////////////////////////////////////////////////
    public class PointSpriteGrid
    {
        ////////// Constants ////////////////////////////////////
        #region Constants

        private const float mc_fPointSpriteSize = 1.9f;

        #endregion
        ////////// Member Variables /////////////////////////////
        #region Member Variables

        // Point sprites
        public static PointSpriteGrid ms_oStaticGrid = null;
        /// <summary>
        /// Effect, texture and vertex declaration are only set by LoadContent, so it must run
        /// before Draw.
        /// </summary>
        private Effect m_oPointSpritesEffect;
        private Texture2D m_oPointSpritesTexture;
        private Vector2 m_oPointSpritesTextureOrigin;
        private VertexDeclaration m_oVertexPosColDecl;
        /// <summary>
        /// Loop flag read by both worker threads; clearing it makes their outer loops end, which
        /// StopOrphanThreads relies on.
        /// </summary>
        public static bool ms_bThreadsStarted = false;

        #endregion
        ////////// Properties ///////////////////////////////////
        #region Properties

        // Point sprites
        public int NumSprites { get { return m_nNumSprites; } }
        public VertexPositionColor[] SpriteArray { get { return m_aoSpriteArray; } }
        public PointSpriteData[] SpriteData { get { return m_aoSpriteData; } }
        public PointSpriteCell[][] CollisionCells { get { return m_aoPointSpriteCells; } }
        public int GridWidth { get { return m_nGridWidth; } }
        public int GridHeight { get { return m_nGridHeight; } }
        public Vector2 MinWorldPoint { get { return m_oMinWorldPoint; } }
        public Vector2 MaxWorldPoint { get { return m_oMaxWorldPoint; } }
        public float CellSize { get { return m_fCellSize; } }

        public int NumOrphanSprites { get { return m_nNumOrphanSprites; } }
        public int NumOrphanSpritesInQueue { get { return m_oOrphanSpriteQueue.Count; } }
        public int MaxOrphansSprites { get { return m_nMaxOrphanSprites; } }

        #endregion
        ////////// Private Variables ////////////////////////////
        #region Private Variables

        // Point sprites
        private int m_nNumSprites = 0;
        /// <summary>
        /// Chooses the Draw path: true draws the array as one point list through the effect, false
        /// draws each vertex through the sprite batch.
        /// </summary>
        private bool m_bRenderAsPointSprites = false;

        /// <summary>
        /// Index of the first orphan slot; every index below it belongs to some cell's block.
        /// </summary>
        private int m_nOrphanSpritesStartIndex = 0;
        /// <summary>
        /// Count of occupied orphan slots; UpdateOrphanQueue raises it as queued sprites are
        /// placed, and Update lowers it by the removal counts from UpdateOrphanSprites.
        /// </summary>
        public int m_nNumOrphanSprites = 0; //Orphan sprites are sprites that are not in any cells
        private int m_nMaxOrphanSprites = 0;

        /// <summary>
        /// Vertex array handed straight to the draw calls; SpriteData holds the per-sprite
        /// simulation state at the same indices.
        /// </summary>
        private VertexPositionColor[] m_aoSpriteArray; // All sprites
        private PointSpriteData[] m_aoSpriteData;
        /// <summary>
        /// Indexed [column][row], that is [x][y].
        /// </summary>
        private PointSpriteCell[][] m_aoPointSpriteCells; // Collision cells

        private int m_nGridWidth; // In cells
        private int m_nGridHeight;

        /// <summary>
        /// These bounds are widened by the constructor so the extent is a whole number of cells,
        /// and they can differ from the values passed in.
        /// </summary>
        private Vector2 m_oMinWorldPoint; // In world points
        private Vector2 m_oMaxWorldPoint;
        private float m_fCellSize;

        /// <summary>
        /// Template written into a free orphan slot: m_bRemoveNow true marks the slot as free for
        /// UpdateOrphanQueue and makes UpdateOrphanSprites skip it, and zero opacity keeps it
        /// invisible.
        /// </summary>
        private PointSpriteData m_oEmptyOrphanData;

        /// <summary>
        /// Parallel queues filled together by OrphanSprite and dequeued in pairs, so the sprite and
        /// its data stay matched by position.
        /// </summary>
        private Queue<VertexPositionColor> m_oOrphanSpriteQueue = new Queue<VertexPositionColor>();
        private Queue<PointSpriteData> m_oOrphanDataQueue = new Queue<PointSpriteData>();

        /// <summary>
        /// Worker threads that each update one half of the orphan slots; the Running flags below
        /// are the per-frame handshake between them and Update.
        /// </summary>
        public static Thread ms_oUpdateOrphanThread1 = null;
        public static Thread ms_oUpdateOrphanThread2 = null;
        public static bool ms_bUpdateOrphanThreadRunning1 = false;
        public static bool ms_bUpdateOrphanThreadRunning2 = false;
        /// <summary>
        /// Each worker stores the number of orphans it freed during the last pass, and Update
        /// subtracts it from the live count.
        /// </summary>
        public static int ms_nNumOrphansRemovedInThread1 = 0;
        public static int ms_nNumOrphansRemovedInThread2 = 0;

        private List<Line> m_oDebugLines;

        private object test1 = new object();
        private object test2 = new object();
        private object test3 = new object();

        #endregion


        ////////////////////////////////// METHODS \\\\\ METHODS ///////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////
        // Constructor / Destructor
        ///////////////////////////////////////////////////////////////////////
        #region Constructor / Destructor

        public PointSpriteGrid(Vector2 oMinWorldPoint, Vector2 oMaxWorldPoint, float fCellSize, int nTargetMaxSprites, int nNumOrphanSprites)
        {
            // The static worker methods reach the grid only through this field, so they work on
            // the most recently constructed instance.
            ms_oStaticGrid = this;

            // Reset some variables
            m_oMinWorldPoint = oMinWorldPoint;
            m_oMaxWorldPoint = oMaxWorldPoint;
            m_fCellSize = fCellSize;

            // Make sure the grids and cells are a perfect fit
            float fXOverlap = (m_oMaxWorldPoint.X - m_oMinWorldPoint.X) % m_fCellSize;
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

            float fWidth = m_oMaxWorldPoint.X - m_oMinWorldPoint.X;
            float fHeight = m_oMaxWorldPoint.Y - m_oMinWorldPoint.Y;

            // Rounding absorbs float error in the division, since the padded width is meant to be
            // an exact multiple of the cell size.
            m_nGridWidth = (int)Math.Round(fWidth / m_fCellSize);
            m_nGridHeight = (int)Math.Round(fHeight / m_fCellSize);

            // Integer division, so the remainder of the target is dropped. Example: target 1000 on
            // an 11 by 5 grid gives 1000 / 55 = 18 per cell, so 990 cell sprites plus the orphan
            // count.
            int nSpritesPerCell = nTargetMaxSprites / (m_nGridHeight * m_nGridWidth);
            m_nNumSprites = ((nSpritesPerCell * (m_nGridHeight * m_nGridWidth)) + nNumOrphanSprites);

            // Create the arrays for sprites
            m_aoSpriteArray = new VertexPositionColor[m_nNumSprites];
            m_aoSpriteData = new PointSpriteData[m_nNumSprites];
            int nCurrentIndex = 0;

            // Create the collision cells
            m_aoPointSpriteCells = new PointSpriteCell[m_nGridWidth][];
            for (int nXIndex = 0; nXIndex < m_nGridWidth; nXIndex++)
            {
                // Create a whole column of them
                m_aoPointSpriteCells[nXIndex] = new PointSpriteCell[m_nGridHeight];
                for (int nYIndex = 0; nYIndex < m_nGridHeight; nYIndex++)
                {
                    Vector2 oCellMinPoint = new Vector2(m_oMinWorldPoint.X + (nXIndex * m_fCellSize), m_oMinWorldPoint.Y + (nYIndex * m_fCellSize));
                    Vector2 oCellMaxPoint = new Vector2(oCellMinPoint.X + m_fCellSize, oCellMinPoint.Y + m_fCellSize);

                    // The start and end indices passed here are inclusive bounds of this cell's
                    // block in the shared arrays.
                    m_aoPointSpriteCells[nXIndex][nYIndex] = new PointSpriteCell(oCellMinPoint, oCellMaxPoint, nXIndex, nYIndex, nCurrentIndex, nCurrentIndex + nSpritesPerCell - 1, this);
                   
                    nCurrentIndex += nSpritesPerCell;
                }
            }

            // The last nNumOrphanSprites elements belong to the orphan sprites. Setup the
            //  indices of the orphan sprites
            m_nMaxOrphanSprites = nNumOrphanSprites;
            // Orphan slots run from here to the end of the array, nNumOrphanSprites entries in
            // all.
            m_nOrphanSpritesStartIndex = nCurrentIndex;

            m_oEmptyOrphanData.m_bDefaultColorApplied = true;
            m_oEmptyOrphanData.m_bRemoveNow = true;
            m_oEmptyOrphanData.m_fMass = 1f;
            m_oEmptyOrphanData.m_fInverseMass = 1f / m_oEmptyOrphanData.m_fMass;
            m_oEmptyOrphanData.m_fOpacity = 0f;
            m_oEmptyOrphanData.m_nLastUpdateFrame = 0;
            m_oEmptyOrphanData.m_oTargetColor = Color.Transparent;
            m_oEmptyOrphanData.m_oVelocity = Vector2.Zero;

            // Every orphan slot starts free and transparent.
            for (int i = m_nOrphanSpritesStartIndex; i < m_aoSpriteData.Length; i++)
            {
                m_aoSpriteArray[i].Color = Color.Transparent;
                m_aoSpriteData[i] = m_oEmptyOrphanData;
            }

            // Now build the collision grid links
            for (int nXIndex = 0; nXIndex < m_nGridWidth; nXIndex++)
            {
                for (int nYIndex = 0; nYIndex < m_nGridHeight; nYIndex++)
                {
                    if (nXIndex > 0)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[0] = m_aoPointSpriteCells[nXIndex - 1][nYIndex];

                    if (nXIndex > 0 && nYIndex > 0)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[1] = m_aoPointSpriteCells[nXIndex - 1][nYIndex - 1];

                    if (nYIndex > 0)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[2] = m_aoPointSpriteCells[nXIndex][nYIndex - 1];

                    if (nXIndex < m_nGridWidth - 1 && nYIndex > 0)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[3] = m_aoPointSpriteCells[nXIndex + 1][nYIndex - 1];

                    if (nXIndex < m_nGridWidth - 1)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[4] = m_aoPointSpriteCells[nXIndex + 1][nYIndex];

                    if (nXIndex < m_nGridWidth - 1 && nYIndex < m_nGridHeight - 1)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[5] = m_aoPointSpriteCells[nXIndex + 1][nYIndex + 1];

                    if (nYIndex < m_nGridHeight - 1)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[6] = m_aoPointSpriteCells[nXIndex][nYIndex + 1];

                    if (nXIndex > 0 && nYIndex < m_nGridHeight - 1)
                        m_aoPointSpriteCells[nXIndex][nYIndex].AdjacentCells[7] = m_aoPointSpriteCells[nXIndex - 1][nYIndex + 1];
                }
            }

            // Start orphan updating threads
            StartOrphanThreads();
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////
        // Public Methods
        ///////////////////////////////////////////////////////////////////////
        #region Public Functions

        //////////////////////////
        // LoadContent
        //////////////////////////
        public void LoadContent()
        {
            // Loads the point sprite effect and circle texture through the shared content manager
            // and hands the texture to the effect.
            m_oPointSpritesEffect = GameCore.mContent.Load<Effect>("Effects//PointSprite");
            m_oPointSpritesTexture = GameCore.mContent.Load<Texture2D>("textures//circle");
            // Texture centre, used as the rotation and scale origin when drawing through the
            // sprite batch.
            m_oPointSpritesTextureOrigin = new Vector2(m_oPointSpritesTexture.Width / 2, m_oPointSpritesTexture.Height / 2);
            m_oPointSpritesEffect.Parameters["SpriteTexture"].SetValue(m_oPointSpritesTexture);

            m_oVertexPosColDecl = VertexPositionColor.VertexDeclaration;
        }

        //////////////////////////
        // ResetSprites
        // Resets all sprites
        //////////////////////////
        public void ResetSprites()
        {
            // Cell sprites keep their positions and opacity but get a fresh random colour between
            // the global min and max colours, with alpha taken from the current opacity, and a
            // random velocity drawn with bounds -1 and 1 on each axis.
            for (int i = 0; i < m_nOrphanSpritesStartIndex; i++)
            {
                SpriteData[i].m_bDefaultColorApplied = true;
                SpriteData[i].m_oTargetColor = Color.Lerp(Globals.mMinPointSpriteColor, Globals.mMaxPointSpriteColor, (float)GameCore.mRandom.NextDouble());
                SpriteArray[i].Color = new Color(SpriteData[i].m_oTargetColor, (byte)(SpriteData[i].m_fOpacity * 255f));

                SpriteData[i].m_oVelocity = new Vector2(UtilityFunctions.RandBet(-1f, 1), UtilityFunctions.RandBet(-1f, 1f));
            }

            // Orphan slots are emptied again and the live count reset, so nothing queued or
            // drifting survives a reset.
            for (int i = m_nOrphanSpritesStartIndex; i < m_nOrphanSpritesStartIndex + m_nMaxOrphanSprites; i++)
            {
                SpriteArray[i].Color = Color.Transparent;
                SpriteData[i] = m_oEmptyOrphanData;
                SpriteData[i].m_bRemoveNow = true;
            }

            m_nNumOrphanSprites = 0;
        }

        //////////////////////////
        // StartOrphanThreads
        // Starts all orphan updating threads
        //////////////////////////
        #region StartOrphanThreads

        public static void StartOrphanThreads()
        {
            // Must be set before Start, since each worker's loop exits as soon as it reads it
            // false.
            ms_bThreadsStarted = true;

            ms_oUpdateOrphanThread1 = new Thread(UpdateOrphansThread1);
            // IsBackground is set false inside each worker, so the process stays alive until
            // StopOrphanThreads ends both loops.
            ms_oUpdateOrphanThread1.Priority = ThreadPriority.Highest;
            ms_oUpdateOrphanThread1.Start();

            ms_oUpdateOrphanThread2 = new Thread(UpdateOrphansThread2);
            ms_oUpdateOrphanThread2.Priority = ThreadPriority.Highest;
            ms_oUpdateOrphanThread2.Start();
        }

        #endregion
        //////////////////////////
        // StopOrphanThreads
        //////////////////////////
        #region StopOrphanThreads

        public static void StopOrphanThreads()
        {
            // Workers check this flag both in their idle wait and in their outer loop, so after a
            // pass in progress finishes both return and the Joins complete.
            ms_bThreadsStarted = false;

            ms_oUpdateOrphanThread1.Join();
            ms_oUpdateOrphanThread2.Join();
        }

        #endregion

        //////////////////////////
        // UpdateOrphansThread1
        //////////////////////////
        #region UpdateOrphansThread1

        private static void UpdateOrphansThread1()
        {
            // The affinity call pins this worker to one hardware thread; the other worker is
            // pinned to a different one.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });
            Thread.CurrentThread.IsBackground = false;
            while (ms_bThreadsStarted)
            {
                // Idles until Update raises this thread's Running flag, or until the threads are
                // stopped.
                while (ms_bUpdateOrphanThreadRunning1 == false && ms_bThreadsStarted)
                    Thread.Sleep(1);

                int nStartIndex = 0;
                // First half of the orphan range. UpdateOrphanSprites treats the end as inclusive,
                // so with 8 orphan slots this thread covers 0 to 4 and thread 2 covers 5 to 7.
                int nEndIndex = ms_oStaticGrid.m_nMaxOrphanSprites / 2;

                try
                {
                    // An exception in the pass is swallowed, and the Running flag is still cleared
                    // below so Update stops waiting.
                    ms_nNumOrphansRemovedInThread1 = ms_oStaticGrid.UpdateOrphanSprites(GameCore.mGameTime, nStartIndex, nEndIndex);
                }
                catch { }

                // Signals Update that this half is done for the frame.
                ms_bUpdateOrphanThreadRunning1 = false;
            }
        }

        #endregion
        //////////////////////////
        // UpdateOrphansThread2
        //////////////////////////
        #region UpdateOrphansThread2

        private static void UpdateOrphansThread2()
        {
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
            Thread.CurrentThread.IsBackground = false;
            while (ms_bThreadsStarted)
            {
                while (ms_bUpdateOrphanThreadRunning2 == false && ms_bThreadsStarted)
                    Thread.Sleep(1);

                // Starts one past thread 1's inclusive end, so the two halves do not overlap.
                int nStartIndex = (ms_oStaticGrid.m_nMaxOrphanSprites / 2) + 1;
                int nEndIndex = ms_oStaticGrid.m_nMaxOrphanSprites - 1;

                try
                {
                    ms_nNumOrphansRemovedInThread2 = ms_oStaticGrid.UpdateOrphanSprites(GameCore.mGameTime, nStartIndex, nEndIndex);
                }
                catch { }

                // Signals Update that the second half is done for the frame.
                ms_bUpdateOrphanThreadRunning2 = false;
            }
        }

        #endregion

        //////////////////////////
        // GetCell
        //////////////////////////
        #region GetCell

        public PointSpriteCell GetCell(Vector2 oWorldPoint)
        {
            return GetCell(oWorldPoint.X, oWorldPoint.Y);
        }

        public PointSpriteCell GetCell(Vector3 oWorldPoint)
        {
            // Only X and Y are used; Z is ignored.
            return GetCell(oWorldPoint.X, oWorldPoint.Y);
        }

        /// <summary>
        /// Returns null for any point on or outside the bounds, since both comparisons include
        /// equality. Example: min X 0, cell size 10, X 25 gives column (25 - 0) / 10 truncated to
        /// 2.
        /// </summary>
        public PointSpriteCell GetCell(float fXPos, float fYPos)
        {
            int nXIndex = 0;
            if (fXPos <= m_oMinWorldPoint.X)
                return null;
            else if (fXPos >= m_oMaxWorldPoint.X)
                return null;
            else
                nXIndex = (int)((fXPos - m_oMinWorldPoint.X) / m_fCellSize);

            int nYIndex = 0;
            if (fYPos <= m_oMinWorldPoint.Y)
                return null;
            else if (fYPos >= m_oMaxWorldPoint.Y)
                return null;
            else
                nYIndex = (int)((fYPos - m_oMinWorldPoint.Y) / m_fCellSize);

            // Clamps the indices into the grid so float rounding near the upper edge cannot index
            // past the arrays.
            if (nXIndex < 0)
                nXIndex = 0;
            if (nXIndex > GridWidth - 1)
                nXIndex = GridWidth - 1;
            if (nYIndex < 0)
                nYIndex = 0;
            if (nYIndex > GridHeight - 1)
                nYIndex = GridHeight - 1;

            return m_aoPointSpriteCells[nXIndex][nYIndex];
        }

        #endregion

        //////////////////////////
        // UpdateCells
        //////////////////////////
        #region UpdateCells

        public void UpdateCells(GameTime gameTime, int nColumnStart, int nColumnEnd)
        {
            for (int nXIndex = nColumnStart; nXIndex <= nColumnEnd; nXIndex++)
            {
                for (int nYIndex = 0; nYIndex < m_nGridHeight; nYIndex++)
                {
                    m_aoPointSpriteCells[nXIndex][nYIndex].Update(gameTime);
                }
            }
        }

        #endregion
        //////////////////////////
        // Update
        // Which is called once per frame, launches and waits on threads 
        //  that update all point sprite cells
        //////////////////////////
        #region Update

        public void Update(GameTime gameTime)
        {
            // Single-threaded path: every cell, then the whole orphan range, updated in order on
            // this thread.
            if (Globals.UseThreads == false)
            {
                for (int i = 0; i < m_nGridWidth; i++)
                {
                    for (int j = 0; j < m_nGridHeight; j++)
                    {
                        m_aoPointSpriteCells[i][j].Update(gameTime);
                    }
                }

                m_nNumOrphanSprites -= UpdateOrphanSprites(gameTime, 0, m_nMaxOrphanSprites - 1);
            }
            else
            {
                // Raising the flags releases both workers, which update the orphans while this
                // thread updates all cells below.
                ms_bUpdateOrphanThreadRunning1 = true;
                ms_bUpdateOrphanThreadRunning2 = true;

                UpdateCells(gameTime, 0, GridWidth - 1);

                // Waits until both workers have cleared their flags before reading their removal
                // counts.
                while (ms_bUpdateOrphanThreadRunning1 == true || ms_bUpdateOrphanThreadRunning2 == true)
                    Thread.Sleep(1);

                m_nNumOrphanSprites -= ms_nNumOrphansRemovedInThread1;
                m_nNumOrphanSprites -= ms_nNumOrphansRemovedInThread2;
            }

            // After threads are done, update each cell (required to be single threaded)
            for (int i = 0; i < m_nGridWidth; i++)
            {
                for (int j = 0; j < m_nGridHeight; j++)
                {
                    m_aoPointSpriteCells[i][j].UpdateQueues();
                }
            }

            // Update the orphan queue
            UpdateOrphanQueue();
        }

        #endregion

        //////////////////////////
        // UpdateOrphanSprites
        //////////////////////////
        #region UpdateOrphanSprites

        public int UpdateOrphanSprites(GameTime gameTime, int nStartIndex, int nEndIndex)
        {
            int nNumOrphansRemoved = 0;

            for (int i = m_nOrphanSpritesStartIndex + nStartIndex; i <= m_nOrphanSpritesStartIndex + nEndIndex; i++)
            {
                // Skips free slots and sprites already updated this frame, so no sprite is moved
                // twice in one frame.
                if (SpriteData[i].m_nLastUpdateFrame < Globals.nFrameNumber && SpriteData[i].m_bRemoveNow == false)
                {
                    // Apply any gravity
                    bool bRemoveSprite = false;

                    // With gravity sources present, velocity is replaced by the gravity-affected
                    // one, limited to the listed source categories; a removal request frees the
                    // sprite, otherwise the strongest source whose tag is a GameObject sets its
                    // colour as the target.
                    if (GravitySource.Sources.Count > 0)
                    {
                        GravityReturnData gravData = GravitySource.GetGravityAffectedVelocity(UtilityFunctions.Vec3ToVec2(SpriteArray[i].Position), SpriteData[i].m_oVelocity, gameTime,
                            250f,
                            SpriteData[i].m_fInverseMass,
                            Globals.GravCat_GravityWell |
                            Globals.GravCat_GravityWellExplosion |
                            Globals.GravCat_InactiveToken |
                            Globals.GravCat_Player1Shockwave |
                            Globals.GravCat_Player2Shockwave |
                            Globals.GravCat_Player3Shockwave |
                            Globals.GravCat_Player4Shockwave |
                            Globals.GravCat_Player1BaseWell |
                            Globals.GravCat_Player2BaseWell |
                            Globals.GravCat_Player3BaseWell |
                            Globals.GravCat_Player4BaseWell |
                            Globals.GravCat_TokenExplosionWell);

                        SpriteData[i].m_oVelocity = gravData.vecNewVelocity;

                        if (gravData.bRemoveNow == true)
                        {
                            bRemoveSprite = true;
                        }
                        else if (gravData.oGreatestAppliedGravitySource != null)
                        {
                            if (gravData.oGreatestAppliedGravitySource.Tag is GameObject)
                            {
                                SpriteData[i].m_bDefaultColorApplied = false;
                                SpriteData[i].m_oTargetColor = new Color((gravData.oGreatestAppliedGravitySource.Tag as GameObject).mColor.Value);
                            }
                        }
                        else if (Globals.FadeSpritesBackToDefaultColor == true && SpriteData[i].m_bDefaultColorApplied == false)
                        {
                            SpriteData[i].m_bDefaultColorApplied = true;
                            SpriteData[i].m_oTargetColor = Color.Lerp(Globals.mMinPointSpriteColor, Globals.mMaxPointSpriteColor, (float)Random.Shared.NextDouble());
                        }
                    }
                    else if (Globals.FadeSpritesBackToDefaultColor == true && SpriteData[i].m_bDefaultColorApplied == false)
                    {
                        SpriteData[i].m_bDefaultColorApplied = true;
                        SpriteData[i].m_oTargetColor = Color.Lerp(Globals.mMinPointSpriteColor, Globals.mMaxPointSpriteColor, (float)Random.Shared.NextDouble());
                    }

                    if (bRemoveSprite == false)
                    {
                        // Gravity doesn't destroy it, so
                        // Apply friction
                        SpriteData[i].m_oVelocity = Vector2.Lerp(SpriteData[i].m_oVelocity, 
                            Vector2.Zero, 
                            SpriteData[i].m_fMass * 0.25f * (float)gameTime.ElapsedGameTime.TotalSeconds);

                        // Move according to velocity
                        SpriteArray[i].Position += UtilityFunctions.Vec2ToVec3(SpriteData[i].m_oVelocity) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        SpriteData[i].m_nLastUpdateFrame = Globals.nFrameNumber;

                        // Fade the color in
                        if (SpriteArray[i].Color.R != SpriteData[i].m_oTargetColor.R || SpriteArray[i].Color.G != SpriteData[i].m_oTargetColor.G || SpriteArray[i].Color.B != SpriteData[i].m_oTargetColor.B)
                        {
                            float fColorFadeSpeed = SpriteData[i].m_bDefaultColorApplied == true ? Globals.NormalSpriteColorFadeSpeed : Globals.CustomSpriteColorFadeSpeed;
                            SpriteArray[i].Color = UtilityFunctions.MoveTowardsColor(SpriteArray[i].Color, SpriteData[i].m_oTargetColor, fColorFadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        }

                        // Fade out
                        if (SpriteData[i].m_fOpacity > 0f)
                        {
                            // Opacity falls by 2 per second, so a fully opaque orphan fades out in
                            // half a second; alpha follows opacity.
                            SpriteData[i].m_fOpacity -= 2f * (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (SpriteData[i].m_fOpacity < 0f)
                                SpriteData[i].m_fOpacity = 0f;

                            SpriteArray[i].Color.A = (byte)(SpriteData[i].m_fOpacity * 255f);
                        }


                        // A sprite that arrives with zero opacity is freed on its first update.
                        if (SpriteData[i].m_fOpacity == 0f)
                            bRemoveSprite = true;
                    }

                    if (bRemoveSprite == true)
                    {
                        // Remove it, it's faded out
                        SpriteArray[i].Color = Color.Transparent;
                        // Copying the template and setting m_bRemoveNow makes the slot free and
                        // invisible again.
                        SpriteData[i] = m_oEmptyOrphanData;
                        SpriteData[i].m_bRemoveNow = true;
                        nNumOrphansRemoved++;
                    }
                }
            }

            return nNumOrphansRemoved;
        }

        #endregion

        //////////////////////////
        // OrphanSprite
        // This queues an orphan sprite, which is a sprite that isn't in any cells
        //////////////////////////
        #region OrphanSprite

        public void OrphanSprite(VertexPositionColor sprite, PointSpriteData data)
        {
            m_oOrphanSpriteQueue.Enqueue(sprite);
            m_oOrphanDataQueue.Enqueue(data);
        }

        #endregion
        //////////////////////////
        // UpdateOrphanQueue
        //////////////////////////
        #region UpdateOrphanQueue

        public void UpdateOrphanQueue()
        {
            // Queued sprites fill free orphan slots alternately from the low end, scanning up from
            // nStart, and from the high end, scanning down from nEnd. Both cursors persist across
            // items, so each search resumes where the last stopped and the two meet in the middle.
            bool bRoundRobin = true;
            int nStart = 0;
            int nEnd = m_nMaxOrphanSprites - 1;

            while (m_oOrphanSpriteQueue.Count > 0)
            {
                VertexPositionColor sprite = m_oOrphanSpriteQueue.Dequeue();
                PointSpriteData data = m_oOrphanDataQueue.Dequeue();

                // Once the pool is full the loop stops, and the sprites still queued are dropped
                // by the Clear calls below.
                if (m_nNumOrphanSprites >= m_nMaxOrphanSprites)
                    break;

                // If a scan finds no free slot before the cursors meet, the sprite is discarded
                // without changing the count.
                if (bRoundRobin == true)
                {
                    for (; nStart < nEnd; nStart++)
                    {
                        if (SpriteData[m_nOrphanSpritesStartIndex + nStart].m_bRemoveNow == true)
                        {
                            SpriteArray[m_nOrphanSpritesStartIndex + nStart] = sprite;
                            SpriteData[m_nOrphanSpritesStartIndex + nStart] = data;
                            SpriteData[m_nOrphanSpritesStartIndex + nStart].m_bRemoveNow = false;
                            m_nNumOrphanSprites++; // Assume it can be re-added
                            break;
                        }
                    }
                }
                else
                {
                    for (; nEnd > nStart; nEnd--)
                    {
                        if (SpriteData[m_nOrphanSpritesStartIndex + nEnd].m_bRemoveNow == true)
                        {
                            SpriteArray[m_nOrphanSpritesStartIndex + nEnd] = sprite;
                            SpriteData[m_nOrphanSpritesStartIndex + nEnd] = data;
                            SpriteData[m_nOrphanSpritesStartIndex + nEnd].m_bRemoveNow = false;
                            m_nNumOrphanSprites++; // Assume it can be re-added
                            break;
                        }
                    }
                }

                bRoundRobin = !bRoundRobin;
            }

            m_oOrphanSpriteQueue.Clear();
            m_oOrphanDataQueue.Clear();
        }

        #endregion

        //////////////////////////
        // Draw
        //////////////////////////
        #region Draw

        public void Draw()
        {
            // Point sprite path: one draw of the whole array, free orphan slots included; they are
            // transparent, so they add nothing under additive blending.
            if (m_bRenderAsPointSprites == true)
            {
                // New way using point sprites
                GameCore.GraphicsDevice.BlendState = BlendState.Additive;
                // Depth is read but not written, so sprites are hidden by nearer geometry without
                // hiding each other.
                GameCore.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

                Matrix worldViewProjection = Matrix.Identity * GameCore.mCamera.View * GameCore.mCamera.Projection;
                m_oPointSpritesEffect.Parameters["WVPMatrix"].SetValue(worldViewProjection);
                m_oPointSpritesEffect.Parameters["ParticleSize"].SetValue(mc_fPointSpriteSize * Globals.CurrentSpriteScaling);

                foreach (EffectPass pass in m_oPointSpritesEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    GameCore.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.PointList, m_aoSpriteArray, 0, m_aoSpriteArray.Length);
                }

                // Restores depth and blend states; the blend state is left at NonPremultiplied
                // rather than whatever was set before this call.
                GameCore.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GameCore.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            }
            else
            {
                // This is the archaic way using sprites, which is a hell of a lot slower
                float fSpriteScaling = mc_fPointSpriteSize * Globals.CurrentSpriteScaling * 0.065f;

                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                {
                    for (int i = 0; i < m_aoSpriteArray.Length; i++)
                    {
                        GameCore.mSpriteBatch.Draw(m_oPointSpritesTexture, GameCore.mCamera.WorldToScreenLocation(new Vector3(m_aoSpriteArray[i].Position.X, m_aoSpriteArray[i].Position.Y, 0f)), null, m_aoSpriteArray[i].Color, 0f, m_oPointSpritesTextureOrigin, new Vector2(fSpriteScaling * m_aoSpriteArray[i].Position.Z, fSpriteScaling * m_aoSpriteArray[i].Position.Z), SpriteEffects.None, 0f);
                    }
                }
                GameCore.mSpriteBatch.End();
            }
        }

        #endregion
        //////////////////////////
        // DrawDebug
        //////////////////////////
        #region DrawDebug

        public void DrawDebug(float fLineWidth, Color oLineColor)
        {
            // Grid lines are built once and cached: one vertical line per column at its min X plus
            // a closing line at the last column's max X, and the same for rows.
            if (m_oDebugLines == null)
            {
                m_oDebugLines = new List<Line>(m_nGridWidth + m_nGridHeight);

                for (int i = 0; i < m_nGridWidth; i++)
                {
                    m_oDebugLines.Add(new Line(m_aoPointSpriteCells[i][0].MinCellPoint, new Vector2(m_aoPointSpriteCells[i][m_nGridHeight - 1].MinCellPoint.X, m_aoPointSpriteCells[i][m_nGridHeight - 1].MaxCellPoint.Y)));
                    m_oDebugLines[m_oDebugLines.Count - 1].Recalc();

                    if (i == m_nGridWidth - 1)
                    {
                        m_oDebugLines.Add(new Line(new Vector2(m_aoPointSpriteCells[i][0].MaxCellPoint.X, m_aoPointSpriteCells[i][0].MinCellPoint.Y), m_aoPointSpriteCells[i][m_nGridHeight - 1].MaxCellPoint));
                        m_oDebugLines[m_oDebugLines.Count - 1].Recalc();
                    }
                }
                for (int i = 0; i < m_nGridHeight; i++)
                {
                    m_oDebugLines.Add(new Line(m_aoPointSpriteCells[0][i].MinCellPoint, new Vector2(m_aoPointSpriteCells[m_nGridWidth - 1][i].MaxCellPoint.X, m_aoPointSpriteCells[m_nGridWidth - 1][i].MinCellPoint.Y)));
                    m_oDebugLines[m_oDebugLines.Count - 1].Recalc();

                    if (i == m_nGridHeight - 1)
                    {
                        m_oDebugLines.Add(new Line(new Vector2(m_aoPointSpriteCells[0][i].MinCellPoint.X, m_aoPointSpriteCells[0][i].MaxCellPoint.Y), m_aoPointSpriteCells[m_nGridWidth - 1][i].MaxCellPoint));
                        m_oDebugLines[m_oDebugLines.Count - 1].Recalc();
                    }
                }
            }

            GameCore.mLineManager.Draw(m_oDebugLines, fLineWidth, oLineColor, "Glow");

            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Prints the live orphan count, green when threads are in use and red otherwise.
            UtilityFunctions.DrawShadowedText(new Vector2(60f, 300f), 1f, m_nNumOrphanSprites.ToString(), GameCore.mBasicFont, TextAlign.Left, (Globals.UseThreads == true ? new Color(0, 255, 0) : Color.Red));
            GameCore.mSpriteBatch.End();
        }

        #endregion
        //////////////////////////
        // DrawDebugWithQuads
        //////////////////////////
        #region DrawDebugWithQuads

        public void DrawDebugWithQuads(float fLineWidth)
        {
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draws GridWidth + 1 vertical and GridHeight + 1 horizontal bars, each centred on a
            // grid line, using world coordinates truncated to ints as the rectangle position.
            for (int i = 0; i <= m_nGridWidth; i++)
            {
                int x = (int)(m_oMinWorldPoint.X + (i * m_fCellSize));

                GameCore.mSpriteBatch.Draw(Control.DefaultTexture, new Rectangle(x - (int)(fLineWidth * 0.5f), (int)m_oMinWorldPoint.Y, (int)fLineWidth, (int)(m_oMaxWorldPoint.Y - m_oMinWorldPoint.Y)), Color.White);
            }

            for (int i = 0; i <= m_nGridHeight; i++)
            {
                int y = (int)(m_oMinWorldPoint.Y + (i * m_fCellSize));

                GameCore.mSpriteBatch.Draw(Control.DefaultTexture, new Rectangle((int)m_oMinWorldPoint.X, y - (int)(fLineWidth * 0.5f), (int)(m_oMaxWorldPoint.X - m_oMinWorldPoint.X), (int)fLineWidth), Color.White);
            }

            GameCore.mSpriteBatch.End();
        }

        #endregion

        //////////////////////////
        // ApplyDebugColor
        //////////////////////////
        #region ApplyDebugColor

        public void ApplyDebugColor()
        {
            for (int i = 0; i < m_nGridWidth; i++)
            {
                for (int j = 0; j < m_nGridHeight; j++)
                {
                    // Each cell applies its own debug colour to its block.
                    m_aoPointSpriteCells[i][j].ApplyDebugColor();
                }
            }

            // Whitens orphan slots counting down from start + live count - 1; occupied slots can
            // sit anywhere in the pool, so these need not be the occupied ones.
            for (int j = m_nOrphanSpritesStartIndex + m_nNumOrphanSprites - 1; j > m_nOrphanSpritesStartIndex; j--)
            {
                m_aoSpriteArray[j].Color = Color.White;
            }
        }

        #endregion

        #endregion
    }
}
