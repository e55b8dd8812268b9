using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

using Gravity.Editing.Widgets;

using Gravity.Visualization;
using Gravity.Visualization.Visualizers;

namespace Gravity.Game_Objects
{
    /// <summary>
    /// Pooled collectible. Spawn reinitialises every per-life field, and Destroy hands the instance
    /// back to ms_oFreeGameTokens, so any new per-life state must be reset in Spawn.
    /// </summary>
    public class GameToken : GameObject
    {
        #region Constants
        #region Clones
        /// <summary>
        /// The number of clones created on GameToken.Draw()
        /// </summary>
        private const int mc_nNumClones = 3;

        /// <summary>
        /// The min base rotational speed of each cloned token.
        /// </summary>
        private const float mc_fMinCloneRotationSpeed = -MathHelper.Pi / 4;

        /// <summary>
        /// The max base rotational speed of each cloned token.
        /// </summary>
        private const float mc_fMaxCloneRotationSpeed = MathHelper.Pi / 4;

        /// <summary>
        /// The min amount each clone will deviate from the base scale.
        /// </summary>
        private const float mc_fMinCloneScaleOffset = 0.85f;

        /// <summary>
        /// The max amount each clone will deviate from the base scale.
        /// </summary>
        private const float mc_fMaxCloneScaleOffset = 1.15f;
        #endregion
        #region SizeOffset
        /// <summary>
        /// The min amount the token can pulsate to.
        /// </summary>
        private const float mc_fMinSizeOffset = 0.85f;

        /// <summary>
        /// The max amount the token can pulsate across.
        /// </summary>
        private const float mc_fMaxSizeOffset = 1.15f;

        /// <summary>
        /// The min speed at which the token will pulsate across given SizeOffsets..
        /// </summary>
        private const float mc_fMinSizeOffsetSpeed = 2.0f;

        /// <summary>
        /// The max speed at which the token will pulsate across given SizeOffsets..
        /// </summary>
        private const float mc_fMaxSizeOffsetSpeed = 3.0f;
        #endregion
        #region Movement
        /// <summary>
        /// The maximum pixels/second a token can move. This also sets the boundaries
        /// a token can reach from WorldMin to WorldMax per dimension (i.e. tokens
        /// cannot get any closer to the edge of the world than this number).
        /// </summary>
        private const float mc_fMaxVelocity = 50f;
        
        /// <summary>
        /// The same as MaxVelocity but squared.
        /// </summary>
        private const float mc_fMaxVelocitySq = mc_fMaxVelocity * mc_fMaxVelocity;

        /// <summary>
        /// The thrust multiplier used to keep tokens from spawning on top of each other/
        /// Players/Gravity wells after being spawned.
        /// </summary>
        private const float mc_fMoveAwayThrust = 250f;
        #endregion
        #endregion
        #region Fields
        private static List<GravitySource> ms_oGravitySources = new List<GravitySource>(25);
        /// <summary>
        /// The underlying gravity source simulating the gravitational pull of the token.
        /// </summary>
        private GravitySource m_oGravitySource;
        #region Visualization Variables
        #region Sizing
        /// <summary>
        /// The starting scale of the token.
        /// </summary>
        private float m_fBaseScale = 0.45f;
        #endregion
        #region Rotation
        /// <summary>
        /// The individual rotation values for each clone (these are actual direction facings per clone).
        /// </summary>
        private float[] m_afCloneRotation = new float[mc_nNumClones];

        /// <summary>
        /// The individual rotational speed values for each clone (base rate on top of Update())
        /// </summary>
        private float[] m_afCloneRotationSpeed = new float[mc_nNumClones];
        #endregion
        #region SizeOffset
        /// <summary>
        /// The pixel distance (from 1.0) the overall token sizes will deviate.
        /// </summary>
        private float m_fSizeOffset;
        
