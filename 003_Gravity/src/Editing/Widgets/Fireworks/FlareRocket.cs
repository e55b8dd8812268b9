/*
 * A firework rocket that either rises from below the drawing area toward a point near the widget,
 * or, as a sub-rocket, flies outward from a given position in a random direction. Launch sets its
 * start state, and each Update emits trail particles aimed opposite the launch velocity. When a
 * main rocket passes above its target height, or a sub-rocket's timer runs out, it emits an
 * explosion and marks itself dead; a main rocket also sets the public m_bSplitNow flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;

namespace Gravity.Editing.Widgets.Fireworks
{
	public class FlareRocket : GameObject
	{
		/// <summary>
		/// statics
		/// </summary>

		private const float mc_fMinXVel = -50.0f;
		private const float mc_fMaxXVel = 50.0f;

		/// <summary>
		/// Both bounds are negative; a main rocket explodes once its Y drops below the target.
		/// </summary>
		private const float mc_fMinYVel = -600.0f;
		private const float mc_fMaxYVel = -450.0f;

		private const float mc_fMinSplitVel = 400.0f;
		private const float mc_fMaxSplitVel = 500.0f;

		private const float mc_fTrailSpread = 0.1f;

		private const float mc_fMinSubTimer = 0.25f;
		private const float mc_fMaxSubTimer = 0.5f;

		ParticleSystem m_oExplosionParticleSystem;
		ParticleSystem m_oTrailParticleSystem;

		float m_fTargetYPos;
		bool m_bSubRocket;

		public bool m_bSplitNow;

		float m_fTrailAngle;

		float m_fSubTimer;

		public FlareRocket(ParticleSystem trail, ParticleSystem explosion)
		{
			m_oTrailParticleSystem = trail;
			m_oExplosionParticleSystem = explosion;

			// Stays dead until Launch is called.
			bIsAlive = false;
		}

		public void Launch(Vector2 widgetPosition, bool bSubRocket)
		{
			m_bSubRocket = bSubRocket;

			bIsAlive = true;

			if (m_bSubRocket)
			{
				Vector2 vel = new Vector2(UtilityFunctions.RandBet(-1.0f, 1.0f), UtilityFunctions.RandBet(-1.0f, 1.0f));
				vel.Normalize();
				// The random square vector is normalized to give only a direction, then scaled to
				// a speed of 400 to 500.
				vel *= UtilityFunctions.RandBet(mc_fMinSplitVel, mc_fMaxSplitVel);

				mVelocity = UtilityFunctions.Vec2ToVec3(vel);
				mPosition = UtilityFunctions.Vec2ToVec3(widgetPosition);

				m_fSubTimer = UtilityFunctions.RandBet(mc_fMinSubTimer, mc_fMaxSubTimer);
			}
			else
			{
				mPosition.X = widgetPosition.X + UtilityFunctions.RandBet(-25.0f, 25.0f);
				// Starts 10 units past the fixed drawing height.
				mPosition.Y = GameCore.mFixedDrawingHeight + 10;

				m_fTargetYPos = widgetPosition.Y + UtilityFunctions.RandBet(-25.0f, 25.0f);

				mVelocity.X = UtilityFunctions.RandBet(mc_fMinXVel, mc_fMaxXVel);
				mVelocity.Y = UtilityFunctions.RandBet(mc_fMinYVel, mc_fMaxYVel);
			}

			// Subtracting pi points the trail backwards from the motion; it is computed once here,
			// so the trail does not follow later velocity changes.
			m_fTrailAngle = UtilityFunctions.GetAngleOfVector(Vector2.Normalize(UtilityFunctions.Vec3ToVec2(mVelocity))) - MathHelper.Pi;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Trail particles spread 0.1 radians either side of that backward angle.
			m_oTrailParticleSystem.AngularSpread = new FloatRange(m_fTrailAngle - mc_fTrailSpread, m_fTrailAngle + mc_fTrailSpread);
			m_oTrailParticleSystem.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));

			if (m_bSubRocket)
			{
				m_fSubTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

				if (m_fSubTimer <= 0.0f)
				{
					m_oExplosionParticleSystem.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
					bIsAlive = false;
				}
			}

			else
			{
				// Smaller Y than the target ends the main rocket and asks for a split.
				if (mPosition.Y < m_fTargetYPos)
				{
					m_oExplosionParticleSystem.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
					bIsAlive = false;
					m_bSplitNow = true;
				}
			}
		}
	}
}
