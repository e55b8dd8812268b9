/*
 * Shows a loading screen that works through the game's shared preload work one step per frame,
 * with a progress bar counting the steps. The work lives in static GravityCore state: the
 * msPreLoaders list, the msPreloaderIndex cursor into it, and msDelegateQueue. Preloaders are
 * emptied in index order before any queued delegate runs. When everything is done, the screen
 * stays about half a second and then closes with Visualizer as the next state. A mouse press,
 * Start or A on any gamepad, Space or Enter closes it earlier with the same next state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;

namespace Gravity
{
    public class LoadingContentScreen : Screen
    {
        #region Constants
        /// <summary>
        /// Seconds the finished screen remains open after loading ends, measured against
        /// mTimeThisDisplay.
        /// </summary>
        public const float mTimeToDisplay = 0.5f;
        #endregion

        #region Variables
        public Texture2D mLogoTexture;
        /// <summary>
        /// Accumulates only after preloading is done and while the screen is open.
        /// </summary>
        public float mTimeThisDisplay;
        #endregion

        #region Dialog Members
        Frame m_oMainFrame = null;
        TrackBar m_oTrkProgress = null;
        Label m_oLblStatus = null;
        #endregion

        #region Constructor
        public LoadingContentScreen( Game game )
            : base( 0, 0, GameCore.mFixedDrawingWidth, GameCore.mFixedDrawingHeight, game, null )
        {
            mScreenBlendMode = BlendState.Opaque;

            // Setup Main Dialog GUI
            GUITemplate oGUItem = GameCore.mContent.Load<GUITemplate>( "GUI Templates\\LoadingContent" );
            m_oMainFrame = new Frame( oGUItem.BestBounds );
            // Centres the frame on the fixed drawing area. For example, a width of 1280 and a
            // frame width of 400 give x = 640 - 200 = 440.
            m_oMainFrame.Location = new Point( ( GameCore.mFixedDrawingWidth / 2 - m_oMainFrame.Bounds.Width / 2 ), ( GameCore.mFixedDrawingHeight / 2 - m_oMainFrame.Bounds.Height / 2 ) );
            // Fully transparent background, so only the child controls show.
            m_oMainFrame.BackColor = new Color( 0, 0, 0, 0 );
            m_oMainFrame.ApplyOpacityToChildren = true;
            m_oMainFrame.AutoCreateChildControls( oGUItem );

            // Controls are looked up by name in the template. The as cast yields null if the named
            // control is not a TrackBar, so the following lines rely on the template providing
            // one.
            m_oTrkProgress = m_oMainFrame.AutoCreateDictionary[ "Progress" ] as TrackBar;
            m_oTrkProgress.DrawBackgroundLast = true;
            m_oTrkProgress.ForeColor = new Color( 128, 128, 128 );
            m_oTrkProgress.Minimum = 0;
            m_oTrkProgress.Value = 0;

            m_oLblStatus = m_oMainFrame.AutoCreateDictionary[ "Status" ] as Label;

            // Maximum is the total number of content items in all preloaders plus the queued
            // delegates. For example, two preloaders holding 10 and 5 items plus 3 delegates give
            // 18, and with nothing queued it is 0.
            int nContentLoadCounter = 0;
            for ( int i = 0; i < GravityCore.msPreLoaders.Count; i++ )
            {
                nContentLoadCounter += GravityCore.msPreLoaders[ i ].ContentStack.Count;
            }

            nContentLoadCounter += GravityCore.msDelegateQueue.Count;
            m_oTrkProgress.Maximum = nContentLoadCounter;
        }
        #endregion

        #region LoadContent
        public override void LoadContent()
        {
            mLogoTexture = GameCore.mContent.Load<Texture2D>( "Textures\\AlteredLogo" );
            base.LoadContent();
        }
        #endregion

        #region bPreloadingDone
        /// <summary>
        /// With no preloaders and no queued delegates, this is true from the first frame.
        /// </summary>
        public bool bPreloadingDone()
        {
            if ( GravityCore.msPreloaderIndex >= GravityCore.msPreLoaders.Count &&
                GravityCore.msDelegateQueue.Count == 0 )
            {
                return true;
            }

            return false;
        }
        #endregion

        #region UpdatePreloading
        void UpdatePreloading()
        {
            // Does exactly one unit of work per call. While the current preloader's content stack
            // is non-empty it updates that preloader; otherwise it moves the cursor to the next
            // one. Only after the last preloader does it run a queued delegate.
            if ( GravityCore.msPreloaderIndex < GravityCore.msPreLoaders.Count &&
                GravityCore.msPreLoaders[ GravityCore.msPreloaderIndex ].ContentStack.Count > 0 )
            {
                GravityCore.msPreLoaders[ GravityCore.msPreloaderIndex ].Update();
            }
            else if ( GravityCore.msPreloaderIndex < GravityCore.msPreLoaders.Count )
            {
                GravityCore.msPreloaderIndex++;
            }
            else if ( GravityCore.msDelegateQueue.Count > 0 )
            {
                // The delegate runs while still at the head of the queue and is removed
                // afterwards. So bPreloadingDone still sees it during the call, and if the
                // delegate throws it stays queued.
                GravityCore.msDelegateQueue.Peek()();
                GravityCore.msDelegateQueue.Dequeue();
            }
        }
        #endregion

        #region Render
        public override void Render()
        {
            GameCore.mGraphics.GraphicsDevice.Clear( ClearOptions.Target, Color.Black, 1f, 0 );
            // The frame must be drawn between this Begin and the End below.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();

            base.Render();
        }
        #endregion

        #region ProcessMouse
        public override bool ProcessMouse( MouseEvent mouseEvent, MouseButtons mouseButton )
        {
            if ( mouseEvent == MouseEvent.MousePressed )
            {
                // The state check stops a second Close while the screen is already closing.
                if ( mScreenState != ScreenState.Closing )
                {
                    mNextState = GravityGameStateSwitch.Visualizer;
                    base.Close();
                }
            }

            return base.ProcessMouse( mouseEvent, mouseButton );

        }
        #endregion

        #region Update
        public override GameStateSwitch Update( GameTime gameTime )
        {
            // Each of the four gamepads and the keyboard is checked, so any player can end the
            // loading screen early.
            if ( SensorXNAGamePad.WasStartJustPressed( PlayerIndex.One ) ||
                SensorXNAGamePad.WasAJustPressed( PlayerIndex.One ) ||
                SensorXNAGamePad.WasStartJustPressed( PlayerIndex.Two ) ||
                SensorXNAGamePad.WasAJustPressed( PlayerIndex.Two ) ||
                SensorXNAGamePad.WasStartJustPressed( PlayerIndex.Three ) ||
                SensorXNAGamePad.WasAJustPressed( PlayerIndex.Three ) ||
                SensorXNAGamePad.WasStartJustPressed( PlayerIndex.Four ) ||
                SensorXNAGamePad.WasAJustPressed( PlayerIndex.Four ) ||
                SensorXNAKeyboard.WasKeyJustPressed( Keys.Space ) ||
                SensorXNAKeyboard.WasKeyJustPressed( Keys.Enter ) )
            {
                if ( mScreenState != ScreenState.Closing )
                {
                    mNextState = GravityGameStateSwitch.Visualizer;
                    base.Close();
                }
            }

            if ( mScreenState == ScreenState.Open )
            {
                if ( bPreloadingDone() == false )
                {
                    UpdatePreloading();
                    // One step runs per frame, so the bar advances by one each frame until loading
                    // is done.
                    m_oTrkProgress.Value = m_oTrkProgress.Value + 1;

                    // Checked again right after the step, so the status text changes on the same
                    // frame the last work finishes.
                    if ( bPreloadingDone() == true )
                    {
                        m_oLblStatus.Text = "All Content Loaded!";
                    }
                }
                else
                {
                    // At 60 frames per second each frame adds about 0.0167 seconds, so the close
                    // comes after roughly half a second.
                    mTimeThisDisplay += ( float ) gameTime.ElapsedGameTime.TotalSeconds;

                    if ( mTimeThisDisplay > mTimeToDisplay )
                    {
                        mNextState = GravityGameStateSwitch.Visualizer;
                        base.Close();
                    }
                }
            }

            return base.Update( gameTime );
        }
        #endregion
    }
}
