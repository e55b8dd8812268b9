/*
 * Orthographic camera whose visible area is a width-by-height rectangle, scaled by a zoom factor
 * and shifted by an X/Y offset. Setters mark the projection dirty. The overridden UpdateProjection
 * rebuilds the projection off-centre from those values and marks the frustum dirty, and the base
 * Update then rebuilds the frustum in the same pass. The constructors aim the camera down -Z with
 * Y up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorlaRix
{
    public class OrthoCamera : Camera
    {
        protected float mXOffset;
        protected float mYOffset;
        /// <summary>
        /// Multiplies both width and height, so larger values show more of the world.
        /// </summary>
        protected float mZoomFactor = 1.0f;
        protected float mWidth = 2.0f;
        protected float mHeight = 2.0f;

        public float ViewPortXOffset
        {
            get { return mXOffset; }
            set { mXOffset = value; bProjectionUpdateNeeded = true; }
        }
        public float ViewPortYOffset
        {
            get { return mYOffset; }
            set { mYOffset = value; bProjectionUpdateNeeded = true; }
        }
        public float ViewPortWidth
        {
            get { return mWidth; }
            set { mWidth = value; bProjectionUpdateNeeded = true; }
        }
        public float ViewPortHeight
        {
            get { return mHeight; }
            set { mHeight = value; bProjectionUpdateNeeded = true; }
        }
        public float ViewPortZoomFactor
        {
            get { return mZoomFactor; }
            set 
            {
                if (mZoomFactor != value)
                {
                    mZoomFactor = value;
                    bProjectionUpdateNeeded = true;
                    // Clamped so the view rectangle never collapses to zero size; setting the
                    // current value again changes nothing.
                    if (mZoomFactor < 0.000005f)
                        mZoomFactor = 0.000005f;
                }
            }
        }
        public float MaxXExtent
        {
            // Example: width 4, zoom 1.5 and X offset 1 give MaxX 4 and MinX -2; UpdateProjection
            // uses these same edges.
            get { return (mWidth) * ViewPortZoomFactor/2 + mXOffset; }
        }
        public float MinXExtent
        {
            get { return -(mWidth) * ViewPortZoomFactor / 2.0f + mXOffset; }
        }
        public float MaxYExtent
        {
            get { return (mHeight) * ViewPortZoomFactor / 2.0f + mYOffset; }
        }
        public float MinYExtent
        {
            get { return -(mHeight) * ViewPortZoomFactor / 2.0f + mYOffset; }
        }

        public OrthoCamera(Game game)
            : base(game)
        {
            // Height stays 2 and width follows the back buffer aspect, e.g. 1280 by 720 gives a
            // width of 3.556.
            mWidth = ((float)GameCore.mGraphics.PreferredBackBufferWidth / (float)GameCore.mGraphics.PreferredBackBufferHeight) * mHeight;
            // Centred projection, since the offsets are still zero at this point.
            mProjection = Matrix.CreateOrthographic(mWidth * mZoomFactor, mHeight * mZoomFactor, NearClip, FarClip);
            bViewFrustumUpdateNeeded = true;
            // Yaw -90 degrees gives forward (0,0,-1), right (1,0,0) and up (0,1,0). Going through
            // the property raises the view flags, so the view is rebuilt on Initialize or the
            // first Update.
            this.Rotation = new Vector3(0.0f, MathHelper.ToRadians(-90.0f), 0.0f);
        }

        public OrthoCamera(Game game, float viewPortWidth, float viewPortHeight)
            : base(game, viewPortWidth, viewPortHeight)
        {
            mWidth = viewPortWidth;
            mHeight = viewPortHeight;
            mProjection = Matrix.CreateOrthographic(mWidth * mZoomFactor, mHeight * mZoomFactor, NearClip, FarClip);
            bViewFrustumUpdateNeeded = true;
            this.Rotation = new Vector3(0.0f, MathHelper.ToRadians(-90.0f), 0.0f);
        }

        public override void UpdateProjection()
        {
            mProjection = Matrix.CreateOrthographicOffCenter((-mWidth) * mZoomFactor / 2.0f+ mXOffset, mWidth * mZoomFactor / 2.0f + mXOffset, (-mHeight) * mZoomFactor / 2.0f+ mYOffset, mHeight * mZoomFactor / 2.0f + mYOffset, NearClip, FarClip);
            bViewFrustumUpdateNeeded = true;
        }
    }
}
