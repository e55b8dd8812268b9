// Stand-in for the Xbox 360 media library and player: a song is one Ogg Vorbis file; MediaPlayer decodes it with NVorbis.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        private readonly string m_szFilePath;
        private readonly string m_szName;
        private readonly TimeSpan m_oDuration;
        private readonly int m_nTrackNumber;
        private Artist m_oArtist;
        private Album m_oAlbum;
        private Genre m_oGenre;

        internal Song(string szFilePath, string szName, TimeSpan oDuration, int nTrackNumber)
        {
            m_szFilePath = szFilePath;
            m_szName = szName;
            m_oDuration = oDuration;
            m_nTrackNumber = nTrackNumber;
        }

        /// <summary>The title tag ("" when the file has none).</summary>
        public string Name
        {
            get { return m_szName; }
        }

        /// <summary>Null for a song of the game's content.</summary>
        public Artist Artist
        {
            get { return m_oArtist; }
        }

        /// <summary>Null for a song of the game's content.</summary>
        public Album Album
        {
            get { return m_oAlbum; }
        }

        /// <summary>Null for a song of the game's content.</summary>
        public Genre Genre
        {
            get { return m_oGenre; }
        }

        public TimeSpan Duration
        {
            get { return m_oDuration; }
        }

        internal string FilePath
        {
            get { return m_szFilePath; }
        }

        internal int TrackNumber
        {
            get { return m_nTrackNumber; }
        }

        internal void SetGroups(Artist oArtist, Album oAlbum, Genre oGenre)
        {
            m_oArtist = oArtist;
            m_oAlbum = oAlbum;
            m_oGenre = oGenre;
        }
    }
}
