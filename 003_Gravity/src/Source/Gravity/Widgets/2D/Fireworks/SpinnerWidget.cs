/*
 * Implements a fireworks widget that fires spinner rockets from random points inside a rectangular
 * launch area around its screen position. A fixed pool of five SpinnerRocket objects shares one
 * trail and one explosion particle system, both cloned per widget from shared resources. Every
 * Update rebuilds the area if its size or position changed, copies the colour and size settings
 * into the particle systems, launches the first idle rocket when the Launch trigger fires, then
 * advances live rockets before the particle systems. In edit mode the area is outlined while its
 * width or height parameter is selected.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Utility_Classes;

namespace Gravity.Editing.Widgets.Fireworks
{
    /// <summary>
    /// Manages a pool of SpinnerRocket widgets launched from random points inside an adjustable area.
    /// </summary>
    public class SpinnerWidget : IWidget
    {
        /// <summary>
        /// Shared by all instances, so every widget reports the same class name, ID and version
        /// through it.
        /// </summary>
        public static SpinnerWidgetClassDesc m_oClassDesc = new SpinnerWidgetClassDesc();
        /// <summary>
        /// One preset list for the whole type, handed out by SpinnerWidgetClassDesc.GetPresets.
        /// </summary>
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();
        
        /// <summary>
        /// These hold half-extents, not full sizes: the corners sit at ScreenPosition plus or minus
        /// these values.
        /// </summary>
        WidgetFloatParameter m_oAreaWidthParam;
        WidgetFloatParameter m_oAreaHeightParam;
        
        /// <summary>
        /// Records the values the corners were last built from. Because -1 can never equal a
        /// parameter whose minimum is 50, the first UpdateArea call always builds the corners.
        /// </summary>
        float m_fLastAreaWidth = -1;
        float m_fLastAreaHeight = -1;
        Vector2 m_oLastAreaCenter = new Vector2(-1);

        /// <summary>
        /// Opacity of the edit-mode outline, kept between 0 and 1 by RenderArea.
        /// </summary>
        float m_fAreaRenderAlpha = 0;
        /// <summary>
        /// Corners after clamping to the outside screen bounds. Both RandomPointInArea and
        /// RenderArea read them.
        /// </summary>
        Vector2 m_oAreaUpperLeft;
        Vector2 m_oAreaUpperRight;
        Vector2 m_oAreaLowerRight;
        Vector2 m_oAreaLowerLeft;

        WidgetFloatParameter m_oParticleSizeParam;
        ColorControllerSlot m_oParticleColorSlot1;
        ColorControllerSlot m_oParticleColorSlot2;

        /// <summary>
        /// Per-instance clones shared by every rocket in the pool, so Update can recolour and
        /// rescale them without altering the templates in WidgetResources.
        /// </summary>
        LorlaRix.Graphics.ParticleSystem m_oExplosionParticleSystem;
        LorlaRix.Graphics.ParticleSystem m_oTrailParticleSystem;

        // Controller Slots
        public TriggerControllerSlot m_oTriggerSlot;

        /// <summary>
        /// Fixed pool: a rocket becomes available for reuse once its bIsAlive flag is false.
        /// </summary>
        SpinnerRocket[] m_aoRockets;

        const float mc_fMinSpawnDelay = 0.2f;
        const float mc_fMaxSpawnDelay = 2f;
        const float mc_fBaseSpawnDelay = 0.4f;
        /// <summary>
        /// Sets the pool size, so at most five rockets fly at once. A trigger that fires while all
        /// five are alive launches nothing.
        /// </summary>
        const int mc_nMaxRockets = 5;

        /// <summary>
        /// Sets up the starting color, size params, controller slots, and particle systems of the widget.
        /// </summary>
        public SpinnerWidget()
        {
            // Runs first so the corners are valid before any Update or RenderArea call.
            SetupAreaParams();

            m_oParticleSizeParam = new WidgetFloatParameter();
            m_oParticleSizeParam.m_Name = "Size";
            m_oParticleSizeParam.m_Minimum = 0.2f;
            m_oParticleSizeParam.m_Maximum = 1.5f;
            // Multiplier on the template particle scale ranges, applied in Update.
            m_oParticleSizeParam.m_Value = 1f;

            m_oParticleColorSlot1 = new ColorControllerSlot(0.5f, 1f, 2f, 0.05f, 0.5f);
            m_oParticleColorSlot1.m_Name = "Color 1";
            m_oParticleColorSlot1.ColorValue = Color.Gold;

            m_oParticleColorSlot2 = new ColorControllerSlot(0.5f, 1f, 2f, 0.05f, 0.5f);
            m_oParticleColorSlot2.m_Name = "Color 2";
            m_oParticleColorSlot2.ColorValue = Color.White;

            m_oExplosionParticleSystem = WidgetResources.FWSpinnerExplosionParticleSystem.Clone();
            m_oTrailParticleSystem = WidgetResources.FWSpinnerTrailParticleSystem.Clone();

            m_oTriggerSlot = new TriggerControllerSlot(0.5f, 1f, 4f, 0.05f, 0.2f, 0.4f, 2f);
            m_oTriggerSlot.m_Name = "Launch";

            // Each rocket is handed this widget's own particle systems, so the clones above must
            // exist before this loop runs.
            m_aoRockets = new SpinnerRocket[mc_nMaxRockets];
            for (int i = 0; i < mc_nMaxRockets; i++)
                m_aoRockets[i] = new SpinnerRocket(m_oTrailParticleSystem, m_oExplosionParticleSystem);
        }

        private void SetupAreaParams()
        {
            m_oAreaWidthParam = new WidgetFloatParameter();
            m_oAreaWidthParam.m_Name = "Area Width";
            m_oAreaWidthParam.m_Maximum = 600f;
            m_oAreaWidthParam.m_Minimum = 50f;
            m_oAreaWidthParam.m_Value = 100f;

            m_oAreaHeightParam = new WidgetFloatParameter();
            m_oAreaHeightParam.m_Name = "Area Height";
            m_oAreaHeightParam.m_Maximum = 350f;
            m_oAreaHeightParam.m_Minimum = 50f;
            m_oAreaHeightParam.m_Value = 100f;

            // Builds the initial corners from the default half-extents of 100 by 100.
            UpdateArea();
        }

        private void UpdateArea()
        {
            // Rebuilds only when a size parameter or ScreenPosition has changed. Example: at
            // ScreenPosition (400, 300) with both values at 100, the corners run from (300, 200)
            // to (500, 400), which is 200 pixels across.
            if (m_fLastAreaWidth != m_oAreaWidthParam.m_Value || m_fLastAreaHeight != m_oAreaHeightParam.m_Value || m_oLastAreaCenter != ScreenPosition)
            {
                m_fLastAreaWidth = m_oAreaWidthParam.m_Value;
                m_fLastAreaHeight = m_oAreaHeightParam.m_Value;
                m_oLastAreaCenter = ScreenPosition;

                m_oAreaUpperLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaUpperRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaLowerRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);
                m_oAreaLowerLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);

                // Each edge is clamped to the outside bounds, and both corners on an edge get the
                // same limit. The area therefore stays an axis-aligned rectangle, though it
                // shrinks near a screen edge.
                if (m_oAreaUpperLeft.X < GameCore.ms_oOutsideUpperLeft.X)
                    m_oAreaUpperLeft.X = GameCore.ms_oOutsideUpperLeft.X;
                if (m_oAreaLowerLeft.X < GameCore.ms_oOutsideUpperLeft.X)
                    m_oAreaLowerLeft.X = GameCore.ms_oOutsideUpperLeft.X;

                if (m_oAreaUpperRight.X > GameCore.ms_oOutsideLowerRight.X)
                    m_oAreaUpperRight.X = GameCore.ms_oOutsideLowerRight.X;
                if (m_oAreaLowerRight.X > GameCore.ms_oOutsideLowerRight.X)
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

        /// <summary>
        /// Calculates a random point inside the launch area.
        /// </summary>
        private Vector2 RandomPointInArea()
        {
            // Takes X from the span of the top edge and Y from the span of the left edge. Both
            // spans come from the clamped corners, so they lie within the outside bounds.
            return new Vector2(UtilityFunctions.RandBet(m_oAreaUpperLeft.X, m_oAreaUpperRight.X), UtilityFunctions.RandBet(m_oAreaUpperLeft.Y, m_oAreaLowerLeft.Y));
        }
        
        #region IWidget Members

        /// <summary>
        /// Gets the IWidgetClassDesc that generated this IWidget.
        /// </summary>
        public override string GetWidgetClassName()
        {
            return m_oClassDesc.GetClassName();
        }

        /// <summary>
        /// Gets the ID of the IWidgetClassDesc that generated this IWidget.
        /// </summary>
        public override int GetWidgetClassID()
        {
            return m_oClassDesc.GetClassID();
        }

        /// <summary>
        /// Gets the version of the IWidgetClassDesc that generated this IWidget.
        /// </summary>
        public override int GetWidgetClassVersion()
        {
            return m_oClassDesc.GetClassVersion();
        }        
        
        /// <summary>
        /// Gets the instance of the IWidgetClassDesc that generated this IWidget
        /// </summary>
        /// <returns></returns>
        public override IWidgetClassDesc GetWidgetClassDesc ( )
        {
            return m_oClassDesc;
        }

        /// <summary>
        /// Gets the creation parameter set for this IWidget.
        /// </summary>
        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            // The size and area parameters are added after whatever the base supplies.
            paramList.Add(m_oParticleSizeParam);
            paramList.Add(m_oAreaWidthParam);
            paramList.Add(m_oAreaHeightParam);
        }

        /// <summary>
        /// Gets a list of controller slots.
        /// </summary>
        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            // Colour 1 tints the rocket trails and Colour 2 the explosions, as applied in Update.
            slots.Add(m_oParticleColorSlot1);
            slots.Add(m_oParticleColorSlot2);
            slots.Add(m_oTriggerSlot);
        }

        /// <summary>
        /// Draws the widget in play mode.
        /// </summary>
        public override void Draw()
        {
            m_oExplosionParticleSystem.Draw(GameCore.mGameTime);
            m_oTrailParticleSystem.Draw(GameCore.mGameTime);
        }

        /// <summary>
        /// Draws all visual elements of he widget in edit mode.
        /// </summary>
        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);
            RenderArea(gameTime, selectedParameter);
        }

        /// <summary>
        /// Updates the widget in both edit and play mode
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Called every frame, so moving the widget or editing the area takes effect
            // immediately.
            UpdateArea();

            m_oTrailParticleSystem.MaxColor = m_oParticleColorSlot1.ColorValue;
            // Trail colours range between colour 1 and the same colour scaled by 0.75.
            m_oTrailParticleSystem.MinColor = UtilityFunctions.ApplyMultiplierToColor(m_oParticleColorSlot1.ColorValue, 0.75f, false);
            // Only entry 1 of the explosion colour curve follows colour 2; the other entries keep
            // their cloned values.
            m_oExplosionParticleSystem.ColorCurve.Values[1] = m_oParticleColorSlot2.ColorValue;

            // Scales are recomputed from the unchanged templates each frame, so the size
            // multiplier doesn't compound. Example: a template range of 2 to 4 with size 1.5 gives
            // 3 to 6.
            m_oExplosionParticleSystem.Scale = new FloatRange(WidgetResources.FWSpinnerExplosionParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value, WidgetResources.FWSpinnerExplosionParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value);
            m_oTrailParticleSystem.Scale = new FloatRange(WidgetResources.FWSpinnerTrailParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value, WidgetResources.FWSpinnerTrailParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value);

            if (m_oTriggerSlot.TriggerNow)
            {
                // The trigger is reset before the search, so one trigger yields at most one launch
                // and is consumed even when no rocket is free.
                m_oTriggerSlot.ResetTrigger();

                // Launch an available rocket at a random point in the area
                for (int i = 0; i < m_aoRockets.Length; i++)
                {
                    if (!m_aoRockets[i].bIsAlive)
                    {
                        m_aoRockets[i].Launch(RandomPointInArea());
                        break;  
                    }
                }
            }

            // Only live rockets are updated; idle ones wait in the pool for the next trigger.
            for (int i = 0; i < m_aoRockets.Length; i++)
            {
                if (m_aoRockets[i].bIsAlive)
                    m_aoRockets[i].Update(gameTime);
            }

            m_oExplosionParticleSystem.Update(gameTime);
            m_oTrailParticleSystem.Update(gameTime);
        }

        /// <summary>
        /// Gets the render mode for the widget.
        /// </summary>
        public override WidgetRenderMode RenderMode
        {
            get { return WidgetRenderMode.Custom; }
        }

        #endregion

        private void RenderArea(GameTime gameTime, WidgetParameter selectedParameter)
        {
            // While either area parameter is selected, the outline fades in at 3 per second and
            // reaches full strength in about a third of a second. Otherwise it fades out at the
            // same rate.
            if (selectedParameter == m_oAreaHeightParam ||
                selectedParameter == m_oAreaWidthParam)
            {
                if ( m_fAreaRenderAlpha < 1 )
                {
                    m_fAreaRenderAlpha += 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ( m_fAreaRenderAlpha > 1 )
                        m_fAreaRenderAlpha = 1;
                }
            }
            else
            {
                if ( m_fAreaRenderAlpha > 0 )
                {
                    m_fAreaRenderAlpha -= 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ( m_fAreaRenderAlpha < 0 )
                        m_fAreaRenderAlpha = 0;
                }
            }

            // Each edge is drawn twice, as an 8-pixel light band under a 4-pixel dark line. Most
            // line ends are pushed out by half their thickness to fill the corners.
            if ( m_fAreaRenderAlpha > 0 )
            {
                Color shadowColor = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);
                Color lightColor = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);

                // Wide light outline
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(4, 0), m_oAreaUpperRight + new Vector2(4, 0), 4 * 2, lightColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0, 4), m_oAreaUpperRight - new Vector2(0, 4), 4 * 2, lightColor );
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(4, 0), m_oAreaLowerLeft, 4 * 2, lightColor );
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0, 4), m_oAreaLowerLeft + new Vector2(0, 4), 4 * 2, lightColor );

                // Narrow dark line on top
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(2, 0), m_oAreaUpperRight + new Vector2(2, 0), 2 * 2, shadowColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0, 2), m_oAreaUpperRight - new Vector2(0, 2), 2 * 2, shadowColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(2, 0), m_oAreaLowerLeft + new Vector2(2, 0), 2 * 2, shadowColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0, 2), m_oAreaLowerLeft + new Vector2(0, 2), 2 * 2, shadowColor);
            }
        }
    }

    /// <summary>
    /// Describes a SpinnerWidget.
    /// </summary>
    public class SpinnerWidgetClassDesc : IWidgetClassDesc
    {
        /// <summary>
        /// Gets the name of this widget.
        /// </summary>
        /// <returns>A string of the widget name.</returns>
        public override string GetClassName()
        {
            return "Spinner Rocket";
        }

        /// <summary>
        /// Gets the designated category for this widget for use in selection menus.
        /// </summary>
        public override WidgetCategory Category
        {
            get { return WidgetCategory.Fireworks; }
        }

        /// <summary>
        /// Gets a brief descriptive summary of the functional purpose of this widget.
        /// </summary>
        /// <returns>A string describing this widget.</returns>
        public override string Description
        {
            get { return "A spinning firework that shoots up from the bottom of the screen and explodes."; }
        }

        /// <summary>
        /// Creates a new instance of the widget from this description.
        /// </summary>
        /// <returns>A new instance of IWidget.</returns>
        public override IWidget Create()
        {
            return new SpinnerWidget();
        }

        /// <summary>
        /// Gets the icon texture for this widget.
        /// </summary>
        /// <returns>A Texture2D containing the icon.</returns>
        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_SpiralRocket;
        }

        /// <summary>
        /// Gets the ID for this widget type.
        /// </summary>
        public override int GetClassID()
        {
            // Returned to every SpinnerWidget through GetWidgetClassID.
            return 26;
        }

        /// <summary>
        /// Gets the version of this widget type.
        /// </summary>
        public override int GetClassVersion()
        {
            // Reported by each instance through GetWidgetClassVersion.
            return 4;
        }
        
        public override bool HasPresets ( )
        {
            return true;
        }

        public override WidgetPresetList GetPresets()
        {
            // Returns the static list on SpinnerWidget, so this description and every instance
            // share one set of presets.
            return SpinnerWidget.m_oPresetList;
        }
    }
}
