/*
 * Draws a centred yes/no prompt box and reports the player's answer. A caller calls LoadContent
 * once to build the button icons and labels, then calls Show or ShowTip. After that it calls
 * Update and Draw every frame and polls Visible, Result and PromptJustClosed. Show and ShowTip set
 * the texts and reset every opacity to zero, and Update fades the box in over half a second. After
 * that, A or Enter gives Result true and B or Backspace gives Result false, and the box hides.
 * PromptJustClosed stays true until the next Update call while the box is hidden, or until a
 * caller clears it. The two tag fields let a caller attach its own context to a prompt.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Gravity
{
    public class PopUpPrompt
    {
        Microsoft.Xna.Framework.Rectangle m_oOldBounds = Rectangle.Empty;

        bool m_bVisible;
        bool m_bResult;
        /// <summary>
        /// Seconds since the prompt was shown; drives the fade-in and is cleared on every close.
        /// </summary>
        float mTimeVisible = 0.0f;
        /// <summary>
        /// True from the Update that closes the prompt until the next Update, which clears it.
        /// </summary>
        bool m_bPromptJustClosed;

        bool m_bAcceptInputVibration = true;
        bool m_bBackInputVibration = true;

        public bool AcceptInputVibration { get { return m_bAcceptInputVibration; } set { m_bAcceptInputVibration = value; } }
        public bool BackInputVibration { get { return m_bBackInputVibration; } set { m_bBackInputVibration = value; } }

        public Rectangle Bounds { get { return m_oMainFrame.Bounds; } set { m_oMainFrame.Bounds = value; } }
        public bool Visible { get { return m_bVisible; } }
        public bool Result { get { return m_bResult; } }
        public bool PromptJustClosed { get { return m_bPromptJustClosed; } set { m_bPromptJustClosed = value; } }
        /// <summary>
        /// The pad that last answered the prompt; answering from the keyboard leaves it unchanged.
        /// </summary>
        public PlayerIndex LastInputIndex { get { return m_oMainFrame.LastInputIndex; } }
      
        /// <summary>
        /// Both constructors assign new instances to these three fields, so the sizes that take
        /// effect are the ones set there.
        /// </summary>
        LorlaRix.GUI.Frame m_oMainFrame = new LorlaRix.GUI.Frame(LorlaRix.GameCore.mFixedDrawingWidth / 2 - 200, LorlaRix.GameCore.mFixedDrawingHeight / 2 - 100, 400, 200);
        LorlaRix.GUI.Label m_oTitleLabel = new LorlaRix.GUI.Label(0, 10, 400, 25);
        LorlaRix.GUI.Label m_oTextLabel = new LorlaRix.GUI.Label(15, 30, 370, 150);

        /// <summary>
        /// These four controls are created in LoadContent and stay null until it runs, so Show and
        /// Update need LoadContent first.
        /// </summary>
        LorlaRix.GUI.Control m_oCtrlAcceptIcon;
        LorlaRix.GUI.Label m_oLblAcceptText;
        LorlaRix.GUI.Control m_oCtrlBackIcon;
        LorlaRix.GUI.Label m_oLblBackText;

        public object m_oTag1;
        public object m_oTag2;

        /// <summary>
        /// Default 400 by 200 box; subtracting 200 and 100 (half the size) centres it.
        /// </summary>
        public PopUpPrompt()
        {
            m_oMainFrame = new LorlaRix.GUI.Frame(LorlaRix.GameCore.mFixedDrawingWidth / 2 - 200, LorlaRix.GameCore.mFixedDrawingHeight / 2 - 100, 400, 200);            
            m_oTitleLabel = new LorlaRix.GUI.Label(0, 10, m_oMainFrame.Bounds.Width, 25);
            m_oTitleLabel.Font = Globals.mGameFontTitle;
            // The text area is inset 15 pixels on each side and starts at 30 below the title. The
            // height minus 50 leaves room for the title and the button row.
            m_oTextLabel = new LorlaRix.GUI.Label(15, 30, m_oMainFrame.Bounds.Width - 30, m_oMainFrame.Bounds.Height - 50);
            m_oOldBounds = m_oMainFrame.Bounds;

            m_oMainFrame.BackColor = new Microsoft.Xna.Framework.Color(0, 0, 0, 200);
            m_oMainFrame.AddChildControl(m_oTitleLabel);
            m_oMainFrame.AddChildControl(m_oTextLabel);

            m_oTextLabel.TextScale = 0.75f;
            m_oTextLabel.TextAlign = LorlaRix.GUI.TextAlign.Left;
            m_oTextLabel.VerticalAlign = LorlaRix.GUI.VerticalAlign.Top;
            m_oTextLabel.NewLineMode = LorlaRix.GUI.NewLineMode.Auto;
        }

        /// <summary>
        /// Integer halves centre the box. For example, width 500 and height 301 place it 250 left
        /// and 150 above the centre.
        /// </summary>
        public PopUpPrompt(int width, int height)
        {
            m_oMainFrame = new LorlaRix.GUI.Frame(LorlaRix.GameCore.mFixedDrawingWidth / 2 - width / 2, LorlaRix.GameCore.mFixedDrawingHeight / 2 - height / 2, width, height);
            m_oTitleLabel = new LorlaRix.GUI.Label(0, 10, m_oMainFrame.Bounds.Width, 25);
            m_oTitleLabel.Font = Globals.mGameFontTitle;
            m_oTextLabel = new LorlaRix.GUI.Label(15, 30, m_oMainFrame.Bounds.Width - 30, m_oMainFrame.Bounds.Height - 50);
            m_oOldBounds = m_oMainFrame.Bounds;

            m_oMainFrame.BackColor = new Microsoft.Xna.Framework.Color(0, 0, 0, 200);
            m_oMainFrame.AddChildControl(m_oTitleLabel);
            m_oMainFrame.AddChildControl(m_oTextLabel);

            m_oTextLabel.TextScale = 0.75f;
            m_oTextLabel.TextAlign = LorlaRix.GUI.TextAlign.Left;
            m_oTextLabel.VerticalAlign = LorlaRix.GUI.VerticalAlign.Top;
            m_oTextLabel.NewLineMode = LorlaRix.GUI.NewLineMode.Auto;
        }

        /// <summary>
        /// Resets the accept text to the standard yes string and shows both buttons. Opacity is set
        /// to zero so Update fades the box in from nothing.
        /// </summary>
        public void Show(string szTitle, string szText)
        {
            m_bVisible = true;
            mTimeVisible = 0.0f;

            m_oTitleLabel.Text = szTitle;
            m_oTextLabel.Text = szText;

            m_oTextLabel.BackTexture = LorlaRix.GUI.Control.DefaultTexture;
            // Zero alpha makes the text label's background fully transparent over the frame.
            m_oTextLabel.BackColor = new Color(0,0,0,0);

            m_oLblAcceptText.Text = Strings.DialogYes;
            m_oCtrlBackIcon.IsVisible = m_oLblBackText.IsVisible = true;

            m_oMainFrame.Opacity = m_oTextLabel.Opacity = m_oTitleLabel.Opacity = 
                m_oCtrlAcceptIcon.Opacity = m_oCtrlBackIcon.Opacity = 
                    m_oLblAcceptText.Opacity = m_oLblBackText.Opacity = 0.0f;
        }

        /// <summary>
        /// Same as the two-argument Show, but with a caller-supplied accept label.
        /// </summary>
        public void Show(string szTitle, string szText, string szPrompt)
        {
            m_bVisible = true;
            mTimeVisible = 0.0f;

            m_oTitleLabel.Text = szTitle;
            m_oTextLabel.Text = szText;

            m_oTextLabel.BackTexture = LorlaRix.GUI.Control.DefaultTexture;
            m_oTextLabel.BackColor = new Color(0, 0, 0, 0);

            m_oLblAcceptText.Text = szPrompt;
            m_oCtrlBackIcon.IsVisible = m_oLblBackText.IsVisible = true;

            m_oMainFrame.Opacity = m_oTextLabel.Opacity = m_oTitleLabel.Opacity =
                m_oCtrlAcceptIcon.Opacity = m_oCtrlBackIcon.Opacity =
                    m_oLblAcceptText.Opacity = m_oLblBackText.Opacity = 0.0f;
        }

        /// <summary>
        /// Shows a prompt with only the accept button visible. Update still treats B or Backspace
        /// as a "false" answer here, even though that icon is hidden.
        /// </summary>
        public void ShowTip(string szTitle, string szText, string szPrompt)
        {
            m_bVisible = true;
            mTimeVisible = 0.0f;

            m_oTitleLabel.Text = szTitle;
            m_oTextLabel.Text = szText;

            m_oTextLabel.BackTexture = LorlaRix.GUI.Control.DefaultTexture;
            m_oTextLabel.BackColor = new Color(0, 0, 0, 0);

            m_oLblAcceptText.Text = szPrompt;
            m_oCtrlBackIcon.IsVisible = m_oLblBackText.IsVisible = true;

            m_oMainFrame.Opacity = m_oTextLabel.Opacity = m_oTitleLabel.Opacity =
                m_oCtrlAcceptIcon.Opacity = m_oCtrlBackIcon.Opacity =
                    m_oLblAcceptText.Opacity = m_oLblBackText.Opacity = 0.0f;

            // Runs after the steps it shares with Show, which set these controls visible, so they
            // end up hidden.
            m_oCtrlBackIcon.IsVisible = m_oLblBackText.IsVisible = false;
        }

        /// <summary>
        /// Lays out the button row from right to left along the bottom of the frame: accept text,
        /// accept icon, back text, back icon, with 5-pixel gaps. BorderSize is set first because
        /// the positions use it. For the default 400 by 200 box with a 10-pixel border, this gives
        /// accept text at (345, 173), accept icon at 308, back text at 253 and back icon at 216.
        /// </summary>
        public void LoadContent()
        {            
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = LorlaRix.GUI.BorderRenderStyle.Texture;            
             
            m_oLblAcceptText = new LorlaRix.GUI.Label(m_oMainFrame.Bounds.Width - 75 + m_oMainFrame.BorderSize * 2, 
                m_oMainFrame.Bounds.Height - 32 - 5 + m_oMainFrame.BorderSize, 75, 32, m_oMainFrame);
            m_oLblAcceptText.TextScale = 0.75f;
            m_oLblAcceptText.TextAlign = LorlaRix.GUI.TextAlign.Left;
            m_oLblAcceptText.Text = Strings.DialogYes;

            // Each control is placed from the Left and Top of the one created before it, so the
            // order of creation matters.
            m_oCtrlAcceptIcon = new LorlaRix.GUI.Control(m_oLblAcceptText.Left - 32 - 5, m_oLblAcceptText.Top, 32, 32, m_oMainFrame);
            m_oCtrlAcceptIcon.BackColor = Color.White;
            m_oCtrlAcceptIcon.BackTexture = Globals.mButtonATexture;

            m_oLblBackText = new LorlaRix.GUI.Label(m_oCtrlAcceptIcon.Left - 50 - 5, m_oCtrlAcceptIcon.Top, 55, 32, m_oMainFrame);
            m_oLblBackText.TextScale = 0.75f;
            m_oLblBackText.TextAlign = LorlaRix.GUI.TextAlign.Left;
            m_oLblBackText.Text = Strings.DialogNo;

            m_oCtrlBackIcon = new LorlaRix.GUI.Control(m_oLblBackText.Left - 32 - 5, m_oLblBackText.Top, 32, 32, m_oMainFrame);
            m_oCtrlBackIcon.BackColor = Color.White;
            m_oCtrlBackIcon.BackTexture = Globals.mButtonBTexture;
        }

        /// <summary>
        /// Draws nothing while hidden and uses its own non-premultiplied batch for the translucent
        /// frame.
        /// </summary>
        public void Draw()
        {
            if (m_bVisible)
            {
                LorlaRix.GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                m_oMainFrame.Draw();
                LorlaRix.GameCore.mSpriteBatch.End();
            }
        }

        public void Update(GameTime gameTime)
        {
            if (m_bVisible)
            {
                mTimeVisible += (float)gameTime.ElapsedGameTime.TotalSeconds;                

                m_oMainFrame.Update(gameTime);

                // Linear fade over half a second; for example, 0.25 s gives 0.5. From 0.5 s onward
                // Min returns exactly 0.5, so opacity is exactly 1.0.
                float opacity = Math.Min(mTimeVisible, 0.5f) / 0.5f;

                m_oMainFrame.Opacity = m_oTextLabel.Opacity = m_oTitleLabel.Opacity =
                    m_oCtrlAcceptIcon.Opacity = m_oCtrlBackIcon.Opacity =
                        m_oLblAcceptText.Opacity = m_oLblBackText.Opacity = opacity;

                // Input is ignored until the fade-in is complete, so a press from a button pressed
                // while the fade is still running cannot answer the prompt.
                if (opacity == 1.0f)
                {
                    PlayerIndex? accept = LorlaRix.Sensor.SensorXNAGamePad.WasAJustPressed();
                    PlayerIndex? back = LorlaRix.Sensor.SensorXNAGamePad.WasBJustPressed();

                    // Accept is checked first, so if both answers arrive in the same frame the
                    // result is true.
                    if (accept.HasValue || LorlaRix.Sensor.SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter))
                    {
                        if (accept.HasValue)
                        {
                            m_oMainFrame.LastInputIndex = accept.Value;
                        }

                        m_bVisible = false;
                        m_bResult = true;
                        m_bPromptJustClosed = true;
                        mTimeVisible = 0.0f;
                    }
                    else if (back.HasValue || LorlaRix.Sensor.SensorXNAKeyboard.WasKeyJustPressed(Keys.Back))
                    {
                        if (back.HasValue)
                        {
                            m_oMainFrame.LastInputIndex = back.Value;
                        }
                        
                        m_bVisible = false;
                        m_bResult = false;
                        m_bPromptJustClosed = true;
                        mTimeVisible = 0.0f;
                    }
                }                
            }
            else
            {
                // While hidden, every control is kept transparent so the next Show starts
                // invisible.
                mTimeVisible = 0.0f;

                m_oMainFrame.Opacity = m_oTextLabel.Opacity = m_oTitleLabel.Opacity =
                    m_oCtrlAcceptIcon.Opacity = m_oCtrlBackIcon.Opacity =
                        m_oLblAcceptText.Opacity = m_oLblBackText.Opacity = 0.0f;

                m_bPromptJustClosed = false;
            }
        }
    }
}
