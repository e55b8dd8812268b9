/*
 * Editor widget that launches comets at random points inside a rectangle centred on its screen
 * position. Three controller slots drive it: Size scales the particle system, Color sets the
 * particle colors, and the Spawn trigger launches one idle comet from a fixed pool of five each
 * time it fires. Each Update refreshes the rectangle if its size or position changed, applies
 * color and size, handles the trigger, advances live comets and then the particle system. Draw
 * only draws that particle system. In edit mode the rectangle's outline fades in while one of its
 * size parameters is selected.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.GUI;
#endregion
namespace Gravity.Editing.Widgets.Space
{
    public class ShootingStarWidget : IWidget
    {
        /// <summary>
        /// The three spawn delays are passed to the Spawn trigger slot as its minimum, base and
        /// maximum values.
        /// </summary>
        private const float mc_fMinSpawnDelay = 0.2f;
        private const float mc_fMaxSpawnDelay = 2f;
        private const float mc_fBaseSpawnDelay = 0.4f;

        /// <summary>
        /// The minimum and maximum here are the bounds set on the Size slot's multiplier, 0.2 to 2.
        /// </summary>
        private const float mc_fMinSizePulseDelay = 0.2f;
        private const float mc_fMaxSizePulseDelay = 2f;
        private const float mc_fBaseSizePulseDelay = 0.2f;
        /// <summary>
        /// Pool size: at most five comets are alive at once, and a trigger that finds all five
        /// alive launches nothing.
        /// </summary>
        private const int mc_nMaxShootingStars = 5;

        private WidgetFloatParameter m_oAreaWidthParam;
        private WidgetFloatParameter m_oAreaHeightParam;

        /// <summary>
        /// Start at -1, which the width and height parameters (minimum 50) never equal, so the
        /// first UpdateArea call always computes the corners.
        /// </summary>
        private float m_fLastAreaWidth = -1f;
        private float m_fLastAreaHeight = -1f;
        private Vector2 m_oLastAreaCenter = new Vector2(-1, -1);
        /// <summary>
        /// Opacity of the edit-mode area outline, kept between 0 and 1 by RenderArea.
        /// </summary>
        private float m_fAreaRenderAlpha;

        /// <summary>
        /// Corners of the spawn rectangle in screen space, already clamped to the GameCore outside
        /// bounds.
        /// </summary>
        private Vector2 m_oAreaUpperLeft;
        private Vector2 m_oAreaUpperRight;
        private Vector2 m_oAreaLowerRight;
        private Vector2 m_oAreaLowerLeft;

        private ControllerSlot m_oSizeSlot;
        private ColorControllerSlot m_oParticleColorSlot1;
        private ParticleSystem m_oParticleSystem;
        public TriggerControllerSlot m_oTriggerSlot;

        private Comet[] m_aoShootingStars = new Comet[mc_nMaxShootingStars];

        /// <summary>
        /// Scale units per second at which the particle scale eases toward its target while the
        /// Size slot is connected.
        /// </summary>
        private const float mc_fScaleResetSpeed = 2.5f;
        /// <summary>
        /// A change in the Size slot's raw value above this triggers a pulse that sets the scale to
        /// twice its target for that frame.
        /// </summary>
        private const float mc_fSizePulseThreshold = 0.0225f;
        private const float mc_fSizePulseAmount = 2f;

        /// <summary>
        /// Scale range read from this widget's particle system at construction; the Size multiplier
        /// is applied to these values.
        /// </summary>
        private float m_fDefaultMinScale = 1f;
        private float m_fDefaultMaxScale = 1f;

        public ShootingStarWidget()
            : base()
        {
            m_oParticleColorSlot1 = new ColorControllerSlot(0.5f, 1f, 2f, 0.05f, 0.5f);
            m_oParticleColorSlot1.m_Name = "Color";
            m_oParticleColorSlot1.ColorValue = Color.White;

            // Each widget works on a Clone of the comet particle system; the WidgetResources
            // original is still read in Update when the Size slot is unconnected.
            m_oParticleSystem = WidgetResources.CometParticleSystem.Clone();
            m_fDefaultMinScale = m_oParticleSystem.Scale.Min;
            m_fDefaultMaxScale = m_oParticleSystem.Scale.Max;

            m_oSizeSlot = new ControllerSlot();
            m_oSizeSlot.m_Name = "Size";
            m_oSizeSlot.m_Multiplier = 1f;
            m_oSizeSlot.m_MinimumMultiplier = mc_fMinSizePulseDelay;
            m_oSizeSlot.m_MaximumMultiplier = mc_fMaxSizePulseDelay;

            // Creates the area parameters and computes the first corners from the current
            // ScreenPosition.
            SetupAreaParams();

            m_oTriggerSlot = new TriggerControllerSlot(0.5f, 1f, 4f, 0.05f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay);
            m_oTriggerSlot.m_Name = "Spawn";
            
            for (int i = 0; i < mc_nMaxShootingStars; i++)
            {
                // Every comet in the pool is built on the same particle system, which this widget
                // updates and draws once for all of them.
                m_aoShootingStars[i] = new Comet(m_oParticleSystem);
            }
        }

        #region Shooting Star Area

        /// <summary>
        /// Width and height are half-extents: the area spans ±Width and ±Height around the widget,
        /// so the defaults of 100 give a 200 by 200 rectangle, with ranges 50–600 and 50–350.
        /// </summary>
        private void SetupAreaParams()
        {
            m_oAreaWidthParam = new WidgetFloatParameter();
            m_oAreaWidthParam.m_Name = "Area Width";
            m_oAreaWidthParam.m_Maximum = 600;
            m_oAreaWidthParam.m_Minimum = 50;
            m_oAreaWidthParam.m_Value = 100;

            m_oAreaHeightParam = new WidgetFloatParameter();
            m_oAreaHeightParam.m_Name = "Area Height";
            m_oAreaHeightParam.m_Maximum = 350;
            m_oAreaHeightParam.m_Minimum = 50;
            m_oAreaHeightParam.m_Value = 100;

            UpdateArea();
        }

        /// <summary>
        /// Recomputes the corners only when width, height or ScreenPosition changed since the last
        /// call, then clamps each corner inside GameCore's outside bounds; e.g. with centre X 100
        /// and width 150 the left edge at -50 is raised to the outside bound's X whenever that
        /// bound is larger.
        /// </summary>
        private void UpdateArea()
        {
            if (m_fLastAreaWidth != m_oAreaWidthParam.m_Value || m_fLastAreaHeight != m_oAreaHeightParam.m_Value
                || m_oLastAreaCenter != ScreenPosition)
            {
                m_fLastAreaWidth = m_oAreaWidthParam.m_Value;
                m_fLastAreaHeight = m_oAreaHeightParam.m_Value;
                m_oLastAreaCenter = ScreenPosition;

                m_oAreaUpperLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaUpperRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaLowerRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);
                m_oAreaLowerLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);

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
        /// X is picked between the top corners and Y between the left corners; clamping moves
        /// paired corners together, so these ranges cover the whole rectangle.
        /// </summary>
        private Vector2 RandomPointInArea()
        {
            return new Vector2(UtilityFunctions.RandBet(m_oAreaUpperLeft.X, m_oAreaUpperRight.X), UtilityFunctions.RandBet(m_oAreaUpperLeft.Y, m_oAreaLowerLeft.Y));
        }

        /// <summary>
        /// Fades the outline in at 3 opacity units per second while the width or height parameter
        /// is selected and out at the same rate otherwise, so a full fade takes about a third of a
        /// second.
        /// </summary>
        private void RenderArea(GameTime gameTime, WidgetParameter selectedParameter)
        {
            if (selectedParameter == m_oAreaHeightParam || selectedParameter == m_oAreaWidthParam)
            {
                if (m_fAreaRenderAlpha < 1.0f)
                {
                    m_fAreaRenderAlpha += 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fAreaRenderAlpha > 1f)
                        m_fAreaRenderAlpha = 1f;
                }
            }
            else
            {
                if (m_fAreaRenderAlpha > 0)
                {
                    m_fAreaRenderAlpha -= 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fAreaRenderAlpha < 0)
                        m_fAreaRenderAlpha = 0;
                }
            }

            if (m_fAreaRenderAlpha > 0)
            {
                Color shadow = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);
                Color line = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);
                // Draws 8-pixel white edges, then 4-pixel black lines over them; edges are
                // extended past their corners by about half their thickness so the corners close.
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(4, 0), m_oAreaUpperRight + new Vector2(4, 0), 8, line);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0, 4), m_oAreaUpperRight - new Vector2(0, 4), 8, line);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(4, 0), m_oAreaLowerLeft, 8, line);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0, 4), m_oAreaLowerLeft + new Vector2(0, 4), 8, line);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(2, 0), m_oAreaUpperRight + new Vector2(2, 0), 4, shadow);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0, 2), m_oAreaUpperRight - new Vector2(0, 2), 4, shadow);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(2, 0), m_oAreaLowerLeft + new Vector2(2, 0), 4, shadow);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0, 2), m_oAreaLowerLeft + new Vector2(0, 2), 4, shadow);
            }
        }

        #endregion // Shooting Star Area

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

        /// <summary>
        /// One descriptor shared by all instances; the class name, ID, version and descriptor
        /// getters above all delegate to it.
        /// </summary>
        public static ShootingStarWidgetClassDesc m_oClassDesc = new ShootingStarWidgetClassDesc();
        /// <summary>
        /// Preset list shared by every ShootingStarWidget and returned by the class descriptor's
        /// GetPresets.
        /// </summary>
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        /// <summary>
        /// The area parameters follow the base parameters; since ApplyPreset restores parameters by
        /// position, changing this order changes which values saved presets assign.
        /// </summary>
        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_oAreaWidthParam);
            paramList.Add(m_oAreaHeightParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            slots.Add(m_oSizeSlot);
            slots.Add(m_oParticleColorSlot1);
            slots.Add(m_oTriggerSlot);
        }

        /// <summary>
        /// Comets have no drawing of their own here; everything is rendered through the shared
        /// particle system.
        /// </summary>
        public override void Draw()
        {
            m_oParticleSystem.Draw(GameCore.mGameTime);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Called every frame so edits to the area parameters and moves of the widget update
            // the spawn rectangle.
            UpdateArea();

            // Update Particles (not using engine for drawing)
            m_oParticleSystem.MaxColor = m_oParticleColorSlot1.ColorValue;
            // The color slot sets the brightest particle color, and the same color with a 0.8
            // multiplier applied becomes the darkest.
            m_oParticleSystem.MinColor = UtilityFunctions.ApplyMultiplierToColor(m_oParticleColorSlot1.ColorValue, 0.8f, false);

            // While the Size slot is connected, each scale bound eases toward default × multiplier
            // at 2.5 per second; e.g. default 1 and multiplier 1.5 gives target 1.5, reached from
            // 1.0 in 0.2 s. When unconnected, the scale is set directly from the WidgetResources
            // system's range times the multiplier.
            if (m_oSizeSlot.m_Connected != null)
            {
                float fMinScale = m_fDefaultMinScale * m_oSizeSlot.m_Multiplier;
                float fMaxScale = m_fDefaultMaxScale * m_oSizeSlot.m_Multiplier;
                if (fMinScale != m_oParticleSystem.Scale.Min || fMaxScale != m_oParticleSystem.Scale.Max)
                {
                    float fNewScaleMin = m_oParticleSystem.Scale.Min;
                    float fNewScaleMax = m_oParticleSystem.Scale.Max;
                    if (fNewScaleMin < fMinScale)
                    {
                        fNewScaleMin += mc_fScaleResetSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (fNewScaleMin > fMinScale)
                            fNewScaleMin = fMinScale;
                    }
                    else if (fNewScaleMin > fMinScale)
                    {
                        fNewScaleMin -= mc_fScaleResetSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (fNewScaleMin < fMinScale)
                            fNewScaleMin = fMinScale;
                    }
                    if (fNewScaleMax < fMaxScale)
                    {
                        fNewScaleMax += mc_fScaleResetSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (fNewScaleMax > fMaxScale)
                            fNewScaleMax = fMaxScale;
                    }
                    else if (fNewScaleMax > fMaxScale)
                    {
                        fNewScaleMax -= mc_fScaleResetSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (fNewScaleMax < fMaxScale)
                            fNewScaleMax = fMaxScale;
                    }
                    m_oParticleSystem.Scale = new FloatRange(fNewScaleMin, fNewScaleMax);
                }
                // Runs after the easing so the pulse wins that frame; with default 1 and
                // multiplier 1 the scale jumps to 2 and then eases back to 1 over about 0.4 s.
                if (m_oSizeSlot.GetRawValueDifference() > mc_fSizePulseThreshold)
                {
                    m_oParticleSystem.Scale = new FloatRange(m_fDefaultMinScale * m_oSizeSlot.m_Multiplier * mc_fSizePulseAmount, 
                        m_fDefaultMaxScale * m_oSizeSlot.m_Multiplier * mc_fSizePulseAmount);
                }
            }
            else
                m_oParticleSystem.Scale = new FloatRange(WidgetResources.CometParticleSystem.Scale.Min * m_oSizeSlot.m_Multiplier,
                    WidgetResources.CometParticleSystem.Scale.Max * m_oSizeSlot.m_Multiplier);

            // Each trigger is reset and launches at most one comet, the first idle one in the
            // pool, at a random point in the area.
            if (m_oTriggerSlot.TriggerNow)
            {
                m_oTriggerSlot.ResetTrigger();
                for (int i = 0; i < m_aoShootingStars.Length; i++)
                {
                    if (!m_aoShootingStars[i].bIsAlive)
                    {
                        m_aoShootingStars[i].Launch(RandomPointInArea());
                        break;
                    }
                }
            }

            // Only live comets are updated, and the particle system is updated after them.
            for (int i = 0; i < m_aoShootingStars.Length; i++)
            {
                if (m_aoShootingStars[i].bIsAlive)
                {
                    m_aoShootingStars[i].Update(gameTime);
                }
            }
            m_oParticleSystem.Update(gameTime);
        }

        public override WidgetRenderMode RenderMode
        {
            get
            {
                return WidgetRenderMode.Custom;
            }
        }

        /// <summary>
        /// Draws the base edit-mode visuals first, then the area outline on top.
        /// </summary>
        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);
            RenderArea(gameTime, selectedParameter);
        }
    }
}
