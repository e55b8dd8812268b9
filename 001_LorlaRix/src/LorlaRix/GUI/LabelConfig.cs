using System.Xml.Serialization;

namespace LorlaRix.GUI
{
	/// <summary>
	/// Holds data for a label control
	/// </summary>
	public class LabelConfig : ControlConfig		
	{
		/// <summary>
		/// Holds data for a text label control
		/// </summary>
		public LabelConfig() : base()
		{
		}

		/// <summary>
		/// No null check here. A null Text in a config is ignored by the Label Text setter, which
		/// keeps the label's previous text.
		/// </summary>
		private string mText = "";
		/// <summary>
		/// Gets or sets the text to be drawn in this label control
		/// </summary>
		public string Text
		{
			get { return mText; }
			set
			{
				mText = value;
			}
		}

		private TextAlign mTextAlign = TextAlign.Center;
		/// <summary>
		/// Get or set the TextAlign of this config
		/// </summary>
		public TextAlign TextAlign
		{
			get { return mTextAlign; }
			set { mTextAlign = value; }
		}

		private VerticalAlign mVerticalAlign = VerticalAlign.Middle;
		/// <summary>
		/// Get or set the VerticalAlign of this config
		/// </summary>
		public VerticalAlign VerticalAlign
		{
			get { return mVerticalAlign; }
			set { mVerticalAlign = value; }
		}

		private float mTextScale = 1.0f;
		/// <summary>
		/// Get or set the scale of the text being drawn.
		/// </summary>
		public float TextScale
		{
			get { return mTextScale; }
			set
			{
				if (mTextScale != value)
				{
					mTextScale = value;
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

		private int nPadding = 1;

		public int Padding
		{
			get { return nPadding; }
			set
			{
				// Negative padding is ignored and the previous value kept, the same rule the Label
				// uses.
				if (value >= 0)
				{
					nPadding = value;
				}
			}
		}

		/// <summary>
		/// Index of a valid font in the Label's AlternateFonts list, or -1 for default
		/// </summary>
		private int nAlternateFontIndex = -1;

		/// <summary>
		/// -1 keeps the label's current font. Any index outside the AlternateFonts list is also
		/// ignored when the config is applied.
		/// </summary>
		[XmlElement("AlternateFontIndex")]
		public int AlternateFontIndex
		{
			get { return nAlternateFontIndex; }
			set { nAlternateFontIndex = value; }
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

		/// <summary>
		/// Clone the the control
		/// </summary>
		/// <returns>The cloned config</returns>
		public override ControlConfig Clone()
		{
			// The clone always gets the name "Cloned Label" and ReadOnly false, whatever the
			// source has. Every other property must be copied by hand, so a new config property is
			// lost from clones unless it is added here.
			LabelConfig oConfig = new LabelConfig();

			oConfig.Name = "Cloned Label";
			oConfig.ReadOnly = false;

			//Copy all the new values from the old config
			oConfig.BackColor = this.BackColor;
			oConfig.BackSourceRectange = this.BackSourceRectange;
			oConfig.BackTextureFile = this.BackTextureFile;
			oConfig.BorderColor = this.BorderColor;
			oConfig.BorderSize = this.BorderSize;
			oConfig.Bounds = this.Bounds;
			oConfig.DrawBorder = this.DrawBorder;
			oConfig.ForeColor = this.ForeColor;
			oConfig.IgnoreDefaultControlMovement = this.IgnoreDefaultControlMovement;
			oConfig.IsEnabled = this.IsEnabled;
			oConfig.IsFocusable = this.IsFocusable;
			oConfig.IsVisible = this.IsVisible;
			oConfig.Opacity = this.Opacity;
			oConfig.NewLineMode = this.NewLineMode;
			oConfig.NewLineSeparation = this.NewLineSeparation;
			oConfig.AutoEllipses = this.AutoEllipses;
			oConfig.Text = this.Text;
			oConfig.TextAlign = this.TextAlign;
			oConfig.VerticalAlign = this.VerticalAlign;
			oConfig.TextScale = this.TextScale;

			oConfig.Padding = this.Padding;
			oConfig.AlternateFontIndex = this.AlternateFontIndex;

			return oConfig;
		}

	}
}
