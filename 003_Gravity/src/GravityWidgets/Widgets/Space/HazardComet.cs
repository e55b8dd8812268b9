/*
 * Runs a comet hazard: a sprite launched from outside the camera view toward a given position,
 * steered each frame by gravity-well and well-explosion sources, and leaving a particle trail
 * behind it. The comet dies when gravity reports it should be removed, which grows a gravity well
 * it merges into. It also dies when it touches a live player well, or when it is out of view after
 * a short grace period. While a player well is the strongest source acting on it, the comet
 * remembers that player for six seconds, and HitPlayer and HitGravityWell use this to award
 * redirection score. Launch, Update and the hit methods share bIsAlive, which gates all work.
 */
using System;
using LorlaRix;
using LorlaRix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Gravity.Game_Objects;

namespace Gravity.Editing.Widgets.Space
{
    public class Comet : GameObject
    {
        const float mc_fMinVel = 200.0f;
        const float mc_fMaxVel = 300.0f;
        const float mc_fTrailSpread = 0.1f;

        /// <summary>
        /// Seconds after launch during which the out-of-view check is skipped.
        /// </summary>
        public const float mc_fDestroyDelay = 0.5f;
        /// <summary>
        /// Added to a gravity well's size when the comet merges into it.
        /// </summary>
        public const float mc_fGravityWellMergeAmount = 0.25f;
        public const float mc_fBaseScale = 1.0f;

        ParticleSystem         m_oParticleSystem;
        float                  m_fTrailAngle;
        public float           m_fDestroyDelayTimer;
        /// <summary>
        /// The player well that most recently pulled hardest on the comet;
        /// m_fCosmicRedirectionTimer counts down the window in which that player can score from the
        /// comet's hits.
        /// </summary>
        public PlayerWell      m_oCosmicRedirectionPlayer;
        public float           m_fCosmicRedirectionTimer;


        public Comet(ParticleSystem trail)
        {
            m_oParticleSystem = trail;
            // Starts dead; only Launch makes it active, and Update does nothing until then.
            bIsAlive = false;
            mColor = Color.White.ToVector3();
            SpriteTexture = GameCore.mContent.Load<Texture2D>("Textures\\EnergyTouch");
        }

        public void Destroy()
        {
            bIsAlive = false;
            GravityGame.ms_oCometHitGravityWellPS.AddParticles(mPosition.Vec3ToVec2());
        }

        public void HitPlayer(PlayerWell playerWell)
        {
            // The redirecting player scores only if all of these hold: the window is open, that
            // player is not the one hit, their last charge explosion had amount exactly 1.0, and
            // it was at most 2 s ago. The 5000 points show offset by 30 in Y from the hit player.
            if (m_fCosmicRedirectionTimer > 0.0f && m_oCosmicRedirectionPlayer != playerWell && m_oCosmicRedirectionPlayer != null &&
                m_oCosmicRedirectionPlayer.m_fLastChargeExplodeAmount == 1.0f  && m_oCosmicRedirectionPlayer.m_fTimeSinceLastChargeExplode <= 2.0f)
            {
                Accomplishments.UpdateSpecificAccomplishment(m_oCosmicRedirectionPlayer, AccomplishmentID.CosmicRedirection);
                m_oCosmicRedirectionPlayer.AddScore(5000, false, true, playerWell.ScaledScreenLocation + new Vector2(0.0f, 30.0f));
            }
            GravityGame.ms_oCometHitPlayerPS.AddParticles(mPosition.Vec3ToVec2());
        }

        public void HitGravityWell(GravityWell gravityWell)
        {
            // Same conditions as HitPlayer, but with no player to differ from; the bonus is 2000
            // and shows near the comet.
            if (m_fCosmicRedirectionTimer > 0.0f && m_oCosmicRedirectionPlayer != null &&
                m_oCosmicRedirectionPlayer.m_fLastChargeExplodeAmount == 1.0f && m_oCosmicRedirectionPlayer.m_fTimeSinceLastChargeExplode <= 2.0f)
            {
                m_oCosmicRedirectionPlayer.AddScore(2000, false, true, ScaledScreenLocation + new Vector2(0.0f, 30.0f));
            }
        }

        public void Launch(Vector2 widgetPosition)
        {
            // A comet already in flight ignores further launches.
            if (bIsAlive == true)
                return;

            bIsAlive = true;
            m_fDestroyDelayTimer = mc_fDestroyDelay;
            // The spawn point lies 50 units outside the camera extents, and its other coordinate
            // is picked across the extents widened by the same 50.
            float fOffscreenOffset = 50.0f;

            OrthoCamera oCamera = GameCore.mCamera as OrthoCamera;
            float fMinX = oCamera.MinXExtent;
            float fMaxX = oCamera.MaxXExtent;
            float fMinY = oCamera.MinYExtent;
            float fMaxY = oCamera.MaxYExtent;

            switch (GameCore.mRandom.Next(2))
            {
                case 0: mPosition = new Vector3(fMinX - fOffscreenOffset, UtilityFunctions.RandBet(fMinY - fOffscreenOffset, fMaxY + fOffscreenOffset), 0.0f); break;
                case 1: mPosition = new Vector3(fMaxX + fOffscreenOffset, UtilityFunctions.RandBet(fMinY - fOffscreenOffset, fMaxY + fOffscreenOffset), 0.0f); break;
                case 2: mPosition = new Vector3(UtilityFunctions.RandBet(fMinX - fOffscreenOffset, fMaxX + fOffscreenOffset), fMinY - fOffscreenOffset, 0.0f); break;
                case 3: mPosition = new Vector3(UtilityFunctions.RandBet(fMinX - fOffscreenOffset, fMaxX + fOffscreenOffset), fMaxY + fOffscreenOffset, 0.0f); break;
            }

            // Aims straight at the target; speed is 200 to 300 times 0.8, i.e. 160 to 240, before
            // gravity bends the path.
            mVelocity = widgetPosition.Vec2ToVec3() - mPosition;
            mVelocity.Normalize();
            mVelocity *= UtilityFunctions.RandBet(mc_fMinVel, mc_fMaxVel) * 0.8f;
        }

