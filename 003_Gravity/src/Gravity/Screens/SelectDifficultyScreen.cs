/*
 * Runs the menu screen where players pick one of four difficulties for the next game. LoadContent
 * builds a centred frame from a GUI template and wires each difficulty button to its own handler.
 * Whenever focus enters a button, its handler refreshes the shared description, lock and
 * accept-prompt widgets and sets m_bLocked; a Click on that button then reads the flag. Update
 * routes input to whichever purchase prompt is visible, and otherwise to the frame and the B/Back
 * close check. Choosing a difficulty stores it in Globals and closes toward player select, while
 * backing out closes toward the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using Gravity.UI;
using Gravity.Game_Objects;

namespace Gravity.Screens
{
	public class SelectDifficultyScreen : Screen
	{
		#region Consts
		/// <summary>
		/// Top-left corner that centres a 490 x 239 box in the fixed drawing area; the size is
		/// written as literals here and must match mc_nWidth and mc_nHeight.
		/// </summary>
		private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 490 / 2, GameCore.mFixedDrawingHeight / 2 - 239 / 2);

		private const int mc_nWidth = 490;
		private const int mc_nHeight = 239;
		#endregion

		#region Member Variables
		private Frame m_oMainFrame;
		private Label m_oLblDescription;
		private Label m_oLblLockedDesc;

		private Label m_oCtrlAcceptLabel;
		private Control m_oCtrlAcceptIcon;

		private UnderlinedButton m_oBtnEasy;
		private UnderlinedButton m_oBtnNormal;
		private UnderlinedButton m_oBtnHard;
		private UnderlinedButton m_oBtnExtreme;
		#endregion

		/// <summary>
		/// Lock state of the button that most recently received focus, written by its Enter handler
		/// and read by its Click handler; Easy and Normal clear it, Hard sets it from trial mode,
		/// Extreme from accomplishments.
		/// </summary>
		private bool m_bLocked;
		public PopUpPrompt mPurchasePrompt;
		public PopUpPrompt mInvalidPurchasePrompt;
		/// <summary>
		/// Trial state seen on the previous Update; it starts true, so an unlocked game with Hard
		/// focused refreshes Hard's panel once on the first open Update.
		/// </summary>
		bool bWasTrialMode = true;

		#region Constructor
		public SelectDifficultyScreen(Game game)
			: base(0, 0, 1, 1, game, null)
		{
			// Replaces the 1 x 1 bounds passed to the base constructor with the centred dialog
			// rectangle.
			mBounds = new Rectangle(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight);
			mScreenBlendMode = BlendState.NonPremultiplied;
		}
		#endregion

		#region Controls
		public override void Activate()
		{
			base.Activate();

			// Clears any state switch left from the previous time the screen was closed, so Update
			// does not leave again at once.
			mNextState = GameStateSwitch.None;

			// Puts focus back on the button for the last chosen difficulty; this needs LoadContent
			// to have created the frame and buttons first.
			switch (Globals.NextDifficulty)
			{
				case Difficulty.Easy:
					m_oMainFrame.FocusControl(m_oBtnEasy);
					break;
				case Difficulty.Normal:
					m_oMainFrame.FocusControl(m_oBtnNormal);
					break;
				case Difficulty.Hard:
					m_oMainFrame.FocusControl(m_oBtnHard);
					break;
				case Difficulty.Extreme:
					m_oMainFrame.FocusControl(m_oBtnExtreme);
					break;
			}
		}
		#endregion

		#region LoadContent
		public override void LoadContent()
		{
			mScreenBlendMode = BlendState.NonPremultiplied;

			// Every control below is looked up by name in this template, so a missing key throws,
			// and a control that is not a Label becomes null through the as cast.
			GUITemplate oDifficultyTemplate = GameCore.mContent.Load<GUITemplate>(@"GUI Templates\SelectDifficulty");

			m_oMainFrame = new Frame(base.Bounds.Left, base.Bounds.Top, mc_nWidth, mc_nHeight);
			m_oMainFrame.AutoCreateChildControls(oDifficultyTemplate);
			((Control)m_oMainFrame).BackColor = new Microsoft.Xna.Framework.Color(0, 0, 0, 200);
			((Control)m_oMainFrame).DrawBorder = true;
			((Control)m_oMainFrame).BorderSize = 10;
			((Control)m_oMainFrame).BorderStyle = BorderRenderStyle.Texture;

			#region GUI Control assignment

			//Get labels
			m_oLblDescription = m_oMainFrame.AutoCreateDictionary["Description"] as Label;
			m_oLblLockedDesc = m_oMainFrame.AutoCreateDictionary["LockedDesc"] as Label;
			// Throws if the template's LockedDesc entry is not a Label, because the cast above
			// then yields null.
			m_oLblLockedDesc.Font = Globals.mGameFontBoldItalic;
			m_oCtrlAcceptLabel = m_oMainFrame.AutoCreateDictionary["AcceptLabel"] as Label;
			m_oCtrlAcceptIcon = m_oMainFrame.AutoCreateDictionary["AcceptIcon"];

			//Underlined labels
			m_oBtnEasy = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
			m_oBtnEasy.UnderlineOffset = -4;
			m_oBtnEasy.UpdateFromConfig(oDifficultyTemplate.ConfigDictionary["Easy"]);

			m_oBtnNormal = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
			m_oBtnNormal.UnderlineOffset = -4;
			m_oBtnNormal.UpdateFromConfig(oDifficultyTemplate.ConfigDictionary["Normal"]);

			m_oBtnHard = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
			m_oBtnHard.UnderlineOffset = -4;
			m_oBtnHard.UpdateFromConfig(oDifficultyTemplate.ConfigDictionary["Hard"]);

			m_oBtnExtreme = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
			m_oBtnExtreme.UnderlineOffset = -4;
			m_oBtnExtreme.UpdateFromConfig(oDifficultyTemplate.ConfigDictionary["Extreme"]);

			m_oBtnEasy.Font = m_oBtnNormal.Font = m_oBtnHard.Font = Globals.mGameFontBoldItalic;
			m_oBtnExtreme.Font = Globals.mGameFontBoldItalic;

			// Pads each button caption so the four captions line up; see EnsureMenuItemLength.
			m_oBtnEasy.Text = EnsureMenuItemLength(m_oBtnEasy.Text);
			m_oBtnNormal.Text = EnsureMenuItemLength(m_oBtnNormal.Text);
			m_oBtnHard.Text = EnsureMenuItemLength(m_oBtnHard.Text);
			m_oBtnExtreme.Text = EnsureMenuItemLength(m_oBtnExtreme.Text);

			//Hook up control events
			m_oBtnEasy.ControlEvent += new ControlEventHandler(m_oBtnEasy_ControlEvent);
			m_oBtnNormal.ControlEvent += new ControlEventHandler(m_oBtnNormal_ControlEvent);
			m_oBtnHard.ControlEvent += new ControlEventHandler(m_oBtnHard_ControlEvent);
			m_oBtnExtreme.ControlEvent += new ControlEventHandler(m_oBtnExtreme_ControlEvent);

			#endregion

			// Yes/no prompt shown when a locked Hard is clicked; Update reacts to its result.
			mPurchasePrompt = new PopUpPrompt(385, 170);
			mPurchasePrompt.AcceptInputVibration = false;
			mPurchasePrompt.LoadContent();

			// Tip shown when nobody at the controller that accepted the purchase prompt may buy
			// content.
			mInvalidPurchasePrompt = new PopUpPrompt(385, 170);
			mInvalidPurchasePrompt.LoadContent();

			base.LoadContent();
		}

		void m_oBtnEasy_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					// Easy is never locked, because its Enter handler clears m_bLocked, so this
					// only matters if Click arrives before Enter.
					if (m_bLocked)
						return;

					Globals.NextDifficulty = Difficulty.Easy;
					mNextState = GravityGameStateSwitch.PlayerSelectScreen;
					// Records which controller made the choice, so player select can join that
					// player first.
					Globals.InitialJoinPlayer = m_oMainFrame.LastInputIndex;
					Close();
					break;

				case ControlEvents.Enter:
					m_bLocked = false;
					// Each Enter handler rewrites the same description, lock label and accept
					// prompt, so the panel always shows the button that currently has focus.
					m_oLblDescription.VerticalAlign = LorlaRix.GUI.VerticalAlign.Top;
					m_oLblDescription.Text = "\tThis is the easy difficulty mode for the G! Noob!\n\t - Gravity Wells are less powerful.\n\t - No Comets.\n\t - No Space Voids.";
					((Control)m_oLblDescription).ForeColor = Microsoft.Xna.Framework.Color.White;

					((Control)m_oLblLockedDesc).IsVisible = false;

					m_oCtrlAcceptIcon.BackTexture = Globals.mButtonATexture;
					m_oCtrlAcceptLabel.Text = "Accept";
					break;
			}
		}

		void m_oBtnNormal_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					if (m_bLocked)
						return;

					Globals.NextDifficulty = Difficulty.Normal;
					mNextState = GravityGameStateSwitch.PlayerSelectScreen;
					Globals.InitialJoinPlayer = m_oMainFrame.LastInputIndex;
					Close();
					break;

				case ControlEvents.Enter:
					m_bLocked = false;
					m_oLblDescription.VerticalAlign = LorlaRix.GUI.VerticalAlign.Top;
					m_oLblDescription.Text = "\tThis is the normal difficulty mode for the average G! player!\n\t - Gravity Wells are of average power.\n\t - Comets occasionally appear.\n\t - No Space Voids";
					((Control)m_oLblDescription).ForeColor = Microsoft.Xna.Framework.Color.White;

					((Control)m_oLblLockedDesc).IsVisible = false;

					m_oCtrlAcceptIcon.BackTexture = Globals.mButtonATexture;
					m_oCtrlAcceptLabel.Text = "Accept";
					break;
			}
		}

		void m_oBtnHard_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					if (m_bLocked)
					{
						// Only Hard offers a purchase when locked; Update shows the marketplace if
						// the prompt is accepted.
						mPurchasePrompt.Show("Difficulty Locked", "\tThis Difficulty is locked in the trial version.  Would you like to Purchase G! so that you can play this difficulty?");
						return;
					}

					Globals.NextDifficulty = Difficulty.Hard;
					mNextState = GravityGameStateSwitch.PlayerSelectScreen;
					Globals.InitialJoinPlayer = m_oMainFrame.LastInputIndex;
					Close();
					break;

				case ControlEvents.Enter:
					// Locked only while the game runs as a trial; Update re-runs this handler when
					// trial mode ends while Hard has focus.
					m_bLocked = Guide.IsTrialMode;
					m_oLblDescription.VerticalAlign = LorlaRix.GUI.VerticalAlign.Top;
					m_oLblDescription.Text = "\tThis is the hard difficulty mode for the Epic G! player!\n\t - Gravity Wells are very powerful.\n\t - Comets frequently appear.\n\t - Space Voids will now occur.";
					((Control)m_oLblDescription).ForeColor = m_bLocked ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White;

					((Control)m_oLblLockedDesc).IsVisible = m_bLocked;
					m_oLblLockedDesc.Text = "This Difficulty cannot be accessed in Trial Mode!  Unlock to Play!";

					m_oCtrlAcceptIcon.BackTexture = Globals.mButtonATexture;
					m_oCtrlAcceptLabel.Text = m_bLocked ? "Unlock" : "Accept";
					break;
			}
		}

		void m_oBtnExtreme_ControlEvent(Control sender, ControlEvents controlEvent)
		{
			switch (controlEvent)
			{
				case ControlEvents.Click:
					if (m_bLocked)
						return;

					Globals.NextDifficulty = Difficulty.Extreme;
					mNextState = GravityGameStateSwitch.PlayerSelectScreen;
					Globals.InitialJoinPlayer = m_oMainFrame.LastInputIndex;
					Close();
					break;

				case ControlEvents.Enter:
					// Starts locked and unlocks as soon as any of the four signed-in slots has
					// reached Gold or better in AreAllAccomplishmentsUnlocked; empty slots are
					// skipped.
					m_bLocked = true;
					for (int i = 0; i < 4; ++i)
					{
						if (GravityCore.Instance.m_oSignedInGamers[i] != null)
						{
							if (Accomplishments.AreAllAccomplishmentsUnlocked(GravityCore.Instance.m_oSignedInGamers[i].Gamertag) >= AccomplishmentLevel.Gold)
							{
								m_bLocked = false;
								break;
							}
						}
					}

					// Centred vertically because this text is one paragraph rather than a bullet
					// list.
					m_oLblDescription.VerticalAlign = LorlaRix.GUI.VerticalAlign.Middle;
					m_oLblDescription.Text = "\tThis is the most difficult game mode in G!  Only the most EXTREME and skilled player will be able to handle it.  Do you have what it takes!?";
					((Control)m_oLblDescription).ForeColor = m_bLocked ? Microsoft.Xna.Framework.Color.Gray : Microsoft.Xna.Framework.Color.White;

					((Control)m_oLblLockedDesc).IsVisible = m_bLocked;
					m_oLblLockedDesc.Text = "To access this Difficulty, you must unlock all Accomplishments in Epic Difficulty!";

					// When locked, a lock icon replaces the A button, and a Click does nothing.
					m_oCtrlAcceptIcon.BackTexture = m_bLocked ? Accomplishments.LockedTexture : Globals.mButtonATexture;
					m_oCtrlAcceptLabel.Text = m_bLocked ? "Locked" : "Accept";
					break;
				}
		}

		System.Text.StringBuilder oBuilder;
		/// <summary>
		/// Centres text in a 12-character field by adding (12 - length) / 2 spaces to each side,
		/// e.g. "Easy" gets 4 + 4 for 12 characters, while a 7-character word gets 2 + 2 for 11.
		/// Text of 12 or more characters gives a zero or negative count and comes back unchanged,
		/// and a null argument throws at Length.
		/// </summary>
		string EnsureMenuItemLength(string szSource)
		{
			const int nDesiredLength = 12;

			//Must pad its length to get it to line up
			int nNumToPad = (nDesiredLength - szSource.Length) / 2;

			// The builder field is replaced on every call and holds nothing between calls.
			oBuilder = new System.Text.StringBuilder(szSource);

			for (int i = 0; i < nNumToPad; ++i)
			{
				oBuilder.Insert(0, " ");
				oBuilder.Append(' ');
			}

			return oBuilder.ToString();
		}
		#endregion

		#region Graphic functions
		public override void BeginRender()
		{
			// Once fully open at full opacity there is nothing to fade, so the loop below is
			// skipped.
			if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
				return;


			//If we're transitioning, set the opacity accordingly
			m_oMainFrame.Opacity = mPercentOpened;
			// Sets only the frame's direct children, each to the same open percentage as the
			// frame.
			for (int i = 0; i < m_oMainFrame.Controls.Count; ++i)
				m_oMainFrame.Controls[i].Opacity = mPercentOpened;
		}

		public override void Render()
		{
			// The frame gets its own sprite batch with non-premultiplied blending; deferred child
			// controls are drawn after End, outside this batch.
			GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
			m_oMainFrame.Draw();
			GameCore.mSpriteBatch.End();

			m_oMainFrame.DrawDeferredChildControls();

			// Prompts are drawn last so they appear over the frame.
			mPurchasePrompt.Draw();
			mInvalidPurchasePrompt.Draw();
			base.Render();
		}

		public override void EndRender()
		{
		}
		#endregion

		#region Input
		public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
		{
			return base.ProcessMouse(mouseEvent, mouseButton);
		}
		#endregion

		public override GameStateSwitch Update(GameTime gameTime)
		{
			if (base.ScreenState == ScreenState.Open)
			{
				// Re-runs Hard's Enter when trial mode has just ended (for example after a
				// purchase), so the lock clears without moving focus.
				if (m_oBtnHard.IsFocused && bWasTrialMode && !Guide.IsTrialMode)
				{
					m_oBtnHard_ControlEvent(m_oBtnHard, ControlEvents.Enter);
				}
				bWasTrialMode = Guide.IsTrialMode;

				// Only one layer gets input per frame: the purchase prompt, then the
				// invalid-purchase tip, then the frame, so B/Back goes to an open prompt and not
				// to the screen.
				if (mPurchasePrompt.Visible)
				{
					mPurchasePrompt.Update(gameTime);

					if (mPurchasePrompt.PromptJustClosed)
					{
						mPurchasePrompt.PromptJustClosed = false;
						if (mPurchasePrompt.Result == true)
						{
							bool bFoundValidGamer = false;
							for (int i = 0; i < 4; ++i)
							{
								PlayerIndex iIndex = (PlayerIndex)i;
								// A matching gamer must be signed in on the controller that
								// answered the prompt and be allowed to buy content.
								if (Gamer.SignedInGamers[iIndex] != null && Gamer.SignedInGamers[iIndex].PlayerIndex == mPurchasePrompt.LastInputIndex && Gamer.SignedInGamers[iIndex].Privileges.AllowPurchaseContent)
								{
									bFoundValidGamer = true;
									// Vibration is cleared before the marketplace opens.
									SensorXNAGamePad.ClearVibration();
									Guide.ShowMarketplace(mPurchasePrompt.LastInputIndex);
								}
							}

							if (!bFoundValidGamer)
							{
								mInvalidPurchasePrompt.ShowTip(Strings.InvalidPurchaseTitle, "\t" + Strings.InvalidPurchaseDesc, Strings.InvalidPurchasePrompt);
							}
						}
					}
				}
				else if (mInvalidPurchasePrompt.Visible)
				{
					mInvalidPurchasePrompt.Update(gameTime);

					if (mInvalidPurchasePrompt.PromptJustClosed)
					{
						mInvalidPurchasePrompt.PromptJustClosed = false;
					}
				}
				else
				{
					m_oMainFrame.Update(gameTime);
					m_oMainFrame.UpdateInput();

					#region Close screen
					//Check for B button or Back key
					PlayerIndex? iIndex = SensorXNAGamePad.WasBJustPressed();
					// B on any pad or the keyboard Back key leaves for the main menu.
					bool bClose = iIndex != null || SensorXNAKeyboard.WasKeyJustPressed(Keys.Back);

					if (bClose)
					{
						mNextState = GravityGameStateSwitch.MainMenu;
						Close();
					}
					#endregion
				}
			}

			return base.Update(gameTime);
		}
	}
}
