using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LorlaRix
{
    /// <summary>
    /// A simple GravitySource for points, Vector2, or particles, if they are within range of computation.
    /// </summary>
    public class GravitySource
    {

        /// <summary>
        /// A list of all GravitySources.  To use GravitySource.GetGravityAffectedVelocity(Vector2 vecCurrentPosition, Vector2 vecCurrentVelocity, GameTime gameTime, float fMaxSpeed, float fAffectScalar), this field must point to the Particles that should be affected by Gravity
        /// </summary>
        public static List<GravitySource> Sources = new List<GravitySource>();
        
        /// <summary>
        /// Maximum speed of All ParticleSources for Computation
        /// </summary>
        public static float ParticleMaxSpeed = 2000.0f;
        
        /// <summary>
        /// Number of Total GravitySource calls over all GravitySources
        /// </summary>
        public static int NumGravityCalls = 0;
        /// <summary>
        /// Number of Point-wise Containment Checks over all GravitySources
        /// </summary>
        public static int NumContaintmentChecks = 0;
        /// <summary>
        /// Number of Gravity Applications over all GravitySources
        /// </summary>
        public static int NumGravityApplications = 0;
        /// <summary>
        /// Number of Square Root Computations over all GravitySources
        /// </summary>
        public static int NumSquareRoots = 0;
        
        /// <summary>
        /// Clears / resets the GravitySource.Num*** fields.  This should be called at the end of each Wallclock cycle.
        /// </summary>
        public static void ClearCounts()
        {
            int iCount = 0;

            GravitySource.NumSquareRoots = iCount;
            GravitySource.NumGravityApplications = iCount;
            GravitySource.NumContaintmentChecks = iCount;
            GravitySource.NumGravityCalls = iCount;
        }

        /// <summary>
        /// Processes Gravity in GravitySource.Sources
        /// </summary>
        /// <param name="vecCurrentPosition">the current position of the passive experiencing gravity</param>
        /// <param name="vecCurrentVelocity">the current velocity of the passive experiencing gravity</param>
        /// <param name="gameTime">the gameTime for this cycle</param>
        /// <param name="fMaxSpeed">the maximum speed of the passive experiencing gravity</param>
        /// <param name="fAffectScalar">the amount to scale the effect of gravity for this GravitySource</param>
        /// <returns>a GravityReturnData object containing information about how this gravity affects the passive</returns>
        public static GravityReturnData GetGravityAffectedVelocity(Vector2 vecCurrentPosition, Vector2 vecCurrentVelocity, GameTime gameTime, float fMaxSpeed, float fAffectScalar)
        {
            // Uses the shared static Sources list and lets every category interact.
            return GetGravityAffectedVelocity(Sources, vecCurrentPosition, vecCurrentVelocity, gameTime, fMaxSpeed, fAffectScalar, GravitySourceCategory.AllCategories);
        }

        /// <summary>
        /// Processes Gravity in GravitySource.Sources
        /// </summary>
        /// <param name="vecCurrentPosition">the current position of the passive experiencing gravity</param>
        /// <param name="vecCurrentVelocity">the current velocity of the passive experiencing gravity</param>
        /// <param name="gameTime">the gameTime for this cycle</param>
        /// <param name="fMaxSpeed">the maximum speed of the passive experiencing gravity</param>
        /// <param name="fAffectScalar">the amount to scale the effect of gravity for this GravitySource</param>
        /// <param name="interactionBits">the bits describing this GravitySource's interactions with particles</param>
        /// <returns>a GravityReturnData object containing information about how this gravity affects the passive</returns>
        public static GravityReturnData GetGravityAffectedVelocity(Vector2 vecCurrentPosition, Vector2 vecCurrentVelocity, GameTime gameTime, float fMaxSpeed, float fAffectScalar, GravitySourceCategory interactionBits)
        {
            return GetGravityAffectedVelocity(Sources, vecCurrentPosition, vecCurrentVelocity, gameTime, fMaxSpeed, fAffectScalar, interactionBits);
        }

        /// <summary>
        /// Processes Gravity in this list of GravitySources
        /// </summary>
        /// <param name="oSources">a list of GravitySources to process</param>
        /// <param name="vecCurrentPosition">the current position of the passive experiencing gravity</param>
        /// <param name="vecCurrentVelocity">the current velocity of the passive experiencing gravity</param>
        /// <param name="gameTime">the gameTime for this cycle</param>
        /// <param name="fMaxSpeed">the maximum speed of the passive experiencing gravity</param>
        /// <param name="fAffectScalar">the amount to scale the effect of gravity for this GravitySource</param>
        /// <returns>a GravityReturnData object containing information about how this gravity affects the passive</returns>
        public static GravityReturnData GetGravityAffectedVelocity(List<GravitySource> oSources, Vector2 vecCurrentPosition, Vector2 vecCurrentVelocity, GameTime gameTime, float fMaxSpeed, float fAffectScalar)
        {
            return GetGravityAffectedVelocity(oSources, vecCurrentPosition, vecCurrentVelocity, gameTime, fMaxSpeed, fAffectScalar, GravitySourceCategory.AllCategories);
        }
        /// <summary>
        /// Processes Gravity in this list of GravitySources
        /// </summary>
        /// <param name="oSources">a list of GravitySources to process</param>
        /// <param name="vecCurrentPosition">the current position of the passive experiencing gravity</param>
        /// <param name="vecCurrentVelocity">the current velocity of the passive experiencing gravity</param>
        /// <param name="gameTime">the gameTime for this cycle</param>
        /// <param name="fMaxSpeed">the maximum speed of the passive experiencing gravity</param>
        /// <param name="fAffectScalar">the amount to scale the effect of gravity for this GravitySource</param>
        /// <param name="interactionBits">the bits describing this GravitySource's interactions with particles</param>
        /// <returns>a GravityReturnData object containing information about how this gravity affects the passive</returns>
        public static GravityReturnData GetGravityAffectedVelocity(List<GravitySource> oSources, Vector2 vecCurrentPosition, Vector2 vecCurrentVelocity, GameTime gameTime, float fMaxSpeed, float fAffectScalar, GravitySourceCategory interactionBits)
        {
            // GravityReturnData is filled field by field before use, so every one of its fields
            // must be assigned here. A field added to the struct must also be set in this block.
            GravityReturnData oToReturn;

            oToReturn.bRemoveNow = false;
            oToReturn.oGreatestAppliedGravitySource = null;
            // These defaults are the result when nothing applies: the velocity is unchanged, there
            // is no source, nothing is removed and the force is zero.
            oToReturn.vecNewVelocity = vecCurrentVelocity;
            oToReturn.fGreatestAppliedGravityForce = 0;




            // Counted once per call, even when the list is empty.
            NumGravityCalls++;

            // An empty list also skips the speed clamp at the end, so an incoming velocity above
            // fMaxSpeed is returned unchanged.
            if (oSources.Count > 0)
            {




                for (int i = 0; i < oSources.Count; i++)
                {
                    // A source applies only when it shares at least one category bit with
                    // interactionBits. A source whose GravityCategory has no bits set is never
                    // applied.
                    if ((interactionBits & oSources[i].GravityCategory) != 0)
                    {
                        // vecDist points from the passive toward the source. Its squared length is
                        // taken before Normalize, so only the direction is kept afterwards.
                        Vector2 vecDist = (oSources[i].Position - vecCurrentPosition);
                        float fDistanceSq = vecDist.LengthSquared();
                        vecDist.Normalize();

                        

                        NumContaintmentChecks++;
                        // If the passive sits exactly on the source, the direction is undefined,
                        // so that source is skipped entirely and does not count as an application.
                        if (fDistanceSq != 0)
                        {
                            // Range checks use squared distances so that no square root is needed.
                            // The outer edge is inclusive.
                            if (fDistanceSq <= oSources[i].MaxBoostDistSq)
                            {


                                NumGravityApplications++;

                                // The pull is squared after scaling, and its sign comes only from
                                // GravityPull. For example, a pull of -3 with fAffectScalar 2
                                // gives -6, which squares to 36 and is negated to -36, so the
                                // passive is pushed away. A negative fAffectScalar with a positive
                                // pull still attracts.
                                float fGravityPull = oSources[i].GravityPull * fAffectScalar;

                                float fScale;

                                fScale = fGravityPull * fGravityPull;

                                if (oSources[i].GravityPull < 0)
                                {
                                    fScale = -fScale;
                                }

                                // Inner zone, strictly inside MinBoostDistSq: the full Boost and
                                // MaxRotation apply with no distance falloff.
                                if (fDistanceSq < oSources[i].MinBoostDistSq)
                                {
                                    if (!oSources[i].DoNotApplyForceInCenter)
                                    {
                                        if (oSources[i].ApplyRotation)
                                        {
                                            vecDist = Vector2.Transform(vecDist, Matrix.CreateRotationZ(oSources[i].RotationDirection * oSources[i].MaxRotation));
                                        }

                                        fScale *= oSources[i].Boost;
                                    }
                                    else
                                    {
                                        // A zero scale adds no velocity and can never beat the
                                        // current greatest force. The deactivation check below
                                        // still runs.
                                        fScale = 0;
                                    }

                                    // Returning early skips the remaining sources and the speed
                                    // clamp. The velocity keeps whatever earlier sources added,
                                    // and this source is reported even if another source pulled
                                    // harder.
                                    if (oSources[i].DeactiveObjectsInCenter)
                                    {
                                        oToReturn.oGreatestAppliedGravitySource = oSources[i];
                                        oToReturn.bRemoveNow = true;

                                        return oToReturn;
                                    }


                                }
                                else
                                {
                                    // The square root is only taken in the falloff band between
                                    // MinBoostDist and MaxBoostDist.
                                    NumSquareRoots++;

                                    float fActualDist = (float)Math.Sqrt(fDistanceSq);

                                    // fDistAmount is 1 at MinBoostDist and 0 at MaxBoostDist. With
                                    // min 50, max 250 and a distance of 100: 1 - 50/200 = 0.75. A
                                    // Boost of 4 then gives Lerp(1, 4, 0.75) = 3.25. The unsquared
                                    // MinBoostDist and MaxBoostDist are used here, while the
                                    // squared values decide the zone.
                                    float fDistAmount = 1.0f - (fActualDist - oSources[i].MinBoostDist) / (oSources[i].MaxBoostDist - oSources[i].MinBoostDist);

                                    if (oSources[i].ApplyRotation) //closer to the center rotates nearer to max, farther away nearer to min
                                    {
                                        // The angle is in radians. Its sign, and so the turn
                                        // direction, comes from RotationDirection.
                                        vecDist = Vector2.Transform(vecDist, Matrix.CreateRotationZ(oSources[i].RotationDirection *  MathHelper.Lerp(oSources[i].MinRotation, oSources[i].MaxRotation, fDistAmount)));
                                    }

                                    fScale *= MathHelper.Lerp(1, oSources[i].Boost, fDistAmount);
                                }

                                // Only the strongest single source by magnitude is kept. On a tie,
                                // the earlier source in the list wins.
                                if (Math.Abs(fScale) > oToReturn.fGreatestAppliedGravityForce)
                                {
                                    oToReturn.fGreatestAppliedGravityForce = Math.Abs(fScale);
                                    oToReturn.oGreatestAppliedGravitySource = oSources[i];
                                }

                                if (fScale != 0)
                                {
                                    // The step is scaled by the elapsed seconds. For example,
                                    // fScale 36 at 1/60 s adds 0.6 to the speed along vecDist.
                                    oToReturn.vecNewVelocity += vecDist * fScale * (float)gameTime.ElapsedGameTime.TotalSeconds;
                                }
                            }
                        }
                    }
                }



                // The clamp runs once, after all sources are summed. It uses the caller's
                // fMaxSpeed, not ParticleMaxSpeed, and compares squares to avoid a root.
                if (oToReturn.vecNewVelocity.LengthSquared() > fMaxSpeed * fMaxSpeed)
                {
                    oToReturn.vecNewVelocity = UtilityFunctions.ScaleVectorToLength(oToReturn.vecNewVelocity, fMaxSpeed);
                }
            }

            



            return oToReturn;
        }

        private Vector2 m_oPosition = Vector2.Zero;
        /// <summary>
        /// The position of the GravitySource
        /// </summary>
        public Vector2 Position
        {
            get { return m_oPosition; }
            set { m_oPosition = value; }
        }

        private float m_fGravityPull;
        private float m_fGravityPullSq;
        /// <summary>
        /// The amount of gravity pull maximally active from this point to any particle/point
        /// </summary>
        public float GravityPull
        {
            get { return m_fGravityPull; }
            set
            {
                m_fGravityPull = value;
                // The squared cache is refreshed on every set so that it never lags behind
                // GravityPull.
                m_fGravityPullSq = m_fGravityPull * m_fGravityPull;
            }
        }
        /// <summary>
        /// GravityPull * GravityPull
        /// </summary>
        public float GravityPullSq
        {
            get { return m_fGravityPullSq; }
        }

        private float m_fBoost;
        /// <summary>
        /// The possible multiplier of GravityForce from this point to any particle/point
        /// </summary>
        public float Boost
        {
            get { return m_fBoost; }
            set { m_fBoost = value; }
        }

        private float m_fMinBoostDist;
        private float m_fMinBoostDistSq;
        /// <summary>
        /// Any squared distance less than or equal to this value does not have a distance scalar, and maximal gravity force applied
        /// </summary>
        public float MinBoostDist
        {
            get { return m_fMinBoostDist; }
            set
            {
                m_fMinBoostDist = value;
                m_fMinBoostDistSq = m_fMinBoostDist * m_fMinBoostDist;
            }
        }
        /// <summary>
        /// Any distance squared less than or equal to this value does not have a distance scalar, and maximal gravity force applied
        /// </summary>
        public float MinBoostDistSq
        {
            get { return m_fMinBoostDistSq; }
            // This writes only the squared cache, so MinBoostDist and MinBoostDistSq can disagree.
            // The zone tests use this value, while the falloff uses MinBoostDist.
            set { m_fMinBoostDistSq = value; }
        }

        private float m_fMaxBoostDist;
        private float m_fMaxBoostDistSq;
        /// <summary>
        /// Any squared distance greater than this value does not have a distance scalar, and no force of gravity applied
        /// </summary>
        public float MaxBoostDist
        {
            get { return m_fMaxBoostDist; }
            set
            {
                m_fMaxBoostDist = value;
                m_fMaxBoostDistSq = m_fMaxBoostDist * m_fMaxBoostDist;
            }
        }
        /// <summary>
        /// Any distance squared greater than this value does not have a distance scalar, and no force of gravity applied
        /// </summary>
        public float MaxBoostDistSq
        {
            get { return m_fMaxBoostDistSq; }
            // This writes only the squared cache, so MaxBoostDist and MaxBoostDistSq can disagree.
            // The range test uses this value, while the falloff uses MaxBoostDist.
            set { m_fMaxBoostDistSq = value; }
        }
        
        private object m_oTag = null;
        /// <summary>
        /// A tag for this GravitySource.  Recommended that this be some kind of ID
        /// </summary>
        public object Tag
        {
            get { return m_oTag; }
            set { m_oTag = value; }
        }
        
        private bool m_bDeactiveParticleInCenter;
        /// <summary>
        /// Determines whether a particle is deactivated if it is within the MinBoostDistSq
        /// 
        /// NOTE: Specifically only works with ParticleSource's
        /// </summary>
        public bool DeactiveObjectsInCenter
        {
            get { return m_bDeactiveParticleInCenter; }
            set { m_bDeactiveParticleInCenter = value; }
        }
        
        private bool m_bDoNotApplyForceInCenter;
        /// <summary>
        /// If true, no force is applied to objects within MinBoostDist of the source
        /// </summary>
        public bool DoNotApplyForceInCenter
        {
            get { return m_bDoNotApplyForceInCenter; }
            set { m_bDoNotApplyForceInCenter = value; }
        }
        
        private bool m_bApplyRotation = false;
        /// <summary>
        /// Determines whether any object attracted to gravity also has the vector modified between MinRotation and MaxRotation according to a Lerp
        /// </summary>
        public bool ApplyRotation
        {
            get { return m_bApplyRotation; }
            set { m_bApplyRotation = value; }
        }
        
        /// <summary>
        /// The sign chooses the rotation direction, and the magnitude also multiplies the angle.
        /// </summary>
        private float m_fRotationDirection = 1;
        /// <summary>
        /// Specifies whether to rotate clockwise or counterclockwise if ApplyRotation is true
        /// </summary>
        public float RotationDirection
        {
            get { return m_fRotationDirection; }
            set { m_fRotationDirection = value; }
        }
        
        /// <summary>
        /// Radians, used at MaxBoostDist. The default is 0.05.
        /// </summary>
        private float m_fMinRotation = 0.05f;
        /// <summary>
        /// Specifies the minimum rotation to apply when particles are at MaxBoostDist to the source
        /// </summary>
        public float MinRotation
        {
            get { return m_fMinRotation; }
            set { m_fMinRotation = value; }
        }
        
        /// <summary>
        /// Radians, used at MinBoostDist and throughout the inner zone. The default is 1.0.
        /// </summary>
        private float m_fMaxRotation = 1.0f;
        /// <summary>
        /// Specifies the maximum rotation to apply when particles are at MinBoostDist to the source
        /// </summary>
        public float MaxRotation
        {
            get { return m_fMaxRotation; }
            set { m_fMaxRotation = value; }
        }

        private GravitySourceCategory m_eGravityCategory = GravitySourceCategory.AllCategories;
        /// <summary>
        /// The category bits of this GravitySource; only passives with matching interaction bits are affected
        /// </summary>
        public GravitySourceCategory GravityCategory
        {
            get { return m_eGravityCategory; }
            set { m_eGravityCategory = value; }
        }
        
        /// <summary>
        /// Creates a new GravitySource
        /// </summary>
        /// <param name="oInitPos">Initial Position</param>
        /// <param name="fGravityPull">Gravity Pull Exerted by this Point</param>
        /// <param name="fBoost">Possible Boost Over Gravity Pull Exerted by this Point</param>
        /// <param name="fMinBoostDist">Min Distance That No Distance Scalar Exists</param>
        /// <param name="fMaxBoostDist">Max Distance That No Distance Scalar Exists</param>
        /// <param name="bDeactiveParticleInCenter">Are Particles Deactivated if they reach this GravitySource</param>
        public GravitySource(Vector2 oInitPos, float fGravityPull, float fBoost, float fMinBoostDist, float fMaxBoostDist, bool bDeactiveParticleInCenter)
        {
            // Rotation settings, DoNotApplyForceInCenter, GravityCategory and Tag are not
            // parameters and keep their field defaults.
            m_oPosition = oInitPos;
            m_fGravityPull = fGravityPull;
            m_fGravityPullSq = m_fGravityPull * m_fGravityPull;
            m_fBoost = fBoost;

            m_fMinBoostDist = fMinBoostDist;
            m_fMinBoostDistSq = m_fMinBoostDist * m_fMinBoostDist;
            m_fMaxBoostDist = fMaxBoostDist;
            m_fMaxBoostDistSq = m_fMaxBoostDist * m_fMaxBoostDist;

            m_bDeactiveParticleInCenter = bDeactiveParticleInCenter;
        }

        /// <summary>
        /// Sets a GravitySource (re-creates it)
        /// </summary>
        /// <param name="oInitPos">Initial Position</param>
        /// <param name="fGravityPull">Gravity Pull Exerted by this Point</param>
        /// <param name="fBoost">Possible Boost Over Gravity Pull Exerted by this Point</param>
        /// <param name="fMinBoostDist">Min Distance That No Distance Scalar Exists</param>
        /// <param name="fMaxBoostDist">Max Distance That No Distance Scalar Exists</param>
        /// <param name="bDeactiveParticleInCenter">Are Particles Deactivated if they reach this GravitySource</param>
        public void Set(Vector2 oInitPos, float fGravityPull, float fBoost, float fMinBoostDist, float fMaxBoostDist, bool bDeactiveParticleInCenter)
        {
            // Only these fields are reassigned. Rotation settings, DoNotApplyForceInCenter,
            // GravityCategory and Tag keep their current values, so a reused source carries them
            // over.
            m_oPosition = oInitPos;
            m_fGravityPull = fGravityPull;
            m_fGravityPullSq = m_fGravityPull * m_fGravityPull;
            m_fBoost = fBoost;

            m_fMinBoostDist = fMinBoostDist;
            m_fMinBoostDistSq = m_fMinBoostDist * m_fMinBoostDist;
            m_fMaxBoostDist = fMaxBoostDist;
            m_fMaxBoostDistSq = m_fMaxBoostDist * m_fMaxBoostDist;

            m_bDeactiveParticleInCenter = bDeactiveParticleInCenter;
        }

        /// <summary>
        /// A String version of this GravitySource.
        /// </summary>
        /// <returns>the string version of this GravitySource</returns>
        public override string ToString()
        {
            return "Gravity Source";
        }
    }
}
