using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using LorlaRix.Sensor;

namespace LorlaRix.GUI
{
	/// <summary>
	/// A text box control that inherits a label, but draws the search field (allowing you to enter a string), in front of any existing text you put on the button.
	/// This control cannot display the currently typed character though, so be sure to have a text label parked right above it.
	/// </summary>
	public class TextBox : Label
	{
		/// <summary>
		/// Controlling player index
		/// </summary>
		public static PlayerIndex ms_eControllingIndex = PlayerIndex.One;

		/// <summary>
		/// Keeps track of the current character index being accepted
		/// </summary>
		private int mCurrentCharIndex = 0;

		/// <summary>
		/// List of characters available for currentChar
		/// </summary>
		private static readonly char[] mAvailableChars = new char[]{'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', ' '};

		/// <summary>
		/// Keeps track of whether the text box is being edited or not
		/// </summary>
		private Boolean bIsEditing = false;

		/// <summary>
		/// determines whether the textbox is being edited or not. If we are, drawing the character and the cursor is enabled
		/// </summary>
		public Boolean IsEditing
		{
			get { return bIsEditing; }
			set { bIsEditing = value; }
		}

		/// <summary>
		/// The maximum number of chars the TextBox can hold
		/// </summary>
		private int mMaxChars = 15;

		/// <summary>
		/// The maximum number of chars the TextBox can hold
		/// </summary>
		public int MaxChars
		{
			// Not validated. Only AcceptCurrentChar enforces it; text set directly may be longer.
			get { return mMaxChars; }
			set { mMaxChars = value; }
		}

		/// <summary>
		/// Create a new text box with the specific bounds
		/// </summary>
		/// <param name="bounds">Starting bounds of text box</param>
		public TextBox(Rectangle bounds) : base(bounds)
		{

		}

		/// <summary>
		/// Create a new text box with the specific bounds
		/// </summary>
		/// <param name="x">Starting x coordinate</param>
		/// <param name="y">Starting y coordinate</param>
		/// <param name="width">Starting width</param>
		/// <param name="height">Starting height</param>
		public TextBox(int x, int y, int width, int height)
			: base(x, y, width, height)
		{

		}

		/// <summary>
		/// Create a new text box with the specific bounds and parent frame
		/// </summary>
		/// <param name="bounds">Starting bounds of text box</param>
		/// <param name="parentFrame">Parent frame control</param>
		public TextBox(Rectangle bounds, Frame parentFrame) : base(bounds, parentFrame)
		{
		}

		/// <summary>
		/// Create a new text box with the specific bounds and parent frame
		/// </summary>
		/// <param name="x">Starting x coordinate</param>
		/// <param name="y">Starting y coordinate</param>
		/// <param name="width">Starting width</param>
		/// <param name="height">Starting height</param>
		/// <param name="parentFrame">Parent frame control</param>
		public TextBox(int x, int y, int width, int height, Frame parentFrame)
			: base(x, y, width, height, parentFrame)
		{
		}

		/// <summary>
		/// Initialize the control by setting up the bounds and background
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Set after base initialization, so this value is the one in effect.
			IsFocusable = true;
		}

		/// <summary>
		/// Update this control from a config variant
		/// </summary>
		/// <param name="oConfig">Config to update from</param>
        public override void UpdateFromConfig(ControlConfig oConfig)
		{
			if (oConfig == null)
			{
				return;
			}

			if (oConfig is TextBoxConfig)
			{
				TextBoxConfig oTextBoxConfig = oConfig as TextBoxConfig;
				// A plain LabelConfig leaves MaxChars unchanged.
				MaxChars = oTextBoxConfig.MaxChars;
			}

			//Base it always second so that wacky main controls dont override explicit ones
			base.UpdateFromConfig(oConfig);
		}

