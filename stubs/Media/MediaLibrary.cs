// Stand-in for the Xbox 360 media library and player: the library is every .ogg file under the source's music folder
// (tags read by NVorbis; a missing tag stays "") plus every .m3u/.m3u8 playlist there. It is read once, in the constructor.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Unlike the XNA class, which implements IDisposable and also has Dispose, IsDisposed, a
    /// MediaSource property and picture members, this stub offers only the song, album, artist,
    /// genre and playlist collections and has nothing to dispose.
    /// </summary>
    public sealed class MediaLibrary
    {
        private readonly List<Song> m_oSongList = new List<Song>();
        private readonly List<Album> m_oAlbumList = new List<Album>();
        private readonly List<Artist> m_oArtistList = new List<Artist>();
        private readonly List<Genre> m_oGenreList = new List<Genre>();
        private readonly List<Playlist> m_oPlaylistList = new List<Playlist>();
        private readonly SongCollection m_oSongs;
        private readonly AlbumCollection m_oAlbums;
        private readonly ArtistCollection m_oArtists;
        private readonly GenreCollection m_oGenres;
        private readonly PlaylistCollection m_oPlaylists;

        public MediaLibrary()
            : this(MediaSource.GetAvailableMediaSources()[0])
        {
        }

        public MediaLibrary(MediaSource oSource)
        {
            if (oSource == null)
            {
                throw new ArgumentNullException("mediaSource");
            }

            m_oSongs = new SongCollection(m_oSongList);
            m_oAlbums = new AlbumCollection(m_oAlbumList);
            m_oArtists = new ArtistCollection(m_oArtistList);
            m_oGenres = new GenreCollection(m_oGenreList);
            m_oPlaylists = new PlaylistCollection(m_oPlaylistList);

            if (Directory.Exists(oSource.Folder))
            {
                ReadSongs(oSource.Folder);
                ReadPlaylists(oSource.Folder);
            }
        }

        public SongCollection Songs
        {
            get { return m_oSongs; }
        }

        public AlbumCollection Albums
        {
            get { return m_oAlbums; }
        }

        public ArtistCollection Artists
        {
            get { return m_oArtists; }
        }

        public GenreCollection Genres
        {
            get { return m_oGenres; }
        }

        public PlaylistCollection Playlists
        {
            get { return m_oPlaylists; }
        }

        private void ReadSongs(string szFolder)
        {
            Dictionary<string, Artist> oArtists = new Dictionary<string, Artist>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, Album> oAlbums = new Dictionary<string, Album>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, Genre> oGenres = new Dictionary<string, Genre>(StringComparer.OrdinalIgnoreCase);

            foreach (string szFile in FindFiles(szFolder, "*.ogg"))
            {
                string szTitle;
                string szArtist;
                string szAlbum;
                string szGenre;
                string szTrack;
                TimeSpan oDuration;
                try
                {
                    using (NVorbis.VorbisReader oReader = new NVorbis.VorbisReader(szFile))
                    {
                        szTitle = oReader.Tags.Title;
                        szArtist = oReader.Tags.Artist;
                        szAlbum = oReader.Tags.Album;
                        szGenre = oReader.Tags.Genres.Count > 0 ? oReader.Tags.Genres[0] : "";
                        szTrack = oReader.Tags.TrackNumber;
                        oDuration = oReader.TotalTime;
                    }
                }
                catch (Exception)
                {
                    continue; // not a readable Ogg Vorbis file
                }

                Song oSong = new Song(szFile, Clean(szTitle), oDuration, ParseTrackNumber(Clean(szTrack)));

                Artist oArtist;
                if (!oArtists.TryGetValue(Clean(szArtist), out oArtist))
                {
                    oArtist = new Artist(Clean(szArtist));
                    oArtists.Add(oArtist.Name, oArtist);
                    m_oArtistList.Add(oArtist);
                }

                Album oAlbum;
                string szAlbumKey = oArtist.Name + "\n" + Clean(szAlbum);
                if (!oAlbums.TryGetValue(szAlbumKey, out oAlbum))
                {
                    oAlbum = new Album(Clean(szAlbum), oArtist);
                    oAlbums.Add(szAlbumKey, oAlbum);
                    m_oAlbumList.Add(oAlbum);
                    oArtist.AlbumList.Add(oAlbum);
                }

                Genre oGenre;
                if (!oGenres.TryGetValue(Clean(szGenre), out oGenre))
                {
                    oGenre = new Genre(Clean(szGenre));
                    oGenres.Add(oGenre.Name, oGenre);
                    m_oGenreList.Add(oGenre);
                }

                oSong.SetGroups(oArtist, oAlbum, oGenre);
                m_oSongList.Add(oSong);
                oArtist.SongList.Add(oSong);
                oAlbum.SongList.Add(oSong);
                oGenre.SongList.Add(oSong);
            }

            m_oSongList.Sort(CompareSongs);
            m_oArtistList.Sort(CompareArtists);
            m_oAlbumList.Sort(CompareAlbums);
            m_oGenreList.Sort(CompareGenres);
            for (int i = 0; i < m_oArtistList.Count; i++)
            {
                m_oArtistList[i].SongList.Sort(CompareSongs);
                m_oArtistList[i].AlbumList.Sort(CompareAlbums);
            }
            for (int i = 0; i < m_oAlbumList.Count; i++)
            {
                m_oAlbumList[i].SongList.Sort(CompareTracks);
            }
            for (int i = 0; i < m_oGenreList.Count; i++)
            {
                m_oGenreList[i].SongList.Sort(CompareSongs);
            }
        }

        /// <summary>Each line of an .m3u/.m3u8 that is not empty or a #comment is a path (absolute, or relative to the
        /// playlist's folder) or a file:// address; lines naming no song of this library are skipped.</summary>
        private void ReadPlaylists(string szFolder)
        {
            Dictionary<string, Song> oSongsByPath = new Dictionary<string, Song>();
            for (int i = 0; i < m_oSongList.Count; i++)
            {
                oSongsByPath[Path.GetFullPath(m_oSongList[i].FilePath)] = m_oSongList[i];
            }

            List<string> oFiles = FindFiles(szFolder, "*.m3u");
            oFiles.AddRange(FindFiles(szFolder, "*.m3u8"));
            foreach (string szFile in oFiles)
            {
                List<Song> oSongs = new List<Song>();
                try
                {
                    foreach (string szRawLine in File.ReadAllLines(szFile))
                    {
                        string szLine = szRawLine.Trim();
                        if (szLine.Length == 0 || szLine.StartsWith("#"))
                        {
                            continue;
                        }
                        if (szLine.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                        {
                            szLine = new Uri(szLine).LocalPath;
                        }
                        szLine = szLine.Replace('\\', '/');

                        Song oSong;
                        string szPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(szFile), szLine));
                        if (oSongsByPath.TryGetValue(szPath, out oSong))
                        {
                            oSongs.Add(oSong);
                        }
                    }
                }
                catch (Exception)
                {
                    continue; // unreadable playlist
                }
                m_oPlaylistList.Add(new Playlist(Path.GetFileNameWithoutExtension(szFile), oSongs));
            }
            m_oPlaylistList.Sort(ComparePlaylists);
        }

        private static List<string> FindFiles(string szFolder, string szPattern)
        {
            EnumerationOptions oOptions = new EnumerationOptions();
            oOptions.RecurseSubdirectories = true;
            oOptions.IgnoreInaccessible = true;
            oOptions.MatchCasing = MatchCasing.CaseInsensitive;
            List<string> oFiles = new List<string>(Directory.EnumerateFiles(szFolder, szPattern, oOptions));
            oFiles.Sort(StringComparer.Ordinal);
            return oFiles;
        }

        private static int CompareSongs(Song oA, Song oB)
        {
            int nOrder = String.Compare(oA.Name, oB.Name, StringComparison.OrdinalIgnoreCase);
            return nOrder != 0 ? nOrder : String.CompareOrdinal(oA.FilePath, oB.FilePath);
        }

        private static int CompareTracks(Song oA, Song oB)
        {
            int nOrder = oA.TrackNumber.CompareTo(oB.TrackNumber);
            return nOrder != 0 ? nOrder : CompareSongs(oA, oB);
        }

        private static int CompareArtists(Artist oA, Artist oB)
        {
            return String.Compare(oA.Name, oB.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static int CompareAlbums(Album oA, Album oB)
        {
            int nOrder = String.Compare(oA.Name, oB.Name, StringComparison.OrdinalIgnoreCase);
            return nOrder != 0 ? nOrder : CompareArtists(oA.Artist, oB.Artist);
        }

        private static int CompareGenres(Genre oA, Genre oB)
        {
            return String.Compare(oA.Name, oB.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static int ComparePlaylists(Playlist oA, Playlist oB)
        {
            return String.Compare(oA.Name, oB.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static string Clean(string szTag)
        {
            return szTag == null ? "" : szTag.Trim();
        }

        /// <summary>"3" or "3/12" gives 3; no number sorts last.</summary>
        private static int ParseTrackNumber(string szTrack)
        {
            int nTrack = 0;
            int nDigits = 0;
            while (szTrack != null && nDigits < szTrack.Length && nDigits < 6 && Char.IsDigit(szTrack[nDigits]))
            {
                nTrack = nTrack * 10 + (szTrack[nDigits] - '0');
                nDigits++;
            }
            return nDigits > 0 ? nTrack : Int32.MaxValue;
        }
    }
}
