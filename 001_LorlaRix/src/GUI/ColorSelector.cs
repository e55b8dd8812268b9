/*
 * A slider control that maps a float Value onto a chain of nine colour stops and turns it into a
 * colour by blending the two nearest stops. The mouse, a thumbstick or the arrow keys move Value.
 * Update converts Value into the cached SelectedColor once per frame and copies it into a
 * ColorWrapper Tag. Setting SelectedColor runs the reverse mapping, from colour to Value, so the
 * getter only shows the new colour after the next Update. Static helpers share the stop table to
 * pick random colours and to snap any colour onto the chain. Nothing is drawn until the shared
 * gradient effect has been assigned.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using LorlaRix.Sensor;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Value runs from Minimum, which stays 0, to Maximum, which every constructor sets to the stop
    /// count minus one (8 with nine stops). Each whole number of Value therefore lands exactly on
    /// one stop.
    /// </summary>
    public class ColorSelector : Control
    {
        /// <summary>
        /// When this is non-null, input polling reads only this pad and stops after one pass. When
        /// it is null, each of the four pads is tried in turn.
        /// </summary>
        public static PlayerIndex? ms_eControllingIndex = PlayerIndex.One;
        /// <summary>
        /// Number of pixels trimmed from each side of FinalBounds to get the gradient bar. The
        /// frame around the bar reaches back out by ms_nWhiteBorderWidth, so with 8 and 4 the frame
        /// starts 4 px inside the bounds.
        /// </summary>
        public static int ms_nControlBoundsBuffer = 8;
        /// <summary>
        /// Thickness of the frame around the bar and of the vertical marker line. It also feeds the
        /// size of the marker diamonds.
        /// </summary>
        public static int ms_nWhiteBorderWidth = 4;

        /// <summary>
        /// Shared shader that paints the gradient. DrawDeferred draws nothing while it is null.
        /// Technique 0 is used for horizontal bars and technique 1 for vertical ones, so it needs
        /// at least two techniques.
        /// </summary>
        public static Effect ms_oColorBarEffect = null;
        /// <summary>
        /// Optional parameter on the effect. When set, it receives the control's Opacity before
        /// each bar draw.
        /// </summary>
        public static EffectParameter ms_oColorBarAlphaParam = null;
        /// <summary>
        /// Ordered colour stops. Value i is exactly stop i, and a fractional Value blends the two
        /// neighbouring stops. Constructors read Count once, so stops added later lie outside the
        /// Value range of selectors that already exist.
        /// </summary>
        public static List<Color> ms_oBlendColors = new List<Color>(7);

        /// <summary>
        /// Positions along the stop chain that the random pickers can return; the static
        /// constructor fills it.
        /// </summary>
        private static List<float> ms_fRandomColors = new List<float>();

        static ColorSelector()
        {
            ms_oBlendColors.Add(new Color(0, 0, 0)); //black
            ms_oBlendColors.Add(new Color(255, 0, 0)); //red
            ms_oBlendColors.Add(new Color(255, 0, 255)); //fuchsia
            ms_oBlendColors.Add(new Color(0, 0, 255)); //blue
            ms_oBlendColors.Add(new Color(0, 255, 255)); //aqua
            ms_oBlendColors.Add(new Color(0, 255, 0)); //lime
            ms_oBlendColors.Add(new Color(255, 255, 0)); //yellow
            // Red appears again here (it is also stop 1) so the hue cycle closes before the last
            // blend toward white. Exact-match lookups scan from the start, so pure red always
            // resolves to index 1.
            ms_oBlendColors.Add(new Color(255, 0, 0)); //red
            ms_oBlendColors.Add(new Color(255, 255, 255)); //white

            // The loop produces 0.5 to 6.75 in quarter steps, 26 values. With 8.0 appended there
            // are 27 candidates. Black, every tint between red and white, and all points past 6.75
            // except pure white can never be drawn.
            for (float f = 0.5f; f < 7; f += 0.25f)
            {
                ms_fRandomColors.Add(f);
            }
            ms_fRandomColors.Add(8.0f);
        }

        /// <summary>
        /// Draws one of the 27 candidate positions uniformly and blends it. For example, 2.5 gives
        /// the colour halfway between fuchsia and blue.
        /// </summary>
        public static Color GetRandomColor()
        {
            return GetColorFromFloat(ms_fRandomColors[GameCore.mRandom.Next(ms_fRandomColors.Count)]);
        }

        /// <summary>
        /// Draws again until the colour differs from every excluded colour, so with no arguments
        /// the first draw is returned. Equality compares all four channels, and drawn colours are
        /// opaque, so an excluded colour with alpha below 255 never matches.
        /// </summary>
        public static Color GetRandomColorWithExclusions(params Color[] excludedColors)
        {
            bool valid = false;
            Color randColor = Color.White;
            while (!valid)
            {
                valid = true;
                randColor = GetColorFromFloat(ms_fRandomColors[GameCore.mRandom.Next(ms_fRandomColors.Count)]);
                for (int i = 0; i < excludedColors.Length; i++)
                {
                    if (randColor == excludedColors[i])
                    {
                        valid = false;
                        break;
                    }
                }
            }

            return randColor;
        }

        /// <summary>
        /// Snaps any colour onto the stop chain in three stages: an exact match against the stops,
        /// then normalisation of the channels, then a search for the first pair of neighbouring
        /// stops that brackets the colour. The result is the chain colour at the position found,
        /// not the input colour.
        /// </summary>
        public static Color TryToMatchColor(Color oColorToMatch)
        {
            Color potentialColor = oColorToMatch;
            // Alpha is forced to 255 so a translucent input can still equal one of the opaque
            // stops.
            potentialColor.A = 255;
            float index = 0.0f;

            // Exact match. The scan starts at stop 0, so red returns index 1 rather than 7.
            for (int i = 0; i < ms_oBlendColors.Count; i++)
            {
                if (potentialColor == ms_oBlendColors[i])
                {
                    index = i;
                    return GetColorFromFloat(index);
                }
            }

            //attempts to normalize the value of the color
            if (potentialColor.B <= potentialColor.R && potentialColor.B <= potentialColor.G)
            {
                // Blue is the smallest channel and red the largest. The smallest channel goes to
                // 0, the largest to 255 and the middle one is scaled by 255 / largest. Example:
                // (200,100,50) gives G = 100*255/200 = 127.5, truncated by the byte cast to 127,
                // so the colour becomes (255,127,0).
                if (potentialColor.R > potentialColor.G)
                {
                    // If the smallest channel equals the middle one, both are zeroed. For example,
                    // (200,50,50) becomes pure red.
                    if (potentialColor.B == potentialColor.G)
                    {
                        potentialColor.G = 0;
                    }
                    potentialColor.B = 0;
                    potentialColor.G = (byte)(potentialColor.G * ((float)255 / (float)potentialColor.R));
                    potentialColor.R = 255;
                }
                else
                {
                    if (potentialColor.B == potentialColor.R)
                    {
                        potentialColor.R = 0;
                    }
                    potentialColor.B = 0;
                    // Green is the largest here, or ties with red. Dividing by G is reached only
                    // when G is above 0, because all-zero input already matched black in the
                    // exact-match loop.
                    potentialColor.R = (byte)(potentialColor.R * ((float)255 / (float)potentialColor.G));
                    potentialColor.G = 255;
                }
            }
            else if (potentialColor.G <= potentialColor.R && potentialColor.G <= potentialColor.B)
            {
                // Same normalisation, with green as the smallest channel.
                if (potentialColor.R > potentialColor.B)
                {
                    if (potentialColor.G == potentialColor.B)
                    {
                        potentialColor.B = 0;
                    }
                    potentialColor.G = 0;
                    potentialColor.B = (byte)(potentialColor.B * ((float)255 / (float)potentialColor.R));
                    potentialColor.R = 255;
                }
                else
                {
                    if (potentialColor.G == potentialColor.R)
                    {
                        potentialColor.R = 0;
                    }
                    potentialColor.G = 0;
                    potentialColor.R = (byte)(potentialColor.R * ((float)255 / (float)potentialColor.B));
                    potentialColor.B = 255;
                }
            }
            else if (potentialColor.R <= potentialColor.G && potentialColor.R <= potentialColor.B)
            {
                // Same normalisation, with red as the smallest channel.
                if (potentialColor.G > potentialColor.B)
                {
                    if (potentialColor.R == potentialColor.B)
                    {
                        potentialColor.B = 0;
                    }
                    potentialColor.R = 0;
                    potentialColor.B = (byte)(potentialColor.B * ((float)255 / (float)potentialColor.G));
                    potentialColor.G = 255;
                }
                else
                {
                    if (potentialColor.R == potentialColor.G)
                    {
                        potentialColor.G = 0;
                    }
                    potentialColor.R = 0;
                    potentialColor.G = (byte)(potentialColor.G * ((float)255 / (float)potentialColor.B));
                    potentialColor.B = 255;
                }
            }

            //tries matching with the normalized value
            for (int i = 0; i < ms_oBlendColors.Count; i++)
            {
                // Retry the exact match after normalisation. For example, (100,0,100) becomes
                // (255,0,255) and resolves to fuchsia at index 2.
                if (potentialColor == ms_oBlendColors[i])
                {
                    index = i;
                    return GetColorFromFloat(index);
                }
            }

            // Finds the first pair of neighbouring stops where each channel of the colour lies
            // between the two stops' values for that channel, inclusive. That pair gives the
            // whole-number part of the position.
            for (int i = 0; i < ms_oBlendColors.Count - 1; i++)
            {
                Color col1 = ms_oBlendColors[i];
                Color col2 = ms_oBlendColors[i + 1];
                bool rMatch = false;
                bool gMatch = false;
                bool bMatch = false;
                if ((col1.R >= potentialColor.R && potentialColor.R >= col2.R)
                    || (col1.R <= potentialColor.R && potentialColor.R <= col2.R))
                {
                    rMatch = true;
                }
                if ((col1.G >= potentialColor.G && potentialColor.G >= col2.G)
                    || (col1.G <= potentialColor.G && potentialColor.G <= col2.G))
                {
                    gMatch = true;
                }
                if ((col1.B >= potentialColor.B && potentialColor.B >= col2.B)
                    || (col1.B <= potentialColor.B && potentialColor.B <= col2.B))
                {
                    bMatch = true;
                }

                if (rMatch && gMatch && bMatch)
                {
                    // The first channel that is neither 0 nor 255 sets the fraction: its distance
                    // from the lower stop value divided by the stop gap, reversed when the channel
                    // falls along the segment. Example: for (255,127,0), segments 0 to 5 fail and
                    // segment 6 (yellow to red) matches. R is 255, so G is used: temp = 127/255 ≈
                    // 0.498, giving an index of about 6.502, which is orange.
                    if (potentialColor.R != 255 && potentialColor.R != 0)
                    {
                        if (col1.R < col2.R)
                        {
                            float temp = (float)(potentialColor.R - col1.R) / (float)(col2.R - col1.R);
                            index = i + temp;
                            break;
                        }
                        else if (col1.R > col2.R)
                        {
                            float temp = (float)(potentialColor.R - col2.R) / (float)(col1.R - col2.R);
                            index = i + (1.0f - temp);
                            break;
                        }
                        else
                        {
                            index = i;
                            break;
                        }
                    }
                    else if (potentialColor.G != 255 && potentialColor.G != 0)
                    {
                        if (col1.G < col2.G)
                        {
                            float temp = (float)(potentialColor.G - col1.G) / (float)(col2.G - col1.G);
                            index = i + temp;
                            break;
                        }
                        else if (col1.G > col2.G)
                        {
                            float temp = (float)(potentialColor.G - col2.G) / (float)(col1.G - col2.G);
                            index = i + (1.0f - temp);
                            break;
                        }
                        else
                        {
                            index = i;
                            break;
                        }
                    }
                    else if (potentialColor.B != 255 && potentialColor.B != 0)
                    {
                        if (col1.B < col2.B)
                        {
                            float temp = (float)(potentialColor.B - col1.B) / (float)(col2.B - col1.B);
                            index = i + temp;
                            break;
                        }
                        else if (col1.B > col2.B)
                        {
                            float temp = (float)(potentialColor.B - col2.B) / (float)(col1.B - col2.B);
                            index = i + (1.0f - temp);
                            break;
                        }
                        else
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }

            // If no segment matched, index is still 0 and black is returned. Otherwise the colour
            // is rebuilt from the position, so the output always lies on the chain.
            return GetColorFromFloat(index);
        }

        /// <summary>
        /// Turns a position into a colour. The position is clamped to the stop range, the last stop
        /// is returned directly, and otherwise the lerp runs from stop floor(position) toward the
        /// next stop by the fractional part. Example: 0.5 gives half-intensity red and 1.5 gives a
        /// colour halfway between red and fuchsia.
        /// </summary>
        public static Color GetColorFromFloat(float fColorFloat)
        {
            if (fColorFloat < 0)
                fColorFloat = 0;
            // Clamping makes any position above 8 return white and any negative position return
            // black.
            if (fColorFloat > ms_oBlendColors.Count - 1)
                fColorFloat = ms_oBlendColors.Count - 1;

            int first = (int)fColorFloat;
            // Without this early return, first + 1 would index past the end of the list at the
            // last stop.
            if (first == ms_oBlendColors.Count - 1)
                return ms_oBlendColors[first];

            Vector3 col1, col2, result;
            Color fromColor = ms_oBlendColors[first];
            col1 = fromColor.ToVector3();
            col2 = ms_oBlendColors[first + 1].ToVector3();
            // The lerp runs on 0 to 1 channel vectors, and new Color(Vector3) converts the result
            // back to an opaque byte colour.
            result = Vector3.Lerp(col1, col2, fColorFloat - first);

            return new Color(result);
        }

        private float mMinimum;
        private float mValue;
        /// <summary>
        /// Every constructor overwrites this with the stop count minus one.
        /// </summary>
        private float mMaximum = 1.0f;
        private float mIncrement = 0.05f;
        private Color m_oSelectedColor = Color.White;
        private float m_fChangeSpeed = 1.0f;

        public float Minimum
        {
            get { return mMinimum; }
        }

        public float Maximum
        {
            get { return mMaximum; }
        }

        public float Increment
        {
            get { return mIncrement; }
            set { mIncrement = value; }
        }

        /// <summary>
        /// Clamps to [Minimum, Maximum]. Mouse, stick and key changes all pass through here, so
        /// overshooting past either end just pins Value at that end.
        /// </summary>
        public float Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                if (mValue < this.Minimum)
                {
                    mValue = this.Minimum;
                }
                if (mValue > this.Maximum)
                {
                    mValue = this.Maximum;
                }
            }
        }

        public override DefferedMode DefferedMode
        {
            get { return DefferedMode.DefferedRenderOnly; }
        }

        /// <summary>
        /// Value units per second for the arrow keys and for a fully pushed stick. With the default
        /// of 1, crossing the full range of 8 takes 8 seconds.
        /// </summary>
        public float ChangeSpeed
        {
            get { return m_fChangeSpeed; }
            set { m_fChangeSpeed = value; }
        }

        /// <summary>
        /// The getter returns the colour cached by Update. The setter converts a colour to a
        /// position and writes it to Value, ignoring alpha. If no stop or segment matches, Value is
        /// left as it was.
        /// </summary>
        public Color SelectedColor
        {
            get { return m_oSelectedColor; }
            set
            {
                Color newColor = value;
                newColor.A = 255;
                for (int i = 0; i < ms_oBlendColors.Count; i++)
                {
                    if (newColor == ms_oBlendColors[i])
                    {
                        Value = i;
                        return;
                    }
                }

                // Two ramps that normalisation would flatten are handled before it runs. (R,0,0)
                // maps onto the black-to-red segment, so (128,0,0) gives 0.502. (255,g,g) maps
                // onto the red-to-white segment, so (255,128,128) gives 7 + 0.502. TryToMatchColor
                // has no such cases, and its normalisation turns both of these into pure red.
                if (newColor.R > 0 && newColor.G == 0 && newColor.B == 0)
                {
                    Value = ((float)newColor.R / 255.0f);
                    return;
                }
                else if (newColor.R == 255 && newColor.G == newColor.B)
                {
                    Value = ms_oBlendColors.Count - 2 + ((float)newColor.G / 255.0f);
                    return;
                }

                // Same normalisation as TryToMatchColor: smallest channel to 0, largest to 255,
                // middle channel scaled by 255 / largest.
                if (newColor.B <= newColor.R && newColor.B <= newColor.G)
                {
                    if (newColor.R > newColor.G)
                    {
                        if (newColor.B == newColor.G)
                        {
                            newColor.G = 0;
                        }
                        newColor.B = 0;
                        newColor.G = (byte)(newColor.G * ((float)255 / (float)newColor.R));
                        newColor.R = 255;
                    }
                    else
                    {
                        if (newColor.B == newColor.R)
                        {
                            newColor.R = 0;
                        }
                        newColor.B = 0;
                        newColor.R = (byte)(newColor.R * ((float)255 / (float)newColor.G));
                        newColor.G = 255;
                    }
                }
                else if (newColor.G <= newColor.R && newColor.G <= newColor.B)
                {
                    if (newColor.R > newColor.B)
                    {
                        if (newColor.G == newColor.B)
                        {
                            newColor.B = 0;
                        }
                        newColor.G = 0;
                        newColor.B = (byte)(newColor.B * ((float)255 / (float)newColor.R));
                        newColor.R = 255;
                    }
                    else
                    {
                        if (newColor.G == newColor.R)
                        {
                            newColor.R = 0;
                        }
                        newColor.G = 0;
                        newColor.R = (byte)(newColor.R * ((float)255 / (float)newColor.B));
                        newColor.B = 255;
                    }
                }
                else if (newColor.R <= newColor.G && newColor.R <= newColor.B)
                {
                    if (newColor.G > newColor.B)
                    {
                        if (newColor.R == newColor.B)
                        {
                            newColor.B = 0;
                        }
                        newColor.R = 0;
                        newColor.B = (byte)(newColor.B * ((float)255 / (float)newColor.G));
                        newColor.G = 255;
                    }
                    else
                    {
                        if (newColor.R == newColor.G)
                        {
                            newColor.G = 0;
                        }
                        newColor.R = 0;
                        newColor.G = (byte)(newColor.G * ((float)255 / (float)newColor.B));
                        newColor.B = 255;
                    }
                }

                // Exact match after normalisation; the scan from the start sends pure red to
                // position 1.
                for (int i = 0; i < ms_oBlendColors.Count; i++)
                {
                    if (newColor == ms_oBlendColors[i])
                    {
                        Value = i;
                        return;
                    }
                }

                // Same bracketing search as TryToMatchColor, except that the position found is
                // written straight into Value.
                for (int i = 0; i < ms_oBlendColors.Count - 1; i++)
                {
                    Color col1 = ms_oBlendColors[i];
                    Color col2 = ms_oBlendColors[i + 1];
                    bool rMatch = false;
                    bool gMatch = false;
                    bool bMatch = false;
                    if ((col1.R >= newColor.R && newColor.R >= col2.R)
                        || (col1.R <= newColor.R && newColor.R <= col2.R))
                    {
                        rMatch = true;
                    }
                    if ((col1.G >= newColor.G && newColor.G >= col2.G)
                        || (col1.G <= newColor.G && newColor.G <= col2.G))
                    {
                        gMatch = true;
                    }
                    if ((col1.B >= newColor.B && newColor.B >= col2.B)
                        || (col1.B <= newColor.B && newColor.B <= col2.B))
                    {
                        bMatch = true;
                    }

                    if (rMatch && gMatch && bMatch)
                    {
                        // The first channel that is neither 0 nor 255 decides the fraction within
                        // the segment. The fraction is reversed (1 - temp) when that channel falls
                        // from col1 to col2.
                        if (newColor.R != 255 && newColor.R != 0)
                        {
                            if (col1.R < col2.R)
                            {
                                float temp = (float)(newColor.R - col1.R) / (float)(col2.R - col1.R);
                                Value = i + temp;
                                return;
                            }
                            else if (col1.R > col2.R)
                            {
                                float temp = (float)(newColor.R - col2.R) / (float)(col1.R - col2.R);
                                Value = i + (1.0f - temp);
                                return;
                            }
                            else
                            {
                                Value = i;
                                return;
                            }
                        }
                        else if (newColor.G != 255 && newColor.G != 0)
                        {
                            if (col1.G < col2.G)
                            {
                                float temp = (float)(newColor.G - col1.G) / (float)(col2.G - col1.G);
                                Value = i + temp;
                                return;
                            }
                            else if (col1.G > col2.G)
                            {
                                float temp = (float)(newColor.G - col2.G) / (float)(col1.G - col2.G);
                                Value = i + (1.0f - temp);
                                return;
                            }
                            else
                            {
                                Value = i;
                                return;
                            }
                        }
                        else if (newColor.B != 255 && newColor.B != 0)
                        {
                            if (col1.B < col2.B)
                            {
                                float temp = (float)(newColor.B - col1.B) / (float)(col2.B - col1.B);
                                Value = i + temp;
                                return;
                            }
                            else if (col1.B > col2.B)
                            {
                                float temp = (float)(newColor.B - col2.B) / (float)(col1.B - col2.B);
                                Value = i + (1.0f - temp);
                                return;
                            }
                            else
                            {
                                Value = i;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private ColorSelectorOrientation m_eOrientation;

        /// <summary>
        /// Each constructor overload sets Maximum from the current stop count right after the base
        /// control is built.
        /// </summary>
        public ColorSelector(Rectangle bounds)
            : base(bounds)
        {
            this.mMaximum = ms_oBlendColors.Count - 1;
        }

        public ColorSelector(int x, int y, int width, int height)
            : base(x, y, width, height)
        {
            this.mMaximum = ms_oBlendColors.Count - 1;
        }

        public ColorSelector(Rectangle bounds, Frame parentFrame)
            : base(bounds, parentFrame)
        {
            this.mMaximum = ms_oBlendColors.Count - 1;
        }

        public ColorSelector(int x, int y, int width, int height, Frame parentFrame)
            : base(x, y, width, height, parentFrame)
        {
            this.mMaximum = ms_oBlendColors.Count - 1;
        }

        /// <summary>
        /// The control is made focusable because ProcessMouse only moves Value while the control
        /// holds focus.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.IsFocusable = true;
        }

        /// <summary>
        /// Rebuilds the cached colour from Value every frame. This is what makes a write to
        /// SelectedColor visible through its getter.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            m_oSelectedColor = GetColorFromFloat(Value);

            // A Tag holding a ColorWrapper receives the current colour on every update, so outside
            // code can follow the selection through it.
            if (this.Tag != null && this.Tag is ColorWrapper)
            {
                (this.Tag as ColorWrapper).Value = SelectedColor;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// A left-button press or drag on the focused control sets Value from the pointer's x
        /// position. Positions left of the bounds give Minimum and positions right of them give
        /// Maximum, so dragging outside the control pins it at an end.
        /// </summary>
        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            if (mouseEvent == Sensor.MouseEvent.MouseDragged || mouseEvent == Sensor.MouseEvent.MousePressed)
            {
                if (mouseButton == MouseButtons.LeftMouseButton && this.IsFocused)
                {
                    if (SensorXNAMouse.MouseXPosition < this.FinalBounds.Left)
                    {
                        this.Value = this.Minimum;
                    }
                    else if (SensorXNAMouse.MouseXPosition > this.FinalBounds.Right)
                    {
                        this.Value = this.Maximum;
                    }
                    else
                    {
                        // The mapping uses the full FinalBounds, not the inset bar. Example: with
                        // a width of 200 and the pointer 50 px past Left, percent is 0.25 and
                        // Value is 0 + 8 * 0.25 = 2, which is fuchsia.
                        float percent = (float)(SensorXNAMouse.MouseXPosition - this.FinalBounds.Left) / (float)this.FinalBounds.Width;
                        this.Value = this.Minimum + (((this.Maximum - this.Minimum) * percent));
                    }
                }
            }

            // The event is passed to the base control whether or not Value changed.
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        /// <summary>
        /// Applies at most one input per frame and returns true once something has moved Value. The
        /// step is scaled by the frame's elapsed seconds, so the rate does not depend on frame
        /// rate.
        /// </summary>
        public override bool UpdateInput()
        {
            switch (m_eOrientation)
            {
                case ColorSelectorOrientation.Horizontal:
                    // Tries pads 0 to 3. With a controlling index set, every pass reads that pad
                    // and the loop exits after the first pass.
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex index = (PlayerIndex)i;
                        if (ms_eControllingIndex != null)
                        {
                            index = ms_eControllingIndex.Value;
                        }

                        // A deadzone of 0.5: smaller deflections are ignored. Past the deadzone
                        // the full stick value is applied, so the slowest movement is half of
                        // ChangeSpeed.
                        if (SensorXNAGamePad.GetCurrentGamePadState(index).ThumbSticks.Left.X > 0.5f
                            || SensorXNAGamePad.GetCurrentGamePadState(index).ThumbSticks.Left.X < -0.5f)
                        {
                            // Example: X = 1, 1/60 s elapsed and ChangeSpeed 1 move Value by about
                            // 0.0167 per frame.
                            this.Value += SensorXNAGamePad.GetCurrentGamePadState(index).ThumbSticks.Left.X * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * ChangeSpeed;
                            return true;
                        }

                        // The keyboard is checked inside the pad loop. With no controlling index,
                        // it is read right after pad one's stick and before the other pads are
                        // tried.
                        if (SensorXNAKeyboard.IsKeyDown(Keys.Left))
                        {
                            this.Value -= ((float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * ChangeSpeed);
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Right))
                        {
                            this.Value += ((float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * ChangeSpeed);
                            return true;
                        }

                        if (ms_eControllingIndex != null)
                        {
                            break;
                        }
                    }
                    break;
                case ColorSelectorOrientation.Vertical:
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex index = (PlayerIndex)i;
                        if (ms_eControllingIndex != null)
                        {
                            index = ms_eControllingIndex.Value;
                        }

                        if (SensorXNAGamePad.GetCurrentGamePadState(index).ThumbSticks.Left.Y > 0.5f
                            || SensorXNAGamePad.GetCurrentGamePadState(index).ThumbSticks.Left.Y < -0.5f)
                        {
                            // Stick Y is negated so that pushing up lowers Value, the same
                            // direction as the Up key.
                            this.Value += SensorXNAGamePad.GetCurrentGamePadState(index).ThumbSticks.Left.Y * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * ChangeSpeed * -1.0f;
                            return true;
                        }

                        if (SensorXNAKeyboard.IsKeyDown(Keys.Up))
                        {
                            this.Value -= ((float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * ChangeSpeed);
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Down))
                        {
                            this.Value += ((float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * ChangeSpeed);
                            return true;
                        }

                        if (ms_eControllingIndex != null)
                        {
                            break;
                        }
                    }
                    break;
            }

            // Reached when no stick or key moved Value this frame.
            return false;
        }

        /// <summary>
        /// Draws the frame, then the gradient through the shared effect, and for horizontal bars a
        /// position marker. Each layer uses its own Begin/End batch, so the effect applies only to
        /// the bar.
        /// </summary>
        public override void DrawDeferred()
        {
            if (ms_oColorBarEffect != null && this.IsVisible)
            {
                // Frame rectangle: the bar rectangle grown by ms_nWhiteBorderWidth on each side.
                // With the defaults it is inset 4 px from the bounds and is 8 px narrower and
                // shorter than them. It is drawn first, so the bar covers it and leaves a 4 px
                // rim.
                Rectangle whiteRect = new Rectangle(this.FinalBounds.X + ms_nControlBoundsBuffer - ms_nWhiteBorderWidth, this.FinalBounds.Y + ms_nControlBoundsBuffer - ms_nWhiteBorderWidth, this.FinalBounds.Width - ms_nControlBoundsBuffer * 2 + ms_nWhiteBorderWidth * 2, this.FinalBounds.Height - ms_nControlBoundsBuffer * 2 + ms_nWhiteBorderWidth * 2);
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                GameCore.mSpriteBatch.Draw(DefaultTexture, whiteRect, this.ApplyOpacityToColor(this.BackColor));
                GameCore.mSpriteBatch.End();

                switch (m_eOrientation)
                {
                    case ColorSelectorOrientation.Horizontal:
                        // The technique is chosen per orientation, so the same effect can shade
                        // both horizontal and vertical bars.
                        ms_oColorBarEffect.CurrentTechnique = ms_oColorBarEffect.Techniques[0];
                        break;
                    case ColorSelectorOrientation.Vertical:
                        ms_oColorBarEffect.CurrentTechnique = ms_oColorBarEffect.Techniques[1];
                        break;
                }

                if (ms_oColorBarAlphaParam != null)
                {
                    ms_oColorBarAlphaParam.SetValue(this.Opacity);
                }

                // The default texture is tinted white so that the effect alone determines the
                // bar's colours.
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, ms_oColorBarEffect);
                Rectangle rect = new Rectangle(this.FinalBounds.X + ms_nControlBoundsBuffer, this.FinalBounds.Y + ms_nControlBoundsBuffer, this.FinalBounds.Width - ms_nControlBoundsBuffer * 2, this.FinalBounds.Height - ms_nControlBoundsBuffer * 2);
                GameCore.mSpriteBatch.Draw(LorlaRix.GUI.Control.DefaultTexture, rect, Color.White);
                GameCore.mSpriteBatch.End();

                if (m_eOrientation == ColorSelectorOrientation.Horizontal)
                {
                    // The marker x position follows Value's fraction of Maximum across the inset
                    // bar. Example: Value 4 on a bar 184 px wide puts it 92 px from rect.X.
                    int centerX = rect.X + (int)((this.Value / this.Maximum) * rect.Width);
                    // With the defaults, the outer diamond is 8 + 16 = 24 px and the inner one 16
                    // px. The inner diamond in SelectedColor sits on top of the outer one in
                    // BackColor, which leaves an outline.
                    int triangleWidth = ms_nWhiteBorderWidth * 2 + ms_nControlBoundsBuffer * 2;
                    int triangleWidthInnerColor = ms_nControlBoundsBuffer * 2;
                    Rectangle innerRect = new Rectangle(centerX, rect.Top - ms_nWhiteBorderWidth/2, triangleWidth, triangleWidth);
                    Rectangle innerRectInnerColor = new Rectangle(centerX, rect.Top - ms_nWhiteBorderWidth / 2, triangleWidthInnerColor, triangleWidthInnerColor);
                    GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    // A thin vertical line, centred on centerX, spanning the frame's full height.
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(centerX - ms_nWhiteBorderWidth / 2, whiteRect.Top, ms_nWhiteBorderWidth, whiteRect.Height), ApplyOpacityToColor(BackColor));
                    // A square rotated 45° about its texture centre, which the destination
                    // position maps to. Each diamond is therefore centred on (centerX, rect.Top -
                    // 2).
                    GameCore.mSpriteBatch.Draw(DefaultTexture, innerRect, null, ApplyOpacityToColor(BackColor), (float)(Math.PI / 4), new Vector2((float)LorlaRix.GUI.Control.DefaultTexture.Width / 2.0f, (float)LorlaRix.GUI.Control.DefaultTexture.Height / 2.0f), SpriteEffects.None, 0.0f);
                    GameCore.mSpriteBatch.Draw(DefaultTexture, innerRectInnerColor, null, ApplyOpacityToColor(SelectedColor), (float)(Math.PI / 4), new Vector2((float)LorlaRix.GUI.Control.DefaultTexture.Width / 2.0f, (float)LorlaRix.GUI.Control.DefaultTexture.Height / 2.0f), SpriteEffects.None, 0.0f);
                    // The second pair is moved down by rect.Height + 4, which centres it on
                    // rect.Bottom + 2. This mirrors the top pair, which sits 2 px above the bar.
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(innerRect.X, innerRect.Y + rect.Height + ms_nWhiteBorderWidth, innerRect.Width, innerRect.Height), null, ApplyOpacityToColor(BackColor), (float)(Math.PI / 4), new Vector2((float)LorlaRix.GUI.Control.DefaultTexture.Width / 2.0f, (float)LorlaRix.GUI.Control.DefaultTexture.Height / 2.0f), SpriteEffects.None, 0.0f);
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(innerRectInnerColor.X, innerRectInnerColor.Y + rect.Height + ms_nWhiteBorderWidth, innerRectInnerColor.Width, innerRectInnerColor.Height), null, ApplyOpacityToColor(SelectedColor), (float)(Math.PI / 4), new Vector2((float)LorlaRix.GUI.Control.DefaultTexture.Width / 2.0f, (float)LorlaRix.GUI.Control.DefaultTexture.Height / 2.0f), SpriteEffects.None, 0.0f);
                    GameCore.mSpriteBatch.End();
                }
            }
        }

    }
}