		/// <summary>
		/// Draw this control to the screen
		/// </summary>
		public override void Draw()
		{
			//Ignore method if invisible
			if (!IsVisible)
			{
				return;
			}

			//Draw the background and border through the super class
			//This will draw two default colored textures!
			base.Draw();

			if (!IsEditing)
			{
				//Draw no other junk! Let .Draw() of the label handle the drawing instead!
				return;
			}

			//Position the cursor by the horizontal alignment when there is no text yet
			if (Text == null || Text == "")
			{
				// With no text the label drew nothing, so the stored size and position are stale.
				// They are rebuilt from an "X" to put the cursor at the alignment point, on the
				// vertical center.
				mTextLastDrawnSize = Font.MeasureString("X") * TextScale;

				//Text Align Left
				if (TextAlign == TextAlign.Left)
				{
					//Set the starting location of the cursor to the leftmost point in the label
					mTextLastDrawnPosition = new Vector2(FinalBounds.Left, FinalBounds.Top + (int)(FinalBounds.Height / 2.0f));
				}
				//Text Align Center
				else if (TextAlign == TextAlign.Center)
				{
					//Set the starting location of the cursor to the center point in the label
					mTextLastDrawnPosition = new Vector2(FinalBounds.Left + (int)(FinalBounds.Width / 2.0f) - (int)(mTextLastDrawnSize.X / 2.0f), FinalBounds.Top + (int)(FinalBounds.Height / 2.0f));
				}
				//Text Align Right
				else if (TextAlign == TextAlign.Right)
				{
					//Set the starting location of the cursor to the rightmost point in the label
					mTextLastDrawnPosition = new Vector2(FinalBounds.Right - mTextLastDrawnSize.X, FinalBounds.Top + (int)(FinalBounds.Height / 2.0f));
				}
			}

			//Measure the currently selected character
			string szCurrentChar = mAvailableChars[mCurrentCharIndex].ToString();
			Vector2 oCharSize = Font.MeasureString(szCurrentChar);

			// With text present, the cursor follows the last line base.Draw measured and placed.
			// With no text, it moves up half a character so that it is centered on the middle
			// line.
			int nYAdjust = 0;
			if (Text == null || Text == "")
			{
				nYAdjust = -(int)(oCharSize.Y / 2.0f);
			}

			// The flash color inverts ForeColor, so (200, 50, 0) gives (55, 205, 255). Pure red
			// shows once the length reaches exactly MaxChars.
			Color oFlashColor = new Color((byte)(Text.Length == MaxChars ? 255 : 255 - ForeColor.R), (byte)(Text.Length == MaxChars ? 0 : 255 - ForeColor.G), (byte)(Text.Length == MaxChars ? 0 : 255 - ForeColor.B));

			float fOldOpacity = Opacity;
			// Halved only while the cursor and character are drawn, then restored below.
			Opacity *= 0.5f;
			//Draw the flashing cursor after the current text
			GameCore.mSpriteBatch.Draw(Control.DefaultTexture,
				new Rectangle(
					(int)mTextLastDrawnPosition.X + (int)mTextLastDrawnSize.X,
					(int)mTextLastDrawnPosition.Y + nYAdjust,
					(int)oCharSize.X,
					(int)oCharSize.Y),
				ApplyOpacityToColor(Math.Sin(GameCore.mGameTime.TotalGameTime.TotalSeconds * 5) < 0 ? ForeColor : oFlashColor));
			
			//Draw the character next to the cursor
			GameCore.mSpriteBatch.DrawString(Font, szCurrentChar, mTextLastDrawnPosition + new Vector2((int)mTextLastDrawnSize.X, nYAdjust), ApplyOpacityToColor(Math.Sin(GameCore.mGameTime.TotalGameTime.TotalSeconds * 5) < 0 ? oFlashColor : ForeColor));

			Opacity = fOldOpacity;
		}

		/// <summary>
		/// Toggles the editing setting for this text box
		/// </summary>
		public override void Click()
		{
			// Clicking toggles editing on and off.
			IsEditing = !IsEditing;
		}

		/// <summary>
		/// Deletes the most recently added char and automatically sets currentChar to that char for future re-adding
		/// </summary>
		public void DeletePreviousChar()
		{
			if (Text == null || Text == "")
			{
				return;
			}

			// The removed character becomes the selection so it can be re-added or adjusted. A
			// character outside the set falls back to index 0.
			char cLastChar = Text[Text.Length - 1];

			//Remove the char from the end
			Text = Text.Substring(0, Text.Length - 1);

			//Find the index of the char in the char array
			mCurrentCharIndex = FindCharIndex(cLastChar);

			//If the char was irregular, and not found, skip to the first char
			if (mCurrentCharIndex == -1)
			{
				mCurrentCharIndex = 0;
			}
		}

