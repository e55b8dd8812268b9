/*
 * Shows the top ten names and scores for one difficulty at a time, inside a bordered,
 * semi-transparent frame whose child controls are built from the "GUI Templates\HighScores"
 * template. LoadContent must run before Activate or UpdateHighScoresText, because it fills the
 * label lists and the label fields those methods use. While the screen is open, Update reads
 * gamepad and keyboard input and steps through Easy, Normal, Hard and Extreme in a loop. Each step
 * calls UpdateHighScoresText, which crossfades the three difficulty captions and rewrites the ten
 * rows. A, B, Enter or Backspace sets the next state to the main menu and closes the screen, while
 * BeginRender ties the frame's opacity to how far the screen has opened.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.GUI;
using Gravity.UI;
using Microsoft.Xna.Framework.Input;

namespace Gravity
{
    public class HighScoresScreen : LorlaRix.Screen
    {
        private const int mc_nWidth = 500;
        private const int mc_nHeight = 497;

        /// <summary>
        /// Centres the 500x497 box on the fixed drawing surface: 250 is half the width and 248 is
        /// 497/2 in integer division, so a 1280-wide surface gives X = 640 - 250 = 390.
        /// </summary>
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 250, GameCore.mFixedDrawingHeight / 2 - 248);

        
        /// <summary>
        /// Parent of every control on this screen, including the three ghost labels created in
        /// LoadContent.
        /// </summary>
        private Frame m_oMainFrame;
        /// <summary>
        /// Index i holds the row for rank i+1, because LoadContent adds the labels in the order
        /// Name1 to Name10 and Score1 to Score10.
        /// </summary>
        private List<Label> m_oNameLabels = new List<Label>();
        private List<Label> m_oScoreLabels = new List<Label>();
        /// <summary>
        /// Selects the table that GetHighScores returns; Activate overwrites this Normal default
        /// before anything is drawn.
        /// </summary>
        private Difficulty m_eCurrentViewedDifficulty = Difficulty.Normal;

        private Label m_oLblCurrentDiff;
        /// <summary>
        /// Each ghost label has the same template config as its real label and starts at opacity 0;
        /// it takes over the outgoing caption and fades it out while the real label fades the new
        /// one in.
        /// </summary>
        private Label m_oLblCurrentDiffGhost;
        /// <summary>
        /// Arrow icons shrunk to half scale by Update when the player moves to the previous or next
        /// difficulty.
        /// </summary>
        private Control m_oCtrlPreviousDiff;
        private Label m_oLblPreviousDiff;
        private Label m_oLblPreviousDiffGhost;
        private Control m_oCtrlNextDiff;
        private Label m_oLblNextDiff;
        private Label m_oLblNextDiffGhost;
        public HighScoresScreen(Game game)
            : base(0, 0, 1, 1, game, null)
        {
            // The base is built with a 1x1 rectangle at the origin and then given the real centred
            // bounds here.
            mBounds = new Rectangle(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight);
            // Matches the NonPremultiplied blend state that Render passes to the sprite batch.
            mScreenBlendMode = BlendState.NonPremultiplied;
        }

        public override void Activate()
        {
            base.Activate();

            mNextState = GameStateSwitch.None;
            // The screen opens on the difficulty held in Globals.NextDifficulty rather than on the
            // last one viewed.
            m_eCurrentViewedDifficulty = Globals.NextDifficulty;

            // This starts the caption fades, and the FinishNow calls below jump every fader to its
            // end. The new captions therefore show at once, with no crossfade from whatever was
            // shown before.
            UpdateHighScoresText();

            (m_oLblCurrentDiff.ControlAnimator as ControlFader).FinishNow();
            (m_oLblCurrentDiffGhost.ControlAnimator as ControlFader).FinishNow();
            (m_oLblPreviousDiff.ControlAnimator as ControlFader).FinishNow();
            (m_oLblPreviousDiffGhost.ControlAnimator as ControlFader).FinishNow();
            (m_oLblNextDiff.ControlAnimator as ControlFader).FinishNow();
            (m_oLblNextDiffGhost.ControlAnimator as ControlFader).FinishNow();

            // Hidden only after the fades are finished, so no faded-out copy of an old caption
            // stays on screen.
            m_oLblCurrentDiffGhost.IsVisible = m_oLblPreviousDiffGhost.IsVisible = m_oLblNextDiffGhost.IsVisible = false;
        }
        /// <summary>
        /// Sets the three captions and the ten rows for m_eCurrentViewedDifficulty; it is called
        /// from Activate and after each change of difficulty in Update.
        /// </summary>
        public void UpdateHighScoresText()
        {
            // The ghosts must be visible for their fade-out to show; Activate and the exit path in
            // Update hide them again.
            m_oLblCurrentDiffGhost.IsVisible = m_oLblPreviousDiffGhost.IsVisible = m_oLblNextDiffGhost.IsVisible = true;

            // Every case repeats one pattern for the previous, current and next slots: copy the
            // old text and colour into the ghost, fade the ghost out, write the new text and
            // colour, and fade the real label in. A value other than these four changes no
            // caption.
            switch (m_eCurrentViewedDifficulty)
            {
                // Previous wraps round to the red ex7r3m3! caption, matching the wrap from Easy to
                // Extreme in Update.
                case (Difficulty.Easy):
                    m_oLblPreviousDiffGhost.Text = m_oLblPreviousDiff.Text;
                    m_oLblPreviousDiffGhost.ForeColor = m_oLblPreviousDiff.ForeColor;
                    (m_oLblPreviousDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblPreviousDiff.Text = "ex7r3m3!";
                    m_oLblPreviousDiff.ForeColor = new Color((byte)255, (byte)50, (byte)50);
                    (m_oLblPreviousDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblCurrentDiffGhost.Text = m_oLblCurrentDiff.Text;
                    m_oLblCurrentDiffGhost.ForeColor = m_oLblCurrentDiff.ForeColor;
                    (m_oLblCurrentDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblCurrentDiff.Text = "Noob Difficulty";
                    m_oLblCurrentDiff.ForeColor = new Color((byte)50, (byte)255, (byte)50);
                    (m_oLblCurrentDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblNextDiffGhost.Text = m_oLblNextDiff.Text;
                    m_oLblNextDiffGhost.ForeColor = m_oLblNextDiff.ForeColor;
                    (m_oLblNextDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblNextDiff.Text = "Normal";
                    m_oLblNextDiff.ForeColor = new Color((byte)255, (byte)255, (byte)50);
                    (m_oLblNextDiff.ControlAnimator as ControlFader).FadeIn();
                    break;
                // Each difficulty keeps one colour in every slot: Noob green, Normal yellow, Epic
                // orange and ex7r3m3! red.
                case (Difficulty.Normal):
                    m_oLblPreviousDiffGhost.Text = m_oLblPreviousDiff.Text;
                    m_oLblPreviousDiffGhost.ForeColor = m_oLblPreviousDiff.ForeColor;
                    (m_oLblPreviousDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblPreviousDiff.Text = "Noob";
                    m_oLblPreviousDiff.ForeColor = new Color((byte)50, (byte)255, (byte)50);
                    (m_oLblPreviousDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblCurrentDiffGhost.Text = m_oLblCurrentDiff.Text;
                    m_oLblCurrentDiffGhost.ForeColor = m_oLblCurrentDiff.ForeColor;
                    (m_oLblCurrentDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblCurrentDiff.Text = "Normal Difficulty";
                    m_oLblCurrentDiff.ForeColor = new Color((byte)255, (byte)255, (byte)50);
                    (m_oLblCurrentDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblNextDiffGhost.Text = m_oLblNextDiff.Text;
                    m_oLblNextDiffGhost.ForeColor = m_oLblNextDiff.ForeColor;
                    (m_oLblNextDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblNextDiff.Text = "Epic";
                    m_oLblNextDiff.ForeColor = new Color((byte)255, (byte)150, (byte)50);
                    (m_oLblNextDiff.ControlAnimator as ControlFader).FadeIn();
                    break;
                case (Difficulty.Hard):
                    m_oLblPreviousDiffGhost.Text = m_oLblPreviousDiff.Text;
                    m_oLblPreviousDiffGhost.ForeColor = m_oLblPreviousDiff.ForeColor;
                    (m_oLblPreviousDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblPreviousDiff.Text = "Normal";
                    m_oLblPreviousDiff.ForeColor = new Color((byte)255, (byte)255, (byte)50);
                    (m_oLblPreviousDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblCurrentDiffGhost.Text = m_oLblCurrentDiff.Text;
                    m_oLblCurrentDiffGhost.ForeColor = m_oLblCurrentDiff.ForeColor;
                    (m_oLblCurrentDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblCurrentDiff.Text = "Epic Difficulty";
                    m_oLblCurrentDiff.ForeColor = new Color((byte)255, (byte)150, (byte)50);
                    (m_oLblCurrentDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblNextDiffGhost.Text = m_oLblNextDiff.Text;
                    m_oLblNextDiffGhost.ForeColor = m_oLblNextDiff.ForeColor;
                    (m_oLblNextDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblNextDiff.Text = "ex7r3m3!";
                    m_oLblNextDiff.ForeColor = new Color((byte)255, (byte)50, (byte)50);
                    (m_oLblNextDiff.ControlAnimator as ControlFader).FadeIn();
                    break;
                // Next wraps round to Noob, matching the wrap from Extreme to Easy in Update.
                case (Difficulty.Extreme):
                    m_oLblPreviousDiffGhost.Text = m_oLblPreviousDiff.Text;
                    m_oLblPreviousDiffGhost.ForeColor = m_oLblPreviousDiff.ForeColor;
                    (m_oLblPreviousDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblPreviousDiff.Text = "Epic";
                    m_oLblPreviousDiff.ForeColor = new Color((byte)255, (byte)150, (byte)50);
                    (m_oLblPreviousDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblCurrentDiffGhost.Text = m_oLblCurrentDiff.Text;
                    m_oLblCurrentDiffGhost.ForeColor = m_oLblCurrentDiff.ForeColor;
                    (m_oLblCurrentDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblCurrentDiff.Text = "ex7r3m3! Difficulty";
                    m_oLblCurrentDiff.ForeColor = new Color((byte)255, (byte)50, (byte)50);
                    (m_oLblCurrentDiff.ControlAnimator as ControlFader).FadeIn();

                    m_oLblNextDiffGhost.Text = m_oLblNextDiff.Text;
                    m_oLblNextDiffGhost.ForeColor = m_oLblNextDiff.ForeColor;
                    (m_oLblNextDiffGhost.ControlAnimator as ControlFader).FadeOut();
                    m_oLblNextDiff.Text = "Noob";
                    m_oLblNextDiff.ForeColor = new Color((byte)50, (byte)255, (byte)50);
                    (m_oLblNextDiff.ControlAnimator as ControlFader).FadeIn();
                    break;
            }

            // Exactly ten rows are filled, so mHighScores and mNames must hold at least ten
            // entries. A score of zero or less counts as an empty slot.
            for (int i = 0; i < 10; ++i)
            {
                if (Globals.GetHighScores(m_eCurrentViewedDifficulty).mHighScores[i] > 0)
                {
                    m_oNameLabels[i].Text = Globals.GetHighScores(m_eCurrentViewedDifficulty).mNames[i];
                    // The "#,##0" format adds group separators, so 1234567 becomes "1,234,567" and
                    // 0 stays "0".
                    m_oScoreLabels[i].Text = Globals.GetHighScores(m_eCurrentViewedDifficulty).mHighScores[i].ToString("#,##0");
                }
                else
                {
                    // Empty slots get a placeholder name and a score of "0", so text from another
                    // difficulty never stays behind.
                    m_oNameLabels[i].Text = "[No High Score Set]";
                    m_oScoreLabels[i].Text = 0.ToString();
                }
            }
        }

        public override void LoadContent()
        {
            // The template supplies the control layout and the config entries whose names are
            // looked up below.
            GUITemplate oGUITemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\HighScores");

            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight);
            // Fills AutoCreateDictionary with the controls named in the template; every key used
            // below must exist in it, or the lookup throws.
            m_oMainFrame.AutoCreateChildControls(oGUITemplate);
            // Alpha 200 of 255 leaves the black background slightly see-through.
            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            for (int i = 0; i < 10; ++i)
            {
                // For i = 0 the keys are "Name1" and "Score1"; the "as Label" casts give null for
                // a control that is not a Label.
                m_oNameLabels.Add(m_oMainFrame.AutoCreateDictionary["Name" + (i + 1).ToString()] as Label);
                m_oScoreLabels.Add(m_oMainFrame.AutoCreateDictionary["Score" + (i + 1).ToString()] as Label);
            }

            m_oLblCurrentDiff = m_oMainFrame.AutoCreateDictionary["CurrentDiffLabel"] as Label;
            // All six caption faders take 0.25 seconds, so the ghost's fade-out and the real
            // label's fade-in run side by side.
            m_oLblCurrentDiff.ControlAnimator = new ControlFader(0.25f);
            // Built with an empty rectangle, then given the same config entry as CurrentDiffLabel,
            // so it lies exactly over the real label with the same style.
            m_oLblCurrentDiffGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblCurrentDiffGhost.UpdateFromConfig(oGUITemplate.ConfigDictionary["CurrentDiffLabel"]);
            // Starts fully transparent, so the ghost cannot be seen until UpdateHighScoresText
            // gives it text and fades it out.
            m_oLblCurrentDiffGhost.Opacity = 0.0f;
            m_oLblCurrentDiffGhost.ControlAnimator = new ControlFader(0.25f);
            m_oCtrlPreviousDiff = m_oMainFrame.AutoCreateDictionary["PreviousDiffIcon"];
            m_oLblPreviousDiff = m_oMainFrame.AutoCreateDictionary["PreviousDiffLabel"] as Label;
            m_oLblPreviousDiff.ControlAnimator = new ControlFader(0.25f);
            m_oLblPreviousDiffGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblPreviousDiffGhost.UpdateFromConfig(oGUITemplate.ConfigDictionary["PreviousDiffLabel"]);
            m_oLblPreviousDiffGhost.Opacity = 0.0f;
            m_oLblPreviousDiffGhost.ControlAnimator = new ControlFader(0.25f);
            m_oCtrlNextDiff = m_oMainFrame.AutoCreateDictionary["NextDiffIcon"];
            m_oLblNextDiff = m_oMainFrame.AutoCreateDictionary["NextDiffLabel"] as Label;
            m_oLblNextDiff.ControlAnimator = new ControlFader(0.25f);
            m_oLblNextDiffGhost = new Label(Rectangle.Empty, m_oMainFrame);
            m_oLblNextDiffGhost.UpdateFromConfig(oGUITemplate.ConfigDictionary["NextDiffLabel"]);
            m_oLblNextDiffGhost.Opacity = 0.0f;
            m_oLblNextDiffGhost.ControlAnimator = new ControlFader(0.25f);

            // Update sets CurrentScale on these enforcers to 0.5 as feedback when the player moves
            // in that direction.
            m_oCtrlPreviousDiff.ControlAnimator = new ControlSizeEnforcer(2f);
            m_oCtrlNextDiff.ControlAnimator = new ControlSizeEnforcer(2f);

            (m_oMainFrame.AutoCreateDictionary["PlayerNameTitle"] as Label).Font = Globals.mGameFontBoldItalic;
            // The three column titles are set to the bold italic game font in light grey after the
            // template has created them.
            m_oMainFrame.AutoCreateDictionary["PlayerNameTitle"].ForeColor = new Color(200, 200, 200);
            (m_oMainFrame.AutoCreateDictionary["RankTitle"] as Label).Font = Globals.mGameFontBoldItalic;
            m_oMainFrame.AutoCreateDictionary["RankTitle"].ForeColor = new Color(200, 200, 200);
            (m_oMainFrame.AutoCreateDictionary["ScoreTitle"] as Label).Font = Globals.mGameFontBoldItalic;
            m_oMainFrame.AutoCreateDictionary["ScoreTitle"].ForeColor = new Color(200, 200, 200);

            // Called only after every control is made and styled.
            base.LoadContent();
        }

        #region Screen Functions

        /// <summary>
        /// Runs before each Render and fades the frame in step with the screen's open or close
        /// progress.
        /// </summary>
        public override void BeginRender()
        {
            // Once the screen is open and the frame has reached full opacity, nothing is left to
            // fade, so this work is skipped.
            if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
            {
                return; // we don't need to do more than force the fader on the first  render
            }
            else
            {
                // While opening or closing, the frame and each direct child use mPercentOpened as
                // their opacity.
                m_oMainFrame.Opacity = mPercentOpened;

                for (int i = 0; i < m_oMainFrame.Controls.Count; ++i)
                {
                    m_oMainFrame.Controls[i].Opacity = mPercentOpened;
                }
            }
        }

        public override void Render()
        {

            // The frame is drawn in its own Begin/End pair with the same blend state as
            // mScreenBlendMode.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();

            // Runs only after the sprite batch has ended, so the base drawing is not inside this
            // batch.
            base.Render();
        }
        public override void EndRender()
        {
        }
        /// <summary>
        /// Mouse events go straight to the base; this screen does not handle the mouse itself.
        /// </summary>
        public override bool ProcessMouse(LorlaRix.Sensor.MouseEvent mouseEvent, LorlaRix.Sensor.MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        /// <summary>
        /// Input is read only while the screen is fully open, but base.Update runs every frame in
        /// every state.
        /// </summary>
        public override GameStateSwitch Update(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Open)
            {
                // The frame and its animators, such as the faders and size enforcers, advance only
                // in this branch.
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                PlayerIndex? oGamepad_A_Pressed = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? oGamepad_B_Pressed = SensorXNAGamePad.WasBJustPressed();

                // Despite the name, this flag covers gamepad A or B on any pad, Enter and
                // Backspace; the Escape key is not checked.
                bool bEscPressed = oGamepad_A_Pressed.HasValue ||
                                   oGamepad_B_Pressed.HasValue ||
                                   SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) ||
                                   SensorXNAKeyboard.WasKeyJustPressed(Keys.Back);

                PlayerIndex? oPlayerIndex;
                // Fires once when a left trigger crosses 0.5, not on every frame while it is held.
                oPlayerIndex = SensorXNAGamePad.WasLeftTriggerValueJustBroughtOver(0.5f);
                // Only one branch runs per frame: previous first, then next, then leaving the
                // screen.
                if (oPlayerIndex.HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.PageUp))
                {
                    (m_oCtrlPreviousDiff.ControlAnimator as ControlSizeEnforcer).CurrentScale = 0.5f;

                    // Steps backwards, with Easy wrapping round to Extreme.
                    switch (m_eCurrentViewedDifficulty)
                    {
                        case (Difficulty.Easy):
                            m_eCurrentViewedDifficulty = Difficulty.Extreme;
                            break;
                        case (Difficulty.Normal):
                            m_eCurrentViewedDifficulty = Difficulty.Easy;
                            break;
                        case (Difficulty.Hard):
                            m_eCurrentViewedDifficulty = Difficulty.Normal;
                            break;
                        case (Difficulty.Extreme):
                            m_eCurrentViewedDifficulty = Difficulty.Hard;
                            break;
                    }

                    UpdateHighScoresText();
                }
                else if (SensorXNAGamePad.WasRightTriggerValueJustBroughtOver(0.5f).HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.PageDown))
                {
                    (m_oCtrlNextDiff.ControlAnimator as ControlSizeEnforcer).CurrentScale = 0.5f;

                    // Steps forwards, with Extreme wrapping round to Easy.
                    switch (m_eCurrentViewedDifficulty)
                    {
                        case (Difficulty.Easy):
                            m_eCurrentViewedDifficulty = Difficulty.Normal;
                            break;
                        case (Difficulty.Normal):
                            m_eCurrentViewedDifficulty = Difficulty.Hard;
                            break;
                        case (Difficulty.Hard):
                            m_eCurrentViewedDifficulty = Difficulty.Extreme;
                            break;
                        case (Difficulty.Extreme):
                            m_eCurrentViewedDifficulty = Difficulty.Easy;
                            break;
                    }

                    UpdateHighScoresText();
                }
                else if (bEscPressed == true)
                {
                    // The main-menu state is set before Close, so the switch is pending when the
                    // screen finishes closing.
                    mNextState = Gravity.GravityGameStateSwitch.MainMenu;
                    Close();

                    (m_oLblCurrentDiff.ControlAnimator as ControlFader).FinishNow();
                    (m_oLblCurrentDiffGhost.ControlAnimator as ControlFader).FinishNow();
                    (m_oLblPreviousDiff.ControlAnimator as ControlFader).FinishNow();
                    (m_oLblPreviousDiffGhost.ControlAnimator as ControlFader).FinishNow();
                    (m_oLblNextDiff.ControlAnimator as ControlFader).FinishNow();
                    (m_oLblNextDiffGhost.ControlAnimator as ControlFader).FinishNow();

                    m_oLblCurrentDiffGhost.IsVisible = m_oLblPreviousDiffGhost.IsVisible = m_oLblNextDiffGhost.IsVisible = false;
                }

            }
            // Returns the base result, which is expected to report mNextState once closing is
            // done.
            return base.Update(gameTime);
        }

        #endregion Screen Functions
    }
}
