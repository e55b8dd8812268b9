using System.Linq;

namespace LorlaRix.GUI
{
	/// <summary>
	/// Holds data for a textbox control
	/// </summary>
	public class TextBoxConfig : LabelConfig
	{
		/// <summary>
		/// Holds data for a textbox control
		/// </summary>
		public TextBoxConfig() : base()
		{
		}

		private int mMaxChars = 15;
		/// <summary>
		/// Not validated. It is copied to the text box as is.
		/// </summary>
		public int MaxChars
		{
			get { return mMaxChars; }
			set { mMaxChars = value; }
		}

		/// <summary>
		/// Clone the the control
		/// </summary>
		/// <returns>The cloned config</returns>
		public override ControlConfig Clone()
		{
			TextBoxConfig oConfig = new TextBoxConfig();

			// Same fixed clone name as LabelConfig.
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

			// Clone repeats the LabelConfig copy list instead of calling it. A field added to
			// LabelConfig must be copied here too, along with MaxChars.
			oConfig.MaxChars = this.MaxChars;

			return oConfig;
		}
	}
}
