using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

#if !WINDOWS_PHONE
#endif

namespace LorlaRix
{
	public class GameObject
	{
		public static int mVerticiesRendered = 0;

		//fields to be used with the basic lighting effect
		public DirectionalLight mDirectionalLight1;
		public DirectionalLight mDirectionalLight2;
		public DirectionalLight mDirectionalLight3;

		//user-defined object so gameobjects
		//can keep track of their owners
		//can be anything from a string describing
		//the object to a reference to a GameObject itself
		public object mTag;

		//a 3D model for a game object if any exists
		private Model mModel;

		//the position of the object
		public Vector3 mPosition = Vector3.Zero;
		public Vector3 mVelocity = Vector3.Zero;
		public Vector3 mAcceleration = Vector3.Zero;

		//the rotation of the object in radians
		public Vector3 mRotation = Vector3.Zero;
		public Vector3 mRotationalVelocity = Vector3.Zero;

		//if false this game object will be destroyed
		public bool bIsAlive = true;

		//the object 'tint' color. this will draw over the texture
		//and basically 'tint' the texture. 
		public float mAlpha = 1.0f;
		public Vector3? mColor = null;

		/// <summary>
		/// protected members
		/// </summary>
		protected BoundingSphere mBoundingSphere = new BoundingSphere();
		protected Vector3
			mRootTranslation = Vector3.Zero,
			mRootScale = Vector3.One;
		protected Quaternion mRootRotation = Quaternion.Identity;


		/// <summary>
		/// 2D sprite properties
		/// </summary>
		private Texture2D mSpriteTexture;
		private Rectangle? m_oSpriteSourceRectangle = null;
		private Vector2 m_oSpriteBoundingBoxPercentage = Vector2.One;
		private Vector2 m_oSpriteOrigin = Vector2.Zero;
		private bool m_bSnapSpriteToPixelBorder = false;

		private SpriteEffects m_eSpriteEffects;

		//scale factor of object
		private float mScale = 1.0f;

		//final positional offset of bounding sphere
		private Vector3 mBoundingOffset = Vector3.Zero;

		//amount to scale the bounding sphere by
		//makes colissions more accurate if a object's
		//3d model does not fill the bounding sphere
		private float mBoundingRadiusPercentage = 1.0f;

		private CollisionCell2D m_oCollisionCell = null;

		private bool m_bIsInViewFrustum = false;

		private Vector2 m_oNonScaledScreenLocation;
		private Vector2 m_oScaledScreenLocation;

		private BoundingBox m_oOABB;
		private Vector3[] m_aoOABBCorners;

		private BoundingBox m_oAxisAlignedBoundingBox;

		public Model ObjectModel
		{
			get
			{
				return mModel;
			}
			set
			{
				mModel = value;
				//need to update the main bounding sphere for model mesh
				mModel.Root.Transform.Decompose(
					out mRootScale,
					out mRootRotation,
					out mRootTranslation);

				UpdateBoundingSphere();

				//creates an OBBAA (object oriented bounding box, axis aligned)
				//by selecting the min and max points from all
				//the verticies in the model
				Vector3 v3Min = new Vector3(
					float.MaxValue,
					float.MaxValue,
					float.MaxValue);
				Vector3 v3Max = new Vector3(
					float.MinValue,
					float.MinValue,
					float.MinValue);
				foreach (ModelMesh oMesh in mModel.Meshes)
				{
					foreach (ModelMeshPart oMeshPart in oMesh.MeshParts)
					{
						Vector3[] v3Verticies = new Vector3[oMeshPart.NumVertices];
						oMeshPart.VertexBuffer.GetData<Vector3>(oMeshPart.VertexOffset * oMeshPart.VertexBuffer.VertexDeclaration.VertexStride, v3Verticies, 0, oMeshPart.NumVertices, oMeshPart.VertexBuffer.VertexDeclaration.VertexStride);
						for (int i = 0; i < v3Verticies.Length; i++)
						{
							if (v3Verticies[i].X < v3Min.X)
								v3Min.X = v3Verticies[i].X;
							if (v3Verticies[i].Y < v3Min.Y)
								v3Min.Y = v3Verticies[i].Y;
							if (v3Verticies[i].Z < v3Min.Z)
								v3Min.Z = v3Verticies[i].Z;
							if (v3Verticies[i].X > v3Max.X)
								v3Max.X = v3Verticies[i].X;
							if (v3Verticies[i].Y > v3Max.Y)
								v3Max.Y = v3Verticies[i].Y;
							if (v3Verticies[i].Z > v3Max.Z)
								v3Max.Z = v3Verticies[i].Z;
						}
					}
				}
				m_oOABB = new BoundingBox(v3Min, v3Max);
				m_aoOABBCorners = m_oOABB.GetCorners();

				SetupLighting();
			}
		}

