using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using LorlaRix.Sensor;

namespace LorlaRix.GUI
{
	/// <summary>
	/// Creates a label control that renders a basically formatted string of text with optional 9-patch background
	/// </summary>
	public class Label : Control
	{
		/// <summary>
		/// Shown by a label whose Tag is a track bar with range 0..1 and step 1. Both strings are
		/// static, so changing them affects every label on its next update.
		/// </summary>
		public static string mOnString = "On";
		public static string mOffString = "Off";
	
		private static SpriteFont mDefaultFont = null;
		public static SpriteFont DefaultFont
		{
			// Falls back to GameCore.mBasicFont until a default is assigned. Assigning null
			// restores that fallback.
			get { return mDefaultFont == null? GameCore.mBasicFont : mDefaultFont; }
			set { mDefaultFont = value; }
		}

		/// <summary>
		/// List of fonts that can be swapped in for this control. All fonts should have the same height!
		/// When loading content, just add all alternate fonts to the vector and then set the AlternateFontIndex of the corresponding control
		/// </summary>
		private static List<SpriteFont> m_oAlternateFonts = new List<SpriteFont>();

		/// <summary>
		/// List of fonts that can be swapped in for this control. All fonts should have the same height!
		/// When loading content, just add all alternate fonts to the vector and then set the AlternateFontIndex of the corresponding control
		/// </summary>
		public static List<SpriteFont> AlternateFonts
		{
			// One list shared by all labels. A config picks an entry by AlternateFontIndex, so
			// entries must be added before configs are applied.
			get { return m_oAlternateFonts; }
		}

		/// <summary>
		/// For Button layout controls, automatically replace tokens.
		/// </summary>
		public static bool ms_bAutoTextReplace = false;
		/// <summary>
		/// The replacement runs only inside the Text setter. Changing these fields later leaves
		/// existing label text as it is.
		/// </summary>
		public static string ms_szSourceAutoTextReplace = "";
		public static string ms_szDestAutoTextReplace = "";

		/// <summary>
		/// Size and position of the last line drawn. TextBox reads them to place its cursor right
		/// after the text.
		/// </summary>
		protected Vector2 mTextLastDrawnSize = Vector2.Zero;
		protected Vector2 mTextLastDrawnPosition = Vector2.Zero;

		private string mText = "";
		/// <summary>
		/// Gets or sets the text to be drawn in this label control
		/// </summary>
		public string Text
		{
			get { return mText; }
			set
			{
				// A null value is ignored and the previous text kept. The text is therefore never
				// null, and "" means no text.
				if (value != null)
				{
					mText = value;
					// Runs only when both tokens are non-empty, because String.Replace throws on
					// an empty search string. The replaced text is what gets stored, so the getter
					// returns it.
					if (ms_bAutoTextReplace && ms_szDestAutoTextReplace != null && ms_szDestAutoTextReplace != "" && ms_szSourceAutoTextReplace != null && ms_szSourceAutoTextReplace != "")
					{
						mText = mText.Replace(ms_szSourceAutoTextReplace, ms_szDestAutoTextReplace);
					}

					// The lines are rebuilt on every text set, in every mode. Font, scale and
					// bounds changes rebuild them only in Auto mode.
					UpdateTextLines();
				}
			}
		}

		/// <summary>
		/// List of lines of text that will be displayed
		/// </summary>
		private List<string> mTextLines = new List<string>(10);

		private SpriteFont mFont = null;

		/// <summary>
		/// Get or set the font used to draw the text in this label control
		/// </summary>
		public SpriteFont Font
		{
			get { return mFont == null ? DefaultFont : mFont; }
			set
			{
				if (mFont != value)
				{
					mFont = value;
					// Only Auto mode rewraps here. In None mode an ellipsis cut measured with the
					// old font stays until Text or NewLineMode is set again.
					if (mNewLineMode == NewLineMode.Auto)
					{
						UpdateTextLines();
					}
				}
			}
		}

