/*
 * Drives a gamepad-controlled ship. The left thumbstick of the ship's player sets thrust and a
 * steering target. Each Update then eases the throttle, turns and accelerates the ship toward that
 * target and applies gravity from other sources. It also clamps the ship to the world, moves the
 * ship's own gravity source along with it, emits two exhaust trails and checks for projectile
 * hits. Spawn and Destroy bracket the ship's life: they set its liveness flag and add or remove
 * its gravity source in the shared GravitySource.Sources list. For a short time after Spawn the
 * ship neither updates nor draws.
 */
using System;
using System.Collections.Generic;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Gravity.Editing.Widgets.GameObjects
{
    public class Spaceship : GameObject
    {
        #region Vars

        /// <summary>
        /// Compared against a squared distance in IsAtTargetPoint, so the ship counts as arrived
        /// within 25 units.
        /// </summary>
        const float mc_fTargetThreshold = 625.0f;
        float m_fTimeApproachingTarget = 0.0f;
        /// <summary>
        /// Seconds since the last SetTarget after which IsAtTargetPoint reports arrival regardless
        /// of distance.
        /// </summary>
        const float mc_fTargetTimeout = 2.5f;

        /// <summary>
        /// Delay in seconds after Spawn during which Update and Draw do nothing; Update also uses
        /// this value as the throttle easing rate per second.
        /// </summary>
        const float mc_fSpawnTime = 0.25f;
        float m_fSpawnTimer = 0.0f;

        /// <summary>
        /// Throttle floor used when the heading is 60 degrees or more off the target direction.
        /// </summary>
        const float mc_fMinThrottle = 0.75f;
        /// <summary>
        /// readonly rather than const because MathHelper.ToRadians is a method call.
        /// </summary>
        readonly float mc_fThrottleLerpMinAngle = MathHelper.ToRadians(15.0f);
        readonly float mc_fThrottleLerpMaxAngle = MathHelper.ToRadians(60.0f);

        const float mc_fMaxThrust = 500.0f;

        // Public stuff
        public float m_fThrust = mc_fMaxThrust; // Acceleration
        /// <summary>
        /// LimitSpeed multiplies both caps by the current throttle.
        /// </summary>
        public float m_fMaxVelocity = 300.0f;
        public float m_fMaxAcceleration = 300.0f;

        public float m_fForwardAngle = 0.0f; // WARNING: THIS IS in radians!!!! DEGREES ARE EVIL!

        public bool m_bRotateToFaceVelocity = true;

        private Vector3 m_oTargetPosition = Vector3.Zero; // Used for moving overtime

        /// <summary>
        /// m_fThrottlePercentage is the value in use; Update moves it toward m_fTargetThrottle.
        /// </summary>
        public float m_fThrottlePercentage = 1.0f;
        public float m_fTargetThrottle = 1.0f;

        /// <summary>
        /// Turn rate in radians per second; at 60 frames per second the heading changes by at most
        /// about 6.7 degrees a frame.
        /// </summary>
        public float m_fRotationSpeed = MathHelper.ToRadians(400.0f);

        public float m_fScaleMult = 1.0f;

        public ParticleSystem m_oTrailSystem1;
        public ParticleSystem m_oTrailSystem2;

        /// <summary>
        /// The ship's own gravity source. Spawn registers it and sets its category per player, and
        /// each Update moves it to the ship's position.
        /// </summary>
        GravitySource m_oGravitySource = new GravitySource(new Vector2(100, 100), -20.0f, 3.0f, 8.0f, 64.0f, false);

        public PlayerIndex m_ePlayerIndex;

        #endregion

        public Spaceship()
            : base()
        {
            m_oTrailSystem1 = WidgetResources.SpaceshipTrailParticleSystem.Clone();
            m_oTrailSystem2 = WidgetResources.SpaceshipTrailParticleSystem.Clone();

            // Tagging the source with this ship lets ApplyGravity leave it out.
            m_oGravitySource.Tag = this;
            m_oGravitySource.GravityCategory = Globals.GravCat_Player1Shockwave;
        }

        public Vector3 Target { get { return m_oTargetPosition; } }

        /// <summary>
        /// Scratch list shared by all ships and rebuilt at the start of each ApplyGravity call, so
        /// its contents are only meaningful during that call.
        /// </summary>
        private static List<GravitySource> ms_oGravitySources = new List<GravitySource>(25);

        public virtual void ApproachTargetPoint(GameTime gameTime)
        {
            float fElapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            bool bPointAcceleration = false;

            if (bPointAcceleration)
            {
                // Point acceleration

                // Determine the target velocity
                Vector3 vecTargetDir = m_oTargetPosition - mPosition;

                // Accelerate in target dir
                mVelocity += UtilityFunctions.ScaleVectorToLength(vecTargetDir, fElapsedTime * m_fThrust * m_fThrottlePercentage);

                if (m_bRotateToFaceVelocity)
                {
                    // Look at direction of velocity
                    float fNewForwardAngle = UtilityFunctions.GetAngleOfVector(UtilityFunctions.Vec3ToVec2(mVelocity));
                    mRotation.Y = -fNewForwardAngle + MathHelper.PiOver2;
                }
            }
            else
            {
                // Thrust pushes along the current heading, not toward the target; the heading is
                // then turned toward the target.
                Vector3 vecForwardDir = UtilityFunctions.Vector2ToVector3(UtilityFunctions.GetVectorOfAngle(m_fForwardAngle));

                // Accelerate Forward
                if (m_fThrust > 0.0f)
                {
                    // Adds thrust times throttle times elapsed seconds: at thrust 500, throttle 1
                    // and a 1/60 s frame, speed grows by about 8.3 units per second.
                    mVelocity += UtilityFunctions.ScaleVectorToLength(vecForwardDir, fElapsedTime * m_fThrust * m_fThrottlePercentage);
                }
                else
                {
                    // With no thrust, velocity decays toward zero by a fraction of 2 times the
                    // elapsed seconds, about 3.3% a frame at 60 frames per second.
                    mVelocity = Vector3.Lerp(mVelocity, Vector3.Zero, 2.0f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                }

                // Turn to face target angle
                Vector2 vecTargetDirection = UtilityFunctions.Vector3ToVector2(m_oTargetPosition - mPosition);

                // Determine target angle
                float fTargetAngle = UtilityFunctions.GetAngleOfVector(vecTargetDirection);

                // Determine our facing angle
                float fNewForwardAngle = (float)UtilityFunctions.MoveAngle(m_fRotationSpeed * fElapsedTime, m_fForwardAngle, fTargetAngle);

                // Rotate yaw
                if (m_bRotateToFaceVelocity)
                {
                    // Maps the heading to the model's yaw; a heading of 0 gives a yaw of PiOver2.
                    mRotation.Y = -fNewForwardAngle + MathHelper.PiOver2;
                }

                // Rotate velocity
                float fChangeAngle = fNewForwardAngle - m_fForwardAngle;
                // Rotating the velocity by the same angle the heading turned keeps momentum
                // aligned with the nose.
                if (fChangeAngle != 0.0f)
                    mVelocity = Vector3.Transform(mVelocity, Matrix.CreateRotationZ(fChangeAngle));

                // Save forward angle
                m_fForwardAngle = fNewForwardAngle;


                // Update acceleration
                float fAngleDiff = Math.Abs(MathHelper.WrapAngle(fTargetAngle - m_fForwardAngle));
                // Compares the new heading with the target angle, wrapped to -Pi..Pi. At or below
                // 15 degrees the throttle becomes 1, and at or above 60 degrees it becomes 0.75.
                // In between only m_fTargetThrottle changes; e.g. 37.5 degrees gives t = 0.5 and a
                // target of 0.875.
                if (fAngleDiff <= mc_fThrottleLerpMinAngle)
                {
                    // Full up accel!
                    m_fThrottlePercentage = 1.0f;
                }
                else if (fAngleDiff >= mc_fThrottleLerpMaxAngle)
                {
                    m_fThrottlePercentage = mc_fMinThrottle;
                }
                else // Somewhere in the middle.
                {
                    float fLerpT = (fAngleDiff - mc_fThrottleLerpMinAngle) / (mc_fThrottleLerpMaxAngle - mc_fThrottleLerpMinAngle);

                    m_fTargetThrottle = MathHelper.Lerp(1.0f, mc_fMinThrottle, fLerpT);
                }
            }
        }

        /// <summary>
        /// Gathers every source except this ship's own and any tagged with it, then lets
        /// GravitySource.GetGravityAffectedVelocity bend the velocity. The heading is then taken
        /// from the new velocity, so gravity turns the ship as well as moving it.
        /// </summary>
        public void ApplyGravity(GameTime gameTime)
        {
            ms_oGravitySources.Clear();

            for (int i = 0; i < GravitySource.Sources.Count; i++)
            {
                if (GravitySource.Sources[i] != m_oGravitySource &&
                    GravitySource.Sources[i].Tag != this)
                    ms_oGravitySources.Add(GravitySource.Sources[i]);
            }

            // Apply gravity:
            GravitySourceCategory eGravCat = Globals.GravCat_GravityWell | Globals.GravCat_GravityWellExplosion;
            // Each ship reacts to gravity wells, well explosions and the shockwaves of the other
            // three players, never to its own player's shockwave category.
            switch (m_ePlayerIndex)
            {
                case PlayerIndex.One:
                    eGravCat |= Globals.GravCat_Player2Shockwave | Globals.GravCat_Player3Shockwave | Globals.GravCat_Player4Shockwave;
                    break;

                    case PlayerIndex.Two:
                    eGravCat |= Globals.GravCat_Player1Shockwave | Globals.GravCat_Player3Shockwave | Globals.GravCat_Player4Shockwave;
                    break;

                    case PlayerIndex.Three:
                    eGravCat |= Globals.GravCat_Player1Shockwave | Globals.GravCat_Player2Shockwave | Globals.GravCat_Player4Shockwave;
                    break;

                    case PlayerIndex.Four:
                    eGravCat |= Globals.GravCat_Player1Shockwave | Globals.GravCat_Player2Shockwave | Globals.GravCat_Player3Shockwave;
                    break;
            }

            // Position and velocity are flattened to 2D for the gravity calculation, and the
            // result is widened back to 3D.
            GravityReturnData oGravData =
                GravitySource.GetGravityAffectedVelocity(ms_oGravitySources, UtilityFunctions.Vec3ToVec2(mPosition), UtilityFunctions.Vec3ToVec2(mVelocity),
                gameTime, m_fMaxVelocity  * 2.0f, 0.300f, eGravCat);

            mVelocity = UtilityFunctions.Vec2ToVec3(oGravData.vecNewVelocity);
            m_fForwardAngle = UtilityFunctions.GetAngleOfVector(UtilityFunctions.Vec3ToVec2(mVelocity));
            if (m_bRotateToFaceVelocity)
            {
                mRotation.Y = -m_fForwardAngle + MathHelper.PiOver2;
            }
        }

        /// <summary>
        /// Shortens acceleration and velocity to their caps times the current throttle while
        /// keeping direction; at throttle 0.75 the 300 velocity cap becomes 225.
        /// </summary>
        public void LimitSpeed()
        {
            if (mAcceleration.Length() > m_fMaxAcceleration * m_fThrottlePercentage)
            {
                mAcceleration = UtilityFunctions.ScaleVectorToLength(mAcceleration, m_fMaxAcceleration * m_fThrottlePercentage);
            }

            if (mVelocity.Length() > m_fMaxVelocity * m_fThrottlePercentage)
            {
                // Limit velocity to maximum.
                mVelocity = UtilityFunctions.ScaleVectorToLength(mVelocity, m_fMaxVelocity * m_fThrottlePercentage);
            }
        }


        public override void Draw()
        {
            // Nothing is drawn during the spawn delay.
            if (m_fSpawnTimer > 0.0f)
                return;

            base.Draw();
        }

        public override void Update(GameTime gameTime)
        {
            // During the spawn delay only the timer runs down; input, movement, gravity, trails
            // and collision all wait.
            if (m_fSpawnTimer > 0.0f)
            {
                // Power blast
                m_fSpawnTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                return;
            }

            // Gas it!
            Vector2 vecInput = SensorXNAGamePad.CurrentState[(int)m_ePlayerIndex].ThumbSticks.Left;
            float fInputLength = vecInput.Length();

            const float mc_fMinInputLength = 0.25f;
            
            // Stick deflection of 0.25 or less counts as no input. Above that, thrust is
            // proportional to deflection, reaching 500 at full tilt. The target is set 100 units
            // ahead along the stick's direction, and the angle round trip turns the stick vector
            // into a unit direction.
            if (fInputLength > mc_fMinInputLength)
            {
                m_fThrust = fInputLength * mc_fMaxThrust;

                float fVectorAngle = UtilityFunctions.GetAngleOfVector(vecInput);
                Vector2 vecDirToPoint = UtilityFunctions.GetVectorOfAngle(fVectorAngle);

                SetTarget(mPosition + UtilityFunctions.Vec2ToVec3(vecDirToPoint * 100.0f));
            }
            else
            {
                // Without input the ship cuts thrust and aims straight ahead, so it keeps its
                // heading while ApproachTargetPoint decays its velocity.
                m_fThrust = 0.0f;

                Vector2 vecForwardDir = UtilityFunctions.GetVectorOfAngle(m_fForwardAngle);
                SetTarget(mPosition + UtilityFunctions.Vec2ToVec3(vecForwardDir * 100.0f));
            }

            // Throttle moves toward its target by 0.25 per second; going from 0.75 to 1 takes one
            // second.
            if (m_fThrottlePercentage < m_fTargetThrottle)
            {
                m_fThrottlePercentage += (float)gameTime.ElapsedGameTime.TotalSeconds * mc_fSpawnTime;
                if (m_fThrottlePercentage > m_fTargetThrottle)
                    m_fThrottlePercentage = m_fTargetThrottle;
            }
            else if (m_fThrottlePercentage > m_fTargetThrottle)
            {
                m_fThrottlePercentage -= (float)gameTime.ElapsedGameTime.TotalSeconds * mc_fSpawnTime;
                if (m_fThrottlePercentage < m_fTargetThrottle)
                    m_fThrottlePercentage = m_fTargetThrottle;
            }


            // Speed is limited both before and after steering, so thrust added in
            // ApproachTargetPoint cannot leave velocity above the cap; gravity is applied after
            // the second limit.
            LimitSpeed();

            ApproachTargetPoint(gameTime);

            LimitSpeed();

            ApplyGravity(gameTime);

            m_fTimeApproachingTarget += (float)gameTime.ElapsedGameTime.TotalSeconds;

            base.Update(gameTime);

            #region OOB Correction

            // Clamping runs after base.Update, so mPosition is back inside the world before the
            // gravity source, the trails and the collision check use it.
            if (mPosition.X < Globals.WorldMin.X)
                mPosition.X = Globals.WorldMin.X;
            else if (mPosition.X > Globals.WorldMax.X)
                mPosition.X = Globals.WorldMax.X;

            if (mPosition.Y < Globals.WorldMin.Y)
                mPosition.Y = Globals.WorldMin.Y;
            else if (mPosition.Y > Globals.WorldMax.Y)
                mPosition.Y = Globals.WorldMax.Y;

            #endregion

            // Keeps this ship's gravity source at the ship's current position, where other ships
            // feel its shockwave.
            m_oGravitySource.Position = UtilityFunctions.Vec3ToVec2(mPosition);

            #region Trail

            // Both trails are fed together, and only when both can take particles, which keeps
            // them in step.
            if (m_oTrailSystem1.CanAddParticles && m_oTrailSystem2.CanAddParticles)
            {
                float fZoom = Globals.CurrentZoom;
                Vector2 vecTrailForwardDir = UtilityFunctions.GetVectorOfAngle(m_fForwardAngle);
                Vector2 vecTrailSideDir = UtilityFunctions.GetVectorOfAngle(m_fForwardAngle + MathHelper.PiOver2);

                // Two exhausts behind the ship, one on each side.
                Vector2 vecLeftTrailPosition = UtilityFunctions.Vec3ToVec2(mPosition) + vecTrailForwardDir * (-32.0f * ObjectScale * fZoom) + vecTrailSideDir * (-16.0f * ObjectScale * fZoom);
                // Offsets scale with ObjectScale and the current zoom; at scale 2 and zoom 1, each
                // exhaust sits 64 units behind the center and 32 to its side.
                Vector2 vecRightTrailPosition = UtilityFunctions.Vec3ToVec2(mPosition) + vecTrailForwardDir * (-32.0f * ObjectScale * fZoom) + vecTrailSideDir * (16.0f * ObjectScale * fZoom);

                // Particles leave within 5 degrees of straight backwards, and their scale and
                // thrust are the template ranges scaled to the ship.
                m_oTrailSystem1.AngularSpread = m_oTrailSystem2.AngularSpread = new FloatRange(m_fForwardAngle + MathHelper.Pi - MathHelper.ToRadians(5.0f), m_fForwardAngle + MathHelper.Pi + MathHelper.ToRadians(5.0f));
                m_oTrailSystem1.Scale = m_oTrailSystem2.Scale = new FloatRange(WidgetResources.SpaceshipTrailParticleSystem.Scale.Min * ObjectScale * m_fScaleMult,
                                                                               WidgetResources.SpaceshipTrailParticleSystem.Scale.Max * ObjectScale * m_fScaleMult);
                m_oTrailSystem1.Thrust = m_oTrailSystem2.Thrust = new FloatRange(WidgetResources.SpaceshipTrailParticleSystem.Thrust.Min * ObjectScale,
                                                                                 WidgetResources.SpaceshipTrailParticleSystem.Thrust.Max * ObjectScale);

                // Both ends of every color range are set to the ship's color, so trail particles
                // get no color variation.
                m_oTrailSystem1.MinColor = m_oTrailSystem1.MaxColor = m_oTrailSystem2.MinColor = m_oTrailSystem2.MaxColor = new Microsoft.Xna.Framework.Color(mColor.Value);

                m_oTrailSystem1.AddParticles(vecLeftTrailPosition);
                m_oTrailSystem2.AddParticles(vecRightTrailPosition);
            }
            #endregion

            // Collision is checked last, at the clamped position.
            UpdateCollision();
        }

        /// <summary>
        /// Resets the approach timer, so IsAtTargetPoint's timeout counts from the latest call.
        /// </summary>
        public void SetTarget(Vector3 target)
        {
            m_oTargetPosition = target;
            m_fTimeApproachingTarget = 0.0f;
        }

        /// <summary>
        /// True within 25 units of the target, or once more than 2.5 seconds have passed since the
        /// last SetTarget.
        /// </summary>
        public bool IsAtTargetPoint()
        {
            return (((mPosition - m_oTargetPosition).LengthSquared() < (mc_fTargetThreshold)) ||
                    (m_fTimeApproachingTarget > mc_fTargetTimeout));
        }

        /// <summary>
        /// Clears the liveness flag, removes the ship from the collision grid and removes its
        /// gravity source from the global list; List.Remove takes out only the first matching
        /// entry.
        /// </summary>
        public void Destroy()
        {
            bIsAlive = false;

            Globals.WorldSpaceCollisionGrid.RemoveObject(this);
            GravitySource.Sources.Remove(m_oGravitySource);
        }

        /// <summary>
        /// Starts the spawn delay, clears both trails, sets the gravity category for the ship's
        /// player and registers the source. Each call adds the source again without checking
        /// whether the list already holds it.
        /// </summary>
        public void Spawn()
        {
            bIsAlive = true;
            m_fSpawnTimer = mc_fSpawnTime;

            m_oTrailSystem1.FreeAllParticles();
            m_oTrailSystem2.FreeAllParticles();

            switch (m_ePlayerIndex)
            {
                case PlayerIndex.One: m_oGravitySource.GravityCategory = Globals.GravCat_Player1Shockwave; break;
                case PlayerIndex.Two: m_oGravitySource.GravityCategory = Globals.GravCat_Player2Shockwave; break;
                case PlayerIndex.Three: m_oGravitySource.GravityCategory = Globals.GravCat_Player3Shockwave; break;
                case PlayerIndex.Four: m_oGravitySource.GravityCategory = Globals.GravCat_Player4Shockwave; break;
            }

            GravitySource.Sources.Add(m_oGravitySource);
        }

        /// <summary>
        /// Searches the ship's own cell and its eight neighbors for a projectile hit. The first
        /// live projectile that this ship did not fire and that collides with it destroys both, and
        /// the search then stops. At most one hit is therefore handled per call.
        /// </summary>
        public void UpdateCollision()
        {
            if (!bIsAlive)
                return;

            if (CollisionCell == null) 
                return;

            for (int j = -1; j < 8; j++) // Purposely take into account the self cell WITH the -1 index!!!
            {
                CollisionCell2D oCollisionCell = null;
                if (j == -1)
                    oCollisionCell = CollisionCell;
                else
                    oCollisionCell = CollisionCell.AdjacentCells[j];


                // A null neighbor cell is skipped.
                if (oCollisionCell == null)
                    continue;

                // check through all the local ones to see if we're colliding with them
                for (int i = 0; i < oCollisionCell.Objects.Count; i++)
                {
                    GameObject pTestObjAgainstLocal = oCollisionCell.Objects[i];

                    // if not the local object and the local object is a projectile
                    if (pTestObjAgainstLocal != this && pTestObjAgainstLocal is Projectile)
                    {
                        Projectile pProjectile = pTestObjAgainstLocal as Projectile;

                        // if the projectile isn't dead, isn't owned by us, and is colliding with us...
                        if (pProjectile.bIsAlive && pProjectile.mOwningObject != this && pProjectile.CollideWithObject(this))
                        {
                            pProjectile.DestroyProjectile();
                            Destroy();
                            return;
                        }
                    }
                }
            }
        }
    }
}
