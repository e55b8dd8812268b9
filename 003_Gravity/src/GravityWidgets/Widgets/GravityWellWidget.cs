/*
 * Defines an editor widget that places a gravity well. The widget owns a GravitySource, which sits
 * in the shared GravitySource.Sources list while the widget is active, and a GravityWellSun sprite
 * that draws the well. On each Update the widget first updates the sun, which copies the widget's
 * render position, scale and slot color. It then pushes its screen position and the current
 * strength, boost and radius values into the gravity source. GravityWellClassDesc is the factory
 * and metadata object the editor uses to create the widget and list its presets. In edit mode the
 * widget fades in circles showing the source's outer and inner distances while either radius
 * parameter is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;

namespace Gravity.Editing.Widgets
{
    /// <summary>
    /// Sprite that draws a gravity well as 15 translucent copies of one texture, each with its own
    /// random spin and size offset, following the position, scale and color of its parent widget.
    /// </summary>
    public class GravityWellSun : GameObject
    {
        const int mc_nNumClones = 15;
        const float mc_fMinCloneRotationSpeed = -(float)Math.PI / 4.0f;
        const float mc_fMaxCloneRotationSpeed = (float)Math.PI / 4.0f;
        const float mc_fMinCloneScaleOffset = 0.85f;
        const float mc_fMaxCloneScaleOffset = 1.15f;

        public GravityWellWidget m_oParent;
        /// <summary>
        /// Per-copy state indexed 0 to 14; the constructor fills all three arrays once, and
        /// afterwards only the rotations change.
        /// </summary>
        float[] m_afCloneRotation = new float[mc_nNumClones];
        float[] m_afCloneRotationSpeed = new float[mc_nNumClones];
        float[] m_afCloneScaleOffset = new float[mc_nNumClones];
        public float m_fGravityPull = 1.0f;

        public GravityWellSun(GravityWellWidget oParent)
        {
            m_oParent = oParent;
            mPosition = new Vector3(0.0f, 0.0f, 0.0f);
            SpriteTexture = GameCore.mContent.Load<Texture2D>("Textures\\GravityWell");
            // Rotation starts anywhere in -π..π and spins at up to π/4 rad/s in either direction,
            // a quarter-turn every two seconds at most; each copy draws its own values from the
            // same ranges below.
            mRotation.Y = UtilityFunctions.GenerateRandomBetween(-(float)Math.PI, (float)Math.PI);
            mRotationalVelocity.Y = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);
            for (int i = 0; i < mc_nNumClones; i++)
            {
                m_afCloneRotation[i] = UtilityFunctions.GenerateRandomBetween(-(float)Math.PI, (float)Math.PI);
                m_afCloneRotationSpeed[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);
                // A scale offset of 0.85 to 1.15 lets copies differ by up to about 15% from the
                // base size, so their edges do not line up.
                m_afCloneScaleOffset[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneScaleOffset, mc_fMaxCloneScaleOffset);
            }
        }
        public override void Update(GameTime gameTime)
        {
            // Without a parent the sun keeps its last position, scale and color, so it can still
            // be updated on its own.
            if (m_oParent != null)
            {
                mPosition = UtilityFunctions.Vec2ToVec3(m_oParent.RenderPosition);
                ObjectScale = m_oParent.Scale;
            }

            base.Update(gameTime);

            if (m_oParent != null)
            {
                // Color is read from the parent's color slot after base.Update on every frame, so
                // a controller bound to that slot recolors the sun live.
                mColor = m_oParent.m_oColorSlot.ColorValue.ToVector3();
            }

            for (int i = 0; i < mc_nNumClones; i++)
            {
                // Rotation advances by speed times elapsed seconds, so spin does not depend on
                // frame rate: at π/4 rad/s and a 1/60 s frame each copy turns about 0.013 rad.
                m_afCloneRotation[i] += m_afCloneRotationSpeed[i] * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        public override void Draw()
        {
            Vector2 vecScreenLocation = NonScaledScreenLocation;            

            // Only the copies are drawn, each at 20% alpha so overlaps build brightness; scale is
            // halved, e.g. ObjectScale 2 with offset 1.1 draws at 1.1.
            for (int i = 0; i < mc_nNumClones; i++) 
            {
                GameCore.mSpriteBatch.Draw(SpriteTexture, vecScreenLocation, SpriteSourceRectangle,
                                                  new Color(new Color(mColor.Value), 0.2f), m_afCloneRotation[i],
                                                  SpriteOrigin, ObjectScale * m_afCloneScaleOffset[i] * 0.5f,
                                                  SpriteEffects, 0.0f);
            }
        }
    }

    public class GravityWellWidget : IObjectWidget
    {
        /// <summary>
        /// Static, so every instance reports the same class name, ID and version, and the class
        /// description hands out one shared preset list.
        /// </summary>
        public static GravityWellClassDesc m_oClassDesc = new GravityWellClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        public GravityWellSun       m_oSun;
        public GravitySource        m_oGravitySource;
        public ColorControllerSlot  m_oColorSlot;
        public ControllerSlot       m_oStrengthParam;
        public ControllerSlot       m_oBoostParam;
        public ControllerSlot       m_oRadiusParam;

        public WidgetFloatParameter m_oInnerRadiusParam;

        /// <summary>
        /// Opacity of the radius circles drawn in edit mode, kept between 0 and 1 by
        /// RenderEditMode.
        /// </summary>
        private float m_fAreaRenderAlpha = 0.0f;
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
        public GravityWellWidget()
        {
            // The color slot exists before the sun is built because the sun reads m_oColorSlot
            // through its parent reference on every Update.
            m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);
            m_oSun = new GravityWellSun(this);

            m_ScaleParam.m_Maximum = 5.0f;
            m_ScaleParam.m_Name = "Size";

            // Gravity Well strength params.
            m_oStrengthParam = new ControllerSlot();
            // Defaults sit inside their ranges: strength 40 of 0 to 75, boost 7 of -12 to 12,
            // radius 200 of 50 to 700, and core 10 of 2 to 50.
            m_oStrengthParam.m_Name = "Strength";
            m_oStrengthParam.m_MinimumMultiplier = 0.0f;
            m_oStrengthParam.m_MaximumMultiplier = 75.0f;
            m_oStrengthParam.m_Multiplier = 40.0f;

            // Boost speed.
            m_oBoostParam = new ControllerSlot();
            m_oBoostParam.m_Name = "Boost";
            m_oBoostParam.m_MinimumMultiplier = -12.0f;
            m_oBoostParam.m_MaximumMultiplier = 12.0f;
            m_oBoostParam.m_Multiplier = 7.0f;

            m_oRadiusParam = new ControllerSlot();
            m_oRadiusParam.m_Name = "Radius";
            m_oRadiusParam.m_MinimumMultiplier = 50.0f;
            m_oRadiusParam.m_MaximumMultiplier = 700.0f;
            m_oRadiusParam.m_Multiplier = 200.0f;

            m_oInnerRadiusParam = new WidgetFloatParameter();
            m_oInnerRadiusParam.m_Name = "Core";
            m_oInnerRadiusParam.m_Minimum = 2.0f;
            m_oInnerRadiusParam.m_Maximum = 50.0f;
            m_oInnerRadiusParam.m_Value = 10.0f;

            // The source starts from the default values, but Update overwrites its position, pull,
            // boost and both distances every frame. The category tag lets gravity queries filter
            // by kind; comets, for instance, ask only for gravity-well sources.
            m_oGravitySource = new GravitySource(ScreenPosition, m_oStrengthParam.m_Multiplier, m_oBoostParam.m_Multiplier,
                                                 m_oInnerRadiusParam.m_Value, m_oRadiusParam.m_Multiplier, true);
            m_oGravitySource.GravityCategory = Globals.GravCat_GravityWell;
        }

        public override void Draw()
        {
            m_oSun.Draw();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            m_oSun.Update(gameTime);

            // The source follows the widget's current screen position, so moving the widget moves
            // the pull.
            m_oGravitySource.Position = ScreenPosition;

            // With no controller connected the direction stays 1 and the pull is just the
            // multiplier. A connected controller's raw value scales the pull, and any raw value
            // above 0.5 flips it to a push: with multiplier 40, raw 0.4 gives 16 and raw 0.8 gives
            // -32.
            float fStrengthControllerDirection = 1.0f; // Multiplier.
            if (m_oStrengthParam.m_Connected != null)
            {
                float fControllerValue = m_oStrengthParam.GetRawValue();
                if (fControllerValue > 0.5f)
                    fStrengthControllerDirection = -1.0f * fControllerValue;
                else
                    fStrengthControllerDirection = 1.0f * fControllerValue;
            }
            m_oGravitySource.GravityPull = m_oStrengthParam.m_Multiplier * fStrengthControllerDirection;


            // Boost uses the same mapping as strength: with multiplier 7, raw 0.3 gives 2.1 and
            // raw 0.9 gives -6.3.
            float fBoostControllerDirection = 1.0f;
            if (m_oBoostParam.m_Connected != null)
            {
                float fControllerValue = m_oBoostParam.GetRawValue();
                if (fControllerValue > 0.5f)
                    fBoostControllerDirection = -1.0f * fControllerValue;
                else
                    fBoostControllerDirection = fControllerValue;
            }
            m_oGravitySource.Boost = m_oBoostParam.m_Multiplier * fBoostControllerDirection;

            // A connected radius controller supplies the outer distance through GetControllerValue
            // rather than the raw value.
            if (m_oRadiusParam.m_Connected != null)
            {
                m_oGravitySource.MaxBoostDist = m_oRadiusParam.GetControllerValue();
            }
            else
            {
                m_oGravitySource.MaxBoostDist = m_oRadiusParam.m_Multiplier;
            }
            m_oGravitySource.MinBoostDist = m_oInnerRadiusParam.m_Value;
            // Keeps the outer distance at least as large as the core, e.g. a controller radius of
            // 30 with a core of 40 sets both to 40.
            if (m_oGravitySource.MaxBoostDist < m_oGravitySource.MinBoostDist)
                m_oGravitySource.MaxBoostDist = m_oGravitySource.MinBoostDist;
        }


        public override IWidgetClassDesc GetWidgetClassDesc()
        {
            return m_oClassDesc;
        }

        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            // Only the core radius is a creation parameter; strength, boost, radius and color are
            // exposed as controller slots below.
            paramList.Add(m_oInnerRadiusParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            slots.Add(m_oRadiusParam);
            slots.Add(m_oStrengthParam);
            slots.Add(m_oBoostParam);
            slots.Add(m_oColorSlot);
        }

        public override void Activate()
        {
            // The contains check stops repeated activation from adding the same source twice to
            // the shared static list.
            if (GravitySource.Sources.Contains(m_oGravitySource) == false)
                GravitySource.Sources.Add(m_oGravitySource);

            base.Activate();
        }

        public override void Deactivate()
        {
            // Removing the source stops it from acting on anything while the widget is inactive.
            GravitySource.Sources.Remove(m_oGravitySource);
            base.Deactivate();
        }

        public override WidgetRenderMode RenderMode
        {
            get { return WidgetRenderMode.Instant; }
        }

        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);

            // Selecting either radius fades the circles in at 3 per second, reaching full opacity
            // in about a third of a second. Selecting anything else fades them out at the same
            // rate, clamped at 0.
            if (selectedParameter == m_oRadiusParam || selectedParameter == m_oInnerRadiusParam)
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

            if (m_fAreaRenderAlpha > 0)
            {
                Color oFillColor = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);
                Color oStrokeColor = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);

                // Each circle is drawn white with argument 8 and then black with argument 4, using
                // the source's current distances, so the display shows the values Update clamped.
                UtilityFunctions.Draw2dCircleWithQuads(Globals.mWhiteTexture, ScreenPosition, m_oGravitySource.MaxBoostDist, 8,
                                                            oFillColor);
                UtilityFunctions.Draw2dCircleWithQuads(Globals.mWhiteTexture, ScreenPosition, m_oGravitySource.MinBoostDist, 8,
                                                            oFillColor);

                UtilityFunctions.Draw2dCircleWithQuads(Globals.mWhiteTexture, ScreenPosition, m_oGravitySource.MaxBoostDist, 4,
                                                            oStrokeColor);
                UtilityFunctions.Draw2dCircleWithQuads(Globals.mWhiteTexture, ScreenPosition, m_oGravitySource.MinBoostDist, 4,
                                                            oStrokeColor);
            }
        }

    }


    /// <summary>
    /// Factory and metadata for the widget; GravityWellWidget reports class ID 2 and version 3
    /// through this object.
    /// </summary>
    public class GravityWellClassDesc : IWidgetClassDesc
    {
        public override String GetClassName()
        {
            return "Gravity Well";
        }
        public override IWidget Create()
        {
            return new GravityWellWidget();
        }
        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_GravityWell;
        }
        public override int GetClassID()
        {
            return 2;
        }
        public override int GetClassVersion()
        {
            return 3;
        }
        public override WidgetCategory Category
        {
            get { return WidgetCategory.Themed; }
        }
        public override bool HasPresets()
        {
            return true;
        }
        /// <summary>
        /// Returns the static list held by GravityWellWidget, so all instances share the presets.
        /// </summary>
        public override WidgetPresetList GetPresets()
        {
            return GravityWellWidget.m_oPresetList;
        }
        public override string Description
        {
            get { return "This Widget will pull other objects and particles into it."; }
        }
    }
}
