/*
 * Shows a small round frame over a player's well on screen, labeled with the gamer's gamertag or
 * "Player N" when no gamer is signed in. The frame follows the well every Update and is shown or
 * hidden through a ControlFader or by changing its opacity directly. Pressing A toggles a
 * forced-on state that holds the frame at full opacity. Once forced-on ends, a countdown, or the
 * well running out of tokens, leads to a fade-out. FadeIn restarts the five-second countdown.
 */
using Microsoft.Xna.Framework;
using LorlaRix.GUI;
using Microsoft.Xna.Framework.Graphics;
using Gravity.Game_Objects;
using LorlaRix;
using Microsoft.Xna.Framework.GamerServices;
using LorlaRix.Sensor;

namespace Gravity.UI
{
    public class PlayerWellFocusFrame : Frame
    {
        /// <summary>
        /// Seconds the frame stays fully visible after FadeIn before it starts fading out.
        /// </summary>
        private const float mc_fTimeToFadeOut = 5.0f;
        private float m_fFadeOutTimer;

        private PlayerWell m_oPlayerWell;

        private Control m_oCtrlBackgroundShadow;

        private Label m_oLblPlayerName;
        private Label m_oLblPlayerNameShadow;

        /// <summary>
        /// True while the player has toggled the frame on with A; it keeps the frame at full
        /// opacity.
        /// </summary>
        public bool m_bForceOn;

        public PlayerWellFocusFrame(PlayerWell playerWell)
            : base(0, 0, 64, 64)
        {
            m_oPlayerWell = playerWell;

            ApplyOpacityToChildren = true;

            BackTexture = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Circle1");
            DrawBorder = false;
            BorderStyle = BorderRenderStyle.None;

            BorderSize = 10;

            BackColor = Color.Black;

            // A white circle 1 pixel up and left behind the black one gives the frame a light
            // edge.
            m_oCtrlBackgroundShadow = new Label(-1, -1, 64, 64);
            m_oCtrlBackgroundShadow.BackColor = Color.White;
            m_oCtrlBackgroundShadow.BackTexture = GameCore.mContent.Load<Texture2D>("Textures\\GeometryTheme\\Circle1");
            AddChildControl(m_oCtrlBackgroundShadow);

            // The name label and its black shadow are 2 pixels apart, so the shadow shows below
            // and to the right of the colored text.
            m_oLblPlayerName = new Label((Bounds.Width / 2) - 2, -9, 10, 10);
            m_oLblPlayerName.TextScale = 0.7f;
            m_oLblPlayerName.TextAlign = TextAlign.Center;
            m_oLblPlayerName.VerticalAlign = VerticalAlign.Middle;
            m_oLblPlayerName.Font = Globals.mGameFontTitleLarge;
            m_oLblPlayerName.TextScale = 0.3f;
            m_oLblPlayerName.ForeColor = new Color(playerWell.mColor.Value);
            AddChildControl(m_oLblPlayerName);

            m_oLblPlayerNameShadow = new Label((Bounds.Width / 2), -7, 10, 10);
            m_oLblPlayerNameShadow.TextScale = 0.7f;
            m_oLblPlayerNameShadow.TextAlign = TextAlign.Center;
            m_oLblPlayerNameShadow.VerticalAlign = VerticalAlign.Middle;
            m_oLblPlayerNameShadow.Font = Globals.mGameFontTitleLarge;
            m_oLblPlayerNameShadow.TextScale = 0.3f;
            m_oLblPlayerNameShadow.ForeColor = Color.Black;
            AddChildControl(m_oLblPlayerNameShadow);

            // The well's player index selects the signed-in gamer; a null entry gives a 1-based
            // label, so index 0 shows "Player 1".
            if (GravityCore.Instance.m_oSignedInGamers[(int)playerWell.m_ePlayerIndex] == null)
            {
                m_oLblPlayerName.Text =
                    m_oLblPlayerNameShadow.Text = "Player " + ((int)playerWell.m_ePlayerIndex + 1).ToString();
            }
            else
            {
                m_oLblPlayerName.Text =
                    m_oLblPlayerNameShadow.Text = GravityCore.Instance.m_oSignedInGamers[(int)playerWell.m_ePlayerIndex].Gamertag;
            }

            ControlAnimator = new ControlFader(0.5f);

            UpdatePosition();
        }

        public void FadeIn()
        {
            m_fFadeOutTimer = mc_fTimeToFadeOut;
            (ControlAnimator as ControlFader).FadeIn();
        }

        public void FadeOut()
        {
            (ControlAnimator as ControlFader).FadeOut();
        }

        private void UpdatePosition()
        {
            // Centers the 64×64 frame on the well's scaled screen position, plus 1 pixel: a well
            // at x = 200 gives 200 − 32 + 1 = 169.
            Location = new Point(
                (int)m_oPlayerWell.ScaledScreenLocation.X - (Bounds.Width / 2) + 1,
                (int)m_oPlayerWell.ScaledScreenLocation.Y - (Bounds.Height / 2) + 1);
        }

        public override void Update(GameTime gameTime)
        {
            // The position is refreshed before the base update, so the frame and its children
            // follow the well in the same frame.
            UpdatePosition();

            base.Update(gameTime);

            if (SensorXNAGamePad.WasAJustPressed(m_oPlayerWell.m_ePlayerIndex))
            {
                // Turning forced-on off sets a tiny timer, so once the frame is fully opaque the
                // countdown branch fades it out almost at once.
                if (m_bForceOn) m_fFadeOutTimer = 0.01f;
                m_bForceOn = !m_bForceOn;
            }

            // A well with no tokens ends forced-on. A visible frame is snapped to full opacity
            // with a 0.05 s timer, so it fades out on the following frames, and the return skips
            // the rest of this update.
            if (m_oPlayerWell.m_nNumTokens <= 0 &&
                m_bForceOn)
            {
                m_bForceOn = false;

                if (IsVisible && Opacity > 0)
                {
                    IsVisible = true;
                    Opacity = 1;
                    m_fFadeOutTimer = 0.049999997f;
                    return;
                }
            }
            else if (m_bForceOn)
            {
                IsVisible = true;
                // While forced on, opacity rises by 8 per second, going from 0 to 1 in 0.125 s,
                // and is clamped at 1.
                Opacity += 8f * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (Opacity > 1.0f)
                {
                    Opacity = 1.0f;
                    return;
                }
            }
            else if (Opacity == 1.0f && m_fFadeOutTimer > 0.0f)
            {
                m_fFadeOutTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (m_fFadeOutTimer <= 0.0f)
                {
                    FadeOut();
                }
            }
        }

        public override void Draw()
        {
            if (Globals.mGameConfig != null)
            {
                // The name label's inverted color follows the game's invert-colors setting
                // whenever a config is loaded.
                m_oLblPlayerName.InvertForeColor = Globals.mGameConfig.bInvertColors;
            }

            base.Draw();
        }
    }
}
