/*
 * Lets the player choose where music comes from: a built-in soundtrack slot followed by up to four
 * sources from MediaSource.GetAvailableMediaSources. LoadContent builds the frame, the button
 * hints and one UnderlinedButton per slot, tagging each source button with its MediaSource.
 * InitControls recolours those buttons for trial mode and runs again once the game stops being a
 * trial. Button events choose the next screen or open one of three pop-up prompts. Update sends
 * input to whichever prompt is visible, and otherwise to the frame and the B/X shortcuts. Activate
 * calls InitControls, which walks m_oMainFrame, so LoadContent must have run first.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.GUI;

using Microsoft.Xna.Framework.Media;

namespace Gravity
{
    public class SelectMediaSourceScreen : Screen
    {
        //----------------------------------------------------------------------
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 310, GameCore.mFixedDrawingHeight / 2 - 195);
        private const int mc_nWidth = 620;
        private const int mc_nHeight = 390;
        //----------------------------------------------------------------------

        Frame m_oMainFrame;
        Label m_oLblTitle;
        Label m_oLblInfo;
        Control m_oCtrlAcceptIcon;
        Label m_oLblAcceptText;
        Control m_oCtrlBackIcon;
        Label m_oLblBackText;
        Control m_oCtrlMediaHelpIcon;
        Label m_oLblMediaHelpText;
        /// <summary>
        /// Asks for confirmation before a non-local source is loaded; a positive result, read in
        /// Update, switches to LoadingMedia.
        /// </summary>
        public PopUpPrompt mLoadPCMediaPrompt;
        /// <summary>
        /// mPurchasePrompt offers to unlock the game when a trial player picks a locked source;
        /// mInvalidPurchasePrompt is shown when the confirming player may not buy.
        /// </summary>
        public PopUpPrompt mPurchasePrompt, mInvalidPurchasePrompt;

        /// <summary>
        /// Trial state captured by the last InitControls run; Update compares it with
        /// Guide.IsTrialMode to recolour the list after the game is unlocked.
        /// </summary>
        public bool m_bSetupAsTrialMode;

        //========================================================================================

        public SelectMediaSourceScreen(Game game) :
            base(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight, game, null)
        {
            this.mScreenBlendMode = BlendState.NonPremultiplied;
        }

        //========================================================================================

        public override void Activate()
        {
            base.Activate();

            this.mNextState = GameStateSwitch.None;

            this.InitControls();
        }

        private void InitControls()
        {
            this.m_bSetupAsTrialMode = Guide.IsTrialMode;

            for (int i = 0; i < m_oMainFrame.Controls.Count; i++)
            {
                // Only controls tagged with a MediaSource are touched, so the soundtrack button
                // (Tag null), the labels and the icons keep their colours.
                if (m_oMainFrame.Controls[i].Tag != null && m_oMainFrame.Controls[i].Tag is MediaSource)
                {
                    MediaSource oSource = (m_oMainFrame.Controls[i].Tag as MediaSource);
                    // A source is usable when the game is unlocked or the source is the local
                    // device. Usable buttons turn white, and a Windows Media Connect button gets
                    // its plain name back in place of the red unavailable text set in LoadContent.
                    if (!Guide.IsTrialMode || oSource.MediaSourceType == MediaSourceType.LocalDevice)
                    {
                        m_oMainFrame.Controls[i].ForeColor = Color.White;

                        if (oSource.MediaSourceType == MediaSourceType.WindowsMediaConnect)
                        {
                            (m_oMainFrame.Controls[i] as UnderlinedButton).Text = oSource.Name;
                        }
                    }
                    else
                    {
                        // Locked in trial mode: drawn red, with the text left as LoadContent built
                        // it.
                        m_oMainFrame.Controls[i].ForeColor = new Color(255, 50, 50);
                    }
                }
            }
        }

        

        public override void LoadContent()
        {
            this.mLoadPCMediaPrompt = new PopUpPrompt(420, 270);
            this.mLoadPCMediaPrompt.LoadContent();

            this.mPurchasePrompt = new PopUpPrompt(400, 250);
            this.mPurchasePrompt.AcceptInputVibration = false;
            this.mPurchasePrompt.LoadContent();

            this.mInvalidPurchasePrompt = new PopUpPrompt(385, 225);
            this.mInvalidPurchasePrompt.LoadContent();

            #region Set-up Main Control Frame
            m_oMainFrame = new Frame(this.Bounds.Left, this.Bounds.Top, mc_nWidth, mc_nHeight);
            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            #region Title
            this.m_oLblTitle = new Label(10, 10, m_oMainFrame.Bounds.Width - 20, 25, m_oMainFrame);
            this.m_oLblTitle.Font = Globals.mGameFontTitle;
            this.m_oLblTitle.Text = Strings.SelectMediaSourceTitle;
            #endregion Title

            const int c_nInfoTopSpace = 8;

            #region Info label
            // The top is the title's bottom plus 8 minus 10, so this label starts 2 pixels above
            // the title's bottom edge.
            this.m_oLblInfo = new Label(10,
                this.m_oLblTitle.Bottom + c_nInfoTopSpace - 10,
                m_oMainFrame.Bounds.Width - 20, 110, m_oMainFrame);
            this.m_oLblInfo.Font = GameCore.mBasicFont;
            this.m_oLblInfo.TextScale = 0.75f;
            this.m_oLblInfo.TextAlign = TextAlign.Left;

            this.m_oLblInfo.NewLineMode = NewLineMode.Auto;
            this.m_oLblInfo.Text = "\t" + Strings.SelectMediaSourceDesc;
            #endregion Info label

            #region Accept Button
            // The hint row is laid out right to left along the bottom. The accept label sits 100
            // pixels from the right edge and 37 (32 + 5) above the bottom. Each icon goes 37
            // pixels left of its label, and each next label goes further left of the previous
            // icon.
            this.m_oLblAcceptText = new Label(
            m_oMainFrame.Bounds.Width - 100, m_oMainFrame.Bounds.Height - 32 - 5, 75, 32, m_oMainFrame);
            this.m_oLblAcceptText.TextScale = 0.75f;
            this.m_oLblAcceptText.TextAlign = TextAlign.Left;
            this.m_oLblAcceptText.Text = Strings.DialogAccept;

            this.m_oCtrlAcceptIcon = new Control(
            this.m_oLblAcceptText.Left - 32 - 5, this.m_oLblAcceptText.Top, 32, 32, m_oMainFrame);
            this.m_oCtrlAcceptIcon.BackColor = Color.White;
            this.m_oCtrlAcceptIcon.BackTexture = Globals.mButtonATexture;
            #endregion Accept Button

            #region Back Button
            this.m_oLblBackText = new Label(
            this.m_oCtrlAcceptIcon.Left - 70 - 5, this.m_oCtrlAcceptIcon.Top, 55, 32, m_oMainFrame);
            this.m_oLblBackText.TextScale = 0.75f;
            this.m_oLblBackText.TextAlign = TextAlign.Left;
            this.m_oLblBackText.Text = Strings.DialogBack;

            this.m_oCtrlBackIcon = new Control(
            this.m_oLblBackText.Left - 32 - 5, this.m_oLblBackText.Top, 32, 32, m_oMainFrame);
            this.m_oCtrlBackIcon.BackColor = Color.White;
            this.m_oCtrlBackIcon.BackTexture = Globals.mButtonBTexture;
            #endregion Back Button

            #region Help Button
            // Placed 135 pixels left of the B icon to leave room for the longer help text.
            this.m_oLblMediaHelpText = new Label(
            this.m_oCtrlBackIcon.Left - 130 - 5, this.m_oCtrlBackIcon.Top, 55, 32, m_oMainFrame);
            this.m_oLblMediaHelpText.TextScale = 0.75f;
            this.m_oLblMediaHelpText.TextAlign = TextAlign.Left;
            this.m_oLblMediaHelpText.Text = "Media Help";

            this.m_oCtrlMediaHelpIcon = new Control(
            this.m_oLblMediaHelpText.Left - 32 - 5, this.m_oLblMediaHelpText.Top, 32, 32, m_oMainFrame);
            this.m_oCtrlMediaHelpIcon.BackColor = Color.White;
            this.m_oCtrlMediaHelpIcon.BackTexture = Globals.mButtonXTexture;
            #endregion Help Button

            UnderlinedButton btnFirstDevice = null;
            IList<MediaSource> oAllSources = MediaSource.GetAvailableMediaSources();
            int i;
            
            //print options
            for (i = 0; i < oAllSources.Count + 1 && i < 5; i++)
            {
                UnderlinedButton oSourceButton = new UnderlinedButton(
                    10,
                    this.m_oLblInfo.Bottom + c_nInfoTopSpace + i * 38,
                    m_oMainFrame.Bounds.Width - 20, 35, m_oMainFrame);
                oSourceButton.UnderlineOffset = -2;
                oSourceButton.TextScale = 0.75f;

                if (i == 0)
                {
                    oSourceButton.Text = "G! Soundtrack";
                    oSourceButton.ControlEvent += new ControlEventHandler(oSourceButton_ControlEvent);
                    // A null Tag is what marks the soundtrack button in the event handler and
                    // keeps InitControls from recolouring it.
                    oSourceButton.Tag = null;
                }
                else
                {
                    oSourceButton.Text = oAllSources[i - 1].Name;
                    // Windows Media Connect sources start red with an unavailable suffix until
                    // InitControls decides otherwise. Every other source is labelled with the
                    // generic Xbox media string instead of its own name.
                    if (oAllSources[i - 1].MediaSourceType == MediaSourceType.WindowsMediaConnect)
                    {
                        oSourceButton.ForeColor = new Color(255, 50, 50);
                        oSourceButton.Text = oSourceButton.Text + " -- " + Strings.SourceUnavailable;
                    }
                    else
                    {
                        oSourceButton.Text = Strings.XboxMediaSource;
                    }

                    oSourceButton.ControlEvent += new ControlEventHandler(oSourceButton_ControlEvent);
                    oSourceButton.Tag = oAllSources[i - 1];
                }

                // Only the first pass assigns, so initial focus lands on the soundtrack button.
                if (btnFirstDevice == null)
                {
                    btnFirstDevice = oSourceButton;
                }
            }

            m_oMainFrame.FocusControl(btnFirstDevice);
            #endregion Set-up Main Control Frame

            base.LoadContent();
        }

        void oSourceButton_ControlEvent(Control sender, ControlEvents controlEvent)
        {
            // Clicking the soundtrack plays the built-in demo and heads back to the main menu. The
            // null-Tag check below then ends handling for that button.
            if (sender.Tag == null && controlEvent == ControlEvents.Click)
            {
                GravityCore.Instance.mVisualizerScreen.PlayDjSelverixDemo();
                this.mNextState = GravityGameStateSwitch.MainMenu;
                this.Close();
            }

            if (sender.Tag == null || !(sender.Tag is MediaSource))
            {
                return;
            }

            switch (controlEvent)
            {
                    #region Selected/Accepted Item in list
                case ControlEvents.Click:
                    {
                        // Same usability rule as InitControls: unlocked, or the local device.
                        if (!Guide.IsTrialMode || (sender.Tag as MediaSource).MediaSourceType == MediaSourceType.LocalDevice)
                        {
                            // The target is stored before branching so that both ways into
                            // LoadingMedia use it: directly here, or later in Update after the PC
                            // prompt is confirmed.
                            LoadingMediaScreen.ms_oTargetMediaSource = (sender.Tag as MediaSource);
                            if ((sender.Tag as MediaSource).MediaSourceType == MediaSourceType.LocalDevice)
                            {
                                this.mNextState = GravityGameStateSwitch.LoadingMedia;
                                this.Close();
                            }
                            else
                            {
                                // Non-local sources need confirmation first; the screen closes
                                // only when Update sees a positive result.
                                this.mLoadPCMediaPrompt.Show(Strings.PCPromptTitle, "\t" + Strings.PCPromptDesc);
                            }
                        }
                        else
                        {
                            this.mPurchasePrompt.Show(Strings.FeatureLockedPurchaseTitle, "\t" + Strings.FeatureLockedPurchaseDesc);
                        }
                    }
                    break;
                #endregion Selected/Accepted Item in list

                    #region We've highlighted an item in the list
                case ControlEvents.Enter:
                    // Enter means the button was highlighted. The accept hint is hidden only for a
                    // Windows Media Connect source in trial mode and is shown again for any other
                    // button, so it resets as focus moves.
                    if (sender.Tag != null && sender.Tag is MediaSource && (sender.Tag as MediaSource).MediaSourceType == MediaSourceType.WindowsMediaConnect && Guide.IsTrialMode)
                    {
                        this.m_oCtrlAcceptIcon.IsVisible = false;
                        this.m_oLblAcceptText.IsVisible = false;
                    }
                    else
                    {
                        this.m_oCtrlAcceptIcon.IsVisible = true;
                        this.m_oLblAcceptText.IsVisible = true;
                    }
                    break;
                #endregion We've highlighted an item in the list
            }
        }


        public override void BeginRender()
        {
            // Same fade as on open: skipped once fully open and opaque, otherwise every control
            // follows mPercentOpened.
            if (mScreenState == ScreenState.Open && this.m_oMainFrame.Opacity == 1.0f)
            {
                return;
            }

            this.m_oMainFrame.Opacity = mPercentOpened;

            for (int i = 0; i < m_oMainFrame.Controls.Count; i++)
            {
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }
        }


        public override void Render()
        {
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            this.m_oMainFrame.Draw();

            // Draws a 2-pixel white rule just above the info label's bottom edge, faded through
            // the frame's opacity.
            GameCore.mSpriteBatch.Draw(
                Globals.mWhiteTexture,
                new Rectangle(this.Bounds.Left, this.Bounds.Top + this.m_oLblInfo.Bottom - 2, this.Bounds.Width, 2),
                this.m_oMainFrame.ApplyOpacityToColor(Color.White));

            GameCore.mSpriteBatch.End();

            // Deferred child controls are drawn after the batch has ended, outside it.
            this.m_oMainFrame.DrawDeferredChildControls();


            // The prompts are drawn after the frame so they appear on top of it.
            this.mLoadPCMediaPrompt.Draw();
            this.mPurchasePrompt.Draw();
            this.mInvalidPurchasePrompt.Draw();

            base.Render();
        }

        public override void EndRender()
        {
            //Don't remove...
        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {

            return base.ProcessMouse(mouseEvent, mouseButton);
        }


        public override GameStateSwitch Update(GameTime gameTime)
        {
            // Runs once after an upgrade: InitControls sets m_bSetupAsTrialMode from the now-false
            // trial flag, so later frames skip this call.
            if (this.m_bSetupAsTrialMode && !Guide.IsTrialMode)
            {
                this.InitControls();
            }

            if (this.ScreenState == ScreenState.Open)
            {
                // The prompts act as modal dialogs. Only the first visible one, checked in this
                // order, gets updates, and the frame receives no input while any of them is shown.
                if (this.mLoadPCMediaPrompt.Visible)
                {
                    this.mLoadPCMediaPrompt.Update(gameTime);
                    if (this.mLoadPCMediaPrompt.PromptJustClosed)
                    {
                        // The flag is cleared here so each close is handled only once.
                        this.mLoadPCMediaPrompt.PromptJustClosed = false;
                        if (this.mLoadPCMediaPrompt.Result)
                        {
                            this.mNextState = GravityGameStateSwitch.LoadingMedia;
                            this.Close();
                        }
                    }
                }
                else if (this.mPurchasePrompt.Visible)
                {
                    this.mPurchasePrompt.Update(gameTime);
                    if (this.mPurchasePrompt.PromptJustClosed)
                    {
                        this.mPurchasePrompt.PromptJustClosed = false;

                        if (this.mPurchasePrompt.Result)
                        {
                            bool bCanPurchase = false;
                            // Checks all four player indices for a signed-in gamer at the index
                            // that confirmed the prompt who is allowed to buy content. Vibration
                            // is cleared before the marketplace opens for that player.
                            for (int i = 0; i < 4; i++)
                            {
                                PlayerIndex pi = (PlayerIndex)i;
                                if (SignedInGamer.SignedInGamers[pi] != null && SignedInGamer.SignedInGamers[pi].PlayerIndex == this.mPurchasePrompt.LastInputIndex && SignedInGamer.SignedInGamers[pi].Privileges.AllowPurchaseContent)
                                {
                                    bCanPurchase = true;

                                    SensorXNAGamePad.ClearVibration();
                                    Guide.ShowMarketplace(this.mPurchasePrompt.LastInputIndex);
                                }
                            }

                            // No matching gamer has purchase rights, so an explanatory tip is
                            // shown instead.
                            if (!bCanPurchase)
                            {
                                this.mInvalidPurchasePrompt.ShowTip(Strings.InvalidPurchaseTitle,
                                    "\t" + Strings.InvalidPurchaseDesc,
                                    Strings.InvalidPurchasePrompt);
                            }
                        }
                    }
                }
                else if (this.mInvalidPurchasePrompt.Visible)
                {
                    this.mInvalidPurchasePrompt.Update(gameTime);
                    if (this.mInvalidPurchasePrompt.PromptJustClosed)
                    {
                        // This prompt only informs, so closing it needs nothing beyond clearing
                        // the flag.
                        this.mInvalidPurchasePrompt.PromptJustClosed = false;
                    }
                }
                else
                {
                    // Reached only when no prompt is visible.
                    this.m_oMainFrame.Update(gameTime);
                    this.m_oMainFrame.UpdateInput();

                    // B or Backspace returns to the main menu. Otherwise, X or Right Shift opens
                    // media help. Unlike the credits screen, Enter does not leave here.
                    PlayerIndex? oPIndex = SensorXNAGamePad.WasBJustPressed();
                    bool bGoBack = (oPIndex != null || SensorXNAKeyboard.WasKeyJustPressed(Keys.Back));
                    if (bGoBack)
                    {
                        this.mNextState = GravityGameStateSwitch.MainMenu;
                        this.Close();
                    }
                    else
                    {
                        oPIndex = SensorXNAGamePad.WasXJustPressed();
                        bool bMediaHelp = (oPIndex != null || SensorXNAKeyboard.WasKeyJustPressed(Keys.RightShift));
                        if (bMediaHelp)
                        {
                            this.mNextState = GravityGameStateSwitch.MediaHelp;
                            this.Close();
                        }
                    }
                }
            }

            return base.Update(gameTime);
        }
    }
}
