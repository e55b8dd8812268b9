/*
 * Runs the music visualizer screen, which plays songs from the media library, draws the active
 * visualizer with the game on top, and hosts a stack of rolling menus for browsing and choosing
 * music. LoadMedia hands library loading to a worker thread; Update reads the shared lock flag and
 * only touches playback while no load is running. Menu handlers pick a song collection and put it
 * in ms_oCurrentPlaylist; PlayIndex, NextSong and PreviousSong index into it and record each play
 * request so Update can time out a song that never starts. The MediaPlayer's song-changed event
 * refreshes the on-screen song labels. When no library is loaded, or a demo song is playing, the
 * pair of songs in ms_oDjSelverixSong is used instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Sensor;
using LorlaRix.GUI;

using Gravity.Game_Objects;
using Gravity.Visualization;
using Gravity.Visualization.Visualizers;

namespace Gravity
{
    /// <summary>
    /// Most playback and menu state is static, so it is shared by every instance and is reached by
    /// LoadMedia and its loader thread, which have no instance.
    /// </summary>
    public class VisualizerScreen : Screen
    {
        /// <summary>
        /// Top of the chain of open menus; each opened menu keeps the one beneath it in
        /// PreviousMenu. Null means no menu is open, and in that state Y or tilde opens the root
        /// media menu.
        /// </summary>
        private static RollingMenu ms_oActiveMenu = null;

        /// <summary>
        /// Root menu; its eight entries are filled in SetupUI, and their order must match the case
        /// numbers in m_oMediaMenu_MenuItemActivated.
        /// </summary>
        private static RollingMenu ms_oMediaMenu = new RollingMenu(Strings.MediaAllMedia, Strings.MediaBrowse, Strings.DialogClose, null, RollingMenuAlignment.ScreenLeft);
        /// <summary>
        /// These library menus get their SourceCollection from SetupMediaMenuEntries once a library
        /// has loaded. Menus built with a fourth caption also raise the secondary activation event,
        /// which plays the whole chosen item.
        /// </summary>
        public static RollingMenu ms_oAllArtistsMenu = new RollingMenu(Strings.MediaAllArtists, Strings.MediaBrowse, Strings.DialogBack, Strings.MediaPlayAll, RollingMenuAlignment.ScreenLeft);
        public static RollingMenu ms_oAllAlbumsMenu = new RollingMenu(Strings.MediaAllAlbums, Strings.MediaBrowse, Strings.DialogBack, Strings.MediaPlayAll, RollingMenuAlignment.ScreenLeft);
        public static RollingMenu ms_oAllSongsMenu = new RollingMenu(Strings.MediaAllSongs, Strings.MediaPlay, Strings.DialogBack, null, RollingMenuAlignment.ScreenLeft);
        public static RollingMenu ms_oAllGenresMenu = new RollingMenu(Strings.MediaAllGenres, Strings.MediaBrowse, Strings.DialogBack, Strings.MediaPlayAll, RollingMenuAlignment.ScreenLeft);
        public static RollingMenu ms_oAllPlaylistsMenu = new RollingMenu(Strings.MediaAllPlaylists, Strings.MediaBrowse, Strings.DialogBack, Strings.MediaPlayAll, RollingMenuAlignment.ScreenLeft);
        public static RollingMenu ms_oNowPlayingMenu = new RollingMenu(Strings.MediaNowPlaying, Strings.MediaPlay, Strings.DialogBack, null, RollingMenuAlignment.ScreenLeft);
        #region Media Menu Event Handlers
        /// <summary>
        /// Maps the root menu's entry index to an action. Indices 0–4 open a library menu on top of
        /// the root menu, 5 shuffles all songs, 6 plays a demo song, and 7 opens the now-playing
        /// list at the song that is playing.
        /// </summary>
        private void m_oMediaMenu_MenuItemActivated(int nIndex, object oTag)
        {
            switch(nIndex)
            {
                case 0: // Artists
                    SetActiveMenu(ms_oAllArtistsMenu);
                    break;
                case 1: // Albums
                    SetActiveMenu(ms_oAllAlbumsMenu);
                    break;
                case 2: // Songs
                    SetActiveMenu(ms_oAllSongsMenu);
                    break;
                case 3: // Genres
                    SetActiveMenu(ms_oAllGenresMenu);
                    break;
                case 4: // Playlists
                    SetActiveMenu(ms_oAllPlaylistsMenu);
                    break;
                case 5: // Free Play
                    // The all-songs collection is only set once a library has loaded, so this type
                    // test also skips Free Play before then. With an empty library, Next(0)
                    // returns 0 and PlayIndex plays nothing because Count is 0.
                    if (ms_oAllSongsMenu.SourceCollection is SongCollection)
                    {
                        ms_oCurrentPlaylist = (ms_oAllSongsMenu.SourceCollection as SongCollection);
                        ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;
                        // Example: for a library of 200 songs, Next(200) picks a start index from
                        // 0 to 199, and PlayIndex plays that song directly.
                        PlayIndex(GameCore.mRandom.Next(ms_oCurrentPlaylist.Count));
                    }
                    break;
                case 6: // Dj Selverix Demo
                    PlayDjSelverixDemo();
                    break;
                case 7: // Now Playing
                    // Moving the cursor before opening the menu makes the now-playing list appear
                    // with the current song already selected.
                    ms_oNowPlayingMenu.CurrentIndex = m_nCurrentPlaylistIndex;
                    SetActiveMenu(ms_oNowPlayingMenu);
                    break;
            }
        }

        /// <summary>
        /// Opens one artist's contents. An artist whose albums hold nothing useful to browse goes
        /// straight to a song list; any other artist gets an album list in m_oArtistMenu.
        /// </summary>
        private void m_oAllArtistsMenu_MenuItemActivated(int nIndex, object oTag)
        {
            // oTag should be an artist
            if (oTag is Artist)
            {
                Artist oArtist = oTag as Artist;
                // Skips the album level when there are no albums or when the only album has a
                // blank name. Example: one album named "  " trims to "", so the artist's songs are
                // shown at once.
                if (oArtist.Albums.Count == 0 || (oArtist.Albums.Count == 1 && oArtist.Albums[0].Name.Trim() == ""))
                {
                    // m_oSongsMenu is one instance menu reused for every drill-down, so its old
                    // entries are cleared before it is pointed at a new source.
                    m_oSongsMenu.ClearEntries();
                    m_oSongsMenu.Title = oArtist.Name;
                    // Falls back to the localized unknown-artist caption when the name is null or
                    // empty, so the menu is never shown without a title.
                    if (m_oSongsMenu.Title == null || m_oSongsMenu.Title == "")
                    {
                        m_oSongsMenu.Title = Strings.MediaUnknownArtist;
                    }
                    m_oSongsMenu.SourceCollection = oArtist.Songs;
                    SetActiveMenu(m_oSongsMenu);
                }
                else
                {
                    m_oArtistMenu.ClearEntries();
                    m_oArtistMenu.Title = oArtist.Name;
                    if (m_oArtistMenu.Title == null || m_oArtistMenu.Title == "")
                    {
                        m_oArtistMenu.Title = Strings.MediaUnknownArtist;
                    }
                    m_oArtistMenu.SourceCollection = oArtist.Albums;
                    SetActiveMenu(m_oArtistMenu);
                }
            }
        }

        /// <summary>
        /// Shows the chosen album's songs in the shared songs menu, with the unknown-album caption
        /// when the name is empty.
        /// </summary>
        private void m_oAllAlbumsMenu_MenuItemActivated(int nIndex, object oTag)
        {
            // oTag should be an album
            if (oTag is Album)
            {
                m_oSongsMenu.ClearEntries();
                Album oAlbum = oTag as Album;
                m_oSongsMenu.Title = oAlbum.Name;
                if (m_oSongsMenu.Title == null || m_oSongsMenu.Title == "")
                {
                    m_oSongsMenu.Title = Strings.MediaUnknownAlbum;
                }
                m_oSongsMenu.SourceCollection = oAlbum.Songs;

                SetActiveMenu(m_oSongsMenu);
            }
        }

        /// <summary>
        /// Any menu that lists songs sends a primary activation here or to a handler like it. The
        /// tag check filters out entries that are not songs, and PlaySongFromMenu decides whether
        /// the play queue must be rebuilt.
        /// </summary>
        private void m_oAllSongsMenu_MenuItemActivated(int nIndex, object oTag)
        {
            // oTag should be a song
            if (oTag is Song)
            {
                PlaySongFromMenu(nIndex);
            }
        }

        /// <summary>
        /// Same drill-down as for albums, but the source is the genre's songs and the unknown-genre
        /// caption is used.
        /// </summary>
        private void m_oGenresMenu_MenuItemActivated(int nIndex, object oTag)
        {
            // oTag should be a genre
            if (oTag is Genre)
            {
                m_oSongsMenu.ClearEntries();
                Genre oGenre = oTag as Genre;
                m_oSongsMenu.Title = oGenre.Name;
                if (m_oSongsMenu.Title == null || m_oSongsMenu.Title == "")
                {
                    m_oSongsMenu.Title = Strings.MediaUnknownGenre;
                }

                m_oSongsMenu.SourceCollection = oGenre.Songs;

                SetActiveMenu(m_oSongsMenu);
            }
        }

        /// <summary>
        /// Same drill-down for a playlist. Its Songs collection becomes the songs menu's source, so
        /// choosing a song later also makes that playlist the current play queue.
        /// </summary>
        private void m_oPlaylistsMenu_MenuItemActivated(int nIndex, object oTag)
        {
            // oTag should be a playlist
            if (oTag is Playlist)
            {
                m_oSongsMenu.ClearEntries();
                Playlist oPlaylist = oTag as Playlist;
                m_oSongsMenu.Title = oPlaylist.Name;
                if (m_oSongsMenu.Title == null || m_oSongsMenu.Title == "")
                {
                    m_oSongsMenu.Title = Strings.MediaUnknownPlaylist;
                }

                m_oSongsMenu.SourceCollection = oPlaylist.Songs;

                SetActiveMenu(m_oSongsMenu);
            }
        }

        /// <summary>
        /// Here the active menu is the now-playing menu itself, so PlaySongFromMenu finds matching
        /// entries and only jumps to the chosen index.
        /// </summary>
        private void m_oNowPlayingMenu_MenuItemActivated(int nIndex, object oTag)
        {
            if (oTag is Song)
            {
                PlaySongFromMenu(nIndex);
            }
        }
        #endregion

        #region Artist Menu Event Handlers
        /// <summary>
        /// Primary handler for m_oArtistMenu. It accepts either tag type because the entries are
        /// filled from the source collection, which for an artist is normally the artist's albums.
        /// </summary>
        private void m_oArtistMenu_MenuItemActivated(int nIndex, object oTag)
        {
            if (oTag is Artist) // Artist
            {
                m_oSongsMenu.ClearEntries();
                Artist oArtist = oTag as Artist;
                m_oSongsMenu.Title = oArtist.Name;
                if (m_oSongsMenu.Title == null || m_oSongsMenu.Title == "")
                {
                    m_oSongsMenu.Title = Strings.MediaUnknownArtist;
                }
                m_oSongsMenu.SourceCollection = oArtist.Songs;

                SetActiveMenu(m_oSongsMenu);
            }
            else if (oTag is Album) // Album
            {
                // Album entries open the shared songs menu on top of the artist menu, so Back
                // returns to the album list.
                m_oSongsMenu.ClearEntries();
                Album oAlbum = oTag as Album;
                m_oSongsMenu.Title = oAlbum.Name;
                if (m_oSongsMenu.Title == null || m_oSongsMenu.Title == "")
                {
                    m_oSongsMenu.Title = Strings.MediaUnknownAlbum;
                }

                m_oSongsMenu.SourceCollection = oAlbum.Songs;

                SetActiveMenu(m_oSongsMenu);
            }
        }

        /// <summary>
        /// Plays a chosen song from a song-listing menu.
        /// </summary>
        private void m_oAlbumMenu_MenuItemActivated(int nIndex, object oTag)
        {
            if (oTag is Song)
            {
                PlaySongFromMenu(nIndex);
            }
        }

        private void m_oPlaylistMenu_MenuItemActivated(int nIndex, object oTag)
        {
            if (oTag is Song)
            {
                PlaySongFromMenu(nIndex);
            }
        }
        #endregion

        #region SongsMenu Event Handlers
        /// <summary>
        /// Handler attached to the shared songs menu in SetupUI; whatever collection the menu holds
        /// becomes the play queue when a song is chosen.
        /// </summary>
        private void m_oSongsMenu_MenuItemActivated(int nIndex, object oTag)
        {
            if (oTag is Song)
            {
                PlaySongFromMenu(nIndex);
            }
        }

        private void m_oGenreMenu_MenuItemActivated(int nIndex, object oTag)
        {
            if (oTag is Song)
            {
                PlaySongFromMenu(nIndex);
            }
        }
        #endregion

        #region Secondary Event Handlers
        /// <summary>
        /// Secondary actions play a whole item at once. Each Play* helper replaces the current
        /// playlist and starts at index 0.
        /// </summary>
        private void m_oArtistMenu_MenuItemActivatedSecondary(int nIndex, object oTag)
        {
            if (oTag is Artist)
            {
                Artist oArtist = oTag as Artist;
                PlayArtist(oArtist);
            }
            else if (oTag is Album)
            {
                Album oAlbum = oTag as Album;
                PlayAlbum(oAlbum);
            }
        }

        private void m_oAllPlaylistsMenu_MenuItemActivatedSecondary(int nIndex, object oTag)
        {
            if (oTag is Playlist)
            {
                Playlist oPlaylist = oTag as Playlist;
                PlayPlaylist(oPlaylist);
            }
        }

        private void m_oAllGenresMenu_MenuItemActivatedSecondary(int nIndex, object oTag)
        {
            if (oTag is Genre)
            {
                Genre oGenre = oTag as Genre;
                PlayGenre(oGenre);
            }
        }

        private void m_oAllAlbumsMenu_MenuItemActivatedSecondary(int nIndex, object oTag)
        {
            if (oTag is Album)
            {
                Album oAlbum = oTag as Album;
                PlayAlbum(oAlbum);
            }
        }

        private void m_oAllArtistsMenu_MenuItemActivatedSecondary(int nIndex, object oTag)
        {
            if (oTag is Artist)
            {
                Artist oArtist = oTag as Artist;
                PlayArtist(oArtist);
            }
        }
        #endregion
        #region Dj Selverix Demo
        /// <summary>
        /// Starts one of the two demo songs so that repeated calls alternate between them. The
        /// active song is checked first, then the previous song; only when neither is a demo song
        /// is one picked at random. Example: if ms_oDjSelverixSong[1] has just ended and the active
        /// song is now null, the previous-song test picks ms_oDjSelverixSong[0].
        /// </summary>
        public void PlayDjSelverixDemo()
        {
            Song oPlaySong = null;
            if (ms_oActiveSong == ms_oDjSelverixSong[0]) // Active song is Ballistic
            {
                oPlaySong = ms_oDjSelverixSong[1]; // Play Endurance
            }
            else if (ms_oActiveSong == ms_oDjSelverixSong[1]) // Active song is Endurance
            {
                oPlaySong = ms_oDjSelverixSong[0]; // Play Ballistic
            }
            else if (ms_oPreviousSong == ms_oDjSelverixSong[0]) // Previous song is Ballistic
            {
                oPlaySong = ms_oDjSelverixSong[1]; // Play Endurance
            }
            else if (ms_oPreviousSong == ms_oDjSelverixSong[1]) // Previous song is Endurance
            {
                oPlaySong = ms_oDjSelverixSong[0]; // Play Ballistic
            }
            else // Randomly pick one
            {
                // Next(2) returns 0 or 1, an index into the two loaded demo songs.
                oPlaySong = ms_oDjSelverixSong[GameCore.mRandom.Next(2)];
            }

            // Adjust now playing menu to match
            ms_oCurrentPlaylist = null;
            // Clearing the current playlist makes NextSong and PreviousSong fall back to the
            // MediaPlayer's own queue, and it makes Update treat the demo as outside the library.
            // The now-playing menu is rebuilt by hand as a single entry holding the chosen song.
            ms_oNowPlayingMenu.SourceCollection = null;
            ms_oNowPlayingMenu.ClearEntries();
            ms_oNowPlayingMenu.SetSize(1);
            ms_oNowPlayingMenu.Tags[0] = oPlaySong;
            ms_oNowPlayingMenu.Entries[0] = oPlaySong.Name;

            // Starting the timer and setting the request flag lets Update show the song-not-found
            // message after 5 seconds and stop trying after 7 if playback never reaches Playing.
            MediaPlayer.Play(oPlaySong);
            m_fTimeSinceSongPlayRequest = 0.0f;
            m_bSongPlayRequested = true;

            // Set here as well as by the ActiveSongChanged handler, so a second call in the same
            // frame already sees the new song and picks the other one.
            ms_oActiveSong = oPlaySong;
        }
        #endregion
        /// <summary>
        /// Rebuilds the play queue from a given menu unless the now-playing menu already shares
        /// that menu's arrays. On the rebuild path nothing plays when the menu's source is not a
        /// SongCollection.
        /// </summary>
        private void PlaySongFromMenu(RollingMenu oMenu, int nIndex)
        {
            // Check if the song is already queued up
            if (ms_oNowPlayingMenu.Entries == oMenu.Entries &&
                ms_oNowPlayingMenu.Tags == oMenu.Tags &&
                ms_oCurrentPlaylist.Count == oMenu.Entries.Length)
            {
                // The song is already in the current queue, so only the index changes.
                PlayIndex(nIndex);
            }
            else // rebuild the nowplaying controls
            {
                if (oMenu.SourceCollection != null &&
                    oMenu.SourceCollection is SongCollection)
                {
                    ms_oCurrentPlaylist = oMenu.SourceCollection as SongCollection;
                    ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;

                    PlayIndex(nIndex);
                }
            }
        }

        /// <summary>
        /// Plays entry nIndex of the active menu. When the now-playing menu already shares the
        /// active menu's entry and tag arrays and the current playlist is that menu's source, only
        /// the index changes; otherwise the menu's source becomes the new playlist. The comparisons
        /// are by reference, not by content. The method needs a non-null ms_oActiveMenu, which
        /// holds here because it is only called from menu activation handlers.
        /// </summary>
        private void PlaySongFromMenu(int nIndex)
        {
            // Check if the song is already queued up
            if (ms_oNowPlayingMenu.Entries == ms_oActiveMenu.Entries &&
                ms_oNowPlayingMenu.Tags == ms_oActiveMenu.Tags &&
                ms_oCurrentPlaylist == ms_oActiveMenu.SourceCollection)
            {
                // The menu and the queue already agree, so the index alone chooses the song.
                PlayIndex(nIndex);
            }
            else // rebuild the nowplaying controls
            {
                // Assigning the same collection to the now-playing menu keeps it in step with the
                // new queue, so later calls take the fast path above.
                if (ms_oActiveMenu.SourceCollection != null &&
                    ms_oActiveMenu.SourceCollection is SongCollection)
                {
                    ms_oCurrentPlaylist = ms_oActiveMenu.SourceCollection as SongCollection;
                    ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;

                    PlayIndex(nIndex);
                }
            }
        }

        #region Instance Variables
        /// <summary>
        /// Source passed to the last LoadMedia call. Null makes SetupMedia open the default
        /// library.
        /// </summary>
        private static MediaSource ms_oCurrentMediaSource = null;
        /// <summary>
        /// Null until the loader thread has built the library. Update uses null, together with the
        /// load flags, to decide whether to start the demo.
        /// </summary>
        public static MediaLibrary ms_oMediaLibrary = null;
        public static SongCollection ms_oSongCollection = null;
        /// <summary>
        /// The song that was active before the current one. SetActiveSong shifts it along, and the
        /// demo alternation and Update's stopped-state check read it.
        /// </summary>
        private static Song ms_oPreviousSong = null;
        private static Song ms_oActiveSong = null;
        /// <summary>
        /// Slot 0 and slot 1 hold the two demo songs loaded in LoadContent. Comparisons against
        /// them are by reference throughout this class.
        /// </summary>
        private static Song[] ms_oDjSelverixSong = new Song[2];
        /// <summary>
        /// Collection that NextSong, PreviousSong and PlayIndex index into. Null means the demo is
        /// playing or no queue has been chosen yet.
        /// </summary>
        private static SongCollection ms_oCurrentPlaylist = null;
        private bool m_bGameHadControl = true;
        /// <summary>
        /// Makes Update return NoMediaFound only once per load of an empty library; LoadMedia
        /// resets it.
        /// </summary>
        private static bool ms_bEmptyLibraryHandled = false;

        /// <summary>
        /// Chooses how NextSong and PreviousSong step through the playlist: step by one, draw from
        /// a reseeded generator, or stay on the same index.
        /// </summary>
        public PlayMode m_ePlayMode = PlayMode.Shuffle;
        private VisualizationData m_oVisualizationData;

        /// <summary>
        /// True from a play call until Update sees the MediaPlayer in the Playing state, or until
        /// the 7-second timeout gives up. While it is true, Update does not start another song on
        /// Stopped.
        /// </summary>
        private bool m_bSongPlayRequested = false;
        /// <summary>
        /// Index of the song last asked for within ms_oCurrentPlaylist, kept within 0..Count-1 by
        /// PlayIndex, NextSong and PreviousSong.
        /// </summary>
        private int m_nCurrentPlaylistIndex = 0;
        private Random m_oSongShuffleObject = new Random();

        /// <summary>
        /// Shuffle seed. NextSong adds one and PreviousSong subtracts one, then each reseeds the
        /// generator, so stepping back replays the seed of the earlier shuffle step.
        /// </summary>
        private int m_nCurrentRandomSeed;

        private float m_fTimeSinceLastInput = 5.0f;
        /// <summary>
        /// Seconds since the last play request or song change, advanced in Update. It drives both
        /// the song-not-found timeout and the fade-out of the song labels.
        /// </summary>
        private float m_fTimeSinceSongPlayRequest;
        /// <summary>
        /// After 5 seconds the song-not-found message is shown and the song labels start to fade;
        /// after 7 seconds a song that has not started is stopped so the next one can play.
        /// </summary>
        private const float mc_fSongPlayTimeout_DisplayMessage = 5.0f;
        private const float mc_fSongPlayTimeout_PlayNext = 7.0f;
        public static bool ms_bMediaLoadRequested = false;
        /// <summary>
        /// Held by the loader thread for the whole load. The flag below tells the main thread that
        /// a load is running without the main thread having to take that lock.
        /// </summary>
        public static object ms_oMediaLibraryLockObject = new object();
        public static bool ms_bIsMediaLibraryLocked = false;
        /// <summary>
        /// Guards only the writes to ms_bIsMediaLibraryLocked on the loader thread.
        /// </summary>
        public static object ms_oBoolLockObject = new object();
        public static bool ms_bOpenGravity2SplashShown = false;
        public static Thread ms_oMediaLoadingThread = null;
        public GravityGame m_oGravityGame = new GravityGame();
        /// <summary>
        /// Every registered visualizer, in cycling order for NextVisualizer and PreviousVisualizer.
        /// CustomVis instances are also kept in m_oCustomVisualizers.
        /// </summary>
        private List<IVisualizer> m_oVisualizers = new List<IVisualizer>();
        private const float mc_fTimeTilFadeOut = 5.0f;
        /// <summary>
        /// Updated and drawn every frame; Render and Update expect it to be set, which LoadContent
        /// does by activating the first visualizer.
        /// </summary>
        public IVisualizer m_oActiveVisualizer = null;
        /// <summary>
        /// Holds the outgoing visualizer after a switch, so Render can draw it one more time into
        /// the fade buffers.
        /// </summary>
        public IVisualizer m_oPreviousVisualizer = null;
        List<CustomVis> m_oCustomVisualizers = new List<CustomVis>();
        private bool m_bRenderDebugVisualizer = false;

        #region "User Interface Members"
        /// <summary>
        /// Instance menus reused for drill-downs: the artist menu lists one artist's albums, and
        /// the songs menu lists whatever song collection the handlers give it.
        /// </summary>
        private RollingMenu m_oArtistMenu = new RollingMenu(Strings.MediaArtist, Strings.MediaBrowse, Strings.DialogBack, Strings.MediaPlayAll, RollingMenuAlignment.ScreenLeft);
        private RollingMenu m_oSongsMenu = new RollingMenu(Strings.MediaSongs, Strings.MediaPlay, Strings.DialogBack, null, RollingMenuAlignment.ScreenLeft);
        

        private Frame m_oMainFrame = null;
        
        private Label m_oLblArtist = null;
        private Label m_oLblAlbum = null;
        private Label m_oLblTitle = null;
        private Label m_oLblArtistShadow = null;
        private Label m_oLblAlbumShadow = null;
        private Label m_oLblTitleShadow = null;

        private Label m_oLblTimeOut = null;
        private Label m_oLblTimeOutShadow = null;

        /// <summary>
        /// Bloom and fade settings are copied from the active visualizer in SetActiveVisualizer and
        /// again every unpaused Update.
        /// </summary>
        private BloomManager m_oBloomManager;
        private FadeManager m_oFadeManager;
        /// <summary>
        /// A separate fade manager with its own settings (see LoadContent), used only to blend
        /// across a visualizer switch.
        /// </summary>
        private FadeManager m_oVisSwitchFadeManager;

        InversePostProcess m_oInversePP;
        public ShockwavePostProcess m_oShockwavePP;

        //A dummy object we treat as if it were a text label, since we need a separate object to handle our fading.
        private Control m_oCurrentSongFadingDummy = null;
        /// <summary>
        /// Fades the dummy control's opacity; UpdateUI copies that opacity to all six song labels
        /// so they fade together.
        /// </summary>
        private ControlFader m_oCurrentSongFader = null;

        #endregion

        /// <summary>
        /// Exposes the live list itself, not a copy, so callers that change it also change the
        /// cycling order.
        /// </summary>
        public List<IVisualizer> Visualizers
        {
            get
            {
                return m_oVisualizers;
            }
        }

        /// <summary>
        /// A list of custom visualizers.
        /// </summary>
        public List<CustomVis> CustomVisualizers
        {
            get
            {
                return m_oCustomVisualizers;
            }
        }

        /// <summary>
        /// Returns the number of shared visualizers, that is visualizers which are not content visualizers,
        /// are shared, have widgets, and are not currently being edited.
        /// </summary>
        public int NumShared
        {
            // Counts custom visualizers that are not content visualizers, are shared, have at
            // least one widget and are not being edited. Example: three custom visualizers, of
            // which one is being edited and one has no widgets, give a count of 1.
            get
            {
                int count = 0;

                // Get count of shared visualizers
                for (int i = 0; i < m_oCustomVisualizers.Count; i++)
                {
                    if (!m_oCustomVisualizers[i].IsContentVisualizer)
                    {
                        if (m_oCustomVisualizers[i].Shared &&
                            m_oCustomVisualizers[i].ObjectWidgets.m_oWidgets.Count > 0 &&
                            !m_oCustomVisualizers[i].Editing)
                        {
                            count++;
                        }
                    }
                }

                return count;
            }
        }
        #endregion

        /// <summary>
        /// Reused buffer that SetActiveSong fills with the active song's length as minutes:seconds.
        /// </summary>
        public StringBuilder m_oTimeBuilder = new StringBuilder();
        
        #region Constructor Overrides
        /// <summary>
        /// The screen covers the whole fixed drawing area that GameCore defines.
        /// </summary>
        public VisualizerScreen(Microsoft.Xna.Framework.Game game)
            : base(0, 0, GameCore.mFixedDrawingWidth, GameCore.mFixedDrawingHeight, game, null)
        {
        }
        #endregion

        #region Public Methods

        #region Asset Handling
        /// <summary>
        /// Builds every resource the screen needs. The order matters: the visualization data must
        /// exist before SetupVisualizers initializes the visualizers with it, and the bloom and
        /// fade managers must exist before SetActiveVisualizer writes their settings.
        /// </summary>
        public override void LoadContent()
        {
            m_oVisualizationData = new VisualizationData();
            // Casting the tick count to int keeps only its low 32 bits in the default unchecked
            // context, which is enough for a seed that differs between runs.
            m_nCurrentRandomSeed = (int)(DateTime.Now.Ticks);
            m_oSongShuffleObject = new Random(m_nCurrentRandomSeed);

            // Repeat is turned off so that the end of a song leaves the player Stopped, which
            // Update treats as the cue to start the next one.
            MediaPlayer.IsRepeating = false;
            // Without this, GetVisualizationData in Update would provide no spectrum data for the
            // visualizers.
            MediaPlayer.IsVisualizationEnabled = true;

            // The song-changed handler updates the labels, so it relies on SetupUI, called just
            // below, having created them before any song changes.
            MediaPlayer.ActiveSongChanged += new System.EventHandler(MediaPlayer_ActiveSongChanged);
            MediaPlayer.MediaStateChanged += new EventHandler(MediaPlayer_MediaStateChanged);

            SetupUI();
            SetupVisualizers();
            m_oBloomManager = new BloomManager();
            m_oBloomManager.LoadContent();
            m_oFadeManager = new FadeManager();
            m_oFadeManager.LoadContent();
            m_oVisSwitchFadeManager = new FadeManager();
            m_oVisSwitchFadeManager.LoadContent();
            // The switch fader gets its own settings, separate from the per-visualizer fade
            // settings that SetActiveVisualizer sets on m_oFadeManager.
            m_oVisSwitchFadeManager.Settings = new FadeSettings(4.0f, 0.0f, 0.0f, Vector2.Zero);

            m_oInversePP = new InversePostProcess();
            m_oInversePP.Initialize();
            ShockwavePostProcess.EffectPath = "Effects//Shockwave";
            m_oShockwavePP = new ShockwavePostProcess();
            m_oShockwavePP.Initialize();

            // Load content for the visualizers
            for (int i = 0; i < m_oVisualizers.Count; i++ )
            {
                // Content is loaded only after SetupVisualizers has registered the visualizers.
                m_oVisualizers[i].LoadContent();
            }

            // Needs at least one visualizer in the list, which SetupVisualizers provides. On this
            // first activation there is no previous visualizer, so no switch fade starts.
            SetActiveVisualizer(m_oVisualizers[0]);

            // The demo songs come from the game's own content rather than the media library, so
            // they can play with no library loaded.
            ms_oDjSelverixSong[0] = GameCore.mContent.Load<Song>("Music\\Ballistic");
            ms_oDjSelverixSong[1] = GameCore.mContent.Load<Song>("Music\\Endurance");

            m_oGravityGame.LoadContent();
            base.LoadContent();
        }

        /// <summary>
        /// Releases the render resources of the three managers created in LoadContent.
        /// </summary>
        public override void UnloadContent()
        {
            m_oBloomManager.UnloadContent();
            m_oFadeManager.UnloadContent();
            m_oVisSwitchFadeManager.UnloadContent();
            base.UnloadContent();
        }

        /// <summary>
        /// Registers a single custom visualizer and initializes it straight away with the
        /// visualization data created just before.
        /// </summary>
        private void SetupVisualizers()
        {
            CustomVis oTestVis = new CustomVis("Test");
            AddVisualizer(oTestVis, true);
        }

        /// <summary>
        /// Switches to a new media source. It resets all shared playback and menu state, stops
        /// playback and starts a background thread that builds the library. A call made while a
        /// load is still running returns at once, and that request is dropped.
        /// </summary>
        public static void LoadMedia(MediaSource mediaSource)
        {
            if (ms_bIsMediaLibraryLocked)
            {
                return;
            }

            ms_oCurrentMediaSource = mediaSource;
            // The open menu is disabled and forgotten, because its collections belong to the
            // library being replaced.
            if(ms_oActiveMenu != null)
                ms_oActiveMenu.IsEnabled = false;
            ms_oActiveMenu = null;
            ms_oMediaLibrary = null;
            ms_oSongCollection = null;
            ms_oActiveSong = null;
            ms_oNowPlayingMenu.ClearEntries();
            ms_oCurrentPlaylist = null;
            // Allows the empty-library screen to appear again for the new source.
            ms_bEmptyLibraryHandled = false;
            MediaPlayer.Stop();
            // Set before the thread starts, so Update does not start the demo in the gap before
            // the loader sets its own flags.
            ms_bMediaLoadRequested = true;
            ms_oMediaLoadingThread = new Thread(new ThreadStart(LoadMediaThread));
            ms_oMediaLoadingThread.Start();
        }

        /// <summary>
        /// Body of the loader thread: it holds the library lock for the whole load and raises the
        /// shared flag while SetupMedia runs, so that Update leaves playback and menus alone until
        /// it finishes.
        /// </summary>
        private static void LoadMediaThread()
        {
            lock (ms_oMediaLibraryLockObject)
            {
                ms_bMediaLoadRequested = true;
                lock (ms_oBoolLockObject)
                {
                    ms_bIsMediaLibraryLocked = true;
                }
                // SetProcessorAffinity is the XNA call that chooses the hardware thread on Xbox
                // 360; here the loader runs on thread 1.
                Thread.CurrentThread.SetProcessorAffinity(new int[] { 1 });
                SetupMedia();
                // Lowering the flag is the signal that Update may use the new library again.
                lock (ms_oBoolLockObject)
                {
                    ms_bIsMediaLibraryLocked = false;
                }
            }
        }

        /// <summary>
        /// Builds the library from the chosen source, or the default one, and resets song history.
        /// It runs on the loader thread while the lock flag is raised.
        /// </summary>
        public static void SetupMedia()
        {
            if(ms_oCurrentMediaSource != null)
                ms_oMediaLibrary = new MediaLibrary(ms_oCurrentMediaSource);
            else
                ms_oMediaLibrary = new MediaLibrary();
            // Update's empty-library and stopped-state checks read this collection.
            ms_oSongCollection = ms_oMediaLibrary.Songs;
            ms_oPreviousSong = null;
            ms_oActiveSong = null;

            // Stopped again so that Update starts a fresh song from the new library once the lock
            // flag drops.
            MediaPlayer.Stop();
            
            SetupMediaMenuEntries();
        }

        /// <summary>
        /// Points each library menu at its matching MediaLibrary collection so the menus list the
        /// new library's items.
        /// </summary>
        private static void SetupMediaMenuEntries()
        {
            ms_oAllArtistsMenu.SourceCollection = ms_oMediaLibrary.Artists;
            ms_oAllAlbumsMenu.SourceCollection = ms_oMediaLibrary.Albums;
            ms_oAllSongsMenu.SourceCollection = ms_oMediaLibrary.Songs;
            ms_oAllGenresMenu.SourceCollection = ms_oMediaLibrary.Genres;
            ms_oAllPlaylistsMenu.SourceCollection = ms_oMediaLibrary.Playlists;
        }
        #endregion

        /// <summary>
        /// Raised by the MediaPlayer when its queue moves to another song; it forwards the queue's
        /// new active song.
        /// </summary>
        private void MediaPlayer_ActiveSongChanged(object sender, EventArgs e)
        {
            SetActiveSong(MediaPlayer.Queue.ActiveSong);
        }

        /// <summary>
        /// Records the new active song, shifting the old one into ms_oPreviousSong, and shows its
        /// artist, album and title. A null song only shifts the history and leaves the labels as
        /// they are.
        /// </summary>
        private void SetActiveSong(Song oSong)
        {
            ms_oPreviousSong = ms_oActiveSong;

            ms_oActiveSong = oSong;
            if (ms_oActiveSong != null)
            {
                // The demo songs come from content and have no library metadata, so their label
                // text is fixed here.
                if (ms_oActiveSong == ms_oDjSelverixSong[0])
                {
                    m_oLblArtist.Text = m_oLblArtistShadow.Text = "the Garvaren";
                    m_oLblAlbum.Text = m_oLblAlbumShadow.Text = "G! Soundtrack";
                    m_oLblTitle.Text = m_oLblTitleShadow.Text = "Ballistic";
                }
                else if (ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    m_oLblArtist.Text = m_oLblArtistShadow.Text = "the Garvaren";
                    m_oLblAlbum.Text = m_oLblAlbumShadow.Text = "G! Soundtrack";
                    m_oLblTitle.Text = m_oLblTitleShadow.Text = "Endurance";
                }
                else
                {
                    // A null artist or album leaves that label with its earlier text.
                    if (ms_oActiveSong.Artist != null)
                    {
                        m_oLblArtist.Text = ms_oActiveSong.Artist.Name;
                        m_oLblArtistShadow.Text = ms_oActiveSong.Artist.Name;
                    }
                    if (ms_oActiveSong.Album != null)
                    {
                        m_oLblAlbum.Text = ms_oActiveSong.Album.Name;
                        m_oLblAlbumShadow.Text = ms_oActiveSong.Album.Name;
                    }
                    m_oLblTitle.Text = ms_oActiveSong.Name;
                    m_oLblTitleShadow.Text = ms_oActiveSong.Name;
                }

                // Builds the length text. Duration.Minutes is the minutes part of the TimeSpan and
                // Seconds is padded to two digits, so 3 minutes 5 seconds gives "3:05".
                m_oTimeBuilder.Remove(0, m_oTimeBuilder.Length);
                m_oTimeBuilder.Append(ms_oActiveSong.Duration.Minutes);
                m_oTimeBuilder.Append(":");
                m_oTimeBuilder.AppendFormat("{0:d2}", ms_oActiveSong.Duration.Seconds);
                // Resetting the timer restarts the 5-second countdown after which UpdateUI fades
                // the labels out again.
                m_fTimeSinceSongPlayRequest = 0.0f;
                m_oCurrentSongFader.FadeIn();
            }
        }

        private void UpdateActiveSong()
        {
        }

        private void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
        }

        #region Rendering
        /// <summary>
        /// Renders a Visualizer Screen
        /// </summary>
        public override void Render()
        {
            // Draws one frame: on the first frame after a switch the outgoing visualizer is
            // blended out, then the fade background, the game, the active visualizer, bloom or
            // inversion, optional debug bars and finally the UI.
            GameCore.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            // fTimeSinceVisualizerChanged is 0 only after SetActiveVisualizer has replaced an
            // earlier visualizer and before Update has advanced it, so this block runs once per
            // switch.
            if (Globals.fTimeSinceVisualizerChanged == 0.0f && m_oPreviousVisualizer != null)
            {
                // The outgoing visualizer draws one last frame, and the switch fader takes it so
                // it can be faded out over the next frames.
                GameCore.mGraphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1, 0);
                if (m_oPreviousVisualizer.FadeEnabled)
                {
                    m_oFadeManager.DrawFadeScreen();
                }
                m_oPreviousVisualizer.Draw();

                m_oVisSwitchFadeManager.UpdateFadeScreen();

                // The pause flag is saved and restored around the update, so the main fade buffer
                // is refreshed now even when fading is paused.
                if (m_oPreviousVisualizer.FadeEnabled)
                {
                    GameCore.mGraphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1, 0);
                    bool bSavedPauseFlag = m_oFadeManager.Paused;
                    m_oFadeManager.Paused = false;
                    m_oFadeManager.UpdateFadeScreen();
                    m_oFadeManager.Paused = bSavedPauseFlag;
                }

                // Carries the captured frame into the new visualizer's fade buffer, so its trails
                // begin from the old image instead of black.
                if (m_oActiveVisualizer.FadeEnabled)
                {
                    m_oVisSwitchFadeManager.DrawFadeScreen();
                    m_oFadeManager.UpdateFadeScreen();
                }
            }
            
            // The target is cleared again before the active visualizer's frame is built.
            GameCore.mGraphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1, 0);

            int x, y, cx, cy;
            // Size of the outside area between the two GameCore corner points, used to lay out the
            // debug bars.
            int visBarWidth = (int)(GameCore.ms_oOutsideLowerRight.X - GameCore.ms_oOutsideUpperLeft.X);
            int visBarHeight = (int)(GameCore.ms_oOutsideLowerRight.Y - GameCore.ms_oOutsideUpperLeft.Y);

            //Render the fade screen, or the switch fade shortly after the visualizer was changed.
            if (m_oActiveVisualizer.FadeEnabled)
            {
                m_oFadeManager.DrawFadeScreen();
            }
            else if (Globals.fTimeSinceVisualizerChanged <= 1.0f)
            {
                // For a visualizer without fading, the switch fade is drawn and advanced for the
                // first second after a change.
                m_oVisSwitchFadeManager.DrawFadeScreen();
                m_oVisSwitchFadeManager.UpdateFadeScreen();
            }

            // Draw this over the normal background
            m_oGravityGame.Draw();

            // Draw the visualizer, if there is one
            if(m_oActiveVisualizer != null)
                m_oActiveVisualizer.Draw();


            //Update the fade screen when fading is enabled.
            if (m_oActiveVisualizer.FadeEnabled)
            {
                // Advanced after the visualizer has drawn, so the next frame's fade background
                // includes this frame.
                m_oFadeManager.UpdateFadeScreen();
            }

            // The fade stops advancing while music is paused, or while a game is in progress with
            // an overlay open.
            m_oFadeManager.Paused = 
                MediaPlayer.State == MediaState.Paused || //If the game is paused, the fade screen
                (Gravity.Game_Objects.GravityGame.ms_eMainGameState == Gravity.Game_Objects.GravityMainGameState.InProgress && //is not to be updated.
                Overlay != null);

            // The invert-colors setting turns post-processing on or off every frame, overriding
            // whatever the visualizer had set.
            if (Globals.mGameConfig != null && Globals.mGameConfig.bInvertColors)
            {
                m_oActiveVisualizer.PostProcessingEnabled = true;
            }
            else
            {
                m_oActiveVisualizer.PostProcessingEnabled = false;
            }
            // With bloom on, inversion and tint are done by the bloom pass; without bloom, the
            // separate inverse pass below applies them. Only one of the two runs in a frame.
            if (m_oActiveVisualizer.BloomEnabled)
            {
                if (m_oActiveVisualizer.PostProcessingEnabled)
                {
                    m_oBloomManager.InverseColors = m_oActiveVisualizer.PostProcessSettings.InvertColors;
                    m_oBloomManager.FinalDrawColor = m_oActiveVisualizer.PostProcessSettings.BlendColor;
                }
                else
                {
                    m_oBloomManager.InverseColors = false;
                    m_oBloomManager.FinalDrawColor = Color.White;
                }
                m_oBloomManager.Draw(GameCore.mGameTime);
            }

            if (!m_oActiveVisualizer.BloomEnabled && m_oActiveVisualizer.PostProcessingEnabled)
            {
                m_oInversePP.ApplyPostProcessToCurrentRenderTarget(BlendState.NonPremultiplied, m_oActiveVisualizer.PostProcessSettings.BlendColor);
            }

            m_oGravityGame.DrawDebug();

            if (m_bRenderDebugVisualizer)
            {
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Debug spectrum: one 1-pixel bar per frequency bin, spread across the width.
                // Example: width 1200 with 256 bins puts bin 128 at x = 600 plus the left edge,
                // and a value of 0.5 with height 720 gives a bar 90 pixels tall. The colour goes
                // from green at 0 to red at 1.
                for (int i = 0; i < m_oVisualizationData.Frequencies.Count; i++)
                {
                    float fHeightMod = m_oVisualizationData.Frequencies[i];
                    x = (visBarWidth * i) / m_oVisualizationData.Frequencies.Count + (int)GameCore.ms_oOutsideUpperLeft.X;
                    cy = (int)((fHeightMod * visBarHeight) / 4);
                    y = visBarHeight - cy + (int)GameCore.ms_oOutsideUpperLeft.Y;
                    cx = 1;
                    GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle(x, y, cx, cy), new Color(new Vector3(fHeightMod, 1.0f - fHeightMod, 0.25f)));
                }
                // Grey baseline drawn across the full width for the debug graph.
                GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle((int)GameCore.ms_oOutsideUpperLeft.X,
                (((visBarHeight / 4) * 3) + (int)GameCore.ms_oOutsideUpperLeft.X - 1) + (int)GameCore.ms_oOutsideUpperLeft.Y,
                visBarWidth, 1), new Color(90, 90, 90));

                if (m_oActiveVisualizer != null)
                {
                    // White bars show each visual group's positive level difference, scaled by a
                    // quarter of the height and raised from the three-quarter line.
                    for (int i = 0; i < m_oActiveVisualizer.VisGroups.Count; i++)
                    {
                        x = (visBarWidth * i) / m_oActiveVisualizer.VisGroups.Count + (int)GameCore.ms_oOutsideUpperLeft.X;
                        cx = 1;
                        if (m_oActiveVisualizer.VisGroups[i].LevelDifference > 0.0f)
                        {
                            y = (int)(0.75f * visBarHeight - (m_oActiveVisualizer.VisGroups[i].LevelDifference * visBarHeight) / 4) + ((int)GameCore.ms_oOutsideUpperLeft.Y) + 43;
                            cy = (int)((m_oActiveVisualizer.VisGroups[i].LevelDifference * visBarHeight) / 4);
                            GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture, new Rectangle(x, y, cx, cy), Color.White);
                        }
                    }
                }
                GameCore.mSpriteBatch.End();
            }

            RenderUI();
            base.Render();
        }

        /// <summary>
        /// Angle from the first point to the second, in radians, from Atan2. Example: from (0,0) to
        /// (0,1) gives π/2, and to (-1,0) gives π.
        /// </summary>
        private float GetRadiansToTarget(float xpos1, float ypos1, float xpos2, float ypos2)
        {
            float dx = xpos2 - xpos1;
            float dy = ypos2 - ypos1;
            float rads = (float)Math.Atan2(dy, dx);
            return rads;
        }

        /// <summary>
        /// The game's UI is drawn before the sprite batch begins. The frame's deferred children are
        /// drawn after End, outside the batch.
        /// </summary>
        public void RenderUI()
        {
            m_oGravityGame.DrawUI();
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            RollingMenu.RenderBackSurface();
            m_oMainFrame.Draw();
            GameCore.mSpriteBatch.End();

            m_oMainFrame.DrawDeferredChildControls();
        }
        #endregion

        #region Input Handling
        /// <summary>
        /// Updates the UI controls and fades the song labels. Once the labels are fully shown, not
        /// fading and more than 5 seconds old, a fade-out starts and the timer is set back to 5.
        /// </summary>
        public void UpdateUI(GameTime gameTime)
        {
            m_oMainFrame.Update(gameTime);

            if (m_oCurrentSongFadingDummy.Opacity == 1.0f && !m_oCurrentSongFader.IsFading && m_fTimeSinceSongPlayRequest > mc_fSongPlayTimeout_DisplayMessage)
            {
                m_fTimeSinceSongPlayRequest = mc_fSongPlayTimeout_DisplayMessage;
                m_oCurrentSongFader.FadeOut();
            }

            // The dummy control is the only thing animated; each frame its opacity is copied to
            // the three labels and their shadows.
            m_oLblArtist.Opacity = m_oCurrentSongFadingDummy.Opacity;
            m_oLblAlbum.Opacity = m_oCurrentSongFadingDummy.Opacity;
            m_oLblTitle.Opacity = m_oCurrentSongFadingDummy.Opacity;
            m_oLblArtistShadow.Opacity = m_oCurrentSongFadingDummy.Opacity;
            m_oLblAlbumShadow.Opacity = m_oCurrentSongFadingDummy.Opacity;
            m_oLblTitleShadow.Opacity = m_oCurrentSongFadingDummy.Opacity;
        }

        public void UpdateUIInput()
        {
            m_oMainFrame.UpdateInput();
        }

        /// <summary>
        /// Runs one frame and returns the next state, or the base result to stay. It first waits
        /// for storage selection and pending visualizer loading, then manages playback (demo start,
        /// play timeouts, moving to the next song, the empty library, loss of player control), then
        /// updates the visualizer, game and input, and finally returns any pending screen switch.
        /// </summary>
        public override GameStateSwitch Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // No storage device is chosen and none is being chosen, so the prompt is raised and
            // the frame ends here.
            if (GravityCore.ms_oMainStorageDevice == null && !GravityCore.ms_bIgnoreStorageDevice && !GravityCore.ms_bStorageDeviceSelectionActive)
            {
                (GameCore.mGame as GravityCore).PromptForStorageDevice();
                return base.Update(gameTime);
            }

            if (GravityCore.ms_bStorageDeviceSelectionActive)
            {
                return base.Update(gameTime);
            }

            // A request to load custom visualizers waits until no overlay is shown, then is
            // cleared and returned as the next state.
            if (mNextState == GravityGameStateSwitch.LoadingCustomVisualizers)
            {
                if (Overlay == null)
                {
                    mNextState = GameStateSwitch.None;
                    return GravityGameStateSwitch.LoadingCustomVisualizers;
                }

                return base.Update(gameTime);
            }

            // With no load requested, no load running, no library, no active song and no pending
            // request, the demo starts. LoadMedia sets the request flag, so this path only runs
            // before a library is asked for.
            if (!ms_bMediaLoadRequested && !ms_bIsMediaLibraryLocked && ms_oMediaLibrary == null && 
                ms_oActiveSong == null && !m_bSongPlayRequested)
            {
                PlayDjSelverixDemo();
            }
            else
            {
                // The system guide opening with no overlay up sends the screen to the main menu.
                if (Overlay == null && Guide.IsVisible)
                {
                    return GravityGameStateSwitch.MainMenu;
                }

                // Playback checks only run while no library load is in progress, because the
                // loader is rebuilding the collections they read.
                if (!ms_bIsMediaLibraryLocked)
                {
                    // Playing means the last request worked; the flag is cleared and a visible
                    // song-not-found message is faded out.
                    if (MediaPlayer.GameHasControl && MediaPlayer.State == MediaState.Playing)
                    {
                        m_bSongPlayRequested = false;
                        if (m_oLblTimeOut.Opacity > 0.0f && !(m_oLblTimeOut.ControlAnimator as ControlFader).IsFading)
                        {
                            (m_oLblTimeOut.ControlAnimator as ControlFader).FadeOut();
                            (m_oLblTimeOutShadow.ControlAnimator as ControlFader).FadeOut();
                        }
                    }
                    else if (MediaPlayer.GameHasControl && m_bSongPlayRequested)
                    {
                        // Example: after a play request, 5.1 seconds with the message hidden fades
                        // it in; at 7.1 seconds the message is no longer at zero opacity, so the
                        // else branch stops the player and clears the request. The Stopped state
                        // then triggers the next song below.
                        if (m_fTimeSinceSongPlayRequest > mc_fSongPlayTimeout_DisplayMessage && m_oLblTimeOut.Opacity == 0.0f)
                        {
                            (m_oLblTimeOut.ControlAnimator as ControlFader).FadeIn();
                            (m_oLblTimeOutShadow.ControlAnimator as ControlFader).FadeIn();
                        }
                        else if (m_fTimeSinceSongPlayRequest > mc_fSongPlayTimeout_PlayNext)
                        {
                            (m_oLblTimeOut.ControlAnimator as ControlFader).FadeOut();
                            (m_oLblTimeOutShadow.ControlAnimator as ControlFader).FadeOut();
                            MediaPlayer.Stop();
                            m_bSongPlayRequested = false;
                        }
                    }

                    m_bGameHadControl = MediaPlayer.GameHasControl;

                    // Set when this frame starts a new song, which skips the control,
                    // empty-library and main-menu checks below.
                    bool bSongHandled = false;
                    if (MediaPlayer.State == MediaState.Stopped) // Move on to the next song
                    {
                        // The player is Stopped and there is something to move on to: a demo song
                        // was last involved, or the library has songs.
                        if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oPreviousSong == ms_oDjSelverixSong[0] ||
                            ms_oActiveSong == ms_oDjSelverixSong[1] || ms_oPreviousSong == ms_oDjSelverixSong[1] ||
                            (ms_oMediaLibrary != null && ms_oSongCollection != null && ms_oSongCollection.Count > 0))
                        {
                            // Waits while a request is still pending, and only acts when the game
                            // owns the player.
                            if (!m_bSongPlayRequested && MediaPlayer.GameHasControl)
                            {
                                bSongHandled = true;
                                // A demo song alternates with the other demo song rather than
                                // moving into the library.
                                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oPreviousSong == ms_oDjSelverixSong[0] ||
                                    ms_oActiveSong == ms_oDjSelverixSong[1] || ms_oPreviousSong == ms_oDjSelverixSong[1])
                                {
                                    PlayDjSelverixDemo();
                                }
                                else if (ms_oCurrentPlaylist == null)
                                {
                                    // With no queue chosen, the whole library is used and a random
                                    // start song is drawn from the shuffle generator.
                                    ms_oCurrentPlaylist = ms_oSongCollection;
                                    ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;
                                    PlayIndex(m_oSongShuffleObject.Next(ms_oCurrentPlaylist.Count));
                                }
                                else if (ms_oMediaLibrary != null && ms_oSongCollection != null)
                                {
                                    NextSong();
                                }
                            }
                        }
                    }

                    // Screen changes for loss of player control, an empty library or a game not
                    // yet started are only checked on frames that did not just start a song.
                    if (!bSongHandled)
                    {
                        // Another application holds the player, so the screen switches away unless
                        // an overlay is shown.
                        if (!MediaPlayer.GameHasControl)
                        {
                            if (Overlay == null)
                            {
                                return GravityGameStateSwitch.GameNotInControl;
                            }
                            return base.Update(gameTime);
                        }
                        else if (ms_oMediaLibrary != null && ms_oSongCollection != null && ms_oSongCollection.Count == 0 && 
                            ms_oActiveSong != ms_oDjSelverixSong[0] && ms_oActiveSong != ms_oDjSelverixSong[1]
                            && !ms_bEmptyLibraryHandled)
                        {
                            // The empty-library screen is returned once, unless it is already the
                            // overlay; the flag stops it from returning again until the next
                            // LoadMedia.
                            if (Overlay != GravityCore.Instance.mNoMediaFoundScreen)
                            {
                                ms_bEmptyLibraryHandled = true;
                                return GravityGameStateSwitch.NoMediaFound;
                            }
                            else
                            {
                                return base.Update(gameTime);
                            }
                        }
                        else if (Overlay == null && !Globals.GameStarted)
                        {
                            return GravityGameStateSwitch.MainMenu;
                        }
                    }
                }
                else if (Overlay == null && !Globals.GameStarted)
                {
                    // During a library load, the main menu is shown again if no game has started
                    // and no overlay is up.
                    return GravityGameStateSwitch.MainMenu;
                }
            }

            bool bIsActive = true;

            // The play-request timer and the visualizer-change timer both advance by the frame's
            // elapsed seconds.
            m_fTimeSinceSongPlayRequest += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if(bIsActive)
                Globals.fTimeSinceVisualizerChanged += (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                Globals.fTimeSinceVisualizerChanged = 2.0f;

            UpdateActiveSong();
            UpdateUI(gameTime);

            // The visualizer updates only when music is not paused and no overlay is pausing a
            // game in progress; Globals.bIsPaused records which case applies.
            if (m_oActiveVisualizer != null && MediaPlayer.State != MediaState.Paused)
            {
                if (Gravity.Game_Objects.GravityGame.ms_eMainGameState != Gravity.Game_Objects.GravityMainGameState.InProgress || Overlay == null)
                {
                    Globals.bIsPaused = false;
                    m_oActiveVisualizer.Update(gameTime);
                    // Settings are copied every frame, so changes made by the visualizer's Update
                    // reach the bloom, fade and inverse passes.
                    m_oBloomManager.Settings = m_oActiveVisualizer.BloomSettings;
                    m_oFadeManager.Settings = m_oActiveVisualizer.FadeSettings;
                    m_oInversePP.Settings = m_oActiveVisualizer.PostProcessSettings;

                    if (ShockwaveManager.Shockwaves.Count > 0)
                    {
                        ShockwaveManager.UpdateShockwaves(gameTime);
                    }
                }
                else
                {
                    Globals.bIsPaused = true;
                }
            }
            else if(Gravity.Game_Objects.GravityGame.ms_eMainGameState == Gravity.Game_Objects.GravityMainGameState.InProgress)
            {
                Globals.bIsPaused = true;
            }
            else
            {
                Globals.bIsPaused = false;
            }

            // The game advances under the same rule: not during a game in progress with an overlay
            // open.
            if (Gravity.Game_Objects.GravityGame.ms_eMainGameState != Gravity.Game_Objects.GravityMainGameState.InProgress || Overlay == null)
            {
                m_oGravityGame.Update(gameTime);
            }

            // Menu input is only read with no guide and no overlay; song-skip input is read either
            // way.
            if (!Globals.bGuideVisible && Overlay == null)
            {
                UpdateInput();
                UpdateSongInput();
                //Handle input from each player
                for (int i = 0; i < Gravity.Game_Objects.GravityGame.ms_oPlayerWells.Count; i++)
                {
                    // Start on any player's pad, or Delete, closes the menu and returns to the
                    // main menu, asking it to focus Resume if a game has started.
                    if (SensorXNAGamePad.WasStartJustPressed(Gravity.Game_Objects.GravityGame.ms_oPlayerWells[i].m_ePlayerIndex) ||
                        SensorXNAKeyboard.WasKeyJustPressed(Keys.Delete))
                    {
                        CloseActiveMenu();
                        m_fTimeSinceLastInput = 5.0f;
                        GravityCore.Instance.mMainMenuScreen.bFocusResume = Globals.GameStarted;
                        return GravityGameStateSwitch.MainMenu;
                    }
                }
            }
            else
            {
                UpdateSongInput();
            }

            // A finished game moves to the results screen once no overlay is open.
            if (Overlay == null)
            {
                if (Gravity.Game_Objects.GravityGame.ms_eMainGameState == GravityMainGameState.GameOver)
                {
                    return GravityGameStateSwitch.GameResultsScreen;
                }
            }

            // Fills the shared data that the visualizers were given in Initialize, so next frame's
            // visualizer update sees this frame's spectrum.
            MediaPlayer.GetVisualizationData(m_oVisualizationData);
             

            // Switch requests stored in mNextState by other code are returned once and cleared.
            if (mNextState == GravityGameStateSwitch.VisualizerLibrary)
            {
                mNextState = GameStateSwitch.None;
                return GravityGameStateSwitch.VisualizerLibrary;
            }

            if (mNextState == GravityGameStateSwitch.ReceivingVisualizers)
            {
                mNextState = GameStateSwitch.None;
                return GravityGameStateSwitch.ReceivingVisualizers;
            }

            if (mNextState == GravityGameStateSwitch.InsufficientPrivileges)
            {
                mNextState = GameStateSwitch.None;
                return GravityGameStateSwitch.InsufficientPrivileges;
            }

            return base.Update(gameTime);
        }

        /// <summary>
        /// Handles menu navigation: B or Backspace goes back one level or closes the last menu, and
        /// Y or tilde opens the root media menu when none is open. The UI controls then read their
        /// own input.
        /// </summary>
        public void UpdateInput()
        {
            if(ms_oActiveMenu != null)
            {
                if (SensorXNAGamePad.WasBJustPressed().HasValue ||
                        SensorXNAKeyboard.WasKeyJustPressed(Keys.Back))
                {
                    // A menu with a PreviousMenu goes back to it; the bottom menu is closed
                    // instead.
                    if (ms_oActiveMenu.PreviousMenu != null)
                    {
                        RestorePreviousMenu();
                    }
                    else
                    {
                        CloseActiveMenu();
                        m_fTimeSinceLastInput = 0.0f;
                    }
                }
            }
            else if (SensorXNAGamePad.WasYJustPressed().HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.OemTilde))
            {
                SetActiveMenu(ms_oMediaMenu);
            }

            UpdateUIInput();
        }

        /// <summary>
        /// Left shoulder steps back and right shoulder steps forward through the playlist, on any
        /// of the four pads. The else-if chain handles at most one press per frame, checking left
        /// before right and pad One before Four. During a demo song either shoulder switches to the
        /// other demo song.
        /// </summary>
        public void UpdateSongInput()
        {
            // Count > 0 is checked before each call so that PreviousSong and NextSong never index
            // an empty playlist.
            if (SensorXNAGamePad.WasLeftShoulderJustPressed(PlayerIndex.One))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else
                {
                    if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                    {
                        PreviousSong();
                    }
                }
            }
            else if (SensorXNAGamePad.WasLeftShoulderJustPressed(PlayerIndex.Two))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                {
                    PreviousSong();
                }
            }
            else if (SensorXNAGamePad.WasLeftShoulderJustPressed(PlayerIndex.Three))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                {
                    PreviousSong();
                }
            }
            else if (SensorXNAGamePad.WasLeftShoulderJustPressed(PlayerIndex.Four))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                {
                    PreviousSong();
                }
            }
            else if (SensorXNAGamePad.WasRightShoulderJustPressed(PlayerIndex.One))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else
                {
                    if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                    {
                        NextSong();
                    }
                }
            }
            else if (SensorXNAGamePad.WasRightShoulderJustPressed(PlayerIndex.Two))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                {
                    NextSong();
                }
            }
            else if (SensorXNAGamePad.WasRightShoulderJustPressed(PlayerIndex.Three))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                {
                    NextSong();
                }
            }
            else if (SensorXNAGamePad.WasRightShoulderJustPressed(PlayerIndex.Four))
            {
                if (ms_oActiveSong == ms_oDjSelverixSong[0] || ms_oActiveSong == ms_oDjSelverixSong[1])
                {
                    PlayDjSelverixDemo();
                }
                else if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
                {
                    NextSong();
                }
            }  
        }
        #endregion

        #region Visualizers
        /// <summary>
        /// Registers a visualizer once; a null or already-listed one is ignored. CustomVis
        /// instances also go into the custom list. With bInitialize the visualizer is set up with
        /// the shared visualization data and given its default settings.
        /// </summary>
        public void AddVisualizer(IVisualizer oVisualizer, bool bInitialize)
        {
            if (oVisualizer != null)
            {
                if (!m_oVisualizers.Contains(oVisualizer))
                {
                    m_oVisualizers.Add(oVisualizer);
                    if (oVisualizer is CustomVis)
                    {
                        m_oCustomVisualizers.Add(oVisualizer as CustomVis);
                    }

                    if (bInitialize)
                    {
                        oVisualizer.Initialize(m_oVisualizationData);
                        oVisualizer.SetDefaults();
                    }
                }
            }
        }

        /// <summary>
        /// Finds a visualizer by Id with a linear search and activates the first match; returns
        /// false when none matches.
        /// </summary>
        public bool SetActiveVisualizer(Guid id)
        {
            for (int i = 0; i < Visualizers.Count; i++)
            {
                if (Visualizers[i].Id == id)
                {
                    SetActiveVisualizer(Visualizers[i]);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes a visualizer active. The old one becomes m_oPreviousVisualizer and is cleaned up
        /// after the new one is cleared; the new one is then initialized with the shared data. The
        /// managers take the new bloom and fade settings at once.
        /// </summary>
        public void SetActiveVisualizer(IVisualizer oVisualizer)
        {
            m_oPreviousVisualizer = m_oActiveVisualizer;
            m_oActiveVisualizer = oVisualizer;
            m_oBloomManager.Settings = oVisualizer.BloomSettings;
            m_oFadeManager.Settings = oVisualizer.FadeSettings;

            m_oActiveVisualizer.Clear();
            if (m_oPreviousVisualizer != null)
            {
                m_oPreviousVisualizer.Cleanup();
            }
            m_oActiveVisualizer.Initialize(m_oVisualizationData);

            // Only a real switch starts the one-frame switch fade in Render; the first activation
            // has nothing to fade from.
            if (m_oPreviousVisualizer != null)
            {
                Globals.fTimeSinceVisualizerChanged = 0.0f;
            }
        }

        /// <summary>
        /// Steps back through the list with wraparound. Example: at index 0 with 3 visualizers the
        /// next index is 2; if the active one is not in the list, IndexOf gives -1, then -2, which
        /// also wraps to the last.
        /// </summary>
        public void PreviousVisualizer()
        {
            int index = m_oVisualizers.IndexOf(m_oActiveVisualizer);
            index--;
            if (index < 0)
            {
                index = m_oVisualizers.Count - 1;
            }
            SetActiveVisualizer(m_oVisualizers[index]);
        }

        /// <summary>
        /// Steps forward with wraparound: index 2 of 3 goes to 0, and an active visualizer not in
        /// the list (-1) goes to 0.
        /// </summary>
        public void NextVisualizer()
        {
            int index = m_oVisualizers.IndexOf(m_oActiveVisualizer);
            index++;
            if (index >= m_oVisualizers.Count)
            {
                index = 0;
            }
            SetActiveVisualizer(m_oVisualizers[index]);
        }
        #endregion

        #region Input Handling
        #region Setup UI
        /// <summary>
        /// Fills the root menu, wires every menu's handlers, and builds the main frame with the
        /// song labels, their shadows, the timeout message and the fading dummy. LoadContent calls
        /// it before any song can change.
        /// </summary>
        public void SetupUI()
        {
            // Eight entries; their order fixes the case numbers in m_oMediaMenu_MenuItemActivated.
            ms_oMediaMenu.SetSize(8);
            ms_oMediaMenu.Entries[0] = Strings.MediaArtists;
            ms_oMediaMenu.Entries[1] = Strings.MediaAlbums;
            ms_oMediaMenu.Entries[2] = Strings.MediaSongs;
            ms_oMediaMenu.Entries[3] = Strings.MediaGenres;
            ms_oMediaMenu.Entries[4] = Strings.MediaPlaylists;
            ms_oMediaMenu.Entries[5] = "Play All Songs";
            ms_oMediaMenu.Entries[6] = "Play the Garvaren Demo";
            ms_oMediaMenu.Colors[6] = Color.Orange;
            ms_oMediaMenu.Entries[7] = Strings.MediaNowPlaying;
            

            // Handlers are added with +=, so calling SetupUI twice would attach each handler twice
            // to these static menus.
            ms_oMediaMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oMediaMenu_MenuItemActivated);

            ms_oAllArtistsMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oAllArtistsMenu_MenuItemActivated);
            ms_oAllArtistsMenu.MenuItemActivatedSecondary += new MenuItemActivatedHandler(m_oAllArtistsMenu_MenuItemActivatedSecondary);

            ms_oAllAlbumsMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oAllAlbumsMenu_MenuItemActivated);
            ms_oAllAlbumsMenu.MenuItemActivatedSecondary += new MenuItemActivatedHandler(m_oAllAlbumsMenu_MenuItemActivatedSecondary);

            ms_oAllSongsMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oAllSongsMenu_MenuItemActivated);

            ms_oAllGenresMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oGenresMenu_MenuItemActivated);
            ms_oAllGenresMenu.MenuItemActivatedSecondary += new MenuItemActivatedHandler(m_oAllGenresMenu_MenuItemActivatedSecondary);

            ms_oAllPlaylistsMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oPlaylistsMenu_MenuItemActivated);
            ms_oAllPlaylistsMenu.MenuItemActivatedSecondary += new MenuItemActivatedHandler(m_oAllPlaylistsMenu_MenuItemActivatedSecondary);

            ms_oNowPlayingMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oNowPlayingMenu_MenuItemActivated);

            m_oArtistMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oArtistMenu_MenuItemActivated);
            m_oArtistMenu.MenuItemActivatedSecondary += new MenuItemActivatedHandler(m_oArtistMenu_MenuItemActivatedSecondary);

            m_oSongsMenu.MenuItemActivated += new MenuItemActivatedHandler(m_oSongsMenu_MenuItemActivated);

            // Top of the song information block. The artist, album, title and timeout rows sit 55,
            // 90, 125 and 180 pixels below it.
            int topY = 500;

            m_oMainFrame = new Frame(this.Bounds);

            // Each shadow label sits 2 pixels right and down from its label and is added to the
            // frame first, so the orange text appears above a black drop shadow.
            m_oLblArtistShadow = new Label((Bounds.Width / 2) - 25 + 2, 57 + topY, 50, 25, m_oMainFrame);
            m_oLblArtistShadow.ForeColor = Color.Black;

            m_oLblArtist = new Label((Bounds.Width / 2) - 25, 55 + topY, 50, 25, m_oMainFrame);
            m_oLblArtist.ForeColor = Color.Orange;

            m_oLblAlbumShadow = new Label((Bounds.Width / 2) - 25 + 2, 92 + topY, 50, 25, m_oMainFrame);
            m_oLblAlbumShadow.ForeColor = Color.Black;

            m_oLblAlbum = new Label((Bounds.Width / 2) - 25, 90 + topY, 50, 25, m_oMainFrame);
            m_oLblAlbum.ForeColor = Color.Orange;

            m_oLblTitleShadow = new Label((Bounds.Width / 2) - 25 + 2, 127 + topY, 50, 25, m_oMainFrame);
            m_oLblTitleShadow.ForeColor = Color.Black;

            m_oLblTitle = new Label((Bounds.Width / 2) - 25, 125 + topY, 50, 25, m_oMainFrame);
            m_oLblTitle.ForeColor = Color.Orange;

            // The song-not-found message and its shadow start hidden with half-second faders;
            // Update fades them in and out around the play timeout.
            m_oLblTimeOutShadow = new Label((Bounds.Width / 2) - 25 + 2, 182 + topY, 50, 25, m_oMainFrame);
            m_oLblTimeOutShadow.ForeColor = new Color(0, 0, 0);
            m_oLblTimeOutShadow.Text = Strings.InfoSongNotFound;
            m_oLblTimeOutShadow.ControlAnimator = new ControlFader(0.5f);
            m_oLblTimeOutShadow.Opacity = 0.0f;

            m_oLblTimeOut = new Label((Bounds.Width / 2) - 25, 180 + topY, 50, 25, m_oMainFrame);
            m_oLblTimeOut.ForeColor = new Color((byte)255, (byte)50, (byte)50);
            m_oLblTimeOut.Text = Strings.InfoSongNotFound;
            m_oLblTimeOut.ControlAnimator = new ControlFader(0.5f);
            m_oLblTimeOut.Opacity = 0.0f;

            // All menus are children of the main frame, so it updates and draws them.
            m_oMainFrame.AddChildControl(ms_oMediaMenu);
            m_oMainFrame.AddChildControl(ms_oAllArtistsMenu);
            m_oMainFrame.AddChildControl(ms_oAllAlbumsMenu);
            m_oMainFrame.AddChildControl(ms_oAllSongsMenu);
            m_oMainFrame.AddChildControl(ms_oAllGenresMenu);
            m_oMainFrame.AddChildControl(ms_oAllPlaylistsMenu);
            m_oMainFrame.AddChildControl(ms_oNowPlayingMenu);
            m_oMainFrame.AddChildControl(m_oArtistMenu);
            m_oMainFrame.AddChildControl(m_oSongsMenu);

            m_oCurrentSongFader = new ControlFader(0.5f);
            // An invisible 2×2 control whose only job is to carry the fader's opacity.
            m_oCurrentSongFadingDummy = new Control(0, 0, 2, 2, m_oMainFrame);
            m_oCurrentSongFadingDummy.BackColor = Color.Transparent;
            m_oCurrentSongFadingDummy.ControlAnimator = m_oCurrentSongFader;
            m_oCurrentSongFadingDummy.Opacity = 0.0f;
        }
        #endregion

        /// <summary>
        /// The artist's songs become the queue and play from the first song; PlayAlbum,
        /// PlayPlaylist and PlayGenre below do the same for their item.
        /// </summary>
        private void PlayArtist(Artist oArtist)
        {
            ms_oCurrentPlaylist = oArtist.Songs;
            ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;

            PlayIndex(0);
        }

        private void PlayAlbum(Album oAlbum)
        {
            ms_oCurrentPlaylist = oAlbum.Songs;
            ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;

            PlayIndex(0);
        }

        private void PlayPlaylist(Playlist oPlaylist)
        {
            ms_oCurrentPlaylist = oPlaylist.Songs;
            ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;

            PlayIndex(0);
        }

        private void PlayGenre(Genre oGenre)
        {
            ms_oCurrentPlaylist = oGenre.Songs;
            ms_oNowPlayingMenu.SourceCollection = ms_oCurrentPlaylist;

            PlayIndex(0);
        }

        /// <summary>
        /// Plays entry nIndex of the current playlist, clamped into range. Example: with 10 songs,
        /// 12 becomes 9 and -3 becomes 0; an empty playlist plays nothing. With no playlist, the
        /// song stored as the active menu's tag at that index is played if there is one.
        /// </summary>
        private void PlayIndex(int nIndex)
        {
            m_nCurrentPlaylistIndex = nIndex;

            if (ms_oCurrentPlaylist != null)
            {
                if (ms_oCurrentPlaylist.Count > 0)
                {
                    if (m_nCurrentPlaylistIndex >= ms_oCurrentPlaylist.Count)
                    {
                        m_nCurrentPlaylistIndex = ms_oCurrentPlaylist.Count - 1;
                    }
                    if (m_nCurrentPlaylistIndex < 0)
                    {
                        m_nCurrentPlaylistIndex = 0;
                    }
                    // Each successful play starts the timeout timer and marks a request as pending
                    // for Update.
                    MediaPlayer.Play(ms_oCurrentPlaylist[m_nCurrentPlaylistIndex]);
                    m_fTimeSinceSongPlayRequest = 0.0f;
                    m_bSongPlayRequested = true;
                }
            }
            else if (ms_oActiveMenu != null && ms_oActiveMenu.NumEntries > m_nCurrentPlaylistIndex &&
                     ms_oActiveMenu.GetTagAtIndex(m_nCurrentPlaylistIndex) is Song)
            {
                MediaPlayer.Play(ms_oActiveMenu.GetTagAtIndex(m_nCurrentPlaylistIndex) as Song);
                m_fTimeSinceSongPlayRequest = 0.0f;
                m_bSongPlayRequested = true;
            }
        }

        /// <summary>
        /// Moves to the next song by play mode. Normal steps by one and wraps, so index 4 of 5 goes
        /// to 0; Shuffle raises the seed and draws a new index from a fresh generator; Repeat keeps
        /// the index. With no playlist, or an empty one, the MediaPlayer's own queue moves on
        /// instead.
        /// </summary>
        public void NextSong()
        {
            if (ms_oCurrentPlaylist != null && ms_oCurrentPlaylist.Count > 0)
            {
                switch (m_ePlayMode)
                {
                    case PlayMode.Normal:
                        m_nCurrentPlaylistIndex++;
                        if (m_nCurrentPlaylistIndex >= ms_oCurrentPlaylist.Count)
                        {
                            m_nCurrentPlaylistIndex = 0;
                        }
                        break;
                    case PlayMode.Shuffle:
                        // Reseeding from a counter makes the shuffle order repeatable: seed S+1
                        // always draws the same index for the same playlist length, which lets
                        // PreviousSong go back by using seed S again.
                        m_nCurrentRandomSeed++;
                        m_oSongShuffleObject = new Random(m_nCurrentRandomSeed);
                        m_nCurrentPlaylistIndex = m_oSongShuffleObject.Next(ms_oCurrentPlaylist.Count);
                        break;
                    case PlayMode.Repeat:
                        break;
                }
                // Keeps the index inside 0..Count-1, whatever value the switch left.
                if (m_nCurrentPlaylistIndex < 0)
                {
                    m_nCurrentPlaylistIndex = 0;
                }
                if (m_nCurrentPlaylistIndex >= ms_oCurrentPlaylist.Count)
                {
                    m_nCurrentPlaylistIndex = ms_oCurrentPlaylist.Count - 1;
                }

                MediaPlayer.Play(ms_oCurrentPlaylist[m_nCurrentPlaylistIndex]);
            }
            else
            {
                MediaPlayer.MoveNext();
            }

            // Even the MoveNext path counts as a request, so a song that does not start is still
            // timed out.
            m_fTimeSinceSongPlayRequest = 0.0f;
            m_bSongPlayRequested = true;
        }

        /// <summary>
        /// Mirror of NextSong. Normal steps down and wraps to the last song, so index 0 of 5 goes
        /// to 4; Shuffle lowers the seed; Repeat keeps the index. With no playlist the
        /// MediaPlayer's queue moves back.
        /// </summary>
        public void PreviousSong()
        {
            if (ms_oCurrentPlaylist != null)
            {
                switch (m_ePlayMode)
                {
                    case PlayMode.Normal:
                        m_nCurrentPlaylistIndex--;
                        if (m_nCurrentPlaylistIndex < 0)
                        {
                            m_nCurrentPlaylistIndex = ms_oCurrentPlaylist.Count - 1;
                        }
                        break;
                    case PlayMode.Shuffle:
                        m_nCurrentRandomSeed--;
                        m_oSongShuffleObject = new Random(m_nCurrentRandomSeed);
                        m_nCurrentPlaylistIndex = m_oSongShuffleObject.Next(ms_oCurrentPlaylist.Count);
                        break;
                    case PlayMode.Repeat:
                        break;
                }
                if (m_nCurrentPlaylistIndex < 0)
                {
                    m_nCurrentPlaylistIndex = 0;
                }
                if (m_nCurrentPlaylistIndex >= ms_oCurrentPlaylist.Count)
                {
                    m_nCurrentPlaylistIndex = ms_oCurrentPlaylist.Count - 1;
                }

                MediaPlayer.Play(ms_oCurrentPlaylist[m_nCurrentPlaylistIndex]);
            }
            else
            {
                MediaPlayer.MovePrevious();
            }

            m_fTimeSinceSongPlayRequest = 0.0f;
            m_bSongPlayRequested = true;
        }
        #region Menu Control
        /// <summary>
        /// Goes back one menu level: the parent slides in, the current menu slides out, and its
        /// back link is cleared so the chain does not keep it.
        /// </summary>
        private void RestorePreviousMenu()
        {
            if (ms_oActiveMenu.PreviousMenu != null)
            {
                RollingMenu oMenu = ms_oActiveMenu.PreviousMenu;
                oMenu.FadeIn(SlideDirection.Left);
                ms_oActiveMenu.FadeOut(SlideDirection.Left);
                ms_oActiveMenu.PreviousMenu = null;
                ms_oActiveMenu = oMenu;
            }
        }

        /// <summary>
        /// Opens a menu. With none open it only fades in; otherwise the new menu records the open
        /// one as PreviousMenu and both slide the same way, left for right-aligned menus and right
        /// for the rest.
        /// </summary>
        public void SetActiveMenu(RollingMenu oMenu)
        {
            if (ms_oActiveMenu == null)
            {
                ms_oActiveMenu = oMenu;
                if (ms_oActiveMenu.RollingMenuAlignment == RollingMenuAlignment.ScreenRight)
                {
                    ms_oActiveMenu.FadeIn(SlideDirection.Left);
                }
                else
                {
                    ms_oActiveMenu.FadeIn(SlideDirection.Right);
                }
            }
            else
            {
                // The link set here is what RestorePreviousMenu and the B button follow back.
                oMenu.PreviousMenu = ms_oActiveMenu;
                ms_oActiveMenu = oMenu;

                if (ms_oActiveMenu.RollingMenuAlignment == RollingMenuAlignment.ScreenRight)
                {
                    ms_oActiveMenu.FadeIn(SlideDirection.Left);
                    if (ms_oActiveMenu.PreviousMenu != null)
                    {
                        ms_oActiveMenu.PreviousMenu.FadeOut(SlideDirection.Left);
                    }
                }
                else
                {
                    ms_oActiveMenu.FadeIn(SlideDirection.Right);
                    if (ms_oActiveMenu.PreviousMenu != null)
                    {
                        ms_oActiveMenu.PreviousMenu.FadeOut(SlideDirection.Right);
                    }
                }
            }

        }

        /// <summary>
        /// Slides the active menu off toward its own edge and clears the active reference. Menus
        /// lower in the chain are not touched by this call.
        /// </summary>
        private void CloseActiveMenu()
        {
            if (ms_oActiveMenu != null)
            {
                if (ms_oActiveMenu.RollingMenuAlignment == RollingMenuAlignment.ScreenRight)
                {
                    ms_oActiveMenu.FadeOut(SlideDirection.Right);
                }
                else
                {
                    ms_oActiveMenu.FadeOut(SlideDirection.Left);
                }
                ms_oActiveMenu = null;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
