/*
 * Firework widget that launches flare rockets at random points inside an editable rectangle around
 * its screen position and splits each one into smaller sub-rockets. Each pulse from the launch
 * slot revives one idle rocket from a pool of five; when a rocket raises its split flag, Update
 * launches three to six idle sub-rockets from a pool of thirty at its position. All rockets share
 * two particle systems, and Update rewrites their scale and thrust between the main-rocket and
 * sub-rocket loops so the two groups run with different sizes. In edit mode the area outline fades
 * in while width or height is selected.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix.Graphics;
using LorlaRix;

namespace Gravity.Editing.Widgets.Fireworks
{
    public class FlareWidget : IWidget
    {
        /// <summary>
        /// Shared by every instance; WidgetDictionary registers the class through this descriptor.
        /// </summary>
        public static FlareWidgetClassDesc m_oClassDesc = new FlareWidgetClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        #region Construction / Cleanup

        public FlareWidget()
        {
            // Must run first: it creates the width and height parameters and computes the initial
            // clamped corners from the current ScreenPosition.
            SetupAreaParams();

            m_oParticleSizeParam = new WidgetFloatParameter();
            m_oParticleSizeParam.m_Name = "Size";
            m_oParticleSizeParam.m_Minimum = 0.3f;
            m_oParticleSizeParam.m_Maximum = 2.0f;
            m_oParticleSizeParam.m_Value = 1.0f;

            m_oParticleColorSlot1 = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f); 
            m_oParticleColorSlot1.m_Name = "Color 1";
            m_oParticleColorSlot1.ColorValue = Color.Gold;

            m_oParticleColorSlot2 = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f); 
            m_oParticleColorSlot2.m_Name = "Color 2";
            m_oParticleColorSlot2.ColorValue = Color.White;

            // Every rocket and sub-rocket built below receives these same two systems, so all
            // their trails and explosions share one set of colors and sizes.
            m_oExplosionParticleSystem = WidgetResources.FWFlareExplosionParticleSystem.Clone();
            m_oTrailParticleSystem = WidgetResources.FWFlareTrailParticleSystem.Clone();
            
            m_oTriggerSlot = new TriggerControllerSlot(0.5f, 1.0f, 4.0f, 0.05f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay); 
            m_oTriggerSlot.m_Name = "Launch";

            // Five main rockets, then 5 × 6 = 30 sub-rockets, enough for every main rocket to
            // split into the maximum of six at the same time.
            for ( int i = 0; i < mc_nMaxRockets; i++ )
                m_aoRockets[ i ] = new FlareRocket( m_oTrailParticleSystem, m_oExplosionParticleSystem );
            for ( int i = 0; i < m_aoSubRockets.Length; i++ )
                m_aoSubRockets[ i ] = new FlareRocket( m_oTrailParticleSystem, m_oExplosionParticleSystem );
        }

        private const float mc_fMinSpawnDelay = 0.2f;
        private const float mc_fMaxSpawnDelay = 2.0f;
        private const float mc_fBaseSpawnDelay = 0.4f;

        private const int mc_nMaxRockets = 5;

        /// <summary>
        /// Inclusive bounds on sub-rockets per split; Update passes the maximum + 1 to Random.Next
        /// because its upper bound is exclusive.
        /// </summary>
        private const int mc_nMinSplitRockets = 3;
        private const int mc_nMaxSplitRockets = 6;
        #endregion

        #region Class Descriptor Access

        public override string GetWidgetClassName() { return m_oClassDesc.GetClassName(); }
        public override int GetWidgetClassID() { return m_oClassDesc.GetClassID(); }
        public override int GetWidgetClassVersion() { return m_oClassDesc.GetClassVersion(); }
        public override IWidgetClassDesc GetWidgetClassDesc() { return m_oClassDesc; }

        #endregion

        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            // The size and area parameters are appended after whatever the base adds.
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_oParticleSizeParam);
            paramList.Add(m_oAreaWidthParam);
            paramList.Add(m_oAreaHeightParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            
            slots.Add(m_oParticleColorSlot1);
            slots.Add(m_oParticleColorSlot2);
            slots.Add(m_oTriggerSlot);
        }

        public override void Draw()
        {
            // Only the shared systems are drawn, explosions before trails; the rockets have no
            // individual draw here.
            m_oExplosionParticleSystem.Draw(GameCore.mGameTime);
            m_oTrailParticleSystem.Draw(GameCore.mGameTime);
        }

        #region Area Parameters

        private void SetupAreaParams()
        {
            m_oAreaWidthParam = new WidgetFloatParameter();
            m_oAreaWidthParam.m_Name = "Area Width";
            // Width and height act as half-extents: corners are placed this far either side of the
            // center, so the default 100 gives a 200 by 200 area before clamping.
            m_oAreaWidthParam.m_Maximum = 600.0f;
            m_oAreaWidthParam.m_Minimum = 50.0f;
            m_oAreaWidthParam.m_Value = 100.0f;

            m_oAreaHeightParam = new WidgetFloatParameter();
            m_oAreaHeightParam.m_Name = "Area Height";
            m_oAreaHeightParam.m_Maximum = 350.0f;
            m_oAreaHeightParam.m_Minimum = 50.0f;
            m_oAreaHeightParam.m_Value = 100.0f;

            UpdateArea();
        }

        private void UpdateArea()
        {
            // Corners are recomputed only when width, height or ScreenPosition changed since the
            // last call. Example: center (400, 300), width 100, height 50 give upper-left (300,
            // 250) and lower-right (500, 350).
            if ( m_fLastAreaWidth != m_oAreaWidthParam.m_Value || m_fLastAreaHeight != m_oAreaHeightParam.m_Value || m_oLastAreaCenter != ScreenPosition )
            {
                m_fLastAreaWidth = m_oAreaWidthParam.m_Value;
                m_fLastAreaHeight = m_oAreaHeightParam.m_Value;
                m_oLastAreaCenter = ScreenPosition;

                m_oAreaUpperLeft = ScreenPosition + new Vector2( -m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaUpperRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaLowerRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);
                m_oAreaLowerLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);

                // Each corner is clamped separately to the GameCore outer bounds, so near an edge
                // the area shrinks rather than shifts.
                if ( m_oAreaUpperLeft.X < GameCore.ms_oOutsideUpperLeft.X )
                    m_oAreaUpperLeft.X = GameCore.ms_oOutsideUpperLeft.X;
                if ( m_oAreaLowerLeft.X < GameCore.ms_oOutsideUpperLeft.X )
                    m_oAreaLowerLeft.X = GameCore.ms_oOutsideUpperLeft.X;
                if ( m_oAreaUpperRight.X > GameCore.ms_oOutsideLowerRight.X)
                    m_oAreaUpperRight.X = GameCore.ms_oOutsideLowerRight.X;
                if ( m_oAreaLowerRight.X > GameCore.ms_oOutsideLowerRight.X)
                    m_oAreaLowerRight.X = GameCore.ms_oOutsideLowerRight.X;

                if (m_oAreaUpperLeft.Y < GameCore.ms_oOutsideUpperLeft.Y)
                    m_oAreaUpperLeft.Y = GameCore.ms_oOutsideUpperLeft.Y;
                if (m_oAreaUpperRight.Y < GameCore.ms_oOutsideUpperLeft.Y)
                    m_oAreaUpperRight.Y = GameCore.ms_oOutsideUpperLeft.Y;
                if (m_oAreaLowerRight.Y > GameCore.ms_oOutsideLowerRight.Y)
                    m_oAreaLowerRight.Y = GameCore.ms_oOutsideLowerRight.Y;
                if (m_oAreaLowerLeft.Y > GameCore.ms_oOutsideLowerRight.Y)
                    m_oAreaLowerLeft.Y = GameCore.ms_oOutsideLowerRight.Y;
            }
        }

        private Vector2 RandomPointInArea()
        {
            // X is drawn between the two upper corners' X and Y between the two left corners' Y,
            // both taken after clamping.
            return new Vector2(UtilityFunctions.RandBet(m_oAreaUpperLeft.X, m_oAreaUpperRight.X), UtilityFunctions.RandBet(m_oAreaUpperLeft.Y, m_oAreaLowerLeft.Y));
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Outline opacity, held in 0..1 across frames for the fade.
        /// </summary>
        private float m_fAreaRenderAlpha;

        private void RenderArea(GameTime gameTime, WidgetParameter selectedParameter)
        {
            // Note: caller assures we are in edit mode.

            if (selectedParameter == m_oAreaHeightParam || selectedParameter == m_oAreaWidthParam )
            {
                // Fades in at 3 per second while an area parameter is selected and out at the same
                // rate otherwise, so a full fade takes about a third of a second.
                if ( m_fAreaRenderAlpha < 1.0f )
                {
                    m_fAreaRenderAlpha +=  (3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if ( m_fAreaRenderAlpha > 1.0f )
                        m_fAreaRenderAlpha = 1.0f;
                }
            }
            else
            {
                if ( m_fAreaRenderAlpha > 0.0f )
                {
                    m_fAreaRenderAlpha -= (3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if ( m_fAreaRenderAlpha < 0.0f )
                        m_fAreaRenderAlpha = 0.0f;
                }
            }

            // Draws four 8-pixel white edges, then four 4-pixel black edges over them; their ends
            // are pushed out by 4 and 2 pixels so the corners overlap.
            if ( m_fAreaRenderAlpha > 0.0f )
            {
                Color oAreaIndicatorColor = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);
                Color oAreaIndicatorColorOpaque = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);
                
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(4.0f, 0.0f), 
                    m_oAreaUpperRight + new Vector2(4.0f, 0.0f), 8.0f, oAreaIndicatorColorOpaque);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0.0f, 4.0f), 
                    m_oAreaUpperRight - new Vector2(0.0f, 4.0f), 8.0f, oAreaIndicatorColorOpaque);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(4.0f, 0.0f), 
                    m_oAreaLowerLeft, 8.0f, oAreaIndicatorColorOpaque);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0.0f, 4.0f), 
                    m_oAreaLowerLeft + new Vector2(0.0f, 4.0f), 8.0f, oAreaIndicatorColorOpaque);
                
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(2.0f,0.0f), 
                    m_oAreaUpperRight + new Vector2(2.0f,0.0f), 4.0f, oAreaIndicatorColor);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0.0f,2.0f), 
                    m_oAreaUpperRight - new Vector2(0.0f,2.0f), 4.0f, oAreaIndicatorColor);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(2.0f, 0.0f), 
                    m_oAreaLowerLeft + new Vector2(2.0f, 0.0f), 4.0f, oAreaIndicatorColor);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0.0f,2.0f), 
                    m_oAreaLowerLeft + new Vector2(0.0f,2.0f), 4.0f, oAreaIndicatorColor);

            }
        }

        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            // Base edit-mode drawing comes first, so the area outline lands on top of it.
            base.RenderEditMode(gameTime, selectedParameter);
            RenderArea(gameTime, selectedParameter);
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Runs every frame so that moving the widget or editing the area takes effect before a
            // launch picks its point.
            UpdateArea();

            // Trail colors range from the first slot's color down to 75% of it; explosion colors
            // from the second slot's color down to 90%.
            m_oTrailParticleSystem.MaxColor = m_oParticleColorSlot1.ColorValue;
            m_oTrailParticleSystem.MinColor = UtilityFunctions.ApplyMultiplierToColor(m_oParticleColorSlot1.ColorValue, 0.750f);

            m_oExplosionParticleSystem.MaxColor = m_oParticleColorSlot2.ColorValue;
            m_oExplosionParticleSystem.MinColor = UtilityFunctions.ApplyMultiplierToColor(m_oParticleColorSlot2.ColorValue, 0.9f);

            if (m_oTriggerSlot.TriggerNow)
            {
                // The trigger is reset even when all five rockets are alive, so that launch is
                // dropped rather than queued; otherwise only the first idle rocket launches.
                m_oTriggerSlot.ResetTrigger();
                for ( int i = 0; i < m_aoRockets.Length; i++ )
                    if ( ! m_aoRockets[ i ].bIsAlive )
                    {
                        m_aoRockets[ i ].Launch( RandomPointInArea(), false );
                        break;
                    }
            }

            // Full-size settings for the main rockets: the shared resource's base ranges
            // multiplied by the size parameter.
            m_oTrailParticleSystem.Scale = new FloatRange(WidgetResources.FWFlareTrailParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value, WidgetResources.FWFlareTrailParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value);
            m_oTrailParticleSystem.Thrust = new FloatRange(WidgetResources.FWFlareTrailParticleSystem.Thrust.Min, WidgetResources.FWFlareTrailParticleSystem.Thrust.Max);

            m_oExplosionParticleSystem.Scale = new FloatRange(WidgetResources.FWFlareExplosionParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value, WidgetResources.FWFlareExplosionParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value);


            for ( int i = 0; i < m_aoRockets.Length; i++ )
                if ( m_aoRockets[ i ].bIsAlive )
                {
                    m_aoRockets[ i ].Update( gameTime );
                    if ( m_aoRockets[ i ].m_bSplitNow )
                    {
                        m_aoRockets[ i ].m_bSplitNow = false;
                        // Yields 3 to 6. Each idle sub-rocket found launches at the parent's
                        // position and counts down; if fewer are idle, only those launch.
                        int nCountDown = GameCore.mRandom.Next( mc_nMinSplitRockets, mc_nMaxSplitRockets + 1);
                        for ( int k = 0; k < m_aoSubRockets.Length; k++ )
                        {
                            if ( ! m_aoSubRockets[ k ].bIsAlive )
                            {
                                nCountDown--;

                                m_aoSubRockets[ k ].Launch(UtilityFunctions.Vec3ToVec2(m_aoRockets[ i ].mPosition), true );
                            }
                            if ( nCountDown <= 0 )
                                break;
                        }
                    }
                }

            // Sub-rockets run with 70% of the sized particle scale and half the base thrust; these
            // values stay in place until the next Update restores the full-size ones.
            m_oTrailParticleSystem.Scale = new FloatRange(WidgetResources.FWFlareTrailParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value * 0.7f, WidgetResources.FWFlareTrailParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value * 0.7f);
            m_oTrailParticleSystem.Thrust = new FloatRange(WidgetResources.FWFlareTrailParticleSystem.Thrust.Min * 0.5f, WidgetResources.FWFlareTrailParticleSystem.Thrust.Max * 0.5f );

            m_oExplosionParticleSystem.Scale = new FloatRange(WidgetResources.FWFlareExplosionParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value * 0.7f, WidgetResources.FWFlareExplosionParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value * 0.7f);

            for ( int i = 0; i < m_aoSubRockets.Length; i++ )
                if ( m_aoSubRockets[ i ].bIsAlive )
                    m_aoSubRockets[ i ].Update( gameTime );

            // The particle systems advance only after every live rocket has been updated.
            m_oExplosionParticleSystem.Update(gameTime);
            m_oTrailParticleSystem.Update(gameTime);
        }

        #endregion

        public override WidgetRenderMode RenderMode
        {
            get { return WidgetRenderMode.Custom; }
        }
        
        /// <summary>
        /// Cache of the inputs behind the current corners; -1 never equals a width or height in the
        /// declared 50-and-up range, so the first UpdateArea always computes.
        /// </summary>
        float m_fLastAreaWidth = -1f;
        float m_fLastAreaHeight = -1f;
        Vector2 m_oLastAreaCenter = new Vector2( -1, -1 );    

        WidgetFloatParameter m_oAreaWidthParam;
        WidgetFloatParameter m_oAreaHeightParam;

        Vector2 m_oAreaUpperLeft;
        Vector2 m_oAreaUpperRight;
        Vector2 m_oAreaLowerRight;
        Vector2 m_oAreaLowerLeft;

        WidgetFloatParameter m_oParticleSizeParam;

        ColorControllerSlot m_oParticleColorSlot1;
        ColorControllerSlot m_oParticleColorSlot2;

        ParticleSystem m_oExplosionParticleSystem;
        ParticleSystem m_oTrailParticleSystem;

        FlareRocket[] m_aoRockets = new FlareRocket[ mc_nMaxRockets ];
        /// <summary>
        /// Thirty sub-rockets, shared among all five main rockets.
        /// </summary>
        FlareRocket[] m_aoSubRockets = new FlareRocket[ mc_nMaxSplitRockets * mc_nMaxRockets ];

        public TriggerControllerSlot m_oTriggerSlot;
    }

    /// <summary>
    /// Descriptor for the flare class: it supplies the name, icon, ID, version 4 and category, and
    /// Create builds a fresh FlareWidget. Presets come from the widget's static list.
    /// </summary>
    public class FlareWidgetClassDesc : IWidgetClassDesc
    {
        public override string GetClassName() { return "Flare Rocket"; }
        public override string Description { get { return "A firework that shoots up a flare from the bottom of the screen and explodes into smaller flares."; } }
        public override IWidget Create() { return new FlareWidget(); }
        public override Texture2D GetIcon() { return WidgetResources.icon_FlareRocket; }
        public override int GetClassID() { return (int)WidgetClassID.FWFlare; }
        public override int GetClassVersion() { return 4; }
        public override WidgetCategory Category { get { return WidgetCategory.Fireworks; } }

        public override bool HasPresets() { return true; }
        public override WidgetPresetList GetPresets() { return FlareWidget.m_oPresetList; }
    }
}
