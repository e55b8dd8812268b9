/*
 * Shows a small notice panel for one player's gravity well, laid out from the "Unlock" GUI
 * template and placed in that player's corner of the play area. FadeIn slides it in from the
 * player's side; once the slide ends, a 4-second timer counts down and FadeOut slides it back out.
 * While it is shown and not sliding, it dims toward 0.4 opacity when any player well or active
 * game token sits under it, and it recovers toward full opacity otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.GUI;
using Gravity.Game_Objects;

namespace Gravity.UI
{
	public class UnlockGameFrame : Frame
	{
		#region Member variables
		/// <summary>
		/// Seconds the panel stays up after its slide-in finishes, before FadeOut is called.
		/// </summary>
		private const float mc_fTimeToFadeOut = 4.0f;
		
		public PlayerWell m_oPlayerWell;

		private Control m_oCtrlBackground;

		private Label m_oLblTitle;
		public Control m_oCtrlUnlockIcon;
		public Label m_oLblUnlockText;
		public Label m_oLblUnlockLevel;

		/// <summary>
		/// True between FadeIn and FadeOut; the timer and the proximity dimming run only while it
		/// is set.
		/// </summary>
		bool m_bActive;
		float m_fFadeOutTimer;
		#endregion

		#region Constructor
		public UnlockGameFrame(PlayerWell playerWell)
			: base(0, 0, 64, 64)
		{
			m_oPlayerWell = playerWell;

			base.ApplyOpacityToChildren = true;

			GUITemplate oUnlockTemplate = GameCore.mContent.Load<GUITemplate>(@"GUI Templates\Unlock");

			base.Bounds = oUnlockTemplate.BestBounds;

			base.AutoCreateChildControls(oUnlockTemplate);
			
			//Get background
			m_oCtrlBackground = base.AutoCreateDictionary["Background"];

			//Get icon
			m_oCtrlUnlockIcon = base.AutoCreateDictionary["UnlockIcon"];

			//Get title
			m_oLblTitle = base.AutoCreateDictionary["Title"] as Label;
			m_oLblTitle.Font = Globals.mGameFontTitle;

			//Create labels
			m_oLblUnlockText = base.AutoCreateDictionary["UnlockText"] as Label;
			m_oLblUnlockLevel = base.AutoCreateDictionary["UnlockLevel"] as Label;

			// Update and FadeIn cast the animator to SlidingControlFader and ControlFader, so they
			// rely on this type.
			base.ControlAnimator = new SlidingControlFader(100f, 1f);

			//Set Colors
			m_oCtrlBackground.BorderColor = Globals.PlayerColors[(int)m_oPlayerWell.m_ePlayerIndex];

			//Location Based on whether or not it's a top or bottom Well.
			int nTilt = 135;
			switch (m_oPlayerWell.m_ePlayerIndex)
			{
				case PlayerIndex.One:
					base.Location = new Point(
						(int)GameCore.ms_oInsideUpperLeft.X - 25,
						(int)GameCore.ms_oInsideUpperLeft.Y - 10 + nTilt);
					break;
				case PlayerIndex.Two:
					base.Location = new Point(
						(int)GameCore.ms_oInsideLowerRight.X - this.Bounds.Width + 25,
						(int)GameCore.ms_oInsideUpperLeft.Y - 10 + nTilt);
					break;
				case PlayerIndex.Three:
					base.Location = new Point(
						(int)GameCore.ms_oInsideUpperLeft.X - 25,
						(int)GameCore.ms_oInsideLowerRight.Y - this.Bounds.Height + 10 - nTilt);
					break;
				case PlayerIndex.Four:
					base.Location = new Point(
						(int)GameCore.ms_oInsideLowerRight.X - this.Bounds.Width + 25,
						(int)GameCore.ms_oInsideLowerRight.Y - this.Bounds.Height + 10 - nTilt);
					break;
			}

			// Starts hidden until FadeIn.
			Opacity = 0.0f;
		}
		#endregion

		public override float Opacity
		{
			get
			{
				return base.Opacity;
			}
			set
			{
				base.Opacity = value;

				// Runs after the base setter, multiplying whatever opacity the background then
				// holds by 0.7, so the background stays more see-through than the text.
				m_oCtrlBackground.Opacity *= 0.7f;
			}
		}

		public void FadeIn()
		{
			// Resets the timer so a repeated FadeIn shows the panel for the full 4 seconds again.
			m_fFadeOutTimer = mc_fTimeToFadeOut;
			m_bActive = true;

			((SlidingControlFader)base.ControlAnimator).m_nInitialControlX = base.Location.X;
			((SlidingControlFader)base.ControlAnimator).m_nInitialControlY = base.Location.Y;
			// Players One and Three are on the left, so they slide in to the right and out to the
			// left; Two and Four do the reverse.
			if (m_oPlayerWell.m_ePlayerIndex == PlayerIndex.One || m_oPlayerWell.m_ePlayerIndex == PlayerIndex.Three)
			{
				((SlidingControlFader)base.ControlAnimator).FadeIn(SlideDirection.Right);
			}
			else
			{
				((SlidingControlFader)base.ControlAnimator).FadeIn(SlideDirection.Left);
			}
		}

		public void FadeOut()
		{
			m_bActive = false;
			if (m_oPlayerWell.m_ePlayerIndex == PlayerIndex.One || m_oPlayerWell.m_ePlayerIndex == PlayerIndex.Three)
			{
				((SlidingControlFader)base.ControlAnimator).FadeOut(SlideDirection.Left);
			}
			else
			{
				((SlidingControlFader)base.ControlAnimator).FadeOut(SlideDirection.Right);
			}
		}

		public override void Draw()
		{
			if (Globals.mGameConfig != null)
			{
				m_oCtrlBackground.InvertBorderColor = Globals.mGameConfig.bInvertColors;
			}

			base.Draw();
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// The countdown starts only once the slide-in has finished.
			if (m_bActive && !((ControlFader)base.ControlAnimator).IsFading)
			{
				if (m_fFadeOutTimer > 0f)
				{
					m_fFadeOutTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					if (m_fFadeOutTimer <= 0f)
					{
						FadeOut();
					}
				}
			}

			// Dimming is skipped during any slide, so it does not fight the fader over opacity.
			if (m_bActive && !((ControlFader)base.ControlAnimator).IsFading && ((ControlFader)base.ControlAnimator).FadeDirection == FadeDirection.None)
			{
				bool bFadeMore = false;

				//Check to see if anything is near us
				for (int i = 0; i < GravityGame.ms_oPlayerWells.Count; ++i)
				{
					Vector2 oPos = GravityGame.ms_oPlayerWells[i].NonScaledScreenLocation;
					Rectangle oRectRegion = this.Bounds;
					// Tests only the centre point of each object against the panel's current
					// bounds.
					if (this.Bounds.Contains(new Point((int)oPos.X, (int)oPos.Y)))
					{
						bFadeMore = true;
						break;
					}
				}

				if (bFadeMore == false)
				{
					for (int i = 0; i < GravityGame.ms_oActiveGameTokens.Count; ++i)
					{
						Vector2 oPos = GravityGame.ms_oActiveGameTokens[i].NonScaledScreenLocation;
						if (this.Bounds.Contains(new Point((int)oPos.X, (int)oPos.Y)))
						{
							bFadeMore = true;
							break;
						}
					}
				}

				if (bFadeMore)
				{
					if (Opacity > 0.4f)
					{
						// Drops at 3 per second and rises at 1 per second below, e.g. at 60 fps
						// going from 1.0 to 0.4 takes about 12 frames (0.2 s), and recovering
						// takes about 0.6 s.
						Opacity -= 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
						if (Opacity < 0.4f)
							Opacity = 0.4f;
					}
				}
				else
				{
					if (Opacity < 1.0f)
					{
						Opacity += 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
						if (Opacity > 1.0f)
							Opacity = 1.0f;
					}
				}
			}
		}
	}
}
