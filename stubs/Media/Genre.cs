// Stand-in for the Xbox 360 media library and player: a genre of the music folder (first genre tag; "" groups the untagged songs).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Genre
    {
        private readonly string m_szName;
        private readonly List<Song> m_oSongList = new List<Song>();
        private readonly SongCollection m_oSongs;

        internal Genre(string szName)
        {
            m_szName = szName;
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

        internal List<Song> SongList
        {
            get { return m_oSongList; }
        }
    }
}
