/*
 * Paces a round of the game by keeping a scaled game clock and spawning objects from the shared
 * pools in GravityGame. Update runs once per frame. It first adjusts the time modifier, then
 * advances the clock, rolls a comet launch, and counts down two timers. When a timer runs out,
 * time-keyed curves picked by difficulty give the next delay and how many gravity wells or voids
 * to take from the free pool. The same clock feeds GetMultiplierRequisite and GetTokenCount.
 * Reset, which the constructor calls, restarts the clock and reloads the curves.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix;
using LorlaRix.Utility_Classes;
using Gravity.Editing.Widgets.Space;

namespace Gravity.Game_Objects
{
	public class GravityWellManager
	{
		/// <summary>
		/// Units per second that a modifier below 1 regains in Update; starting from 0 it takes 5
		/// seconds to climb back to 1.
		/// </summary>
		public const float mc_fGlobalTimeModifierRegenRate = 0.2f;

		FloatCurve m_oSpawnWellDelayCurve = new FloatCurve();
		FloatCurve m_oSpawnVoidDelayCurve = new FloatCurve();
		FloatCurve m_oSpawnWellCountCurve = new FloatCurve();
		FloatCurve m_oSpawnVoidCountCurve = new FloatCurve();
		FloatCurve m_oMultiplierRequisiteCurve = new FloatCurve();
		FloatCurve m_oGameTokenCountCurve = new FloatCurve();

		// Comet Settings
		private const float mc_fNormalCometSpawnTimeStart = 120.0f;
		/// <summary>
		/// Times are seconds of m_fTotalGameTime. For each difficulty the comet chance ramps
		/// linearly from the start chance at the start time to the end chance at the end time, and
		/// that chance is rolled once per Update call.
		/// </summary>
		private const float mc_fNormalCometSpawnTimeEnd = 300.0f;
		private const float mc_fNormalCometSpawnChanceStart = 0.004f;
		private const float mc_fNormalCometSpawnChanceEnd = 0.008f;

		private const float mc_fEpicCometSpawnTimeStart = 60.0f;
		private const float mc_fEpicCometSpawnTimeEnd = 180.0f;
		private const float mc_fEpicCometSpawnChanceStart = 0.009f;
		private const float mc_fEpicCometSpawnChanceEnd = 0.014f;

		private const float mc_fExtremeCometSpawnTimeStart = 10.0f;
		private const float mc_fExtremeCometSpawnTimeEnd = 120.0f;
		private const float mc_fExtremeCometSpawnChanceStart = 0.015f;
		private const float mc_fExtremeCometSpawnChanceEnd = 0.023f;

		// Runtime Properties
		public float m_fTotalGameTime;
		/// <summary>
		/// Scales how fast m_fTotalGameTime and both spawn timers advance. Update sets it to 0
		/// during the start countdown, lets it regain up to 1, and raises it above 1 late in the
		/// game or in the end-game countdown.
		/// </summary>
		public float m_fGlobalTimerModifier = 1.0f;
		/// <summary>
		/// Counts down toward the next gravity well spawn and is refilled from the well delay
		/// curve; Reset sets it to 5.
		/// </summary>
		private float m_fGravityWellSpawnTimer = 3.0f;
		/// <summary>
		/// Counts down toward the next void spawn. Reset leaves it alone, so its value carries over
		/// from the previous round.
		/// </summary>
		private float m_fSpaceVoidSpawnTimer = 3.0f;
		/// <summary>
		/// Difficulty the spawn curves were last built for; Update compares it against
		/// Globals.CurrentDifficulty to detect a change.
		/// </summary>
		Difficulty m_nSetupDifficulty = Globals.CurrentDifficulty;

		/// <summary>
		/// Base token requirement per multiplier, indexed by multiplier minus 1, so it covers
		/// multipliers 1 to 9.
		/// </summary>
		int[] m_anMultiplierRequisite = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 45 };

		public GravityWellManager()
		{
			this.m_oSpawnWellDelayCurve.CurveBehavior = CurveBehavior.Step;
			this.m_oSpawnVoidDelayCurve.CurveBehavior = CurveBehavior.Step;
			this.m_oSpawnWellCountCurve.CurveBehavior = CurveBehavior.Step;
			this.m_oSpawnVoidCountCurve.CurveBehavior = CurveBehavior.Step;
			this.m_oMultiplierRequisiteCurve.CurveBehavior = CurveBehavior.Lerp;
			this.m_oGameTokenCountCurve.CurveBehavior = CurveBehavior.Step;

			// Curve behaviours are set first because Reset calls SetupCurves, which fills the
			// curves.
			this.Reset();
		}

		public void Reset()
		{
			this.m_fTotalGameTime = 0.0f;
			// Restarts the clock and delays the first well spawn by 5 scaled seconds. The time
			// modifier and void timer keep their current values.
			this.m_fGravityWellSpawnTimer = 5.0f;
			this.SetupCurves();
		}

		public void SetupCurves()
		{
			// Only the four spawn curves are cleared before their entries are added for the
			// current difficulty.
			this.m_oSpawnWellDelayCurve.ClearAllEntries();
			this.m_oSpawnVoidDelayCurve.ClearAllEntries();
			this.m_oSpawnWellCountCurve.ClearAllEntries();
			this.m_oSpawnVoidCountCurve.ClearAllEntries();
			// Recording the difficulty here stops Update from rebuilding the curves every frame.
			this.m_nSetupDifficulty = Globals.CurrentDifficulty;

			// Keys are scaled seconds. Several keys and values reuse the comet constants only for
			// their numbers: 60, 300 and 0.2 here, and 10 in the curves below.
			this.m_oMultiplierRequisiteCurve.AddEntry(0, 1.0f);
			this.m_oMultiplierRequisiteCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 0.9f);
			this.m_oMultiplierRequisiteCurve.AddEntry(120.0f, 0.7f);
			this.m_oMultiplierRequisiteCurve.AddEntry(150.0f, 0.5f);
			this.m_oMultiplierRequisiteCurve.AddEntry(240.0f, mc_fGlobalTimeModifierRegenRate);
			this.m_oMultiplierRequisiteCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 0.1f);

			this.m_oGameTokenCountCurve.AddEntry(0, 8.0f);
			this.m_oGameTokenCountCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 9.0f);
			this.m_oGameTokenCountCurve.AddEntry(120.0f, mc_fExtremeCometSpawnTimeStart);
			this.m_oGameTokenCountCurve.AddEntry(150.0f, 11.0f);
			this.m_oGameTokenCountCurve.AddEntry(240.0f, 12.0f);
			this.m_oGameTokenCountCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 13.0f);

			// Easy and Normal add no void entries, so their void curves stay empty and the void
			// block in Update never fires for them.
			switch (Globals.CurrentDifficulty)
			{
				case Difficulty.Easy:
					// Every difficulty starts with a 10 second well delay, using
					// mc_fExtremeCometSpawnTimeStart as the value.
					this.m_oSpawnWellDelayCurve.AddEntry(0.0f, mc_fExtremeCometSpawnTimeStart);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 8.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(120.0f, 6.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(240.0f, 4.0f);

					this.m_oSpawnWellCountCurve.CurveBehavior = CurveBehavior.Step;
					this.m_oSpawnWellCountCurve.AddEntry(0.0f, 1.0f);
					this.m_oSpawnWellCountCurve.AddEntry(45.0f, 2.0f);
					this.m_oSpawnWellCountCurve.AddEntry(90.0f, 3.0f);
					this.m_oSpawnWellCountCurve.AddEntry(150.0f, 4.0f);
					this.m_oSpawnWellCountCurve.AddEntry(210.0f, 5.0f);
					this.m_oSpawnWellCountCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 6.0f);
					break;

				case Difficulty.Normal:
					this.m_oSpawnWellDelayCurve.AddEntry(0.0f, mc_fExtremeCometSpawnTimeStart);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 8.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(120.0f, 6.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fEpicCometSpawnTimeEnd, 4.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 2.0f);

					this.m_oSpawnWellCountCurve.AddEntry(0.0f, 1.0f);
					this.m_oSpawnWellCountCurve.AddEntry(30.0f, 2.0f);
					this.m_oSpawnWellCountCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 3.0f);
					this.m_oSpawnWellCountCurve.AddEntry(90.0f, 4.0f);
					this.m_oSpawnWellCountCurve.AddEntry(120.0f, 5.0f);
					this.m_oSpawnWellCountCurve.AddEntry(150.0f, 6.0f);
					this.m_oSpawnWellCountCurve.AddEntry(mc_fEpicCometSpawnTimeEnd, 7.0f);
					this.m_oSpawnWellCountCurve.AddEntry(210.0f, 8.0f);
					break;

				case Difficulty.Hard:
					this.m_oSpawnWellDelayCurve.AddEntry(0.0f, mc_fExtremeCometSpawnTimeStart);
					this.m_oSpawnWellDelayCurve.AddEntry(30.0f, 9.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 8.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(90.0f, 7.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(120.0f, 6.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(150.0f, 3.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fEpicCometSpawnTimeEnd, 4.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(240.0f, 3.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 2.0f);

					this.m_oSpawnWellCountCurve.AddEntry(0.0f, 1.0f);
					this.m_oSpawnWellCountCurve.AddEntry(30.0f, 2.0f);
					this.m_oSpawnWellCountCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 3.0f);
					this.m_oSpawnWellCountCurve.AddEntry(90.0f, 4.0f);
					this.m_oSpawnWellCountCurve.AddEntry(120.0f, 5.0f);
					this.m_oSpawnWellCountCurve.AddEntry(150.0f, 6.0f);
					this.m_oSpawnWellCountCurve.AddEntry(mc_fEpicCometSpawnTimeEnd, 7.0f);
					this.m_oSpawnWellCountCurve.AddEntry(210.0f, 8.0f);

					// Hard voids start at key 150. The void count curve is 0 at key 0 and reaches
					// 1 at the same 150 key.
					this.m_oSpawnVoidDelayCurve.AddEntry(150.0f, mc_fExtremeCometSpawnTimeStart);
					this.m_oSpawnVoidDelayCurve.AddEntry(210.0f, 7.0f);
					this.m_oSpawnVoidDelayCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 4.0f);

					this.m_oSpawnVoidCountCurve.AddEntry(0.0f, 0.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(150.0f, 1.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(210.0f, 2.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(mc_fNormalCometSpawnTimeEnd, 3.0f);
					break;

				case Difficulty.Extreme:
					this.m_oSpawnWellDelayCurve.AddEntry(0.0f, mc_fExtremeCometSpawnTimeStart);
					this.m_oSpawnWellDelayCurve.AddEntry(15.0f, 9.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(30.0f, 8.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(45.0f, 7.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(mc_fEpicCometSpawnTimeStart, 6.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(75.0f, 3.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(90.0f, 4.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(120.0f, 3.0f);
					this.m_oSpawnWellDelayCurve.AddEntry(150.0f, 2.0f);

					this.m_oSpawnWellCountCurve.AddEntry(0.0f, 1.0f);
					this.m_oSpawnWellCountCurve.AddEntry(20.0f, 2.0f);
					this.m_oSpawnWellCountCurve.AddEntry(40.0f, 3.0f);
					this.m_oSpawnWellCountCurve.AddEntry(70.0f, 4.0f);
					this.m_oSpawnWellCountCurve.AddEntry(90.0f, 5.0f);
					this.m_oSpawnWellCountCurve.AddEntry(120.0f, 6.0f);
					this.m_oSpawnWellCountCurve.AddEntry(150.0f, 7.0f);
					this.m_oSpawnWellCountCurve.AddEntry(mc_fEpicCometSpawnTimeEnd, 8.0f);

					// Extreme voids arrive earlier, from key 75, and the count stays at 3 from key
					// 150 through key 200.
					this.m_oSpawnVoidDelayCurve.AddEntry(75.0f, mc_fExtremeCometSpawnTimeStart);
					this.m_oSpawnVoidDelayCurve.AddEntry(100.0f, 8.0f);
					this.m_oSpawnVoidDelayCurve.AddEntry(150.0f, 5.0f);
					this.m_oSpawnVoidDelayCurve.AddEntry(200.0f, 3.0f);

					this.m_oSpawnVoidCountCurve.AddEntry(0.0f, 0.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(75.0f, 1.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(100.0f, 2.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(150.0f, 3.0f);
					this.m_oSpawnVoidCountCurve.AddEntry(200.0f, 3.0f);
					break;
			}
		}

		public float GetDistSqToClosestPlayer(Vector2 pos)
		{
			// Sentinel returned when no player is alive. It is far above 62500, so the spawn retry
			// loop in Update accepts the first location.
			float fBest = 100000000000000.0f;

			for (int i = 0; i < GravityGame.ms_oPlayerWells.Count; i++)
			{
				if (GravityGame.ms_oPlayerWells[i].bIsAlive)
				{
					// Squared lengths avoid a square root and compare directly with the squared
					// radius 62500, which is 250 units.
					float fDist = (pos - GravityGame.ms_oPlayerWells[i].mPosition.Vec3ToVec2()).LengthSquared();

					if (fDist < fBest)
					{
						fBest = fDist;
					}
				}
			}

			return fBest;
		}

		public float GetDistSqToClosestSpaceVoid(Vector2 pos)
		{
			float fBest = 100000000000000.0f;

			for (int i = 0; i < GravityGame.ms_oActiveGravityWells.Count; i++)
			{
				// Only living wells flagged as voids count, so ordinary wells never push new voids
				// away.
				if (GravityGame.ms_oActiveGravityWells[i].bIsAlive && GravityGame.ms_oActiveGravityWells[i].m_bVoid)
				{
					float fDist = (pos - GravityGame.ms_oActiveGravityWells[i].mPosition.Vec3ToVec2()).LengthSquared();

					if (fDist < fBest)
					{
						fBest = fDist;
					}
				}
			}

			return fBest;
		}

		public void Update(GameTime gameTime)
		{
			// A modifier below 1 regains at 0.2 per second. For example, 0.5 with a 0.1 second
			// frame becomes 0.52, and it is clamped at 1.
			if (this.m_fGlobalTimerModifier < 1.0f)
			{
				this.m_fGlobalTimerModifier += mc_fGlobalTimeModifierRegenRate * (float)gameTime.ElapsedGameTime.TotalSeconds;

				if (this.m_fGlobalTimerModifier >= 1.0f)
				{
					this.m_fGlobalTimerModifier = 1.0f;
				}
			}
			else
			{
				// Past 300 scaled seconds the modifier is rebuilt every frame. At t=450 it is 1 +
				// (150/300)*3 = 2.5, it approaches 4 just before 600, and from 600 on it is a flat
				// 5.
				if (m_fTotalGameTime > mc_fNormalCometSpawnTimeEnd) // Pass end of countdown
				{
					if (m_fTotalGameTime >= 600)
					{
						this.m_fGlobalTimerModifier = 5;
					}
					else
					{
						this.m_fGlobalTimerModifier = 1 + ((m_fTotalGameTime - mc_fNormalCometSpawnTimeEnd) / mc_fNormalCometSpawnTimeEnd * 3);
					}

					// The end-game countdown adds 1 on top of the late-game speed-up. Before 300
					// seconds it sets the modifier to 2 instead.
					if (GravityGame.ms_bEndGameCountDownStarted)
					{
						this.m_fGlobalTimerModifier += 1.0f;
					}
				}
				else
				{
					if (GravityGame.ms_bEndGameCountDownStarted)
					{
						this.m_fGlobalTimerModifier = 2.0f;
					}
				}
			}

			// While the start countdown runs, the clock stands still and the modifier is forced to
			// 0. The branch at the top then ramps it back up over about 5 seconds once play
			// begins.
			if (GravityGame.ms_fStartCountdownTimer <= 0.0f)
			{
				this.m_fTotalGameTime += this.m_fGlobalTimerModifier * (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			else
			{
				this.m_fGlobalTimerModifier = 0.0f;
			}

			// Rebuilding the curves here keeps spawning in step with a difficulty changed
			// mid-round.
			if (this.m_nSetupDifficulty != Globals.CurrentDifficulty)
			{
				SetupCurves();
			}

			float fProbability = 0.0f;

			switch (Globals.CurrentDifficulty)
			{
				case Difficulty.Easy:
					fProbability = 0.0f;
					break;

				case Difficulty.Normal:
					if (this.m_fTotalGameTime < mc_fNormalCometSpawnTimeStart)
					{
						fProbability = 0.0f;
					}
					else if (this.m_fTotalGameTime > mc_fNormalCometSpawnTimeEnd)
					{
						fProbability = mc_fNormalCometSpawnChanceEnd;
					}
					else
					{
						// For example, t=210 on Normal gives fLoc = 90/180 = 0.5 and a chance of
						// 0.006.
						float fLoc = (m_fTotalGameTime - mc_fNormalCometSpawnTimeStart) / (mc_fNormalCometSpawnTimeEnd - mc_fNormalCometSpawnTimeStart);
						fProbability = MathHelper.Lerp(mc_fNormalCometSpawnChanceStart, mc_fNormalCometSpawnChanceEnd, fLoc);
					}
					break;

				case Difficulty.Hard:
					if (this.m_fTotalGameTime < mc_fEpicCometSpawnTimeStart)
					{
						fProbability = 0.0f;
					}
					else if (this.m_fTotalGameTime > mc_fEpicCometSpawnTimeEnd)
					{
						fProbability = mc_fEpicCometSpawnChanceEnd;
					}
					else
					{
						float fLoc = (m_fTotalGameTime - mc_fEpicCometSpawnTimeStart) / (mc_fEpicCometSpawnTimeEnd - mc_fEpicCometSpawnTimeStart);
						fProbability = MathHelper.Lerp(mc_fEpicCometSpawnChanceStart, mc_fEpicCometSpawnChanceEnd, fLoc);
					}
					break;

				case Difficulty.Extreme:
					if (this.m_fTotalGameTime < mc_fExtremeCometSpawnTimeStart)
					{
						fProbability = 0.0f;
					}
					else if (this.m_fTotalGameTime > mc_fExtremeCometSpawnTimeEnd)
					{
						fProbability = mc_fExtremeCometSpawnChanceEnd;
					}
					else
					{
						float fLoc = (m_fTotalGameTime - mc_fExtremeCometSpawnTimeStart) / (mc_fExtremeCometSpawnTimeEnd - mc_fExtremeCometSpawnTimeStart);
						fProbability = MathHelper.Lerp(mc_fExtremeCometSpawnChanceStart, mc_fExtremeCometSpawnChanceEnd, fLoc);
					}
					break;
			}

			// Scaling by the modifier ties comets to game speed: 0 during the start countdown
			// means no comets, and 2.5 makes them 2.5 times as likely.
			if (this.m_fGlobalTimerModifier != 1.0f)
			{
				fProbability *= this.m_fGlobalTimerModifier;
			}

			if (fProbability > 0 && GameCore.mRandom.NextDouble() < fProbability)
			{
				// With no free comet the roll is wasted. Nothing is queued for later.
				if (GravityGame.ms_oFreeComets.Count > 0)
				{
					Comet comet = GravityGame.ms_oFreeComets.Dequeue();
					comet.Launch(Globals.RandomWorldLocation());

					// The Contains check keeps the active list free of duplicates if a dequeued
					// comet is already listed.
					if (!GravityGame.ms_oActiveComets.Contains(comet))
					{
						GravityGame.ms_oActiveComets.Add(comet);
					}
				}
			}

			// The timer runs on scaled time, so a modifier of 2 halves the real wait and 0 freezes
			// it.
			this.m_fGravityWellSpawnTimer -= this.m_fGlobalTimerModifier * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Spawning waits until both curves have entries. The timer is refilled even when the
			// count is 0 or the pool is empty.
			if (this.m_fGravityWellSpawnTimer <= 0.0f && this.m_oSpawnWellDelayCurve.Keys.Count > 0 && this.m_oSpawnWellCountCurve.Keys.Count > 0)
			{
				this.m_fGravityWellSpawnTimer = this.m_oSpawnWellDelayCurve.GetValue(this.m_fTotalGameTime);
				// The cast truncates the curve value toward zero, for example 2.9 becomes 2.
				int nSpawnCount = (int)this.m_oSpawnWellCountCurve.GetValue(this.m_fTotalGameTime);

				while (nSpawnCount > 0)
				{
					nSpawnCount--;

					// When the free pool is empty the count still drops, so missing wells are
					// skipped rather than deferred.
					if (GravityGame.ms_oFreeGravityWells.Count > 0)
					{
						int nSecurityCount = 0;
						Vector2 temp = Globals.RandomWorldLocation();

						// Tries up to four more random spots while the candidate lies within 250
						// units of a living player. After the fourth retry the last spot is used
						// even if it is still too close.
						while (this.GetDistSqToClosestPlayer(temp) < 62500.0f)
						{
							temp = Globals.RandomWorldLocation();
							nSecurityCount++;

							if (nSecurityCount > 3)
							{
								break;
							}
						}

						GravityWell well = GravityGame.ms_oFreeGravityWells.Dequeue();
						// Size is drawn between 0.9 and 1.1.
						well.m_fSize = UtilityFunctions.RandBet(4.5f / 5.0f, 5.5f / 5.0f);
						well.Spawn(temp, false);
						GravityGame.ms_oActiveGravityWells.Add(well);
					}
				}
			}

			this.m_fSpaceVoidSpawnTimer -= this.m_fGlobalTimerModifier * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// Runs on the same pattern as the well block, but it uses the void curves and the
			// false flag of Spawn becomes true.
			if (this.m_fSpaceVoidSpawnTimer <= 0.0f && this.m_oSpawnVoidDelayCurve.Keys.Count > 0 && this.m_oSpawnVoidCountCurve.Keys.Count > 0)
			{
				this.m_fSpaceVoidSpawnTimer = this.m_oSpawnVoidDelayCurve.GetValue(this.m_fTotalGameTime);
				int nSpawnCount = (int)this.m_oSpawnVoidCountCurve.GetValue(this.m_fTotalGameTime);

				// Only Hard and Extreme may spawn voids, even if the void curves hold entries.
				if (Globals.CurrentDifficulty != Difficulty.Hard && Globals.CurrentDifficulty != Difficulty.Extreme)
				{
					nSpawnCount = 0;
				}

				while (nSpawnCount > 0)
				{
					nSpawnCount--;

					if (GravityGame.ms_oFreeGravityWells.Count > 0)
					{
						GravityWell well = GravityGame.ms_oFreeGravityWells.Dequeue();
						// Void size is drawn between 0.8 and 1.2 before placement, because the
						// border below depends on it.
						well.m_fSize = UtilityFunctions.RandBet(3.2f / 4.0f, 4.8f / 4.0f);
						// Keeps voids 110 times their size away from the world edges. For example,
						// size 1.2 gives a 132 unit border on each side.
						float fEdgeBorder = 40.0f * well.m_fSize * 2.75f;
						Vector2 temp = new Vector2(UtilityFunctions.RandBet(Globals.WorldMin.X + fEdgeBorder, Globals.WorldMax.X - fEdgeBorder),
												UtilityFunctions.RandBet(Globals.WorldMin.Y + fEdgeBorder, Globals.WorldMax.Y - fEdgeBorder));

						int nSecurityCount = 0;

						// This retry loop checks against existing voids rather than players, with
						// the same 250 unit radius and the same limit of four retries.
						while (this.GetDistSqToClosestSpaceVoid(temp) < 62500.0f)
						{
							temp = new Vector2(UtilityFunctions.RandBet(Globals.WorldMin.X + fEdgeBorder, Globals.WorldMax.X - fEdgeBorder),
												UtilityFunctions.RandBet(Globals.WorldMin.Y + fEdgeBorder, Globals.WorldMax.Y - fEdgeBorder));

							nSecurityCount++;

							if (nSecurityCount > 3)
							{
								break;
							}
						}

						well.Spawn(temp, true);
						GravityGame.ms_oActiveGravityWells.Add(well);
					}
				}
			}
		}

		public int GetMultiplierRequisite(int nCurrentMultiplier)
		{
			// From multiplier 10 up, the requirement is so large that it cannot be reached.
			if (nCurrentMultiplier >= 10)
			{
				return 1000000000; // Any bigger and we're likely to overflow when we add a new one to the score
			}

			// Needs nCurrentMultiplier of at least 1 because the array index is n minus 1.
			// Math.Round rounds halves to even, so with a curve value of 0.5, n=3 gives 15 * 0.5 =
			// 7.5, which rounds to 8.
			int nReq = (int)(System.Math.Round(this.m_anMultiplierRequisite[nCurrentMultiplier - 1] * this.m_oMultiplierRequisiteCurve.GetValue(this.m_fTotalGameTime)));

			// Raises small results to n+1. For example, n=9 with a curve value of 0.1 gives
			// Round(4.5) = 4, which is raised to 10.
			if (nReq < nCurrentMultiplier + 1)
			{
				nReq = nCurrentMultiplier + 1; // To make sure we are always getting at least one more tokean
			}

			return nReq;
		}

		public int GetTokenCount()
		{
			int nTokens = (int)(System.Math.Round(this.m_oGameTokenCountCurve.GetValue(this.m_fTotalGameTime)));

			// For example, a curve value of 9 with 3 players gives 11 tokens.
			return nTokens + GravityGame.ms_oPlayerWells.Count - 1; // Add 1 more for each player after the first token guy, so that there are enough to go around
		}

		public void DrawDebug()
		{
			// Opens and closes its own sprite batch, so it must be called outside any other Begin
			// and End pair on GameCore.mSpriteBatch.
			GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			UtilityFunctions.DrawShadowedText(new Vector2(800, 75), 1.0f, "Time = " + this.m_fTotalGameTime.ToString() + " -- Timer Mod = " + this.m_fGlobalTimerModifier.ToString(), GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Center, Color.White);

			UtilityFunctions.DrawShadowedText(new Vector2(800, 100), 1.0f, "Spawn Delay", GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Center, Color.White);
			UtilityFunctions.DrawShadowedText(new Vector2(800, 125), 1.0f, this.m_fGravityWellSpawnTimer.ToString(), GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Center, Color.White);

			for (int i = 0; i < this.m_oSpawnWellDelayCurve.Keys.Count; i++)
			{
				Color c = Color.White;
				// Highlights in green the curve entry that GetClosestIndex picks for the current
				// game time.
				int nNow = this.m_oSpawnWellDelayCurve.GetClosestIndex(this.m_fTotalGameTime);
				if (nNow == i)
				{
					c = new Color((byte)0, (byte)255, (byte)0);
				}
				UtilityFunctions.DrawShadowedText(new Vector2(800, 150 + (i * 25)), 1.0f, this.m_oSpawnWellDelayCurve.Keys[i].ToString() + " - ", GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Right, c);
				UtilityFunctions.DrawShadowedText(new Vector2(800, 150 + (i * 25)), 1.0f, this.m_oSpawnWellDelayCurve.Values[i].ToString(), GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Left, c);
			}

			UtilityFunctions.DrawShadowedText(new Vector2(1000, 100), 1.0f, "Spawn Count", GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Center, Color.White);
			// The "Spawn Count" column header shows the total game time under its title, then
			// lists the well count curve entries.
			UtilityFunctions.DrawShadowedText(new Vector2(1000, 125), 1.0f, this.m_fTotalGameTime.ToString(), GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Center, Color.White);

			for (int i = 0; i < this.m_oSpawnWellCountCurve.Keys.Count; i++)
			{
				Color c = Color.White;
				int nNow = this.m_oSpawnWellCountCurve.GetClosestIndex(this.m_fTotalGameTime);
				if (nNow == i)
				{
					c = new Color((byte)0, (byte)255, (byte)0);
				}
				UtilityFunctions.DrawShadowedText(new Vector2(1000, 150 + (i * 25)), 1.0f, this.m_oSpawnWellCountCurve.Keys[i].ToString() + " - ", GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Right, c);
				UtilityFunctions.DrawShadowedText(new Vector2(1000, 150 + (i * 25)), 1.0f, this.m_oSpawnWellCountCurve.Values[i].ToString(), GameCore.mBasicFont, LorlaRix.GUI.TextAlign.Left, c);
			}

			GameCore.mSpriteBatch.End();
		}
	}
}
