// Stand-in for the Xbox 360 media library and player: the songs MediaPlayer was told to play and which of them is active.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaQueue
    {
        private readonly List<Song> m_oSongs = new List<Song>();
        private int m_nActiveSongIndex = -1;

        internal MediaQueue()
        {
        }

        /// <summary>The song playing, paused or last played; null before the first Play.</summary>
        public Song ActiveSong
        {
            get
            {
                Song oSong = null;
                lock (m_oSongs)
                {
                    if (m_nActiveSongIndex >= 0 && m_nActiveSongIndex < m_oSongs.Count)
                    {
                        oSong = m_oSongs[m_nActiveSongIndex];
                    }
                }
                return oSong;
            }
        }

        /// <summary>
        /// Internal in this stub; XNA's MediaQueue exposes Count publicly.
        /// </summary>
        internal int Count
        {
            get
            {
                lock (m_oSongs)
                {
                    return m_oSongs.Count;
                }
            }
        }

        internal bool IsLastSong
        {
            get
            {
                lock (m_oSongs)
                {
                    return m_nActiveSongIndex >= m_oSongs.Count - 1;
                }
            }
        }

        internal void SetSong(Song oSong)
        {
            lock (m_oSongs)
            {
                m_oSongs.Clear();
                m_oSongs.Add(oSong);
                m_nActiveSongIndex = 0;
            }
        }

        /// <summary>Moves by nStep songs, wrapping around the ends.</summary>
        internal void Move(int nStep)
        {
            lock (m_oSongs)
            {
                if (m_oSongs.Count > 0)
                {
                    m_nActiveSongIndex = ((m_nActiveSongIndex + nStep) % m_oSongs.Count + m_oSongs.Count) % m_oSongs.Count;
                }
            }
        }
    }
}