		private TextAlign mTextAlign = TextAlign.Center;
		/// <summary>
		/// Get or set the TextAlign of this label
		/// </summary>
		public TextAlign TextAlign
		{
			get { return mTextAlign; }
			set { mTextAlign = value; }
		}

		private VerticalAlign mVerticalAlign = VerticalAlign.Middle;
		/// <summary>
		/// Get or set the VerticalAlign of this label
		/// </summary>
		public VerticalAlign VerticalAlign
		{
			get { return mVerticalAlign; }
			set { mVerticalAlign = value; }
		}

		private bool bAutoEllipses = false;
		/// <summary>
		/// Get or set whether single line text that is too wide gets cut off with ellipses
		/// </summary>
		public bool AutoEllipses
		{
			get { return bAutoEllipses; }
			set { bAutoEllipses = value; }
		}

		private float mTextScale = 1.0f;
		/// <summary>
		/// Get or set the scale of the text being drawn. Useful for fit text to labels of different sizes
		/// </summary>
		public float TextScale
		{
			get { return mTextScale; }
			set
			{
				if (mTextScale != value)
				{
					mTextScale = value;
					if (mNewLineMode == NewLineMode.Auto)
					{
						UpdateTextLines();
					}
				}
			}
		}

		private NewLineMode mNewLineMode = NewLineMode.None;
		/// <summary>
		/// Get or set the new line mode
		/// </summary>
		public NewLineMode NewLineMode
		{
			get { return mNewLineMode; }
			set
			{
				if (mNewLineMode != value)
				{
					mNewLineMode = value;
					UpdateTextLines();
				}
			}
		}

		/// <summary>
		/// How much space will be in the new line gap
		/// </summary>
		private int nNewLineSeparation = 1;
		/// <summary>
		/// Get or set the new line separation, in pixels
		/// </summary>
		public int NewLineSeparation
		{
			get { return nNewLineSeparation; }
			set
			{
				nNewLineSeparation = value;
			}
		}

		/// <summary>
		/// Get a collection of all text lines that are divided up by the new line mode
		/// </summary>
		public ICollection<string> TextLines
		{
			get { return mTextLines; }
		}

		/// <summary>
		/// For debug purposes only. Stores the last value sent by a tacked on tracker bar
		/// </summary>
		private float fLastTrackBarTagValue = float.NegativeInfinity;

		private int nPadding = 1;

		public int Padding
		{
			get { return nPadding; }
			set
			{
				// Negative values are ignored and the previous padding stays.
				if (value >= 0)
				{
					nPadding = value;
				}
			}
		}

		public override Rectangle Bounds
		{
			get { return base.Bounds; }
			set
			{
				base.Bounds = value;
                // The wrap width in Auto mode is the bounds width, so resizing must rewrap.
                if (NewLineMode == NewLineMode.Auto)
				{
					UpdateTextLines();
				}
			}
		}

		/// <summary>
		/// Create a new text label with the specific bounds
		/// </summary>
		/// <param name="bounds">Starting bounds of text label</param>
		public Label(Rectangle bounds) : base(bounds)
		{
		}

		/// <summary>
		/// Create a new text label with the specific bounds
		/// </summary>
		/// <param name="x">Starting x coordinate</param>
		/// <param name="y">Starting y coordinate</param>
		/// <param name="width">Starting width</param>
		/// <param name="height">Starting height</param>
		public Label(int x, int y, int width, int height) : base(x, y, width, height)
		{
		}

		/// <summary>
		/// Create a new text label with the specific bounds and parent frame
		/// </summary>
		/// <param name="bounds">Starting bounds of text label</param>
		/// <param name="parentFrame">Parent frame control</param>
		public Label(Rectangle bounds, Frame parentFrame)
			: base(bounds, parentFrame)
		{
		}

