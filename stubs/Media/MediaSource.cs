// Stand-in for the Xbox 360 media library and player: the one media source is the music folder of this machine
// (environment variable GRAVITY_MUSIC_DIR, else the user's Music folder, else ~/Music).
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaSource
    {
        private const string mc_szMusicFolderVariable = "GRAVITY_MUSIC_DIR";

        private readonly string m_szFolder;

        private MediaSource(string szFolder)
        {
            m_szFolder = szFolder;
        }

        public static IList<MediaSource> GetAvailableMediaSources()
        {
            List<MediaSource> oSources = new List<MediaSource>();
            oSources.Add(new MediaSource(GetMusicFolder()));
            return oSources;
        }

        /// <summary>The music folder this source reads.</summary>
        public string Name
        {
            get { return m_szFolder; }
        }

        public MediaSourceType MediaSourceType
        {
            get { return MediaSourceType.LocalDevice; }
        }

        internal string Folder
        {
            get { return m_szFolder; }
        }

        private static string GetMusicFolder()
        {
            string szFolder = Environment.GetEnvironmentVariable(mc_szMusicFolderVariable);
            if (String.IsNullOrEmpty(szFolder))
            {
                szFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }
            if (String.IsNullOrEmpty(szFolder))
            {
                szFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Music");
            }
            return szFolder;
        }
    }
}
