/*
 * Shows a centred, bordered how-to-play panel that pages through three sub-frames built from GUI
 * templates, sliding them in and out with SlidingControlFader animators. LoadContent has to run
 * before Activate, because Activate uses the labels and sub-frames that LoadContent creates.
 * Update treats A or Enter as forward and B or Backspace as back, switches the visible page and
 * the label texts, and sets the next game state and closes when moving past either end.
 * BeginRender scales every frame's opacity by how far the screen has opened.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Graphics;
using LorlaRix.Sensor;

namespace Gravity
{
	public class HowToPlayScreen : Screen
	{
		#region Variables

		private const int mc_nWidth = 650;
		private const int mc_nHeight = 500;

		/// <summary>
		/// Centres the panel in the fixed drawing area; for example, a width of 1280 gives X = 640
		/// - 325 = 315.
		/// </summary>
		static readonly Point mc_oNormalTopLeft = new Point( GameCore.mFixedDrawingWidth / 2 - mc_nWidth / 2,
			GameCore.mFixedDrawingHeight / 2 - mc_nHeight / 2 );

		Frame m_oMainFrame;
		List<Frame> m_oSubFrames = new List<Frame>();

		/// <summary>
		/// Index into m_oSubFrames of the page being shown; it goes past 0..2 only when the screen
		/// closes, and Activate resets it.
		/// </summary>
		int m_nVisibleSubFrame = 0;

		Label m_oLblBack;
		Label m_oLblNext;

		/// <summary>
		/// State reported when the user leaves from either end; it defaults to the main menu and is
		/// public so callers can change it.
		/// </summary>
		public GameStateSwitch mFutureGameState = GravityGameStateSwitch.MainMenu;

		#endregion
		#region Logic

		public HowToPlayScreen( Game game )
			: base( 0, 0, 1, 1, game, null )
		{
			mBounds.X = mc_oNormalTopLeft.X;
			mBounds.Y = mc_oNormalTopLeft.Y;
			mBounds.Width = mc_nWidth;
			mBounds.Height = mc_nHeight;

			mScreenBlendMode = BlendState.NonPremultiplied;
		}

		public override void Activate()
		{
			base.Activate();

			// Clears any state left over from the last time the screen closed.
			mNextState = GameStateSwitch.None;

			m_oLblBack.Text = "Close";
			m_oLblNext.Text = "Next";
			m_nVisibleSubFrame = 0;

			// Shows the first page and hides the others; FinishNow jumps each fader to its end
			// state, so reopening shows page one without animation.
			for ( int i = 0; i < m_oSubFrames.Count; ++i )
			{
				if ( m_nVisibleSubFrame == i )
				{
					( m_oSubFrames[i].ControlAnimator as SlidingControlFader ).FadeIn();
				}
				else
				{
					( m_oSubFrames[i].ControlAnimator as SlidingControlFader ).FadeOut();
				}

				( m_oSubFrames[i].ControlAnimator as SlidingControlFader ).FinishNow();
			}
		}

		public override void LoadContent()
		{
			GUITemplate oTemplate = GameCore.mContent.Load<GUITemplate>( @"GUI Templates\HowToPlay" );

			m_oMainFrame = new Frame( Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight );
			m_oMainFrame.AutoCreateChildControls( oTemplate );

			m_oMainFrame.BackColor = new Color( 0, 0, 0, 200 );
			m_oMainFrame.DrawBorder = true;
			m_oMainFrame.BorderSize = 10;
			m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

			// Labels are looked up by name from the main template; the as-cast yields null if the
			// control is not a Label.
			m_oLblBack = m_oMainFrame.AutoCreateDictionary[ "BackLabel" ] as Label;
			m_oLblNext = m_oMainFrame.AutoCreateDictionary[ "NextLabel" ] as Label;

			// All three pages use the same HowToPlayPanel bounds and parent, so they overlap
			// exactly and only the fader decides which one is visible; the order they are added
			// sets their page index.
			Frame oMainSubFrame = new Frame( oTemplate.ConfigDictionary[ "HowToPlayPanel" ].Bounds, m_oMainFrame );
			oMainSubFrame.AutoCreateChildControls( GameCore.mContent.Load<GUITemplate>( @"GUI Templates\HowToPlaySub1" ) );
			oMainSubFrame.ApplyOpacityToChildren = true;

			oMainSubFrame.ControlAnimator = new SlidingControlFader( 25, 0.25f );
			( oMainSubFrame.ControlAnimator as SlidingControlFader ).FadeIn();
			( oMainSubFrame.ControlAnimator as SlidingControlFader ).FinishNow();

			m_oSubFrames.Add( oMainSubFrame );

			Frame oEditorSubFrame = new Frame( oTemplate.ConfigDictionary[ "HowToPlayPanel" ].Bounds, m_oMainFrame );
			oEditorSubFrame.AutoCreateChildControls( GameCore.mContent.Load<GUITemplate>( @"GUI Templates\HowToPlaySub2" ) );
			oEditorSubFrame.ApplyOpacityToChildren = true;

			oEditorSubFrame.ControlAnimator = new SlidingControlFader( 25, 0.25f );
			( oEditorSubFrame.ControlAnimator as SlidingControlFader ).FadeOut();
			( oEditorSubFrame.ControlAnimator as SlidingControlFader ).FinishNow();

			m_oSubFrames.Add( oEditorSubFrame );

			Frame oCreditSubFrame = new Frame( oTemplate.ConfigDictionary[ "HowToPlayPanel" ].Bounds, m_oMainFrame );
			oCreditSubFrame.AutoCreateChildControls( GameCore.mContent.Load<GUITemplate>( @"GUI Templates\HowToPlaySub3" ) );
			oCreditSubFrame.ApplyOpacityToChildren = true;

			oCreditSubFrame.ControlAnimator = new SlidingControlFader( 25, 0.25f );
			( oCreditSubFrame.ControlAnimator as SlidingControlFader ).FadeOut();
			( oCreditSubFrame.ControlAnimator as SlidingControlFader ).FinishNow();

			m_oSubFrames.Add( oCreditSubFrame );

			base.LoadContent();
		}

		public override void BeginRender()
		{
			// Once the screen is open and fully opaque, nothing is left to adjust.
			if ( ScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1 )
				return;

			m_oMainFrame.Opacity = mPercentOpened;

			for ( int i = 0; i < m_oMainFrame.Controls.Count; ++i )
			{
				m_oMainFrame.Controls[i].Opacity = mPercentOpened;
			}

			for ( int i = 0; i < m_oSubFrames.Count; ++i )
			{
				// Multiplying by the fader's target opacity keeps hidden pages hidden while the
				// screen fades; for example, half opened gives 0.5 for the shown page and 0 for
				// the others.
				m_oSubFrames[i].Opacity = mPercentOpened * ( m_oSubFrames[i].ControlAnimator as SlidingControlFader ).mTargetOpactiy;
			}
		}

		public override void Render()
		{
			// A separate batch using the same non-premultiplied blend state set as
			// mScreenBlendMode in the constructor.
			GameCore.mSpriteBatch.Begin( SpriteSortMode.Deferred, BlendState.NonPremultiplied );

			m_oMainFrame.Draw();

			GameCore.mSpriteBatch.End();

			base.Render();
		}

		public override void EndRender()
		{
		}

		public override bool ProcessMouse( MouseEvent mouseEvent, MouseButtons mouseButton )
		{
			return base.ProcessMouse( mouseEvent, mouseButton );
		}

		public override GameStateSwitch Update( GameTime gameTime )
		{
			if ( ScreenState == ScreenState.Open )
			{
				m_oMainFrame.Update( gameTime );
				m_oMainFrame.UpdateInput();

				PlayerIndex? eAIndex = SensorXNAGamePad.WasAJustPressed();
				PlayerIndex? eBIndex = SensorXNAGamePad.WasBJustPressed();

				// bLeft means forward (A or Enter) and bRight means back (B or Backspace).
				bool bLeft = eAIndex.HasValue || SensorXNAKeyboard.WasKeyJustPressed( Keys.Enter );
				bool bRight = eBIndex.HasValue || SensorXNAKeyboard.WasKeyJustPressed( Keys.Back );

				// Forward is checked first, so it wins when both are pressed in the same frame.
				if ( bLeft )
				{
					switch ( m_nVisibleSubFrame )
					{
					case 0:
						m_oLblBack.Text = "Previous";
						m_oLblNext.Text = "Next";

						( m_oSubFrames[0].ControlAnimator as SlidingControlFader ).FadeOut( SlideDirection.Right );
						( m_oSubFrames[1].ControlAnimator as SlidingControlFader ).FadeIn( SlideDirection.Right );
						break;

					case 1:
						m_oLblBack.Text = "Previous";
						m_oLblNext.Text = "Close";

						( m_oSubFrames[1].ControlAnimator as SlidingControlFader ).FadeOut( SlideDirection.Right );
						( m_oSubFrames[2].ControlAnimator as SlidingControlFader ).FadeIn( SlideDirection.Right );

						break;

					// Forward on the last page closes the screen; the increment below still moves
					// the index to 3 until Activate resets it.
					case 2:
						mNextState = mFutureGameState;
						Close();
						break;
					}

					// The switch above works on the page index from before this move.
					m_nVisibleSubFrame++;
				}
				else if ( bRight )
				{
					switch ( m_nVisibleSubFrame )
					{
					// Back on the first page closes the screen; the decrement below leaves the
					// index at -1 until Activate resets it.
					case 0:
						mNextState = mFutureGameState;
						Close();
						break;

					case 1:
						// Back from page two returns to page one, whose back label reads Close,
						// matching the texts Activate sets.
						m_oLblBack.Text = "Close";
						m_oLblNext.Text = "Next";
						( m_oSubFrames[1].ControlAnimator as SlidingControlFader ).FadeOut( SlideDirection.Left );
						( m_oSubFrames[0].ControlAnimator as SlidingControlFader ).FadeIn( SlideDirection.Left );
						break;

					case 2:
						m_oLblBack.Text = "Previous";
						m_oLblNext.Text = "Next";
						( m_oSubFrames[2].ControlAnimator as SlidingControlFader ).FadeOut( SlideDirection.Left );
						( m_oSubFrames[1].ControlAnimator as SlidingControlFader ).FadeIn( SlideDirection.Left );
						break;
					}

					m_nVisibleSubFrame--;
				}
			}

			return base.Update( gameTime );
		}

		#endregion
	}
}
