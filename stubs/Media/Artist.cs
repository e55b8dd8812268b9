// Stand-in for the Xbox 360 media library and player: an artist of the music folder (the artist tag; "" groups the untagged songs).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Artist
    {
        private readonly string m_szName;
        private readonly List<Song> m_oSongList = new List<Song>();
        private readonly List<Album> m_oAlbumList = new List<Album>();
        private readonly SongCollection m_oSongs;
        private readonly AlbumCollection m_oAlbums;

        internal Artist(string szName)
        {
            m_szName = szName;
            m_oSongs = new SongCollection(m_oSongList);
            m_oAlbums = new AlbumCollection(m_oAlbumList);
        }

        public string Name
        {
            get { return m_szName; }
        }

        public SongCollection Songs
        {
            get { return m_oSongs; }
        }

        public AlbumCollection Albums
        {
            get { return m_oAlbums; }
        }

        internal List<Song> SongList
        {
            get { return m_oSongList; }
        }

        internal List<Album> AlbumList
        {
            get { return m_oAlbumList; }
        }
    }
}
