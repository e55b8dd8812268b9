/*
 * Two concrete curves, one for Color and one for float. Each blends values with the matching XNA
 * lerp helper and offers a Clone that copies the curve behaviour and every entry into a new curve.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using LorlaRix.Sensor;
using System.Xml.Serialization;

namespace LorlaRix.Utility_Classes
{
    public class ColorCurve : ValueCurve<Color>
    {
        public override Color LerpValues(Color value1, Color value2, float fLerp)
        {
            // Color.Lerp blends each channel, alpha included.
            return Color.Lerp(value1, value2, fLerp);
        }

        /// <summary>
        /// Entries are re-added through AddEntry, so the copy gets its own lists and comes out
        /// sorted, with duplicate keys merged, even if the source lists were assigned directly.
        /// </summary>
        public ColorCurve Clone()
        {
            ColorCurve newcurve = new ColorCurve();
            newcurve.CurveBehavior = CurveBehavior;

            for (int i = 0; i < Keys.Count; i++)
            {
                newcurve.AddEntry(Keys[i], Values[i]);
            }

            return newcurve;
        }
    }

    public class FloatCurve : ValueCurve<float>
    {
        public override float LerpValues(float value1, float value2, float fLerp)
        {
            // MathHelper.Lerp returns value1 + (value2 - value1) * fLerp; for example 0 to 100 at
            // 0.25 gives 25.
            return MathHelper.Lerp(value1, value2, fLerp);
        }

        /// <summary>
        /// Copies entries the same way as ColorCurve.Clone, through AddEntry into fresh lists.
        /// </summary>
        public FloatCurve Clone()
        {
            FloatCurve newcurve = new FloatCurve();
            newcurve.CurveBehavior = CurveBehavior;

            for (int i = 0; i < Keys.Count; i++)
            {
                newcurve.AddEntry(Keys[i], Values[i]);
            }

            return newcurve;
        }
    }
}
