/*
 * A firework rocket that starts just below the bottom of the drawing area and flies upward with
 * random spin and sideways drift. It emits trail particles every update and bursts into explosion
 * particles once it rises above a target height near the launching widget. After the burst it
 * marks itself dead until Launch is called again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using LorlaRix;
using LorlaRix.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity.Editing.Widgets.Fireworks
{
    public class SpinnerRocket : GameObject
    {
        /// <summary>
        /// Spin speed lies between 5 and 7.5 full turns, since each bound is a multiple of TwoPi.
        /// </summary>
        const float mc_fMinRotationVel = MathHelper.TwoPi * 5.0f;
        const float mc_fMaxRotationVel = MathHelper.TwoPi * 7.5f;

        const float mc_fMinXVel = -50.0f;
        const float mc_fMaxXVel = +50.0f;
        const float mc_fMinYVel = -500.0f;
        const float mc_fMaxYVel = -300.0f;

        ParticleSystem m_oExplosionParticleSystem;
        ParticleSystem m_oTrailParticleSystem;

        float m_fTargetYPos;

        public SpinnerRocket(ParticleSystem trail, ParticleSystem explosion)
        {
            m_oTrailParticleSystem = trail;
            m_oExplosionParticleSystem = explosion;
            // A rocket stays inactive from construction until Launch sets it alive.
            bIsAlive = false;
        }

        public void Launch(Vector2 widgetPosition)
        {
            bIsAlive = true;
            mRotationalVelocity.Z = UtilityFunctions.RandBet(mc_fMinRotationVel, mc_fMaxRotationVel);
            // A coin flip reverses the spin, so rockets turn clockwise or anticlockwise with equal
            // odds.
            if (GameCore.mRandom.Next(2) == 0)
            {
                mRotationalVelocity.Z *= -1.0f;
            }

            mPosition.X = widgetPosition.X + UtilityFunctions.RandBet(-25.0f, 25.0f);
            // The rocket starts 10 units past the fixed drawing height. Together with the negative
            // Y velocity, this launches it from below the visible area.
            mPosition.Y = GameCore.mFixedDrawingHeight + 10.0f;

            m_fTargetYPos = widgetPosition.Y + UtilityFunctions.RandBet(-25.0f, 25.0f);

            mVelocity.X = UtilityFunctions.RandBet(mc_fMinXVel, mc_fMaxXVel);
            mVelocity.Y = UtilityFunctions.RandBet(mc_fMinYVel, mc_fMaxYVel);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Particles spawn 10 units out along the current rotation angle, so the emission point
            // circles the rocket as it spins.
            m_oTrailParticleSystem.AddParticles(mPosition.Vec3ToVec2() + UtilityFunctions.GetVectorOfAngle(mRotation.Z) * 10.0f);
            // A smaller Y means the rocket has climbed past its target height, which lies within
            // 25 units of the widget's Y.
            if (mPosition.Y < m_fTargetYPos)
            {
                m_oExplosionParticleSystem.AddParticles(mPosition.Vec3ToVec2() + UtilityFunctions.GetVectorOfAngle(mRotation.Z) * 10.0f);
                bIsAlive = false;
            }
        }
    }
}
