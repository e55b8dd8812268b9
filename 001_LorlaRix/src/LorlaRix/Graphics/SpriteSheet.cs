using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.Graphics
{
    /// <summary>
    /// Many sprites packed into one texture, read by SpriteSheetReader (the runtime class of the XNA SpriteSheet sample)
    /// </summary>
    public class SpriteSheet
    {
        private Texture2D m_oTexture;
        private List<Rectangle> m_oSpriteRectangles;

        /// <summary>
        /// The texture holding every sprite
        /// </summary>
        public Texture2D Texture
        {
            get { return m_oTexture; }
        }

        public int NumSprites
        {
            get { return m_oSpriteRectangles.Count; }
        }

        /// <summary>
        /// Reads the sheet as the sample's writer wrote it: texture, sprite rectangles, sprite names
        /// </summary>
        public SpriteSheet(ContentReader input)
        {
            // The read order must match the writer: texture, then rectangles, then the name
            // dictionary. Any other order misreads the stream.
            m_oTexture = input.ReadObject<Texture2D>();
            m_oSpriteRectangles = input.ReadObject<List<Rectangle>>();
            input.ReadObject<Dictionary<string, int>>(); // sprite name -> index: nothing looks sprites up by name
        }

        /// <summary>
        /// The area of the texture holding a sprite
        /// </summary>
        public Rectangle SourceRectangle(int nSpriteIndex)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0..NumSprites-1.
            return m_oSpriteRectangles[nSpriteIndex];
        }
    }
}