		/// <summary>
		/// the 'size' of the game object
		/// used mostly for 3d model objects buy may be used
		/// for sprites for panning/zooming effect
		/// </summary>
		public float ObjectScale
		{
			get
			{
				return mScale;
			}
			set
			{
				if (mScale != value)
				{
					mScale = value;

					//need to update the bounding sphere if the scale is being changed
					UpdateBoundingSphere();
				}
			}
		}


		/// <summary>
		/// offset of boudning sphere/box from center of model
		/// </summary>
		public Vector3 ObjectBoundingOffset
		{
			get
			{
				return mBoundingOffset;
			}
			set
			{
				mBoundingOffset = value;
				UpdateBoundingSphere();
			}
		}


		/// <summary>
		/// Used for colissions
		/// </summary>
		public virtual BoundingSphere ObjectBoundingSphere
		{
			get
			{
				mBoundingSphere.Center.X = FinalPosition.X;
				mBoundingSphere.Center.Y = FinalPosition.Y;
				mBoundingSphere.Center.Z = FinalPosition.Z;

				mBoundingSphere.Center += mBoundingOffset * mScale;
				return mBoundingSphere;
			}
		}

		/// <summary>
		/// returns the object oriented, axis aligned bounding box
		/// only used for model objects or sprites. two dimensional
		/// objects pass -1 and 1 for the z min and max coordinates of
		/// the OOAABB
		/// </summary>
		public BoundingBox ObjectAlignedBoundingBox
		{
			get
			{
				if (ObjectModel != null)
				{
					return m_oOABB;
				}
				else if (mSpriteTexture != null)
				{
					Vector2 v2Size = (m_oSpriteSourceRectangle.HasValue ? new Vector2(m_oSpriteSourceRectangle.Value.Width, m_oSpriteSourceRectangle.Value.Height) : new Vector2(mSpriteTexture.Width, mSpriteTexture.Height)) * 0.5f * ObjectScale;
					v2Size.X *= m_oSpriteBoundingBoxPercentage.X;
					v2Size.Y *= m_oSpriteBoundingBoxPercentage.Y;

					BoundingBox oOOAABB = new BoundingBox();
					oOOAABB.Min.X = mPosition.X - v2Size.X;
					oOOAABB.Min.Y = mPosition.Y - v2Size.Y;
					oOOAABB.Min.Z = -1.0f;

					oOOAABB.Max.X = mPosition.X + v2Size.X;
					oOOAABB.Max.Y = mPosition.Y + v2Size.Y;
					oOOAABB.Max.Z = 1.0f;

					return oOOAABB;
				}
				else return new BoundingBox();
			}
		}

		/// <summary>
		/// the axis aligned bounding box for the object.
		/// not much use for it at the moment
		/// </summary>
		public BoundingBox AxisAlignedBoundingBox
		{
			get
			{
				return m_oAxisAlignedBoundingBox;
			}
		}

