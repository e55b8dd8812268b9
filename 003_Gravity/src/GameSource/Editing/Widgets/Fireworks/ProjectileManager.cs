/*
 * A fixed pool of 500 projectiles. Init must run before LoadContent, which calls into every array
 * entry. AddProjectile takes one from the inactive queue and puts it at the front of the active
 * list; Update first adds anything queued for activation, updates each active projectile, and
 * collects dead or out-of-view ones. Removal and return to the pool happen only after enumeration,
 * because a LinkedList enumerator cannot continue once the list changes. PrepareForNewGame returns
 * every active projectile to the pool the same deferred way.
 */
using System.Collections.Generic;
using LorlaRix;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity
{
	public static class ProjectileManager
	{
		private const int mNumBaseProjectiles = 500;

		private static Projectile[] mBaseProjectiles = new Projectile[mNumBaseProjectiles];
		private static Queue<Projectile> mInactiveBaseProjectiles = new Queue<Projectile>();

		public static void Init()
		{
			for (int i = 0; i < mBaseProjectiles.Length; i++)
			{
				mBaseProjectiles[i] = new Projectile();
				mBaseProjectiles[i].bIsAlive = false;
				mInactiveBaseProjectiles.Enqueue(mBaseProjectiles[i]);
			}
		}

		private static Queue<Projectile> mProjectilesToKill = new Queue<Projectile>();

		public static LinkedList<Projectile> mActiveProjectiles = new LinkedList<Projectile>();
		/// <summary>
		/// Entries queued here join the active list at the start of the next Update; this code does
		/// not take them from the pool.
		/// </summary>
		public static Queue<Projectile> mProjectilesToActivate = new Queue<Projectile>();

		public static void PrepareForNewGame()
		{
			// Collected first because removing inside the foreach would break the enumeration.
			foreach (Projectile p in mActiveProjectiles)
			{
				mProjectilesToKill.Enqueue(p);
			}

			while (mProjectilesToKill.Count > 0)
			{
				Projectile p = mProjectilesToKill.Dequeue();

				p.bIsAlive = false;
				mActiveProjectiles.Remove(p);
				mInactiveBaseProjectiles.Enqueue(p);
			}
		}

		public static void LoadContent()
		{
			for (int i = 0; i < mBaseProjectiles.Length; i++)
			{
				mBaseProjectiles[i].LoadContent();
			}
		}

		public static Projectile AddProjectile(GameObject owningObject)
		{
			Projectile p = null;

			if (mInactiveBaseProjectiles.Count > 0)
			{
				p = mInactiveBaseProjectiles.Dequeue();
			}
			else
			{
				// Returns null once all 500 are in use, so callers must check the result.
				return null;
			}

			p.mOwningObject = owningObject;

			p.ActivateProjectile();

			mActiveProjectiles.AddFirst(p);

			return p;
		}

		public static void Update(GameTime gameTime)
		{
			try
			{
				while (mProjectilesToActivate.Count > 0)
				{
					mActiveProjectiles.AddFirst(mProjectilesToActivate.Dequeue());
				}

				LinkedList<Projectile>.Enumerator it = mActiveProjectiles.GetEnumerator();
				while (it.MoveNext())
				{
					Projectile p = it.Current;
					p.Update(gameTime);

					// Off-screen projectiles are recycled as well as dead ones.
					if ((!p.bIsAlive) || (!p.IsInViewFrustum))
					{
						mProjectilesToKill.Enqueue(p);
					}
				}

				while (mProjectilesToKill.Count > 0)
				{
					Projectile p = mProjectilesToKill.Dequeue();

					p.bIsAlive = false;
					mActiveProjectiles.Remove(p);
					mInactiveBaseProjectiles.Enqueue(p);
				}
			}
			catch
			{
			}
		}

		public static void Draw()
		{
			try
			{
				LinkedList<Projectile>.Enumerator it = mActiveProjectiles.GetEnumerator();
				while (it.MoveNext())
				{
					it.Current.Draw();
				}
			}
			catch
			{
			}

		}

		public static void DrawCollision()
		{
			LinkedList<Projectile>.Enumerator it = mActiveProjectiles.GetEnumerator();
			while (it.MoveNext())
			{
				Color c = Color.White;
				// mColor can be empty; white is used then.
				if (it.Current.mColor != null)
				{
					c = new Color(it.Current.mColor.Value);
				}
				UtilityFunctions.Draw2dBoundingSphere(it.Current.ObjectBoundingSphere, 2.0f, c);
			}
		}
	}
}