		/// <summary>
		/// Brute force searches the mAvailableChars array for the passed char. 
		/// Very slow for a large char set so use only in unique situations.
		/// </summary>
		/// <param name="charToFind">Char to find in mAvailableChars</param>
		/// <returns>Array index on mAvailableChars if char is found, -1 otherwise</returns>
		protected int FindCharIndex(char charToFind)
		{
			for (int i = 0; i < mAvailableChars.Length; i++)
			{
				if (mAvailableChars[i] == charToFind)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Append the current char to the end of the text box
		/// </summary>
		public void AcceptCurrentChar()
		{
			// At MaxChars the accept is ignored and the selection kept. Otherwise the selection
			// resets to index 0 after each append.
			if (Text.Length < mMaxChars)
			{
				Text = Text + mAvailableChars[mCurrentCharIndex];
				mCurrentCharIndex = 0;
			}
		}

		/// <summary>
		/// Goes to the next index of the mAvailableChars array
		/// </summary>
		public void NextChar()
		{
			// Wraps in both directions over the 37 entries: the last entry (the space) goes to the
			// first, and back.
			if (mCurrentCharIndex == mAvailableChars.Length - 1)
			{
				mCurrentCharIndex = 0;
			}
			else
			{
				mCurrentCharIndex++;
			}
		}

		/// <summary>
		/// Go back a char
		/// </summary>
		public void PreviousChar()
		{
			if (mCurrentCharIndex == 0)
			{
				mCurrentCharIndex = mAvailableChars.Length - 1;
			}
			else
			{
				mCurrentCharIndex--;
			}
		}

		/// <summary>
		/// Immediately sets the seleceted character
		/// </summary>
		/// <param name="charToSelect">Char to find in mAvailableChars</param>
		/// <returns>True if charToSelect was found</returns>
		public Boolean SelectChar(char charToSelect)
		{
			int nCharIndex = FindCharIndex(charToSelect);

			if (nCharIndex != -1)
			{
				mCurrentCharIndex = nCharIndex;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Look for gamepad or keyboard input from the user to update the current char, accept the current char, or remove a char
		/// </summary>
		public override Boolean UpdateInput()
		{
			if (IsEditing)
			{
				// Stick input fires only when the 0.75 threshold is crossed between the previous
				// and current state, so holding the stick does not repeat. && binds tighter than
				// ||. Only the first matching branch acts in each call.
				if (SensorXNAGamePad.GetPreviousGamePadState(ms_eControllingIndex).ThumbSticks.Left.Y < 0.75f && SensorXNAGamePad.GetCurrentGamePadState(ms_eControllingIndex).ThumbSticks.Left.Y >= 0.75f || SensorXNAKeyboard.WasKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Up) || SensorXNAGamePad.WasDPadUpJustPressed(ms_eControllingIndex))
				{
					//Up
					PreviousChar();
					return true;
				}
				else if (SensorXNAGamePad.GetPreviousGamePadState(ms_eControllingIndex).ThumbSticks.Left.Y > -0.75f && SensorXNAGamePad.GetCurrentGamePadState(ms_eControllingIndex).ThumbSticks.Left.Y <= -0.75f || SensorXNAKeyboard.WasKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Down) || SensorXNAGamePad.WasDPadDownJustPressed(ms_eControllingIndex))
				{
					//Down
					NextChar();
					return true;
				}
				else if (SensorXNAGamePad.WasAJustPressed(ms_eControllingIndex) || (SensorXNAKeyboard.WasKeyUp(Microsoft.Xna.Framework.Input.Keys.Right) && SensorXNAKeyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right)))
				{
					//Select
					AcceptCurrentChar();
					return true;
				}
				else if (SensorXNAGamePad.WasBJustPressed(ms_eControllingIndex) || (SensorXNAKeyboard.WasKeyUp(Microsoft.Xna.Framework.Input.Keys.Left) && SensorXNAKeyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left)))
				{
					//Delete
					DeletePreviousChar();
					return true;
				}
				else if (SensorXNAGamePad.WasStartJustPressed(ms_eControllingIndex) || (SensorXNAKeyboard.WasKeyUp(Microsoft.Xna.Framework.Input.Keys.Enter) && SensorXNAKeyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter)))
				{
					//Stop editing
					IsEditing = false;
					return true;
				}
				//Also can accept any pressed keyboard keys
				else if (SensorXNAKeyboard.LastKeyPressed != Keys.None)
				{
					// Letter keys have one-character names. Digit keys are named with a leading D,
					// so the second character is the digit. Shifted digits are not accepted.
					Keys eKey = SensorXNAKeyboard.LastKeyPressed;
					string szKey = eKey.ToString();
					if (szKey.Length == 1)
					{
						//Set from the keyboard
						SelectChar(szKey.ToUpper()[0]);
						AcceptCurrentChar();
						return true;
					}
					else if (szKey.Length == 2 && szKey.StartsWith("D") && SensorXNAKeyboard.IsShiftDown == false)
					{
						//Set from the keyboard
						SelectChar(szKey[1]);
						AcceptCurrentChar();
						return true;
					}
					else if (eKey == Keys.Space)
					{
						// The key name is "Space", which the length checks above do not match, so
						// it is handled here.
						SelectChar(' ');
						AcceptCurrentChar();
						return true;
					}
					else if (eKey == Keys.Back)
					{
						DeletePreviousChar();
						return true;
					}
				}
			}

			//No update occurred
			return false;
		}
	}
}
