/*
 * Perspective camera component that turns a position and a yaw/pitch rotation into view,
 * projection and frustum matrices, and converts points between world and screen space. Property
 * setters only store a value and raise dirty flags. The matrices are rebuilt lazily in Update, in
 * the order view, projection, frustum, because the frustum is built from the product of the other
 * two. Initialize builds all three once so they hold current values before the first Update.
 * Subclasses override UpdateView, UpdateProjection or Update to change how the matrices are formed
 * or driven. Frustum culling and the screen conversions read the current View and Projection.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorlaRix
{
    public class Camera : GameComponent
    {
        /// <summary>
        /// Default aspect ratio only; both constructors overwrite it.
        /// </summary>
        protected float mAspectRatioValue = 16.0f / 9.0f;
        protected bool bActive = true;
        /// <summary>
        /// Field of view is held in degrees (45 here) and is converted to radians only when the
        /// projection matrix is built.
        /// </summary>
        protected float mFieldOfView = MathHelper.ToDegrees(MathHelper.PiOver4);
        protected float mNearClip = 1.0f;
        protected float mFarClip = 1000.0f;
        /// <summary>
        /// Extra transform multiplied after the base view in the View property, so frustum checks
        /// and screen conversions see it, while UpdateView never touches it.
        /// </summary>
        protected Matrix mViewOffsetMatrix = Matrix.Identity;

        protected Matrix mView;
        protected Matrix mProjection;
        protected BoundingFrustum mViewFrustum;
        protected Vector3 mPosition;
        protected Vector3 mRotation;
        protected Vector3 mForward;
        protected Vector3 mRight;
        protected Vector3 mUp;

        /// <summary>
        /// Dirty flags raised by the property setters and cleared by Update once the matching
        /// matrix has been rebuilt.
        /// </summary>
        protected bool bViewUpdateNeeded = false;
        protected bool bProjectionUpdateNeeded = false;
        protected bool bViewFrustumUpdateNeeded = false;

        //used in ViewFrustum checks
        private static BoundingSphere mTestBoundingSphere;

        public bool Active
        {
            get { return bActive; }
            set { 
                bActive = value; 
            }
        }
        public Matrix Projection
        {
            get { return mProjection; }
        }
        /// <summary>
        /// Changing a clip plane invalidates the projection and the frustum built from it; the view
        /// stays valid. The same holds for AspectRatio and FieldOfView below.
        /// </summary>
        public float NearClip
        {
            get { return mNearClip; }
            set { mNearClip = value; bProjectionUpdateNeeded = true; bViewFrustumUpdateNeeded = true; }
        }
        public float FarClip
        {
            get { return mFarClip; }
            set { mFarClip = value; bProjectionUpdateNeeded = true; bViewFrustumUpdateNeeded = true; }
        }
        public float AspectRatio
        {
            get { return mAspectRatioValue; }
            set { mAspectRatioValue = value; bProjectionUpdateNeeded = true; bViewFrustumUpdateNeeded = true; }
        }
        public float FieldOfView
        {
            get { return mFieldOfView; }
            set { mFieldOfView = value; bProjectionUpdateNeeded = true; bViewFrustumUpdateNeeded = true; }
        }
        public Matrix View
        {
            // The offset is applied after the camera's own view transform; with the default
            // identity offset this is just mView.
            get { return mView * mViewOffsetMatrix; }
        }
        public Matrix ViewOffsetMatrix
        {
            get { return mViewOffsetMatrix; }
            set { mViewOffsetMatrix = value; }
        }
        public Vector3 Position
        {
            get { return mPosition; }
            // Position and rotation changes mark the view and the frustum for rebuilding; the
            // projection is unaffected.
            set { mPosition = value; bViewUpdateNeeded = true; bViewFrustumUpdateNeeded = true; }
        }
        public Vector3 Rotation
        {
            get { return mRotation; }
            set { mRotation = value; bViewUpdateNeeded = true; bViewFrustumUpdateNeeded = true; }
        }
        public BoundingFrustum ViewFrustum
        {
            get { return mViewFrustum; }
        }
        public Vector3 Forward
        {
            get { return mForward; }
        }
        public Vector3 Right
        {
            get { return mRight; }
        }
        public Vector3 Up
        {
            get { return mUp; }
        }

        public Camera(Game game)
            : base(game)
        {
            // Aspect ratio comes from the preferred back buffer size, e.g. 1280 by 720 gives
            // 1.778, so GameCore.mGraphics must be set before a camera is built this way.
            mAspectRatioValue = (float)GameCore.mGraphics.PreferredBackBufferWidth / (float)GameCore.mGraphics.PreferredBackBufferHeight;
            // Initial matrices give View and Projection a value before Initialize runs; the
            // projection's clip values 1 and 1000 match the field defaults.
            mView = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), Vector3.Up);
            mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFieldOfView), mAspectRatioValue, 1.0f, 1000.0f);
        }
        public Camera(Game game, float viewPortWidth, float viewPortHeight)
            : base(game)
        {
            // Aspect ratio comes from the caller's viewport size, e.g. 800 by 600 gives 1.333.
            mAspectRatioValue = viewPortWidth / viewPortHeight;
            mView = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), Vector3.Up);
            mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFieldOfView), mAspectRatioValue, 1.0f, 1000.0f);
        }

        public override void Initialize()
        {
            // Order matters: the frustum is built from View * Projection, so both must be current
            // first.
            UpdateView();
            UpdateProjection();
            UpdateViewFrustum();
        }

        /// <summary>
        /// Called whenever the view needs to be updated (such as after translation or rotation)
        /// </summary>
        public virtual void UpdateView()
        {
            // Rotation.Y acts as yaw and Rotation.X as pitch, both in radians; Rotation.Z is not
            // read.
            float sina = (float)Math.Sin((double)mRotation.Y);
            float cosa = (float)Math.Cos((double)mRotation.Y);

            float sinb = (float)Math.Sin((double)mRotation.X);
            float cosb = (float)Math.Cos((double)mRotation.X);

            // Forward comes from the two angles as a unit vector: yaw 0 and pitch 0 give (1,0,0).
            // Right stays horizontal and ignores pitch, giving (0,0,1) at yaw 0. Up is derived
            // from both so the basis stays orthogonal; here it works out to (0,1,0).
            mForward = new Vector3(cosb * cosa, sinb, cosb * sina);
            mRight = new Vector3(-sina, 0, cosa);
            mUp = -Vector3.Cross(mForward, mRight);

            // The target is one unit along Forward from the current position.
            mView = Matrix.CreateLookAt(mPosition, mPosition + mForward, mUp);
        }

        /// <summary>
        /// Called whenever the projection needs to be updated (such as after changing field of view)
        /// </summary>
        public virtual void UpdateProjection()
        {
            // Uses the current clip planes, unlike the constructors, which fix them at 1 and 1000.
            mProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(mFieldOfView), mAspectRatioValue, mNearClip, mFarClip);
        }

        /// <summary>
        /// Called whenever the view frustum needs to be updated (for view frustum culling).
        /// Note that mViewFrustum is never null, it should always be instantiated in this method.
        /// </summary>
        public virtual void UpdateViewFrustum()
        {
            // Built from the View property, so the view offset is included.
            mViewFrustum = new BoundingFrustum(View * Projection);
        }

        public override void Update(GameTime time)
        {
            // Converts game time to seconds so subclasses only need to override the float
            // overload.
            Update((float)time.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Main update method
        /// </summary>
        /// <param name="fElapsedSeconds">Seconds elapsed since last update</param>
        public virtual void Update(float fElapsedSeconds)
        {
            // Rebuilds only what the setters marked dirty; the frustum comes last because it
            // depends on the other two.
            if (bViewUpdateNeeded)
            {
                UpdateView();
                bViewUpdateNeeded = false;
            }

            if (bProjectionUpdateNeeded)
            {
                UpdateProjection();
                bProjectionUpdateNeeded = false;
            }

            if (bViewFrustumUpdateNeeded)
            {
                UpdateViewFrustum();
                bViewFrustumUpdateNeeded = false;
            }
        }

        /// <summary>
        /// Determines if the model is in view of the camera. Resets mTestBoundingSphere every call.
        /// </summary>
        /// <param name="model">Model to check</param>
        /// <param name="position">Position of the model</param>
        /// <param name="scale">Scale of the model</param>
        /// <returns></returns>
        public bool IsModelInViewFrustum(Model model, Vector3 position, float scale)
        {
            // Returns false when there is no model or no frustum yet.
            if (model != null && mViewFrustum!=null)
            {
                // The sphere is static and shared by every camera, so it is reset to a zero-radius
                // sphere at the origin. Because merging starts from this point, the result also
                // encloses the model's local origin.
                mTestBoundingSphere.Center.X = 0.0f;
                mTestBoundingSphere.Center.Y = 0.0f;
                mTestBoundingSphere.Center.Z = 0.0f;
                mTestBoundingSphere.Radius = 0.0f;

                for (int t = 0; t < model.Meshes.Count; t++)
                {
                    ModelMesh mesh = model.Meshes[t];
                    mTestBoundingSphere = BoundingSphere.CreateMerged(mTestBoundingSphere, mesh.BoundingSphere);
                }
                // Applies uniform scale and translation only; model rotation is not taken into
                // account. Example: a merged sphere centred at (1,0,0) with radius 2, scale 3 and
                // position (10,0,0) becomes centre (13,0,0) with radius 6.
                mTestBoundingSphere.Center.X = mTestBoundingSphere.Center.X * scale + position.X;
                mTestBoundingSphere.Center.Y = mTestBoundingSphere.Center.Y * scale + position.Y;
                mTestBoundingSphere.Center.Z = mTestBoundingSphere.Center.Z * scale + position.Z;
                mTestBoundingSphere.Radius *= scale;

                ContainmentType ctResult = mViewFrustum.Contains(mTestBoundingSphere);
                // A sphere that only partly overlaps the frustum still counts as visible.
                if (ctResult == ContainmentType.Contains || ctResult == ContainmentType.Intersects)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Takes a vector3 in world space and gets a location in screen space (For perspective cameras).
        /// Gets a physical location with subpixel accuracy where the world location given is drawn on the screen. 
        /// Assumes no rotation about the z axis
        /// </summary>
        /// <param name="worldLocation">World location to convert to screenspace</param>
        /// <param name="scaleForFullScreen">If true, scales the output to the fixed drawing size when in full screen</param>
        /// <param name="snapToPixelBorder">If true, will round the output to the nearest whole number</param>
        /// <returns></returns>
        public Vector2 WorldToScreenLocation(Vector3 worldLocation, bool scaleForFullScreen, bool snapToPixelBorder)
        {
            // Projects with an identity world matrix, so worldLocation must already be in world
            // space; the projected depth (Z) is dropped on return.
            Vector3 screenLoc = GameCore.GraphicsDevice.Viewport.Project(worldLocation, Projection, View, Matrix.Identity);
            if (GameCore.mGraphics!=null && GameCore.mGraphics.IsFullScreen)
            {
                if (scaleForFullScreen)
                {
                    // In full screen, maps back buffer pixels to the fixed drawing size, e.g. x
                    // 960 on a 1920-wide back buffer with a 1280-wide drawing size becomes 640.
                    // Outside full screen the flag has no effect.
                    screenLoc.X = (screenLoc.X / (float)GameCore.mGraphics.PreferredBackBufferWidth) * GameCore.mFixedDrawingWidth;
                    screenLoc.Y = (screenLoc.Y / (float)GameCore.mGraphics.PreferredBackBufferHeight) * GameCore.mFixedDrawingHeight;
                }
            }

            if (snapToPixelBorder)
            {
                // Math.Round rounds halves to even by default, so 10.5 snaps to 10 and 11.5 to 12.
                screenLoc.X = (float)Math.Round(screenLoc.X);
                screenLoc.Y = (float)Math.Round(screenLoc.Y);
            }
            return new Vector2(screenLoc.X, screenLoc.Y);
        }
        /// <summary>
        /// Defaults: full-screen scaling on, no snapping.
        /// </summary>
        public Vector2 WorldToScreenLocation(Vector3 worldLocation)
        {
            return WorldToScreenLocation(worldLocation, true, false);
        }
        public Vector2 WorldToScreenLocation(Vector3 worldLocation, bool scaleForFullScreen)
        {
            return WorldToScreenLocation(worldLocation, scaleForFullScreen, false);
        }


        /// <summary>
        /// Takes a screen location and returns a converted world coordinate
        /// </summary>
        /// <param name="screenLocation"></param>
        /// <returns></returns>
        public Vector3 ScreenToWorldLocation(Vector2 screenLocation)
        {
            // Goes through the Vector3 overload, which turns full-screen scaling on by default.
            return ScreenToWorldLocation(UtilityFunctions.Vec2ToVec3(screenLocation));
        }
        public Vector3 ScreenToWorldLocation(Vector2 screenLocation, bool scaleForFullScreen)
        {
            return ScreenToWorldLocation(UtilityFunctions.Vec2ToVec3(screenLocation), scaleForFullScreen);
        }
        public Vector3 ScreenToWorldLocation(Vector3 screenLocation)
        {
            return ScreenToWorldLocation(screenLocation, true);
        }
        public Vector3 ScreenToWorldLocation(Vector3 screenLocation, bool scaleForFullScreen)
        {
            if (GameCore.mGraphics != null && GameCore.mGraphics.IsFullScreen)
            {
                if (scaleForFullScreen)
                {
                    // Inverse of the scaling in WorldToScreenLocation: x 640 on a 1280-wide
                    // drawing size maps back to 960 on a 1920-wide back buffer.
                    screenLocation.X = (screenLocation.X / GameCore.mFixedDrawingWidth) * GameCore.mGraphics.PreferredBackBufferWidth;
                    screenLocation.Y = (screenLocation.Y / GameCore.mFixedDrawingHeight) * GameCore.mGraphics.PreferredBackBufferHeight;
                }
            }
            // The input's Z selects the depth for Unproject, from the near plane at 0 to the far
            // plane at 1.
            return GameCore.GraphicsDevice.Viewport.Unproject(screenLocation, Projection, View, Matrix.Identity);
        }
    }
}
