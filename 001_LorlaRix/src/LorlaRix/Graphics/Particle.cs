/*
 * Models short-lived 2D particles that integrate acceleration and velocity each frame and expire
 * once their elapsed time reaches their lifetime. Particle holds the shared timing, scale and
 * rotation state and the active test. Particle2D adds position, velocity and acceleration, and
 * draws through GameCore's sprite batch either in screen space or by projecting a world position
 * through the camera. GravityParticle2D first lets GravitySource bend its velocity, then defers to
 * the plain 2D motion. Initialize arms a particle, after which Update and Draw run until bIsActive
 * turns false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LorlaRix.Graphics
{
    public abstract class Particle
    {
        /// <summary>
        /// Counts Draw calls across all particles, including calls skipped for a missing texture.
        /// Nothing here resets it, so any per-frame figure depends on outside code clearing it.
        /// </summary>
        public static int mParticlesRendered;

        public Particle(int index)
        {
            this.index = index;
        }

        public abstract void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed, float rotation);
        public abstract void Update(GameTime gameTime);
        public abstract void Draw(Color color, float scale, Vector2 origin, Texture2D texture, ParticleSystemCoordinateSystem coordSystem);

        public float Lifetime
        {
            get { return lifetime; }
            set { lifetime = value; }
        }
        public float TimeSinceStart
        {
            get { return timeSinceStart; }
            set { timeSinceStart = value; }
        }
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        public float RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }
        /// <summary>
        /// Active strictly while TimeSinceStart &lt; Lifetime, so a particle initialized with
        /// lifetime 0 is inactive from the start.
        /// </summary>
        public bool bIsActive
        {
            get { return TimeSinceStart < Lifetime; }
        }

        public int Index
        {
            get { return index; }
        }

        public Color mColor = Color.White;
        
        /// <summary>
        /// Pushes the elapsed time one second past the lifetime so bIsActive reports false at once;
        /// for example, lifetime 2 gives TimeSinceStart 3.
        /// </summary>
        public void FreeParticle()
        {
            timeSinceStart = lifetime + 1;
        }

        private float lifetime;
        private float timeSinceStart;
        private float scale;
        private float rotation;
        private float rotationSpeed;
        private int index;
    }

    public class Particle2D : Particle
    {
        public Particle2D(int index)
            : base(index)
        {
        }

        /// <summary>
        /// Resetting TimeSinceStart to 0 is what reactivates a reused particle, provided lifetime
        /// is positive.
        /// </summary>
        public override void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed, float rotation)
        {
            mPosition = position;
            mVelocity = velocity;
            mAcceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            TimeSinceStart = 0.0f;
            Rotation = rotation;
        }

        /// <summary>
        /// Velocity is advanced before position, so position moves with the new velocity. With dt
        /// 0.5, acceleration (0,10) and velocity (0,0), velocity becomes (0,5) and position moves
        /// by (0,2.5).
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            mVelocity += mAcceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
            mPosition += mVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            Rotation += RotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            TimeSinceStart += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Draws with the scale passed in, not this particle's Scale property; rotation comes from
        /// the particle.
        /// </summary>
        public override void Draw(Color color, float scale, Vector2 origin, Texture2D texture, ParticleSystemCoordinateSystem coordSystem)
        {
            Particle.mParticlesRendered++;
            if (texture == null)
            {
                return;
            }
            if (coordSystem == ParticleSystemCoordinateSystem.Screen)
            {
                GameCore.mSpriteBatch.Draw(texture, mPosition, null, color,
                    Rotation, origin, scale, SpriteEffects.None, 0f);
            }
            else
            {
                // World coordinates are lifted to 3D with Vec2ToVec3 and converted to a screen
                // point by the camera before drawing.
                GameCore.mSpriteBatch.Draw(texture, GameCore.mCamera.WorldToScreenLocation(UtilityFunctions.Vec2ToVec3(mPosition), false, false), null, color,
                    Rotation, origin, scale, SpriteEffects.None, 0f);
            }            
        }

        public Vector2 mPosition;
        public Vector2 mVelocity;
        public Vector2 mAcceleration;
    }

    public class GravityParticle2D : Particle2D
    {
        public float GravityScalar
        {
            get { return gravityScalar; }
            set { gravityScalar = value; }
        }
        public float MaxGravitySpeed
        {
            get { return maxGravitySpeed; }
            set { maxGravitySpeed = value; }
        }
        public float GravityDelay
        {
            get { return gravityDelay; }
            set { gravityDelay = value; }
        }
        public GravitySourceCategory GravityInteractionBits
        {
            get { return mGravityInteractionBits; }
            set { mGravityInteractionBits = value; }
        }

        public GravityParticle2D(int index)
            : base(index)
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Gravity and the GravityDelay countdown only run while at least one gravity source
            // exists; otherwise the delay is frozen.
            if (GravitySource.Sources.Count > 0)
            {
                if (gravityDelay <= 0.0f)
                {
                    GravityReturnData gravityReturnData = GravitySource.GetGravityAffectedVelocity(mPosition,
                        mVelocity,
                        gameTime,
                        MaxGravitySpeed,
                        GravityScalar,
                        mGravityInteractionBits);

                    mVelocity = gravityReturnData.vecNewVelocity;

                    if (gravityReturnData.bRemoveNow)
                    {
                        // 10E8 is 1e9 seconds, which ends the particle unless its Lifetime is
                        // larger; base.Update still runs this frame.
                        TimeSinceStart = 10E8f;
                    }
                }                
                else
                {
                    gravityDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }                
            }

            base.Update(gameTime);
        }

        private float gravityDelay;
        /// <summary>
        /// Gravity applies at full strength by default, and the speed gravity can produce is
        /// limited to 2000 unless changed.
        /// </summary>
        private float gravityScalar = 1.0f;
        private float maxGravitySpeed = 2000.0f;
        private GravitySourceCategory mGravityInteractionBits;
    }
}