		/// <summary>
		/// Create a new text label with the specific bounds and parent frame
		/// </summary>
		/// <param name="x">Starting x coordinate</param>
		/// <param name="y">Starting y coordinate</param>
		/// <param name="width">Starting width</param>
		/// <param name="height">Starting height</param>
		/// <param name="parentFrame">Parent frame control</param>
		public Label(int x, int y, int width, int height, Frame parentFrame)
			: base(x, y, width, height, parentFrame)
		{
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
			
			// The base fields are applied before the label fields.
			base.UpdateFromConfig(oConfig);
			
			if (oConfig is LabelConfig)
			{
				LabelConfig oLabelConfig = oConfig as LabelConfig;
				Padding = oLabelConfig.Padding;
				TextAlign = oLabelConfig.TextAlign;
				TextScale = oLabelConfig.TextScale;
				VerticalAlign = oLabelConfig.VerticalAlign;
				NewLineMode = oLabelConfig.NewLineMode;
				NewLineSeparation = oLabelConfig.NewLineSeparation;
				AutoEllipses = oLabelConfig.AutoEllipses;
				// Text is set after mode, scale and padding, so the final line split uses the
				// configured values. The earlier NewLineMode set split the old text.
				Text = oLabelConfig.Text;

				// An index of -1 or one past the list end leaves the current font in place; it is
				// not reset to the default.
				if (oLabelConfig.AlternateFontIndex >= 0 && Label.AlternateFonts.Count > oLabelConfig.AlternateFontIndex)
				{
					Font = Label.AlternateFonts[oLabelConfig.AlternateFontIndex];
				}
			}
		}

