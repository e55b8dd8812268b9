/*
 * Models an expanding ring of gravity around a fixed origin. Set registers a GravitySource in the
 * global GravitySource.Sources list whose boost band runs from Dist to Dist + Width. Each Update
 * accelerates the ring, moves the band outward, and shrinks both width and pull linearly to zero
 * over DecayTime, writing the new values into that source. Remove unregisters the source; the wave
 * becoming dead does not.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace Gravity.Game_Objects
{
    public class GravityShockwave
    {
        #region Private Fields
        private Vector2  m_oWaveOrigin;
        /// <summary>
        /// Inner radius of the moving band, measured from the origin.
        /// </summary>
        private float  m_fDist;
        private float  m_fVelocity;
        private float  m_fAcceleration;
        /// <summary>
        /// Band width at Set time; the live width decays from this value.
        /// </summary>
        private float  m_fInitialWidth;
        private float  m_fWidth;
        private float  m_fDecayTime;
        private float  m_fTime;
        private float  m_fGravityPower;
        private float m_fInitialGravityPower;
        /// <summary>
        /// Passed to the gravity source as its boost and not changed afterward.
        /// </summary>
        private float  m_fBoost;

        /// <summary>
        /// The source registered in GravitySource.Sources; Update moves its boost band and sets its
        /// pull.
        /// </summary>
        private GravitySource  m_oGravitySource;
        #endregion

        #region Public Field Accessors

        /// <summary>
        /// A wave is alive until its elapsed time reaches DecayTime; the default constructor sets
        /// both to 0, so an unset wave reports dead, and with a decay time of 0 Update never
        /// divides by it.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                if (m_fTime >= m_fDecayTime)
                    return false;
                return true;
            }
        }

        public Vector2 WaveOrigin
        {
            get
            {
                return m_oWaveOrigin;
            }
        }

        public float Velocity
        {
            get
            {
                return m_fVelocity;
            }
        }

        public float Acceleration
        {
            get
            {
                return m_fAcceleration;
            }
        }

        public float InitialWidth
        {
            get
            {
                return m_fInitialWidth;
            }
        }

        public float Width
        {
            get
            {
                return m_fWidth;
            }
        }

        public float DecayTime
        {
            get
            {
                return m_fDecayTime;
            }
        }

        public float Time
        {
            get
            {
                return m_fTime;
            }
        }

        public float GravityPower
        {
            get
            {
                return m_fGravityPower;
            }
        }

        public float InitialGravityPower
        {
            get
            {
                return m_fInitialGravityPower;
            }
        }

        public float Dist
        {
            get
            {
                return m_fDist;
            }
        }

        public GravitySource GravitySource
        {
            get
            {
                return m_oGravitySource;
            }
        }
        #endregion

        public GravityShockwave()
        {
            m_fTime = m_fDecayTime = 0;
        }

        public GravityShockwave(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, 
            float fAcceleration, float fInitialWidth, float fDecayTime,
            float fInitialGravityPower, float fBoost, GravitySourceCategory category)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialWidth, fDecayTime,
                fInitialGravityPower, fBoost, category);
        }

        /// <summary>
        /// Resets all state and creates and registers a new gravity source whose boost band runs
        /// from Dist to Dist + width; the argument named as a half width is stored as the full band
        /// width.
        /// </summary>
        public void Set(Vector2 oWaveOrigin, float fInitialDist, float fVelocity,
            float fAcceleration, float fInitialHalfWidth, float fDecayTime,
            float fInitialGravityPower, float fBoost, GravitySourceCategory category)
        {
            m_oWaveOrigin = oWaveOrigin;
            m_fDist = fInitialDist;
            m_fVelocity = fVelocity;
            m_fAcceleration = fAcceleration;
            m_fInitialWidth = m_fWidth = fInitialHalfWidth;
            m_fDecayTime = fDecayTime;
            m_fTime = 0;
            m_fInitialGravityPower = m_fGravityPower = fInitialGravityPower;
            m_fBoost = fBoost;

            m_oGravitySource = new GravitySource(m_oWaveOrigin, m_fGravityPower, m_fBoost, m_fDist, m_fDist + m_fWidth, false);
            m_oGravitySource.GravityCategory = Globals.GravCat_GravityWellExplosion;
            m_oGravitySource.DoNotApplyForceInCenter = true;

            // The category argument is the one the source keeps.
            m_oGravitySource.GravityCategory = category;

            GravitySource.Sources.Add(m_oGravitySource);
        }

        /// <summary>
        /// Velocity is advanced before distance, so distance moves with the new velocity: v 100, a
        /// -50 and dt 0.1 give v 95 and distance +9.5. Width and pull shrink linearly with elapsed
        /// time, so at 0.5 s of a 2 s decay both are at 75% of their initial values.
        /// </summary>
        public void Update(GameTime oGameTime)
        {
            if (IsAlive)
            {
                m_fVelocity += m_fAcceleration * (float)oGameTime.ElapsedGameTime.TotalSeconds;
                m_fDist += m_fVelocity * (float)oGameTime.ElapsedGameTime.TotalSeconds;
                m_fTime += (float)oGameTime.ElapsedGameTime.TotalSeconds;

                float fDecayFactor = 1f - m_fTime / m_fDecayTime;
                m_fWidth = m_fInitialWidth * fDecayFactor;
                m_fGravityPower = m_fInitialGravityPower * fDecayFactor;

                m_oGravitySource.GravityPull = m_fGravityPower;
                m_oGravitySource.MinBoostDist = m_fDist;
                m_oGravitySource.MaxBoostDist = m_fDist + m_fWidth;
            }
        }
        /// <summary>
        /// Unregisters the source; a dead wave stays in the global list until this is called.
        /// </summary>
        public void Remove()
        {
            GravitySource.Sources.Remove(m_oGravitySource);
        }
    }
}
