//-----------------------------------------------------------------------------
// UtilityFunctions.cs
//
// Description:
// Useful functions.
//-----------------------------------------------------------------------------
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using LorlaRix.GUI;
using LorlaRix.Graphics;
#endregion

namespace LorlaRix
{
	/// <summary>
	/// Static helpers for object pools, angles, colors, collision and debug drawing. mRandomNumber
	/// backs GenerateVariance and the random-between helpers, while GetRandomObject uses
	/// GameCore.mRandom, so seeding one does not affect the other.
	/// </summary>
	public class UtilityFunctions
	{
		// A general purpose random number generator
		static Random mRandomNumber = new Random();

		/// <summary>
		/// Returns a dead object from the passed in object list.  This is handy for pooling.  Null if no dead object exists.
		/// </summary>
		public static GameObject GetDeadObject( List<GameObject> objectsList )
		{
			if ( null == objectsList )
			{
				return null;
			}

			// Returns the first dead entry by index. Null entries are skipped and never returned.
			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				if ( null != objectsList[ nObjectIndex ] && false == objectsList[ nObjectIndex ].bIsAlive )
				{
					return objectsList[ nObjectIndex ];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns a dead object from the passed in object list.  This is handy for pooling.  Null if no dead object exists.
		/// </summary>
		public static GameObject GetDeadObject( GameObject[] objectsArray )
		{
			if ( null == objectsArray )
			{
				return null;
			}

			for ( int nObjectIndex = 0; nObjectIndex < objectsArray.Length; ++nObjectIndex )
			{
				if ( null != objectsArray[ nObjectIndex ] && false == objectsArray[ nObjectIndex ].bIsAlive )
				{
					return objectsArray[ nObjectIndex ];
				}
			}

			return null;
		}

		/// <summary>
		/// Get the total number of objects that are bIsAlive set to true.
		/// </summary>
		public static int GetNumAliveObjects( List<GameObject> objectsList )
		{
			int nNumAliveObjects = 0;

			// objectsList must not be null; only GetDeadObject checks for that.
			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				if ( null != objectsList[ nObjectIndex ] && true == objectsList[ nObjectIndex ].bIsAlive )
				{
					++nNumAliveObjects;
				}
			}

			return nNumAliveObjects;
		}

		/// <summary>
		/// Get the total number of objects that are bIsAlive set to true.
		/// </summary>
		public static int GetNumAliveObjects( List<Damageable> objectsList )
		{
			int nNumAliveObjects = 0;

			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				if ( null != objectsList[ nObjectIndex ] && true == objectsList[ nObjectIndex ].bIsAlive )
				{
					++nNumAliveObjects;
				}
			}

			return nNumAliveObjects;
		}
		/// <summary>
		/// Get the total number of objects that are bIsAlive set to true.
		/// </summary>
		public static int GetNumAliveObjects( GameObject[] objectsArray )
		{
			int nNumAliveObjects = 0;

			for ( int nObjectIndex = 0; nObjectIndex < objectsArray.Length; ++nObjectIndex )
			{
				if ( null != objectsArray[ nObjectIndex ] && true == objectsArray[ nObjectIndex ].bIsAlive )
				{
					++nNumAliveObjects;
				}
			}

			return nNumAliveObjects;
		}

		public static int GetNumDeadObjects( List<GameObject> objectsList )
		{
			// Null entries count as dead here, since only alive entries are subtracted. Example: 5
			// entries, 3 alive and 1 null give 2 dead, though GetDeadObject can return only one of
			// them.
			return objectsList.Count - UtilityFunctions.GetNumAliveObjects( objectsList );
		}

		public static int GetNumDeadObjects( List<Damageable> objectsList )
		{
			return objectsList.Count - UtilityFunctions.GetNumAliveObjects( objectsList );
		}

		public static int GetNumDeadObjects( GameObject[] objectsArray )
		{
			return objectsArray.Length - UtilityFunctions.GetNumAliveObjects( objectsArray );
		}

		public static GameObject GetRandomObject( GameObject[] objectsArray )
		{
			// The random index ranks alive entries only. The loop walks to the alive entry of that
			// rank, skipping nulls and dead ones. If nothing matches, for instance when no entry
			// is alive, null is returned.
			int nRandomIndex = GameCore.mRandom.Next( 0, UtilityFunctions.GetNumAliveObjects( objectsArray ) );
			int nActualCount = 0;

			for ( int nObjectIndex = 0; nObjectIndex < objectsArray.Length; ++nObjectIndex )
			{
				GameObject oGameObject = objectsArray[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive )
				{
					if ( nActualCount == nRandomIndex )
					{
						return oGameObject;
					}

					++nActualCount;
				}
			}

			return null;
		}

		public static GameObject GetRandomObject( List<GameObject> objectsList )
		{
			int nRandomIndex = GameCore.mRandom.Next( 0, UtilityFunctions.GetNumAliveObjects( objectsList ) );
			int nActualCount = 0;

			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				GameObject oGameObject = objectsList[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive )
				{
					if ( nActualCount == nRandomIndex )
					{
						return oGameObject;
					}

					++nActualCount;
				}
			}

			return null;
		}

		public static Damageable GetRandomObject( List<Damageable> objectsList )
		{
			int nRandomIndex = GameCore.mRandom.Next( 0, UtilityFunctions.GetNumAliveObjects( objectsList ) );
			int nActualCount = 0;

			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				Damageable oGameObject = objectsList[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive )
				{
					if ( nActualCount == nRandomIndex )
					{
						return oGameObject;
					}

					++nActualCount;
				}
			}