		/// <summary>
		/// percent to scale the bounding sphere by
		/// </summary>
		public float ObjectBoundingRadiusPercentage
		{
			get
			{
				return mBoundingRadiusPercentage;
			}
			set
			{
				mBoundingRadiusPercentage = value;
				UpdateBoundingSphere();
			}
		}

		/// <summary>
		/// returns the position used to find the absolute
		/// center of an object world wise. Used internally
		/// to draw the object
		/// </summary>
		public virtual Vector3 FinalPosition
		{
			get
			{
				return mPosition;
			}
		}

		public Texture2D SpriteTexture
		{
			get
			{
				return mSpriteTexture;
			}
			set
			{
				if (value != mSpriteTexture)
				{
					mSpriteTexture = value;
					UpdateDefaultSpriteOrigin();
					UpdateBoundingSphere();
				}
			}
		}

		public bool SnapSpriteToPixelBorder
		{
			get
			{
				return m_bSnapSpriteToPixelBorder;
			}
			set
			{
				m_bSnapSpriteToPixelBorder = value;
			}
		}

		public Rectangle? SpriteSourceRectangle
		{
			get
			{
				return m_oSpriteSourceRectangle;
			}
			set
			{
				if (value != m_oSpriteSourceRectangle)
				{
					m_oSpriteSourceRectangle = value;
					UpdateDefaultSpriteOrigin();
					UpdateBoundingSphere();
				}
			}
		}

		//the sprite's bounding box will be multiplied by the percentage returned by this getter
		public Vector2 SpriteBoundingBoxPercentage
		{
			get
			{
				return m_oSpriteBoundingBoxPercentage;
			}
			set
			{
				if( value != m_oSpriteBoundingBoxPercentage )
				{
					m_oSpriteBoundingBoxPercentage = value;
					m_oSpriteBoundingBoxPercentage.X = MathHelper.Clamp( m_oSpriteBoundingBoxPercentage.X, 0.0001f, 1.0f );
					m_oSpriteBoundingBoxPercentage.Y = MathHelper.Clamp( m_oSpriteBoundingBoxPercentage.Y, 0.0001f, 1.0f );
					UpdateBoundingSphere();
				}
			}
		}

		// by default the sprite is drawn rotating around it's upper left corner.
		// this is set to be the center of the current source rectangle at the moment but it can be changed
		public Vector2 SpriteOrigin
		{
			get
			{
				return m_oSpriteOrigin;
			}
			set
			{
				m_oSpriteOrigin = value;
			}
		}

		public SpriteEffects SpriteEffects
		{
			get
			{
				return m_eSpriteEffects;
			}
			set
			{
				m_eSpriteEffects = value;
			}
		}

		public Vector3 Forward
		{
			get
			{
				return mRotationMatrix.Forward;
			}
		}

		public Vector3 Right
		{
			get
			{
				return mRotationMatrix.Right;
			}
		}

		public Vector3 Up
		{
			get
			{
				return mRotationMatrix.Up;
			}
		}

		public CollisionCell2D CollisionCell
		{
			get
			{
				return m_oCollisionCell;
			}
			set
			{
				m_oCollisionCell = value;
			}
		}

		public bool IsInViewFrustum
		{
			get
			{
				UpdateScreenLocation();
				UpdateInViewFrustum();
				return m_bIsInViewFrustum;
			}
		}

		public Vector2 NonScaledScreenLocation
		{
			get
			{
				UpdateScreenLocation();
				return m_oNonScaledScreenLocation;
			}
		}

		public Vector2 ScaledScreenLocation
		{
			get
			{
				UpdateScreenLocation();
				return m_oScaledScreenLocation;
			}
		}

