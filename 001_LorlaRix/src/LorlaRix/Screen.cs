/*
 * Runs a screen's open/close fade as a small state machine and passes work on to an optional
 * overlay screen. Open and Close only set request flags or the state. The fade itself moves on in
 * UpdateFade, reached from Update or UpdateOpening, so a request takes effect on the next update.
 * Update, Render and the input methods pass on to the overlay. Update hands mNextState to the
 * caller only after a requested close has finished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorlaRix.Sensor;

namespace LorlaRix
{
    public enum ScreenState
    {
        Closed,
        Open,
        Closing,
        /// <summary>
        /// Open, with another screen shown over it
        /// </summary>
        Overlay
    }

    /// <summary>
    /// A full screen or a dialog over one: opens and closes with a fade, can hold an overlay screen,
    /// and tells the game which state to switch to once it has closed.
    /// </summary>
    public class Screen
    {
        /// <summary>
        /// Fraction of the open/close fade done per second
        /// </summary>
        public const float mc_fOpenSpeed = 4.0f;

        protected Game mGame;
        protected Rectangle mBounds;
        protected ScreenState mScreenState = ScreenState.Closed;
        /// <summary>
        /// Fade progress from 0 (closed) to 1 (open); at mc_fOpenSpeed 4 a full fade takes 0.25 s,
        /// about 15 frames at 60 frames per second.
        /// </summary>
        protected float mPercentOpened = 0.0f;
        protected BlendState mScreenBlendMode = BlendState.NonPremultiplied;

        /// <summary>
        /// Returned by Update once a requested close has finished, and again on every later update
        /// until Open, Activate or Deactive clears the close request.
        /// </summary>
        public GameStateSwitch mNextState = GameStateSwitch.None;

        private Screen m_oOverlay = null;
        private Screen m_oParentScreen = null;
        private bool m_bOpenRequested = false;
        /// <summary>
        /// Lets Update report mNextState only for a close that was asked for, not for a screen that
        /// merely starts out closed.
        /// </summary>
        private bool m_bCloseRequested = false;

        #region Constructors

        public Screen(int x, int y, int width, int height, Game game)
            : this(x, y, width, height, game, null)
        {
        }

        public Screen(int x, int y, int width, int height, Game game, Screen parent)
        {
            mBounds = new Rectangle(x, y, width, height);
            mGame = game;
            m_oParentScreen = parent;
        }

        #endregion

        #region Properties

        public Rectangle Bounds
        {
            get { return mBounds; }
        }

        public ScreenState ScreenState
        {
            get
            {
                // Overlay is reported only while the stored state is Open; a closing screen with
                // an overlay still reports Closing.
                if (m_oOverlay != null && mScreenState == ScreenState.Open)
                    return ScreenState.Overlay;
                return mScreenState;
            }
        }

        public Screen Overlay
        {
            get { return m_oOverlay; }
            set { m_oOverlay = value; }
        }

        public Screen ParentScreen
        {
            get { return m_oParentScreen; }
            set { m_oParentScreen = value; }
        }

        #endregion

        #region Opening and Closing

        public void Open()
        {
            m_bOpenRequested = true;
            m_bCloseRequested = false;
        }

        /// <summary>
        /// On a screen still Closed, a pending Open is cancelled and the next Update returns
        /// mNextState at once; otherwise the fade runs down from the current mPercentOpened.
        /// </summary>
        public void Close()
        {
            if (mScreenState == ScreenState.Closed)
            {
                m_bOpenRequested = false;
            }
            else
            {
                mScreenState = ScreenState.Closing;
            }
            m_bCloseRequested = true;
        }

        /// <summary>
        /// Skips the fade, so the next Update already sees Closed with a close request and returns
        /// mNextState.
        /// </summary>
        public void CloseInstantly()
        {
            mScreenState = ScreenState.Closed;
            mPercentOpened = 0.0f;
            m_bOpenRequested = false;
            m_bCloseRequested = true;
        }

        /// <summary>
        /// Moves the open/close fade on (of this screen and its overlay)
        /// </summary>
        public void UpdateOpening(GameTime gameTime)
        {
            UpdateFade(gameTime);

            if (m_oOverlay != null)
                m_oOverlay.UpdateOpening(gameTime);
        }

        private void UpdateFade(GameTime gameTime)
        {
            // For example 4 × 0.0167 s ≈ 0.067 per frame at 60 frames per second.
            float fStep = mc_fOpenSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A pending open wins over Closing but only switches the state this call;
            // mPercentOpened keeps its value and grows from the next call, so reopening mid-close
            // resumes from the current fraction.
            if (m_bOpenRequested)
            {
                m_bOpenRequested = false;
                mScreenState = ScreenState.Open;
            }
            else if (mScreenState == ScreenState.Open)
            {
                mPercentOpened = MathHelper.Min(mPercentOpened + fStep, 1.0f);
            }
            else if (mScreenState == ScreenState.Closing)
            {
                mPercentOpened = MathHelper.Max(mPercentOpened - fStep, 0.0f);
                // MathHelper.Max clamps to exactly 0.0f, so this equality test is reached.
                if (mPercentOpened == 0.0f)
                    mScreenState = ScreenState.Closed;
            }
        }

        #endregion

        #region Virtual Methods

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Clears both requests too, so a close left over from an earlier use cannot make Update
        /// return a stale mNextState.
        /// </summary>
        public virtual void Activate()
        {
            mScreenState = ScreenState.Closed;
            mPercentOpened = 0.0f;
            m_bOpenRequested = false;
            m_bCloseRequested = false;
        }

        public virtual void Deactive()
        {
            mScreenState = ScreenState.Closed;
            mPercentOpened = 0.0f;
            m_bOpenRequested = false;
            m_bCloseRequested = false;
        }

        /// <summary>
        /// Updates the fade and the overlay; returns the overlay's switch, or this screen's next state once it has closed
        /// </summary>
        public virtual GameStateSwitch Update(GameTime gameTime)
        {
            UpdateFade(gameTime);

            if (m_oOverlay != null)
            {
                // This screen's fade has already moved; a switch reported by the overlay takes
                // precedence over this screen's own.
                GameStateSwitch eOverlaySwitch = m_oOverlay.Update(gameTime);
                if (eOverlaySwitch != GameStateSwitch.None)
                    return eOverlaySwitch;
            }

            if (m_bCloseRequested && mScreenState == ScreenState.Closed)
                return mNextState;

            return GameStateSwitch.None;
        }

        public virtual void BeginRender()
        {
        }

        /// <summary>
        /// Draws the overlay over this screen
        /// </summary>
        public virtual void Render()
        {
            if (m_oOverlay != null)
            {
                m_oOverlay.BeginRender();
                m_oOverlay.Render();
                m_oOverlay.EndRender();
            }
        }

        public virtual void EndRender()
        {
        }

        public virtual bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            // While an overlay exists it alone gets the mouse and its result is passed back; with
            // none the base returns false.
            if (m_oOverlay != null)
                return m_oOverlay.ProcessMouse(mouseEvent, mouseButton);
            return false;
        }

        public virtual void ProcessKeyboard(KeyboardEvent keyboardEvent, Keys key)
        {
            if (m_oOverlay != null)
                m_oOverlay.ProcessKeyboard(keyboardEvent, key);
        }

        #endregion
    }
}
