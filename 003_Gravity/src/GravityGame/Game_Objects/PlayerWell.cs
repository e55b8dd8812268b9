/*
 * Controls one player's ship. Each frame, Update reads a gamepad, plus a fallback keyboard key set
 * for each player index, and turns it into thrust and a target point 100 units ahead.
 * ApproachTargetPoint steers the velocity toward that heading, and ApplyGravity then bends it
 * using the registered gravity sources other than the player's own, with LimitSpeed clamping
 * before and after. Tokens work as both health and ammunition: trigger presses spend them on
 * shockwave blasts and speed boosts, gravity wells and comets take them away, and reaching zero
 * destroys the player. Spawn registers the player's own GravitySource in the shared static list,
 * Destroy removes it, and the blast charge reshapes it so other players feel it. Token pickups and
 * hits drive the score, the multiplier and the helping-hand accomplishment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gravity.Editing.Widgets;
using Gravity.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using LorlaRix.Utility_Classes;
using LorlaRix.Graphics;

namespace Gravity.Game_Objects
{
    /// <summary>
    /// Relies on GameObject for mPosition, mVelocity, mAcceleration, bIsAlive and the Update that
    /// moves the object; this class only sets velocity, then clamps the resulting position to the
    /// world bounds.
    /// </summary>
    public class PlayerWell : GameObject
    {
        #region Fields
        //flag to rotate the playerwell into their velocity... slightly increased gameplay...
        public bool m_bRotateToFaceVelocity = false;

        //how fast this player can move thru space...
        public float m_fThrust = 560.0f;

        //different from thrust... this defines MAX SPEED!
        public float m_fMaxVelocity = 360.0f;

        //total acceleration of the well... toward the target point... independtant of gravity wells
        public float m_fMaxAcceleration = 360.0f;

        //how close do you have to be to target point before acceleration slows down!
        private const float mc_fTargetThreshold = 25.0f * 25.0f;

        //the min value the throttle can dip down to
        private const float mc_fMinThrottle = 0.75f;

        //how long we time out on the approach!
        private const float mc_fTargetTimeout = 2.5f;

        //how long after spawning do you come into existance...
        private const float mc_fSpawnTime = 0.25f;

        //the max thrust from full stick input
        private const float mc_fMaxThrust = 560.0f;

        //variables...
        private Vector3 m_oTargetPosition = Vector3.Zero;
        /// <summary>
        /// Seconds since the last SetTarget call; IsAtTargetPoint treats any value above
        /// mc_fTargetTimeout (2.5 s) as arrival.
        /// </summary>
        private float m_fTimeApproachingTarget = 0;
        /// <summary>
        /// Counts down from mc_fSpawnTime after Spawn; while it is positive, Update only decrements
        /// it and Draw draws nothing.
        /// </summary>
        private float m_fSpawnTimer;
        /// <summary>
        /// Multiplies thrust, the acceleration cap and the velocity cap; Update moves it toward
        /// m_fTargetThrottle at 0.25 per second, and ApproachTargetPoint can also set it directly
        /// to 1 or 0.75.
        /// </summary>
        public float m_fThrottlePercentage = 1.0f;
        /// <summary>
        /// Value the throttle eases toward; ApproachTargetPoint sets it only when the heading error
        /// lies between 15 and 60 degrees.
        /// </summary>
        public float m_fTargetThrottle = 1.0f;
        /// <summary>
        /// Heading in radians used for thrust; ApproachTargetPoint turns it toward the target, and
        /// ApplyGravity then overwrites it with the angle of the final velocity.
        /// </summary>
        public float m_fForwardAngle;
        /// <summary>
        /// 725 degrees per second, about 12.1 degrees per frame at 60 frames per second.
        /// </summary>
        public float m_fRotationSpeed = MathHelper.ToRadians(725.0f);
        public float m_fScaleMult = 1.0f;
        /// <summary>
        /// Boost strength from 0 to 1: the right trigger sets it to 1 and it drains by
        /// mc_fSpeedBoostSlowdownSpeed per second, so a boost lasts about 1.33 s.
        /// </summary>
        public float m_fSpeedBoostPerc = 0.0f;
        /// <summary>
        /// Blast charge from 0 to 1; in charged mode it grows while the left trigger is held, and
        /// UpdateGravityWellProperties reads it to reshape this player's gravity source.
        /// </summary>
        public float m_fExplodeCharge = 0.0f;
        /// <summary>
        /// Position change produced by base.Update in the last frame, measured before the
        /// world-bounds clamp.
        /// </summary>
        public Vector3 m_oMovementDelta = Vector3.Zero;

        //this needs to be done instantly (for prototype)
        public bool m_bInstantMassExplosion = true;

        //For player index controls...
        public PlayerIndex m_ePlayerIndex;

        //how many tokens does this bad bitch poses!
        public int m_nNumTokens = 0;

        //current multiplier for this well...
        public int m_nCurrentMultiplier = 1;

        //how many tokens withouth raising the multiplier...
        public int m_nCurrentMultiplierRequisiteCount = 0;

        //the score for this well! lawl
        public int m_nCurrentScore = 0;

        //dit dat whoot!
        public const float mc_fSpeedBoostSlowdownSpeed = .75f;
        /// <summary>
        /// LimitSpeed scales the velocity and acceleration caps by Lerp(1, 2.75,
        /// m_fSpeedBoostPerc), and Update adds up to 2.75 times the stick thrust while boosting.
        /// </summary>
        public const float mc_fSpeedBoostAmount = 2.75f;
        /// <summary>
        /// Charged blasts spend between these token counts, chosen by Lerp(1, 10, charge) and
        /// rounded.
        /// </summary>
        private const int mc_nExplodeMinTokens = 1;
        private const int mc_nExplodeMaxTokens = 10;
        /// <summary>
        /// Shockwave force is -75 times Lerp(0.5, 2.05, charge), so full charge passes -153.75 and
        /// zero charge passes -37.5.
        /// </summary>
        private const float mc_fExplodeMinForceMult = 0.5f;
        private const float mc_fExplodeMaxForceMult = 2.05f;
        /// <summary>
        /// Shockwave size is 196 times Lerp(0.75, 1.25, charge), so full charge passes 245, half
        /// charge 196 and zero charge 147.
        /// </summary>
        private const float mc_fExplodeMinSizeMult = 0.75f;
        private const float mc_fExplodeMaxSizeMult = 1.25f;
        /// <summary>
        /// Charge gained per second while the trigger is held, so going from 0 to 1 takes about
        /// 2.86 s.
        /// </summary>
        private const float mc_fExplodeChargeSpeed = 0.35f;
        
        /// <summary>
        /// Radius tied to the current token count, looked up in the step curve that the constructor
        /// builds.
        /// </summary>
        public float CurrentOrbitDistance
        {
            get 
            {
                return m_oOrbitDistanceCurve.GetValue(m_nNumTokens); 
            }
        }
        /// <summary>
        /// Never below 40: an orbit distance of 12 gives 18, so 40 is returned, while 30 gives 45.
        /// </summary>
        public float CurrentCollisionDistance { get { return MathHelper.Max(40f, CurrentOrbitDistance * 1.5f); } }

        /// <summary>
        /// Filled once in the constructor with step behaviour; nothing else here adds entries.
        /// </summary>
        private FloatCurve m_oOrbitDistanceCurve = new FloatCurve();

        /// <summary>
        /// Above 20 tokens, the gravity scalar this player feels gains a bonus that grows linearly
        /// to 0.55 at 150 tokens and stays there beyond.
        /// </summary>
        private const int mc_nMassPullScalarMinMassCount = 20;
        private const int mc_nMassPullScalarMaxMassCount = 150;
        private const float mc_fMassPullScalarAmount = 0.55f;

        /// <summary>
        /// Seconds the current boost has been active; reset to 0 on any frame where
        /// m_fSpeedBoostPerc is not positive.
        /// </summary>
        public float m_fBoostTimer;

        //focus frame
        public PlayerWellFocusFrame m_oFocusFrame;

        //explode ps
        public ParticleSystem m_oExplodePS;

        //hit by gravity well ps
        public ParticleSystem m_oHitGravityWellPS;

        //mass explosion!!! the bestest ps!
        public ParticleSystem m_oMassExplosionPS;

        //speed boost effect!
        public ParticleSystem m_oSpeedBoostPS;

        //pickup token ps!
        public ParticleSystem m_oTokenPickupPS;

        //how long has this player been in the influence of a gravity well...
        public float m_fGravWellInfluenceTimer = 0;

        //what is the last force this playerwell accelerated towards...
        public float lastforce;

        //gravity source for this player!
        public GravitySource m_oMainGravitySource = new GravitySource(new Vector2(100, 100), -20, 3, 8, 64.0f, false);

        //allow overriding from input...
        public bool m_bUpdateInput = true;

        //rotation property nubs
        private readonly float mc_fThrottleLerpMinAngle = MathHelper.ToRadians(15.0f);
        /// <summary>
        /// Heading error range, 15 to 60 degrees, over which ApproachTargetPoint blends the target
        /// throttle from 1 down to mc_fMinThrottle.
        /// </summary>
        private readonly float mc_fThrottleLerpMaxAngle = MathHelper.ToRadians(60.0f);

        //helping hand!@!!?
        public PlayerWell m_oHelpingHandPlayer;
        /// <summary>
        /// Seconds left in which m_oHelpingHandPlayer counts as the player who pushed this one;
        /// ApplyGravity refreshes it to 6 whenever another player's source is the strongest pull.
        /// </summary>
        public float m_fHelpingHandTimer = 0;

        //last mass blast values!@#
        public float m_fLastChargeExplodeAmount = 0;
        /// <summary>
        /// Read by other players in HitByGravityWell: a blast amount of exactly 1 within the last 2
        /// seconds qualifies for the helping-hand accomplishment.
        /// </summary>
        public float m_fTimeSinceLastChargeExplode = 0;

        //loops!
        public Cue m_oMassChargeLoop = null;
        /// <summary>
        /// Looping cues; each one is stopped and set to null before it can be started again, and
        /// Destroy stops both.
        /// </summary>
        public Cue m_oAffectedByGravityWellLoop = null;

        //how long has it been since the player hit a GW?
        private float m_fTimeSinceHitByGravityWell = 0;

        /// <summary>
        /// Clones spin at a random rate between -90 and +90 degrees per second; ApproachTargetPoint
        /// and ApplyGravity also add the max value (pi/2) to the sprite rotation as a fixed offset.
        /// </summary>
        private const float mc_fMinCloneRotationSpeed = -MathHelper.Pi / 2;
        private const float mc_fMaxCloneRotationSpeed = MathHelper.Pi / 2;
        /// <summary>
        /// Each of the 8 clone sprites is drawn at ObjectScale times its offset, from 4 to 6.25 in
        /// equal steps of about 0.32.
        /// </summary>
        private const float mc_fMinCloneScaleOffset = 4f;
        private const float mc_fMaxCloneScaleOffset = 6.25f;
        /// <summary>
        /// Sized by mc_nNumClones, which is a const, so its later declaration still gives 8 slots.
        /// </summary>
        private float[] m_afCloneRotation = new float[mc_nNumClones];
        private float[] m_afCloneRotationSpeed = new float[mc_nNumClones];
        private float[] m_afCloneScaleOffset = new float[mc_nNumClones];
        private const int mc_nNumClones = 8;

        /// <summary>
        /// Edge detection for UpdateGravityWellProperties: the sign of the rotation direction is
        /// picked once when charging starts and held until the charge returns to 0.
        /// </summary>
        private bool m_bExplodePropertiesAppliedLastFrame;
        private bool m_bExplodePropertiesNegativeRotation;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the orbit curve and registers the gravity source through Spawn. It then assigns
        /// the player color after Spawn, so Spawn's random color is replaced. Each particle system
        /// is its own Clone of a shared template, tinted afterwards.
        /// </summary>
        public PlayerWell(PlayerIndex playerIndex)
        {
            //add the ranges for the orb radii!
            m_oOrbitDistanceCurve.CurveBehavior = CurveBehavior.Step;
            // The loop runs for x = 3, 6, ..., 42, giving 14 entries; the first argument grows by
            // a rounded step that rises 15% each time, which gives pairs (0,3), (5,6), (11,9),
            // (18,12), (26,15) and so on.
            float addon = 5.0f;
            float current = 0;
            for (int x = 3; x < 45; x += 3)
            {
                m_oOrbitDistanceCurve.AddEntry(current, (float)x);
                current += (float)Math.Round(addon);
                addon *= 1.15f;
            }
            // Tagging the source with this lets ApplyGravity leave it out for this player and lets
            // other players see it as a PlayerWell.
            m_oMainGravitySource.Tag = this;
            //set it all up!
            Spawn();
            SpriteTexture = GameCore.mContent.Load<Texture2D>("Textures\\GravityWell");

            mRotationalVelocity.Y = UtilityFunctions.RandBet(-MathHelper.Pi * 12, MathHelper.Pi * 12);

            mAlpha = 0.05f;
            ObjectScale = 0.065f;

            m_ePlayerIndex = playerIndex;

            // Gives each index its own shockwave category, so other players' ApplyGravity masks
            // include it while this player's mask leaves it out.
            switch (m_ePlayerIndex)
            {
                case PlayerIndex.One:
                    m_oMainGravitySource.GravityCategory = Globals.GravCat_Player1Shockwave;
                    break;
                case PlayerIndex.Two:
                    m_oMainGravitySource.GravityCategory = Globals.GravCat_Player2Shockwave;
                    break;
                case PlayerIndex.Three:
                    m_oMainGravitySource.GravityCategory = Globals.GravCat_Player3Shockwave;
                    break;
                case PlayerIndex.Four:
                    m_oMainGravitySource.GravityCategory = Globals.GravCat_Player4Shockwave;
                    break;
            }

            // Set after Spawn, which assigned a random color, so the player keeps the color for
            // its index.
            mColor = Globals.PlayerColors[(int)m_ePlayerIndex].ToVector3();

            m_oFocusFrame = new PlayerWellFocusFrame(this);
            m_oFocusFrame.FadeIn();

            // Slot 1 of each color curve takes the player color; the token pickup system takes the
            // token color in slots 1 and 2.
            m_oExplodePS = WidgetResources.PlayerExplodeParticleSystem.Clone();
            m_oExplodePS.ColorCurve.Values[1] = new Color(mColor.Value);
            m_oHitGravityWellPS = WidgetResources.PlayerHitGravityWellParticleSystem.Clone();
            m_oHitGravityWellPS.ColorCurve.Values[1] = new Color(mColor.Value);
            m_oMassExplosionPS = WidgetResources.PlayerMassExplosionParticleSystem.Clone();
            m_oMassExplosionPS.ColorCurve.Values[1] = new Color(mColor.Value);
            m_oSpeedBoostPS = WidgetResources.PlayerSpeedBoostParticleSystem.Clone();
            m_oSpeedBoostPS.ColorCurve.Values[1] = new Color(mColor.Value);
            m_oTokenPickupPS = WidgetResources.TokenPickupParticleSystem.Clone();
            m_oTokenPickupPS.ColorCurve.Values[1] = Globals.mGameTokenColor;
            m_oTokenPickupPS.ColorCurve.Values[2] = Globals.mGameTokenColor;

            mRotation.Y = UtilityFunctions.GenerateRandomBetween(-MathHelper.Pi, MathHelper.Pi);
            mRotationalVelocity.Y = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);

            // i / 7 spreads the scale offsets evenly from 4 (i = 0) to 6.25 (i = 7); rotations and
            // spin speeds are random per clone.
            for (int i = 0; i < mc_nNumClones; i++)
            {
                m_afCloneRotation[i] = UtilityFunctions.GenerateRandomBetween(-MathHelper.Pi, MathHelper.Pi);
                m_afCloneRotationSpeed[i] = UtilityFunctions.GenerateRandomBetween(mc_fMinCloneRotationSpeed, mc_fMaxCloneRotationSpeed);
                float percent = (float)i / (mc_nNumClones - 1);
                m_afCloneScaleOffset[i] = MathHelper.Lerp(mc_fMinCloneScaleOffset, mc_fMaxCloneScaleOffset, percent);
            }
        }
        #endregion

        /// <summary>
        /// Maps the blast charge onto this player's gravity source each frame. At charge 0.5 the
        /// pull is 40 and the boost distance 96, up from -20 and 64 at rest. The rotation direction
        /// is plus or minus 0.5, with the sign drawn once per charge.
        /// </summary>
        public void UpdateGravityWellProperties()
        {
            if (m_fExplodeCharge > 0)
            {
                if (!m_bExplodePropertiesAppliedLastFrame)
                {
                    m_oMainGravitySource.ApplyRotation = true;
                    // The sign is picked only on the first charged frame, so the spin direction
                    // does not change while the charge builds.
                    m_bExplodePropertiesNegativeRotation = GameCore.mRandom.Next(2) == 0;
                }
                m_bExplodePropertiesAppliedLastFrame = true;

                m_oMainGravitySource.GravityPull = MathHelper.Lerp(-20, 100.0f, m_fExplodeCharge);
                m_oMainGravitySource.MaxBoostDist = MathHelper.Lerp(64, 128, m_fExplodeCharge);
                if (m_bExplodePropertiesNegativeRotation)
                {
                    m_oMainGravitySource.RotationDirection = MathHelper.Lerp(0, -1, m_fExplodeCharge);
                }
                else
                {
                    m_oMainGravitySource.RotationDirection = MathHelper.Lerp(0, 1, m_fExplodeCharge);
                }
            }
            else
            {
                // Restores the resting values, which match the -20 pull and 64 distance given to
                // the source at construction.
                m_oMainGravitySource.ApplyRotation = false;
                m_bExplodePropertiesAppliedLastFrame = false;
                m_oMainGravitySource.GravityPull = -20;
                m_oMainGravitySource.MaxBoostDist = 64;
            }
        }

        #region Color Generation
        /// <summary>
        /// Keeps each channel of the player color that is above 25 and fills every darker channel
        /// with one random value from 0 to 50 shared among them; (255, 20, 0), for example, becomes
        /// (255, b, b) with a single b.
        /// </summary>
        public Color GetAttachedColor()
        {
            byte colorBase = (byte)UtilityFunctions.RandBet(0.0f, 50.0f);

            Color offColor = new Color(0, 0, 0);

            if (Globals.PlayerColors[(int)m_ePlayerIndex].R > 25)
            {
                offColor.R = Globals.PlayerColors[(int)m_ePlayerIndex].R;
            }
            else
            {
                offColor.R = colorBase;
            }

            if (Globals.PlayerColors[(int)m_ePlayerIndex].G > 25)
            {
                offColor.G = Globals.PlayerColors[(int)m_ePlayerIndex].G;
            }
            else
            {
                offColor.G = colorBase;
            }

            if (Globals.PlayerColors[(int)m_ePlayerIndex].B > 25)
            {
                offColor.B = Globals.PlayerColors[(int)m_ePlayerIndex].B;
            }
            else
            {
                offColor.B = colorBase;
            }

            return offColor;
        }
        #endregion

        #region Position/target stuffs
        public Vector3 Target { get { return m_oTargetPosition; } }

        /// <summary>
        /// Adds thrust along the current heading, turns the heading toward the target by a capped
        /// angle, and rotates the velocity by the same amount so momentum follows the turn. It then
        /// sets the throttle from the remaining angle error.
        /// </summary>
        public virtual void ApproachTargetPoint(GameTime gameTime)
        {
            float numSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            bool magnetize = false;
            if (magnetize)
            {
                //get the vector direction...
                Vector3 posDelta = m_oTargetPosition - base.mPosition;

                //make you speed faster over time!
                mVelocity += UtilityFunctions.ScaleVectorToLength(posDelta, (numSeconds) * m_fThrust * m_fThrottlePercentage);

                //make the game well face the correct direction..
                if (m_bRotateToFaceVelocity)
                {
                    float angle = UtilityFunctions.GetAngleOfVector(UtilityFunctions.Vec3ToVec2(mVelocity));
                    //For widget thrust direction
                    mRotation.Y = -angle + mc_fMaxCloneRotationSpeed;
                }
            }
            else
            {
                //Vec3 forward vector based on Y-axis now
                Vector3 forward = UtilityFunctions.Vector2ToVector3(UtilityFunctions.GetVectorOfAngle(m_fForwardAngle));

                // If we have any thrust
                if (m_fThrust > 0)
                {
                    //make you speed faster over time!
                    mVelocity += UtilityFunctions.ScaleVectorToLength(forward, (numSeconds) * m_fThrust * m_fThrottlePercentage);
                }
                // Else, kill the ship with speed
                else
                {
                    // With no thrust, velocity closes on zero by a fraction of 2*dt per frame,
                    // about 3.3% at 60 frames per second.
                    mVelocity = Vector3.Lerp(mVelocity, Vector3.Zero, 2f * (float)gameTime.ElapsedGameTime.TotalSeconds);
                }

                //forward rotation
                Vector2 vRoot = new Vector2(m_oTargetPosition.X - mPosition.X,
                    m_oTargetPosition.Y - mPosition.Y);

                // Angle from the current position to the target point; Update places the target
                // 100 units ahead every frame, so this is the stick or heading direction.
                float angleTaget = UtilityFunctions.GetAngleOfVector(vRoot);

                //make the game well face the correct direction..
                float boostMult = 1f;
                if (m_fSpeedBoostPerc > 0)
                {
                    // While boosting, the turn rate is scaled by 8 times the boost fraction: 8 at
                    // full boost, 1 at 0.125, and below that slower than the normal rate.
                    boostMult = 8 * m_fSpeedBoostPerc;
                }

                // Turns the heading toward the target angle by at most rate*dt; at 725 degrees per
                // second and 1/60 s that is about 12 degrees.
                float fNewForward = (float)UtilityFunctions.MoveAngle(m_fRotationSpeed * boostMult * numSeconds, m_fForwardAngle, angleTaget);

                if (m_bRotateToFaceVelocity)
                {
                    //For widget thrust direction
                    //+ Rot because max clone rotation speed seems to offset it by 90 deg.
                    mRotation.Y = -fNewForward + mc_fMaxCloneRotationSpeed;
                }

                //Get difference between forwards and new forwards
                float fForwards_Diff = fNewForward - m_fForwardAngle;

                // Rotates the velocity about Z by the heading change, so a turn redirects existing
                // speed instead of only adding new thrust.
                if (fForwards_Diff != 0)
                {
                    //Rotate velocity based on the difference
                    mVelocity = Vector3.Transform(mVelocity, Matrix.CreateRotationZ(fForwards_Diff));
                }

                m_fForwardAngle = fNewForward;
                //change throttle based off prediction

                if (Math.Abs(angleTaget - m_fForwardAngle) <= mc_fThrottleLerpMinAngle)
                {
                    // Within 15 degrees of error the throttle is set straight to full.
                    m_fThrottlePercentage = 1f;
                }
                else if (Math.Abs(angleTaget - m_fForwardAngle) >= mc_fThrottleLerpMaxAngle)
                {
                    // Beyond 60 degrees the throttle drops straight to 0.75.
                    m_fThrottlePercentage = 0.75f;
                }
                else
                {
                    // Between the two limits the target throttle is blended: 37.5 degrees gives
                    // amount 0.5 and a target of 0.875, which Update then approaches at 0.25 per
                    // second.
                    float amount = (Math.Abs(angleTaget - m_fForwardAngle) - mc_fThrottleLerpMinAngle) / (mc_fThrottleLerpMaxAngle - mc_fThrottleLerpMinAngle);
    
                    m_fTargetThrottle = MathHelper.Lerp(1f, mc_fMinThrottle, amount);
                }
            }
        }
        #endregion

        #region Gravity Stuffs
        /// <summary>
        /// Collects every registered gravity source except this player's own and those tagged with
        /// this, strengthens other players' pull while computing, and replaces velocity and heading
        /// with the result. The strongest force found also drives the gravity-well loop sound,
        /// helping-hand tracking and gamepad rumble.
        /// </summary>
        public void ApplyGravity(GameTime gameTime)
        {
            //here we should loop through all the sources of gravity and mine out the current gravity amount!
            ms_oGravitySources.Clear();
            // Rebuilt on each call in the static scratch list shared by all players.
            for (int ki = 0; ki < GravitySource.Sources.Count; ki++)
            {
                if (GravitySource.Sources[ki] != m_oMainGravitySource &&
                    GravitySource.Sources[ki].Tag != this)
                {
                    ms_oGravitySources.Add(GravitySource.Sources[ki]);
                }
            }

            //make all playercats, applicable!
            GravitySourceCategory gravCat =
                Globals.GravCat_GravityWell |
                Globals.GravCat_GravityWellExplosion;
            // The category mask lets gravity wells, their explosions and the other three players'
            // shockwaves affect this player, never its own shockwave category.
            switch (m_ePlayerIndex)
            {
                case PlayerIndex.One:
                    gravCat |=
                        Globals.GravCat_Player2Shockwave |
                        Globals.GravCat_Player3Shockwave |
                        Globals.GravCat_Player4Shockwave;
                    break;
                case PlayerIndex.Two:
                    gravCat |=
                        Globals.GravCat_Player1Shockwave |
                        Globals.GravCat_Player3Shockwave |
                        Globals.GravCat_Player4Shockwave;
                    break;
                case PlayerIndex.Three:
                    gravCat |=
                        Globals.GravCat_Player1Shockwave |
                        Globals.GravCat_Player2Shockwave |
                        Globals.GravCat_Player4Shockwave;
                    break;
                case PlayerIndex.Four:
                    gravCat |=
                        Globals.GravCat_Player1Shockwave |
                        Globals.GravCat_Player2Shockwave |
                        Globals.GravCat_Player3Shockwave;
                    break;
            }

            //apply force to all playerwells... 
            for (int ki = 0; ki < ms_oGravitySources.Count; ki++)
            {
                // Other players' pull is multiplied by 1.85 only for this calculation and divided
                // back after it; without the restore the shared sources would compound the boost
                // on every frame and for every player.
                if (ms_oGravitySources[ki].Tag is PlayerWell &&
                    ms_oGravitySources[ki].Tag != this)
                {
                    ms_oGravitySources[ki].GravityPull *= 1.85f;
                }
            }

            //calculate the gravity pull this player is getting from their owns tokens...
            float playerBuffPull = 0;
            // Token bonus: 85 tokens gives (85 - 20) / 130 = 0.5 of 0.55, that is 0.275; 20 or
            // fewer tokens give 0.
            if (m_nNumTokens > mc_nMassPullScalarMaxMassCount)
            {
                playerBuffPull = mc_fMassPullScalarAmount;
            }
            else if (m_nNumTokens > mc_nMassPullScalarMinMassCount)
            {
                playerBuffPull = MathHelper.Lerp(
                    0, mc_fMassPullScalarAmount,
                    (m_nNumTokens - mc_nMassPullScalarMinMassCount) / (float)(mc_nMassPullScalarMaxMassCount - mc_nMassPullScalarMinMassCount));
            }

            //and build it based off how long the game has been going...
            if (GravityGame.ms_oGravityWellManager.m_fTotalGameTime > 300)
            {
                //arbitrary here.. yea
                float timeBasedBuff = 0.5f * ((GravityGame.ms_oGravityWellManager.m_fTotalGameTime - 300) / 300);
                // After 300 s of total game time the bonus grows by 0.5 per further 300 s and is
                // capped at 0.5: 450 s adds 0.25, and 600 s or later adds 0.5.
                if (timeBasedBuff > 0.5f)
                {
                    timeBasedBuff = 0.5f;
                }
                playerBuffPull += timeBasedBuff;
            }

            //grav well gonnafuck timer
            float gwmod = 1;
            // For 0.25 s after a gravity-well hit the gravity scalar is cut to a quarter; the
            // timer starts at 0 in a new instance, so the first 0.25 s of active play are damped
            // the same way.
            if (m_fTimeSinceHitByGravityWell <= mc_fSpawnTime)
            {
                gwmod = mc_fSpawnTime;
            }

            //update the velocity based on gravity sources near by...
            GravityReturnData data = GravitySource.GetGravityAffectedVelocity(
                ms_oGravitySources,
                UtilityFunctions.Vec3ToVec2(mPosition),
                UtilityFunctions.Vec3ToVec2(mVelocity),
                gameTime, m_fMaxVelocity * 2.35f, (0.30f + playerBuffPull) * Globals.PlayerGravityScalar * gwmod, gravCat);

            //apply gravity well influence
            if (data.oGreatestAppliedGravitySource != null &&
                data.oGreatestAppliedGravitySource.Tag is GravityWell)
            {
                //xinfluenced gravity well
                m_fGravWellInfluenceTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                //if no loop, make loop!
                if (m_oAffectedByGravityWellLoop == null)
                {
                    m_oAffectedByGravityWellLoop = Sounds.GetAndPlayCue(null);
                }
            }
            else
            {
                // Leaving the influence resets the timer and stops the loop, so
                // m_fGravWellInfluenceTimer measures continuous time spent under a gravity well.
                m_fGravWellInfluenceTimer = 0;

                //if there is a loop, delete!
                if (m_oAffectedByGravityWellLoop != null)
                {
                    m_oAffectedByGravityWellLoop.Stop(AudioStopOptions.AsAuthored);
                    m_oAffectedByGravityWellLoop = null;
                }
            }

            //apply helping hand achievement
            if (data.oGreatestAppliedGravitySource != null &&
                data.oGreatestAppliedGravitySource.Tag is PlayerWell)
            {
                // When another player's source is the strongest pull, that player is recorded and
                // given 6 seconds (0.1 + 5.9) in which HitByGravityWell can credit them.
                m_oHelpingHandPlayer = data.oGreatestAppliedGravitySource.Tag as PlayerWell;
                m_fHelpingHandTimer = 0.1f + 5.9f;
            }
            else
            {
                if (m_fHelpingHandTimer > 0)
                {
                    m_fHelpingHandTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }

            //remove the added gravity pull to the player wells...
            for (int ki = 0; ki < ms_oGravitySources.Count; ki++)
            {
                if (ms_oGravitySources[ki].Tag is PlayerWell &&
                    ms_oGravitySources[ki].Tag != this)
                {
                    // Restores the pull multiplied above; this has to happen before the method
                    // ends so the shared sources keep their base values.
                    ms_oGravitySources[ki].GravityPull /= 1.85f;
                }
            }

            // The gravity result replaces velocity outright and the heading is re-derived from it,
            // so the next ApproachTargetPoint thrusts along the actual direction of travel.
            mVelocity = UtilityFunctions.Vec2ToVec3(data.vecNewVelocity);

            m_fForwardAngle = UtilityFunctions.GetAngleOfVector(UtilityFunctions.Vec3ToVec2(mVelocity));

            if (m_bRotateToFaceVelocity)
            {
                //For widget thrust direction
                //+ Rot because max clone rotation speed seems to offset it by 90 deg.
                mRotation.Y = -m_fForwardAngle + mc_fMaxCloneRotationSpeed;
            }

            // Stores this frame's strongest force magnitude.
            lastforce = data.fGreatestAppliedGravityForce;

            //gamepad chill!
            float maxvibforce = 1800;
            float minvibforce = 150;
            // Above 1800 the rumble is full; between 150 and 1800 it scales linearly, so 975 gives
            // 1 - 825/1650 = 0.5.
            if (data.fGreatestAppliedGravityForce > maxvibforce)
            {
                // A new rumble is set only when the current one has nearly decayed or is weaker
                // than the new strength.
                if (SensorXNAGamePad.LeftMotorVibrationDecay[(int)m_ePlayerIndex] <= .05f ||
                    SensorXNAGamePad.LeftMotorVibration[(int)m_ePlayerIndex] < 1)
                {
                    SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1, 1, .05f);
                }
            }
            else if (data.fGreatestAppliedGravityForce > minvibforce)
            {
                float vibforce = (maxvibforce - data.fGreatestAppliedGravityForce) / (maxvibforce - minvibforce);
                vibforce = 1f - vibforce;

                if (SensorXNAGamePad.LeftMotorVibrationDecay[(int)m_ePlayerIndex] <= .05f ||
                    SensorXNAGamePad.LeftMotorVibration[(int)m_ePlayerIndex] < vibforce)
                {
                    SensorXNAGamePad.SetVibration(m_ePlayerIndex, vibforce, vibforce, .05f);
                }
            }
        }
        #endregion

        #region Movement
        /// <summary>
        /// Caps acceleration and velocity at the base limit times throttle times Lerp(1, 2.75,
        /// boost); at full throttle and half boost the velocity cap is 360 * 1.875 = 675. Update
        /// calls it before steering and again after gravity.
        /// </summary>
        public void LimitSpeed()
        {
            if (mAcceleration.Length() > m_fMaxAcceleration * m_fThrottlePercentage * MathHelper.Lerp(1.0f, mc_fSpeedBoostAmount, m_fSpeedBoostPerc))
            {
                mAcceleration = UtilityFunctions.ScaleVectorToLength(mAcceleration, m_fMaxAcceleration * m_fThrottlePercentage * MathHelper.Lerp(1.0f, mc_fSpeedBoostAmount, m_fSpeedBoostPerc));
            }

            if (mVelocity.Length() > m_fMaxVelocity * m_fThrottlePercentage * MathHelper.Lerp(1.0f, mc_fSpeedBoostAmount, m_fSpeedBoostPerc))
            {
                mVelocity = UtilityFunctions.ScaleVectorToLength(mVelocity, m_fMaxVelocity * m_fThrottlePercentage * MathHelper.Lerp(1.0f, mc_fSpeedBoostAmount, m_fSpeedBoostPerc));
            }
        }
        #endregion

        /// <summary>
        /// Draws 8 rotated, enlarged copies of a theme shape and then the main sprite, skipping
        /// players that are dead or still spawning; every copy pivots on origin (64, 64) at the
        /// player's screen location.
        /// </summary>
        public override void Draw()
        {
            if (!bIsAlive)
            {
                return;
            }
            else if (m_fSpawnTimer > 0.0f)
            {
                return;
            }

            Vector2 screenLocation = base.NonScaledScreenLocation;
            Color color = 
                UtilityFunctions.ApplyOpacityToColor(new Color(mColor.Value), mAlpha);
            // With the constructor's ObjectScale of 0.065, clone scales run from 0.26 to about
            // 0.41.
            for (int i = 0; i < mc_nNumClones; i++)
            {
                GameCore.mSpriteBatch.Draw(
                    WidgetResources.GeometryThemeShapes[5],
                    screenLocation,
                    base.SpriteSourceRectangle,
                    color,
                    m_afCloneRotation[i],
                    new Vector2(64, 64),
                    ObjectScale * m_afCloneScaleOffset[i],
                    base.SpriteEffects,
                    0);
            }

            // The base sprite is drawn after the clones, so it sits on top of them.
            base.Draw();
        }

        /// <summary>
        /// Per-frame order: trigger input (blasts and boost), gravity source reshaping, stick and
        /// keyboard steering, throttle easing, LimitSpeed, ApproachTargetPoint, ApplyGravity and
        /// LimitSpeed again. base.Update then moves the object, after which the position is clamped
        /// and the gravity source follows it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // A dead player still updates its focus frame and nothing else.
            if (!bIsAlive)
            {
                m_oFocusFrame.Update(gameTime);
                return;
            }

            // During the spawn delay nothing else runs, including the timers below.
            if (m_fSpawnTimer > 0.0f)
            {
                m_fSpawnTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                return;
            }

            m_fTimeSinceLastChargeExplode += (float)gameTime.ElapsedGameTime.TotalSeconds;
            m_fTimeSinceHitByGravityWell += (float)gameTime.ElapsedGameTime.TotalSeconds;

            #region Trigger Input
            // All trigger handling is skipped when m_bUpdateInput is false; the trigger threshold
            // passed throughout is mc_fSpawnTime, 0.25.
            if (m_bUpdateInput)
            {
                // Instant mode: one trigger press past 0.25 fires a full-strength blast if more
                // than 3 tokens remain, spending exactly 3; otherwise it only rumbles.
                if (m_bInstantMassExplosion)
                {
                    //handle player shockwave controls
                    if (SensorXNAGamePad.WasLeftTriggerValueJustBroughtOver(m_ePlayerIndex, mc_fSpawnTime))
                    {
                        if (m_nNumTokens > 3)
                        {
                            // Charge is set to 1 so the Lerps below pick the full size 245 and
                            // force -153.75, then reset to 0 before this frame's
                            // UpdateGravityWellProperties.
                            m_fExplodeCharge = 1;
                            //how many particles
                            int num = 3;

                            //add particles above!
                            for (int x = 0; x < num; x++)
                            {
                                m_oMassExplosionPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
                            }

                            //spawn the actual shockwaves
                            GravityShockwave shock = GravityGame.ms_oFreeShockwaves.Dequeue();
                            // The shockwave is taken from the free pool and added to the active
                            // list; the tag set just after marks this player as owner, which
                            // ApplyGravity uses to leave out sources tagged with this.
                            shock.Set(
                                UtilityFunctions.Vec3ToVec2(mPosition), 1,
                                400, -100, 196 * MathHelper.Lerp(mc_fExplodeMinSizeMult, mc_fExplodeMaxSizeMult, m_fExplodeCharge),
                                mc_fTargetTimeout, -75f * MathHelper.Lerp(mc_fExplodeMinForceMult, mc_fExplodeMaxForceMult, m_fExplodeCharge),
                                4, Globals.GravCat_GravityWellExplosion);
                            GravityGame.ms_oActiveShockwaves.Add(shock);

                            //set the tag!
                            GravityGame.ms_oActiveShockwaves[GravityGame.ms_oActiveShockwaves.Count - 1].GravitySource.Tag = this;

                            //add particle effect for above shockwave!
                            GravityGame.ms_oGravityWellExpPS2.MinColor = new Color(mColor.Value);
                            GravityGame.ms_oGravityWellExpPS2.MaxColor = GravityGame.ms_oGravityWellExpPS2.MinColor;
                            GravityGame.ms_oGravityWellExpPS2.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));

                            //remove the tokens!
                            RemoveTokens(num, false);

                            //shake the controller!
                            SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, 1f);

                            //save variables and stuff
                            m_fLastChargeExplodeAmount = 1;
                            // Together with the amount of 1 set just above, this timer lets
                            // HitByGravityWell credit the helping-hand accomplishment for the next
                            // 2 seconds.
                            m_fTimeSinceLastChargeExplode = 0;
                            m_fExplodeCharge = 0;

                            Sounds.PlayCue("MassBlast");
                        }
                        else
                        {
                            SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, mc_fSpawnTime);
                        }
                    }
                }
                else //charged?
                {
                    // Charged mode: releasing the trigger below 0.25 with some charge fires the
                    // blast; otherwise holding the trigger builds charge.
                    if (m_fExplodeCharge > 0 &&
                        SensorXNAGamePad.WasLeftTriggerValueJustBroughtUnder(m_ePlayerIndex, mc_fSpawnTime))
                    {
                        //BLAMMO

                        if (m_nNumTokens > 1)
                        {
                            //how many to remove?
                            int fewer = (int)Math.Round(MathHelper.Lerp(mc_nExplodeMinTokens, mc_nExplodeMaxTokens, m_fExplodeCharge));
                            // The spend is capped at tokens - 1, so a charged blast never empties
                            // the player; charge 0.5 gives Math.Round(5.5) = 6, which becomes 3
                            // for a player holding 4 tokens.
                            if (fewer >= m_nNumTokens)
                            {
                                fewer = m_nNumTokens - 1;
                            }

                            //add particles above!
                            for (int x = 0; x < fewer; x++)
                            {
                                m_oMassExplosionPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
                            }

                            //spawn the actual shockwaves
                            GravityShockwave shock = GravityGame.ms_oFreeShockwaves.Dequeue();
                            shock.Set(
                                UtilityFunctions.Vec3ToVec2(mPosition), 1,
                                400, -100, 196 * MathHelper.Lerp(mc_fExplodeMinSizeMult, mc_fExplodeMaxSizeMult, m_fExplodeCharge),
                                mc_fTargetTimeout, -75f * MathHelper.Lerp(mc_fExplodeMinForceMult, mc_fExplodeMaxForceMult, m_fExplodeCharge),
                                4, Globals.GravCat_GravityWellExplosion);
                            GravityGame.ms_oActiveShockwaves.Add(shock);

                            //set the tag!
                            GravityGame.ms_oActiveShockwaves[GravityGame.ms_oActiveShockwaves.Count - 1].GravitySource.Tag = this;

                            //remove the tokens!
                            RemoveTokens(fewer, false);

                            //shake the controller!
                            SensorXNAGamePad.SetVibration(m_ePlayerIndex, .5f + m_fExplodeCharge * 0.5f, .5f + m_fExplodeCharge * 0.5f, 1f);

                            //save variables and stuff
                            m_fLastChargeExplodeAmount = m_fExplodeCharge;
                            // The stored amount is below 1 unless the charge was full, so only
                            // full charges pass the helping-hand check in HitByGravityWell.
                            m_fTimeSinceLastChargeExplode = 0;
                            m_fExplodeCharge = 0;

                            // The charge loop is stopped here so the next charge can start a fresh
                            // cue.
                            if (m_oMassChargeLoop != null)
                            {
                                m_oMassChargeLoop.Stop(AudioStopOptions.AsAuthored);
                                m_oMassChargeLoop = null;
                            }

                            Sounds.PlayCue("MassBlast");
                        }
                        else 
                        {
                            SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, mc_fSpawnTime);
                        }
                    }
                    else
                    {
                        //if pulling trigger, and not being "interupted"...do so!
                        if (m_nNumTokens > 1)
                        {
                            // Holding the trigger past 0.25 grows the charge; the loop cue starts
                            // only on the first charging frame, while the charge is still 0.
                            if (SensorXNAGamePad.GetCurrentGamePadState(m_ePlayerIndex).Triggers.Left > mc_fSpawnTime)
                            {
                                //LOLMAW
                                if (m_oMassChargeLoop == null && m_fExplodeCharge == 0)
                                {
                                    m_oMassChargeLoop = Sounds.GetAndPlayCue("MassCharge");
                                }

                                //get percentageee
                                float maxcharge = 1.0f;
                                // With 10 or fewer tokens the charge cap is (tokens - 1) / 10; 6
                                // tokens allow 0.5, whose spend rounds to 6 and is then capped at
                                // 5.
                                if (m_nNumTokens <= mc_nExplodeMaxTokens)
                                {
                                    maxcharge = (m_nNumTokens - 1) / (float)mc_nExplodeMaxTokens;
                                }

                                m_fExplodeCharge += mc_fExplodeChargeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (m_fExplodeCharge > maxcharge)
                                {
                                    m_fExplodeCharge = maxcharge;
                                }

                                // Rumble strength follows the charge and is refreshed every frame
                                // with a 0.1 s duration.
                                SensorXNAGamePad.SetVibration(m_ePlayerIndex, m_fExplodeCharge, m_fExplodeCharge, 0.1f);
                            }
                            else if (SensorXNAGamePad.WasLeftTriggerValueJustBroughtOver(m_ePlayerIndex, mc_fSpawnTime))
                            {
                                //BZZZZ
                                SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, mc_fSpawnTime);
                            }
                        }
                        else if (SensorXNAGamePad.WasLeftTriggerValueJustBroughtOver(m_ePlayerIndex, mc_fSpawnTime))
                        {
                            //BZZZZ
                            SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, mc_fSpawnTime);
                        }
                    }
                }
            }
            #endregion

            // Runs after input, so a blast that zeroed the charge this frame restores the resting
            // gravity values at once.
            UpdateGravityWellProperties();

            //speed boost
            if (m_bUpdateInput && SensorXNAGamePad.WasRightTriggerValueJustBroughtOver(m_ePlayerIndex, mc_fSpawnTime))
            {
                // A boost costs one token and needs more than one, so it never removes the last
                // token.
                if (m_nNumTokens > 1)
                {
                    // Adding 1 and clamping always leaves the boost at full, which refreshes an
                    // active boost instead of stacking it.
                    m_fSpeedBoostPerc += 1f;
                    if (m_fSpeedBoostPerc > 1)
                    {
                        m_fSpeedBoostPerc = 1;
                    }

                    RemoveTokens(1, false);

                    SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, mc_fSpawnTime);

                    // Particles spray opposite the direction of travel, within plus or minus 0.1
                    // radians.
                    float fForward = UtilityFunctions.GetAngleOfVector(Vector2.Normalize(UtilityFunctions.Vec3ToVec2(mVelocity))) - MathHelper.Pi;
                    
                    m_oSpeedBoostPS.AngularSpread = new FloatRange(fForward - .1f, fForward + .1f);
                    m_oSpeedBoostPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
                    
                    Sounds.PlayCue("SpeedBoost");
                }
                else
                {
                    //BZZZZ
                    SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1.0f, 1.0f, 0.1f);
                }
            }

            #region Control Stuff
            // Thumbsticks
            Vector2 stickVector = SensorXNAGamePad.CurrentState[(int)m_ePlayerIndex].ThumbSticks.Left;
            // The left stick drives movement; the right stick is used only when the left is
            // exactly centred.
            if (stickVector == Vector2.Zero)
            {
                stickVector = SensorXNAGamePad.CurrentState[(int)m_ePlayerIndex].ThumbSticks.Right;
            }

            // Disabling input zeroes only the sticks; the keyboard keys below are still added.
            if (!m_bUpdateInput)
            {
                stickVector = Vector2.Zero;
            }

            #region Keyboard Player Input
            // Each player index has its own four keys, each adding plus or minus 1 on one axis, so
            // a diagonal has length about 1.41.
            switch (m_ePlayerIndex)
            {
                case PlayerIndex.One:
                    stickVector.X -= SensorXNAKeyboard.IsKeyDown(Keys.Left) ? 1 : 0;
                    stickVector.X += SensorXNAKeyboard.IsKeyDown(Keys.Right) ? 1 : 0;
                    stickVector.Y += SensorXNAKeyboard.IsKeyDown(Keys.Up) ? 1 : 0;
                    stickVector.Y -= SensorXNAKeyboard.IsKeyDown(Keys.Down) ? 1 : 0;
                    break;
                case PlayerIndex.Two:
                    stickVector.X -= SensorXNAKeyboard.IsKeyDown(Keys.A) ? 1 : 0;
                    stickVector.X += SensorXNAKeyboard.IsKeyDown(Keys.D) ? 1 : 0;
                    stickVector.Y += SensorXNAKeyboard.IsKeyDown(Keys.W) ? 1 : 0;
                    stickVector.Y -= SensorXNAKeyboard.IsKeyDown(Keys.S) ? 1 : 0;
                    break;
                case PlayerIndex.Three:
                    stickVector.X -= SensorXNAKeyboard.IsKeyDown(Keys.NumPad4) ? 1 : 0;
                    stickVector.X += SensorXNAKeyboard.IsKeyDown(Keys.NumPad6) ? 1 : 0;
                    stickVector.Y += SensorXNAKeyboard.IsKeyDown(Keys.NumPad8) ? 1 : 0;
                    stickVector.Y -= SensorXNAKeyboard.IsKeyDown(Keys.NumPad2) ? 1 : 0;
                    break;
                case PlayerIndex.Four:
                    stickVector.X -= SensorXNAKeyboard.IsKeyDown(Keys.J) ? 1 : 0;
                    stickVector.X += SensorXNAKeyboard.IsKeyDown(Keys.L) ? 1 : 0;
                    stickVector.Y += SensorXNAKeyboard.IsKeyDown(Keys.I) ? 1 : 0;
                    stickVector.Y -= SensorXNAKeyboard.IsKeyDown(Keys.K) ? 1 : 0;
                    break;
            }
            #endregion

            {
                float pulsMod = stickVector.Length();
                // Dead zone of 0.25: above it thrust is the stick length times 560 (a keyboard
                // diagonal gives about 792), and the target is set 100 units along the stick
                // direction.
                if (pulsMod > 0.25f)
                {
                    m_fThrust = pulsMod * mc_fMaxThrust;

                    float angle = UtilityFunctions.GetAngleOfVector(stickVector);

                    Vector2 newVector = UtilityFunctions.GetVectorOfAngle(angle);
                    SetTarget(mPosition + UtilityFunctions.Vec2ToVec3(newVector * 100.0f));

                    // A boost adds up to 2.75 times the stick thrust again, scaled by the
                    // remaining boost fraction.
                    if (m_fSpeedBoostPerc > 0)
                    {
                        m_fThrust += pulsMod * mc_fMaxThrust * mc_fSpeedBoostAmount * m_fSpeedBoostPerc;
                    }
                }
                else
                {
                    // Without input, thrust is 0, which makes ApproachTargetPoint decay the
                    // velocity, and the target is placed straight ahead so the heading holds.
                    m_fThrust = 0;

                    //set the target to the same as the last delta vector...
                    Vector2 vectorDelta = UtilityFunctions.GetVectorOfAngle(m_fForwardAngle);

                    SetTarget(mPosition + UtilityFunctions.Vec2ToVec3(vectorDelta * 100.0f));
                }
            }
            #endregion
            #region
            //apply speed boost time
            if (m_fSpeedBoostPerc > 0)
            {
                // Boost time accumulates while the boost drains at 0.75 per second.
                m_fBoostTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                m_fSpeedBoostPerc -= mc_fSpeedBoostSlowdownSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                m_fBoostTimer = 0;
            }

            //update the throttle percent
            //Approach throttle target at fixed rate
            
            if (m_fThrottlePercentage < m_fTargetThrottle)
            {
                // The throttle eases toward its target at 0.25 per second and is clamped so it
                // never overshoots; going from 0.75 to 1 takes one second.
                m_fThrottlePercentage += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.25f;
            if (m_fThrottlePercentage > m_fTargetThrottle)
                m_fThrottlePercentage = m_fTargetThrottle;
            }
            else if (m_fThrottlePercentage > m_fTargetThrottle)
            {
                m_fThrottlePercentage -= (float)gameTime.ElapsedGameTime.TotalSeconds * 0.25f;
            
            if (m_fThrottlePercentage < m_fTargetThrottle)
                m_fThrottlePercentage = m_fTargetThrottle;
            }
            #endregion

            //make sure cant go too fast
            LimitSpeed();

            //compute the velocity based on the target location!
            ApproachTargetPoint(gameTime);

            //apply gravity from other game objects, then apply a generic square world gravity! 
            ApplyGravity(gameTime);

            //prob a few times per in order to make sure...
            LimitSpeed();

            // SetTarget runs on every path above and resets this timer, so here it holds roughly
            // one frame's elapsed time.
            m_fTimeApproachingTarget += (float)gameTime.ElapsedGameTime.TotalSeconds;

            //update movement delta
            Vector3 tempPos = mPosition;

            // base.Update moves the object by its velocity; the movement delta is measured across
            // this call, before clamping.
            base.Update(gameTime);

            m_oMovementDelta = mPosition - tempPos;

            // Position is clamped to the world rectangle one axis at a time; velocity is not
            // changed by the clamp.
            if (mPosition.X < Globals.WorldMin.X)
            {
                mPosition.X = Globals.WorldMin.X;
            }
            else if (mPosition.X > Globals.WorldMax.X)
            {
                mPosition.X = Globals.WorldMax.X;
            }

            if (mPosition.Y < Globals.WorldMin.Y)
            {
                mPosition.Y = Globals.WorldMin.Y;
            }
            else if (mPosition.Y > Globals.WorldMax.Y)
            {
                mPosition.Y = Globals.WorldMax.Y;
            }

            //update the gravity source!
            m_oMainGravitySource.Position = UtilityFunctions.Vec3ToVec2(mPosition);

            //update the player focus frame
            m_oFocusFrame.Update(gameTime);

            // A player whose token count is 0 or below is destroyed, with effects, at the end of
            // its own update.
            if (m_nNumTokens <= 0)
            {
                Destroy(true);
            }

            // Clone spin continues each active frame at each clone's own random rate.
            for (int i = 0; i < mc_nNumClones; i++)
            {
                m_afCloneRotation[i] += m_afCloneRotationSpeed[i] * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        /// <summary>
        /// Every new target resets the approach timer.
        /// </summary>
        public void SetTarget(Vector3 target)
        {
            m_oTargetPosition = target;
            m_fTimeApproachingTarget = 0;
        }

        /// <summary>
        /// True within 25 units of the target (compared squared, against 625) or after more than
        /// 2.5 s spent approaching the same target.
        /// </summary>
        public bool IsAtTargetPoint()
        {
            return ((mPosition - m_oTargetPosition).LengthSquared() < mc_fTargetThreshold || m_fTimeApproachingTarget > mc_fTargetTimeout);
        }

        /// <summary>
        /// Marks the player dead, removes it from the collision grid and the gravity source list,
        /// optionally plays death effects, and stops both loops; Spawn adds the source again.
        /// </summary>
        public void Destroy(bool spawnEffects)
        {
            //dequeue this guy
            bIsAlive = false;

            //PLAYER DESTRUCTION ZONE
            Globals.WorldSpaceCollisionGrid.RemoveObject(this);

            GravitySource.Sources.Remove(m_oMainGravitySource);

            if (spawnEffects)
            {
                SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1, 1, 1);

                m_oExplodePS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));

                Sounds.PlayCue("PlayerDeath");
            }

            if (m_oAffectedByGravityWellLoop != null)
            {
                m_oAffectedByGravityWellLoop.Stop(AudioStopOptions.AsAuthored);
                m_oAffectedByGravityWellLoop = null;
            }

            if (m_oMassChargeLoop != null)
            {
                m_oMassChargeLoop.Stop(AudioStopOptions.AsAuthored);
                m_oMassChargeLoop = null;
            }
        }

        /// <summary>
        /// Restarts the 0.25 s spawn delay and adds the gravity source to the list; it also assigns
        /// a random color, which the constructor then replaces with the player color.
        /// </summary>
        public void Spawn()
        {
            //add to queue
            bIsAlive = true;

            m_fSpawnTimer = mc_fSpawnTime;

            GravitySource.Sources.Add(m_oMainGravitySource);
            mColor = LorlaRix.GUI.ColorSelector.GetRandomColor().ToVector3();
        }

        #region Token related functions
        /// <summary>
        /// Each of count passes destroys the last active token tagged with this player, searching
        /// from the end, and decrements the count; a pass that finds none removes nothing. The text
        /// shows the requested count, or PWNED! when no tokens remain.
        /// </summary>
        public void RemoveTokens(int count, bool displayText)
        {
            for (int x = 0; x < count; x++)
            {
                for (int i = GravityGame.ms_oActivePlayerTokens.Count - 1; i >= 0; i--)
                {
                    if (GravityGame.ms_oActivePlayerTokens[i].mTag == this)
                    {
                        GravityGame.ms_oActivePlayerTokens[i].Destroy();

                        m_nNumTokens--;

                        break;
                    }
                }
            }

            if (displayText)
            {
                if (m_nNumTokens > 0)
                {
                    GravityGame.ms_oScoreTextManager.AddText(
                        base.ScaledScreenLocation,
                        "-" + count + " Mass",
                        new Color(mColor.Value));
                }
                else
                {
                    GravityGame.ms_oScoreTextManager.AddText(
                        base.ScaledScreenLocation,
                        "PWNED!",
                        new Color(mColor.Value),
                        0.8f, 25, 3.1f, mc_fSpawnTime, mc_fSpawnTime, false);
                }
            }
        }
        
        /// <summary>
        /// A gravity-well hit stops the player, removes a third of its tokens but at least 5 (30
        /// tokens lose 10, 12 lose 5), sets the well's size to 0 and resets the multiplier. It may
        /// credit the player who pushed this one, and it fades the focus frame out when nothing
        /// remains.
        /// </summary>
        public void HitByGravityWell(GravityWell gravityWell)
        {
            SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1, 1, 2);

            //remove all velocity and then remove some masses
            mVelocity = mAcceleration = Vector3.Zero;

            //remove 1/3 of your points!
            int numPts = m_nNumTokens / 3;
            // The minimum of 5 can exceed the tokens held; RemoveTokens then removes only the
            // tokens it finds, and Update destroys the player once the count reaches 0.
            if (numPts < 5)
            {
                numPts = 5;
            }
            RemoveTokens(numPts, true);

            //add particle systems for X removed of particles
            for (int i = 0; i < numPts; i++)
            {
                m_oHitGravityWellPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
            }

            gravityWell.m_fSize = 0f;

            //reset the multiplier
            m_nCurrentMultiplier = 1;
            m_nCurrentMultiplierRequisiteCount = 0;

            //worthless but whatever
            if (m_fHelpingHandTimer > 0 &&
                m_oHelpingHandPlayer != null &&
                m_oHelpingHandPlayer.m_fLastChargeExplodeAmount == 1 &&
                m_oHelpingHandPlayer.m_fTimeSinceLastChargeExplode <= 2.0f)
            {
                //show it to the world!
                Accomplishments.UpdateSpecificAccomplishment(m_oHelpingHandPlayer, AccomplishmentID.HelpingHand);

                // Credit needs an active 6 s push window and a pusher whose last blast had an
                // amount of 1 within 2 s; emptying this player pays the pusher 8000, otherwise
                // 3000, without the multiplier.
                if (m_nNumTokens <= 0)
                {
                    //another for your head aplode!
                    Accomplishments.UpdateSpecificAccomplishment(m_oHelpingHandPlayer, AccomplishmentID.YourHeadASplode);

                    m_oHelpingHandPlayer.AddScore(2000 * 4, false, true, ScaledScreenLocation + new Vector2(0, 30));
                }
                else
                {
                    m_oHelpingHandPlayer.AddScore(3000, false, true, ScaledScreenLocation + new Vector2(0, 30));
                }
            }

            Sounds.PlayCue("HitByGravityWell");

            // Restarts the 0.25 s window in which ApplyGravity damps gravity for this player.
            m_fTimeSinceHitByGravityWell = 0;

            // An emptied player fades its focus frame out; otherwise the frame fades in unless it
            // is forced on.
            if (m_nNumTokens <= 0)
            {
                if (m_oFocusFrame.IsVisible)
                {
                    m_oFocusFrame.m_bForceOn = false;
                    m_oFocusFrame.FadeOut();
                }
            }
            else if (!m_oFocusFrame.m_bForceOn)
            {
                m_oFocusFrame.FadeIn();
            }
        }

        /// <summary>
        /// A comet hit stops the player, removes a fixed 3 tokens with text and resets the
        /// multiplier; unlike a gravity-well hit it does not restart the gravity damping window.
        /// </summary>
        public void HitByComet()
        {
            SensorXNAGamePad.SetVibration(m_ePlayerIndex, 1, 1, 2);

            //remove all velocity and then remove some masses
            mVelocity = mAcceleration = Vector3.Zero;

            //remove 3 of your points!
            int numPts = 3;
            RemoveTokens(numPts, true);

            //add particle systems for X removed of particles
            for (int i = 0; i < numPts; i++)
            {
                m_oHitGravityWellPS.AddParticles(UtilityFunctions.Vec3ToVec2(mPosition));
            }

            //reset the multiplier
            m_nCurrentMultiplier = 1;
            m_nCurrentMultiplierRequisiteCount = 0;

            Sounds.PlayCue("HitByComet");
        }

        /// <summary>
        /// Advances the multiplier once the pickup count reaches the manager's requisite for the
        /// current multiplier, then adds a score that depends on the token's size.
        /// </summary>
        public void TokenPickedUp(GameToken gameToken)
        {
            m_nCurrentMultiplierRequisiteCount++;

            //if the requisite amount to get the mult has been found
            if (m_nCurrentMultiplierRequisiteCount >= GravityGame.ms_oGravityWellManager.GetMultiplierRequisite(m_nCurrentMultiplier))
            {
                //reset methinks
                m_nCurrentMultiplierRequisiteCount = 0;

                m_nCurrentMultiplier++;

                GravityGame.ms_oScoreTextManager.AddText(
                    gameToken.ScaledScreenLocation + new Vector2(0, 30),
                    m_nCurrentMultiplier + "x Multiplier", new Color(mColor.Value));

                Sounds.PlayCue("Multiplier");
            }
            else
            {
                Sounds.PlayCue("Pickup"); //XAudio prob wont be to good working with too many tiny sound effects running on intervals...
            }

            //there has to be a bettway to do the below in a nicer fashoin...
            int score = 5;
            // Base value by token size: 1 gives 3, 2 gives 6, 3 gives 12, anything else 5. It is
            // multiplied by this player's token count, so size 2 with 40 tokens gives 240, which
            // becomes 720 under a multiplier of 3 and 1440 with end-game doubling.
            switch (gameToken.m_nNumTokens)
            {
                case 1:
                    score = 3;
                    break;
                case 2:
                    score = 6;
                    break;
                case 3:
                    score = 12;
                    break;                
            }

            AddScore(score * m_nNumTokens, true, true, gameToken.ScaledScreenLocation);
        }

        /// <summary>
        /// Does nothing before the game has started; the multiplier and end-game doubling apply
        /// only when bApplyMultiplier is set, and helping-hand bonuses pass false.
        /// </summary>
        public void AddScore(int nBaseScore, bool bApplyMultiplier, bool displayText, Vector2 textLocation)
        {
            if (!Globals.GameStarted)
            {
                return;
            }

            int add = nBaseScore;
            if (bApplyMultiplier)
            {
                add *= m_nCurrentMultiplier;
                if (GravityGame.ms_bEndGameCountDownStarted)
                {
                    add *= 2;
                }
            }

            m_nCurrentScore += add;

            if (displayText)
            {
                GravityGame.ms_oScoreTextManager.AddText(textLocation, add.ToString(), new Color(mColor.Value));
            }
        }
        #endregion

        /// <summary>
        /// Scratch list shared by all instances, cleared and refilled at the start of each
        /// ApplyGravity call; its contents mean something only during that call.
        /// </summary>
        private static List<GravitySource> ms_oGravitySources =
            new List<GravitySource>(25);

    }
}
