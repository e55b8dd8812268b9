/*
 * Base class for widgets that emit particle bursts. Each instance takes its particle system from
 * WidgetResources.DefaultParticleSystem.Clone() and exposes an "Add Particles" trigger slot to
 * controllers. Update checks the trigger, then advances the particle system. Draw renders the
 * particles after the base widget.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorlaRix;
using LorlaRix.Graphics;

namespace Gravity.Editing.Widgets
{
    public abstract class IParticleEmitterWidget : IWidget
    {
        #region Parameters

        const float mc_fMinSpawnDelay = 0.5f;
        const float mc_fMaxSpawnDelay = 2.000f;

        const float mc_fBaseSpawnDelay = 1.000f;

        #endregion

        public ParticleSystem m_ParticleSystem;

        public TriggerControllerSlot m_AddParticlesSlot;

        public IParticleEmitterWidget()
        {
            m_ParticleSystem = WidgetResources.DefaultParticleSystem.Clone();

            // Spawn delays of 0.5 to 2 seconds, starting at 1, feed the trigger's timing.
            m_AddParticlesSlot = new TriggerControllerSlot(0.5f, 1.0f, 2.0f, 0.0225f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay);
            m_AddParticlesSlot.m_Name = "Add Particles";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (m_AddParticlesSlot.TriggerNow)
            {
                // The trigger is reset before emitting, so one firing produces exactly one burst
                // at the widget's current screen position.
                m_AddParticlesSlot.ResetTrigger();
                m_ParticleSystem.AddParticles(ScreenPosition);
            }

            m_ParticleSystem.Update(gameTime);
        }

        public override void Draw()
        {
            base.Draw();

            m_ParticleSystem.Draw(GameCore.mGameTime);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);

            slots.Add(m_AddParticlesSlot);
        }
    }
}