		private void UpdateInViewFrustum()
		{
			bool bIsInFrustumBasedOnPosition = false;
			if( mSpriteTexture != null )
			{
				Vector2 v2SpriteBounds = new Vector2( mSpriteTexture.Width, mSpriteTexture.Height ) * 0.5f * ObjectScale;
				if( m_oScaledScreenLocation.X + v2SpriteBounds.X > 0 &&
					m_oScaledScreenLocation.X - v2SpriteBounds.X < GameCore.mFixedDrawingWidth &&
					m_oScaledScreenLocation.Y + v2SpriteBounds.Y > 0 &&
					m_oScaledScreenLocation.Y - v2SpriteBounds.Y < GameCore.mFixedDrawingHeight )
				{
					bIsInFrustumBasedOnPosition = true;
				}
			}

			if( ObjectModel != null )
			{
				ContainmentType eSphereContainment = GameCore.mCamera.ViewFrustum.Contains( ObjectBoundingSphere );
				if( eSphereContainment == ContainmentType.Contains || eSphereContainment == ContainmentType.Intersects || bIsInFrustumBasedOnPosition )
				{
					m_bIsInViewFrustum = true;
				}
				else
				{
					m_bIsInViewFrustum = false;
				}
			}
			else if( mSpriteTexture != null )
			{
				m_bIsInViewFrustum = bIsInFrustumBasedOnPosition;
			}
			else //doesn't have a model or sprite just check the x and y of the screen location for now
			{
				if( m_oScaledScreenLocation.X > 0 &&
					m_oScaledScreenLocation.X < GameCore.mFixedDrawingWidth &&
					m_oScaledScreenLocation.Y > 0 &&
					m_oScaledScreenLocation.Y < GameCore.mFixedDrawingHeight )
				{
					m_bIsInViewFrustum = true;
				}
				else
				{
					m_bIsInViewFrustum = false;
				}
			}
		}

		public void UpdateDefaultSpriteOrigin()
		{
			if( m_oSpriteSourceRectangle.HasValue )
			{
				m_oSpriteOrigin = new Vector2( m_oSpriteSourceRectangle.Value.Width * 0.5f, m_oSpriteSourceRectangle.Value.Height * 0.5f );
			}
			else if( mSpriteTexture != null )
			{
				m_oSpriteOrigin = new Vector2( mSpriteTexture.Width * 0.5f, mSpriteTexture.Height * 0.5f );
			}
		}

		private void UpdateScreenLocation()
		{
			m_oNonScaledScreenLocation = GameCore.mCamera.WorldToScreenLocation( mPosition, false, m_bSnapSpriteToPixelBorder );
			m_oScaledScreenLocation = GameCore.mCamera.WorldToScreenLocation( mPosition, true, m_bSnapSpriteToPixelBorder );
		}



		/// <summary>
		/// returns the matrix that transforms the here model
		/// into world space
		/// returns the object's transformation matrix if the model is null
		/// </summary>
		public virtual Matrix GetTransform()
		{
			if (ObjectModel == null)
				return mTransformMatrix;

			return mModel.Root.Transform * mTransformMatrix;
		}

		/// <summary>
		/// Updates the transformation matrix for the model
		/// </summary>
		public void UpdateTransformMatrix()
		{
			bool bIsAnyTransformationUpdated = false;

			if (mLastFinalPosition != FinalPosition) //if object has been set to a new position
			{
				mLastFinalPosition = FinalPosition;
				bIsAnyTransformationUpdated = true;
				mTranslateMatrix = Matrix.CreateTranslation(FinalPosition);
			}

			if (mLastRotation != mRotation)//if object's rotation has changed
			{
				mLastRotation = mRotation;
				bIsAnyTransformationUpdated = true;

				mRotationMatrix = 
					Matrix.CreateRotationX(mRotation.X) * 
					Matrix.CreateRotationY(mRotation.Y) * 
					Matrix.CreateRotationZ(mRotation.Z);
			}

			if (mLastScale != mScale)
			{
				mLastScale = mScale;
				bIsAnyTransformationUpdated = true;
				mScaleMatrix = Matrix.CreateScale(mScale);
			}

			if (bIsAnyTransformationUpdated)
			{
				//create the final transformation matrix that places the game object into the world
				mTransformMatrix = mRotationMatrix * mScaleMatrix * mTranslateMatrix;
				UpdateAxisAlignedBoundingBox();
			}
		}
		
