/*
 * Animates a field of 250 star sprites that fly toward the screen centre, out from it, or straight
 * across the screen, and describes that widget class to the editor. The star state is kept in
 * parallel per-star arrays. NewStarLocation respawns a star at the start point of its direction.
 * Update moves every star each frame, and calls NewStarLocation once a star reaches the centre
 * (In) or leaves the padded screen. In the two radial modes, stars close to the centre are slowed,
 * shrunk and faded. Draw renders all stars additively in a single sprite batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace Gravity.Editing.Widgets.Space
    {
        public class StarfieldWidget : IWidget
        {
            /// <summary>
            /// The class descriptor and the preset list are static, so every Starfield instance
            /// shares them.
            /// </summary>
            public static StarfieldWidgetClassDesc m_oClassDesc = new StarfieldWidgetClassDesc();
            public static WidgetPresetList m_oPresetList = new WidgetPresetList();

            #region EnumsConstants
            #region enum StarfieldDirection
            /// <summary>
            /// NumDirections is not a real direction; it only sets the upper bound of the Direction
            /// parameter.
            /// </summary>
            private enum StarfieldDirection
            {
                In = 0,
                Out,
                Left,
                Right,
                Up,
                Down,
                NumDirections,
            }
            #endregion // StarfieldDirection
            /// <summary>
            /// Fixes the size of every per-star array below.
            /// </summary>
            private const int mc_nNumStars = 250;
            private const float mc_fFadeAwayStartDist = 40.0f;
            private const float mc_fFadeAwayEndDist = 15.0f;
            /// <summary>
            /// Squared copies of the two fade distances (40² and 15²) let Update compare against
            /// LengthSquared without a square root. They must be kept equal to the squares of the
            /// plain constants.
            /// </summary>
            private const float mc_fFadeAwayStartDistSq = 1600.0f;
            private const float mc_fFadeAwayEndDistSq = 225.0f;
            /// <summary>
            /// The travel speed before the Speed slot is applied, in units per second, further
            /// multiplied by each star's scale.
            /// </summary>
            private const float mc_fBaseStarSpeed = 200.0f;
            /// <summary>
            /// Stars spawn this far outside the drawing area and are respawned once they pass it,
            /// so they never pop in or out on screen.
            /// </summary>
            private const float mc_fScreenEdgeBuffer = 20.0f;

            /// <summary>
            /// Radial speed ramp: beyond 300 from the centre a star moves at full speed, and below
            /// 15 at 0.25 of it. The squared values must stay equal to 300² and 15².
            /// </summary>
            private const float mc_fSpeedModStartDist = 300.0f;
            private const float mc_fSpeedModEndDist = 15.0f;
            private const float mc_fSpeedModStartDistSq = 90000.0f;
            private const float mc_fSpeedModEndDistSq = 225.0f;
            private const float mc_fSpeedModMin = 0.25f;
            private const float mc_fSpeedModMax = 1.0f;

            private const float mc_fScaleModMin = 0.5f;
            private const float mc_fScaleModMax = 1.0f;

            /// <summary>
            /// A star's random base scale also multiplies its speed in Update, so larger stars move
            /// faster.
            /// </summary>
            private const float mc_fMinScale = 0.2f;
            private const float mc_fMaxScale = 0.8f;

            
            #endregion // EnumsConstants

            #region MemberDataAndFunctions
            private WidgetFloatParameter m_oSizeParam;
            private WidgetIntParameter m_oDirectionParam;
            private ControllerSlot m_oSpeedSlot;
            private ColorControllerSlot m_oColorSlot;

            /// <summary>
            /// These four arrays are indexed by star number. Location, opacity and scale modifier
            /// are set by NewStarLocation and changed by Update. Scale is fixed until the star next
            /// respawns.
            /// </summary>
            private Vector2[] m_aoStarLocation = new Vector2[mc_nNumStars];
            private float[] m_afStarScale = new float[mc_nNumStars];
            private float[] m_afStarScaleMod = new float[mc_nNumStars];
            private float[] m_afStarOpacity = new float[mc_nNumStars];

            private bool m_bApproachingTargetWind;
            private float m_fTargetWind;
            private float m_fGlobalWind;
            #endregion // MemberDataAndFunctions

            #region Accessors

            public override string GetWidgetClassName()
            {
                return m_oClassDesc.GetClassName();
            }

            public override int GetWidgetClassID()
            {
                return m_oClassDesc.GetClassID();
            }

            public override int GetWidgetClassVersion()
            {
                return m_oClassDesc.GetClassVersion();
            }

            public override IWidgetClassDesc GetWidgetClassDesc()
            {
                return m_oClassDesc;
            }

            public override WidgetRenderMode RenderMode
            {
                get { return WidgetRenderMode.CustomFirst; }
            }

            public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
            {
                base.PopulateCreationParameterSet(paramList);
                paramList.Add(m_oSizeParam);
                paramList.Add(m_oDirectionParam);
            }

            public override void PopulateControllerSlots(List<ControllerSlot> slots)
            {
                base.PopulateControllerSlots(slots);
                slots.Add(m_oSpeedSlot);
                slots.Add(m_oColorSlot);
            }

            #endregion // Accessors

            #region CTORDTOR.
            /// <summary>
            /// m_oDirectionParam must exist before the spawn loop below, because NewStarLocation
            /// reads its value.
            /// </summary>
            public StarfieldWidget()
            {
                m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);

                m_oSizeParam = new WidgetFloatParameter();
                m_oSizeParam.m_Name = "Size";
                m_oSizeParam.m_Minimum = 0.5f;
                m_oSizeParam.m_Maximum = 2.0f;
                m_oSizeParam.m_Value = 1.0f;

                m_oDirectionParam = new WidgetIntParameter();
                m_oDirectionParam.m_Name = "Direction";
                // NumDirections - 1 makes the range 0..5, covering In through Down.
                m_oDirectionParam.m_Maximum = (int)StarfieldDirection.NumDirections-1;
                m_oDirectionParam.m_Minimum = 0;
                // Out is the default, so the stars spawned in the constructor all start near the
                // centre.
                m_oDirectionParam.m_Value = (int)StarfieldDirection.Out;

                // With no controller connected, Update scales speed by this multiplier. The 0.1..6
                // range gives totals from 210 to 800 units per second.
                m_oSpeedSlot = new ControllerSlot();
                m_oSpeedSlot.m_Name = "Speed";
                m_oSpeedSlot.m_MinimumMultiplier = 0.1f;
                m_oSpeedSlot.m_MaximumMultiplier = 6.0f;
                m_oSpeedSlot.m_Multiplier = 1.0f;
                
                for (int i = 0; i < mc_nNumStars; i++)
                {
                    NewStarLocation(i);
                }
            }

            #endregion // Ctor/Dtor
            #region Functions

            /// <summary>
            /// Picks a start point for star nIndex from the Direction value at the moment of the
            /// call. Stars already in flight keep moving until they respawn, so a change of
            /// direction spreads across the field gradually. In and the straight modes start fully
            /// opaque at full scale modifier; Out starts invisible at the minimum scale modifier.
            /// </summary>
            public void NewStarLocation(int nIndex)
            {
                switch ((StarfieldDirection)(m_oDirectionParam.m_Value))
                {
                    case StarfieldDirection.In:
                        {
                            // For In, one of the four screen edges is chosen at random, and the
                            // star spawns just outside it at a random point along that edge.
                            switch (GameCore.mRandom.Next(4))
                            {
                                case 0:
                                    m_aoStarLocation[nIndex] = new Vector2(UtilityFunctions.RandBet(0.0f, (float)GameCore.mFixedDrawingWidth), -mc_fScreenEdgeBuffer);
                                    break;
                                case 1:
                                    m_aoStarLocation[nIndex] = new Vector2(UtilityFunctions.RandBet(0.0f, (float)GameCore.mFixedDrawingWidth), (float)GameCore.mFixedDrawingHeight + mc_fScreenEdgeBuffer);
                                    break;
                                case 2:
                                    m_aoStarLocation[nIndex] = new Vector2(-mc_fScreenEdgeBuffer, UtilityFunctions.RandBet(0.0f, GameCore.mFixedDrawingHeight));
                                    break;
                                case 3:
                                    m_aoStarLocation[nIndex] = new Vector2(GameCore.mFixedDrawingWidth + mc_fScreenEdgeBuffer, UtilityFunctions.RandBet(0.0f, GameCore.mFixedDrawingHeight));
                                    break;
                            }

                            m_afStarOpacity[nIndex] = 1.0f;
                            m_afStarScaleMod[nIndex] = 1.0f;
                            break;
                        }
                    case StarfieldDirection.Out: // Start near the center
                        {
                            // For Out, the star spawns in a ±15 square around the centre. Its
                            // corners lie about 21 from the centre, so a star can start just
                            // outside the 15 radius.
                            m_aoStarLocation[nIndex] = new Vector2(UtilityFunctions.RandBet(GameCore.ms_oCenterPoint.X - mc_fFadeAwayEndDist, GameCore.ms_oCenterPoint.X + mc_fFadeAwayEndDist),
                                UtilityFunctions.RandBet(GameCore.ms_oCenterPoint.Y - mc_fFadeAwayEndDist, GameCore.ms_oCenterPoint.Y + mc_fFadeAwayEndDist));

                            // This nudge keeps the direction to the centre from ever being zero
                            // length when Update normalises it.
                            if (m_aoStarLocation[nIndex] == GameCore.ms_oCenterPoint)
                            {
                                m_aoStarLocation[nIndex] += new Vector2(0.1f, 0.1f);
                            }

                            m_afStarOpacity[nIndex] = 0.0f;
                            m_afStarScaleMod[nIndex] = mc_fScaleModMin;
                            break;
                        }
                    case (StarfieldDirection.Left):
                        {
                            // Each straight direction spawns the star just beyond the edge
                            // opposite its travel: Left spawns it past the right edge, Up past the
                            // bottom, and so on.
                            m_aoStarLocation[nIndex] = new Vector2(GameCore.mFixedDrawingWidth + mc_fScreenEdgeBuffer, UtilityFunctions.RandBet(0.0f, (float)GameCore.mFixedDrawingHeight));

                            m_afStarOpacity[nIndex] = 1.0f;
                            m_afStarScaleMod[nIndex] = 1.0f;
                            break;
                        }
                    case (StarfieldDirection.Right):
                        {
                            m_aoStarLocation[nIndex] = new Vector2(-mc_fScreenEdgeBuffer, UtilityFunctions.RandBet(0.0f, (float)GameCore.mFixedDrawingHeight));

                            m_afStarOpacity[nIndex] = 1.0f;
                            m_afStarScaleMod[nIndex] = 1.0f;
                            break;
                        }
                    case (StarfieldDirection.Up):
                        {
                            m_aoStarLocation[nIndex] = new Vector2(UtilityFunctions.RandBet(0.0f, (float)GameCore.mFixedDrawingWidth), GameCore.mFixedDrawingHeight + mc_fScreenEdgeBuffer);

                            m_afStarOpacity[nIndex] = 1.0f;
                            m_afStarScaleMod[nIndex] = 1.0f;
                            break;
                        }
                    case (StarfieldDirection.Down):
                        {
                            m_aoStarLocation[nIndex] = new Vector2(UtilityFunctions.RandBet(0.0f, (float)GameCore.mFixedDrawingWidth), -mc_fScreenEdgeBuffer);

                            m_afStarOpacity[nIndex] = 1.0f;
                            m_afStarScaleMod[nIndex] = 1.0f;
                            break;
                        }
                }

                // The scale is re-rolled in the range 0.2..0.8 on every respawn, for every
                // direction.
                m_afStarScale[nIndex] = UtilityFunctions.RandBet(mc_fMinScale, mc_fMaxScale);
            }

            public override void Update(GameTime gameTime)
            {
                base.Update(gameTime);

                // Main Speed of the Travel
                float fTravelSpeed = mc_fBaseStarSpeed;
                // A connected controller drives the speed directly: 200 + 200 * value. Otherwise
                // the multiplier is halved, so the default 1 gives 200 + 100 = 300.
                if (m_oSpeedSlot.m_Connected != null)
                {
                    fTravelSpeed += mc_fBaseStarSpeed * m_oSpeedSlot.GetControllerValue();
                }
                else
                {
                    fTravelSpeed += mc_fBaseStarSpeed * m_oSpeedSlot.m_Multiplier * 0.5f;
                }
                
                switch((StarfieldDirection)(m_oDirectionParam.m_Value))
                {
                    case (StarfieldDirection.In):
                        {
                            for (int i = 0; i < mc_nNumStars; i++)
                            {
                                Vector2 vDirToCenter = GameCore.ms_oCenterPoint - m_aoStarLocation[i];
                                float fDistSq = vDirToCenter.LengthSquared();
                                // fDistance starts out equal to fDistSq as a marker that the
                                // square root has not yet been taken. The speed step below checks
                                // for it, so the root is computed at most once.
                                float fDistance = fDistSq;
                                float fSpeedMod = 1.0f;

                                // An inbound star that comes within 15 of the centre is respawned
                                // at an edge.
                                if (fDistSq < mc_fFadeAwayEndDistSq) // Touching the Center
                                {
                                    NewStarLocation(i);
                                }
                                else
                                {
                                    if (fDistSq < mc_fFadeAwayStartDistSq) // Untouching, but fading
                                    {
                                        fDistance = (float)Math.Sqrt(fDistSq);
                                        // Opacity falls linearly across the fade band: at distance
                                        // 27.5 it is (27.5 - 15) / 25 = 0.5. Beyond 40 the opacity
                                        // keeps the 1 it was given at spawn.
                                        float fFadeAway = (fDistance - mc_fFadeAwayEndDist) / (mc_fFadeAwayStartDist - mc_fFadeAwayEndDist);
                                        m_afStarOpacity[i] = fFadeAway;
                                    }

                                    if (fDistSq < mc_fSpeedModEndDistSq) // near the center, slow down most
                                    {
                                        fSpeedMod = mc_fSpeedModMin;
                                        m_afStarScaleMod[i] = mc_fScaleModMin;
                                    }
                                    else if (fDistSq < mc_fSpeedModStartDistSq) // approaching the center, slow down a little
                                    {
                                        // This reuses the distance if the fade step already took
                                        // its square root.
                                        if (fDistance == fDistSq)
                                        {
                                            fDistance = (float)Math.Sqrt(fDistSq);
                                        }

                                        // At distance 157.5, fLerpPos is (157.5 - 15) / 285 = 0.5,
                                        // giving a speed factor of 0.625 and a scale modifier of
                                        // 0.75. Beyond 300 neither value is changed.
                                        float fLerpPos = (fDistance - mc_fSpeedModEndDist) / (mc_fSpeedModStartDist - mc_fSpeedModEndDist);

                                        fSpeedMod = MathHelper.Lerp(mc_fSpeedModMin, mc_fSpeedModMax, fLerpPos);
                                        m_afStarScaleMod[i] = MathHelper.Lerp(mc_fScaleModMin, mc_fScaleModMax, fLerpPos);
                                    }

                                    vDirToCenter.Normalize();
                                    // Per-frame step: at speed 300, star scale 0.5, factor 1 and a
                                    // 1/60 s frame, the star moves 2.5 units toward the centre.
                                    m_aoStarLocation[i] += vDirToCenter * fTravelSpeed * m_afStarScale[i] * ((float)gameTime.ElapsedGameTime.TotalSeconds) * fSpeedMod;
                                }
                            }
                            break;
                        }
                    case (StarfieldDirection.Out):
                        {
                            for (int i = 0; i < mc_nNumStars; i++)
                            {
                                Vector2 vDirToCenter = GameCore.ms_oCenterPoint - m_aoStarLocation[i];
                                float fDistSq = vDirToCenter.LengthSquared();
                                float fDistance = fDistSq;
                                float fSpeedMod = 1.0f;

                                // An outbound star is respawned near the centre once it passes the
                                // padded screen bounds on any side.
                                if (m_aoStarLocation[i].X < -mc_fScreenEdgeBuffer ||
                                    m_aoStarLocation[i].X > GameCore.mFixedDrawingWidth+mc_fScreenEdgeBuffer ||
                                    m_aoStarLocation[i].Y < -mc_fScreenEdgeBuffer   ||
                                    m_aoStarLocation[i].Y > GameCore.mFixedDrawingHeight + mc_fScreenEdgeBuffer)
                                {
                                    NewStarLocation(i);
                                }
                                else
                                {
                                    if (fDistSq < mc_fFadeAwayEndDistSq) // Touching the Center
                                    {
                                        // Stars within 15 of the centre stay invisible, then fade
                                        // in across the 15..40 band. Beyond 40 the opacity is left
                                        // at its last value.
                                        m_afStarOpacity[i] = 0.0f;
                                    }
                                    else if (fDistSq < mc_fFadeAwayStartDistSq) // Untouching, but fading
                                    {
                                        fDistance = (float)Math.Sqrt(fDistSq);
                                        float fFadeAway = (fDistance - mc_fFadeAwayEndDist) / (mc_fFadeAwayStartDist - mc_fFadeAwayEndDist);
                                        m_afStarOpacity[i] = fFadeAway;
                                    }

                                    if (fDistSq < mc_fSpeedModEndDistSq) // near the center, slow down most
                                    {
                                        fSpeedMod = mc_fSpeedModMin;
                                        m_afStarScaleMod[i] = mc_fScaleModMin;
                                    }
                                    else if (fDistSq < mc_fSpeedModStartDistSq) // approaching the center, slow down a little
                                    {
                                        if (fDistance == fDistSq)
                                        {
                                            fDistance = (float)Math.Sqrt(fDistSq);
                                        }

                                        float fLerpPos = (fDistance - mc_fSpeedModEndDist) / (mc_fSpeedModStartDist - mc_fSpeedModEndDist);

                                        fSpeedMod = MathHelper.Lerp(mc_fSpeedModMin, mc_fSpeedModMax, fLerpPos);
                                        m_afStarScaleMod[i] = MathHelper.Lerp(mc_fScaleModMin, mc_fScaleModMax, fLerpPos);
                                    }
                                    vDirToCenter.Normalize();
                                    // The step is subtracted, so the star moves directly away from
                                    // the centre. It starts at the 0.25 speed factor and speeds up
                                    // as it moves out.
                                    m_aoStarLocation[i] -= (vDirToCenter * fTravelSpeed * m_afStarScale[i] * ((float)gameTime.ElapsedGameTime.TotalSeconds) * fSpeedMod);
                                }
                            }

                            break;
                        }
                    case (StarfieldDirection.Left):
                        {
                            for (int i = 0; i < mc_nNumStars; i++)
                            {
                                // The straight directions ignore the radial speed ramp and fading.
                                // They only move at fTravelSpeed times the star's scale and
                                // respawn past the far edge.
                                Vector2 vTravelDir = new Vector2(-1.0f, 0.0f);
                                if (m_aoStarLocation[i].X < -mc_fScreenEdgeBuffer)
                                {
                                    NewStarLocation(i);
                                }
                                else
                                {
                                    m_aoStarLocation[i] += (vTravelDir * fTravelSpeed * m_afStarScale[i] * ((float)gameTime.ElapsedGameTime.TotalSeconds));
                                }
                            }
                            break;
                        }
                    case (StarfieldDirection.Right):
                        {
                            for (int i = 0; i < mc_nNumStars; i++)
                            {
                                Vector2 vTravelDir = new Vector2(1.0f, 0.0f);
                                if (m_aoStarLocation[i].X > GameCore.mFixedDrawingWidth + mc_fScreenEdgeBuffer)
                                {
                                    NewStarLocation(i);
                                }
                                else
                                {
                                    m_aoStarLocation[i] += vTravelDir * fTravelSpeed * m_afStarScale[i] * ((float)gameTime.ElapsedGameTime.TotalSeconds);
                                }
                            }
                            break;
                        }
                    case (StarfieldDirection.Up):
                        {
                            for (int i = 0; i < mc_nNumStars; i++)
                            {
                                // Screen Y grows downward, so Up moves toward negative Y, and
                                // respawning happens once a star passes the top buffer.
                                Vector2 vTravelDir = new Vector2(0.0f, -1.0f);
                                if (m_aoStarLocation[i].Y < -mc_fScreenEdgeBuffer)
                                {
                                    NewStarLocation(i);
                                }
                                else
                                {
                                    m_aoStarLocation[i] += vTravelDir * fTravelSpeed * m_afStarScale[i] * ((float)gameTime.ElapsedGameTime.TotalSeconds);
                                }
                            }
                            break;
                        }
                    case (StarfieldDirection.Down):
                        {
                            for (int i = 0; i < mc_nNumStars; i++)
                            {
                                Vector2 vTravelDir = new Vector2(0.0f, 1.0f);
                                if (m_aoStarLocation[i].Y > GameCore.mFixedDrawingHeight + mc_fScreenEdgeBuffer)
                                {
                                    NewStarLocation(i);
                                }
                                else
                                {
                                    m_aoStarLocation[i] += vTravelDir * fTravelSpeed * m_afStarScale[i] * ((float)gameTime.ElapsedGameTime.TotalSeconds);
                                }
                            }
                            break;
                        }
                }
            }

            public override void Draw()
            {
                base.Draw();
                // Additive blending makes overlapping stars brighten one another. The batch is
                // begun and ended inside this method.
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                for (int i = 0; i < mc_nNumStars; i++)
                {
                    // Opacity is applied through the colour. The final scale is base scale ×
                    // radial modifier × Size, ranging from 0.2 × 0.5 × 0.5 = 0.05 up to 0.8 × 1 ×
                    // 2 = 1.6.
                    GameCore.mSpriteBatch.Draw(WidgetResources.StarTexture, m_aoStarLocation[i],
                        null, UtilityFunctions.ApplyOpacityToColor(m_oColorSlot.ColorValue, m_afStarOpacity[i]), 0.0f,
                        WidgetResources.StarTextureOrigin, m_afStarScale[i] * m_afStarScaleMod[i]  * (m_oSizeParam.m_Value),
                        SpriteEffects.None, 1.0f);
                }
                GameCore.mSpriteBatch.End();
            }
            #endregion // Functions
        }

        /// <summary>
        /// Describes the Starfield class to the editor: factory, name, icon, category, ID, version
        /// and the shared preset list.
        /// </summary>
        public class StarfieldWidgetClassDesc : IWidgetClassDesc
        {
            public override IWidget Create()
            {
                return new StarfieldWidget();
            }

            public override bool IsSingleton
            {
                // Returning false lets more than one Starfield exist at a time.
                get { return false; }
            }

            public override string GetClassName()
            {
                return "Starfield";
            }

            public override string Description
            {
                get { return "This widget creates a Starfield that simulates traveling through space."; }
            }

            public override Texture2D GetIcon()
            {
                return WidgetResources.icon_Stars;
            }

            public override int GetClassID()
            {
                return 22;
            }

            public override int GetClassVersion()
            {
                return 5;
            }

            public override WidgetCategory Category
            {
                get
                {
                    return WidgetCategory.Themed;
                }
            }

            public override bool HasPresets()
            {
                return true;
            }

            public override WidgetPresetList GetPresets()
            {
                return StarfieldWidget.m_oPresetList;
            }
        }
    }
