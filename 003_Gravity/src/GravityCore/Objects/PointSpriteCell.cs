/*
 * Manages one rectangular cell of a point-sprite grid, owning an inclusive range of slots in the
 * grid's shared SpriteArray and SpriteData arrays. Each Update gathers the gravity sources that
 * reach the cell, then moves, damps, recolors and fades in each sprite in its range. Sprites that
 * leave the cell are handed to the cell they entered, or orphaned when they leave the grid.
 * AddSprite and RemoveSprite only queue work, and UpdateQueues must run afterwards to fill freed
 * slots with arriving sprites. The per-sprite last-update frame keeps a sprite from being moved
 * twice in one frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace Gravity.Game_Objects
{
    public class PointSpriteCell
    {
        #region Member Variables
        private Vector2 m_oMinCellPoint;
        private Vector2 m_oMaxCellPoint;
        private Vector2 m_oCenterCellPoint;        

        private PointSpriteGrid m_oGrid;
        /// <summary>
        /// Slots m_nSpriteIndexStart through m_nSpriteIndexEnd, both inclusive, of the grid's
        /// arrays belong to this cell.
        /// </summary>
        private int m_nSpriteIndexStart;
        private int m_nSpriteIndexEnd;
        private int m_nGridX;
        private int m_nGridY;

        /// <summary>
        /// Each channel is random in 0.5–1, giving each cell one pale tint that ApplyDebugColor
        /// paints over all its sprites.
        /// </summary>
        private Color m_oDebugColor = new Color(UtilityFunctions.RandBet(0.5f, 1.0f), UtilityFunctions.RandBet(0.5f, 1.0f), UtilityFunctions.RandBet(0.5f, 1.0f));
        /// <summary>
        /// Eight neighbor slots, set to null in the constructor; IsCellAdjacent only compares
        /// references against them.
        /// </summary>
        private PointSpriteCell[] m_aoAdjacentCells = new PointSpriteCell[8];

        /// <summary>
        /// Static scratch list shared by every cell and cleared at the start of each Update. Its
        /// contents are only valid inside one Update call, so cells must not update at the same
        /// time.
        /// </summary>
        private static List<GravitySource> ms_oGravitySources = new List<GravitySource>(25);

        /// <summary>
        /// The two arrival queues are enqueued and dequeued together, so entry n of each belongs to
        /// the same sprite.
        /// </summary>
        private Queue<VertexPositionColor> m_oAddSpriteQueue = new Queue<VertexPositionColor>();
        private Queue<PointSpriteData> m_oAddDataQueue = new Queue<PointSpriteData>();
        /// <summary>
        /// Indices of this cell's slots emptied by RemoveSprite, waiting to be reused or
        /// reinitialized.
        /// </summary>
        private Queue<int> m_oRemoveQueue = new Queue<int>();

        public void ApplyDebugColor()
        {
            for (int i = m_nSpriteIndexStart; i <= m_nSpriteIndexEnd; i++)
            {
                m_oGrid.SpriteArray[i].Color = m_oDebugColor;
            }
        }
        #endregion

        #region Properties
        public Vector2 MinCellPoint
        {
            get { return m_oMinCellPoint; }
        }

        public Vector2 MaxCellPoint
        {
            get { return m_oMaxCellPoint; }
        }

        public PointSpriteCell[] AdjacentCells
        {
            get { return m_aoAdjacentCells; }
        }

        public PointSpriteGrid Grid
        {
            get { return m_oGrid; }
        }

        public int GridX
        {
            get { return m_nGridX; }
        }

        public int GridY
        {
            get { return m_nGridY; }
        }

        #endregion

        #region Constructs and Destructors
        public PointSpriteCell(Vector2 oMinCellPoint, Vector2 oMaxCellPoint, int nGridX, int nGridY,int nSpriteIndexStart, int nSpriteIndexEnd, PointSpriteGrid oGrid)
        {
            m_oMinCellPoint = oMinCellPoint;
            m_oMaxCellPoint = oMaxCellPoint;
            // Midpoint of the bounds: min (0,0) and max (100,60) give (50,30). Update measures
            // source distances from this point.
            m_oCenterCellPoint = (oMaxCellPoint + oMinCellPoint) * 0.5f;
            m_nGridX = nGridX;
            m_nGridY = nGridY;
            m_nSpriteIndexStart = nSpriteIndexStart;
            m_nSpriteIndexEnd = nSpriteIndexEnd ;
            m_oGrid = oGrid;
            
            for (int i = 0; i < 8; i++)
                m_aoAdjacentCells[i] = null;

            // Every owned slot starts with a fresh sprite, so the cell is full from construction.
            for (int i = m_nSpriteIndexStart; i <= m_nSpriteIndexEnd; i++)
                InitSprite(i);



        }

        
        public void InitSprite(int index)
        {
            // Mass is random in 1–3 and its inverse is cached for the gravity call. Z is 1.5 times
            // the mass, so it falls in 1.5–4.5.
            m_oGrid.SpriteData[index].m_fMass = UtilityFunctions.RandBet(1, 3);
            m_oGrid.SpriteData[index].m_fInverseMass = 1.0f / m_oGrid.SpriteData[index].m_fMass;
            m_oGrid.SpriteArray[index].Position = new Vector3(
                UtilityFunctions.RandBet(MinCellPoint.X, MaxCellPoint.X),
                UtilityFunctions.RandBet(MinCellPoint.Y, MaxCellPoint.Y),
                m_oGrid.SpriteData[index].m_fMass * 1.5f);

            // Opacity and alpha start at zero so Update fades the sprite in.
            m_oGrid.SpriteData[index].m_fOpacity = 0.0f;
            m_oGrid.SpriteData[index].m_bDefaultColorApplied = true;
            // The target is a random blend of the two global sprite colors and counts as the
            // default color.
            m_oGrid.SpriteData[index].m_oTargetColor = Color.Lerp(Globals.mMinPointSpriteColor, Globals.mMaxPointSpriteColor, (float)GameCore.mRandom.NextDouble());
            m_oGrid.SpriteArray[index].Color = new Color(m_oGrid.SpriteData[index].m_oTargetColor, (byte)0);
            m_oGrid.SpriteData[index].m_oVelocity = new Vector2(UtilityFunctions.RandBet(-1.0f, 1.0f),
                UtilityFunctions.RandBet(-1.0f, 1.0f));

            // Stamping the current frame keeps Update from moving a freshly reset sprite until the
            // next frame.
            m_oGrid.SpriteData[index].m_nLastUpdateFrame = Globals.nFrameNumber;

            
        }

        #endregion

        #region Other Methods
        public bool IsPointInCell(Vector2 oWorldPoint)
        {
            return IsPointInCell(oWorldPoint.X, oWorldPoint.Y);
        }

        public bool IsPointInCell(Vector3 oWorldPoint)
        {
            // Z is ignored; only X and Y are tested.
            return IsPointInCell(oWorldPoint.X, oWorldPoint.Y);
        }

        public bool IsPointInCell(float fXPos, float fYPos)
        {
            // Both edges are inclusive, so a point exactly on an edge shared with a neighbor
            // passes for both cells.
            if (fXPos >= m_oMinCellPoint.X && fXPos <= m_oMaxCellPoint.X
                && fYPos >= m_oMinCellPoint.Y && fYPos <= m_oMaxCellPoint.Y)
                return true;
            else
                return false;
        }
        
        public bool IsCellAdjacent(PointSpriteCell oCell)
        {
            // Compares references only, so passing null returns true if any of the eight slots is
            // still null.
            for (int i = 0; i < 8; i++)
                if (oCell == m_aoAdjacentCells[i])
                    return true;

            return false;
        }      

        public void Update(GameTime gameTime)
        {
            // First pass: choose which gravity sources this cell's sprites will feel.
            ms_oGravitySources.Clear();

            
            for (int i = 0; i < GravitySource.Sources.Count; i++)
            {
                // With AdvancedContains set, a source is kept only if the cell center lies within
                // its MaxBoostDistSq. Since the test uses the center, one decision covers every
                // sprite in the cell. For example, a MaxBoostDistSq of 10000 keeps a source 80
                // units from the center, because 6400 is at most 10000.
                if (Globals.AdvancedContains)
                {
                    float dist = (GravitySource.Sources[i].Position - m_oCenterCellPoint).LengthSquared();

                    GravitySource.NumContaintmentChecks++;

                    // Some sources apply no force in their center but do not deactivate objects
                    // there. These are also dropped when the center is closer than MinBoostDistSq,
                    // so only a ring of cells around them is affected.
                    if (!GravitySource.Sources[i].DeactiveObjectsInCenter && GravitySource.Sources[i].DoNotApplyForceInCenter)
                    {
                        if (dist <= GravitySource.Sources[i].MaxBoostDistSq &&
                            dist >= GravitySource.Sources[i].MinBoostDistSq)
                            ms_oGravitySources.Add(GravitySource.Sources[i]);
                    }
                    else
                    {
                        if (dist <= GravitySource.Sources[i].MaxBoostDistSq)
                            ms_oGravitySources.Add(GravitySource.Sources[i]);  
                    }
                    
                }
                else
                {
                    // Without AdvancedContains every source is passed to every sprite.
                    ms_oGravitySources.Add(GravitySource.Sources[i]);
                }
            }

            for (int i = m_nSpriteIndexStart; i <= m_nSpriteIndexEnd; i++)
            {
               

                // Skips sprites already updated this frame, such as ones just reset by InitSprite.
                if (m_oGrid.SpriteData[i].m_nLastUpdateFrame < Globals.nFrameNumber)
                {
                    bool bRemove = false;
                    if (ms_oGravitySources.Count > 0)
                    {
                        // The category flags are ORed into one mask and passed with the sprite's
                        // position, velocity and inverse mass.
                        GravityReturnData returnVal = GravitySource.GetGravityAffectedVelocity
                            (ms_oGravitySources, UtilityFunctions.Vec3ToVec2(m_oGrid.SpriteArray[i].Position),
                            m_oGrid.SpriteData[i].m_oVelocity, gameTime, 250.0f, m_oGrid.SpriteData[i].m_fInverseMass,
                            Globals.GravCat_GravityWell | Globals.GravCat_GravityWellExplosion | Globals.GravCat_InactiveToken
                            | Globals.GravCat_TokenExplosionWell
                            | Globals.GravCat_Player1Shockwave | Globals.GravCat_Player2Shockwave | Globals.GravCat_Player3Shockwave | Globals.GravCat_Player4Shockwave
                            | Globals.GravCat_Player1BaseWell | Globals.GravCat_Player2BaseWell | Globals.GravCat_Player3BaseWell | Globals.GravCat_Player4BaseWell);

                        m_oGrid.SpriteData[i].m_oVelocity = returnVal.vecNewVelocity;

                        if (returnVal.bRemoveNow == true)
                        {
                            bRemove = true;
                        }
                        else
                        {
                            // When a GameObject's source dominates, the sprite takes that object's
                            // color as a non-default target. With no dominant source and fading
                            // enabled, a sprite off its default color picks a new random default
                            // target.
                            if (returnVal.oGreatestAppliedGravitySource != null)
                            {
                                if (returnVal.oGreatestAppliedGravitySource.Tag is GameObject)
                                {
                                    m_oGrid.SpriteData[i].m_bDefaultColorApplied = false;
                                    m_oGrid.SpriteData[i].m_oTargetColor =
                                    new Color((returnVal.oGreatestAppliedGravitySource.Tag as GameObject).mColor.Value);
                                }
                            }
                            else if (Globals.FadeSpritesBackToDefaultColor && !m_oGrid.SpriteData[i].m_bDefaultColorApplied)
                            {
                                m_oGrid.SpriteData[i].m_bDefaultColorApplied = true;
                                m_oGrid.SpriteData[i].m_oTargetColor = Color.Lerp(Globals.mMinPointSpriteColor, Globals.mMaxPointSpriteColor, (float)GameCore.mRandom.NextDouble());
                            }
                        }
                    }
                    else if (Globals.FadeSpritesBackToDefaultColor && !m_oGrid.SpriteData[i].m_bDefaultColorApplied)
                    {
                        // Same default-color reset when no source reaches the cell at all.
                        m_oGrid.SpriteData[i].m_bDefaultColorApplied = true;
                        m_oGrid.SpriteData[i].m_oTargetColor = Color.Lerp(Globals.mMinPointSpriteColor, Globals.mMaxPointSpriteColor, (float)GameCore.mRandom.NextDouble());
                    }

                    // A removed sprite is only made transparent and queued; its slot keeps its
                    // data until UpdateQueues.
                    if (bRemove)
                    {
                        RemoveSprite(i);
                    }
                    else
                    {
                        // Damps velocity toward zero by mass × 0.25 × frame seconds. Mass 2 at
                        // 1/60 s lerps by 0.5/60, about 0.8 percent, so heavier sprites slow
                        // faster.
                        m_oGrid.SpriteData[i].m_oVelocity = Vector2.Lerp(m_oGrid.SpriteData[i].m_oVelocity, Vector2.Zero,
                            m_oGrid.SpriteData[i].m_fMass * 0.25f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        m_oGrid.SpriteArray[i].Position += UtilityFunctions.Vec2ToVec3(m_oGrid.SpriteData[i].m_oVelocity)
                            * (float)gameTime.ElapsedGameTime.TotalSeconds;

                        m_oGrid.SpriteData[i].m_nLastUpdateFrame = Globals.nFrameNumber;


                        // RGB only moves while it differs from the target. Default targets use the
                        // normal fade speed and custom targets the custom speed; alpha is handled
                        // separately below.
                        if (m_oGrid.SpriteArray[i].Color.R != m_oGrid.SpriteData[i].m_oTargetColor.R ||
                           m_oGrid.SpriteArray[i].Color.G != m_oGrid.SpriteData[i].m_oTargetColor.G ||
                           m_oGrid.SpriteArray[i].Color.B != m_oGrid.SpriteData[i].m_oTargetColor.B)
                        {

                            float fColorFadeSpeed = (m_oGrid.SpriteData[i].m_bDefaultColorApplied ? 
                                Globals.NormalSpriteColorFadeSpeed : Globals.CustomSpriteColorFadeSpeed);
                            m_oGrid.SpriteArray[i].Color = UtilityFunctions.MoveTowardsColor(m_oGrid.SpriteArray[i].Color,
                                m_oGrid.SpriteData[i].m_oTargetColor,
                                fColorFadeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        }


                        if (m_oGrid.SpriteData[i].m_fOpacity < 1.0f)
                        {
                            // Opacity rises 2 per second, so a sprite at 0 reaches full alpha in
                            // half a second, 30 frames at 60 fps. It is clamped at 1 before being
                            // converted to 0–255.
                            m_oGrid.SpriteData[i].m_fOpacity += (2.0f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                            if (m_oGrid.SpriteData[i].m_fOpacity > 1.0f)
                                m_oGrid.SpriteData[i].m_fOpacity = 1.0f;

                            m_oGrid.SpriteArray[i].Color.A = (byte)(m_oGrid.SpriteData[i].m_fOpacity * 255.0f);

                        }



                        // Handoff after moving. Off the grid, the sprite goes to OrphanSprite and
                        // this slot is reset in place. In another cell, the sprite is queued there
                        // and this slot is queued for reuse. If GetCell returns this cell, nothing
                        // happens.
                        if (IsPointInCell(m_oGrid.SpriteArray[i].Position) == false)
                        {
                            PointSpriteCell oCell = m_oGrid.GetCell(m_oGrid.SpriteArray[i].Position);
                            if (oCell == null)
                            {
                                m_oGrid.OrphanSprite(m_oGrid.SpriteArray[i], m_oGrid.SpriteData[i]);
                                InitSprite(i);
                            }
                            else if (oCell != this)
                            {
                                oCell.AddSprite(m_oGrid.SpriteArray[i], m_oGrid.SpriteData[i]);
                                RemoveSprite(i);

                            }
                        }
                    }
                }
            }
        }

        public void UpdateQueues()
        {
            // Runs until both queues are empty, handling one of three cases per pass.
            while (m_oAddSpriteQueue.Count > 0 || m_oRemoveQueue.Count > 0)
            {
                // An arrival with a freed slot available: the freed slot takes the arriving sprite
                // directly.
                if (m_oAddSpriteQueue.Count > 0 && m_oRemoveQueue.Count > 0)
                {
                    int nIndex = m_oRemoveQueue.Dequeue();

                    VertexPositionColor sprite = m_oAddSpriteQueue.Dequeue();
                    PointSpriteData data = m_oAddDataQueue.Dequeue();

                    m_oGrid.SpriteArray[nIndex] = sprite;
                    m_oGrid.SpriteData[nIndex] = data;
                }
                else if (m_oAddSpriteQueue.Count > 0 && m_oRemoveQueue.Count == 0)
                {
                    // Arrivals with no freed slot. While the grid's orphans plus queued orphans
                    // stay under MaxOrphansSprites, the slowest sprite here is orphaned and its
                    // slot reused. Otherwise all pending arrivals are dropped, which also ends the
                    // loop.
                    if (Grid.NumOrphanSprites + Grid.NumOrphanSpritesInQueue < Grid.MaxOrphansSprites)
                    {
                        VertexPositionColor sprite = m_oAddSpriteQueue.Dequeue();
                        PointSpriteData data = m_oAddDataQueue.Dequeue();

                        int nNewIndex = m_nSpriteIndexStart;
                        // Picks the smallest squared velocity: with 4, 0.25 and 9 the second slot
                        // is chosen. If none is below 1e14, the first slot is used.
                        float fLargestDistSq = 1e14f;
                        for (int i = m_nSpriteIndexStart; i <= m_nSpriteIndexEnd; i++)
                        {
                            float fDist = m_oGrid.SpriteData[i].m_oVelocity.LengthSquared();
                            if (fDist < fLargestDistSq)
                            {
                                fLargestDistSq = fDist;
                                nNewIndex = i;
                            }
                        }


                        m_oGrid.OrphanSprite(m_oGrid.SpriteArray[nNewIndex], m_oGrid.SpriteData[nNewIndex]);

                        m_oGrid.SpriteArray[nNewIndex] = sprite;
                        m_oGrid.SpriteData[nNewIndex] = data;
                    }
                    else
                    {
                        m_oAddSpriteQueue.Clear();
                        m_oAddDataQueue.Clear();
                    }
                }
                else if (m_oAddSpriteQueue.Count == 0 && m_oRemoveQueue.Count > 0)
                {
                    // Freed slots with no arrival get a new random sprite inside this cell.
                    int nIndex = m_oRemoveQueue.Dequeue();
                    InitSprite(nIndex);
                }
            }
        }

        /// <summary>
        /// Only queues; the sprite takes a slot at this cell's next UpdateQueues.
        /// </summary>
        public void AddSprite(VertexPositionColor sprite, PointSpriteData data)
        {
            m_oAddSpriteQueue.Enqueue(sprite);
            m_oAddDataQueue.Enqueue(data);
        }

        public void RemoveSprite(int index)
        {
            // Transparent hides the slot until UpdateQueues refills or reinitializes it.
            m_oGrid.SpriteArray[index].Color = Color.Transparent;
            m_oRemoveQueue.Enqueue(index);
        }
        #endregion
    }
}
