/*
 * Launches bursts of firework particles from random points inside a rectangle centered on the
 * widget's screen position, and defines the class descriptor that names, lists and creates the
 * widget. The constructor builds the editable parameters and controller slots and clones a shared
 * particle template. The editor collects those parameters and slots through
 * PopulateCreationParameterSet and PopulateControllerSlots. Each Update refreshes the cached
 * rectangle and copies the slot colors and the size into the particle system. When the trigger
 * fires, Update emits one burst at a random point in the rectangle. In edit mode the rectangle's
 * outline fades in while either area parameter is selected.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Sensor;

namespace Gravity.Editing.Widgets.Fireworks
{
    public class SpreadWidget : IWidget
    {
        #region Vars

        /// <summary>
        /// One descriptor shared by every instance; the GetWidgetClass* overrides below only
        /// forward to it.
        /// </summary>
        public static SpreadWidgetClassDesc m_oClassDesc = new SpreadWidgetClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        WidgetFloatParameter m_oAreaWidthParam;
        WidgetFloatParameter m_oAreaHeightParam;
        /// <summary>
        /// Cache of the values used for the last corner computation. Starting at -1, below the 50
        /// minimum of both area parameters, forces the first UpdateArea call to compute the
        /// corners.
        /// </summary>
        float m_fLastAreaWidth = -1;
        float m_fLastAreaHeight = -1;
        /// <summary>
        /// Opacity of the edit-mode outline, kept within 0..1 by RenderArea.
        /// </summary>
        float m_fAreaRenderAlpha = 0.0f;
        Vector2 m_oLastAreaCenter = new Vector2(-1, -1);
        /// <summary>
        /// Screen-space corners of the spawn rectangle after clamping to the window bounds;
        /// RandomPointInArea and RenderArea both read them.
        /// </summary>
        Vector2 m_oAreaUpperLeft;
        Vector2 m_oAreaUpperRight;
        Vector2 m_oAreaLowerRight;
        Vector2 m_oAreaLowerLeft;

        WidgetFloatParameter m_oParticleSizeParam;
        WidgetFloatParameter m_oSpreadParam;
        ColorControllerSlot m_oParticleColorSlot1;
        ColorControllerSlot m_oParticleColorSlot2;
        ColorControllerSlot m_oParticleColorSlot3;

        ParticleSystem m_oParticleSystem;

        #region Slot Defines

        /// <summary>
        /// Spawn delays in seconds, handed to the trigger slot as its minimum, base and maximum.
        /// </summary>
        const float mc_fMinSpawnDelay = 0.35f;
        const float mc_fMaxSpawnDelay = 2.00f;
        const float mc_fBaseSpawnDelay = 0.7f;
        public TriggerControllerSlot m_oTriggerSlot;

        #endregion

        #endregion

        #region Area Functions

        /// <summary>
        /// Creates both area parameters and computes the initial corners; this must run before
        /// UpdateArea or RandomPointInArea, which both read these parameters.
        /// </summary>
        void SetupAreaParams()
        {
            #region Area Controls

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

            #endregion

            UpdateArea();
        }

        /// <summary>
        /// Rebuilds the corners only when width, height or ScreenPosition differ from the cached
        /// values. Width and height act as half-extents: with the default 100 and a center at (400,
        /// 300), the rectangle spans (300, 200) to (500, 400).
        /// </summary>
        void UpdateArea()
        {
            #region Area Controls

            if ((m_fLastAreaWidth != m_oAreaWidthParam.m_Value) ||
                (m_fLastAreaHeight != m_oAreaHeightParam.m_Value) ||
                (m_oLastAreaCenter != ScreenPosition))
            {
                m_fLastAreaWidth = m_oAreaWidthParam.m_Value;
                m_fLastAreaHeight = m_oAreaHeightParam.m_Value;
                m_oLastAreaCenter = ScreenPosition;

                m_oAreaUpperLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaUpperRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
                m_oAreaLowerRight = ScreenPosition + new Vector2(m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);
                m_oAreaLowerLeft = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);

                // Clamp them to the window resolution.
                if (m_oAreaUpperLeft.X < GameCore.ms_oOutsideUpperLeft.X)
                    m_oAreaUpperLeft.X = GameCore.ms_oOutsideUpperLeft.X;
                // Each corner is clamped on its own axis, so a rectangle that overhangs the window
                // is cut at the edge rather than moved; e.g. center X 60 with half-width 100 gives
                // a left edge of -40, which is raised to the window's left bound.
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

            #endregion
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Takes X from the upper edge's span and Y from the left edge's span of the clamped
        /// corners, so the bounds passed to RandBet are those of the visible part of the rectangle.
        /// </summary>
        Vector2 RandomPointInArea()
        {
            return new Vector2(UtilityFunctions.RandBet(m_oAreaUpperLeft.X, m_oAreaUpperRight.X), UtilityFunctions.RandBet(m_oAreaUpperLeft.Y, m_oAreaLowerLeft.Y));
        }

        #endregion

        #region Render

        /// <summary>
        /// Opacity rises by 3 per second while the width or height parameter is selected and falls
        /// at the same rate otherwise, so a full fade takes about a third of a second; nothing is
        /// drawn at zero.
        /// </summary>
        void RenderArea(GameTime gameTime, WidgetParameter selectedParameter)
        {
            #region Corner Brackets

            if (selectedParameter == m_oAreaHeightParam ||
                selectedParameter == m_oAreaWidthParam)
            {
                if (m_fAreaRenderAlpha < 1.0f)
                {
                    m_fAreaRenderAlpha += 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fAreaRenderAlpha > 1.0f)
                        m_fAreaRenderAlpha = 1.0f;
                }
            }
            else if (m_fAreaRenderAlpha > 0.0f)
            {
                m_fAreaRenderAlpha -= 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (m_fAreaRenderAlpha < 0.0f)
                    m_fAreaRenderAlpha = 0.0f;
            }

            if (m_fAreaRenderAlpha > 0.0f)
            {
                Color oFarAreaBorderColor = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);
                Color oAreaBorderColor = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);

                // The wide white edges are lengthened by 4 units at their ends so that neighboring
                // edges overlap and close the corners.
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(4, 0), m_oAreaUpperRight + new Vector2(4, 0), 8.0f, oAreaBorderColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0, 4), m_oAreaUpperRight - new Vector2(0, 4), 8.0f, oAreaBorderColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(4, 0), m_oAreaLowerLeft, 8.0f, oAreaBorderColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0, 4), m_oAreaLowerLeft + new Vector2(0, 4), 8.0f, oAreaBorderColor);

                // Narrower black lines are drawn afterwards along the same edges, lengthened by 2
                // units, giving a black core inside a white border.
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(2, 0), m_oAreaUpperRight + new Vector2(2, 0), 4.0f, oFarAreaBorderColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0, 2), m_oAreaUpperRight - new Vector2(0, 2), 4.0f, oFarAreaBorderColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(2, 0), m_oAreaLowerLeft + new Vector2(2, 0), 4.0f, oFarAreaBorderColor);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0, 2), m_oAreaLowerLeft + new Vector2(0, 2), 4.0f, oFarAreaBorderColor);
            }
            #endregion
        }

        /// <summary>
        /// Uses the global GameCore.mGameTime, since Draw takes no time argument.
        /// </summary>
        public override void Draw()
        {
            m_oParticleSystem.Draw(GameCore.mGameTime);
        }

        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);

            RenderArea(gameTime, selectedParameter);
        }

        #endregion

        public SpreadWidget() : base()
        {
            // Area
            SetupAreaParams();

            #region Particle Controls

            // Multiplies the template's particle scale range in Update.
            m_oParticleSizeParam = new WidgetFloatParameter();
            m_oParticleSizeParam.m_Name = "Size";
            m_oParticleSizeParam.m_Minimum = 0.4f;
            m_oParticleSizeParam.m_Maximum = 2.0f;
            m_oParticleSizeParam.m_Value = 1.0f;

            // Radians on each side of the burst's central direction; the default 0.75 gives a cone
            // about 1.5 radians wide.
            m_oSpreadParam = new WidgetFloatParameter();
            m_oSpreadParam.m_Name = "Spread";
            m_oSpreadParam.m_Minimum = 0.2f;
            m_oSpreadParam.m_Maximum = 1.0f;
            m_oSpreadParam.m_Value = 0.75f;

            // The three color slots feed different points of the particle system's color curve in
            // Update.
            m_oParticleColorSlot1 = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);
            m_oParticleColorSlot1.m_Name = "Color 1";
            m_oParticleColorSlot1.ColorValue = Color.Green;

            m_oParticleColorSlot2 = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);
            m_oParticleColorSlot2.m_Name = "Color 2";
            m_oParticleColorSlot2.ColorValue = Color.Orange;

            m_oParticleColorSlot3 = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);
            m_oParticleColorSlot3.m_Name = "Color 3";
            m_oParticleColorSlot3.ColorValue = Color.BlueViolet;

            // Each widget updates and draws this Clone, but Update still reads the template's
            // scale as the base for the size multiplier.
            m_oParticleSystem = WidgetResources.FWSpreadParticleSystem.Clone();
            #endregion
            #region Slot Configuration

            // The last three arguments are the spawn-delay constants above; Update polls
            // TriggerNow and resets it after each burst.
            m_oTriggerSlot = new TriggerControllerSlot(0.5f, 1.0f, 4.0f, 0.05f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay);
            m_oTriggerSlot.m_Name = "Explosions";

            #endregion
        }

        #region IWidget Members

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
        /// Appends this widget's four parameters after the base class's, in the order size, spread,
        /// width, height.
        /// </summary>
        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);

            paramList.Add(m_oParticleSizeParam);
            paramList.Add(m_oSpreadParam);

            paramList.Add(m_oAreaWidthParam);
            paramList.Add(m_oAreaHeightParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);

            slots.Add(m_oParticleColorSlot1);
            slots.Add(m_oParticleColorSlot2);
            slots.Add(m_oParticleColorSlot3);
            slots.Add(m_oTriggerSlot);
        }

        /// <summary>
        /// UpdateArea runs first, so a moved widget emits from its new rectangle in the same frame.
        /// Color 1 sets MaxColor and curve entries 1 and 2, color 2 sets entry 3 and color 3 sets
        /// entry 4; the curve must hold at least five values.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateArea();

            m_oParticleSystem.MaxColor = m_oParticleColorSlot1.ColorValue;
            m_oParticleSystem.ColorCurve.Values[1] = m_oParticleColorSlot1.ColorValue;
            m_oParticleSystem.ColorCurve.Values[2] = m_oParticleColorSlot1.ColorValue;

            m_oParticleSystem.ColorCurve.Values[3] = m_oParticleColorSlot2.ColorValue;

            m_oParticleSystem.ColorCurve.Values[4] = m_oParticleColorSlot3.ColorValue;

            // Scale is rebuilt from the template's range each frame, not from the current range,
            // so the size multiplier applies once; a size of 2 doubles both ends of the template
            // range.
            m_oParticleSystem.Scale = new FloatRange(WidgetResources.FWSpreadParticleSystem.Scale.Min * m_oParticleSizeParam.m_Value,
                                                     WidgetResources.FWSpreadParticleSystem.Scale.Max * m_oParticleSizeParam.m_Value);

            if (m_oTriggerSlot.TriggerNow)
            {
                // The cone is centered on -PiOver2; with spread 0.75 it covers about -2.32 to
                // -0.82 radians. The trigger is reset before the burst is added, so one trigger
                // yields one burst.
                m_oParticleSystem.AngularSpread = new FloatRange(-MathHelper.PiOver2 - m_oSpreadParam.m_Value, -MathHelper.PiOver2 + m_oSpreadParam.m_Value);
                m_oTriggerSlot.ResetTrigger();
                m_oParticleSystem.AddParticles(RandomPointInArea());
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

        #endregion
    }

    /// <summary>
    /// Descriptor the editor uses to list, describe and create Spread widgets; Create returns a new
    /// SpreadWidget with default parameters.
    /// </summary>
    public class SpreadWidgetClassDesc : IWidgetClassDesc
    {
        public override string GetClassName()
        {
            return "Spread Explosion";
        }

        public override string Description
        {
            get
            {
                return "A fireworks explosion that creates many sparks in a shaped like a Spread tree.";
            }
        }

        public override IWidget Create()
        {
            return new SpreadWidget();
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_SpreadExp;
        }

        /// <summary>
        /// SpreadWidget reports this ID of 28 and the version of 4 below through its own
        /// GetWidgetClassID and GetWidgetClassVersion.
        /// </summary>
        public override int GetClassID()
        {
            return 28;
        }

        public override int GetClassVersion()
        {
            return 4;
        }

        public override WidgetCategory Category
        {
            get
            {
                return WidgetCategory.Fireworks;
            }
        }

        public override bool HasPresets()
        {
            return true;
        }

        /// <summary>
        /// Returns the static list shared by every SpreadWidget.
        /// </summary>
        public override WidgetPresetList GetPresets()
        {
            return SpreadWidget.m_oPresetList;
        }
    }
}