        public override void Update(GameTime gameTime)
        {
            if (bIsAlive == false)
                return;

            ObjectScale = mc_fBaseScale * Globals.CurrentSpriteScaling;
            const float fTrailSpread = mc_fTrailSpread;

            // Only gravity-well and well-explosion sources act on the comet; the returned velocity
            // replaces the current one before base.Update runs.
            GravityReturnData oReturnData = GravitySource.GetGravityAffectedVelocity(mPosition.Vec3ToVec2(), mVelocity.Vec3ToVec2(), gameTime, mc_fMaxVel, fTrailSpread, Globals.GravCat_GravityWell | Globals.GravCat_GravityWellExplosion);
            mVelocity = oReturnData.vecNewVelocity.Vec2ToVec3();
            if (oReturnData.bRemoveNow == true)
            {
                // The strongest source's well grows only if its tag is a GravityWell that is not
                // void; any removal still ends with particles, sound and a dead comet.
                if (oReturnData.oGreatestAppliedGravitySource != null && oReturnData.oGreatestAppliedGravitySource.Tag is GravityWell && (oReturnData.oGreatestAppliedGravitySource.Tag as GravityWell).m_bVoid == false)
                {
                    (oReturnData.oGreatestAppliedGravitySource.Tag as GravityWell).m_fSize += mc_fGravityWellMergeAmount;
                    HitGravityWell(oReturnData.oGreatestAppliedGravitySource.Tag as GravityWell);
                }
                GravityGame.ms_oCometHitGravityWellPS.AddParticles(mPosition.Vec3ToVec2());
                Sounds.PlayCue("CometMerge");
                bIsAlive = false;
                return;
            }

            // Every frame a player well is the strongest source restarts the 6 s window; on other
            // frames the window counts down by elapsed time.
            if (oReturnData.oGreatestAppliedGravitySource != null && oReturnData.oGreatestAppliedGravitySource.Tag is PlayerWell)
            {
                m_oCosmicRedirectionPlayer = oReturnData.oGreatestAppliedGravitySource.Tag as PlayerWell;
                m_fCosmicRedirectionTimer = 6.0f;
            }
            else if (m_fCosmicRedirectionTimer > 0.0f)
            {
                m_fCosmicRedirectionTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }


            base.Update(gameTime);

            // The trail points opposite the travel direction, spread ±0.1 rad; moving at angle 0
            // emits between about -3.24 and -3.04 rad.
            m_fTrailAngle = UtilityFunctions.GetAngleOfVector(Vector2.Normalize(mVelocity.Vec3ToVec2())) - (float)Math.PI;
            m_oParticleSystem.AngularSpread = new FloatRange(m_fTrailAngle - mc_fTrailSpread, m_fTrailAngle + mc_fTrailSpread);
            m_oParticleSystem.AddParticles(mPosition.Vec3ToVec2());


            // Launch places the comet outside the view, so it is not culled for the first 0.5 s;
            // after that it dies as soon as it is out of view.
            if (m_fDestroyDelayTimer <= 0.0f)
            {
                if (IsInViewFrustum == false)
                    bIsAlive = false;
            }
            else
            {
                m_fDestroyDelayTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // See if we have hit any player wells:
            for (int i = 0; i < GravityGame.ms_oPlayerWells.Count; i++)
            {
                if (GravityGame.ms_oPlayerWells[i].bIsAlive)
                {
                    // Compares squared distances to avoid a square root; a hit counts within 80%
                    // of the player's collision distance, e.g. 50 gives 40 and a squared threshold
                    // of 1600.
                    float fDistance = Vector2.DistanceSquared(GravityGame.ms_oPlayerWells[i].mPosition.Vec3ToVec2(), mPosition.Vec3ToVec2());
                    float fPlayerCollisionDistance = GravityGame.ms_oPlayerWells[i].CurrentCollisionDistance * 0.8f;
                    if (fDistance < fPlayerCollisionDistance * fPlayerCollisionDistance)
                    {
                        GravityGame.ms_oPlayerWells[i].HitByComet();
                        GravityGame.ms_oCometHitGravityWellPS.AddParticles(mPosition.Vec3ToVec2());
                        LorlaRix.Sensor.SensorXNAGamePad.SetVibration(GravityGame.ms_oPlayerWells[i].m_ePlayerIndex, 0.75f, 0.75f, 1.0f);
                        // The comet is marked dead before HitPlayer awards any bonus, and the
                        // return means it hits at most one player well per frame.
                        bIsAlive = false;
                        HitPlayer(GravityGame.ms_oPlayerWells[i]);
                        return;
                    }
                }
            }

        }
    }
}
