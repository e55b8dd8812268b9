// Stand-in for the Xbox 360 media library and player: the read-only lists of songs, albums, artists, genres and playlists
// that MediaLibrary, Artist, Album, Genre and Playlist hand out (Count and an indexer).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public class MediaCollection<T>
    {
        private readonly List<T> m_oItems;

        internal MediaCollection(List<T> oItems)
        {
            m_oItems = oItems;
        }

        public int Count
        {
            get { return m_oItems.Count; }
        }

        public T this[int nIndex]
        {
            get { return m_oItems[nIndex]; }
        }
    }

    public sealed class SongCollection : MediaCollection<Song>
    {
        internal SongCollection(List<Song> oItems) : base(oItems) { }
    }

    public sealed class AlbumCollection : MediaCollection<Album>
    {
        internal AlbumCollection(List<Album> oItems) : base(oItems) { }
    }

    public sealed class ArtistCollection : MediaCollection<Artist>
    {
        internal ArtistCollection(List<Artist> oItems) : base(oItems) { }
    }

    public sealed class GenreCollection : MediaCollection<Genre>
    {
        internal GenreCollection(List<Genre> oItems) : base(oItems) { }
    }

    public sealed class PlaylistCollection : MediaCollection<Playlist>
    {
        internal PlaylistCollection(List<Playlist> oItems) : base(oItems) { }
    }
}
