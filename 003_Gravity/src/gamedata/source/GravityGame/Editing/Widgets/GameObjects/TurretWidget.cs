/*
 * Runs an editor widget that draws a turret sprite, sweeps it back and forth around a base angle
 * and fires a projectile each time its trigger slot says so. The constructor builds three editor
 * parameters (base scale, base rotation, turn range) and four controller slots (turn speed, scale,
 * shoot trigger, color). Each Update rebuilds the turret's angle, scale, color and position from
 * those values before the turret's own update runs. RenderEditMode fades in two guide lines
 * marking the sweep limits while the range or rotation parameter is selected.
 * TurretWidgetClassDesc is the factory and metadata object that the editor reaches through the
 * static descriptor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using Gravity.Game_Objects;

namespace Gravity.Editing.Widgets.GameObjects
{
    public class TurretWidget : IWidget
    {
        /// <summary>
        /// One descriptor and one preset list are shared by every turret instance, so presets
        /// loaded into m_oPresetList are seen by all of them and by
        /// TurretWidgetClassDesc.GetPresets.
        /// </summary>
        public static TurretWidgetClassDesc m_oClassDesc = new TurretWidgetClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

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
            get { return WidgetRenderMode.Instant; }
        }
        
        /// <summary>
        /// Adds the base class's parameters first, then base scale, base rotation and turn range.
        /// </summary>
        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);

            paramList.Add(m_oScaleParam);
            paramList.Add(m_oBaseRotationParam);
            paramList.Add(m_oRangeParam);
        }

        /// <summary>
        /// Adds the base class's slots first, then turn speed, scale, shoot trigger and color.
        /// </summary>
        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);

            slots.Add(m_oRotationSlot);
            slots.Add(m_oScaleSlot);
            slots.Add(m_oTriggerSlot);
            slots.Add(m_oColorSlot);
        }

        WidgetFloatParameter m_oBaseRotationParam;
        WidgetFloatParameter m_oRangeParam;
        WidgetFloatParameter m_oScaleParam;

        ControllerSlot m_oRotationSlot;
        ColorControllerSlot m_oColorSlot;
        ControllerSlot m_oScaleSlot;
        TriggerControllerSlot m_oTriggerSlot;

        GameObject m_oTurret;

        /// <summary>
        /// m_fCurrentRotation is the final angle given to the sprite; m_fCurrentRotationOffset is
        /// the sweep position relative to the base rotation, kept between minus and plus the turn
        /// range; m_fRotationDirection is 1 or -1 and flips at each limit.
        /// </summary>
        float m_fCurrentRotation;
        float m_fCurrentRotationOffset;
        float m_fRotationDirection = 1;

        /// <summary>
        /// Opacity of the edit-mode sweep guides, kept between 0 and 1.
        /// </summary>
        float m_fAreaRenderAlpha;

        public TurretWidget()
        {
            m_oScaleParam = new WidgetFloatParameter();
            m_oScaleParam.m_Name = "Base Scale";
            m_oScaleParam.m_Maximum = 1.25f;
            m_oScaleParam.m_Minimum = 0.5f;
            m_oScaleParam.m_Value = 1;

            m_oScaleSlot = new ControllerSlot();
            m_oScaleSlot.m_Name = "Scale";
            // Scale slot values are divided by 10 and weighted by 0.25 in Update, so the full ±9.9
            // span changes the base scale by at most about ±25%.
            m_oScaleSlot.m_MinimumMultiplier = -9.9f;
            m_oScaleSlot.m_MaximumMultiplier = 9.9f;

            m_oBaseRotationParam = new WidgetFloatParameter();
            m_oBaseRotationParam.m_Name = "Rotation";
            m_oBaseRotationParam.m_Value = 0;
            m_oBaseRotationParam.m_Minimum = -(float)Math.PI;
            m_oBaseRotationParam.m_Maximum = (float)Math.PI;
            
            m_oRangeParam = new WidgetFloatParameter();
            m_oRangeParam.m_Name = "Turn Range";
            m_oRangeParam.m_Value = (float)Math.PI / 4f;
            m_oRangeParam.m_Minimum = 0;
            m_oRangeParam.m_Maximum = (float)Math.PI;

            m_oRotationSlot = new ControllerSlot();
            m_oRotationSlot.m_Name = "Turn Speed";
            // Turn speed is in radians per second: 5° to 180° a second, with 30° a second used
            // when no controller is connected.
            m_oRotationSlot.m_MinimumMultiplier = MathHelper.ToRadians(5);
            m_oRotationSlot.m_MaximumMultiplier = MathHelper.ToRadians(180);
            m_oRotationSlot.m_Multiplier = MathHelper.ToRadians(30);

            m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2, 0.05f, 0.5f);

            // The spawn delay constants declared below are passed here as the trigger's minimum,
            // base and maximum delay.
            m_oTriggerSlot = new TriggerControllerSlot(0.5f, 1.0f, 4, 0.0225f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay);
            m_oTriggerSlot.m_Name = "Shoot";

            m_oTurret = new GameObject();
            m_oTurret.SpriteTexture = WidgetResources.TurretTexture;
            m_oTurret.SpriteOrigin = new Vector2(64, 96);
            // Each turret has a 50% chance of having the Y component of its rotational velocity
            // negated.
            if (GameCore.mRandom.Next(2) == 0)
                m_oTurret.mRotationalVelocity.Y *= -1;
        }

        const float mc_fMinSpawnDelay = 0.2f;
        const float mc_fMaxSpawnDelay = 2f;
        const float mc_fBaseSpawnDelay = 0.4f;
        const float mc_fBaseScale = 0.5f;

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Update Rotation.
            m_fCurrentRotation = m_oBaseRotationParam.m_Value;

            // With a controller connected, its value sets the sweep speed; otherwise the slot's
            // fixed multiplier is used. For example, at the default 30°/s (about 0.524 rad/s) and
            // a π/4 range (about 0.785), the offset takes 1.5 s to go from 0 to the limit.
            if (m_oRotationSlot.m_Connected != null)
            {
                float fMinRotationRange = -m_oRangeParam.m_Value;
                float fMaxRotationRange = m_oRangeParam.m_Value;

                m_fCurrentRotationOffset += m_oRotationSlot.GetControllerValue() * m_fRotationDirection * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (m_fCurrentRotationOffset <= fMinRotationRange)
                {
                    // When the range is at its maximum of π the sweep covers a full turn, so the
                    // offset is moved to the other limit and the direction is kept instead of
                    // bouncing.
                    if (m_oRangeParam.m_Value == m_oRangeParam.m_Maximum)
                        m_fCurrentRotationOffset = fMaxRotationRange - (m_fCurrentRotationOffset - fMinRotationRange);
                    else
                    {
                        // Otherwise the offset is clamped to the limit and the direction is
                        // reversed, so the turret swings back and forth.
                        m_fCurrentRotationOffset = fMinRotationRange;
                        m_fRotationDirection *= -1;
                    }
                }
                else if (m_fCurrentRotationOffset >= fMaxRotationRange)
                {
                    if (m_oRangeParam.m_Value == m_oRangeParam.m_Maximum)
                        m_fCurrentRotationOffset = fMinRotationRange + (fMaxRotationRange- m_fCurrentRotationOffset);
                    else
                    {
                        m_fCurrentRotationOffset = fMaxRotationRange;
                        m_fRotationDirection *= -1;
                    }
                }
                m_fCurrentRotation += m_fCurrentRotationOffset;
            }
            else
            {
                float fMinRotationRange = -m_oRangeParam.m_Value;
                float fMaxRotationRange = m_oRangeParam.m_Value;

                // Same sweep as the connected branch, but at the slot's constant default speed.
                m_fCurrentRotationOffset += m_oRotationSlot.m_Multiplier * m_fRotationDirection * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (m_fCurrentRotationOffset <= fMinRotationRange)
                {
                    if (m_oRangeParam.m_Value == m_oRangeParam.m_Maximum)
                        m_fCurrentRotationOffset = fMaxRotationRange - (m_fCurrentRotationOffset - fMinRotationRange);
                    else
                    {
                        m_fCurrentRotationOffset = fMinRotationRange;
                        m_fRotationDirection *= -1;
                    }
                }
                else if (m_fCurrentRotationOffset >= fMaxRotationRange)
                {
                    if (m_oRangeParam.m_Value == m_oRangeParam.m_Maximum)
                        m_fCurrentRotationOffset = fMinRotationRange + (fMaxRotationRange- m_fCurrentRotationOffset);
                    else
                    {
                        m_fCurrentRotationOffset = fMaxRotationRange;
                        m_fRotationDirection *= -1;
                    }
                }
                m_fCurrentRotation += m_fCurrentRotationOffset;
            }
            // The angle goes into mRotation.Y, which is also the value used as the Z rotation for
            // the firing direction below.
            m_oTurret.mRotation.Y = m_fCurrentRotation;
            
            float fScale = m_oScaleParam.m_Value;

            // Example: a controller value of 4 gives 1 + 0.4 × 0.25 = 1.1, so a base scale of 1
            // becomes 1.1.
            float fScaleMultiplier = 1.0f + (m_oScaleSlot.GetControllerValue() / 10.0f) * 0.25f;

            fScale *= fScaleMultiplier;

            m_oTurret.ObjectScale = fScale;
            m_oTurret.mColor = m_oColorSlot.ColorValue.ToVector3();
            // The turret sits at the widget's screen position with z = 0.
            m_oTurret.mPosition = new Vector3(ScreenPosition, 0);
            m_oTurret.Update(gameTime);

            if (m_oTriggerSlot.TriggerNow)
            {
                // The trigger is reset before the shot is built, so it is used up even when no
                // projectile can be added.
                m_oTriggerSlot.ResetTrigger();

                // The turret's angle is applied to the unit Y vector; negating it below sends
                // shots toward negative Y when the angle is 0.
                Vector3 vDir = Vector3.Transform(new Vector3(0, 1, 0), Matrix.CreateRotationZ(m_oTurret.mRotation.Y));

                Projectile oProjectile = ProjectileManager.AddProjectile(m_oTurret);

                if (oProjectile != null)
                {
                    // Turning off rotation updates and Y acceleration keeps the projectile on the
                    // straight line set by the velocity below, and keeps the heading that is set
                    // from that velocity.
                    oProjectile.bUpdateRotation = false;
                    oProjectile.mAcceleration.Y = 0;

                    // Projectiles are drawn 1.5 times the turret's current scale and take its
                    // color.
                    oProjectile.ObjectScale = m_oTurret.ObjectScale * 1.5f;
                    oProjectile.mPosition = m_oTurret.mPosition;
                    oProjectile.mColor = m_oTurret.mColor;

                    oProjectile.mVelocity = vDir * -400;
                    // Moves the spawn point forward along the firing line by the sprite origin's Y
                    // (96) times the scale, so at scale 1 the shot starts 96 units from the
                    // turret's pivot.
                    oProjectile.mPosition += vDir * m_oTurret.SpriteOrigin.Y * -m_oTurret.ObjectScale;
                    
                    oProjectile.mRotation.Y = UtilityFunctions.GetAngleOfVector(UtilityFunctions.Vector3ToVector2(oProjectile.mVelocity));
                }
            }
        }

        public override void Draw()
        {
            base.Draw();

            m_oTurret.Draw();
        }

        public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
        {
            base.RenderEditMode(gameTime, selectedParameter);

            // The guides fade in only while one of the two parameters that shape the sweep is
            // selected.
            if (selectedParameter == m_oRangeParam ||
                selectedParameter == m_oBaseRotationParam)
            {
                if (m_fAreaRenderAlpha < 1)
                {
                    // At 3 per second a full fade in or out takes about a third of a second; the
                    // clamp keeps alpha within 0 to 1.
                    m_fAreaRenderAlpha += 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fAreaRenderAlpha > 1) m_fAreaRenderAlpha = 1;
                }
            }
            else
            {
                if (m_fAreaRenderAlpha > 0)
                {
                    m_fAreaRenderAlpha -= 3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fAreaRenderAlpha < 0) m_fAreaRenderAlpha = 0;
                }
            }

            if (m_fAreaRenderAlpha > 0)
            {
                // The "top" vector (0, -1) and the "right" vector (1, 0) are rotated by the base
                // rotation; the top vector is then turned by ±range to give the two sweep limits.
                Vector2 vDirVecTop = Vector2.Transform(new Vector2(0, -1), Matrix.CreateRotationZ(m_oBaseRotationParam.m_Value));
                Vector2 vDirVecRight = Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ(m_oBaseRotationParam.m_Value));

                Vector2 vMinRotVec = Vector2.Transform(vDirVecTop, Matrix.CreateRotationZ(m_oRangeParam.m_Value * -1));
                Vector2 vMaxRotVec = Vector2.Transform(vDirVecTop, Matrix.CreateRotationZ(m_oRangeParam.m_Value));

                Vector2 vMinRotVecSideways = Vector2.Transform(vDirVecRight, Matrix.CreateRotationZ(m_oRangeParam.m_Value * -1));
                Vector2 vMaxRotVecSideways = Vector2.Transform(vDirVecRight, Matrix.CreateRotationZ(m_oRangeParam.m_Value));

                // Each guide starts 1 unit to the side of the widget's center and runs 100 units
                // along its limit direction.
                Vector2 vMinPos = ScreenPosition - (vMinRotVecSideways * 1f);
                Vector2 vMaxPos = ScreenPosition + (vMaxRotVecSideways * 1f);

                Vector2 vMinFramePos = vMinPos + (vMinRotVec * 100f);
                Vector2 vMaxFramePos = vMaxPos + (vMaxRotVec * 100f);

                Color oColorWhite = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);
                Color oColorBlack = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);
                // Wide white lines are drawn first and narrower black lines on top, which gives
                // outlined guides; swapping the order would hide the white edge.
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture,
                    vMinPos, vMinFramePos, 8.0f, oColorWhite);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture,
                    vMaxPos, vMaxFramePos, 8.0f, oColorWhite);

                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture,
                    vMinPos, vMinFramePos, 4.0f, oColorBlack);
                UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture,
                    vMaxPos, vMaxFramePos, 4.0f, oColorBlack);
            }
        }
    }

    /// <summary>
    /// Supplies the editor with a factory for TurretWidget, the display name, icon, fixed class ID
    /// 17 and version 5, the themed category, the description text and the shared preset list.
    /// </summary>
    public class TurretWidgetClassDesc : IWidgetClassDesc
    {
        public override IWidget Create()
        {
            return new TurretWidget();
        }

        public override string GetClassName()
        {
            return "Cannon";
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_Turret;
        }

        public override int GetClassID()
        {
            return 17;
        }

        public override int GetClassVersion()
        {
            return 5;
        }

        public override WidgetCategory Category
        {
            get { return WidgetCategory.Themed; }
        }

        public override bool HasPresets()
        {
            return true;
        }

        public override WidgetPresetList GetPresets()
        {
            return TurretWidget.m_oPresetList;
        }

        public override string Description
        {
            get
            {
                return "This Widget shoots projectiles to the music!  Use this Widget to shoot Spaceships and Asteroids!";
            }
        }
    }
}