        /// <summary>
        /// How quickly the token size will pulsate.
        /// </summary>
        private float m_fSizeOffsetSpeed;
        #endregion
        #region CloneScaleOffset
        /// <summary>
        /// The individual scale variations for each clone.
        /// </summary>
        private float[] m_afCloneScaleOffset = new float[mc_nNumClones];
        #endregion
        #region Shape
        /// <summary>
        /// Dictates the amount of tokens concurrently spawned/their rendered shape.
        /// </summary>
        public int m_nNumTokens = 1;
        #endregion
        #region Visualizers
        /// <summary>
        /// Dictates which visualizer effects the SizeOffset of the token.
        /// </summary>
        private int m_nVisIndex;
        #endregion
        #region Effects
        /// <summary>
        /// Whether or not to render the token.
        /// </summary>
        public bool m_bActive;
        
        /// <summary>
        /// The percent the token implodes away when picked up by a Player.
        /// </summary>
        private float m_fImplodePercent;

        /// <summary>
        /// The texture representing the glow of a token.
        /// </summary>
        private Texture2D m_oGlowTexture;
        #endregion
        #endregion
        #endregion
        #region Constructors
        public GameToken()
        {
            bIsAlive = false;

            // These values match SetDefaultGravity and the starting points of the implosion blend
            // in Update (pull -5, boost 3, boost distances 8 and 64). Change them together.
            m_oGravitySource = new GravitySource(new Vector2(100.0f, 100.0f), -5.0f, 3.0f, 8.0f, 64.0f, false);
            m_oGlowTexture = GameCore.mContent.Load<Texture2D>("Textures\\EnergyTouch");
        }
        #endregion
        #region Code
        #region Public Methods
        /// <summary>
        /// Sets default values for the gravity source.
        /// </summary>
        public void SetDefaultGravity()
        {
            m_oGravitySource.Set(new Vector2(100.0f, 100.0f), -5, 3.0f, 8.0f, 64.0f, false);
        }

        /// <summary>
        /// Spawns the token at a given location.
        /// </summary>
        /// <param name="location">Where to spawn the token.</param>
        public void Spawn(Vector2 location)
        {
            m_oGravitySource.GravityCategory = Globals.GravCat_InactiveToken;

            m_fImplodePercent = 0.0f;

            bIsAlive = true;
            m_bActive = true;

            mPosition = UtilityFunctions.Vec2ToVec3(location);
            mColor = Globals.mGameTokenColor.ToVector3();
            SpriteTexture = GameCore.mContent.Load<Texture2D>("Textures\\EnergyTouch");
            SetDefaultGravity();

            // Tag points the gravity source back to this token.
            m_oGravitySource.Tag = this;
            m_oGravitySource.Position = location;
            mTag = null;

            // Random phase in 0..1 plus a random speed sign keep tokens from pulsing in step.
            m_fSizeOffset = UtilityFunctions.RandBet(0.0f, 1.0f);
            m_fSizeOffsetSpeed = UtilityFunctions.RandBet(mc_fMinSizeOffsetSpeed, mc_fMaxSizeOffsetSpeed);
            if (GameCore.mRandom.Next(2) == 0)
            {
                m_fSizeOffsetSpeed *= -1.0f;
            }

            UpdateSizeOffset(GameCore.mGameTime);

            mRotation.Y = UtilityFunctions.GenerateRandomBetween(-MathHelper.Pi, MathHelper.Pi);
            mRotationalVelocity.Y = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);

            for (int i = 0; i < mc_nNumClones; ++i)
            {
                m_afCloneRotation[i] = UtilityFunctions.GenerateRandomBetween(-MathHelper.Pi, MathHelper.Pi);
                m_afCloneRotationSpeed[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);
                m_afCloneScaleOffset[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneScaleOffset, mc_fMaxCloneScaleOffset);
            }

            // Each token starts invisible and fades in during Update.
            mAlpha = 0.0f;

            m_nVisIndex = GameCore.mRandom.Next(4);

