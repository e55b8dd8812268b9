// Stand-in for the Xbox 360 media library and player: a playlist is an .m3u/.m3u8 file in the music folder (name = file name);
// it holds the library's songs it lists, in its order.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Playlist
    {
        private readonly string m_szName;
        private readonly List<Song> m_oSongList;
        private readonly SongCollection m_oSongs;

        internal Playlist(string szName, List<Song> oSongList)
        {
            m_szName = szName;
            m_oSongList = oSongList;
            m_oSongs = new SongCollection(m_oSongList);
        }

        public string Name
        {
            get { return m_szName; }
        }

        public SongCollection Songs
        {
            get { return m_oSongs; }
        }
    }
}
