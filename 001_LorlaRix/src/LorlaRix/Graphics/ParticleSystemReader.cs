/*
 * Lets the XNA content manager load a ParticleSystem asset by deserializing XML from the reader's
 * underlying stream; a failed load yields null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.Graphics
{
    public class ParticleSystemReader : Microsoft.Xna.Framework.Content.ContentTypeReader<ParticleSystem>
    {
        protected override ParticleSystem Read(Microsoft.Xna.Framework.Content.ContentReader input, ParticleSystem existingInstance)
        {
            return ParticleSystem.LoadFromStream(input.BaseStream);
        }
    }

}