			return null;
		}

		public static GameObject GetClosestObject( GameObject[] objectsArray, Vector3 position )
		{
			// Starting at infinity means any alive entry can win, however far away. Squared
			// lengths avoid a square root and keep the same order.
			float fClosestDist2Sqrd = float.PositiveInfinity;
			GameObject oClosestObject = null;

			for ( int nObjectIndex = 0; nObjectIndex < objectsArray.Length; ++nObjectIndex )
			{
				GameObject oGameObject = objectsArray[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive )
				{
					Vector3 vOffset = oGameObject.mPosition - position;
					float fDist2 = vOffset.LengthSquared();

					if ( fDist2 < fClosestDist2Sqrd )
					{
						fClosestDist2Sqrd = fDist2;
						oClosestObject = oGameObject;
					}
				}
			}

			return oClosestObject;
		}

		public static GameObject GetClosestObject( List<GameObject> objectsList, Vector3 position )
		{
			// Unlike the array overload, entries at a squared distance of 10000000 or more (a
			// distance of about 3162) are never returned. On equal distance the earliest index
			// wins.
			float fClosestDist2Sqrd = 10000000.0f;
			GameObject oClosestObject = null;

			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				GameObject oGameObject = objectsList[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive )
				{
					Vector3 vOffset = oGameObject.mPosition - position;
					float fDist2 = vOffset.LengthSquared();

					if ( fDist2 < fClosestDist2Sqrd )
					{
						fClosestDist2Sqrd = fDist2;
						oClosestObject = oGameObject;
					}
				}
			}

			return oClosestObject;
		}

		public static Damageable GetClosestObject( List<Damageable> objectsList, Vector3 position )
		{
			// Same 10000000 squared-distance cutoff and tie rule as the GameObject list overload.
			float fClosestDist2Sqrd = 10000000.0f;
			Damageable oClosestObject = null;

			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				Damageable oGameObject = objectsList[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive )
				{
					Vector3 vOffset = oGameObject.mPosition - position;
					float fDist2 = vOffset.LengthSquared();

					if ( fDist2 < fClosestDist2Sqrd )
					{
						fClosestDist2Sqrd = fDist2;
						oClosestObject = oGameObject;
					}
				}
			}

			return oClosestObject;
		}

		public static Damageable GetWeakestObject( Damageable[] objectsArray )
		{
			// Only alive entries with Health below 10000000 can be chosen. On equal health the
			// earliest index wins.
			float fWeakesetObjectHealth = 10000000.0f;
			Damageable oWeakestObject = null;

			for ( int nObjectIndex = 0; nObjectIndex < objectsArray.Length; ++nObjectIndex )
			{
				Damageable oGameObject = objectsArray[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive && oGameObject.Health < fWeakesetObjectHealth )
				{
					fWeakesetObjectHealth = oGameObject.Health;
					oWeakestObject = oGameObject;;
				}
			}

			return oWeakestObject;
		}

		public static Damageable GetWeakestObject( List<Damageable> objectsList )
		{
			// Same cutoff and tie rule as the array overload.
			float fWeakesetObjectHealth = 10000000.0f;
			Damageable oWeakestObject = null;

			for ( int nObjectIndex = 0; nObjectIndex < objectsList.Count; ++nObjectIndex )
			{
				Damageable oGameObject = objectsList[ nObjectIndex ];
				if ( null != oGameObject && true == oGameObject.bIsAlive && oGameObject.Health < fWeakesetObjectHealth )
				{
					fWeakesetObjectHealth = oGameObject.Health;
					oWeakestObject = oGameObject;;
				}
			}

			return oWeakestObject;
		}
		/// <summary>
		/// Get whether the difference between two numbers is less than or equal to the tolerance.
		/// If so, returns true.
		/// </summary>
		/// <param name="number1">First number to compare.</param>
		/// <param name="number2">Second number to compare.</param>
		/// <param name="tolerance">Tolerance between the two numbers.</param>
		/// <returns>True if between the two numbers is within the tolerance.</returns>
		public static bool IsWithinTolerance( float number1, float number2, float tolerance )
		{
			// The comparison is strict: a difference exactly equal to tolerance returns false, and
			// a tolerance of 0 never matches.
			if( Math.Abs( number1 - number2 ) < tolerance )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Scale's this vector to the target length while maintaining its correct direction.
		/// </summary>
		/// <param name="targetLength">The length it should end up.</param>
		/// <returns>The new vector that has the correct length and in the correct direction.</returns>
		public static Vector3 ScaleVectorToLength( Vector3 vector, float targetLength )
		{
			// Make a copy of the vector.
			Vector3 vectorToReturn = vector;

			// Scale the vector.
			float fScaleFactor = targetLength / vector.Length();
			// The factor divides by the length, so vector must be nonzero. Example: (3, 4, 0) has
			// length 5, so a target of 10 gives factor 2 and (6, 8, 0). A negative target flips
			// the direction.
			vectorToReturn.X = vectorToReturn.X * fScaleFactor;
			vectorToReturn.Y = vectorToReturn.Y * fScaleFactor;
			vectorToReturn.Z = vectorToReturn.Z * fScaleFactor;

			return vectorToReturn;
		}

		/// <summary>
		/// Scale's this vector to the target length while maintaining its correct direction.
		/// </summary>
		/// <param name="targetLength">The length it should end up.</param>
		/// <returns>The new vector that has the correct length and in the correct direction.</returns>
		public static Vector2 ScaleVectorToLength( Vector2 vector, float targetLength )
		{
			// Make a copy of the vector.
			Vector2 vectorToReturn = vector;

			// Normalize also needs a nonzero vector. The result is the unit direction times
			// targetLength.
			vectorToReturn.Normalize();
			// Scale the vector.
			vectorToReturn *= targetLength;

			return vectorToReturn;
		}

		/// <summary>
		/// Get the angle of the vector.
		/// </summary>
		/// <returns>The return angle is in radians between the range of 0 to 2 Pi, right is 0, 90 degrees (towards top of screen) is Pi / 2, down is Pi, 270 degrees (towards bottom of screen) is 3 * Pi / 2.</returns>
		public static float GetAngleOfVector( Vector2 sourceVector )
		{
			// The result equals Math.Atan2(Y, X) shifted into [0, 2π). (1, 0) gives 0, (0, 1)
			// gives π/2, (-1, 0) gives π and (0, -1) gives 3π/2.
			sourceVector.Normalize();

			float fAngle = 0.0f;
			// Every comparison is false for zero or NaN components, so a zero vector returns 0
			// without reaching the division.
			if ( sourceVector.X < 0.0f ||
				sourceVector.X > 0.0f ||
				sourceVector.Y < 0.0f ||
				sourceVector.Y > 0.0f )
			{
				// When Y is 0, X / Y is ±infinity and Atan gives ±π/2, which yields 0 or π with no
				// special case. For negative Y the formula alone gives (0, π), the same range as
				// the upper half, and adding π moves it to (π, 2π).
				fAngle = (float)Math.PI - ( (float)Math.Atan( sourceVector.X / sourceVector.Y ) + ( (float)Math.PI / 2.0f ) );
				if ( sourceVector.Y < 0.0f )
				{
					fAngle += (float)Math.PI;
				}
			}

			return fAngle;
		}

		/// <summary>
		/// Gets the normalized vector from this angle.
		/// </summary>
		/// <param name="angle">Angle to use for calculation.</param>
		/// <returns>Vector that points at the specified angle.</returns>
		public static Vector2 GetVectorOfAngle( float angle )
		{
			// Rotating (1, 0) about Z gives (cos angle, sin angle), a unit vector. This inverts
			// GetAngleOfVector for angles in [0, 2π).
			Vector2 vecFinalVector = new Vector2( 1.0f, 0.0f );

			return Vector2.Transform( vecFinalVector, Matrix.CreateRotationZ( angle ) ); ;
		}

		/// <summary>
		/// Gets the normalized vector from this angle.
		/// </summary>
		/// <param name="angle">Angle to use for calculation.</param>
		/// <param name="outVector">The output vector in which the result will be stored. Vector that points at the specified angle.</param>
		public static void GetVectorOfAngle( float angle, out Vector2 outVector )
		{
			// Same result as the returning overload, written to outVector.
			outVector = Vector2.Zero;
			outVector.X = 1.0f;
			outVector.Y = 0.0f;
			outVector = Vector2.Transform( outVector, Matrix.CreateRotationZ( angle ) );
		}

		/// <summary>
		/// Use this function to find out if two vectors are facing away from each other.
		/// </summary>
		/// <param name="vector1">First vector to check.</param>
		/// <param name="vector2">Second vector to check.</param>
		/// <returns>True if dot product is < 0.</returns>
		public static bool AreVectorsFacingAway( Vector2 vector1, Vector2 vector2 )
		{
			// Normalizing does not change the sign of the dot product, and only the sign is
			// tested. Perpendicular vectors (dot 0) do not count as facing away.
			vector1.Normalize();
			vector2.Normalize();

			if ( Vector2.Dot( vector1, vector2 ) < 0 )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Use this function to find out if two vectors are facing away from each other.
		/// </summary>
		/// <returns>True if dot product is < 0.</returns>
		public static bool AreVectorsFacingAway( Vector3 vector1, Vector3 vector2 )
		{
			vector1.Normalize();
			vector2.Normalize();

			float fDot = Vector3.Dot( vector1, vector2 );

			if ( fDot < 0 )
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Turns the angle into a standard between 0 and 360 degrees.
		/// </summary>
		public static double NormalizeAngle( double angle )
		{
			// Works in radians and returns a value in [0, 2π]; exactly 2π is kept as is. Example:
			// -π/2 becomes 3π/2. Each loop pass removes one full turn, so the cost grows with the
			// size of the angle.
			double dTempAngle = angle;

			while ( dTempAngle < 0.0 )
			{
				dTempAngle += 2.0 * Math.PI;
			}

			while ( dTempAngle > 2.0 * Math.PI )
			{
				dTempAngle -= 2.0 * Math.PI;
			}

			return dTempAngle;
		}

		/// <summary>
		/// Gets the smallest difference in angle between the two given angles.
		/// </summary>
		/// <param name="firstAngle">The first angle.</param>
		/// <param name="secondAngle">The second angle.</param>
		/// <returns>Difference between the two angles in radians. Will be 0 - 180 degrees.</returns>
		public static double GetAngleDifference( double firstAngle, double secondAngle )
		{
			// Handle the angle which will be greater with a difference that is not greater than 180 degrees.
			if ( firstAngle < secondAngle )
			{
				// Going the other way round the circle is shorter, and the result equals 2π minus
				// the gap. Example: 0.1 and 6.2 are 6.1 apart, which gives about 0.183. The result
				// stays in [0, π] only when the angles are less than 2π apart.
				if ( secondAngle - firstAngle > MathHelper.Pi )
				{
					return ( MathHelper.Pi - ( secondAngle - MathHelper.Pi - firstAngle ) );
				}
				else
				{
					return secondAngle - firstAngle;
				}
			}

			// Handle the angle which will be greater with a difference that is not greater than 180 degrees.
			if ( firstAngle > secondAngle )
			{
				// Mirror of the branch above with the arguments swapped.
				if ( firstAngle - secondAngle > MathHelper.Pi )
				{
					return ( MathHelper.Pi - ( firstAngle - MathHelper.Pi - secondAngle ) );
				}
				else
				{
					return firstAngle - secondAngle;
				}
			}

			// Angles are equal.
			return 0.0;
		}

		/// <summary>
		/// Moves one angle towards another angle by a certain amount.
		/// </summary>
		/// <param name="amount">The angle will move this amount in radians in the direction of the target angle.</param>
		/// <param name="currentAngle">The angle to be manipulated.</param>
		/// <param name="targetAngle">The angle to move the current angle towards.</param>
		/// <returns>The current angle, after manipulation.</returns>
		public static double MoveAngle( double amount, double currentAngle, double targetAngle )
		{
			// Moves up to amount toward targetAngle along the shorter way round, and clamps at
			// targetAngle when a step would pass it. Both angles are taken to lie in [0, 2π].
			// Equal angles return currentAngle unchanged.
			double dCurrentAngle = currentAngle;

			// Check to see if the current angle is greater than the target.
			if ( targetAngle < currentAngle )
			{
				// If the angle is > 180 degrees, we should move away from pi.
				if ( currentAngle - targetAngle > Math.PI )
				{
					// Move the angle.
					dCurrentAngle += amount;

					// Check boundaries.
					if ( dCurrentAngle > ( 2.0 * Math.PI ) )
					{
						// Wrapping past 2π: with current 6.0, target 0.2 and amount 0.5, the step
						// gives 6.5, which wraps to about 0.217 and is then clamped to 0.2.
						dCurrentAngle = UtilityFunctions.NormalizeAngle( dCurrentAngle );
						if ( dCurrentAngle > targetAngle )
						{
							dCurrentAngle = targetAngle;
						}
					}
				}

				// If not, move straight towards it.
				else
				{
					// Move the angle.
					dCurrentAngle -= amount;

					// Check boundaries.
					if ( dCurrentAngle < targetAngle )
					{
						dCurrentAngle = targetAngle;
					}
				}
			}

			// Check to see if the current angle is less than the target.
			else if ( targetAngle > currentAngle )
			{
				// If the angle is > 180 degrees, we should move away from 0 by going towards pi.
				if ( targetAngle - currentAngle > Math.PI )
				{
					// Move the angle.
					dCurrentAngle -= amount;

					// Check boundaries.
					if ( dCurrentAngle < 0.0 )
					{
						// Wrapping below 0: with current 0.2, target 6.0 and amount 0.5, the step
						// gives -0.3, which wraps to about 5.983 and is then clamped to 6.0.
						dCurrentAngle = UtilityFunctions.NormalizeAngle( dCurrentAngle );
						if ( dCurrentAngle < targetAngle )
						{
							dCurrentAngle = targetAngle;
						}
					}
				}

				// If not, move straight towards it.
				else
				{
					// Move the angle.
					dCurrentAngle += amount;

					// Check boundaries.
					if ( dCurrentAngle > targetAngle )
					{
						dCurrentAngle = targetAngle;
					}
				}
			}

			return dCurrentAngle;
		}

		public static float GenerateVariance( float number, float variance )
		{
			// Uniform in [number - variance, number + variance). Example: 10 and 2 give a value
			// from 8 up to 12.
			return number + ( (float)( variance * 2.0 * mRandomNumber.NextDouble() ) - variance );
		}

		/// <summary>
		/// Uniform in [Minimum, Maximum). RandBet below uses the same formula under a shorter name.
		/// </summary>
		public static float GenerateRandomBetween( float Minimum, float Maximum ) { return Minimum + (float)mRandomNumber.NextDouble() * ( Maximum - Minimum ); }
		public static float RandBet( float Minimum, float Maximum ) { return Minimum + (float)mRandomNumber.NextDouble() * ( Maximum - Minimum ); }

		/// <summary>
		/// Wraps forward: with nCount 5, index 4 gives 0. Any index at or past nCount - 1 also
		/// gives 0.
		/// </summary>
		public static int NextIndex( int nIndex, int nCount )
		{
			if ( ( nIndex + 1 ) >= nCount )
			{
				return 0; // Return start if reached end
			}
			return ( nIndex + 1 );
		}

		/// <summary>
		/// Wraps backward: with nCount 5, index 0 gives 4. With nCount 0, index 0 gives -1.
		/// </summary>
		public static int PreviousIndex( int nIndex, int nCount )
		{
			if ( ( nIndex - 1 ) < 0 )
			{
				return nCount - 1; // Return end if reached start
			}
			return ( nIndex - 1 );
		}

		// 2d collision test
		#region Collision functions
		public static ContainmentType SphereCollsionTest2d( BoundingSphere lhsSphere, BoundingSphere rhsSphere )
		{
			// rhsSphere is a struct copy, so moving its Z onto lhsSphere's plane leaves the
			// caller's sphere unchanged. After this only X and Y decide the result.
			rhsSphere.Center.Z = lhsSphere.Center.Z;

			return lhsSphere.Contains( rhsSphere );
		}

		// Pass in precise as true to be exact on the border so that a line touching the end of another is considered a collision, or false for it to not be a collision in that case
		public static bool bAreLinesIntersecting( Vector2 oLine1begin, Vector2 oLine1end, Vector2 oLine2begin, Vector2 oLine2end, bool bPrecise )
		{
			float fUat = ((oLine2end.Y - oLine2begin.Y) * (oLine1end.X - oLine1begin.X)) - ((oLine2end.X - oLine2begin.X) * (oLine1end.Y - oLine1begin.Y));
			float fUbt = ((oLine2end.X - oLine2begin.X) * (oLine1begin.Y - oLine2begin.Y)) - ((oLine2end.Y - oLine2begin.Y) * (oLine1begin.X - oLine2begin.X));
			float fUat10 = ((oLine1end.X - oLine1begin.X) * (oLine1begin.Y - oLine2begin.Y)) - ((oLine1end.Y - oLine1begin.Y) * (oLine1begin.X - oLine2begin.X));

			if (fUat == 0f)
			{
				if (fUbt == 0f && fUat10 == 0f)
				{
					// Collinear, check whether the segments overlap along line 1
					Vector2 vDir = oLine1end - oLine1begin;
					float fLen2 = vDir.LengthSquared();
					if (fLen2 == 0f)
					{
						return true;
					}

					float fT0 = Vector2.Dot(oLine2begin - oLine1begin, vDir) / fLen2;
					float fT1 = Vector2.Dot(oLine2end - oLine1begin, vDir) / fLen2;
					float fMin = Math.Min(fT0, fT1);
					float fMax = Math.Max(fT0, fT1);

					if (bPrecise == true)
					{
						return (fMax >= 0f && fMin <= 1f);
					}

					return (fMax > 0f && fMin < 1f);
				}

				return false;
			}

			// Example: (0,0)-(2,2) and (0,2)-(2,0) give fUat -8 and both numerators -4. So fUa =
			// fUb = 0.5, the midpoint (1, 1).
			float fUa = fUbt / fUat;
			float fUb = fUat10 / fUat;

			if (bPrecise == true)
			{
				if (fUa >= 0f && fUa <= 1f && fUb >= 0f && fUb <= 1f)
				{
					return true;
				}
			}
			else // Not precise, check inside line only
			{
				if (fUa > 0f && fUa < 1f && fUb > 0f && fUb < 1f)
				{
					return true;
				}
			}

			return false;
		}
		#endregion


		#region BoundingBox methods

		public static Vector3 GetBBExtentsFromCenter( BoundingBox oBB )
		{
			// Half the box size on each axis.
			return ( oBB.Max - oBB.Min ) * 0.5f;
		}

		/// <summary>
		/// Get the center of the bounding box.
		/// </summary>
		/// <param name="oBB">Bounding box to calculate the center of.</param>
		/// <returns>Center of the bounding box.</returns>
		public static Vector3 GetBBCenter( BoundingBox oBB )
		{
			return ( oBB.Min + ( ( oBB.Max - oBB.Min ) * 0.5f ) );
		}

		/// <summary>
		/// Gets the vector from the first bounding box's center to the second.
		/// </summary>
		/// <param name="oBB1">Bounding box to find center of.</param>
		/// <param name="oBB2">Second bounding box to find center of.</param>
		/// <returns>The vector from the first bounding box's center to the second.</returns>
		public static Vector3 GetBBSeparatingVector( BoundingBox oBB1, BoundingBox oBB2 )
		{
			Vector3 vBB1Center = UtilityFunctions.GetBBCenter( oBB1 );
			Vector3 vBB2Center = UtilityFunctions.GetBBCenter( oBB2 );

			return ( vBB2Center - vBB1Center );
		}

		/// <summary>
		/// Get the overlap between the bounding boxes.  Positive value for all vector components
		/// equates to an overlap on all components. 
		/// If there is an overlap, it will return the actual distance amounts of overlap.
		/// </summary>
		/// <param name="oBB1">First bounding box to find the overlap of.</param>
		/// <param name="oBB2">Second bounding box to find the overlap of.</param>
		/// <returns>The overlap vector between the two bounding boxes.</returns>
		public static Vector3 GetBBOverlapVector( BoundingBox oBB1, BoundingBox oBB2 )
		{
			Vector3 vBB1Extents = UtilityFunctions.GetBBExtentsFromCenter( oBB1 );
			Vector3 vBB2Extents = UtilityFunctions.GetBBExtentsFromCenter( oBB2 );

			Vector3 vSeperatingVector = UtilityFunctions.GetBBSeparatingVector( oBB1, oBB2 );

			// A component is positive only when the boxes overlap on that axis. Example on X:
			// boxes 0..2 and 1..4 have half-sizes 1 and 1.5 and centres 1.5 apart, so the overlap
			// is 1.
			return new Vector3( ( vBB1Extents.X + vBB2Extents.X ) - Math.Abs( vSeperatingVector.X ),
				( vBB1Extents.Y + vBB2Extents.Y ) - Math.Abs( vSeperatingVector.Y ),
				( vBB1Extents.Z + vBB2Extents.Z ) - Math.Abs( vSeperatingVector.Z ) );
		}

		#endregion

		#region Vector2 <-> Vector3 conversion functions

		public static Vector3 Vector2ToVector3( Vector2 vector2 )
		{
			// Z is set to 0, and Vector3ToVector2 drops Z, so a round trip loses it.
			return new Vector3( vector2.X, vector2.Y, 0 );
		}
		public static Vector3 Vec2ToVec3( Vector2 vector2 )
		{
			return Vector2ToVector3( vector2 );
		}

		/// <summary>
		/// Copies a Vector3 into a Vector2.
		/// </summary>
		/// <param name="vector3">The coordinates to copy.</param>
		/// <returns>The values of vector3 as a vector2.</returns>
		public static Vector2 Vector3ToVector2( Vector3 vector3 )
		{
			return new Vector2( vector3.X, vector3.Y );
		}
		public static Vector2 Vec3ToVec2( Vector3 vector3 )
		{
			return Vector3ToVector2( vector3 );
		}

		#endregion

		/// <summary>
		/// Draws a 3d model at the position with the rotation and scale, set alpha to 1.0
		/// and set color to null if you don't want to use these values before drawing.
		/// </summary>
		/// <param name="model">Model to draw.</param>
		/// <param name="position">Position to draw at.</param>
		/// <param name="rotation">Angles in radians to draw at.</param>
		/// <param name="scale">Amount to scale the model by.</param>
		public static void DrawModel( Model model, Vector3 position, Vector3 rotation, float scale, float alpha, Vector3? color )
		{

			// Calculate world transforms for model.
			Matrix[] rgmTransforms = new Matrix[model.Bones.Count];
			// Absolute transforms fold in each bone's parents, so every mesh is placed by its
			// parent bone.
			model.CopyAbsoluteBoneTransformsTo( rgmTransforms );

			// Going through all of the meshes in the model.
			for ( int nMeshIndex = 0; nMeshIndex < model.Meshes.Count; ++nMeshIndex )
			{
				ModelMesh oModelMesh = model.Meshes[nMeshIndex];
				for ( int nMeshPartIndex = 0; nMeshPartIndex < oModelMesh.MeshParts.Count; ++nMeshPartIndex )
				{
					ModelMeshPart oModelMeshPart = oModelMesh.MeshParts[nMeshPartIndex];

					// A static counter. This adds every drawn part's vertices and never resets the
					// counter.
					GameObject.mVerticiesRendered += oModelMeshPart.NumVertices;
				}

				// The exact-type test sends a subclass of BasicEffect, or a mesh with several
				// effects, to the generic path below, which ignores alpha and color.
				if ( 1 == oModelMesh.Effects.Count && oModelMesh.Effects[0].GetType() == typeof( BasicEffect ) )
				{
					BasicEffect basicEffect = (BasicEffect)oModelMesh.Effects[0];
					basicEffect.EnableDefaultLighting();

					// Two fixed directional lights replace the defaults set just above, and the
					// third light is turned off.
					Vector3 vec = new Vector3(-0.5f, -0.5f, -1.0f);
					vec.Normalize();

					basicEffect.DirectionalLight0.Direction = vec;
					basicEffect.DirectionalLight0.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
					basicEffect.DirectionalLight0.SpecularColor = new Vector3(0.5f, 0.5f, 0.5f);
					basicEffect.DirectionalLight0.Enabled = true;

					vec = new Vector3(0.5f, -0.5f, -1.0f);
					vec.Normalize();

					basicEffect.DirectionalLight1.Direction = vec;
					basicEffect.DirectionalLight1.DiffuseColor = new Vector3(0.25f, 0.25f, 0.25f);
					basicEffect.DirectionalLight1.SpecularColor = new Vector3(0.25f, 0.25f, 0.25f);
					basicEffect.DirectionalLight1.Enabled = true;
					basicEffect.DirectionalLight2.Enabled = false;

					basicEffect.Alpha = alpha;

					// The effects belong to the model and persist between draws. The diffuse color
					// is therefore restored after drawing, so a tint does not carry over to later
					// draws of the same model. Alpha and lights stay as set.
					Vector3 savedDifCol = basicEffect.DiffuseColor;

					if ( null != color )
					{
						basicEffect.DiffuseColor = (Vector3)color;
					}

					// Set the world matrix as the model's world matrix.
					basicEffect.World = rgmTransforms[oModelMesh.ParentBone.Index]
						* Matrix.CreateRotationX( rotation.X )
						* Matrix.CreateRotationY( rotation.Y )
						* Matrix.CreateRotationZ( rotation.Z )
						* Matrix.CreateScale( scale )
						* Matrix.CreateTranslation( position );

					// Uses the shared camera, so GameCore.mCamera must be set before any model is
					// drawn.
					basicEffect.Projection = GameCore.mCamera.Projection;
					basicEffect.View = GameCore.mCamera.View;

					// Draw the mesh.
					oModelMesh.Draw();

					basicEffect.DiffuseColor = savedDifCol;
				}
				else
				{
					// Set the world matrix as the model's world matrix.
					for ( int nEffectIndex = 0; nEffectIndex < oModelMesh.Effects.Count; ++nEffectIndex )
					{
						Effect currentEffect = oModelMesh.Effects[nEffectIndex];

						// XNA multiplies row vectors, so the bone transform applies first, then
						// the X, Y and Z rotations, then scale, then translation.
						Matrix matWorld = rgmTransforms[oModelMesh.ParentBone.Index]
							* Matrix.CreateRotationX( rotation.X )
							* Matrix.CreateRotationY( rotation.Y )
							* Matrix.CreateRotationZ( rotation.Z )
							* Matrix.CreateScale( scale )
							* Matrix.CreateTranslation( position );
						Matrix matProjection = GameCore.mCamera.Projection;
						Matrix matView = GameCore.mCamera.View;

						// Each effect must define parameters named World, View and Projection.
						currentEffect.Parameters["World"].SetValue( matWorld );
						currentEffect.Parameters["View"].SetValue( matView );
						currentEffect.Parameters["Projection"].SetValue( matProjection );
					}

					// Draw the mesh.
					oModelMesh.Draw();
				}
			}
		}

		/// <summary>
		/// Displays the bounding box in 2d.
		/// </summary>
		/// <param name="boundingBox">Bounding box to render.</param>
		public static void Draw2dBoundingBox( BoundingBox boundingBox, float lineSize, Color lineColor )
		{
			List<Line> linesList = new List<Line>();

			// Only X and Y are used, so the box is drawn as its projection onto the XY plane.
			linesList.Add( new Line( new Vector2( boundingBox.Min.X, boundingBox.Max.Y ), new Vector2( boundingBox.Max.X, boundingBox.Max.Y ) ) );
			linesList.Add( new Line( new Vector2( boundingBox.Max.X, boundingBox.Max.Y ), new Vector2( boundingBox.Max.X, boundingBox.Min.Y ) ) );
			linesList.Add( new Line( new Vector2( boundingBox.Max.X, boundingBox.Min.Y ), new Vector2( boundingBox.Min.X, boundingBox.Min.Y ) ) );
			linesList.Add( new Line( new Vector2( boundingBox.Min.X, boundingBox.Max.Y ), new Vector2( boundingBox.Min.X, boundingBox.Min.Y ) ) );
			GameCore.mLineManager.Draw( linesList, lineSize, lineColor, null );
		}

		public static void Draw2dBoundingSphere( BoundingSphere boundingSphere, float lineSize, Color lineColor )
		{
			List<Line> linesList = new List<Line>();
			int circleSegments = 16;
			// segmentRadians holds degrees, 22.5 each, which ToRadians converts below.
			float segmentRadians = 360.0f / circleSegments;
			Vector2 startVector = new Vector2( 1.0f, 0.0f );
			for ( int ndx = 0; ndx < circleSegments; ++ndx )
			{
				Vector2 vec1 = Vector2.Transform( startVector, Matrix.CreateRotationZ( MathHelper.ToRadians( ndx * segmentRadians ) ) );
				Vector2 vec2 = Vector2.Transform( startVector, Matrix.CreateRotationZ( MathHelper.ToRadians( ( ndx + 1 ) * segmentRadians ) ) );
				vec1 = ScaleVectorToLength( vec1, boundingSphere.Radius );
				vec2 = ScaleVectorToLength( vec2, boundingSphere.Radius );
				linesList.Add( new Line( Vector3ToVector2( boundingSphere.Center ) + vec1, Vector3ToVector2( boundingSphere.Center ) + vec2 ) );
			}
			GameCore.mLineManager.Draw( linesList, lineSize, lineColor, null );
		}

		public static void DrawShadowedText( Vector2 position, float scale, string text, SpriteFont font, TextAlign align, Color color )
		{
			Vector2 fullSize = font.MeasureString( text ) * scale;
			// The text is centred vertically on position. align sets only the horizontal offset,
			// and any value not listed behaves as Left.
			Vector2 adjust = new Vector2( 0.0f, -( fullSize.Y / 2.0f ) );
			switch ( align )
			{
			case TextAlign.Left:
				adjust.X = 0.0f;
				break;

			case TextAlign.Center:
				adjust.X = -( fullSize.X / 2.0f );
				break;

			case TextAlign.Right:
				adjust.X = -( fullSize.X );
				break;

			default:
				break;
			}
			// shadow
			GameCore.mSpriteBatch.DrawString( font, text, position + adjust + new Vector2( 2.0f, 2.0f ), new Color( 0, 0, 0, (int)color.A ),
				0f, Vector2.Zero, scale, SpriteEffects.None, 0f );
			// Drawn after the black shadow, which sits 2 pixels right and down with the same
			// alpha, so the text appears on top.
			GameCore.mSpriteBatch.DrawString( font, text, position + adjust, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f );
		}

		public static void Draw2dLine( Vector2 point1, Vector2 point2, float lineSize, Color lineColor )
		{
			List<Line> linesList = new List<Line>( 1 );
			linesList.Add( new Line( point1, point2 ) );
			GameCore.mLineManager.Draw( linesList, lineSize, lineColor, null );
		}

		public static void Draw2dLineWithQuad( Texture2D texture, Vector2 point1, Vector2 point2, float lineSize, Color lineColor )
		{
			// After the swap diffVec.X is non-negative, so the angle falls in [0, π/2] or [3π/2,
			// 2π). Subtracting 2π below turns the second range into [-π/2, 0).
			if ( point2.X < point1.X )
			{
				Vector2 temp = point1;
				point1 = point2;
				point2 = temp;
			}
			Vector2 diffVec = point2 - point1;
			float lineLength = diffVec.Length();

			float angle = GetAngleOfVector( diffVec );
			if ( angle > (float)Math.PI )
				angle -= (float)Math.PI * 2.0f;

			// The origin is in texture pixels, so (0, 0.5) centres the line across its width only
			// for a texture one pixel tall. lineSize is truncated to whole pixels.
			GameCore.mSpriteBatch.Draw( texture, new Rectangle( (int)Math.Round( point1.X ), (int)Math.Round( point1.Y ), (int)Math.Round( lineLength ), (int)lineSize ), null,
				lineColor, angle, new Vector2( 0.0f, 0.5f ), SpriteEffects.None, 0.0f );
		}

		public static void Draw2dBoundingSphereWithQuads( Texture2D texture, BoundingSphere boundingSphere, float lineSize, Color lineColor )
		{
			int circleSegments = 16;
			float segmentRadians = 360.0f / circleSegments;
			Vector2 startVector = new Vector2( 1.0f, 0.0f );
			for ( int ndx = 0; ndx < circleSegments; ++ndx )
			{
				Vector2 vec1 = Vector2.Transform( startVector, Matrix.CreateRotationZ( MathHelper.ToRadians( ndx * segmentRadians ) ) );
				Vector2 vec2 = Vector2.Transform( startVector, Matrix.CreateRotationZ( MathHelper.ToRadians( ( ndx + 1 ) * segmentRadians ) ) );
				vec1 = ScaleVectorToLength( vec1, boundingSphere.Radius );
				vec2 = ScaleVectorToLength( vec2, boundingSphere.Radius );
				UtilityFunctions.Draw2dLineWithQuad( texture, Vector3ToVector2( boundingSphere.Center ) + vec1, Vector3ToVector2( boundingSphere.Center ) + vec2,
					lineSize, lineColor );
			}
		}

		public static void DrawSpriteAtWorldPosition( Vector3 worldPosition, Texture2D spriteTexture, Color color, int width, int height,
			bool snapToPixelBorder )
		{
			Vector2 spriteScreenPos = GameCore.mCamera.WorldToScreenLocation( worldPosition, false, snapToPixelBorder );

			// Offsets by half the size so the sprite is centred on the projected point.
			Rectangle destRect = new Rectangle( (int)spriteScreenPos.X - width / 2, (int)spriteScreenPos.Y - height / 2, width, height );
			GameCore.mSpriteBatch.Draw( spriteTexture, destRect, color );
		}

		public static void DrawSpriteAtGameObject( GameObject gameObject, Texture2D spriteTexture, Color color,
			float worldXOffset, float worldYOffset, float rotation, int width, int height, bool snapToPixelBorder )
		{
			Vector2 spriteScreenPos = GameCore.mCamera.WorldToScreenLocation( gameObject.mPosition +
				new Vector3( worldXOffset, worldYOffset, 0f ), false, snapToPixelBorder );

			// The rectangle starts at the projected point and the origin is the texture centre.
			// The sprite is therefore centred there and rotates about that point.
			Rectangle destRect = new Rectangle( (int)spriteScreenPos.X, (int)spriteScreenPos.Y,
				width, height );
			GameCore.mSpriteBatch.Draw( spriteTexture, destRect, null, color, rotation,
				new Vector2( spriteTexture.Width * 0.5f, spriteTexture.Height * 0.5f ),
				SpriteEffects.None, 0.0f );
		}

		/// <summary>
		/// Used for displaying a circle screen, can be used for display circles around world coordinates
		/// </summary>
		/// <param name="vecPosition">Position in 2d</param>
		/// <param name="fRadius">Radius of the circle or distance from the point</param>
		/// <param name="lineSize">How thick is the line</param>
		/// <param name="lineColor">Line Color</param>
		/// <param name="nSegments">How many pieces to draw, more segments makes it smoother circle</param>
		public static void Draw2dCircle( Vector2 vecPosition, float fRadius, float lineSize, Color lineColor, int nSegments )
		{
			List<Line> listLines = new List<Line>();
			int nCircleSegments = nSegments; //number of points to draw each circle
			// nSegments must be positive; with 0 the loop draws nothing. Example: 16 segments are
			// 22.5 degrees each.
			float fSegmentRadians = 360.0f / nCircleSegments;
			Vector2 vecStartVector = new Vector2( 1.0f, 0.0f );

			for ( int nIndex = 0; nIndex < nCircleSegments; ++nIndex )
			{
				Vector2 vecPoint1 = Vector2.Transform( vecStartVector, Matrix.CreateRotationZ( MathHelper.ToRadians( nIndex * fSegmentRadians ) ) );
				Vector2 vecPoint2 = Vector2.Transform( vecStartVector, Matrix.CreateRotationZ( MathHelper.ToRadians( ( nIndex + 1 ) * fSegmentRadians ) ) );
				vecPoint1 = UtilityFunctions.ScaleVectorToLength( vecPoint1, fRadius );
				vecPoint2 = UtilityFunctions.ScaleVectorToLength( vecPoint2, fRadius );

				listLines.Add( new Line( vecPosition + vecPoint1, vecPosition + vecPoint2 ) );
			}

			GameCore.mLineManager.Draw( listLines, lineSize, lineColor, null );
		}

		public static void Draw2dCircleWithQuads( Texture2D texture, Vector2 vecPosition, float fRadius, float fLineSize, Color oLineColor, int nSegments = 16 )
		{
			int nCircleSegments = nSegments;
			// Same segment rule as Draw2dCircle.
			float fSegmentRadians = 360.0f / nCircleSegments;
			Vector2 vecStartVector = new Vector2( 1.0f, 0.0f );

			for ( int nIndex = 0; nIndex < nCircleSegments; ++nIndex )
			{
				Vector2 vecPoint1 = Vector2.Transform( vecStartVector, Matrix.CreateRotationZ( MathHelper.ToRadians( nIndex * fSegmentRadians ) ) );
				Vector2 vecPoint2 = Vector2.Transform( vecStartVector, Matrix.CreateRotationZ( MathHelper.ToRadians( ( nIndex + 1 ) * fSegmentRadians ) ) );
				vecPoint1 = UtilityFunctions.ScaleVectorToLength( vecPoint1, fRadius );
				vecPoint2 = UtilityFunctions.ScaleVectorToLength( vecPoint2, fRadius );

				UtilityFunctions.Draw2dLineWithQuad( texture, vecPosition + vecPoint1, vecPosition + vecPoint2, fLineSize, oLineColor );
			}
		}

		/// <summary>
		/// Returns a color with a multiplier applied.
		/// </summary>
		/// <param name="baseColor">Start color.</param>
		/// <param name="multiplier">Value the color will be multiplied by.</param>
		/// <param name="applyToAlpha">If true, changes alpha layer.</param>
		/// <returns>Color with multiplier value applied.</returns>
		public static Color ApplyMultiplierToColor( Color baseColor, float fMultiplier, bool bApplyToAlpha = false )
		{
			// The early return skips the float round trip for the neutral multiplier.
			if ( fMultiplier == 1.0f )
			{
				return baseColor;
			}

			Vector4 vColorVector = baseColor.ToVector4();

			// Channels are 0..1 floats and clamp at 1. Example: R 200 and G 100 times 1.5 give 255
			// and 150.
			vColorVector.X = MathHelper.Clamp( vColorVector.X * fMultiplier, 0f, 1.0f );
			vColorVector.Y = MathHelper.Clamp( vColorVector.Y * fMultiplier, 0f, 1.0f );
			vColorVector.Z = MathHelper.Clamp( vColorVector.Z * fMultiplier, 0f, 1.0f );
			if ( bApplyToAlpha == true )
			{
				vColorVector.W = MathHelper.Clamp( vColorVector.W * fMultiplier, 0f, 1.0f );
			}

			return new Color( vColorVector );
		}

		/// <summary>
		/// For example, inverts a white color to make it black.
		/// </summary>
		public static Color InvertColor( Color color )
		{
			// Alpha is kept.
			return new Color( (byte)( 255 - color.R ), (byte)( 255 - color.G ), (byte)( 255 - color.B ), color.A );
		}

		/// <summary>
		/// Move a color in the direction of another color.
		/// </summary>
		public static Color MoveTowardsColor( Color currentColor, Color targetColor, float fAmount )
		{
			// fAmount is in 0..1 channel units, so 0.1 moves a channel by about 25 of 255. Each
			// channel stops at its target instead of passing it.
			Vector3 vTempCurrentColor = currentColor.ToVector3();
			Vector3 vTempTargetColor = targetColor.ToVector3();
			if ( vTempCurrentColor.X < vTempTargetColor.X )
			{
				vTempCurrentColor.X += fAmount;
				if ( vTempCurrentColor.X > vTempTargetColor.X )
				{
					vTempCurrentColor.X = vTempTargetColor.X;
				}
			}
			else if ( vTempCurrentColor.X > vTempTargetColor.X )
			{
				vTempCurrentColor.X -= fAmount;
				if ( vTempCurrentColor.X < vTempTargetColor.X )
				{
					vTempCurrentColor.X = vTempTargetColor.X;
				}
			}

			if ( vTempCurrentColor.Y < vTempTargetColor.Y )
			{
				vTempCurrentColor.Y += fAmount;
				if ( vTempCurrentColor.Y > vTempTargetColor.Y )
				{
					vTempCurrentColor.Y = vTempTargetColor.Y;
				}
			}
			else if ( vTempCurrentColor.Y > vTempTargetColor.Y )
			{
				vTempCurrentColor.Y -= fAmount;
				if ( vTempCurrentColor.Y < vTempTargetColor.Y )
				{
					vTempCurrentColor.Y = vTempTargetColor.Y;
				}
			}

			if ( vTempCurrentColor.Z < vTempTargetColor.Z )
			{
				vTempCurrentColor.Z += fAmount;
				if ( vTempCurrentColor.Z > vTempTargetColor.Z )
				{
					vTempCurrentColor.Z = vTempTargetColor.Z;
				}
			}
			else if ( vTempCurrentColor.Z > vTempTargetColor.Z )
			{
				vTempCurrentColor.Z -= fAmount;
				if ( vTempCurrentColor.Z < vTempTargetColor.Z )
				{
					vTempCurrentColor.Z = vTempTargetColor.Z;
				}
			}

			Color final = new Color( vTempCurrentColor );
			// Alpha comes from currentColor and is never moved toward targetColor's alpha.
			final.A = currentColor.A;
			return final;
		}

		/// <summary>
		/// Returns a color with an addition applied.
		/// </summary>
		/// <param name="baseColor">Start color.</param>
		/// <param name="addValue">Value the color will be added by.</param>
		/// <param name="applyToAlpha">If true, changes alpha layer.</param>
		/// <returns>Color with addition value applied.</returns>
		public static Color ApplyAddToColor( Color baseColor, float fAddValue, bool bApplyToAlpha )
		{
			if ( fAddValue == 0.0f )
			{
				return baseColor;
			}

			Vector4 vColorVector = baseColor.ToVector4();

			// fAddValue is in 0..1 units, so 0.2 adds about 51 of 255 before clamping.
			vColorVector.X = MathHelper.Clamp( vColorVector.X + fAddValue, 0f, 1.0f );
			vColorVector.Y = MathHelper.Clamp( vColorVector.Y + fAddValue, 0f, 1.0f );
			vColorVector.Z = MathHelper.Clamp( vColorVector.Z + fAddValue, 0f, 1.0f );
			if ( bApplyToAlpha == true )
			{
				vColorVector.W = MathHelper.Clamp( vColorVector.W + fAddValue, 0f, 1.0f );
			}

			return new Color( vColorVector );
		}

		/// <summary>
		/// Returns a color with an opacity that is different from its original.
		/// </summary>
		/// <param name="baseColor">Start color.</param>
		/// <param name="opacity">New opacity value.</param>
		/// <returns>Color with different opacity value.</returns>
		public static Color ApplyOpacityToColor( Color baseColor, float fOpacity )
		{
			if ( fOpacity == 1.0f )
			{
				return baseColor;
			}

			// Scales the existing alpha rather than replacing it. Example: alpha 200 with 0.5
			// gives 100.
			return new Color( baseColor.R, baseColor.G, baseColor.B, (byte)( baseColor.A * fOpacity ) );
		}

		/// <summary>
		/// Only queues DrawString calls, so it must run between SpriteBatch Begin and End. Each
		/// line moves down by fSpacing. Some labels use shorter names than the properties they
		/// show, such as BlendFunction for ColorBlendFunction.
		/// </summary>
		public static void DisplayRenderStates( float fX, float fY, float fSpacing, float fTextScale )
		{
			SpriteFont font = GameCore.mBasicFont;
			GraphicsDevice graphicsDevice = GameCore.GraphicsDevice;
			BlendState blendState = graphicsDevice.BlendState;
			DepthStencilState depthStencilState = graphicsDevice.DepthStencilState;
			RasterizerState rasterizerState = graphicsDevice.RasterizerState;
			GameCore.mSpriteBatch.DrawString( font, "AlphaBlendOperation = " + blendState.AlphaBlendFunction.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "AlphaDestinationBlend = " + blendState.AlphaDestinationBlend.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "AlphaSourceBlend = " + blendState.AlphaSourceBlend.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "BlendFactor = " + blendState.BlendFactor.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "BlendFunction = " + blendState.ColorBlendFunction.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "ColorWriteChannels = " + blendState.ColorWriteChannels.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "ColorWriteChannels1 = " + blendState.ColorWriteChannels1.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "ColorWriteChannels2 = " + blendState.ColorWriteChannels2.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "ColorWriteChannels3 = " + blendState.ColorWriteChannels3.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "CounterClockwiseStencilDepthBufferFail = " + depthStencilState.CounterClockwiseStencilDepthBufferFail.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "CounterClockwiseStencilFail = " + depthStencilState.CounterClockwiseStencilFail.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "CounterClockwiseStencilFunction = " + depthStencilState.CounterClockwiseStencilFunction.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "CounterClockwiseStencilPass = " + depthStencilState.CounterClockwiseStencilPass.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "CullMode = " + rasterizerState.CullMode.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "DepthBias = " + rasterizerState.DepthBias.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "DepthBufferEnable = " + depthStencilState.DepthBufferEnable.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "DepthBufferFunction = " + depthStencilState.DepthBufferFunction.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "DepthBufferWriteEnable = " + depthStencilState.DepthBufferWriteEnable.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "DestinationBlend = " + blendState.ColorDestinationBlend.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "FillMode = " + rasterizerState.FillMode.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "MultiSampleAntiAlias = " + rasterizerState.MultiSampleAntiAlias.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "MultiSampleMask = " + blendState.MultiSampleMask.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "ReferenceStencil = " + depthStencilState.ReferenceStencil.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "ScissorTestEnable = " + rasterizerState.ScissorTestEnable.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "SlopeScaleDepthBias = " + rasterizerState.SlopeScaleDepthBias.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "SourceBlend = " + blendState.ColorSourceBlend.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilDepthBufferFail = " + depthStencilState.StencilDepthBufferFail.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilEnable = " + depthStencilState.StencilEnable.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilFail = " + depthStencilState.StencilFail.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilFunction = " + depthStencilState.StencilFunction.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilMask = " + depthStencilState.StencilMask.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilPass = " + depthStencilState.StencilPass.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "StencilWriteMask = " + depthStencilState.StencilWriteMask.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
			GameCore.mSpriteBatch.DrawString( font, "TwoSidedStencilMode = " + depthStencilState.TwoSidedStencilMode.ToString(),
				new Vector2( fX, fY ), Color.White, 0f, Vector2.Zero, fTextScale, SpriteEffects.None, 0f );
			fY += fSpacing;
		}
	}
}
