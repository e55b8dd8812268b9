/*
 * Models a shot that falls under gravity. The constructor gives it a constant downward
 * acceleration. Update turns it to face its velocity and destroys it once its lifetime runs out.
 * ActivateProjectile and DestroyProjectile add it to and remove it from the static collision grid
 * that all projectiles share. CollideWithObject compares bounding spheres in 2D, and a hit on a
 * Damageable goes through HitDamageableObject, which destroys the projectile and then applies
 * damage on behalf of the owning object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;

namespace Gravity
{
    /// <summary>
    /// Generic projectile to used as base for other projectiles
    /// 
    /// These are "shot" by Players as main form of defense
    /// </summary>
    public class Projectile : GameObject
    {
        /// <summary>
        /// Lifetime in seconds. Update destroys the projectile on the first frame where fTimeAlive
        /// goes past this, so a shot activated at 0 is gone just after 6 seconds.
        /// </summary>
        public const float mc_fLifeTime = 6f;

        public const float mc_fGravity = -150f;

        public const float DefaultDamage = 5f;

        /// <summary>
        /// All projectiles share the grid and the burst particle system below. Every use checks
        /// them for null and skips that step when they are unset.
        /// </summary>
        public static CollisionGrid2D ms_oCollisionGrid;
        public static ParticleSystem ms_oDestroyedSystem;
        public virtual float DefaultMuzzleVelocity { get { return 400f; } }
        public const string DefaultTexture = "Textures/projectile";

        public GameObject mOwningObject;

        public bool bUpdateRotation = true;

        public float fTimeAlive;
        public float mDamage = DefaultDamage;

        public Projectile()
        {
            // The negative Y acceleration pulls every projectile downward as it updates.
            mAcceleration.Y = mc_fGravity;
        }

        public virtual void LoadContent()
        {
            SpriteTexture = GameCore.mContent.Load<Texture2D>(DefaultTexture); 
            ObjectScale = 1f;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (bUpdateRotation == true)
            {
                float fAngle = UtilityFunctions.GetAngleOfVector(UtilityFunctions.Vector3ToVector2(mVelocity));

                // The velocity's angle is negated into the Y rotation, so the sprite turns along
                // its arc.
                mRotation.Y = -fAngle;
            }

            fTimeAlive += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (fTimeAlive > mc_fLifeTime)
                DestroyProjectile();
        }

        public override void Draw()
        {
            if (IsInViewFrustum == false || bIsAlive == false)
                return;

            base.Draw();
        }

        public virtual void DestroyProjectile()
        {
            bIsAlive = false;
            if (ms_oCollisionGrid != null)
                ms_oCollisionGrid.RemoveObject(this);

            if (ms_oDestroyedSystem != null)
            {
                // The shared system's scale is swapped for a range sized to this projectile and
                // restored after emitting. For example, a range of 2..4 with ObjectScale 1 becomes
                // 1..3. The colours are not restored, so the next burst sets its own.
                FloatRange oScale = ms_oDestroyedSystem.Scale;
                ms_oDestroyedSystem.MaxColor = new Color(mColor.Value);
                ms_oDestroyedSystem.MinColor = UtilityFunctions.ApplyMultiplierToColor(ms_oDestroyedSystem.MaxColor, 0.75f, false);
                ms_oDestroyedSystem.Scale = new FloatRange(
                    ObjectScale * oScale.Min * 0.50f,
                    ObjectScale * oScale.Max * 0.75f);
                ms_oDestroyedSystem.AddParticles(ScaledScreenLocation);
                ms_oDestroyedSystem.Scale = oScale;
            }
        }

        public virtual void ActivateProjectile(float damage)
        {
            bIsAlive = true;
            mDamage = damage;

            if (ms_oCollisionGrid != null)
                ms_oCollisionGrid.AddObject(this);

            // Resetting the timer lets a destroyed projectile be activated again with a full
            // lifetime.
            fTimeAlive = 0;
        }

        public virtual void ActivateProjectile()
        {
            ActivateProjectile(DefaultDamage);
        }

        public virtual bool CollideWithObject(GameObject oObject)
        {
            return CollideWithObject(oObject, 1f);
        }

        public virtual bool CollideWithObject(GameObject oObject, float collisionRadiusPercentage)
        {
            if ((oObject is Damageable && (oObject as Damageable).bIsCollideable == false)
                || oObject == null || oObject.IsInViewFrustum == false)
                return false;

            BoundingSphere oOtherSphere = oObject.ObjectBoundingSphere;

            BoundingSphere oMySphere = ObjectBoundingSphere;
            // Only this local copy of the sphere is scaled. A percentage of 0.5 halves the hit
            // radius and leaves the other object's radius unchanged.
            oMySphere.Radius *= collisionRadiusPercentage;

            Globals.mNumCollisionChecks++;

            switch (UtilityFunctions.SphereCollsionTest2d(oOtherSphere, oMySphere))
            {
                case ContainmentType.Contains:
                case ContainmentType.Intersects:
                    // A hit on a non-damageable object still returns true, but the projectile
                    // stays alive.
                    if (oObject is Damageable)
                        HitDamageableObject(oObject as Damageable);
                    return true;
            }
            return false;
        }

        public virtual float HitDamageableObject(Damageable damageableObject)
        {
            // The projectile is destroyed before damage is applied, and the return value is
            // whatever TakeDamage reports.
            DestroyProjectile();
            return damageableObject.TakeDamage(mDamage, mOwningObject);
        }
    }
}