		/// <summary>
		/// draws GameObject's model and/or sprite at its location in the world
		/// if it is alive and in view
		/// </summary>
		public virtual void Draw()
		{
			if( IsInViewFrustum == false || bIsAlive == false )
				return;

			UpdateTransformMatrix();

			if (ObjectModel != null)
			{
				for (int i = 0; i < ObjectModel.Meshes.Count; i++)
				{
					ModelMesh oModelMesh = ObjectModel.Meshes[i];

					for (int j = 0; j < oModelMesh.MeshParts.Count; j++)
					{
						ModelMeshPart oModelMeshPart = oModelMesh.MeshParts[j];
						mVerticiesRendered += oModelMeshPart.NumVertices;
					}


					if (oModelMesh.Effects.Count == 1 &&
						oModelMesh.Effects[0].GetType() == typeof(BasicEffect))
					{
						BasicEffect bEffect = (BasicEffect)oModelMesh.Effects[0];

						bEffect.Alpha = mAlpha;

						Vector3 oldDiffuse = bEffect.DiffuseColor;
						Vector3 oldEmissive = bEffect.EmissiveColor;
						if (mColor != null)
						{
							bEffect.DiffuseColor = mColor.Value;
							bEffect.EmissiveColor = mColor.Value;
						}

						bEffect.World = oModelMesh.ParentBone.Transform * mTransformMatrix;
						bEffect.Projection = GameCore.mCamera.Projection;
						bEffect.View = GameCore.mCamera.View;
						oModelMesh.Draw();

						//restore the colors so the model isn't permanently colored
						bEffect.DiffuseColor = oldDiffuse;
						bEffect.EmissiveColor = oldEmissive;

					}
					else
					{
						for (int j = 0; j < oModelMesh.Effects.Count; j++)
						{
							Effect oEffect = oModelMesh.Effects[j];
							Matrix world = oModelMesh.ParentBone.Transform * mTransformMatrix;
							Matrix projection = GameCore.mCamera.Projection;
							Matrix view = GameCore.mCamera.View;
							oEffect.Parameters["World"].SetValue(world);
							oEffect.Parameters["View"].SetValue(view);
							oEffect.Parameters["Projection"].SetValue(projection);
						}
						oModelMesh.Draw();
					}
				}
			}
			
			//if sprite, draw sprite
			if( mSpriteTexture != null )
			{											
				Vector2 v2SpritePos = NonScaledScreenLocation;

				if( m_bSnapSpriteToPixelBorder )
				{
					v2SpritePos.X = (float)Math.Round( (double)v2SpritePos.X );
					v2SpritePos.Y = (float)Math.Round( (double)v2SpritePos.Y );
				}

				GameCore.mSpriteBatch.Draw( 
					mSpriteTexture,
					v2SpritePos,
					m_oSpriteSourceRectangle,
					mColor == null ? new Color(255,255,255,(int)((float)255*mAlpha)) : new Color(new Vector4(mColor.Value,mAlpha)),
					mRotation.Y,
					m_oSpriteOrigin,
					mScale,
					m_eSpriteEffects,
					0.0f );
			}
		}
		
