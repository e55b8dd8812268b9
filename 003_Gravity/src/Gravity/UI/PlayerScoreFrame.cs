/*
 * Shows one player's HUD panel in a screen corner: the name, the gamer picture, the token count,
 * the score and the score multiplier, all read from the PlayerWell passed to the constructor. The
 * constructor builds the child controls from a loaded GUI template, places the panel in its
 * player's corner and starts a fade-in. Update then polls the well every frame and compares each
 * value with a cached last value, so label text is rewritten only when a value changes. Update
 * also pulses the mass label's scale, slides the score label, and dims the whole panel while any
 * well or active token sits inside its bounds. FadeIn and FadeOut drive the frame's ControlFader,
 * and the dimming waits until that fader is idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LorlaRix.GUI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Gravity.Game_Objects;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity.UI
{
    public class PlayerScoreFrame : Frame
    {
        private const float mc_fTimeToFadeOut = 5.0f;
        private float m_fFadeOutTimer;


        private float m_fDeadFadeTimer = mc_fDeadFadeTime;
        private const float mc_fDeadFadeTime = 0.5f;

        StringBuilder m_oStringBuilder = new StringBuilder( 256 );

        PlayerWell m_oPlayerWell;

        Control m_oCtrlBackground;

        Label m_oLblPlayerName;
        Control m_oCtrlPlayerIcon;
        Label m_oLblMassText;
        Label m_oLblScoreText;

        Label m_oLblScoreLabel;

        Label m_oLblMultiplierText;
        Control m_oCtrlMultiplyIcon;

        /// <summary>
        /// Returns the label text, which the constructor and every Update set from the gamertag or
        /// the "Player N" fallback.
        /// </summary>
        public string PlayerName
        {
            get
            {
                return m_oLblPlayerName.Text;
            }
        }

        /// <summary>
        /// These start at -10000 so the first Update comparison differs from any non-negative
        /// value. The constructor overwrites the mass value and FadeIn resets the score value.
        /// </summary>
        int m_nLastMass = -10000;
        int m_nLastScore = -10000;
        int m_nLastMultiplier = -10000;

        /// <summary>
        /// The score label slides between its template x (left) and 34 pixels to the right of it.
        /// m_fScoreLabelXPerc is the lerp weight, 0 at the left and 1 at the right, and it starts
        /// at 1 to match where the constructor places the label.
        /// </summary>
        float m_fScoreLabelLeftX, m_fScoreLabelRightX;
        float m_fScoreLabelXPerc = 1.0f;

        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                // After the base setter applies the value, the background is dimmed to 70% of what
                // it was left with. Because of this, each Opacity assignment in Update also
                // re-dims the background.
                base.Opacity = value;
                m_oCtrlBackground.Opacity *= 0.7f;
            }
        }

        public PlayerScoreFrame( PlayerWell playerWell ) :
            base( 0, 0, 64, 64 )
        {
            m_oPlayerWell = playerWell;
            ApplyOpacityToChildren = true;

            // The template supplies both the panel size and the named child controls that
            // AutoCreateDictionary is then indexed by.
            GUITemplate scoreFrameTemplate = LorlaRix.GameCore.mContent.Load<GUITemplate>( "GUI Templates\\PlayerScore" );
            Bounds = scoreFrameTemplate.BestBounds;

            AutoCreateChildControls( scoreFrameTemplate );

            m_oCtrlBackground = AutoCreateDictionary["Background"];

            m_oLblPlayerName = AutoCreateDictionary["PlayerTitle"] as Label;
            m_oCtrlPlayerIcon = AutoCreateDictionary["PlayerIcon"];
            m_oLblMassText = AutoCreateDictionary["MassText"] as Label;
            // The size enforcer's CurrentScale is what Update raises to make the mass label pulse
            // when the token count changes.
            m_oLblMassText.ControlAnimator = new ControlSizeEnforcer( 1.0f );

            m_oLblScoreText = AutoCreateDictionary["ScoreText"] as Label;

            m_oLblScoreLabel = AutoCreateDictionary["ScoreLabel"] as Label;
            m_fScoreLabelLeftX = m_oLblScoreLabel.Left;
            m_fScoreLabelRightX = m_fScoreLabelLeftX + 34;
            m_oLblScoreLabel.Location = new Point( (int)m_fScoreLabelRightX, m_oLblScoreLabel.Top );

            m_oLblMultiplierText = AutoCreateDictionary["MultiplierText"] as Label;
            m_oLblMultiplierText.ControlAnimator = new ControlFader( 0.25f );
            // The multiplier text and icon start hidden. Update fades them in only when the
            // multiplier rises above 1.
            m_oLblMultiplierText.IsVisible = false;

            m_oCtrlMultiplyIcon = AutoCreateDictionary["MultiplyIcon"];
            m_oCtrlMultiplyIcon.ControlAnimator = new ControlFader( 0.25f );
            m_oCtrlMultiplyIcon.IsVisible = false;

            // PlayerIndex.One is 0, so the fallback name for PlayerIndex.Two is "Player 2".
            if ( GravityCore.Instance.m_oSignedInGamers[ (int)playerWell.m_ePlayerIndex ] == null )
            {
                m_oLblPlayerName.Text = "Player " + (int)(playerWell.m_ePlayerIndex + 1);
            }
            else
            {
                m_oLblPlayerName.Text = GravityCore.Instance.m_oSignedInGamers[ (int)playerWell.m_ePlayerIndex ].Gamertag;
            }

            ControlAnimator = new ControlFader( 1.0f );

            m_oCtrlBackground.BorderColor = Globals.PlayerColors[ (int)m_oPlayerWell.m_ePlayerIndex ];

            // Each of the four players gets one corner: One top-left, Two top-right, Three
            // bottom-left, Four bottom-right. The panel is pushed 25 pixels outward horizontally
            // and 10 vertically past the inside area.
            switch ( m_oPlayerWell.m_ePlayerIndex )
            {
                case PlayerIndex.One:
                    Location = new Point( (int)LorlaRix.GameCore.ms_oInsideUpperLeft.X - 25, (int)LorlaRix.GameCore.ms_oInsideUpperLeft.Y - 10 );
                    break;
                case PlayerIndex.Two:
                    Location = new Point( (int)LorlaRix.GameCore.ms_oInsideLowerRight.X - Bounds.Width + 25, (int)LorlaRix.GameCore.ms_oInsideUpperLeft.Y - 10 );
                    break;
                case PlayerIndex.Three:
                    Location = new Point( (int)LorlaRix.GameCore.ms_oInsideUpperLeft.X - 25, (int)LorlaRix.GameCore.ms_oInsideLowerRight.Y - Bounds.Height + 10 );
                    break;
                case PlayerIndex.Four:
                    Location = new Point( (int)LorlaRix.GameCore.ms_oInsideLowerRight.X - Bounds.Width + 25, (int)LorlaRix.GameCore.ms_oInsideLowerRight.Y - Bounds.Height + 10 );
                    break;
            }

			// Seeding the cached count means the first Update sees no change, so there is no scale
			// pulse at start. The mass text is rewritten only once the count moves.
			m_nLastMass = playerWell.m_nNumTokens;

            FadeIn();
		}

        public void FadeIn()
        {
            // Resetting the cached score forces Update to rewrite the score text on its next call.
            m_nLastScore = -10000;
            m_fFadeOutTimer = mc_fTimeToFadeOut;

            (this.ControlAnimator as ControlFader).FadeIn();
        }

        public void FadeOut()
        {
            (this.ControlAnimator as ControlFader).FadeOut();
        }

        public override void Draw()
        {
            if ( Globals.mGameConfig != null )
            {
                // The border inversion follows the config each frame. When no config exists, the
                // current setting is kept.
                m_oCtrlBackground.InvertBorderColor = Globals.mGameConfig.bInvertColors;
            }

            base.Draw();
        }

        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            if ( m_nLastMass != m_oPlayerWell.m_nNumTokens )
            {
                // The pulse depends on the size of the change. Going from 20 tokens to 17 gives
                // nDiff 3 and adds 0.75 to the scale.
                int nDiff = Math.Abs( m_nLastMass - m_oPlayerWell.m_nNumTokens );
                m_nLastMass = m_oPlayerWell.m_nNumTokens;

                if ( m_oPlayerWell.m_nNumTokens > 0 )
                {
                    m_oLblMassText.Text = m_oPlayerWell.m_nNumTokens.ToString();
                }
                else
                {
                    m_oLblMassText.Text = "DEAD";
                }

                // Each lost or gained token adds 0.25 to the scale, capped at 2.0. The loop equals
                // min(scale + 0.25 * nDiff, 2.0).
                while ( nDiff > 0 )
                {
                    nDiff--;
                    (m_oLblMassText.ControlAnimator as ControlSizeEnforcer).CurrentScale += 0.25f;
                    if ( (m_oLblMassText.ControlAnimator as ControlSizeEnforcer).CurrentScale > 2.0f )
                    {
                        (m_oLblMassText.ControlAnimator as ControlSizeEnforcer).CurrentScale = 2.0f;
                    }
                }
            }

            // Colour thresholds: 0 is red; 1 to 10 is red with a repeated pulse; 11 to 24 is
            // yellow; 25 and up is green. A negative count falls into the 1-to-10 branch and also
            // pulses.
            if ( m_oPlayerWell.m_nNumTokens == 0 )
            {
                m_oLblMassText.ForeColor = new Color( 255, 25, 25 );
            }
            else if ( m_oPlayerWell.m_nNumTokens <= 10 )
            {
                m_oLblMassText.ForeColor = new Color( 255, 25, 25 );
                // The scale is pushed back to 2.0 whenever it has dropped to 1.0 or below, which
                // keeps a low count visibly throbbing.
                if ( (m_oLblMassText.ControlAnimator as ControlSizeEnforcer).CurrentScale <= 1.0f )
                {
                    (m_oLblMassText.ControlAnimator as ControlSizeEnforcer).CurrentScale = 2.0f;
                }
            }
            else if ( m_oPlayerWell.m_nNumTokens < 25 )
            {
                m_oLblMassText.ForeColor = new Color( 255, 255, 25 );
            }
            else
            {
                m_oLblMassText.ForeColor = new Color( 25, 255, 25 );
            }

            if ( m_nLastMultiplier != m_oPlayerWell.m_nCurrentMultiplier )
            {
                // Fades happen only when the multiplier crosses between 1 and above 1. A change
                // such as 2 to 3 only rewrites the text.
                if ( m_nLastMultiplier == 1 && m_oPlayerWell.m_nCurrentMultiplier > 1 )
                {
                    (m_oLblMultiplierText.ControlAnimator as ControlFader).FadeIn();
                    (m_oCtrlMultiplyIcon.ControlAnimator as ControlFader).FadeIn();
                }
                else if ( m_nLastMultiplier > 1 && m_oPlayerWell.m_nCurrentMultiplier == 1 )
                {
                    (m_oLblMultiplierText.ControlAnimator as ControlFader).FadeOut();
                    (m_oCtrlMultiplyIcon.ControlAnimator as ControlFader).FadeOut();
                }

                m_nLastMultiplier = m_oPlayerWell.m_nCurrentMultiplier;
                m_oLblMultiplierText.Text = m_oPlayerWell.m_nCurrentMultiplier.ToString();
            }

            // At a multiplier of 1, the label slides right at 1.0 per second, taking one second
            // for the full 34 pixels. Otherwise it slides left at 4.0 per second, taking 0.25 s.
            // At 60 fps that is about 0.017 or 0.067 of the distance per frame.
            if ( m_nLastMultiplier == 1 )
            {
                if ( m_fScoreLabelXPerc < 1.0f )
                {
                    m_fScoreLabelXPerc += 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ( m_fScoreLabelXPerc > 1.0f )
                    {
                        m_fScoreLabelXPerc = 1.0f;
                    }

                    m_oLblScoreLabel.Location = new Point( (int)MathHelper.Lerp( m_fScoreLabelLeftX, m_fScoreLabelRightX, m_fScoreLabelXPerc ), m_oLblScoreLabel.Location.Y );
                }
            }
            else
            {
                if ( m_fScoreLabelXPerc > 0.0f )
                {
                    m_fScoreLabelXPerc -= 4.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ( m_fScoreLabelXPerc < 0.0f )
                    {
                        m_fScoreLabelXPerc = 0.0f;
                    }

                    m_oLblScoreLabel.Location = new Point( (int)MathHelper.Lerp( m_fScoreLabelLeftX, m_fScoreLabelRightX, m_fScoreLabelXPerc ), m_oLblScoreLabel.Location.Y );
                }
            }

            if ( m_nLastScore != m_oPlayerWell.m_nCurrentScore )
            {
                m_nLastScore = m_oPlayerWell.m_nCurrentScore;

                // The "###,###,###" custom format gives an empty string for zero, so zero is
                // written directly.
                if ( m_oPlayerWell.m_nCurrentScore == 0 )
                {
                    m_oLblScoreText.Text = "0";
                }
                else
                {
                    // The shared StringBuilder is cleared and reused instead of building a new
                    // string through concatenation. For example, 1234567 formats as "1,234,567"
                    // with the current culture's group separator.
                    m_oStringBuilder.Remove( 0, m_oStringBuilder.Length );
                    m_oStringBuilder.AppendFormat( "{0:###,###,###}", m_oPlayerWell.m_nCurrentScore );

                    m_oLblScoreText.Text = m_oStringBuilder.ToString();
                }
            }

            // The name and picture are refreshed every frame, so signing in or out during play
            // updates the panel.
            if ( GravityCore.Instance.m_oSignedInGamers[ (int)m_oPlayerWell.m_ePlayerIndex ] == null )
            {
                m_oLblPlayerName.Text = "Player " + (int)(m_oPlayerWell.m_ePlayerIndex + 1);
            }
            else
            {
                m_oLblPlayerName.Text = GravityCore.Instance.m_oSignedInGamers[ (int)m_oPlayerWell.m_ePlayerIndex ].Gamertag;
            }

            if ( GravityCore.Instance.m_oSignedInProfiles[ (int)m_oPlayerWell.m_ePlayerIndex ] == null )
            {
                // Without a signed-in profile, the icon shows the ScreenBack texture from the
                // content manager.
                m_oCtrlPlayerIcon.BackTexture = LorlaRix.GameCore.mContent.Load<Texture2D>( "HUD\\ScreenBack" );
            }
            else
            {
                m_oCtrlPlayerIcon.BackTexture = GravityCore.Instance.m_oSignedInProfiles[ (int)m_oPlayerWell.m_ePlayerIndex ].GamerPicture;
            }

            // Overlap dimming runs only when the fader is idle at full target opacity. This keeps
            // it from fighting a FadeIn or FadeOut in progress.
            if ( (this.ControlAnimator as ControlFader).FadeDirection == FadeDirection.None && (this.ControlAnimator as ControlFader).mTargetOpactiy == 1.0f )
            {
                bool bWellInRect = false;
                // Only each object's unscaled screen location is tested against Bounds, not its
                // size. Wells are checked first, and tokens are checked only when no well is
                // inside.
                for ( int i = 0; i < GravityGame.ms_oPlayerWells.Count; i++ )
                {
                    Vector2 vTestPos = GravityGame.ms_oPlayerWells[i].NonScaledScreenLocation;
                    if ( Bounds.Contains( new Point( (int)vTestPos.X, (int)vTestPos.Y ) ) )
                    {
                        bWellInRect = true;
                        break;
                    }
                }

                if ( !bWellInRect )
                {
                    for ( int i = 0; i < GravityGame.ms_oActiveGameTokens.Count; i++ )
                    {
                        Vector2 vTestPos = GravityGame.ms_oActiveGameTokens[i].NonScaledScreenLocation;
                        if ( Bounds.Contains( new Point( (int)vTestPos.X, (int)vTestPos.Y ) ) )
                        {
                            bWellInRect = true;
                            break;
                        }
                    }
                }

                // When something is covered, opacity drops at 3.0 per second to a floor of 0.4, so
                // going from 1.0 to 0.4 takes 0.2 s. Once the area is clear, it recovers at 1.0
                // per second and takes 0.6 s to return.
                if ( bWellInRect )
                {
                    if ( Opacity > 0.4f )
                    {
                        this.Opacity -= 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if ( this.Opacity < 0.4f )
                        {
                            this.Opacity = 0.4f;
                        }
                    }
                }
                else
                {
                    if ( Opacity < 1.0f )
                    {
                        this.Opacity += 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if ( this.Opacity > 1.0f )
                        {
                            this.Opacity = 1.0f;
                        }
                    }
                }
            }
        }
    }
}
