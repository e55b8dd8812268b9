/*
 * Draws a pulsing underline under a focused button's text in the post-deferred pass. It fills a
 * thin rectangle through a gradient effect given three colors whose alpha is zero at both ends and
 * oscillates in the middle. It relies on the base button having recorded where, and how large, its
 * text was last drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using LorlaRix.GUI;
using LorlaRix.Graphics;
using LorlaRix;

namespace Gravity
{
    public class UnderlinedButton : Button
    {
        public override DefferedMode DefferedMode { get { return DefferedMode.Post; } }

        public int UnderlineOffset { get { return m_nUnderlineOffset; } set { m_nUnderlineOffset = value; } }

        public UnderlinedButton(Rectangle bounds)
            : base(bounds)
        { }

        public UnderlinedButton(int x, int y, int width, int height)
            : base(x, y, width, height)
        { }

        public UnderlinedButton(Rectangle bounds, Frame parentFrame)
            : base(bounds, parentFrame)
        { }

        public UnderlinedButton(int x, int y, int width, int height, Frame parentFrame)
            : base(x, y, width, height, parentFrame)
        { }

        public override void DrawDeferred()
        {
            if (IsFocused)
            {
                // The sine of time in milliseconds over 100 is shifted and halved into 0..1,
                // scaled to 0..0.8, then raised by 0.2, so the middle alpha swings between 0.2 and
                // 1.0 with a period of about 628 ms.
                float fSinMult = (float)(Math.Sin(GameCore.mGameTime.TotalGameTime.TotalMilliseconds / 100.0) + 1.0) / 2.0f;
                fSinMult *= 0.8f;
                fSinMult += 0.2f;

                m_oColors[ 0 ] = ApplyOpacityToColor(new Color(new Vector4(ForeColor.ToVector3(), 0.0f))).ToVector4();
                m_oColors[ 1 ] = ApplyOpacityToColor(new Color(new Vector4(ForeColor.ToVector3(), fSinMult))).ToVector4();
                m_oColors[ 2 ] = ApplyOpacityToColor(new Color(new Vector4(ForeColor.ToVector3(), 0.0f))).ToVector4();

                // Spans the text's width and is three pixels tall, starting at the text's bottom
                // edge plus the offset; with the default offset of -1 it begins one pixel above
                // that edge.
                Rectangle oDestination = new Rectangle( (int)mTextLastDrawnPosition.X, (int)( mTextLastDrawnPosition.Y + mTextLastDrawnSize.Y + m_nUnderlineOffset ), (int)(mTextLastDrawnSize.X), 3);


                GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, Globals.mGradientQuadEffect);

                Globals.mGradientQuadEffect.CurrentTechnique = Globals.mGradientQuadEffect.Techniques[ 0 ];

                Globals.mGradientNumColorsParam.SetValue( 3 );
                Globals.mGradientColorsParam.SetValue( m_oColors );
                
                GameCore.mSpriteBatch.Draw(Control.DefaultTexture, oDestination, Color.White);

                GameCore.mSpriteBatch.End();
            }
        }

        /// <summary>
        /// Reused on every draw rather than allocated each frame.
        /// </summary>
        Vector4[] m_oColors = new Vector4[ 3 ]; 

        int m_nUnderlineOffset = -1;
    }
}
