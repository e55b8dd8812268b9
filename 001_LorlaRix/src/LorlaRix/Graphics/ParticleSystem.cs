/*
 * Runs a 2D particle effect from a fixed pool. AddParticles takes particles from a free queue and
 * seeds them with values drawn from the range settings, Update advances active ones and requeues
 * the dead, and Draw renders the survivors in one sprite batch pass. Update and Draw scan only an
 * index window of possibly active slots, which spawning widens and updating shrinks. The pool must
 * exist before these run, so call Initialize or set a pool-rebuilding property first. Settings can
 * be cloned, saved as XML and loaded back with range clamping suspended.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using LorlaRix.Utility_Classes;

namespace LorlaRix.Graphics
{
    public class ParticleSystem
    {
        protected Vector2 mOrigin = new Vector2(0, 0);
        /// <summary>
        /// Number of batches the pool is sized for: it holds HowManyEffects times NumParticles.Max
        /// particles, which is 50 × 50 = 2500 by default.
        /// </summary>
        protected int mHowManyEffects = 50;
        protected IntRange mNumParticles = new IntRange(25, 50);
        protected string mTextureFilename = "DefaultParticle.bmp";
        protected string mSystemName;
        protected float mDelayTime;
        protected bool bIgnoreDelayTime;

        protected FloatRange mInitialSpeed = new FloatRange(4f, 60f);
        protected FloatRange mThrust = new FloatRange(0, 0);
        protected FloatRange mAngularSpread = new FloatRange(0, 0);
        protected FloatRange mAcceleration = new FloatRange(0, 0.0f);
        protected Vector2 mDirectionalAcceleration = Vector2.Zero;
        protected FloatRange mRotationSpeed = new FloatRange(-MathHelper.PiOver4, MathHelper.PiOver4);
        protected FloatRange mLifetime = new FloatRange(0.5f, 0.75f);
        protected FloatRange mScale = new FloatRange(0.2f, 0.3f);

        private FloatRange mInitialOffset = new FloatRange(0, 0);
        /// <summary>
        /// Pi to Pi makes every particle start at a rotation of Pi until this is changed.
        /// </summary>
        private FloatRange mInitialRotation = new FloatRange(MathHelper.Pi, MathHelper.Pi);

        protected Texture2D mTexture;
        protected Particle[] mParticles;
        protected SpriteBlendMode mSpriteBlendMode = SpriteBlendMode.Additive;
        protected Color mMinColor = Color.White;
        protected Color mMaxColor = Color.White;
        /// <summary>
        /// Holds every pooled particle not in use. AddParticles dequeues from it, and Update
        /// refills it when a particle stops being active.
        /// </summary>
        protected Queue<Particle> mFreeParticles;
        /// <summary>
        /// Seconds since the last batch. Update advances it, AddParticles resets it, and it is
        /// compared against mDelayTime.
        /// </summary>
        protected float mTimeSinceLastAdd;
        /// <summary>
        /// Static, so one value is shared by every system. Only systems with
        /// ApplyGlobalRenderScalar set multiply their drawn scale by it.
        /// </summary>
        public static float GlobalRenderScalar { get { return ms_fGlobalRenderScalar; } set { ms_fGlobalRenderScalar = value; } }
        private static float ms_fGlobalRenderScalar = 1f;
        private ParticleSystemType m_eType;
        private ParticleSystemCoordinateSystem m_eCoordinateSystem = ParticleSystemCoordinateSystem.Screen;
        private FloatCurve m_oAlphaCurve;
        private FloatCurve m_oScaleCurve;
        private ColorCurve m_oColorCurve;
        private bool m_bApplyGlobalRenderScalar = false;
        public Vector2 TextureOrigin { get { return mOrigin; } set { mOrigin = value; } }
        public String TextureFile { get { return mTextureFilename; } set { mTextureFilename = value; } }
        public SpriteBlendMode SpriteBlendMode { get { return mSpriteBlendMode; } set { mSpriteBlendMode = value; } }
        public Color MinColor { get { return mMinColor; } set { mMinColor = value; } }
        public Color MaxColor { get { return mMaxColor; } set { mMaxColor = value; } }
        /// <summary>
        /// Setting this, NumParticles or Type rebuilds the pool, which drops every active particle.
        /// </summary>
        public int HowManyEffects
        {
            get { return mHowManyEffects; }
            set
            {
                mHowManyEffects = value;
                CreateParticlePool();
            }
        }
        public IntRange NumParticles 
        {
            get { return mNumParticles; }
            set {
                mNumParticles = value;
                CreateParticlePool();
            }
        }
        /// <summary>
        /// Measured in seconds, since Update accumulates ElapsedGameTime.TotalSeconds.
        /// </summary>
        public float DelayTime
        {
            get { return mDelayTime; }
            set { mDelayTime = value; }
        } //Minimum time inbetween batches of particles.
        public FloatRange InitialSpeed
        {
            get { return mInitialSpeed; }
            set { mInitialSpeed = value; }
        }
        public FloatRange Acceleration {
            get { return mAcceleration; }
            set { mAcceleration = value; }
        }
        public FloatRange RotationSpeed {
            get { return mRotationSpeed; }
            set { mRotationSpeed = value; }
        }
        public Vector2 DirectionalAcceleration {
            get { return mDirectionalAcceleration; }
            set { mDirectionalAcceleration = value; }
        }
        public FloatRange Thrust
        {
            get { return mThrust; }
            set { mThrust = value; }
        }
        public FloatRange AngularSpread { 
            get { return mAngularSpread; }
            set { mAngularSpread = value; }
        }
        private float mGravityScalar = 1f;
        private float mMaxGravitySpeed = 250;
        /// <summary>
        /// GravityScalar, MaxGravitySpeed and GravityInteractionBits are copied into each
        /// GravityParticle2D only when the pool is built. Later changes therefore reach particles
        /// only after the pool is rebuilt.
        /// </summary>
        public float GravityScalar
        {
            get { return mGravityScalar; }
            set { mGravityScalar = value; }
        }
        public float MaxGravitySpeed
        {
            get { return mMaxGravitySpeed; }
            set { mMaxGravitySpeed = value; }
        }

        public String SystemName 
        {
            get { return mSystemName; }
            set { mSystemName = value; }
        }
        public FloatRange Lifetime {
            get { return mLifetime; }
            set { mLifetime = value; }
        }
        public FloatRange Scale {
            get { return mScale; }
            set { mScale = value; }
        }
        public FloatRange InitialOffset {
            get { return mInitialOffset; }
            set { mInitialOffset = value; }
        }
        public FloatRange InitialRotation {
            get { return mInitialRotation; }
            set { mInitialRotation = value; }
        }
        public ParticleSystemCoordinateSystem CoordinateSystem {
            get { return m_eCoordinateSystem; }
            set { m_eCoordinateSystem = value; }
        }
        public ParticleSystemType Type {
            get { return m_eType; }
            set { m_eType = value; CreateParticlePool(); }
        }
        public bool ApplyGlobalRenderScalar {
            get { return m_bApplyGlobalRenderScalar; }
            set { m_bApplyGlobalRenderScalar = value; }
        }
        /// <summary>
        /// Inclusive index window that Update and Draw scan. MaxValue..MinValue marks it empty, so
        /// both loops run zero times. InitializeParticle widens the window, and Update shrinks it
        /// to the surviving particles.
        /// </summary>
        private int m_nLowestIndexActive = int.MaxValue;
        private int m_nHighestIndexActive = int.MinValue;
        private float mGravityDelay = 0;
        /// <summary>
        /// Unlike the other gravity settings, this one is applied to each particle as it is
        /// spawned.
        /// </summary>
        public float GravityDelay { get { return mGravityDelay; } set { mGravityDelay = value; } }
        public FloatCurve AlphaCurve { get { return m_oAlphaCurve; } set { m_oAlphaCurve = value; } }
        public FloatCurve ScaleCurve { get { return m_oScaleCurve; } set { m_oScaleCurve = value; } }
        public ColorCurve ColorCurve { get { return m_oColorCurve; } set { m_oColorCurve = value; } }
        /// <summary>
        /// Read when each system is constructed, so changing it affects only systems created
        /// afterwards.
        /// </summary>
        public static GravitySourceCategory DefaultGravityInteractionBits = GravitySourceCategory.AllCategories;
        private GravitySourceCategory mGravityInteractionBits = DefaultGravityInteractionBits;
        public GravitySourceCategory GravityInteractionBits { get { return mGravityInteractionBits; } set { mGravityInteractionBits = value; } }
        
        public int FreeParticleCount { get { return mFreeParticles.Count; } }
        /// <summary>
        /// Both counts need the pool to exist; before CreateParticlePool runs, mFreeParticles is
        /// null.
        /// </summary>
        public int ActiveParticleCount { get { return mParticles.Length - FreeParticleCount; } }
        public bool IgnoreDelayTime { get { return bIgnoreDelayTime; } set { bIgnoreDelayTime = value; } }
        /// <summary>
        /// Reports only the delay check; AddParticles also proceeds when IgnoreDelayTime is set.
        /// </summary>
        public bool CanAddParticles { get { return mTimeSinceLastAdd >= mDelayTime; } }
        public ParticleSystem()
        {
        }

        public ParticleSystem(Game game)
        {
        }

        public void Initialize()
        {
            CreateParticlePool();
        }

        protected void CreateParticlePool()
        {
            // Sized for the worst case, where every batch uses NumParticles.Max particles. For
            // example, 50 effects × 50 gives 2500 slots.
            mParticles = new Particle[mHowManyEffects * mNumParticles.Max];
            mFreeParticles = new Queue<Particle>(mHowManyEffects * mNumParticles.Max);
            // The pool is brand new, so the active window starts empty.
            m_nLowestIndexActive = int.MaxValue;
            m_nHighestIndexActive = int.MinValue;
            
            for (int i = 0; i < mParticles.Length; i++)
            {
                // Each particle gets its array index so InitializeParticle can track the active
                // window by index.
                if (m_eType == ParticleSystemType.Particle2D)
                    mParticles[i] = new Particle2D(i);
                else if (m_eType == ParticleSystemType.GravityParticle2D)
                {
                    mParticles[i] = new GravityParticle2D(i);
                    (mParticles[i] as GravityParticle2D).GravityScalar = GravityScalar;
                    (mParticles[i] as GravityParticle2D).MaxGravitySpeed = MaxGravitySpeed;
                    (mParticles[i] as GravityParticle2D).GravityInteractionBits = GravityInteractionBits;
                }
                mFreeParticles.Enqueue(mParticles[i]);
            }
        }

        /// <summary>
        /// Calls FreeParticle on every particle, returns each to the queue in index order, and
        /// empties the active window. The queue is cleared first so no particle ends up queued
        /// twice.
        /// </summary>
        public void FreeAllParticles()
        {
            m_nLowestIndexActive = int.MaxValue;
            m_nHighestIndexActive = int.MinValue;
            mFreeParticles.Clear();
            for (int i = 0; i < mParticles.Length; i++)
            {
                mParticles[i].FreeParticle();
                mFreeParticles.Enqueue(mParticles[i]);
            }
        }

        public void ReloadTexture(bool bFromFile)
        {
            // Any exception while loading leaves mTexture null rather than propagating to the
            // caller.
            try
            {
                mTexture = null;

                // Content asset names carry no extension, so a trailing .bmp, .jpg or .png is cut
                // off; for example, Spark.png becomes Spark.
                string strFilename = mTextureFilename;
                if (mTextureFilename.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) ||
                         mTextureFilename.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) ||
                         mTextureFilename.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                    strFilename = strFilename.Substring(0, strFilename.Length - 4);

                mTexture = GameCore.mContent.Load<Texture2D>(strFilename);
                // The draw origin is set to the texture center by integer division; for example, a
                // 33×20 texture gives (16, 10).
                mOrigin.X = mTexture.Width / 2;
                mOrigin.Y = mTexture.Height / 2;
            }
            catch (Exception)//Hopefully just file not found.
            { mTexture = null; }
        }
        public void SetTexture(Texture2D texture)
        {
            mTexture = texture;
        }
        public void LoadContent()
        {
            // This check sits outside the try block, so a missing filename is reported to the
            // caller instead of being swallowed like load errors.
            if (string.IsNullOrEmpty(mTextureFilename))
            {
                string message = "textureFilename wasn't set properly, so the " +
                    "particle system doesn't know what texture to load. Make " +
                    "sure your particle system's InitializeConstants function " +
                    "properly sets textureFilename.";
                throw new InvalidOperationException(message);
            }
            try
            {
                string strFilename = mTextureFilename;
                if (mTextureFilename.EndsWith(".bmp", StringComparison.CurrentCultureIgnoreCase) || 
                    mTextureFilename.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) ||
                    mTextureFilename.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase))
                {
                    strFilename = strFilename.Substring(0, strFilename.Length - 4);
                    // A leading backslash is dropped only when an extension was removed, so
                    // \Particles\Spark.png becomes Particles\Spark.
                    if (strFilename.StartsWith("\\")) strFilename = strFilename.Substring(1);
                }
                    
                mTexture = GameCore.mContent.Load<Texture2D>(strFilename);
                mOrigin.X = mTexture.Width / 2;
                mOrigin.Y = mTexture.Height / 2;
            }
            catch (Exception)//Hopefully just file not found.
            { mTexture = null; }
        }

        protected void UnloadContent()
        {
            // Disposes the texture object itself; a system made by Clone holds the same object.
            if (mTexture != null) mTexture.Dispose();
            mTexture = null;
        }

        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            // Widens the active window so that Update and Draw reach this particle's slot.
            if (p.Index < m_nLowestIndexActive) m_nLowestIndexActive = p.Index;
            if (p.Index > m_nHighestIndexActive) m_nHighestIndexActive = p.Index;
            
            Vector2 direction = PickRandomDirection();

            float speed = mInitialSpeed.RandomValueInRange();
            float fAcceleration = mAcceleration.RandomValueInRange();
            float lifetime = mLifetime.RandomValueInRange();
            float scale = mScale.RandomValueInRange();

            float rotationSpeed = mRotationSpeed.RandomValueInRange();

            float initialOffset = mInitialOffset.RandomValueInRange();
            float initialRotation = mInitialRotation.RandomValueInRange();

            float thrust = mThrust.RandomValueInRange();
            float angularSpread = mAngularSpread.RandomValueInRange(); //Note: angularspread is to one side, NOT dbl sided! So be careful when setting this value.
            // Built from the absolute angle, not relative to direction. A spread of 0 with thrust
            // 10 always adds (10, 0) to the velocity.
            Vector2 angularSpreadVector = new Vector2((float)Math.Cos(angularSpread), (float)Math.Sin(angularSpread));
            // Each channel is drawn separately between the matching channels of MinColor and
            // MaxColor.
            Color color = new Color(
                (byte)UtilityFunctions.GenerateRandomBetween(mMinColor.R, mMaxColor.R),
                (byte)UtilityFunctions.GenerateRandomBetween(mMinColor.G, mMaxColor.G),
                (byte)UtilityFunctions.GenerateRandomBetween(mMinColor.B, mMaxColor.B),
                (byte)UtilityFunctions.GenerateRandomBetween(mMinColor.A, mMaxColor.A)
                );
            
            // Position is pushed out along the random direction by the offset. Velocity combines
            // speed along direction with thrust along the spread vector, and acceleration adds the
            // fixed DirectionalAcceleration. For example, where (100, 100), offset 5 and direction
            // (0, 1) start the particle at (100, 105).
            p.Initialize(where + initialOffset * direction, speed * direction + angularSpreadVector * thrust, fAcceleration * direction + mDirectionalAcceleration, lifetime, scale, rotationSpeed, initialRotation);
            p.mColor = color;
            // In this mode the pool was built only from GravityParticle2D instances, so the cast
            // yields a particle.
            if (m_eType == ParticleSystemType.GravityParticle2D)
                (p as GravityParticle2D).GravityDelay = GravityDelay;
        }


        /// <summary>
        /// Setup some particles.
        /// </summary>
        /// <param name="where">position to emit particles</param>
        public void AddParticles(Vector2 where)
        {
            if (bIgnoreDelayTime || mTimeSinceLastAdd >= mDelayTime)
            {
                int numParticles = mNumParticles.RandomValueInRange();
                // Stops early when the pool runs out, so a batch may be smaller than the drawn
                // count.
                for (int i = 0; i < numParticles && mFreeParticles.Count > 0; i++)
                {
                    Particle p = mFreeParticles.Dequeue();
                    InitializeParticle(p, where);
                }
                // The timer resets even when the queue was empty and no particle was added.
                mTimeSinceLastAdd = 0f;
            }
        }

        protected virtual Vector2 PickRandomDirection()
        {
            // An angle between 0 and 2π is turned into a unit vector; subclasses can override this
            // to shape emission.
            float fAngle = UtilityFunctions.GenerateRandomBetween(0, MathHelper.TwoPi);

            return new Vector2((float)Math.Cos(fAngle), (float)Math.Sin(fAngle));
        }
        
        public override string ToString()
        {
            // Returns null when no name was set.
            return SystemName;
        }

        public void Update(GameTime gameTime)
        {
            // Nothing is active when every particle sits in the free queue, so the scan is
            // skipped.
            if (mFreeParticles.Count != mParticles.Length)
            {
                int nLowest = int.MaxValue;
                int nHighest = int.MinValue;
                // The window is rebuilt from the survivors during the scan. For example, active
                // slots 3, 7 and 12, where slot 3 dies, leave a window of 7..12.
                for (int i = m_nLowestIndexActive; i <= m_nHighestIndexActive; i++)
                {
                    Particle p = mParticles[i];
                    if (p.bIsActive)
                    {
                        p.Update(gameTime);
                        if (!p.bIsActive) //Free dead effects.
                        {
                            // A particle is queued only on the update in which it turns inactive,
                            // because inactive slots are skipped afterwards.
                            mFreeParticles.Enqueue(p);
                        }
                        else
                        {
                            if (i < nLowest) nLowest = i;
                            if (i > nHighest) nHighest = i;
                        }
                    }
                }
                m_nLowestIndexActive = nLowest;
                m_nHighestIndexActive = nHighest;
            }
            // Runs even with no active particles, so the delay between batches keeps counting.
            mTimeSinceLastAdd += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Returns the total scale of this particle. (this normally calls the scale curve, if defined)
        /// </summary>
        public virtual float GetParticleScale(Particle p, float normalizedLifetime)
        {
            float fScale = 1;
            // A curve is used only when it has keys. Otherwise the scale grows linearly from 0.75
            // at the start to 1.0 at normalized lifetime 1.
            if (m_oScaleCurve != null && m_oScaleCurve.Keys.Count > 0)
                fScale = m_oScaleCurve.GetValue(normalizedLifetime);
            else 
                fScale = .75f + .25f * normalizedLifetime;
            
            return p.Scale * fScale;
        }

        /// <summary>
        /// Returns the total color of this particle. (this normally calls the alpha curve, color curve and alpha blend), if defined)
        /// </summary>
        public virtual Color GetParticleColor(Particle p, float normalizedLifetime)
        {
            //Calc total alpha.
            float alpha = 1;
            // Without a keyed curve, alpha follows 4t(1 − t): 0 at t = 0, 0.75 at t = 0.25 and 1
            // at t = 0.5.
            if (m_oAlphaCurve != null && m_oAlphaCurve.Keys.Count > 0)
                alpha = m_oAlphaCurve.GetValue(normalizedLifetime);
            else
                alpha = 4f * normalizedLifetime * (1f - normalizedLifetime); //alpha blend.

            Color c = p.mColor;
            if (m_oColorCurve != null && m_oColorCurve.Keys.Count > 0)
            {
                c = m_oColorCurve.GetValue(normalizedLifetime);
                // The curve replaces only red, green and blue; the particle's own random alpha is
                // kept.
                c.A = p.mColor.A;
            }

            // The final alpha scales the channel alpha; for example, an alpha of 0.75 on A = 200
            // gives 150.
            return new Color(c.R, c.G, c.B, (byte)(alpha * c.A));
        }

        public void Draw(GameTime gameTime)
        {
            // Additive maps to BlendState.Additive, AlphaBlend to NonPremultiplied, and any other
            // mode to Opaque. The shared batch is begun and ended here, so Draw should not be
            // called while that batch is already begun.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, mSpriteBlendMode == SpriteBlendMode.Additive ? BlendState.Additive : mSpriteBlendMode == SpriteBlendMode.AlphaBlend ? BlendState.NonPremultiplied : BlendState.Opaque);
            for (int i = m_nLowestIndexActive; i <= m_nHighestIndexActive; i++)
            {
                Particle p = mParticles[i];
                if (p.bIsActive)
                {
                    // The fraction of the particle's lifetime used so far, which drives the color
                    // and scale curves.
                    float normalizedLifetime = p.TimeSinceStart / p.Lifetime;

                    Color color = GetParticleColor(p, normalizedLifetime);
                    float scale = GetParticleScale(p, normalizedLifetime);
                    if (m_bApplyGlobalRenderScalar) scale *= GlobalRenderScalar;

                    p.Draw(color, scale, mOrigin, mTexture, CoordinateSystem);
                }
            }
            GameCore.mSpriteBatch.End();
        }

        public ParticleSystem Clone()
        {
            // Settings are copied field by field, and then a fresh pool gives the clone its own
            // particles. Curves are cloned, while the texture object is shared.
            ParticleSystem ps = new ParticleSystem();
            ps.m_eCoordinateSystem = this.m_eCoordinateSystem;
            ps.m_eType = this.m_eType; 
            ps.mAcceleration = this.mAcceleration;
            ps.mAngularSpread = this.mAngularSpread;
            ps.mDelayTime = this.mDelayTime;
            ps.mDirectionalAcceleration = this.mDirectionalAcceleration;
            ps.mHowManyEffects = this.mHowManyEffects;
            ps.mInitialOffset = this.mInitialOffset;
            ps.mInitialRotation = this.mInitialRotation;
            ps.mInitialSpeed = this.mInitialSpeed;
            ps.mLifetime = this.mLifetime;
            ps.mMaxColor = this.mMaxColor;
            ps.mMinColor = this.mMinColor;
            ps.mNumParticles = this.mNumParticles;
            ps.mOrigin = this.mOrigin;
            ps.mRotationSpeed = this.mRotationSpeed;
            ps.mScale = this.mScale;
            ps.mSpriteBlendMode = this.mSpriteBlendMode;
            ps.mSystemName = this.mSystemName;
            ps.mTexture = this.mTexture;
            ps.mTextureFilename = this.mTextureFilename;
            ps.mThrust = this.mThrust;
            ps.ApplyGlobalRenderScalar = this.ApplyGlobalRenderScalar;
            ps.MaxGravitySpeed = this.MaxGravitySpeed;
            ps.GravityScalar = this.GravityScalar;
            ps.GravityInteractionBits = this.GravityInteractionBits;
            ps.GravityDelay = this.GravityDelay;
            ps.CreateParticlePool();
            if (ColorCurve != null)
                ps.ColorCurve = this.ColorCurve.Clone();
            if (AlphaCurve != null)
                ps.AlphaCurve = this.AlphaCurve.Clone();
            if (ScaleCurve != null)
                ps.ScaleCurve = this.ScaleCurve.Clone();

            return ps;
        }

        public bool SaveToFile(string filename)
        {
            System.IO.Stream file = null;
            try
            {
                file = System.IO.File.Create(filename);
                // XmlSerializer writes the public read/write properties. Any failure closes the
                // file and returns false instead of throwing.
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ParticleSystem));
                ser.Serialize(file, this);
                file.Close();
                return true;
            }
            catch
            {
                if (file != null)
                    file.Close();
                return false;
            }
        }

        /// <summary>
        /// The caller keeps ownership of the stream; it is not closed here.
        /// </summary>
        public bool SaveToStream(System.IO.Stream stream)
        {
            if (stream == null)
                return false;

            try
            {
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ParticleSystem));
                ser.Serialize(stream, this);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static ParticleSystem LoadFromFile(string filename)
        {
            System.IO.Stream file = null;
            try
            {
                // Clamping is turned off for every range while properties arrive one by one.
                // Otherwise a default range of 0..0 would pin an incoming Min of 4 to 0 before Max
                // was set. Both the success and failure paths turn it back on.
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = true;
                file = System.IO.File.OpenRead(filename);
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ParticleSystem));
                // When XmlSerializer assigns HowManyEffects, NumParticles or Type, their setters
                // rebuild the pool.
                ParticleSystem ps = (ParticleSystem)ser.Deserialize(file);
                file.Close();
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = false;
                return ps;
            }
            catch
            {
                if (file != null)
                    file.Close();
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = false;
                return null;
            }
        }

        public static ParticleSystem LoadFromStream(System.IO.Stream stream)
        {
            if (stream == null)
                return null;
            try
            {
                // Uses the same bounds handling as LoadFromFile, and the stream is left open for
                // the caller.
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = true;
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ParticleSystem));
                ParticleSystem ps = (ParticleSystem)ser.Deserialize(stream);
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = false;
                return ps;
            }
            catch
            {
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = false;
                return null;
            }
        }

    }
}
