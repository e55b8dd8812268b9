/*
 * Abstract base for editor widgets that stand for placed objects: it adds a base scale parameter
 * and controller slots for scale, rotation, X position and Y position to the base widget. The
 * render properties combine the stored values with live controller input. Scale multiplies the
 * base value by a factor taken from the scale slot. Rotation is either the rotation slot's fixed
 * multiplier or, while a controller is connected to that slot, an offset that Update keeps turning
 * each frame. In edit mode, Shift or Ctrl with numpad 4/6 adjust scale or rotation, and other
 * input goes to the base widget.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.Sensor;
using LorlaRix;
using Microsoft.Xna.Framework.Input;

namespace Gravity.Editing.Widgets
{
    public abstract class IObjectWidget : IWidget
    {
        public enum IObjectWidgetParam
        {
            Scale,
            Rotation,
        }

        #region Parameters

        public WidgetFloatParameter m_ScaleParam;
        public ControllerSlot m_ScaleSlot;
        /// <summary>
        /// The slot's m_Multiplier also serves as the fixed rotation angle in radians, used when no
        /// controller is connected; the Rotation property reads and writes it.
        /// </summary>
        private ControllerSlot m_oRotationSlot;
        public ControllerSlot m_PosXSlot, m_PosYSlot;

        public float Scale
        {
            get { return m_ScaleParam.Value; }
            set { m_ScaleParam.Value = value; }
        }

        public float Rotation
        {
            get { return m_oRotationSlot.m_Multiplier; }
            set { m_oRotationSlot.m_Multiplier = value; }
        }

        /// <summary>
        /// Rotation angle built up in Update while a controller drives the rotation slot, kept
        /// within -π..π by WrapAngle.
        /// </summary>
        protected float m_fControllerRotationOffset = 0.0f;

        #region Render Parameters

        public Vector2 RenderPosition
        {
            get { return this.ScreenPosition; }
        }

        public float RenderScale
        {
            get
            {
                float fScale = m_ScaleParam.m_Value;

                float fScaleControllerInput = m_ScaleSlot.GetControllerValue();
                float fScaleControllerMultiplier = 1.0f;
                // Positive input grows the scale faster than negative input shrinks it: 0.5 gives
                // 1 + 1.5 = 2.5 times the base, and -0.5 gives 1 - 0.375 = 0.625 times. An input
                // of -1 gives 0.25, so the factor stays positive for inputs at or above -1.
                if (fScaleControllerInput >= 0.0f)
                {
                    fScaleControllerMultiplier = 1.0f + fScaleControllerInput * 3.0f;
                }
                else
                {
                    fScaleControllerMultiplier = 1.0f + fScaleControllerInput * 0.75f;
                }
                fScale *= fScaleControllerMultiplier;

                return fScale;
            }
        }

        public float RenderRotation
        {
            get
            {
                float fRotation = 0.0f;
                // While a controller is connected, the fixed multiplier is ignored and the
                // accumulated offset is used instead.
                if (m_oRotationSlot.m_Connected != null)
                {
                    fRotation = m_fControllerRotationOffset;
                }
                else
                {
                    fRotation = m_oRotationSlot.m_Multiplier;
                }
                return fRotation;
            }
        }

        #endregion
        #endregion

        public IObjectWidget()
        {
            m_ScaleParam = new WidgetFloatParameter();
            // UpdateEditingInput clamps the keyboard-edited scale to these limits.
            m_ScaleParam.Minimum = 0.5f;
            m_ScaleParam.Maximum = 40.0f;
            m_ScaleParam.Value = 1.0f;
            m_ScaleParam.m_Name = "Base Scale";

            m_ScaleSlot = new ControllerSlot();
            m_ScaleSlot.m_Name = "Scale";
            m_ScaleSlot.m_MinimumMultiplier = -1.0f;
            m_ScaleSlot.m_MaximumMultiplier = 1.0f;

            m_oRotationSlot = new ControllerSlot();
            m_oRotationSlot.m_Name = "Rotation";
            // The range matches the -π..π interval that WrapAngle keeps Rotation in during
            // editing.
            m_oRotationSlot.m_MinimumMultiplier = -MathHelper.Pi;
            m_oRotationSlot.m_MaximumMultiplier = MathHelper.Pi;
            m_oRotationSlot.m_Multiplier = 0.0f;

            m_PosXSlot = new ControllerSlot();
            m_PosXSlot.m_Name = "X Pos";
            m_PosYSlot = new ControllerSlot();
            m_PosYSlot.m_Name = "Y Pos";

            m_Group = WidgetSuperType.Object;
        }

        public override void
        RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);
        }

        public override void UpdateEditingInput(GameTime gameTime, bool bLeftStickMove)
        {
            // Shift is checked before Ctrl, so holding both edits scale only.
            bool bModFlag1 = SensorXNAKeyboard.IsShiftDown;
            bool bModFlag2 = SensorXNAKeyboard.IsControlDown;

            bool bLeft = SensorXNAKeyboard.IsKeyDown(Keys.NumPad4);
            bool bRight = SensorXNAKeyboard.IsKeyDown(Keys.NumPad6);
            bool bUp = SensorXNAKeyboard.IsKeyDown(Keys.NumPad8);
            bool bDown = SensorXNAKeyboard.IsKeyDown(Keys.NumPad2);

            if (bModFlag1)
            {
                // nStep is -1, 0 or +1, and holding both keys cancels out. The rate is one unit
                // per 500 ms, so a 16 ms frame with numpad 6 held adds 0.032 to the scale.
                int nStep = ((bLeft) ? -1 : 0) + ((bRight) ? 1 : 0);
                float fIncr = (((float)gameTime.ElapsedGameTime.Milliseconds) * nStep) / 500.0f;
                Scale += fIncr;

                if (Scale < m_ScaleParam.Minimum)
                    Scale = m_ScaleParam.Minimum;

                if (Scale > m_ScaleParam.Maximum)
                    Scale = m_ScaleParam.Maximum;
            }
            else if (bModFlag2)
            {
                int nStep = ((bLeft) ? -1 : 0) + ((bRight) ? 1 : 0);
                // Rotation changes at the same rate, about 2 radians per second, and is then
                // wrapped back into -π..π.
                float fRadianStep = (((float)gameTime.ElapsedGameTime.Milliseconds) * nStep) / 500.0f;
                Rotation += fRadianStep;
                Rotation = MathHelper.WrapAngle(Rotation);
            }
            else
            {
                base.UpdateEditingInput(gameTime, bLeftStickMove);
            }
        }

        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_ScaleParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            slots.Add(m_ScaleSlot);
            slots.Add(m_oRotationSlot);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (m_oRotationSlot.m_Connected != null)
            {
                // The offset turns at 2 radians per second per unit of controller value, timed by
                // GameCore.mGameTime rather than the gameTime argument.
                m_fControllerRotationOffset += m_oRotationSlot.GetControllerValue() * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * 2.0f;
                m_fControllerRotationOffset = MathHelper.WrapAngle(m_fControllerRotationOffset);
            }
        }
    }
}
