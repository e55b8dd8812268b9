/*
 * Options panel that builds its controls from a GUI template and keeps them in step with
 * Globals.mGameConfig. LoadContent creates the frame, trackbars and buttons and wires
 * keyboard/gamepad navigation, so it must run before Activate, which reads those controls.
 * Activate copies the current config into the labels and sliders. The button handlers flip config
 * flags or advance the border mode, then refresh the matching label. Update compares each slider
 * value before and after the frame processes input, writes any change back to the config, and
 * closes the screen toward the main menu when B or Backspace is pressed. A missing config leaves
 * toggles showing Off and sliders at full volume, and changes are not stored.
 */
using System.Linq;
using System.Text;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity.Screens
{
    public class OptionsScreen : Screen
    {
        private const int mc_nWidth = 400;
        private const int mc_nHeight = 404;
        /// <summary>
        /// Centres the panel on the fixed drawing area: 200 and 202 are half of mc_nWidth and
        /// mc_nHeight.
        /// </summary>
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 200, GameCore.mFixedDrawingHeight / 2  - 202);

        private Frame m_oMainFrame;
        private TrackBar m_oTrkMusicVolume;
        private TrackBar m_oTrkSoundVolume;
        private Label m_oLblMusicVolume;
        private Label m_oLblSoundVolume;
        private UnderlinedButton m_oBtnGameRumble;
        private UnderlinedButton m_oBtnBorderMode;
        private UnderlinedButton m_oBtnPopUpText;
        private UnderlinedButton m_oBtnInvertColors;
        /// <summary>
        /// Shared builder that EnsureMenuItemLength replaces on every call.
        /// </summary>
        private StringBuilder oBuilder;

        public OptionsScreen(Microsoft.Xna.Framework.Game game)
            : base(0, 0, 1, 1, game)
        {
            // The base constructor gets a 1x1 rectangle at the origin, and mBounds is replaced
            // here with the centred 400x404 panel that LoadContent sizes the frame from.
            mBounds = new Rectangle(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight);
            mScreenBlendMode = BlendState.NonPremultiplied;
        }

        public override void Activate()
        {
            base.Activate();
            // With no config loaded, every toggle label shows Off.
            if (Globals.mGameConfig != null && Globals.mGameConfig.mGameRumbleEnabled) {
                (m_oMainFrame.AutoCreateDictionary["GameRumbleValue"] as Label).Text = "On";
            }
            else {
                (m_oMainFrame.AutoCreateDictionary["GameRumbleValue"] as Label).Text = "Off";
            }
            if (Globals.mGameConfig != null && Globals.mGameConfig.bShowPopUpText) {
                (m_oMainFrame.AutoCreateDictionary["PopUpTextValue"] as Label).Text = "On";
            }
            else {
                (m_oMainFrame.AutoCreateDictionary["PopUpTextValue"] as Label).Text = "Off";
            }
            if (Globals.mGameConfig != null && Globals.mGameConfig.bInvertColors) {
                (m_oMainFrame.AutoCreateDictionary["InvertColorsValue"] as Label).Text = "On";
            }
            else {
                (m_oMainFrame.AutoCreateDictionary["InvertColorsValue"] as Label).Text = "Off";
            }
            // Only modes 0, 1 and 2 have names; any other value leaves the label text as it was.
            int nBorderMode = Globals.GetBorderMode();
            switch (nBorderMode) {
                case 0:
                    (m_oMainFrame.AutoCreateDictionary["BorderEffectsValue"] as Label).Text = "Simple";
                    break;
                case 1:
                    (m_oMainFrame.AutoCreateDictionary["BorderEffectsValue"] as Label).Text = "Normal";
                    break;
                case 2:
                    (m_oMainFrame.AutoCreateDictionary["BorderEffectsValue"] as Label).Text = "Advanced";
                    break;
            }

            // Without a config both sliders start at 1.0, shown as 100%.
            if (Globals.mGameConfig != null) {
                m_oTrkMusicVolume.Value = Globals.mGameConfig.MusicVolume;
                m_oTrkSoundVolume.Value = Globals.mGameConfig.SoundVolume;
            }
            else {
                m_oTrkMusicVolume.Value = 1.0f;
                m_oTrkSoundVolume.Value = 1.0f;
            }
            // The percentage is truncated, not rounded: a value of 0.755 shows as 75%.
            m_oLblMusicVolume.Text = ((int)(m_oTrkMusicVolume.Value * 100)).ToString() + "%";
            m_oLblSoundVolume.Text = ((int)(m_oTrkSoundVolume.Value * 100)).ToString() + "%";
            // Clears any switch request left from the last close, such as the MainMenu request set
            // on back-out, so reopening does not switch again at once.
            mNextState = GameStateSwitch.None;
        }

        public override void LoadContent()
        {
            // The controls are looked up by the names defined in this template, so renaming an
            // entry there breaks these casts and lookups.
            GUITemplate template = GameCore.mContent.Load<GUITemplate>(@"GUI Templates\Options");
            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight);
            m_oMainFrame.AutoCreateChildControls(template);
            m_oTrkMusicVolume = (TrackBar)m_oMainFrame.AutoCreateDictionary["MusicTrackBar"];
            m_oTrkMusicVolume.ControlAnimator = new ButtonFocusAnimator(1.0f, 1.0f);
            m_oLblMusicVolume = (Label)m_oMainFrame.AutoCreateDictionary["MusicValue"];
            m_oTrkSoundVolume = (TrackBar)m_oMainFrame.AutoCreateDictionary["SoundTrackBar"];
            m_oTrkSoundVolume.ControlAnimator = new ButtonFocusAnimator(1.0f, 1.0f);
            m_oLblSoundVolume = (Label)m_oMainFrame.AutoCreateDictionary["SoundValue"];
            // Each button starts with an empty rectangle under the frame; UpdateFromConfig then
            // supplies its layout from the template.
            m_oBtnGameRumble = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
            m_oBtnGameRumble.UpdateFromConfig(template.ConfigDictionary["GameRumbleButton"]);
            m_oBtnBorderMode = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
            m_oBtnBorderMode.UpdateFromConfig(template.ConfigDictionary["BorderModeButton"]);
            m_oBtnPopUpText = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
            m_oBtnPopUpText.UpdateFromConfig(template.ConfigDictionary["PopUpTextButton"]);
            m_oBtnInvertColors = new UnderlinedButton(Rectangle.Empty, m_oMainFrame);
            m_oBtnInvertColors.UpdateFromConfig(template.ConfigDictionary["InvertColorsButton"]);
            
            // The button text is only 36 spaces of padding; the visible On/Off and mode values
            // come from the separate labels set in Activate and the handlers.
            m_oBtnGameRumble.Text = EnsureMenuItemLength("");
            m_oBtnBorderMode.Text = EnsureMenuItemLength("");
            m_oBtnPopUpText.Text = EnsureMenuItemLength("");
            m_oBtnInvertColors.Text = EnsureMenuItemLength("");
            m_oBtnGameRumble.ControlEvent += new ControlEventHandler(m_oBtnGameRumble_ControlEvent);
            m_oBtnBorderMode.ControlEvent += new ControlEventHandler(m_oBtnBorderMode_ControlEvent);
            m_oBtnPopUpText.ControlEvent += new ControlEventHandler(m_oBtnPopUpText_ControlEvent);
            m_oBtnInvertColors.ControlEvent += new ControlEventHandler(m_oBtnInvertColors_ControlEvent);
            m_oMainFrame.FocusControl((Control)m_oBtnGameRumble);
            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            // Default movement is turned off on the frame and every control, so focus moves only
            // along the AdjacentControls links set below.
            m_oMainFrame.IgnoreDefaultControlMovement = true;
            m_oTrkSoundVolume.IgnoreDefaultControlMovement = true;
            m_oTrkMusicVolume.IgnoreDefaultControlMovement = true;
            m_oBtnBorderMode.IgnoreDefaultControlMovement = true;
            m_oBtnGameRumble.IgnoreDefaultControlMovement = true;
            m_oBtnPopUpText.IgnoreDefaultControlMovement = true;
            m_oBtnInvertColors.IgnoreDefaultControlMovement = true;
            // Slot 0 links form a loop: rumble, pop-up text, invert colors, border mode, sound
            // volume, music volume, then back to rumble. Slot 2 runs the same loop in reverse.
            m_oBtnGameRumble.AdjacentControls[2] = m_oTrkMusicVolume;
            m_oBtnGameRumble.AdjacentControls[0] = m_oBtnPopUpText;
            m_oBtnPopUpText.AdjacentControls[2] = m_oBtnGameRumble;
            m_oBtnPopUpText.AdjacentControls[0] = m_oBtnInvertColors;
            m_oBtnInvertColors.AdjacentControls[2] = m_oBtnPopUpText;
            m_oBtnInvertColors.AdjacentControls[0] = m_oBtnBorderMode;
            m_oBtnBorderMode.AdjacentControls[2] = m_oBtnInvertColors;
            m_oBtnBorderMode.AdjacentControls[0] = m_oTrkSoundVolume;
            m_oTrkSoundVolume.AdjacentControls[2] = m_oBtnBorderMode;
            m_oTrkSoundVolume.AdjacentControls[0] = m_oTrkMusicVolume;
            m_oTrkMusicVolume.AdjacentControls[2] = m_oTrkSoundVolume;
            m_oTrkMusicVolume.AdjacentControls[0] = m_oBtnGameRumble;
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;
            base.LoadContent();
        }

        void m_oBtnInvertColors_ControlEvent(Control sender, ControlEvents controlEvent)
        {
            switch (controlEvent)
            {
                case ControlEvents.Click:
                    if (Globals.mGameConfig != null){
                        // The flag is flipped only when a config exists; otherwise the click does
                        // nothing.
                        Globals.mGameConfig.bInvertColors  = !Globals.mGameConfig.bInvertColors;
                        if (Globals.mGameConfig.bInvertColors){
                            (m_oMainFrame.AutoCreateDictionary["InvertColorsValue"] as Label).Text = "On";
                        }else{
                            (m_oMainFrame.AutoCreateDictionary["InvertColorsValue"] as Label).Text = "Off";
                        }
                    }
                    break;
                case ControlEvents.Enter:
                case ControlEvents.Exit:
                    break;
            }
        }

        void m_oBtnBorderMode_ControlEvent(Control sender, ControlEvents controlEvent)
        {
            switch (controlEvent)
            {
                case ControlEvents.Click:
                    // The label is refreshed from GetBorderMode after the set, so it shows
                    // whatever SetBorderMode did with a value past 2. A result outside 0..2 leaves
                    // the label unchanged.
                    Globals.SetBorderMode(Globals.GetBorderMode() + 1);
                    switch (Globals.GetBorderMode())
                    {
                        case 0:
                            (m_oMainFrame.AutoCreateDictionary["BorderEffectsValue"] as Label).Text = "Simple";
                            break;
                        case 1:
                            (m_oMainFrame.AutoCreateDictionary["BorderEffectsValue"] as Label).Text = "Normal";
                            break;
                        case 2:
                            (m_oMainFrame.AutoCreateDictionary["BorderEffectsValue"] as Label).Text = "Advanced";
                            break;
                    }
                    break;
                case ControlEvents.Enter:
                case ControlEvents.Exit:
                    break;
            }
        }

        void m_oBtnGameRumble_ControlEvent(Control sender, ControlEvents controlEvent)
        {
            switch (controlEvent)
            {
                case ControlEvents.Click:
                    if (Globals.mGameConfig != null)
                    {
                        Globals.mGameConfig.mGameRumbleEnabled = !Globals.mGameConfig.mGameRumbleEnabled;
                        // Vibration is switched on the gamepad at once, not only stored in the
                        // config.
                        SensorXNAGamePad.VibrationEnabled = Globals.mGameConfig.mGameRumbleEnabled;
                        if (Globals.mGameConfig.mGameRumbleEnabled)
                        {
                            (m_oMainFrame.AutoCreateDictionary["GameRumbleValue"] as Label).Text = "On";
                        }
                        else
                        {
                            (m_oMainFrame.AutoCreateDictionary["GameRumbleValue"] as Label).Text = "Off";
                        }
                    }
                    break;
                case ControlEvents.Enter:
                case ControlEvents.Exit:
                    break;
            }
        }

        void m_oBtnPopUpText_ControlEvent(Control sender, ControlEvents controlEvent)
        {
            switch (controlEvent)
            {
                case ControlEvents.Click:
                    if (Globals.mGameConfig != null)
                    {
                        Globals.mGameConfig.bShowPopUpText = !Globals.mGameConfig.bShowPopUpText;
                        if (Globals.mGameConfig.bShowPopUpText)
                        {
                            (m_oMainFrame.AutoCreateDictionary["PopUpTextValue"] as Label).Text = "On";
                        }
                        else
                        {
                            (m_oMainFrame.AutoCreateDictionary["PopUpTextValue"] as Label).Text = "Off";
                        }
                    }
                    break;
                case ControlEvents.Enter:
                case ControlEvents.Exit:
                    break;
            }
        }


        private string EnsureMenuItemLength(string szSource)
        {
            // Pads both sides by half the shortfall from 36 characters: an empty string gets 18
            // spaces on each side (36 total), a 5-character string gets 15 each (35 total).
            // Strings longer than 36 give a negative count and are returned unpadded.
            int nPadding = (36 - szSource.Length) / 2;
            oBuilder = new StringBuilder(szSource);
            for (int x = 0; x < nPadding; x++){
                oBuilder.Insert(0, " ");
                oBuilder.Append(' ');
            }
            return oBuilder.ToString();
        }

        public override void BeginRender()
        {
            // Once the screen is open and fully opaque, no work is needed. Otherwise the frame and
            // each child fade with mPercentOpened while opening or closing.
            if (ScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
                return;
            m_oMainFrame.Opacity = mPercentOpened;
            for (int i = 0; i < m_oMainFrame.Controls.Count; i++){
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
            // The frame draws inside its own sprite batch; deferred child controls are drawn after
            // End, outside this batch.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();
            m_oMainFrame.DrawDeferredChildControls();
            base.Render();
        }

        public override void EndRender()
        {
            
        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        public override GameStateSwitch Update(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Open)
            {
                // The values are captured before the frame processes input, so a difference
                // afterwards means the player moved the slider this frame.
                float fMusicVolume = m_oTrkMusicVolume.Value;
                float fSoundVolume = m_oTrkSoundVolume.Value;
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();
                // With no config, the slider can move but its percentage label and the stored
                // volume stay unchanged.
                if (fMusicVolume != m_oTrkMusicVolume.Value && Globals.mGameConfig != null)
                {
                    Globals.mGameConfig.MusicVolume = m_oTrkMusicVolume.Value;
                    m_oLblMusicVolume.Text = ((int)(m_oTrkMusicVolume.Value * 100)).ToString() + "%";
                }
                if (fSoundVolume != m_oTrkSoundVolume.Value && Globals.mGameConfig != null)
                {
                    Globals.mGameConfig.SoundVolume = m_oTrkSoundVolume.Value;
                    m_oLblSoundVolume.Text = ((int)(m_oTrkSoundVolume.Value * 100)).ToString() + "%";
                }

                // WasBJustPressed returns a non-null value when B was just pressed on a gamepad;
                // Backspace has the same effect on the keyboard.
                bool bBackout = SensorXNAGamePad.WasBJustPressed() != null || SensorXNAKeyboard.WasKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Back);
                if (bBackout)
                {
                    mNextState = GravityGameStateSwitch.MainMenu;
                    Close();
                }
            }
            // base.Update runs in every screen state, including while opening and closing, not
            // only when open.
            return base.Update(gameTime);
        }
    }
}
