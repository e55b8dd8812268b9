// Stand-in for the Xbox 360 media library and player: the read-only lists of songs, albums, artists, genres and playlists
// that MediaLibrary, Artist, Album, Genre and Playlist hand out (Count and an indexer).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class SongCollection
    {
        private readonly List<Song> m_oItems;

        internal SongCollection(List<Song> oItems)
        {
            m_oItems = oItems;
        }

        public int Count
        {
            get { return m_oItems.Count; }
        }

        public Song this[int nIndex]
        {
            get { return m_oItems[nIndex]; }
        }
    }

    public sealed class AlbumCollection
    {
        private readonly List<Album> m_oItems;

        internal AlbumCollection(List<Album> oItems)
        {
            m_oItems = oItems;
        }

        public int Count
        {
            get { return m_oItems.Count; }
        }

        public Album this[int nIndex]
        {
            get { return m_oItems[nIndex]; }
        }
    }

    public sealed class ArtistCollection
    {
        private readonly List<Artist> m_oItems;

        internal ArtistCollection(List<Artist> oItems)
        {
            m_oItems = oItems;
        }

        public int Count
        {
            get { return m_oItems.Count; }
        }

        public Artist this[int nIndex]
        {
            get { return m_oItems[nIndex]; }
        }
    }

    public sealed class GenreCollection
    {
        private readonly List<Genre> m_oItems;

        internal GenreCollection(List<Genre> oItems)
        {
            m_oItems = oItems;
        }

        public int Count
        {
            get { return m_oItems.Count; }
        }

        public Genre this[int nIndex]
        {
            get { return m_oItems[nIndex]; }
        }
    }

    public sealed class PlaylistCollection
    {
        private readonly List<Playlist> m_oItems;

        internal PlaylistCollection(List<Playlist> oItems)
        {
            m_oItems = oItems;
        }

        public int Count
        {
            get { return m_oItems.Count; }
        }

        public Playlist this[int nIndex]
        {
            get { return m_oItems[nIndex]; }
        }
    }
}