		/// <summary>
		/// Divides the text field up into lines based on the new line mode. Does not work with the text replacement field.
		/// </summary>
		public void UpdateTextLines()
		{
			// Cleared first, so empty text leaves zero lines and Draw renders no text.
			mTextLines.Clear();
			if (mText == null || mText == "")
			{
				return;
			}

			//Fix and strip the newline controls!
			switch (mNewLineMode)
			{
				case NewLineMode.Auto:

					//Wraps the words onto lines. A word is broken onto its own line when:
					//1) the word was too wide for the label by itself
					//2) it wouldn't fit into the space remaining on the current line
					StringBuilder oBuilder = new StringBuilder(mText);

					//Replace all the tabs and newlines with substitute text
					oBuilder = oBuilder.Replace("[t]", "\t");
					oBuilder = oBuilder.Replace("[n]", "\n");

					//Add spaces before and after all new lines, so that the new lines will stand alone, and the resulting spaces will get trimmed
					oBuilder = oBuilder.Replace("\n ", " \n ");
					oBuilder = oBuilder.Replace(" \n", " \n ");
					// Makes each newline its own token. For example "a[n]b" becomes "a \n b",
					// which splits into "a", "\n" and "b".
					oBuilder = oBuilder.Replace("\n", " \n ");

					//Replace any double spaces that may have been accidently created
					//Convert to a string to trim the entries by spaces
					oBuilder = oBuilder.Replace("  ", " ");
					string szText = oBuilder.ToString();
					string[] szArr = szText.Split(' ');

					//Remove all the entries from the builder for reuse.
					oBuilder.Remove(0, oBuilder.Length); 

					//Number of words on the current line
					int nCurrentLineCount = 0;

					//Go through all the words
					for(int i = 0; i < szArr.Length; )
					{
						//Trim out empty strings. Done after conversion since it's binary compare
						//and doing it duplicated before conversion would be unnecessary
						if(szArr[i] == "")
						{
							// Empty entries come from leading, trailing or repeated spaces.
							i++;
							continue;
						}
						//Replace all tabs with 4 spaces.
						else if (szArr[i] == "\t")
						{
							// A lone tab token adds four spaces with no separator and does not
							// count as a word on the line.
							oBuilder.Append("    ");
							i++;
							continue;
						}

						//Set the last string width.
						Vector2 oVec = Font.MeasureString(oBuilder) * TextScale;

						//Add a space before the next word if it's not at the beginning of the line.
						//We must do this because newline entries get removed from the source text,
						//plus we definitely don't want words of a different type to mix on the same line.
						if (nCurrentLineCount > 0)
						{
							// Separator before every word except the first on the line. The
							// rollback below removes it again.
							oBuilder = oBuilder.Append(" ");
						}
						
						//Append the current word onto the sentence
						oBuilder = oBuilder.Append(szArr[i].Replace("\t", "    "));

						//Check new string width
						oVec = Font.MeasureString(oBuilder) * TextScale;

						//If the new string width is too wide for the bounds. Note the calculated width is too narrow, so everything is a little extra long.
						if ((int)oVec.X > Bounds.Width)
						{
							//New line! This new line was automatically caused by the text wrapping algorithm.
							// If the current string is longer than the label, break it up anyway.
							if (szArr[i] != "\n" && Font.MeasureString(szArr[i].Replace("\t", "    ")).X * TextScale > Bounds.Width)
							{
								//Erase the previous string altogether.
								oBuilder.Remove(oBuilder.Length - szArr[i].Replace("\t", "    ").Length, szArr[i].Replace("\t", "    ").Length);

								//Also remove the trailing space if there's anything left in the line.
								if (nCurrentLineCount > 0)
								{
									// Removes the separator added before the oversized word. The
									// word was already taken off using its tab-expanded length,
									// which is the length that was appended.
									oBuilder.Remove(oBuilder.Length - 1, 1);
								}

								//Add this line to the label
								mTextLines.Add(oBuilder.ToString());

								//Clear the last added line.
								oBuilder.Remove(0, oBuilder.Length); //Don't reallocate the string

								//Start a new line
								nCurrentLineCount = 0;

								//Add the line we just forced to break up though! Don't skip it!
								mTextLines.Add(szArr[i]);

								//New line!
								oBuilder.Remove(0, oBuilder.Length); //Don't reallocate the string

								//Start a new line
								nCurrentLineCount = 0;

								//Go to the next word
								i++;
							}
							else
							{

								//Erase the previous string altogether.
								oBuilder.Remove(oBuilder.Length - szArr[i].Replace("\t", "    ").Length, szArr[i].Replace("\t", "    ").Length);

								//Also remove the trailing space if there's anything left in the line.
								if (nCurrentLineCount > 0)
								{
									// The word index is not advanced, so the word is retried on
									// the emptied line. With no words on that line it either fits
									// or takes the too-wide branch. The integer test above being
									// true implies the float test there is true, so the loop
									// always moves on.
									oBuilder.Remove(oBuilder.Length - 1, 1);
								}

								//Add this line to the label
								mTextLines.Add(oBuilder.ToString());

								//Clear the last added line.
								oBuilder.Remove(0, oBuilder.Length); //Don't reallocate the string

								//Start a new line
								nCurrentLineCount = 0;
							
								//Do not increment i, so that the last word is added to the next line!
							}
						}
						else
						{
							i++;

							//Increment the counter
							nCurrentLineCount++;
						}
					} //End of for loop

					//Add the last line, provided there was something left over, and we didn't just send a new line that ended with our text filling the label bounds!
					if (oBuilder.ToString() != "")
					{
						// Flushes the partial last line. An empty builder adds no trailing blank
						// line.
						mTextLines.Add(oBuilder.ToString());
					}

					break;

				//Very customizable. Simply splits on the 'newline' characters.
				case NewLineMode.Manual:

					//Replace all the tabs and newlines with substitute text
					mText = mText.Replace("[t]", "\t");
					// Manual mode rewrites the stored text: "[t]" and tabs both become four
					// spaces, and "[n]" becomes a newline. The Text getter then returns the
					// rewritten string. Consecutive newlines give empty lines, and text without a
					// newline gives one line.
					mText = mText.Replace("[n]", "\n");
					mText = mText.Replace("\t", "    ");

					//Split text by new line characters
					string[] szManSplit = mText.Split('\n');

					//Add each element to the strings array
					for (int i = 0; i < szManSplit.Length; i++)
					{
						mTextLines.Add(szManSplit[i]);
					}

					break;

				//No lines to break for one line formatting. Just add mText back on the list.
				case NewLineMode.None:
					if (bAutoEllipses)
					{
						Vector2 oSize = Font.MeasureString(mText) * TextScale;
						// Example: with width 200 and padding 1 the limit is 0.99 * 198 = 196.02.
						// Characters are dropped one at a time and measured with "..." appended.
						// If nothing fits, the result is just "...".
						if (oSize.X > 0.99f* (Bounds.Width - nPadding * 2))
						{
							while (mText.Length > 0 && oSize.X > 0.99f * (Bounds.Width - nPadding * 2))
							{
								// The cut is written back into the stored text, so it is not
								// undone if the bounds later grow.
								mText = mText.Substring(0, mText.Length - 1);
								oSize = Font.MeasureString(mText + "...") * TextScale;
							}
							mText += "...";
						}
					}
					mTextLines.Add(mText);
					break;
			}

		}