		/// <summary>
		/// Updates the objects position depending on its current velocity and acceleration
		/// </summary>
		/// <param name="gameTime"></param>
		public virtual void Update( GameTime gameTime )
		{
			float DeltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			mRotation += mRotationalVelocity * DeltaTime;
			
			mVelocity += mAcceleration * DeltaTime;
			mPosition += mVelocity * DeltaTime;

			//maintain consistent data types
			if( float.IsNaN( mPosition.X ) ) mPosition.X = 0.0f;
			if( float.IsNaN( mPosition.Y ) ) mPosition.Y = 0.0f;
			if( float.IsNaN( mPosition.Z ) ) mPosition.Z = 0.0f;
			if( float.IsNaN( mVelocity.X ) ) mVelocity.X = 0.0f;
			if( float.IsNaN( mVelocity.Y ) ) mVelocity.Y = 0.0f;
			if( float.IsNaN( mVelocity.Z ) ) mVelocity.Z = 0.0f;
			if( float.IsNaN( mRotation.X ) ) mRotation.X = 0.0f;
			if( float.IsNaN( mRotation.Y ) ) mRotation.Y = 0.0f;
			if( float.IsNaN( mRotation.Z ) ) mRotation.Z = 0.0f;
			if( float.IsNaN( mRotationalVelocity.X ) ) mRotationalVelocity.X = 0.0f;
			if( float.IsNaN( mRotationalVelocity.Y ) ) mRotationalVelocity.Y = 0.0f;
			if( float.IsNaN( mRotationalVelocity.Z ) ) mRotationalVelocity.Z = 0.0f;
			if( float.IsNaN( mAcceleration.X ) ) mAcceleration.X = 0.0f;
			if( float.IsNaN( mAcceleration.Y ) ) mAcceleration.Y = 0.0f;
			if( float.IsNaN( mAcceleration.Z ) ) mAcceleration.Z = 0.0f;
		}






		/// <summary>
		/// for the object's bounding sphere, the model or sprite is checked
		/// and the sphere's radius fitted to be just big enough to encapsulate
		/// the model or just the radius.x or radius.y if the object is a sprite
		/// </summary>
		public void UpdateBoundingSphere()
		{


			//if a 3D model
			if (ObjectModel != null)
			{
				//reinitialize
				mBoundingSphere.Center.X = 0.0f;
				mBoundingSphere.Center.Y = 0.0f;
				mBoundingSphere.Center.Z = 0.0f;
				mBoundingSphere.Radius = 0.0f;

				//add each mesh's bounding sphere into one
				//bounding sphere for the entire object
				for (int i = 0; i < mModel.Meshes.Count; i++)
				{
					ModelMesh oModelMesh = mModel.Meshes[i];

					if (mBoundingSphere.Radius == 0.0f) //initialize
					{
						mBoundingSphere = oModelMesh.BoundingSphere;
					}
					else //assimilate into the main bounding sphere
					{
						mBoundingSphere = BoundingSphere.CreateMerged(mBoundingSphere, oModelMesh.BoundingSphere);
					}

				}
				mBoundingSphere.Center += FinalPosition;
				mBoundingSphere.Center += mBoundingOffset * mScale;
				mBoundingSphere.Radius *= (mRootScale.X + mRootScale.Y + mRootScale.Z) / 3;
				mBoundingSphere.Radius *= mScale;
				mBoundingSphere.Radius *= mBoundingRadiusPercentage;
			}
			else if (mSpriteTexture != null) //if a sprite
			{
				//get the OOAABB from the sprite and use that to find
				//the perfect bounding sphere
				BoundingBox oSpriteBB = ObjectAlignedBoundingBox;

				mBoundingSphere.Center.X = FinalPosition.X;
				mBoundingSphere.Center.Y = FinalPosition.Y;
				mBoundingSphere.Center.Z = FinalPosition.Z;

				mBoundingSphere.Center += mBoundingOffset * mScale;
				mBoundingSphere.Radius = Math.Max(oSpriteBB.Max.X - oSpriteBB.Min.X, oSpriteBB.Max.Y - oSpriteBB.Min.Y) * 0.5f;
				mBoundingSphere.Radius *= mBoundingRadiusPercentage;
			}
			else // if no 3d model or sprite set the bounding sphere to default values
			{
				mBoundingSphere.Center.X = 0.0f;
				mBoundingSphere.Center.Y = 0.0f;
				mBoundingSphere.Center.Z = 0.0f;
				mBoundingSphere.Center += mBoundingOffset * mScale;
				mBoundingSphere.Radius = 5.0f;

				mBoundingSphere.Center.X = FinalPosition.X;
				mBoundingSphere.Center.Y = FinalPosition.Y;
				mBoundingSphere.Center.Z = FinalPosition.Z;

				mBoundingSphere.Radius *= mScale;
				mBoundingSphere.Radius *= mBoundingRadiusPercentage;
			}
		}

