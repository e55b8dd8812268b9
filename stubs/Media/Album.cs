// Stand-in for the Xbox 360 media library and player: an album of the music folder (album tag + artist tag; songs in track order).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Album
    {
        private readonly string m_szName;
        private readonly Artist m_oArtist;
        private readonly List<Song> m_oSongList = new List<Song>();
        private readonly SongCollection m_oSongs;

        internal Album(string szName, Artist oArtist)
        {
            m_szName = szName;
            m_oArtist = oArtist;
            m_oSongs = new SongCollection(m_oSongList);
        }

        public string Name
        {
            get { return m_szName; }
        }

        public Artist Artist
        {
            get { return m_oArtist; }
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
