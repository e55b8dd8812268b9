using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LorlaRix.Graphics
{
    /// <summary>
    /// Simple Object to Store Information about a Shockwave to provide Updating / Looping.
    /// </summary>
    public class Shockwave
    {


        private Vector2 m_oWaveOrigin;
        /// <summary>
        /// The Origin of the Shockwave.
        /// </summary>
        public Vector2 WaveOrigin
        {
            get { return m_oWaveOrigin; }
        }

        /// <summary>
        /// The current radius of the wave. It grows in Update and is compared against the post
        /// process MaxDist in Render.
        /// </summary>
        private float m_fDist;

        private float m_fVelocity;
        /// <summary>
        /// The Velocity of the Shockwave
        /// </summary>
        public float Velocity
        {
            get { return m_fVelocity; }
        }

        private float m_fAcceleration;
        /// <summary>
        /// The Acceleration of the Shockwave
        /// </summary>
        public float Acceleration
        {
            get { return m_fAcceleration; }
        }

        private float m_fInitialHalfWidth;
        /// <summary>
        /// The Initial HalfWidth of the Shockwave
        /// </summary>
        public float InitialHalfWidth
        {
            get { return m_fInitialHalfWidth; }
        }

        private float m_fHalfWidth;
        /// <summary>
        /// The Current HalfWidth of the Shockwave (It decays over time)
        /// </summary>
        public float HalfWidth
        {
            get { return m_fHalfWidth; }
        }

        private float m_fDecayTime;
        /// <summary>
        /// The Decay-Time of the Shockwave
        /// </summary>
        public float DecayTime
        {
            get { return m_fDecayTime; }
        }

        private float m_fTime;
        /// <summary>
        /// The amount of Time that has passed since this Shockwave was created
        /// </summary>
        public float Time
        {
            get { return m_fTime; }
        }

        private float m_fDistortionPower;
        /// <summary>
        /// The Distortion Power of the Shockwave (Current Power - Decays over time)
        /// </summary>
        public float DistortionPower
        {
            get { return m_fDistortionPower; }
        }

        private float m_fInitialDistortionPower;
        /// <summary>
        /// The Distortion Power of the Shockwave (Initial Power)
        /// </summary>
        public float InitialDistortionPower
        {
            get { return m_fInitialDistortionPower; }
        }

        private Color m_oWaveColor;
        /// <summary>
        /// The WaveColor of the Shockwave
        /// </summary>
        public Color WaveColor
        {
            get { return m_oWaveColor; }
        }
        
        /// <summary>
        /// If False, the Shockwave is dead and should be destroyed or recreated when needed.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                // A DecayTime of zero or less makes the wave dead from the start.
                if (m_fTime >= m_fDecayTime)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Default Constructor which can be used with Set(...) later
        /// </summary>
        public Shockwave()
        {
            // Time 1 against DecayTime 0 makes this instance dead until Set is called, so Update
            // and Render do nothing.
            m_fDecayTime = 0;
            m_fTime = 1;
        }

        /// <summary>
        /// Constructs a new Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        public Shockwave(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime)
        {
            // Overloads without a power or color default to 0.25 and white.
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, 0.25f, Color.White);
        }

        /// <summary>
        /// Constructs a new Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        /// <param name="fInitialDistortionPower">The Strength of the Shockwave at its Creation</param>
        public Shockwave(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime, float fInitialDistortionPower)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, fInitialDistortionPower, Color.White);
        }

        /// <summary>
        /// Constructs a new Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        /// <param name="oWaveColor">The Wave's Color to Overlay on Top of the Distortion</param>
        public Shockwave(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime, Color oWaveColor)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, 0.25f, oWaveColor);
        }

        /// <summary>
        /// Constructs a new Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        /// <param name="fInitialDistortionPower">The Strength of the Shockwave at its Creation</param>
        /// <param name="oWaveColor">The Wave's Color to Overlay on Top of the Distortion</param>
        public Shockwave(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime, float fInitialDistortionPower, Color oWaveColor)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, fInitialDistortionPower, oWaveColor);
        }


        /// <summary>
        /// Sets this Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        public void Set(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, 0.25f, Color.White);
        }
        /// <summary>
        /// Sets this Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        /// <param name="fInitialDistortionPower">The Strength of the Shockwave at its Creation</param>
        public void Set(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime, float fInitialDistortionPower)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, fInitialDistortionPower, Color.White);
        }
        /// <summary>
        /// Sets this Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        /// <param name="oWaveColor">The Wave's Color to Overlay on Top of the Distortion</param>
        public void Set(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime, Color oWaveColor)
        {
            Set(oWaveOrigin, fInitialDist, fVelocity, fAcceleration, fInitialHalfWidth, fDecayTime, 0.25f, oWaveColor);
        }
        /// <summary>
        /// Sets this Shockwave with the Speicifc Input.
        /// </summary>
        /// <param name="oWaveOrigin">Origin of the Shockwave</param>
        /// <param name="fInitialDist">Initial Radius of the Shockwave</param>
        /// <param name="fVelocity">Velocity of the Shockwave</param>
        /// <param name="fAcceleration">Acceleration of the Shockwave</param>
        /// <param name="fInitialHalfWidth">Initial HalfWidth of the Shockwave</param>
        /// <param name="fDecayTime">DecayTime of the Shockwave</param>
        /// <param name="fInitialDistortionPower">The Strength of the Shockwave at its Creation</param>
        /// <param name="oWaveColor">The Wave's Color to Overlay on Top of the Distortion</param>
        public void Set(Vector2 oWaveOrigin, float fInitialDist, float fVelocity, float fAcceleration, float fInitialHalfWidth, float fDecayTime, float fInitialDistortionPower, Color oWaveColor)
        {
            m_oWaveOrigin = oWaveOrigin;
            m_fDist = fInitialDist;
            m_fVelocity = fVelocity;
            m_fAcceleration = fAcceleration;
            m_fInitialHalfWidth = fInitialHalfWidth;
            m_fHalfWidth = fInitialHalfWidth;
            m_fDecayTime = fDecayTime;
            // Resetting the time lets a dead instance be reused through Set.
            m_fTime = 0;
            m_fInitialDistortionPower = fInitialDistortionPower;
            m_fDistortionPower = fInitialDistortionPower;
            m_oWaveColor = oWaveColor;
        }

        /// <summary>
        /// Updates the Shockwave's Time
        /// </summary>
        /// <param name="oGameTime">The GameTime Object to use for Update Calculations</param>
        public void Update(GameTime oGameTime)
        {
            if (IsAlive)
            {
                // Velocity is advanced before distance, so the new velocity moves the wave this
                // frame. For example, v 100 with a 50 over 0.1 s gives v 105 and adds 10.5 to the
                // radius.
                m_fVelocity += m_fAcceleration * (float)oGameTime.ElapsedGameTime.TotalSeconds;
                m_fDist += m_fVelocity * (float)oGameTime.ElapsedGameTime.TotalSeconds;

                m_fTime += (float)oGameTime.ElapsedGameTime.TotalSeconds;

                // Width and power fall linearly to zero at DecayTime. For example, with DecayTime
                // 2 at time 0.5 the scale is 0.75, so a HalfWidth of 20 becomes 15. On the frame
                // that passes DecayTime the scale drops below zero, but IsAlive is then false, so
                // Render never uses those values.
                float fScale = 1.0f - (m_fTime / m_fDecayTime);
                m_fHalfWidth = m_fInitialHalfWidth * fScale;
                m_fDistortionPower = m_fInitialDistortionPower * fScale;
            }
        }

        /// <summary>
        /// Renders the Shockwave given a ShockwavePostProcess
        /// </summary>
        /// <param name="oShockwavePostProcess">The Shockwave PostProcess to process this Shockwave With.</param>
        public void Render(ShockwavePostProcess oShockwavePostProcess)
        {
            // A wave beyond MaxDist is not drawn but keeps aging. Only its time ends it.
            if (IsAlive && oShockwavePostProcess != null && m_fDist < oShockwavePostProcess.MaxDist)
            {
                oShockwavePostProcess.DistortionPower = DistortionPower;
                oShockwavePostProcess.WaveDist = m_fDist;
                oShockwavePostProcess.WaveHalfWidth = HalfWidth;
                oShockwavePostProcess.WaveOrigin = WaveOrigin;
                oShockwavePostProcess.WaveColor = WaveColor;


                // Each live wave is a separate full pass over the current render target with
                // non-premultiplied blending.
                oShockwavePostProcess.ApplyPostProcessToCurrentRenderTarget(BlendState.NonPremultiplied);
            }
        }
    }

    /// <summary>
    /// Shorthand Class to Update / Manage / Render Shockwaves
    /// </summary>
    public static class ShockwaveManager
    {



        private static List<Shockwave> ms_oShockwaves = new List<Shockwave>();
        /// <summary>
        /// Gets the active Shockwaves
        /// </summary>
        public static List<Shockwave> Shockwaves
        {
            // The live list itself is returned, so changes made through it alter what the manager
            // updates and renders.
            get { return ms_oShockwaves; }
        }

        /// <summary>
        /// Adds a Shockwave to the actively managed shockwaves
        /// </summary>
        /// <param name="oShockwave">The Shockwaves to add to the active shockwaves</param>
        public static void AddShockwave(Shockwave oShockwave)
        {
            // There is no duplicate check. The same instance added twice is updated twice per
            // cycle and ages twice as fast.
            ms_oShockwaves.Add(oShockwave);
        }

        /// <summary>
        /// Updates the Shockwave's in Manager
        /// </summary>
        /// <param name="oGameTime">the GameTime for this cycle</param>
        public static void UpdateShockwaves(GameTime oGameTime)
        {
            // Walking backwards keeps RemoveAt from shifting an unvisited wave into the current
            // index.
            for (int i = ms_oShockwaves.Count - 1; i >= 0; i--)
            {
                ms_oShockwaves[i].Update(oGameTime);

                if (!ms_oShockwaves[i].IsAlive)
                {
                    ms_oShockwaves.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Renders the Shockwave's in this Manager
        /// </summary>
        /// <param name="oShockwavePostProcess">=The Shockwave PostProcess to use to render with</param>
        public static void RenderShockwaves(ShockwavePostProcess oShockwavePostProcess)
        {
            // Waves are drawn in the order they were added. A null post process makes every Render
            // call a no-op.
            for (int i = 0; i < ms_oShockwaves.Count; i++)
            {
                ms_oShockwaves[i].Render(oShockwavePostProcess);
            }
        }
    }
}
