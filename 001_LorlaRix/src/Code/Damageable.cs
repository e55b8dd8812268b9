using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix
{
	/// <summary>
	/// A GameObject that can be hurt or have a shield
	/// It also contains an 'enum' for commonly seen damage states
	/// such as healthy, moderately damaged, critically
	/// damaged and dead
	/// </summary>
	public class Damageable : GameObject
	{
		public enum DAMAGESTATE
		{
			HEALTHY,
			DAMAGED,
			CRITICAL,
			DEAD
		}

		private float mHealth = 100.0f;
		public float Health
		{
			get
			{
				return mHealth;
			}

			set
			{
				mHealth = value;

				//make sure object health does not go over maximum
				if( mHealth > mMaxHealth )
					mHealth = mMaxHealth;
			}
		}

		/// <summary>
		/// used to decide if the object needs to have colission checks done on it
		/// </summary>
		public bool IsTargetable
		{
			get
			{
				return bIsAlive == true && bIsCollideable == true && bIsDamageable == true;
			}
		}

		/// <summary>
		/// checks if object is disabled
		/// </summary>
		public bool IsDisabled
		{
			get
			{
				return bIsDisabled;
			}
		}

		public float mMaxHealth = 100.0f;

		//regenerating speed in hp/second
		public float mRegenSpeed = 1.0f;

		//holds current health recovered in hp, native objects basically have
		//a reservoir of health recovery. turrets/ships will have this set at -1
		public float mRegenPool = 0.0f;
		public bool bInfiniteRegen = false;


		/// <summary>
		/// if an object is immortal then bIsDamageable will be false
		/// </summary>
		public bool bIsDamageable = true;
		public bool bIsCollideable = true;

		/// <summary>
		/// Shields are a health system
		/// On damage it hits the player's shield first then health
		/// </summary>
		public float mShields = 0f;
		public float mMaxShields = 0f;

		////////////////////////////////////////////////////////////////

		/// <summary>
		/// Contains last colliding object, to be used for the short term only
		/// </summary>
		public GameObject mLastDamagingObject = null;

		protected bool bIsDisabled = false;

		public override void Update( GameTime gameTime )
		{
			float fHealthRegenAmount = mRegenSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
			if( bInfiniteRegen == false )
			{
				// Regen is capped by what is left in the pool, so the pool drains to zero rather
				// than below it.
				if( fHealthRegenAmount > mRegenPool )
					fHealthRegenAmount = mRegenPool;
				mRegenPool -= fHealthRegenAmount;
			}
			// Going through the Health setter caps the result at mMaxHealth.
			Health += fHealthRegenAmount;

			base.Update( gameTime );
		}

		/// <summary>
		/// fires when collision is detected
		/// </summary>
		/// <param name="DamageAmount">amount of damage</param>
		/// <param name="damagingObject">damaging object</param>
		/// <returns>returns how much damage was taken</returns>
		public virtual float TakeDamage(float DamageAmount, GameObject damagingObject)
		{
			// Immortal objects also keep their previous mLastDamagingObject.
			if (bIsDamageable == false)
				return 0.0f;

			mLastDamagingObject = damagingObject;

			//deal damage to shields first, then to player health
			float fShieldDamage = 0.0f;
			if (mShields > 0.0f)
			{
				fShieldDamage = MathHelper.Min(mShields, DamageAmount);
				mShields -= fShieldDamage;
			}
			// Health loses only what the shields did not absorb; 30 damage against 10 shields
			// leaves shields at 0 and takes 20 from health.
			mHealth -= DamageAmount - fShieldDamage;

			// Nothing checks bIsAlive here, so Destroy runs again on every hit that leaves health
			// at or below zero.
			if (mHealth <= 0.0f)
			{
				Destroy();
			}

			// The full amount is returned, including the part absorbed by shields.
			return DamageAmount;
		}

		/// <summary>
		/// kills object
		/// </summary>
		public virtual void Destroy()
		{
			//not alive anymore
			bIsAlive = false;
		}

		public virtual void Disable()
		{
			bIsDisabled = true;
		}
	}
}
