/*
 * Builds the text of one rolling menu entry from the first non-null source in a fixed order and
 * caches it in m_aszEntries. Names are trimmed and, when empty, replaced by an unknown-item
 * string. They are then cut to m_nMaxEntryLength characters plus an ellipsis.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;


namespace Gravity
{
    public partial class RollingMenu
    {
        /// <summary>
        /// Returns the entry text at nIndex; entries of a source collection are built
        /// on first use and stored in m_aszEntries (delayed loading).
        /// </summary>
        public string GetStringAtIndex(int nIndex)
        {
            if (m_aszEntries == null ||
                nIndex < 0 ||
                nIndex >= m_aszEntries.Length)
            {
                // Out-of-range indexes and a missing entry array give an empty entry instead of an
                // exception.
                return "";
            }

            // An empty string counts as not yet built, so names that stay empty, such as sessions
            // or visualizers that have no unknown text, are rebuilt on every call.
            if (m_aszEntries[nIndex] != null &&
                m_aszEntries[nIndex] != "")
            {
                return m_aszEntries[nIndex];
            }

            string szName = null;
            string szUnknown = "";

            if (m_oSongCollection != null)
            {
                szName = m_oSongCollection[nIndex].Name;
                szUnknown = Strings.MediaUnknownSong;
            }
            else if (m_oAlbumCollection != null)
            {
                szName = m_oAlbumCollection[nIndex].Name;
                szUnknown = Strings.MediaUnknownAlbum;
            }
            else if (m_oArtistCollection != null)
            {
                szName = m_oArtistCollection[nIndex].Name;
                szUnknown = Strings.MediaUnknownArtist;
            }
            else if (m_oGenreCollection != null)
            {
                szName = m_oGenreCollection[nIndex].Name;
                szUnknown = Strings.MediaUnknownGenre;
            }
            else if (m_oPlaylistCollection != null)
            {
                szName = m_oPlaylistCollection[nIndex].Name;
                szUnknown = Strings.MediaUnknownPlaylist;
            }
            else if (m_oArtist != null)
            {
                // Entry 0 of an artist is the all-songs item, so album i sits at entry i + 1.
                szName = (nIndex == 0 ? Strings.MediaAllSongs : m_oArtist.Albums[nIndex - 1].Name);
                szUnknown = Strings.MediaUnknownAlbum;
            }
            else if (m_oNetworkSessionCollection != null)
            {
                szName = m_oNetworkSessionCollection[nIndex].HostGamertag;
            }
            else if (m_oVisList != null)
            {
                szName = m_oVisList[nIndex].Name;
            }
            else
            {
                return "";
            }

            szName = (szName == null ? "" : szName.Trim());
            if (szName == "")
            {
                szName = szUnknown;
            }

            // For example, with a maximum of 10, "Greatest Hits Live" becomes "Greatest H...".
            if (szName.Length > m_nMaxEntryLength)
            {
                szName = szName.Substring(0, m_nMaxEntryLength) + "...";
            }

            m_aszEntries[nIndex] = szName;
            return szName;
        }
    }
}
