// Stand-in for the Xbox 360 media library and player: reads a Song XNB of the game's content (Music\Ballistic, Music\Endurance) into a Song of this stand-in.
// XNB: reader "Microsoft.Xna.Framework.Media.SongReader, Gravity" + "Microsoft.Xna.Framework.Content.Int32Reader"; object = string (.ogg path, relative to the .xnb's folder, '/' or '\'), ReadObject<int> duration in ms.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class SongReader : Microsoft.Xna.Framework.Content.ContentTypeReader<Song>
    {
        protected override Song Read(Microsoft.Xna.Framework.Content.ContentReader oInput, Song oExistingInstance)
        {
            string szFile = oInput.ReadString().Replace('\\', '/');
            int nDurationMs = oInput.ReadObject<int>();

            // the .xnb lies at <program folder>/<content root>/<asset name>.xnb
            string szAsset = oInput.AssetName.Replace('\\', '/');
            string szXnbFolder = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, oInput.ContentManager.RootDirectory, szAsset));
            string szPath = Path.GetFullPath(Path.Combine(szXnbFolder, szFile));

            return new Song(szPath, Path.GetFileNameWithoutExtension(szPath), TimeSpan.FromMilliseconds(nDurationMs), Int32.MaxValue);
        }
    }
}
