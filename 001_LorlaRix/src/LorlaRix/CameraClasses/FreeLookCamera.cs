/*
 * Gamepad-driven fly camera. Each frame it reads the assigned player's pad and toggles control
 * with Y. While active, it turns with the right stick, zooms with the right trigger, moves with
 * the left stick, and rises or sinks with the shoulder buttons. It writes the rotation, position
 * and field-of-view fields directly, bypassing the base class dirty flags, so it rebuilds the view
 * and projection itself at the end of Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorlaRix
{
    public class FreeLookCamera : Camera
    {
        private PlayerIndex mPlayer;
        private float mMaxVelocity;
        private GamePadState mPreviousState;

        public float MaxVelocity
        {
            get { return mMaxVelocity; }
            set { mMaxVelocity = value; }
        }
        public PlayerIndex Player
        {
            get { return mPlayer; }
            set { mPlayer = value; }
        }

        public FreeLookCamera(Game game)
            : base(game)
        {
            mPosition = new Vector3(0.0f, 128.0f, 160.0f);
            // Yaw 270 degrees and pitch -30 degrees give a forward of about (0, -0.5, -0.866):
            // looking toward -Z and downward from (0, 128, 160).
            mRotation = new Vector3(MathHelper.ToRadians(-30.0f), MathHelper.ToRadians(270.0f), 0.0f);
            mPlayer = PlayerIndex.One;
            mMaxVelocity = 320;
        }

        public FreeLookCamera(Game game, int viewPortWidth, int viewPortHeight)
            : base(game, viewPortWidth, viewPortHeight)
        {
            mPosition = new Vector3(0.0f, 128.0f, 160.0f);
            mRotation = new Vector3(MathHelper.ToRadians(-30.0f), MathHelper.ToRadians(270.0f), 0.0f);
            mPlayer = PlayerIndex.One;
            mMaxVelocity = 320;
        }

        public override void Update(float fElapsedSeconds)
        {
            base.Update(fElapsedSeconds);
            GamePadState gamePadState = GamePad.GetState(mPlayer, GamePadDeadZone.IndependentAxes);
            if (!gamePadState.IsConnected)
                return;
            // Toggles on release after a press, so holding Y flips the state only once.
            if (gamePadState.Buttons.Y == ButtonState.Released && mPreviousState.Buttons.Y == ButtonState.Pressed)
            {
                Active = !Active;
            }

            if (Active)
            {
                // Turn speed scales with the field of view: full stick for one second turns 1.5
                // radians at 45 degrees, but only about 0.33 radians when zoomed to 10 degrees.
                mRotation.Y += gamePadState.ThumbSticks.Right.X * fElapsedSeconds * 2 * mFieldOfView / 60;
                mRotation.X += gamePadState.ThumbSticks.Right.Y * fElapsedSeconds * 2 * mFieldOfView / 60;
                // Keeps pitch just short of straight up or down so the look direction cannot pass
                // over the vertical.
                if (mRotation.X > MathHelper.ToRadians(89.99f))
                    mRotation.X = MathHelper.ToRadians(89.99f);

                if (mRotation.X < -MathHelper.ToRadians(89.99f))
                    mRotation.X = -MathHelper.ToRadians(89.99f);

                // Trigger released gives 45 degrees; a full pull gives 10 degrees.
                mFieldOfView = 45.0f - 35.0f * gamePadState.Triggers.Right;

                mPosition += mRight * (gamePadState.ThumbSticks.Left.X * mMaxVelocity * fElapsedSeconds);
                mPosition += mForward * (gamePadState.ThumbSticks.Left.Y * mMaxVelocity * fElapsedSeconds);

                if (gamePadState.Buttons.RightShoulder == ButtonState.Pressed)
                    mPosition += Vector3.Up * mMaxVelocity * fElapsedSeconds;
                if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed)
                    mPosition -= Vector3.Up * mMaxVelocity * fElapsedSeconds;
            }

            UpdateView();
            UpdateProjection();
            mPreviousState = gamePadState;
        }
    }
}