		/// <summary>
		/// Called on a control when it's going to be displayed. The origin is in the top left for a TOP_LEFT frame.
		/// </summary>
		public override void InverseLayout(Boolean bHoriz, Boolean bVert, Rectangle oParentBounds)
		{
			//Call the super first, which is necessary to change backgrounds and positions
			base.InverseLayout(bHoriz, bVert, oParentBounds);

			// Only Left/Right and Top/Bottom swap; Center and Middle stay. Calling it twice with
			// the same flags restores the original alignment.
			if(bHoriz)
			{
				if (this.TextAlign == TextAlign.Left)
				{
					this.TextAlign = TextAlign.Right;
				}
				else if (this.TextAlign == TextAlign.Right)
				{
					this.TextAlign = TextAlign.Left;
				}
			}

			if (bVert)
			{
				if (this.VerticalAlign == VerticalAlign.Top)
				{
					this.VerticalAlign = VerticalAlign.Bottom;
				}
				else if (this.VerticalAlign == VerticalAlign.Bottom)
				{
					this.VerticalAlign = VerticalAlign.Top;
				}
			}
		}
		

		/// <summary>
		/// Update this control
		/// </summary>
		/// <param name="gameTime">Game time elapsed</param>
		public override void Update(GameTime gameTime)
		{
			//Debug Tag that changes the contents of the text field to the value of a tacked on tracker bar,
			// if this control is bound to a tracker bar
			if (Tag != null && Tag is TrackBar)
			{
				TrackBar oSlider = Tag as TrackBar;

					//Set the On/Off Status Indicator if we are a boolean slider
                    if(oSlider.Minimum == 0 && oSlider.Maximum == 1 && oSlider.Increment == 1)
					{
                        if(oSlider.Value == 0)
						{
							Text = mOffString;
						}
                        else if(oSlider.Value == 1)
						{
							Text = mOnString;
						}
					}
					//Set the associated value text if we aren't a boolean
					else
					{
						//Only update the text once, when the slider value changes
                        if(oSlider.Value != fLastTrackBarTagValue)
						{
                            // The field starts at negative infinity, so the first update always
                            // writes the value. After that the text changes only when the value
                            // does, which avoids rebuilding lines every frame.
                            fLastTrackBarTagValue = oSlider.Value;
							Text = fLastTrackBarTagValue.ToString();
						}
					}
			}
			base.Update(gameTime);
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
			base.Draw();

			//A "character height" is defined as the height of a single, captialized "X"
			//Set the Y vector to this vector
			mTextLastDrawnSize.Y = Font.MeasureString("X").Y * TextScale;

			//Get the total height of the block of text by
			// multiplying (the number of text lines) by (the height of each line) +
			// adding (the number of text lines - 1) times (the new line gap)
			int nTotalBlockHeight = mTextLines.Count * (int)mTextLastDrawnSize.Y + (mTextLines.Count - 1) * nNewLineSeparation;

			//Initialize the Y position, which is then decremented by the vertical alignment!
			int nVerticalOffset = 0;

			//Vertical Align Top
			if (VerticalAlign == VerticalAlign.Top)
			{
				//Set the starting location of the text to the top of the label
                nVerticalOffset = FinalBounds.Top;
			}
			//Vertical Align Middle
			else if (VerticalAlign == VerticalAlign.Middle)
			{
				//Set the starting location of the text to the center of the label minus half the height of the text block
				nVerticalOffset = FinalBounds.Top + (int)(FinalBounds.Height/2.0f) - (nTotalBlockHeight/2);
			}
			//Vertical Align Bottom
			else if (VerticalAlign == VerticalAlign.Bottom)
			{
				//Set the starting location of the text to the lowest location that the text block can fit into
				nVerticalOffset = FinalBounds.Top + FinalBounds.Height - nTotalBlockHeight;
			}

			//Iterate through all the lines of text
			for (int i = 0; i < mTextLines.Count; i++)
			{
				//Set the right size for this current line
				try
				{
					// MeasureString throws when a character is not in the font and no default
					// character is set. The error message is then measured instead so that it can
					// be positioned.
					mTextLastDrawnSize = Font.MeasureString(mTextLines[i]) * TextScale;
				}
				catch
				{
					//Display an error message
					mTextLastDrawnSize = Font.MeasureString("Invalid Character(s)!") * TextScale;
				}

				//Text Align Left
				if (TextAlign == TextAlign.Left)
				{
					//Set the starting location of the text to the leftmost point in the label, with padding
					mTextLastDrawnPosition = new Vector2(FinalBounds.Left + (DrawBorder ? BorderSize : 0) + nPadding, nVerticalOffset);
				}
				//Text Align Center
				else if (TextAlign == TextAlign.Center)
				{
					//Set the starting location of the text to the center point in the label.
					//We don't have to divide by the overall font size, since we have the height of this text line!
					//Because we're trying to get the position where we can suck all the way to the center(-height / 2),
					// the same calculation can be done about the height and still result in an accurate measurement.
					mTextLastDrawnPosition = new Vector2(FinalBounds.Left + (int)(FinalBounds.Width / 2.0f) - (int)(mTextLastDrawnSize.X / 2.0f), nVerticalOffset);
				}
				//Text Align Right
				else if (TextAlign == TextAlign.Right)
				{
					//Set the starting location of the text to the rightmost point in the label, with padding
					mTextLastDrawnPosition = new Vector2((FinalBounds.Right - mTextLastDrawnSize.X - (DrawBorder ? BorderSize : 0) - nPadding), nVerticalOffset);
				}

				//Draw all strings until we've reached the margin of the button
				if (i < mTextLines.Count)
				{
					//Print out the error message if there's a character with no bitmap font
					try
					{
						//Draw the current lines onto the surface
						GameCore.mSpriteBatch.DrawString(Font,
							mTextLines[i],
							mTextLastDrawnPosition,
							ApplyOpacityToColor(ForeColor),
							0,
							Vector2.Zero,
							TextScale,
							SpriteEffects.None,
							1.0f);
					}
					catch
					{
						// Draws the error message in red at the spot the line would have used.
						GameCore.mSpriteBatch.DrawString(Font,
							"Invalid Character(s)!",
							mTextLastDrawnPosition,
							ApplyOpacityToColor(Color.Red),
							0,
							Vector2.Zero,
							TextScale,
							SpriteEffects.None,
							1.0f);
					}
				}

				//Increment the starting point for the next text line by the character height, plus whatever height was chosen for the new line character!
				nVerticalOffset += (int)mTextLastDrawnSize.Y +  nNewLineSeparation;
			}
		}

	}
}
