/*
 * Builds and runs the game's main menu: a centered, semi-transparent frame with a logo and a
 * column of underlined buttons, plus five pop-up prompts. Each button handler either sets
 * mNextState and calls Close() to hand control to another screen, or shows a prompt whose answer
 * is read later in Update. Activate re-stacks the visible buttons and resizes the frame around
 * them each time the menu opens. LoadContent must run before Render or Update, since both use the
 * prompts it creates. While any prompt is visible, Update sends input only to that prompt, so the
 * prompts act as modal dialogs.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using LorlaRix.GUI;
using LorlaRix;
using LorlaRix.Sensor;

namespace Gravity
{
	public class MainMenuScreen : Screen
	{
		#region Constants

		private const int mc_nBorder = 10;
		private const int mc_nSpacing = 5;
		private const int mc_nControlHeight = 35;

		private const int mc_nWidthClassic = 351;
		private const int mc_nHeightClassic = 568;
		
		private const int mc_nWidthFreestyle = 400;
		private const int mc_nHeightFreestyle = 583;
		
		/// <summary>
		/// Top-left corners that center each layout on the fixed drawing surface; the offsets are
		/// about half the layout size, e.g. 400 / 2 = 200 and 583 / 2 ≈ 291 for freestyle.
		/// </summary>
		private static readonly Point mc_oNormalTopLeftClassic = new Point( GameCore.mFixedDrawingWidth / 2 - 175, GameCore.mFixedDrawingHeight / 2 - 284 );
		private static readonly Point mc_oNormalTopLeftFreestyle = new Point(GameCore.mFixedDrawingWidth / 2 - 200, GameCore.mFixedDrawingHeight / 2 - 291);

		#endregion Constants

		#region Vars

		private Frame m_oMainFrame;

		/// <summary>
		/// Display order of the buttons: Activate stacks them top to bottom in this list's order,
		/// not by the Y given at construction.
		/// </summary>
		private List<Control> m_oMenuButtons = new List<Control>();

		private Control m_oCtrlTitleImage;
		private UnderlinedButton m_oBtnResume;
		private UnderlinedButton m_oBtnNewGame;
		private UnderlinedButton m_oBtnHowToPlay;
		private UnderlinedButton m_oBtnOptions;
		private UnderlinedButton m_oBtnHighScores;
		private UnderlinedButton m_oBtnSelectMediaSource;
		private UnderlinedButton m_oBtnTellYourFriends;
		private UnderlinedButton m_oBtnCredits;
		private UnderlinedButton m_oBtnUnlock;
		private UnderlinedButton m_oBtnAccomplishments;
		private UnderlinedButton m_oBtnQuit;


		public PopUpPrompt mInvalidPurchasePrompt;
		public PopUpPrompt mInvalidFriendsPrompt;

		public PopUpPrompt mExitGamePrompt;

		public PopUpPrompt mNewGamePrompt;
		public PopUpPrompt mShowHowToPlayPrompt;

		/// <summary>
		/// Reused scratch buffer; EnsureMenuItemLength replaces it on every call.
		/// </summary>
		private StringBuilder oBuilder;

		/// <summary>
		/// Set from outside; Activate consumes it once to move focus back to Resume when a game is
		/// in progress.
		/// </summary>
		public bool bFocusResume;

		#endregion Vars

		public MainMenuScreen(Microsoft.Xna.Framework.Game game)
            : base(0, 0, 1, 1, game)
		{
 			// The 1x1 bounds passed to the base constructor are replaced at once by the freestyle
 			// size and position.
 			mBounds = new Rectangle(mc_oNormalTopLeftFreestyle.X, mc_oNormalTopLeftFreestyle.Y, mc_nWidthFreestyle, mc_nHeightFreestyle);

			m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidthFreestyle, mc_nHeightFreestyle);
			mScreenBlendMode = BlendState.NonPremultiplied;
			// Alpha 200 of 255 leaves the frame partly see-through, which relies on the
			// NonPremultiplied blend state set just above.
			m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
			m_oMainFrame.DrawBorder = true;
			m_oMainFrame.BorderSize = mc_nBorder;
			m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;


			// Width is the frame width minus a 10-pixel border on each side (400 - 20 = 380);
			// every button uses the same inset.
			m_oCtrlTitleImage = new Control(mc_nBorder, mc_nBorder, m_oMainFrame.Bounds.Width - 20, 128, m_oMainFrame);
			m_oCtrlTitleImage.BackTexture = Globals.mLogoTexture;
			m_oCtrlTitleImage.BackColor = Color.White;

			m_oBtnResume = new UnderlinedButton(mc_nBorder, m_oCtrlTitleImage.Bottom + mc_nSpacing + 20, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnResume.ControlEvent += new ControlEventHandler(m_oBtnResume_ControlEvent);
			m_oBtnResume.UnderlineOffset = -10;
			m_oBtnResume.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnResume);

			m_oBtnNewGame = new UnderlinedButton(mc_nBorder, m_oBtnResume.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnNewGame.ControlEvent += new ControlEventHandler(m_oBtnNewGame_ControlEvent);
			m_oBtnNewGame.UnderlineOffset = -10;
			m_oBtnNewGame.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnNewGame);

			// Several buttons start at the same Y as New Game; the positions are only provisional,
			// because Activate restacks every visible button before the menu is shown.
			m_oBtnHowToPlay = new UnderlinedButton(mc_nBorder, m_oBtnResume.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnHowToPlay.ControlEvent += new ControlEventHandler(m_oBtnHowToPlay_ControlEvent);
			m_oBtnHowToPlay.UnderlineOffset = -10;
			m_oBtnHowToPlay.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnHowToPlay);

			m_oBtnOptions = new UnderlinedButton(mc_nBorder, m_oBtnResume.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnOptions.ControlEvent += new ControlEventHandler(m_oBtnOptions_ControlEvent);
			m_oBtnOptions.UnderlineOffset = -10;
			m_oBtnOptions.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnOptions);

			m_oBtnAccomplishments = new UnderlinedButton(mc_nBorder, m_oBtnResume.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnAccomplishments.ControlEvent += new ControlEventHandler(m_oBtnAccomplishments_ControlEvent);
			m_oBtnAccomplishments.UnderlineOffset = -10;
			m_oBtnAccomplishments.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnAccomplishments);

			m_oBtnHighScores = new UnderlinedButton(mc_nBorder, m_oBtnResume.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnHighScores.ControlEvent += new ControlEventHandler(m_oBtnHighScores_ControlEvent);
			m_oBtnHighScores.UnderlineOffset = -10;
			m_oBtnHighScores.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnHighScores);

			m_oBtnSelectMediaSource = new UnderlinedButton(mc_nBorder, m_oBtnHowToPlay.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnSelectMediaSource.ControlEvent += new ControlEventHandler(m_oBtnSelectMediaSource_ControlEvent);
			m_oBtnSelectMediaSource.UnderlineOffset = -10;
			m_oBtnSelectMediaSource.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnSelectMediaSource);

			m_oBtnTellYourFriends = new UnderlinedButton(mc_nBorder, m_oBtnSelectMediaSource.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnTellYourFriends.ControlEvent += new ControlEventHandler(m_oBtnTellYourFriends_ControlEvent);
			m_oBtnTellYourFriends.UnderlineOffset = -10;
			m_oBtnTellYourFriends.ForeColor = Color.Orange;
			m_oBtnTellYourFriends.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnTellYourFriends);

			m_oBtnUnlock = new UnderlinedButton(mc_nBorder, m_oBtnTellYourFriends.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnUnlock.ControlEvent += new ControlEventHandler(m_oBtnUnlock_ControlEvent);
			m_oBtnUnlock.UnderlineOffset = -10;
			m_oBtnUnlock.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnUnlock);

			m_oBtnCredits = new UnderlinedButton(mc_nBorder, m_oBtnUnlock.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnCredits.ControlEvent += new ControlEventHandler(m_oBtnCredits_ControlEvent);
			m_oBtnCredits.UnderlineOffset = -10;
			m_oBtnCredits.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnCredits);

			m_oBtnQuit = new UnderlinedButton(mc_nBorder, m_oBtnCredits.Bottom + mc_nSpacing, m_oMainFrame.Bounds.Width - 20, mc_nControlHeight, m_oMainFrame);
			m_oBtnQuit.ControlEvent += new ControlEventHandler(m_oBtnQuit_ControlEvent);
			m_oBtnQuit.UnderlineOffset = -10;
			m_oBtnQuit.Font = Globals.mGameFontTitle;
			m_oMenuButtons.Add(m_oBtnQuit);

			// Each label is padded with spaces to about 24 characters so the underlines come out
			// at similar widths.
			m_oBtnResume.Text = EnsureMenuItemLength("Resume Game");
			m_oBtnNewGame.Text = EnsureMenuItemLength("New Game");
			m_oBtnHowToPlay.Text = EnsureMenuItemLength("How to Play");
			m_oBtnOptions.Text = EnsureMenuItemLength("Options");
			m_oBtnSelectMediaSource.Text = EnsureMenuItemLength(Strings.MenuSelectMediaSource);
			m_oBtnCredits.Text = EnsureMenuItemLength(Strings.MenuCredits);
			m_oBtnQuit.Text = EnsureMenuItemLength("Quit G!");

			m_oBtnUnlock.Text = EnsureMenuItemLength("Purchase G!");
			m_oBtnTellYourFriends.Text = EnsureMenuItemLength("Tell your Friends!");

			m_oBtnAccomplishments.Text = EnsureMenuItemLength("Accomplishments");
			m_oBtnHighScores.Text = EnsureMenuItemLength("High Scores");

			// Resume starts with focus even though Activate hides it when no game has started.
			m_oMainFrame.FocusControl(m_oBtnResume);
		}

		void m_oBtnAccomplishments_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					mNextState = GravityGameStateSwitch.AccomplishmentsScreen;
					Close();
					break;
			}
		}

		void m_oBtnOptions_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					mNextState = GravityGameStateSwitch.OptionsScreen;
					Close();
					break;
			}
		}

		/// <summary>
		/// With a game in progress, this only shows the confirmation prompt; Update acts on the
		/// answer once the prompt closes.
		/// </summary>
		void m_oBtnNewGame_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					if (Globals.GameStarted)
					{
						mNewGamePrompt.Show("New Game?", "\tThere is a game currently in progress.  If you start a new game now, all progress will be lost.  Are you sure you want to start a new game?");
					}
					else
					{
						// On a first run, the How to Play prompt appears instead of moving on, and
						// the flag is cleared at once so the prompt is offered only once per
						// config.
						if (Globals.mGameConfig != null && Globals.mGameConfig.bShowHowToPlayPrompt)
						{
							mShowHowToPlayPrompt.Show("Show How to Play?", "\tThis appears to be your first time playing G!  It is highly recommended to view How to Play before starting a game.  Would you like to view How to Play now?");
							Globals.mGameConfig.bShowHowToPlayPrompt = false;
						}
						else
						{
							mNextState = GravityGameStateSwitch.SelectDifficultyScreen;
							Close();
						}
					}
					break;
			}
		}

		void m_oBtnTellYourFriends_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					try
					{
						// The sender is the gamer at the pad that last gave input. A missing
						// gamer, a failed friends lookup or a refused compose call all end in the
						// catch block below.
						var oFriends = SignedInGamer.SignedInGamers[m_oMainFrame.LastInputIndex].GetFriends();

						SensorXNAGamePad.ClearVibration();
						Guide.ShowComposeMessage(m_oMainFrame.LastInputIndex, "I found an awesome new Indie Game, G! It is a game based around the forces of Gravity!  Collect Tokens while avoiding being hit by Comets and sucked into Gravity Wells!  You should check it out in the Indie Games marketplace!", oFriends);
					}
					catch
					{
						mInvalidFriendsPrompt.ShowTip("Message Error!", "\tYou are unable to send a message at this time!  Please make sure you are signed into XBox Live and have permission to send messages.",
											"Okay");
					}	
					break;
			}
		}

		/// <summary>
		/// Centers a label by adding (24 - length) / 2 spaces on each side, using integer division.
		/// Example: "Options" has 7 characters, so (24 - 7) / 2 = 8 spaces each side, giving 23
		/// characters. "Tell your Friends!" has 18, so it gets 3 each side and becomes 24. Labels
		/// of 23 or more characters give zero or a negative count, so the loop does not run and the
		/// text comes back unchanged.
		/// </summary>
		string EnsureMenuItemLength(string szSource)
		{
			int nSpaceNeeded = (24 - szSource.Length) / 2;
			oBuilder = new StringBuilder(szSource);
			for (int x = 0; x < nSpaceNeeded; x++)
			{
				oBuilder.Insert(0, " ");
				oBuilder.Append(' ');
			}

			return oBuilder.ToString();
		}

		public override void Activate()
		{
			base.Activate();

			// Clears the choice made the last time the menu was open, so reopening does not repeat
			// the previous screen switch.
			mNextState = GameStateSwitch.None;

			// Outside trial mode the purchase button is disabled and greyed out. Because
			// non-focusable buttons are hidden in the loop below, it also drops out of the layout.
			if (m_oBtnUnlock != null && !Guide.IsTrialMode)
			{
				m_oBtnUnlock.IsFocusable = false;
				m_oBtnUnlock.ForeColor = Color.Gray;
			}

			// Resume shows only while a game is running. It is set again on every Activate, so it
			// can reappear, whereas a button hidden for being non-focusable stays hidden while
			// that remains true.
			m_oBtnResume.IsVisible = Globals.GameStarted;
			// Stacking starts 25 pixels below the logo, and each visible button moves the cursor
			// down by its height plus 5. With 35-pixel buttons the rows start 40 apart: 163, 203,
			// 243, and so on, if the logo's Bottom is 138.
			int nPlace = m_oCtrlTitleImage.Bottom + mc_nSpacing + 20;
			// Starts far below any real position so the first visible button always sets it.
			int nBottom = -10000;

			for (int x = 0; x < m_oMenuButtons.Count; x++)
			{
				if (!m_oMenuButtons[x].IsFocusable)
				{
					m_oMenuButtons[x].IsVisible = false;
				}

				if (m_oMenuButtons[x].IsVisible)
				{
					m_oMenuButtons[x].Location = new Point(m_oMenuButtons[x].Location.X, nPlace);
					nPlace += m_oMenuButtons[x].Bounds.Height + mc_nSpacing;

					if (m_oMenuButtons[x].Bottom > nBottom)
					{
						nBottom = m_oMenuButtons[x].Bottom;
					}
				}
			}

			nBottom += mc_nSpacing;
			// The frame height becomes the lowest button bottom plus 5 pixels of spacing, and the
			// frame is centered vertically by subtracting half that height from the screen's
			// middle. The left edge and width stay as they are. Screen bounds and frame bounds are
			// kept equal.
			mBounds = m_oMainFrame.Bounds = new Rectangle(Bounds.Left, GameCore.mFixedDrawingHeight / 2 - nBottom / 2, Bounds.Width, nBottom);

			if (Globals.GameStarted && bFocusResume)
			{
				bFocusResume = false;
				m_oMainFrame.FocusControl(m_oBtnResume);
			}
		}

		void m_oBtnUnlock_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:

					// Purchasing goes ahead only if the gamer at the pad that last gave input is
					// signed in and has the purchase privilege. Otherwise the invalid-purchase tip
					// is shown.
					bool bUserCanPurchase = false;
					// Loop through all four signed in gamers
					for (int x = 0; x <= 3; x++)
					{
						PlayerIndex oPlayerIndex = (PlayerIndex)x;
						// Empty slots are skipped, so a pad whose player is not signed in never
						// matches.
						if (SignedInGamer.SignedInGamers[oPlayerIndex] != null)
						{
							if ((SignedInGamer.SignedInGamers[oPlayerIndex].PlayerIndex == m_oMainFrame.LastInputIndex)
								&& (SignedInGamer.SignedInGamers[oPlayerIndex].Privileges.AllowPurchaseContent == true))
							{
								bUserCanPurchase = true;
								SensorXNAGamePad.ClearVibration();
								Guide.ShowMarketplace(m_oMainFrame.LastInputIndex);
								break;
							}
						}
					}

					if (!bUserCanPurchase)
					{
						mInvalidPurchasePrompt.ShowTip(Strings.InvalidPurchaseTitle, "\t" + Strings.InvalidPurchaseDesc, Strings.InvalidPurchasePrompt);
					}
					break;
			}
		}

		void m_oBtnCredits_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					mNextState = GravityGameStateSwitch.Credits;
					Close();
					break;
			}
		}

		void m_oTrkVisShuffle_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
				case ControlEvents.Enter:
				case ControlEvents.Exit:
					break;
			}
		}

		void m_oTrkColorShuffle_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
				case ControlEvents.Enter:
				case ControlEvents.Exit:
					break;
			}
		}

		/// <summary>
		/// Toggles controller vibration and writes the new state into the config in one assignment.
		/// Nothing changes when no config is loaded.
		/// </summary>
		void m_oBtnUIFeedback_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					if (Globals.mGameConfig != null)
					{
						Globals.mGameConfig.mUIRumbleEnabled = SensorXNAGamePad.VibrationEnabled = !SensorXNAGamePad.VibrationEnabled;
					}
					break;
			}
		}

		void m_oBtnHowToPlay_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					// Tells the How to Play screen to return to this menu when it closes.
					GravityCore.Instance.mHowToPlayScreen.mFutureGameState = GravityGameStateSwitch.MainMenu;
					mNextState = GravityGameStateSwitch.Controls;
					Close();
					break;
			}
		}

		void m_oBtnHighScores_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					mNextState = GravityGameStateSwitch.HighScoresScreen;
					Close();
					break;
			}
		}

		void m_oBtnResume_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					mNextState = GravityGameStateSwitch.Visualizer;
					Close();
					break;
			}
		}

		void m_oBtnSelectMediaSource_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					mNextState = GravityGameStateSwitch.SelectingMediaSource;
					Close();
					break;
			}
		}

		void m_oBtnQuit_ControlEvent(LorlaRix.GUI.Control sender, LorlaRix.GUI.ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					if (Globals.GameStarted)
					{
						mExitGamePrompt.Show("Quit G!?", "\tThere is a game currently in progress.  If you quit now, all progress will be lost.  Are you sure you want to quit G!?");
					}
					else
					{
						mNextState = GravityGameStateSwitch.Quit;
						// Quitting closes the parent screen as well as this menu.
						ParentScreen.Close();
						Close();
					}
					break;
			}
		}

		#region XNA Methods

		public override void LoadContent()
		{
			base.LoadContent();

			// Every prompt shares the 385 x 200 size, and Render and Update use each of them, so
			// this method must run first.
			mInvalidPurchasePrompt = new PopUpPrompt(385, 200);
			mInvalidPurchasePrompt.LoadContent();

			mInvalidFriendsPrompt = new PopUpPrompt(385, 200);
			mInvalidFriendsPrompt.LoadContent();

			mExitGamePrompt = new PopUpPrompt(385, 200);
			mExitGamePrompt.LoadContent();

			mNewGamePrompt = new PopUpPrompt(385, 200);
			mNewGamePrompt.LoadContent();

			mShowHowToPlayPrompt = new PopUpPrompt(385, 200);
			mShowHowToPlayPrompt.LoadContent();
		}

		public override void BeginRender()
		{
			// Once the screen is fully open and the frame is opaque, there is nothing left to
			// fade, so the work is skipped.
			if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1f) return;

			// While opening or closing, the frame and each of its direct children take their
			// opacity from how far the screen has opened, so the menu fades in and out as one.
			m_oMainFrame.Opacity = mPercentOpened;
			for (int x = 0; x < m_oMainFrame.Controls.Count; x++)
			{
				m_oMainFrame.Controls[x].Opacity = mPercentOpened;
			}
		}

		public override void Render()
		{
			// The frame is drawn in its own sprite batch that is ended before the deferred child
			// controls draw, because those controls are drawn outside this batch.
			GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			m_oMainFrame.Draw();
			GameCore.mSpriteBatch.End();

			// Draw any controls that have deferred to be drawn until all background drawing is done,
			// this is most commonly just Labels, but can be other controls too.
			m_oMainFrame.DrawDeferredChildControls();

			// Draw any message boxes AFTER all other stuff so they can block out the content behind them
			mInvalidPurchasePrompt.Draw();
			mInvalidFriendsPrompt.Draw();
			mExitGamePrompt.Draw();
			mNewGamePrompt.Draw();
			mShowHowToPlayPrompt.Draw();

			base.Render();
		}

		public override void EndRender()
		{
		}
		#endregion XNA Methods

		public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
		{
			return base.ProcessMouse(mouseEvent, mouseButton);
		}

		/// <summary>
		/// Only one thing gets input each frame, checked in priority order: the purchase tip, the
		/// friends tip, the quit prompt, the new-game prompt, the How to Play prompt, and only then
		/// the menu itself. Nothing is processed unless the screen is fully open.
		/// </summary>
		public override GameStateSwitch Update(GameTime gameTime)
		{
			if (ScreenState == LorlaRix.ScreenState.Open)
			{
				// Update windows before the core in case they need to be closed down
				if (mInvalidPurchasePrompt.Visible)
				{
					mInvalidPurchasePrompt.Update(gameTime);
					if (mInvalidPurchasePrompt.PromptJustClosed)
					{
						// The just-closed flag is cleared right after it is seen, so a prompt's
						// result is acted on only once.
						mInvalidPurchasePrompt.PromptJustClosed = false;
					}
				}
				else if (mInvalidFriendsPrompt.Visible)
				{
					mInvalidFriendsPrompt.Update(gameTime);
					if (mInvalidFriendsPrompt.PromptJustClosed)
					{
						mInvalidFriendsPrompt.PromptJustClosed = false;
					}
				}
				else if (mExitGamePrompt.Visible)
				{
					mExitGamePrompt.Update(gameTime);
					if (mExitGamePrompt.PromptJustClosed)
					{
						mExitGamePrompt.PromptJustClosed = false;

						// Confirming the quit follows the same path as Quit with no game running:
						// the parent screen and this menu both close.
						if (mExitGamePrompt.Result)
						{
							mNextState = GravityGameStateSwitch.Quit;
							ParentScreen.Close();
							Close();
						}
					}
				}
				else if (mNewGamePrompt.Visible)
				{
					mNewGamePrompt.Update(gameTime);
					if (mNewGamePrompt.PromptJustClosed)
					{
						mNewGamePrompt.PromptJustClosed = false;

						if (mNewGamePrompt.Result)
						{
							// Even after confirming New Game, a first-time player is sent through
							// the How to Play prompt before the difficulty screen.
							if (Globals.mGameConfig != null && Globals.mGameConfig.bShowHowToPlayPrompt)
							{
								mShowHowToPlayPrompt.Show("Show How to Play?", "\tThis appears to be your first time playing G!  It is highly recommended to view How to Play before starting a game.  Would you like to view How to Play now?");
								Globals.mGameConfig.bShowHowToPlayPrompt = false;
							}
							else
							{
								mNextState = GravityGameStateSwitch.SelectDifficultyScreen;
								Close();
							}
						}
					}
				}
				else if (mShowHowToPlayPrompt.Visible)
				{
					mShowHowToPlayPrompt.Update(gameTime);
					if (mShowHowToPlayPrompt.PromptJustClosed)
					{
						mShowHowToPlayPrompt.PromptJustClosed = false;

							// Whatever the answer, the menu closes. Yes routes through How to
							// Play, which is told to continue to difficulty selection afterward,
							// and No goes straight to difficulty selection.
							if (mShowHowToPlayPrompt.Result)
							{
								GravityCore.Instance.mHowToPlayScreen.mFutureGameState = GravityGameStateSwitch.SelectDifficultyScreen;
								mNextState = GravityGameStateSwitch.Controls;
							}
							else
							{
								mNextState = GravityGameStateSwitch.SelectDifficultyScreen;
							}
							Close();
					}
				}
				else
				{
					// Trial mode is rechecked every frame, so a purchase made during this session
					// greys the button out and makes it unfocusable right away. The button keeps
					// its place in the list until the next Activate relays it out.
					if (m_oBtnUnlock != null && !Guide.IsTrialMode)
					{
						m_oBtnUnlock.IsFocusable = false;
						m_oBtnUnlock.ForeColor = Color.Gray;
					}

					m_oMainFrame.Update(gameTime);
					m_oMainFrame.UpdateInput();

					// Allow user to resume game by pressing B or START
					if (Globals.GameStarted)
					{
						PlayerIndex? oBIndex = SensorXNAGamePad.WasBJustPressed();
						PlayerIndex? oStartIndex = SensorXNAGamePad.WasStartJustPressed();
						// Any pad's B or Start, or the keyboard's Back key, works as a shortcut
						// for Resume, but only while a game is in progress.
						if (oBIndex != null || oStartIndex != null ||
							    SensorXNAKeyboard.WasKeyJustPressed(Keys.Back))
						{
							mNextState = GravityGameStateSwitch.Visualizer;
							Close();
						}
					}
				}
			}

			return base.Update(gameTime);
		}// function
	}// class
}// namespace