            // Size tier roll. Below 0.05 (5%) gives a triple token, 0.05 to 0.25 (20%) a double,
            // and the remaining 75% a single. A larger base scale goes with more tokens.
            float per = UtilityFunctions.RandBet(0.0f, 1.0f);

            if (per < 0.05f)
            {
                m_fBaseScale = UtilityFunctions.RandBet(0.36f, 0.37f);
                m_nNumTokens = 3;
            }
            else if (per < 0.25f)
            {
                m_fBaseScale = UtilityFunctions.RandBet(0.275f, 0.285f);
                m_nNumTokens = 2;
            }
            else
            {
                m_fBaseScale = UtilityFunctions.RandBet(0.19f, 0.20f);
                m_nNumTokens = 1;
            }

            Sounds.PlayCue(null);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Uses the currently active visualizer to determine how much the token
        /// should pulsate across.
        /// </summary>
        /// <param name="gameTime">The time passed since LastUpdateTime.</param>
        private void UpdateSizeOffset(GameTime gameTime)
        {
            // Maps the visualizer value to a scale factor clamped to [1.5, 2.5]. A value of 0.4
            // gives 1 + 0.4 × 1.75 = 1.7, and 1.0 gives 2.75, clamped to 2.5. Any value below
            // about 0.286, and every negative value, ends at 1.5.
            float value = CustomVis.Controllers[m_nVisIndex].GetCurrentValue() * 1.0f;

            float offset = 1.0f;

            if (value >= 0.0f)
            {
                offset = 1.0f + value * 1.75f;
            }
            else
            {
                offset = 1.0f + value * 0.5f;
            }

            if (offset < 1.5f)
            {
                offset = 1.5f;
            }
            
            if (offset > 2.5f)
            {
                offset = 2.5f;
            }

            // m_fSizeOffset bounces between 0 and 1, reflecting any overshoot and reversing speed.
            // For example, 0.95 plus a step of 0.1 gives 1.05, which becomes 0.95 with the speed
            // negated.
            m_fSizeOffset += m_fSizeOffsetSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_fSizeOffset > 1.0f)
            {
                m_fSizeOffset = 1.0f - (m_fSizeOffset - 1.0f);
                m_fSizeOffsetSpeed *= -1.0f;
            }
            else if (m_fSizeOffset < 0.0f)
            {
                m_fSizeOffset = -m_fSizeOffset;
                m_fSizeOffsetSpeed *= -1.0f;
            }

            // Final scale is base × sprite scaling × offset, for example 0.195 × 1.0 × 1.5 ≈ 0.29.
            ObjectScale = (m_fBaseScale * Globals.CurrentSpriteScaling * offset);
        }

