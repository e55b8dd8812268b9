/*
 * Lets the XNA content manager load SpriteSheet assets by passing the content reader straight to
 * SpriteSheet's constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.Graphics
{
    public class SpriteSheetReader : Microsoft.Xna.Framework.Content.ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(Microsoft.Xna.Framework.Content.ContentReader input, SpriteSheet existingInstance)
        {
            return new SpriteSheet(input);
        }
    }

}