		public void UpdateAxisAlignedBoundingBox()
		{
			if (m_aoOABBCorners == null)
				return;

			Vector3 v3Min = new Vector3(
				float.MaxValue,
				float.MaxValue,
				float.MaxValue);
			Vector3 v3Max = new Vector3(
				float.MinValue,
				float.MinValue,
				float.MinValue);

			for (int i = 0; i < m_aoOABBCorners.Length; i++)
			{
				Vector3 v3Transformed = Vector3.Transform(m_aoOABBCorners[i], mTransformMatrix);
				if (v3Transformed.X < v3Min.X)
					v3Min.X = v3Transformed.X;
				if (v3Transformed.Y < v3Min.Y)
					v3Min.Y = v3Transformed.Y;
				if (v3Transformed.Z < v3Min.Z)
					v3Min.Z = v3Transformed.Z;
				if (v3Transformed.X > v3Max.X)
					v3Max.X = v3Transformed.X;
				if (v3Transformed.Y > v3Max.Y)
					v3Max.Y = v3Transformed.Y;
				if (v3Transformed.Z > v3Max.Z)
					v3Max.Z = v3Transformed.Z;
			}

			m_oAxisAlignedBoundingBox = new BoundingBox(v3Min, v3Max);
		}

		/// <summary>
		/// does some basic lighting preset stuff for lighted models
		/// </summary>
		public virtual void SetupLighting()
		{
			// Loop through each ModelMesh in the Model
			foreach (ModelMesh mesh in mModel.Meshes)
			{
				// Assign the appropriate values to each of the parameters
				foreach (Effect currentEffect in mesh.Effects)
				{
					if (currentEffect.GetType() == typeof(BasicEffect)) 
					{
						BasicEffect bEffect = (BasicEffect)currentEffect;

						bEffect.EnableDefaultLighting();
						bEffect.PreferPerPixelLighting = false;
						bEffect.AmbientLightColor = new Vector3(0.2f, 0.2f, 0.2f);
						
						Vector3 lightDirection = Vector3.Normalize(new Vector3(0f, -0.5f, -1f));

						//Enable the first light
						mDirectionalLight1 = bEffect.DirectionalLight0;
						bEffect.DirectionalLight0.Direction = lightDirection;
						bEffect.DirectionalLight0.DiffuseColor = new Vector3(0.7f, 0.7f, 0.7f);
						bEffect.DirectionalLight0.SpecularColor = new Vector3(0.9f, 0.9f, 0.9f);
						bEffect.DirectionalLight0.Enabled = true;

						//Enable the second light and change the lighting values
						lightDirection = Vector3.Normalize(new Vector3(0.5f, -0.5f, -1));
						mDirectionalLight2 = bEffect.DirectionalLight1;
						bEffect.DirectionalLight1.Direction = lightDirection;
						bEffect.DirectionalLight1.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);
						bEffect.DirectionalLight1.SpecularColor = new Vector3(0.1f, 0.1f, 0.1f);
						bEffect.DirectionalLight1.Enabled = true;

						//Third light is turned off
						mDirectionalLight3 = bEffect.DirectionalLight2;
						bEffect.DirectionalLight2.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// this section stores variables that are used to concat the
		/// transformation matrixes
		/// </summary>
		protected float mLastScale = float.NaN;
		protected Vector3 mLastFinalPosition = Vector3.Zero, mLastRotation = Vector3.Zero;
		protected Matrix mTransformMatrix = Matrix.Identity;
		protected Matrix mRotationMatrix = Matrix.Identity;
		protected Matrix mTranslateMatrix = Matrix.Identity;
		protected Matrix mScaleMatrix = Matrix.Identity;
	}
}
