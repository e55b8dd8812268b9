#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Gravity.Game_Objects
{
    /// <summary>
    /// Gravity Wells are the special Game Objects that players manipulate to achieve the objective of each level.
    /// This class handles the spawning of Gravity Wells and adding their Gravity Sources to the Gravity Source list.
    /// GravityWell is a child of the GameObject class.
    /// 
    /// Each GravityWell is linked to a GravitySource so that it can exert gravity at a point.
    /// </summary>
    public class GravityWell : LorlaRix.GameObject
    {
        #region Constants
        /// <summary>
        /// Sizes the three clone arrays, and sets how many times Spawn, Update and Draw loop over
        /// them.
        /// </summary>
        private const int mc_nNumClones = 11; // Number of clones to draw (not including the GravityWell itself).
        private const float mc_fMinCloneRotationSpeed = -MathHelper.PiOver4; // Minimum Rotation Speed for clones.
        private const float mc_fMaxCloneRotationSpeed = MathHelper.PiOver4; // Maximum Rotation Speed for clones.
        private const float mc_fMinCloneScaleOffset = 0.85f; // Minimum Area the Clone can be scaled to.
        private const float mc_fMaxCloneScaleOffset = 1.15f; // Maximum Area the Clone can be scaled to.
        private const float mc_fInitialVelocityMax = 50.0f; // Fastest possible GravityWell initial velocity.
        private const float mc_fBaseScale = 1.0f; // Sprite Scaling: actual size in percentage (1 = 100%)
        private const float mc_fBaseGravityPull = 40f; // How strongly this Gravity source pulls towards it.
        private const float mc_fBaseBoost = 7f; // How strongly this gravity source boosts away from it.
        public const float mc_fBaseMinDist = 40f; // Closest distance this gravity source affects objects from its position
        private const float mc_fBaseMaxDist = 200f; // Furthest distance this gravity source affects objects from its position
        private const float mc_fBaseMinRotation = 0.25f; // The closest distance an object must be from this gravity well's axis to begin rotating around it.
        private const float mc_fBaseMaxRotation = 1f; // How strongly the gravity rotation will be applied.
        private const float mc_fMaxSize = 1.75f; // Max Size that the gravity well can be.
        
        // Spawning Constants:
        private const float mc_fMaxSpawnDelay = 1.0f;
        private const float mc_fSpawnSpeed = 1.0f;

        #endregion

        #region Properties


        // The size of the Gravity Well set when created.  It will gradually expand to this size.
        public float m_fSize = 1f;

        public bool m_bVoid; //To be a 'Void' gravity well or not.

        // The corresponding Gravity Source
        public GravitySource m_oGravitySource;

        #endregion

        /// <summary>
        /// The source is created once, here, and reused by every Spawn. Update overwrites its pull
        /// and boost distances every frame, so the 10 passed as the minimum distance is only an
        /// initial value.
        /// </summary>
        public GravityWell()
        {   // Default constructor simply sets up a GravitySource
            m_oGravitySource = new GravitySource(UtilityFunctions.Vec3ToVec2(mPosition), mc_fBaseGravityPull, mc_fBaseBoost, 10.0f, mc_fBaseMaxDist, true);
        }

        // Spawning Properties

        //How far along this GravityWell is to being fully spawned.
        public float m_fSpawnPerc = 0.0f;

        public float m_fTargetSize; //The size that this GravityWell is trying to be.

        public bool m_bSpawned = false; //Whether this wello has fully spawned (and can now use its mass / rotation etc.)
        public float m_fSpawnDelayTimer; //Gravity wells delay before they spawn - giving players feedback that they're spawning.

        public Cue m_oIdleLoopCue; //The idle loop sound.
        public PlayerWell m_oBigBangPlayer = null;
        public float m_fBigBangTimer = 0;

        public bool m_bDisableDestroySound = false;
        
        /// <summary>
        /// At most one player is awarded per merge. This well is checked first, and the other well
        /// is checked only if this one fails. A well qualifies only if its six-second window is
        /// still open, the player's last charge explosion was exactly full (1.0), and that
        /// explosion was at most two seconds ago.
        /// </summary>
        public void MergedWithWell(GravityWell well)
        {
            // Big Bang Accomplishment
            if (m_fBigBangTimer > 0.0f &&
                m_oBigBangPlayer != null && 
                m_oBigBangPlayer.m_fLastChargeExplodeAmount == 1.0f &&
                m_oBigBangPlayer.m_fTimeSinceLastChargeExplode <= 2.0f)
            {
                Accomplishments.UpdateSpecificAccomplishment(m_oBigBangPlayer, AccomplishmentID.BigBangTheory);
                m_oBigBangPlayer.AddScore(1000, false, true, ScaledScreenLocation);
            }
            else if (well.m_fBigBangTimer > 0.0f &&
                well.m_oBigBangPlayer != null &&
                well.m_oBigBangPlayer.m_fLastChargeExplodeAmount == 1.0f &&
                well.m_oBigBangPlayer.m_fTimeSinceLastChargeExplode <= 2.0f)
            {
                Accomplishments.UpdateSpecificAccomplishment(well.m_oBigBangPlayer, AccomplishmentID.BigBangTheory);
                well.m_oBigBangPlayer.AddScore(1000, false, true, well.ScaledScreenLocation);
            }
        }


        /// <summary>
        /// Spawns the GravityWell at a position and adds its GravitySource to the Gravity Source list.
        /// </summary>
        public void Spawn(Vector2 position, bool bVoid)
        {
            // A reused well may still carry this flag from an earlier life.
            m_bDisableDestroySound = false; // Reset whether destruction should play sound
            mPosition = new Vector3(position.X, position.Y, 0f); // Set 3D Position based on 2D position.
            // Setup GravityWell Variables
            if (bVoid)
            {
                mColor = Color.Black.ToVector3();
                // Void wells start stationary; normal wells get a random velocity on each axis in
                // [-50, 50].
                SpriteTexture = Gravity.Editing.Widgets.WidgetResources.GeometryThemeShapes[7]; // Fancy ring texture for Void Wells.
                mVelocity = Vector3.Zero;
            }
            else
            {
                mColor = Globals.mGravityWellColor.ToVector3();
                SpriteTexture = GameCore.mContent.Load<Texture2D>("Textures\\GravityWell"); // Regular texture for other wells.
                mVelocity = new Vector3(UtilityFunctions.RandBet(-mc_fInitialVelocityMax, mc_fInitialVelocityMax), UtilityFunctions.RandBet(-mc_fInitialVelocityMax, mc_fInitialVelocityMax), 0.0f);
            }            
            
            // Setup Rotation.
            mRotation.Y =UtilityFunctions.GenerateRandomBetween(-MathHelper.Pi, MathHelper.Pi);
            // The main sprite's spin speed comes from the same range as the clones', between -π/4
            // and π/4 radians per second.
            mRotationalVelocity.Y = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);
            
            // Setup Visual Clone Values.
            for (int i = 0; i < mc_nNumClones; ++i)
            {
                m_afCloneRotation[i] = UtilityFunctions.GenerateRandomBetween(-MathHelper.Pi, MathHelper.Pi);
                m_afCloneRotationSpeed[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);
                m_afCloneScaleOffset[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneScaleOffset, mc_fMaxCloneScaleOffset);
            }

            m_bVoid = bVoid; //Set whether we're a 'Void' gravity well or a 'normal' one.

            // Spawn sets the category, rotation and tag, because the constructor does not.
            m_oGravitySource.GravityCategory = Globals.GravCat_GravityWell; // GravityWells apply gravity to everything normally.  GravityWells only gravitate towards particular GravityWell Gravity sources.
            m_oGravitySource.ApplyRotation = true; // Rotation is ON
            m_oGravitySource.Tag = this; // So we can see which gravity source belongs to this well.

            // The magnitude is 0.5 to 1; the coin flip below makes half of the wells spin the
            // other way, so the final value lies in [-1, -0.5] or [0.5, 1].
            m_oGravitySource.RotationDirection = UtilityFunctions.RandBet(0.5f, 1.0f); // Set to rotate between 50% - 100% efficiency.
            if (GameCore.mRandom.Next(2) == 1)
            {   // Set 50% of GravityWells to rotate in a different direction.
                m_oGravitySource.RotationDirection *= -1;
            }


            // Destroy removes this entry again. Until then, every other object that reads the
            // shared list feels this well.
            GravitySource.Sources.Add(m_oGravitySource); // Add GravityWell to the Gravity Pull list
            mAlpha = 0f; // Start GravityWell transparent (for a fade in effect)
            bIsAlive = true; // Enliven the GravityWell.

            // Click-Spawn Related:
            m_fTargetSize = m_fSize;
            m_bSpawned = false;
            m_fSpawnPerc = 0f;
            // A random 0 to 1 second delay. While it is above zero the well is not drawn and stays
            // at size 0. When it expires, the spawn and idle sounds start.
            m_fSpawnDelayTimer = UtilityFunctions.RandBet(0f, 1f);
            m_fSize = 0.0f;
        }

        /// <summary>
        /// Killed the GravityWell, should remove all references.
        /// </summary>
        public void Destroy(bool bSpawnParticles, bool bMerge)
        {
            if (bSpawnParticles)
            {
                if (bMerge)
                {
                    GravityGame.ms_oGravityWellMergePS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
                }
                else
                {
                    // The explosion systems are shared statics, so their colour is set just before
                    // each burst to match this well.
                    GravityGame.ms_oGravityWellExpPS.MinColor = new Color(mColor.Value);
                    GravityGame.ms_oGravityWellExpPS.MaxColor = GravityGame.ms_oGravityWellExpPS.MinColor;
                    GravityGame.ms_oGravityWellExpPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));

                    GravityGame.ms_oGravityWellExpPS2.MinColor = new Color(mColor.Value);
                    GravityGame.ms_oGravityWellExpPS2.MaxColor = GravityGame.ms_oGravityWellExpPS2.MinColor;
                    GravityGame.ms_oGravityWellExpPS2.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
                }
            }

            GravitySource.Sources.Remove(m_oGravitySource); // Remove the corresponding GravitySource
            
            bIsAlive = false;  // Kill the GravityWell.

            // The idle cue exists only once the spawn delay has run out, so a well destroyed
            // earlier has none.
            if (m_oIdleLoopCue != null)
                m_oIdleLoopCue.Stop(AudioStopOptions.AsAuthored);
        }

        /// <summary>
        /// A scratch list shared by all wells, cleared and refilled on each ApplyGravity call. Its
        /// contents are only meaningful within that call.
        /// </summary>
        private static List<GravitySource> ms_oGravitySources = new List<GravitySource>(25);

        /// <summary>
        /// Calculates and applies the GravitySource's pull on all the GameObjects.
        /// </summary>
        public void ApplyGravity(GameTime gameTime)
        {
            ms_oGravitySources.Clear(); // Create the gravity source list to go into the GetGravityVelocity function.
            for (int i = 0; i < GravitySource.Sources.Count; i++)
            {   // Don't check the gravity source for this GravityWell
                // Leaving out this well's own source keeps it from pulling on itself.
                if (GravitySource.Sources[i] != m_oGravitySource)
                    ms_oGravitySources.Add(GravitySource.Sources[i]);
            }
            // Calculate & apply gravity.
            var gravReturnData = GravitySource.GetGravityAffectedVelocity(ms_oGravitySources, UtilityFunctions.Vec3ToVec2(mPosition), UtilityFunctions.Vec3ToVec2(mVelocity), gameTime, 150f, mc_fBaseMinRotation,
                Globals.GravCat_GravityWell | Globals.GravCat_GravityWellExplosion | Globals.GravCat_Player1Shockwave | Globals.GravCat_Player2Shockwave | Globals.GravCat_Player3Shockwave | Globals.GravCat_Player4Shockwave); // Only affected by other gravity sources on these gravity channels.
            // The gravity is limited to these categories: other wells, well explosions and the
            // four player shockwaves.
            mVelocity = UtilityFunctions.Vec2ToVec3(gravReturnData.vecNewVelocity);

            // While a player well's source is the strongest pull, the window is held at 6 seconds.
            // Once it stops being the strongest, the window counts down, and MergedWithWell reads
            // it.
            if (gravReturnData.oGreatestAppliedGravitySource != null && gravReturnData.oGreatestAppliedGravitySource.Tag is PlayerWell)
            {
                m_oBigBangPlayer = gravReturnData.oGreatestAppliedGravitySource.Tag as PlayerWell;
                m_fBigBangTimer = 6.0f;
            }
            else if (m_fBigBangTimer > 0)
            {
                m_fBigBangTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

        }

        public override void Update(GameTime gameTime)
        {
            // Dead wells skip everything, including the bounds clamp.
            if (!bIsAlive)
                return;

            if (m_bSpawned)
            {
                // The clamp runs before this frame's shrink, so a capped well ends the frame just
                // under 1.75.
                if (m_fSize > mc_fMaxSize)
                {   // This gravity well has reached max size. set to max size so we don't exert too much gravity.
                    m_fSize = mc_fMaxSize;
                }
                if (m_bVoid)


                {
                    // Void wells lose 0.06 size per second and normal wells 0.05. For example, a
                    // size-1 normal well is at 0.5 after 10 seconds.
                    m_fSize -= 0.06f * (float)gameTime.ElapsedGameTime.TotalSeconds; // Void Gravity Wells 'shrink' as more objects get eaten, to feel faster.

                }
                else
                {
                    m_fSize -= 0.05f * (float)gameTime.ElapsedGameTime.TotalSeconds; // Shrink slowly, to make gameplay harder by making wells easier to miss.

                }
                
            }
            else
            {   // - Hasn't spawned, gradually spawn it:
                // During the delay the size is held at 0, so the source exerts nothing.
                if (m_fSpawnDelayTimer > 0)
                {
                    m_fSpawnDelayTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    m_fSize = 0;
                    if (m_fSpawnDelayTimer <= 0.0f)
                    {
                        Sounds.PlayCue("GravityWellSpawn");
                        m_oIdleLoopCue = Sounds.GetAndPlayCue("GravityWellIdleLoop");
                    }

                }
                else
                {
                    // At a spawn speed of 1 per second growth takes one second. Half a second in,
                    // the size is half the target.
                    m_fSpawnPerc += mc_fSpawnSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fSpawnPerc >= 1f)
                    {
                        m_fSpawnPerc = 1f;
                        m_bSpawned = true;
                    }
                    m_fSize = MathHelper.Lerp(0f, m_fTargetSize, m_fSpawnPerc);
                }

            }

            // For void wells, pull is 0 and both boost distances equal 40 × size × 2.75. At size 1
            // both are 110.
            if (m_bVoid)
            {
                float fGravitySizeMult = m_fSize * 2.75f;
                m_oGravitySource.GravityPull = 0; // Disable 'gravity' pull.
                m_oGravitySource.MaxBoostDist = m_oGravitySource.MinBoostDist = mc_fBaseMinDist * fGravitySizeMult;
                // Apply scaling to 'void' scale.
                ObjectScale = mc_fBaseScale * fGravitySizeMult * Globals.CurrentSpriteScaling * 0.7f;
            }
            else
            {
                // Apply Gravity size multipliers and adjust size to global sprite scaling.
                m_oGravitySource.GravityPull = mc_fBaseGravityPull * m_fSize;
                // At size 1 a normal well pulls with 40 and boosts between 40 and 200. Every value
                // scales linearly with size.
                m_oGravitySource.MinBoostDist = mc_fBaseMinDist * m_fSize;
                m_oGravitySource.MaxBoostDist = mc_fBaseMaxDist * m_fSize;
                ObjectScale = mc_fBaseScale * m_fSize * Globals.CurrentSpriteScaling;
            }

            // Void wells never run ApplyGravity, so other sources do not change their velocity.
            if (!m_bVoid)
                ApplyGravity(gameTime); // Calculate & apply Gravity Pull.
            
            base.Update(gameTime);  // Square it off.

            if (mAlpha < 1.0f)
            {   // Fade in the GravityWell if it's not fully opaque yet.
                // At 2 per second, the fade-in from 0 to 1 takes half a second.
                mAlpha += 2f * (float)gameTime.ElapsedGameTime.TotalSeconds; 
                if (mAlpha > 1f)
                    mAlpha = 1f;
            }

            m_oGravitySource.Position = UtilityFunctions.Vec3ToVec2(mPosition); // Update Gravity Source position.

            // Restrict to world collision box:
            if (mPosition.X < Globals.WorldMin.X)
            {   // Behind world bounds (Left) - set to be in bounds
                // Velocity is reversed only when it points outward, so a well already moving back
                // inside is not flipped again.
                mPosition.X = Globals.WorldMin.X;
                // Invert the velocity if found to be travelling INTO the bounds:
                if (mVelocity.X < 0)
                {
                    mVelocity.X *= -1f;
                }
            }
            else if (mPosition.X > Globals.WorldMax.X)
            {   // Infront world bounds (Right) - set to be in bounds
                mPosition.X = Globals.WorldMax.X;
                // Invert the velocity if found to be travelling INTO the bounds:
                if (mVelocity.X > 0)
                {
                    mVelocity.X *= -1f;
                }
            }

            if (mPosition.Y < Globals.WorldMin.Y)
            {   // Behind world bounds (Top) - set to be in bounds
                mPosition.Y = Globals.WorldMin.Y;
                // Invert the velocity if found to be travelling INTO the bounds:
                if (mVelocity.Y < 0)
                {
                    mVelocity.Y *= -1f;
                }
            }
            else if (mPosition.Y > Globals.WorldMax.Y)
            {   // Infront world bounds (Bottom) - set to be in bounds
                mPosition.Y = Globals.WorldMax.Y;
                // Invert the velocity if found to be travelling INTO the bounds:
                if (mVelocity.Y > 0)
                {
                    mVelocity.Y *= -1f;
                }
            }

            // The source's position is set again because the clamp above may have moved the well.
            m_oGravitySource.Position = UtilityFunctions.Vec3ToVec2(mPosition); // Update Gravity Source position.            

            // Update Clone Rotations:
            for (int i = 0; i < mc_nNumClones; ++i)
            {
                m_afCloneRotation[i] += m_afCloneRotationSpeed[i] * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

        }

        private float[] m_afCloneRotation = new float[mc_nNumClones];
        private float[] m_afCloneRotationSpeed = new float[mc_nNumClones];
        private float[] m_afCloneScaleOffset = new float[mc_nNumClones];

        public override void Draw()
        {
            

            // Hidden for the whole spawn delay, matching the silent, zero-size phase in Update.
            if (!bIsAlive || m_fSpawnDelayTimer > 0) // Don't draw until we've hit our spawning delay.
                return;

            var position = base.NonScaledScreenLocation;

            // Void wells draw only the main layer.
            if (m_bVoid) // Void GravityWells don't need clones, and they need to be drawn on bottom.
            {
                base.Draw(); // Draw main GravityWell layer
                return;
            }

            if (mColor != null)
            {
                // Draw Clone Layers:
                for (int i = 0; i < mc_nNumClones; ++i)
                {
                    // Each clone uses 20% of the well's alpha and is drawn at half of ObjectScale
                    // times its 0.85 to 1.15 offset. That gives 0.425 to 0.575 of the main
                    // sprite's scale.
                    GameCore.mSpriteBatch.Draw(SpriteTexture, position, base.SpriteSourceRectangle, 
                        new Color(new Color(mColor.Value), (mAlpha * 0.2f)),
                        m_afCloneRotation[i], base.SpriteOrigin, base.ObjectScale * m_afCloneScaleOffset[i] * 0.5f, base.SpriteEffects, 0f);
                }
            }

            base.Draw(); // Draw main GravityWell layer
        }

        
    }
}