        /// <summary>
        /// Removes the gravity source of the token from simulation.
        /// </summary>
        public void RemoveGravitySource()
        {
            // The Contains check means a second call has no further effect.
            if (GravitySource.Sources.Contains(m_oGravitySource))
            {
                GravitySource.Sources.Remove(m_oGravitySource);
            }
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Destroys the game token and moves it to the free list.
        /// </summary>
        public void Destroy()
        {
            bIsAlive = false;
            RemoveGravitySource();

            GravityGame.ms_oFreeGameTokens.Enqueue(this);
            GravityGame.ms_oActiveGameTokens.Remove(this);
        }

        /// <summary>
        /// Picks up the token and returns the player collecting it its scaled value.
        /// </summary>
        /// <param name="playerWell">The PlayerWell to return value to.</param>
        public void Pickup(PlayerWell playerWell)
        {
            // Setting the implode percent straight to 1 makes the next Update skip the implosion
            // blend and destroy the token.
            m_bActive = false;
            m_fImplodePercent = 1.0f;

            if (GravityGame.ms_oFreePlayerTokens.Count > 0)
            {
                // Hands out up to m_nNumTokens player tokens, fewer if the free pool runs dry,
                // with a particle burst for each. With an empty pool the token is still
                // deactivated and gives nothing.
                for (int i = 0; i < m_nNumTokens && GravityGame.ms_oFreePlayerTokens.Count > 0; ++i)
                {
                    PlayerToken pToken = GravityGame.ms_oFreePlayerTokens.Dequeue();

                    pToken.Attach(this, playerWell);
                    GravityGame.ms_oActivePlayerTokens.Add(pToken);

                    playerWell.m_oTokenPickupPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
                }
            }
        }

        /// <summary>
        /// Updates the token.
        /// </summary>
        /// <param name="gameTime">The time passed since the last update.</param>
        public void Update(GameTime gameTime)
        {
            float fElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            UpdateSizeOffset(gameTime);

            if (m_bActive)     // The power up is currently there for pickup
            {
                // At 0.25 per second this step alone would take 4 s to reach full opacity.
                if (mAlpha < 1.0f)
                {
                    mAlpha += 0.25f * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (mAlpha > 1.0f)
                    {
                        mAlpha = 1.0f;
                    }
                }
            }
            else
            {
                if (m_fImplodePercent < 1.0f)
                {
                    m_fImplodePercent += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    mAlpha = 1.0f - m_fImplodePercent;

                    if (m_fImplodePercent > 1.0f)
                    {
                        m_fImplodePercent = 1.0f;
                    }

                    // Blends from the default gravity values toward a strong pull as the implosion
                    // completes. At 0.5 the pull is -102.5 and MaxBoostDist is 96.
                    m_oGravitySource.GravityPull = MathHelper.Lerp(-5, -200.0f, m_fImplodePercent);
                    m_oGravitySource.MinBoostDist = MathHelper.Lerp(8.0f, 24.0f, m_fImplodePercent);
                    m_oGravitySource.MaxBoostDist = MathHelper.Lerp(64.0f, 128.0f, m_fImplodePercent);
                    m_oGravitySource.Boost = MathHelper.Lerp(3.0f, 7.0f, m_fImplodePercent);

                    m_oGravitySource.ApplyRotation = true;
                    m_oGravitySource.MaxRotation = MathHelper.Lerp(0.1f, 2.0f, m_fImplodePercent);
                }
                else
                {
                    Destroy();
                    mAlpha = 0;
                }
                mAlpha = 0;
            }

            // Damping moves velocity 2 × dt of the way to zero each frame, about 3.3% at 60 fps.
            mVelocity = Vector3.Lerp(mVelocity, Vector3.Zero, 2f * (float)gameTime.ElapsedGameTime.TotalSeconds);

            // Pushes the token away from any gravity well within that well's max boost distance,
            // so tokens do not settle on wells. The push has a fixed size of 250 × dt, about 4.2
            // per frame at 60 fps, whatever the distance.
            for (int index = 0; index < GravityGame.ms_oActiveGravityWells.Count; ++index)
            {
                Vector3 vDist = this.mPosition - GravityGame.ms_oActiveGravityWells[index].mPosition;

                if (vDist.LengthSquared() < GravityGame.ms_oActiveGravityWells[index].m_oGravitySource.MaxBoostDistSq)
                {
                    Vector3 vDir = this.mPosition - GravityGame.ms_oActiveGravityWells[index].mPosition;

                    this.mVelocity += UtilityFunctions.ScaleVectorToLength(vDir, fElapsed * mc_fMoveAwayThrust);
                }
            }

            // Same separation against other active tokens, skipping itself and using the other
            // token's radius.
            for (int index = 0; index < GravityGame.ms_oActiveGameTokens.Count; ++index)
            {
                if (GravityGame.ms_oActiveGameTokens[index] == this)
                {
                    continue;
                }

                if (((this.mPosition - GravityGame.ms_oActiveGameTokens[index].mPosition).LengthSquared() < GravityGame.ms_oActiveGameTokens[index].m_oGravitySource.MaxBoostDistSq))
                {
                    Vector3 vDir = this.mPosition - GravityGame.ms_oActiveGameTokens[index].mPosition;

                    this.mVelocity += UtilityFunctions.ScaleVectorToLength(vDir, fElapsed * mc_fMoveAwayThrust);
                }
            }

            // Clamped before base.Update so the movement applied this frame stays within 50 px/s.
            LimitSpeed();

            base.Update(gameTime);

            // Keeps tokens mc_fMaxVelocity units inside the world edges and flips the velocity
            // component so they bounce back inward.
            if (mPosition.X < Globals.WorldMin.X + mc_fMaxVelocity)
            {
                mVelocity.X *= -1;
                mPosition.X = Globals.WorldMin.X + mc_fMaxVelocity;
            }
            else if (mPosition.X > Globals.WorldMax.X - mc_fMaxVelocity)
            {
                mVelocity.X *= -1;
                mPosition.X = Globals.WorldMax.X - mc_fMaxVelocity;
            }

            if (mPosition.Y < Globals.WorldMin.Y + mc_fMaxVelocity)
            {
                mVelocity.Y *= -1;
                mPosition.Y = Globals.WorldMin.Y + mc_fMaxVelocity;
            }
            else if (mPosition.Y > Globals.WorldMax.Y - mc_fMaxVelocity)
            {
                mVelocity.Y *= -1;
                mPosition.Y = Globals.WorldMax.Y - mc_fMaxVelocity;
            }

            // Synced after clamping so the gravity source sits where the token is drawn.
            m_oGravitySource.Position = UtilityFunctions.Vec3ToVec2(mPosition);

            for (int i = 0; i < mc_nNumClones; ++i)
            {
                m_afCloneRotation[i] += m_afCloneRotationSpeed[i] * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            mAlpha += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (mAlpha > 1.0f)
            {
                mAlpha = 1.0f;
            }
        }

        /// <summary>
        /// Limits the speed of the token.
        /// </summary>
        public void LimitSpeed()
        {
            if (mVelocity.LengthSquared() > mc_fMaxVelocitySq)
            {
                mVelocity = UtilityFunctions.ScaleVectorToLength(mVelocity, mc_fMaxVelocity);
            }
        }

        /// <summary>
        /// Renders the token.
        /// </summary>
        public override void Draw()
        {
            Vector2 vec2NewLoc = NonScaledScreenLocation;

            // The glow and clones use only 7.5% of the token's alpha.
            Color shadowColor = UtilityFunctions.ApplyOpacityToColor(new Color(mColor.Value), mAlpha * 0.075f);

            // The glow is drawn at four times the token scale.
            GameCore.mSpriteBatch.Draw(m_oGlowTexture, vec2NewLoc, SpriteSourceRectangle, shadowColor, 0, new Vector2(32.0f, 32.0f), ObjectScale * 4.0f, SpriteEffects, 0);

            for (int i = 0; i < mc_nNumClones; ++i)
            {
                // Each clone turns at its own speed and is drawn at its own 0.85 to 1.15 scale
                // variation.
                GameCore.mSpriteBatch.Draw(WidgetResources.Shapes[6], vec2NewLoc, SpriteSourceRectangle, shadowColor, m_afCloneRotation[i], new Vector2(64.0f, 64.0f), ObjectScale * m_afCloneScaleOffset[i], SpriteEffects, 0);
            }

            // Two base passes draw the token in its color, then a core at 0.7 scale tinted white
            // by alpha. mColor and ObjectScale are restored afterwards because Update and later
            // draws read them.
            Vector3 color = mColor.Value;
            base.Draw();

            ObjectScale *= 0.7f;

            mColor = Vector3.One * mAlpha;
            base.Draw();

            mColor = color;
            ObjectScale /= 0.7f;
        }
        #endregion
        #endregion
    }
}
