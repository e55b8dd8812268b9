/*
 * Represents a pooled token that, once attached to a PlayerWell, flies from a start point into an
 * orbit around that well while its colour blends to the well's attached colour. Attach resets
 * state, takes its start position and colour from the parent token or from the well, increments
 * the well's token count and picks a random elliptical orbit. Update advances the orbit each
 * frame, widens and speeds it and enlarges the token while the well's explode charge is positive,
 * and for the first second blends position and colour from a drifting start point toward the orbit
 * point. Destroy queues the token in GravityGame's free queue and removes it from the active list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using LorlaRix;

namespace Gravity.Game_Objects
{
    public class PlayerToken : GameObject
    {
        #region Members

        /// <summary>
        /// Length of the attach blend in seconds.
        /// </summary>
        const float mc_fTotalAttachTime = 1.0f;
        float m_fAttachedRotationSpeed = 0.0f;
        float m_fAttachedRotationPosition = 0.0f;
        float m_fAttachedRotationDistance = 0.0f;
        /// <summary>
        /// Per-axis multipliers on the orbit radius; Attach sets each component between 0.5 and 1.5
        /// in size, so the orbit is an ellipse.
        /// </summary>
        Vector2 m_oAttachedRotationVector = Vector2.Zero;

        float m_fAttachTimer = 0.0f;
        float m_fAttachPerc = 0.0f;

        Vector3 mAttachStartColor = Vector3.Zero;
        Vector3 mAttachTargetColor = Vector3.Zero;
        Vector3 mAttachStartPosition = Vector3.Zero;
        Vector3 mAttachTargetPosition = Vector3.Zero;
        Vector3 mAttachStartVelocity = Vector3.Zero;

        /// <summary>
        /// Multiplied by Globals.CurrentSpriteScaling every Update.
        /// </summary>
        float m_fBaseScale = 0.3f;

        #endregion

        #region Constructors

        public PlayerToken()
        {
            SpriteTexture = GameCore.mContent.Load<Texture2D>("Textures\\EnergyTouch");
        }

        #endregion

        #region Public Methods

        public void Attach(GameToken parentToken, PlayerWell playerWell)
        {
            bIsAlive = true;
            m_fAttachTimer = mc_fTotalAttachTime;
            m_fAttachPerc = 0.0f;

            // Random velocity of up to 275 per axis, which drifts the start point during the
            // blend.
            mVelocity = mAttachStartVelocity = new Vector3(UtilityFunctions.RandBet(-275.0f, 275.0f), UtilityFunctions.RandBet(-275.0f, 275.0f), 0.0f);

            mTag = playerWell;
            mAlpha = 1.0f;

            if (parentToken != null)
            {
                mColor = mAttachStartColor = parentToken.mColor.Value;
                mPosition = mAttachStartPosition = parentToken.mPosition;
            }
            else
            {
                mColor = mAttachStartColor = playerWell.mColor.Value;
                mPosition = mAttachStartPosition = playerWell.mPosition;
            }

            // Colour and position the blend ends at; Update then moves the target along the orbit.
            mAttachTargetColor = playerWell.GetAttachedColor().ToVector3();
            mAttachTargetPosition = playerWell.mPosition;

            playerWell.m_nNumTokens++;

            m_fAttachedRotationPosition = UtilityFunctions.RandBet(0.0f, MathHelper.TwoPi);
            m_oAttachedRotationVector = Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ(UtilityFunctions.RandBet(0.0f, MathHelper.TwoPi)));

            // Pushes each component 0.5 further from zero, for example (0.6, -0.8) becomes (1.1,
            // -1.3).
            if (m_oAttachedRotationVector.X < 0)
                m_oAttachedRotationVector.X -= 0.5f;
            else
                m_oAttachedRotationVector.X += 0.5f;

            if (m_oAttachedRotationVector.Y < 0)
                m_oAttachedRotationVector.Y -= 0.5f;
            else
                m_oAttachedRotationVector.Y += 0.5f;

            // Orbit radius is taken from the well when attaching and not read again.
            m_fAttachedRotationDistance = playerWell.CurrentOrbitDistance;
            // Speed in radians per second, with a random sign choosing the direction.
            m_fAttachedRotationSpeed = UtilityFunctions.RandBet(3.0f, 6.0f);
            if (GameCore.mRandom.Next(2) == 0) m_fAttachedRotationSpeed *= -1.0f;
        }

        public void Destroy()
        {
            bIsAlive = false;
            mTag = null;
            GravityGame.ms_oFreePlayerTokens.Enqueue(this);
            GravityGame.ms_oActivePlayerTokens.Remove(this);
        }

        public void Update(GameTime gameTime)
        {
            ObjectScale = (m_fBaseScale * Globals.CurrentSpriteScaling);
            float fExplodingMult = 1.0f;
            // Explode charge scales the orbit: a charge of 0.5 gives 1.5 times the orbit speed and
            // radius and 1.25 times the sprite scale.
            if (mTag is PlayerWell)            
            {
                if ((mTag as PlayerWell).m_fExplodeCharge > 0.0f)
                {
                    fExplodingMult = MathHelper.Lerp(1.0f, 2.0f, (mTag as PlayerWell).m_fExplodeCharge);
                    ObjectScale *= MathHelper.Lerp(1.0f, 1.5f, (mTag as PlayerWell).m_fExplodeCharge);
                }
            }

            if (mTag != null)
            {
                if (mTag is PlayerWell)
                {
                    this.mAttachTargetPosition += (mTag as PlayerWell).m_oMovementDelta;

                    m_fAttachedRotationPosition += (m_fAttachedRotationSpeed * fExplodingMult * (float)gameTime.ElapsedGameTime.TotalSeconds);

                    // Only positive overflow is wrapped; with negative speed the angle keeps
                    // decreasing, which cos and sin handle the same way.
                    if (m_fAttachedRotationPosition > (MathHelper.TwoPi))
                        m_fAttachedRotationPosition = 0.0f;

                    mAttachTargetPosition.X = (mTag as PlayerWell).mPosition.X + (m_fAttachedRotationDistance * fExplodingMult * m_oAttachedRotationVector.X * (float)Math.Cos(m_fAttachedRotationPosition));
                    mAttachTargetPosition.Y = (mTag as PlayerWell).mPosition.Y + (m_fAttachedRotationDistance * fExplodingMult  * m_oAttachedRotationVector.Y * (float)Math.Sin(m_fAttachedRotationPosition));
                }
            }

            // During the blend, progress is 1 minus remaining over total; with 0.25 seconds left
            // it is 0.75.
            if (m_fAttachTimer > 0)
            {
                m_fAttachTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (m_fAttachTimer <= 0)
                    m_fAttachPerc = 1.0f;
                else
                    m_fAttachPerc = 1.0f - (m_fAttachTimer / mc_fTotalAttachTime);

                // Moving the start point by the velocity makes the token drift out before being
                // pulled into the orbit.
                mAttachStartPosition += (mVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds);

                mPosition = Vector3.Lerp(mAttachStartPosition, mAttachTargetPosition, m_fAttachPerc);
                mColor = Vector3.Lerp(mAttachStartColor, mAttachTargetColor, m_fAttachPerc);
                // A lerp amount of 0 returns mAttachStartVelocity, so velocity stays at its value
                // from Attach.
                mVelocity = Vector3.Lerp(mAttachStartVelocity, Vector3.Zero, 0.0f);
            }
            else
            {
                // After the blend the token sits on the orbit point with the well's colour.
                mPosition = mAttachTargetPosition;
                mColor = mAttachTargetColor;
            }
        }

        public override void Draw()
        {
            // Tokens in the free pool are not drawn.
            if (!bIsAlive)
                return;

            base.Draw();
        }

        #endregion
    }
}
