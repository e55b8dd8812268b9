using System;
using System.IO;
using System.Reflection;
using Gravity;
using Gravity.Editing;
using Gravity.Game_Objects;
using Gravity.Visualization.Visualizers;
using LorlaRix;
using LorlaRix.GUI;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace IrisFreestyle.Tests
{
    // The music jobs: the visualizer moves with the song, choosing the music source and browsing the library,
    // with the music folder of the fixture holding Music/tone.ogg ("Tone" by "Alpha Artist" on "Alpha Album", a 440 Hz tone)
    // and Music/silence.ogg ("Silence" by "Beta Artist" on "Beta Album").
    // The player types of the media stand-in share their names with MonoGame's, so they are reached by reflection here.
    [Collection("Program")]
    public class MediaJobsTests
    {
        private const BindingFlags mc_ePrivate = BindingFlags.Instance | BindingFlags.NonPublic;
        private const BindingFlags mc_ePrivateStatic = BindingFlags.Static | BindingFlags.NonPublic;
        private static readonly Type ms_oMediaPlayerType = typeof(VisualizerScreen).Assembly.GetType("Microsoft.Xna.Framework.Media.MediaPlayer");
        /// <summary>
        /// The titles of the built-in songs; PlayingSong is checked against these.
        /// </summary>
        private static readonly string[] ms_aszSoundtrack = { "Ballistic", "Endurance" };

        private readonly ProgramFixture m_oFixture;

        public MediaJobsTests(ProgramFixture oFixture)
        {
            m_oFixture = oFixture;
        }

        private GravityCore Core
        {
            get { return m_oFixture.Core; }
        }

        private VisualizerScreen Visualizer
        {
            get { return Core.mVisualizerScreen; }
        }

        [Fact]
        public void SelectMediaSource_SoundtrackHelpEmptyFolderThenTheLibraryShuffled()
        {
            // Each test starts on the main menu that the one before left shown.
            Assert.True(m_oFixture.MainMenuShown);
            // An empty folder makes the library load find no songs.
            foreach (string szFile in Directory.GetFiles(m_oFixture.MusicFolder))
                File.Delete(szFile);

            // "G! Soundtrack" plays a built-in song and returns to the main menu
            ChooseMainMenuItem("Select Media Source");
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mSelectMediaSourceScreen)));
            ChooseItem(Core.mSelectMediaSourceScreen, "G! Soundtrack");
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown));
            Assert.Contains(PlayingSong(), ms_aszSoundtrack);
            // The album label names the soundtrack itself.
            Assert.Equal("G! Soundtrack", VisualizerLabel("m_oLblAlbum").Text);

            // RightShift opens Media Help, which goes back to the sources
            ChooseMainMenuItem("Select Media Source");
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mSelectMediaSourceScreen)));
            m_oFixture.Press(Keys.RightShift);
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mMediaHelpScreen)));
            m_oFixture.Press(Keys.Enter);
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mSelectMediaSourceScreen)));

            // The local library of an empty folder: Loading Media, then "no music found", then the soundtrack
            ChooseItem(Core.mSelectMediaSourceScreen, Strings.XboxMediaSource);
            Assert.True(m_oFixture.RunUntil(() => Visualizer.Overlay == Core.mLoadingMediaScreen));
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mNoMediaFoundScreen)));
            Assert.Equal(0, VisualizerScreen.ms_oMediaLibrary.Songs.Count);
            m_oFixture.Press(Keys.Enter);
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown));
            Assert.Contains(PlayingSong(), ms_aszSoundtrack);

            // The local library of the music folder: Loading Media, "loaded", and a song of the folder plays (shuffle)
            CopyMusic();
            ChooseMainMenuItem("Select Media Source");
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mSelectMediaSourceScreen)));
            ChooseItem(Core.mSelectMediaSourceScreen, Strings.XboxMediaSource);
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mLoadingMediaScreen)));
            Label oStatus = (Label)typeof(LoadingMediaScreen).GetField("m_oLblStatus", mc_ePrivate).GetValue(Core.mLoadingMediaScreen);
            // This also ends if the screen closes, so a missing message fails on the next line
            // instead of timing out here.
            Assert.True(m_oFixture.RunUntil(() => oStatus.Text == "Your Media Library has been Loaded!" || !IsOpen(Core.mLoadingMediaScreen)));
            Assert.Equal("Your Media Library has been Loaded!", oStatus.Text);
            // A song must be playing, not just the main menu back, before the library is checked.
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown && PlayingSong() != null));
            Assert.Equal(2, VisualizerScreen.ms_oMediaLibrary.Songs.Count);
            Assert.Contains(PlayingSong(), new[] { "Tone", "Silence" });
            Assert.Equal(PlayingSong(), VisualizerLabel("m_oLblTitle").Text);
            Assert.Equal(PlayMode.Shuffle, Visualizer.m_ePlayMode);
            // left so: the library of the music folder loaded and shuffling, the main menu on New Game
            FocusItem(Core.mMainMenuScreen, "New Game");
        }

        [Fact]
        public void Visualizer_MovesWithAPlayingSong_ShowsItsTags_SkipsASongThatCannotPlay_AndStaysStillOnTheSoundtrack()
        {
            Assert.True(m_oFixture.MainMenuShown);
            LoadLibrary();
            string szSilence = Path.Combine(m_oFixture.MusicFolder, "silence.ogg");
            try
            {
                // In order (the library's songs sorted by title: Silence, Tone), on to the tone
                Visualizer.m_ePlayMode = PlayMode.Normal;
                // In title order, one NextSong from Silence lands on Tone.
                if (PlayingSong() != "Tone")
                    Visualizer.NextSong();
                Assert.True(m_oFixture.RunUntil(() => PlayingSong() == "Tone", 3));

                // Artist, album and title fade in; the controllers and the oscilloscope samples move
                Assert.True(m_oFixture.RunUntil(() => VisualizerLabel("m_oLblTitle").Opacity == 1.0f, 3));
                Assert.Equal("Alpha Artist", VisualizerLabel("m_oLblArtist").Text);
                Assert.Equal("Alpha Album", VisualizerLabel("m_oLblAlbum").Text);
                Assert.Equal("Tone", VisualizerLabel("m_oLblTitle").Text);
                // All three must move together: the power and mid-frequency controllers, and a
                // sample above 0.1.
                Assert.True(m_oFixture.RunUntil(() => Controller("Power").m_Value > 0.0f && Controller("Mid Freq").m_Value > 0.0f && MaxSample() > 0.1f, 3));

                // A song whose file has gone: "Song Not Found!" after 5 s, the next song after 7 s
                File.Delete(szSilence);
                Visualizer.NextSong();
                Assert.True(m_oFixture.RunUntil(() => VisualizerLabel("m_oLblTimeOut").Opacity > 0.0f, 15));
                // Nothing plays while the time-out label is up.
                Assert.Null(PlayingSong());
                Assert.Equal("Silence", VisualizerLabel("m_oLblTitle").Text);
                Assert.Equal(Strings.InfoSongNotFound, VisualizerLabel("m_oLblTimeOut").Text);
                // The missing song is skipped and Tone plays again.
                Assert.True(m_oFixture.RunUntil(() => PlayingSong() == "Tone", 10));
                Assert.True(m_oFixture.RunUntil(() => VisualizerLabel("m_oLblTimeOut").Opacity == 0.0f, 3));
            }
            finally
            {
                // Runs even when an assert fails, so later tests still find both songs.
                CopyMusic();
                // Shuffle is the mode a library load leaves, as the first test checks.
                Visualizer.m_ePlayMode = PlayMode.Shuffle;
            }

            // The built-in soundtrack (silent placeholders, their dither under -80 dB): nothing moves
            Visualizer.PlayDjSelverixDemo();
            Assert.True(m_oFixture.RunUntil(() => Array.IndexOf(ms_aszSoundtrack, PlayingSong()) >= 0, 3));
            // Half a second passes before the first check, then ten checks follow 0.05 apart.
            m_oFixture.RunFor(0.5);
            for (int i = 0; i < 10; i++)
            {
                m_oFixture.RunFor(0.05);
                Assert.Equal(0.0f, Controller("Power").m_Value);
                // -80 dB is an amplitude of 0.0001, a tenth of this 0.001 bound.
                Assert.True(MaxSample() < 0.001f);
            }
            Assert.True(m_oFixture.MainMenuShown);
            // left so: the library loaded, the soundtrack playing
        }

        [Fact]
        public void MediaBrowser_OpensWithYDuringAGame_ArtistAlbumSongsPlayASelection_PlayAll_BackspaceBack()
        {
            Assert.True(m_oFixture.MainMenuShown);
            LoadLibrary();
            int[] anAccomplishments;
            // A game can change Tester's accomplishments, so a copy is kept and put back in the
            // finally; the clone keeps later changes to the stored array out of the copy.
            int[] anSaved = Globals.mGameConfig.AccompDict.TryGetValue("Tester", out anAccomplishments) ? (int[])anAccomplishments.Clone() : null;
            try
            {
                StartGameByKeys();

                // Y (~) opens All Media over the running game
                m_oFixture.Press(Keys.OemTilde);
                RollingMenu oMediaMenu = (RollingMenu)typeof(VisualizerScreen).GetField("ms_oMediaMenu", mc_ePrivateStatic).GetValue(null);
                Assert.Same(oMediaMenu, ActiveMenu());

                // Artists -> the folder's two artists
                AssertMenuShows(oMediaMenu, "Artists", "Albums", "Songs", "Genres", "Playlists", "Play All Songs", "Play the Garvaren Demo", "Now Playing");
                m_oFixture.Press(Keys.Enter);
                Assert.Same(VisualizerScreen.ms_oAllArtistsMenu, ActiveMenu());
                AssertMenuShows(VisualizerScreen.ms_oAllArtistsMenu, "Alpha Artist", "Beta Artist");

                // Alpha Artist -> its album -> its song, played
                m_oFixture.Press(Keys.Enter);
                RollingMenu oArtistMenu = (RollingMenu)typeof(VisualizerScreen).GetField("m_oArtistMenu", mc_ePrivate).GetValue(Visualizer);
                Assert.Same(oArtistMenu, ActiveMenu());
                Assert.Equal("Alpha Artist", oArtistMenu.Title);
                AssertMenuShows(oArtistMenu, "Alpha Album");
                m_oFixture.Press(Keys.Enter);
                RollingMenu oSongsMenu = (RollingMenu)typeof(VisualizerScreen).GetField("m_oSongsMenu", mc_ePrivate).GetValue(Visualizer);
                Assert.Same(oSongsMenu, ActiveMenu());
                Assert.Equal("Alpha Album", oSongsMenu.Title);
                AssertMenuShows(oSongsMenu, "Tone");
                // If Tone is already playing, the demo is started first, so the wait below shows
                // that the Enter started Tone.
                if (PlayingSong() == "Tone")
                {
                    Visualizer.PlayDjSelverixDemo();
                    Assert.True(m_oFixture.RunUntil(() => PlayingSong() != "Tone", 3));
                }
                m_oFixture.Press(Keys.Enter);
                Assert.True(m_oFixture.RunUntil(() => PlayingSong() == "Tone", 3));

                // Backspace twice: back to All Artists; Beta Artist, RightShift: Play All of that artist
                m_oFixture.Press(Keys.Back);
                Assert.Same(oArtistMenu, ActiveMenu());
                m_oFixture.Press(Keys.Back);
                Assert.Same(VisualizerScreen.ms_oAllArtistsMenu, ActiveMenu());
                m_oFixture.RunFor(0.5);
                m_oFixture.Press(Keys.Down);
                m_oFixture.RunFor(0.5);
                // Index 1 is Beta Artist, the second entry shown.
                Assert.Equal(1, VisualizerScreen.ms_oAllArtistsMenu.CurrentIndex);
                m_oFixture.Press(Keys.RightShift);
                // Beta Artist's only song is Silence.
                Assert.True(m_oFixture.RunUntil(() => PlayingSong() == "Silence", 3));

                // Backspace twice: All Media, then closed
                m_oFixture.Press(Keys.Back);
                Assert.Same(oMediaMenu, ActiveMenu());
                m_oFixture.Press(Keys.Back);
                // No active menu means the browser is closed.
                Assert.Null(ActiveMenu());
            }
            finally
            {
                // The game is ended only if it still runs, so a test that failed before starting
                // one does not fail again here.
                if (Globals.GameStarted)
                    EndGame();
                Globals.mGameConfig.AccompDict.Remove("Tester");
                if (anSaved != null)
                    Globals.mGameConfig.AccompDict.Add("Tester", anSaved);
                // Queues for all four players are cleared, not just player one's.
                for (int i = 0; i < 4; i++)
                    Accomplishments.AccompQueue[i].Clear();
            }
            Assert.True(m_oFixture.MainMenuShown);
            // left so: the library loaded, "Silence" playing in its artist's songs
        }

        [Fact]
        public void PlayAll_BeforeTheLibraryLoads_OrOfAnEmptyPlaylistWhenTheSongEnds_LeavesTheMusicGoing()
        {
            Assert.True(m_oFixture.MainMenuShown);
            string szEmpty = Path.Combine(m_oFixture.MusicFolder, "Empty.m3u");
            // Kept so the loaded library's songs can be put back after simulating none.
            object oAllSongs = VisualizerScreen.ms_oAllSongsMenu.SourceCollection;
            try
            {
                // All Media's "Play All Songs" with no library loaded: the soundtrack plays on
                Visualizer.PlayDjSelverixDemo();
                VisualizerScreen.ms_oAllSongsMenu.SourceCollection = null;
                // Index 5 is "Play All Songs" in the All Media list: Artists, Albums, Songs,
                // Genres, Playlists, Play All Songs.
                MenuItemActivated("m_oMediaMenu_MenuItemActivated", 5, null);
                m_oFixture.RunFor(0.5);
                Assert.Contains(PlayingSong(), ms_aszSoundtrack);
                VisualizerScreen.ms_oAllSongsMenu.SourceCollection = oAllSongs;

                // Play All of an empty playlist, and the library's song that was playing ends: the player moves on
                File.WriteAllText(szEmpty, "");
                LoadLibrary();
                Visualizer.NextSong();
                m_oFixture.RunFor(0.5);
                Assert.NotNull(PlayingSong());
                MenuItemActivated("m_oAllPlaylistsMenu_MenuItemActivatedSecondary", 0, VisualizerScreen.ms_oMediaLibrary.Playlists[0]);
                // Stopping the player stands for the song ending; a second later the main menu
                // must still be shown.
                ms_oMediaPlayerType.GetMethod("Stop").Invoke(null, null);
                m_oFixture.RunFor(1.0);
                Assert.True(m_oFixture.MainMenuShown);
            }
            finally
            {
                // The playlist is removed and the library loaded again, so later tests see only
                // the two songs.
                File.Delete(szEmpty);
                LoadLibrary();
            }
            // left so: the library loaded and shuffling
        }

        #region Helpers

        private void MenuItemActivated(string szHandler, int nIndex, object oTag)
        {
            // The handlers take the item index and its tag.
            typeof(VisualizerScreen).GetMethod(szHandler, mc_ePrivate).Invoke(Visualizer, new object[] { nIndex, oTag });
        }

        private void CopyMusic()
        {
            // Only .ogg files are copied, and only when missing, since File.Copy without overwrite
            // throws on an existing file.
            foreach (string szFile in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Music"), "*.ogg"))
            {
                if (!File.Exists(Path.Combine(m_oFixture.MusicFolder, Path.GetFileName(szFile))))
                    File.Copy(szFile, Path.Combine(m_oFixture.MusicFolder, Path.GetFileName(szFile)));
            }
        }

        /// <summary>Loads the music folder as the Loading Media screen does and waits for the shuffle to start.</summary>
        private void LoadLibrary()
        {
            CopyMusic();
            VisualizerScreen.LoadMedia(LoadingMediaScreen.ms_oTargetMediaSource);
            // The library must exist, be unlocked and have started a song before the count is
            // read.
            Assert.True(m_oFixture.RunUntil(() => VisualizerScreen.ms_oMediaLibrary != null && !VisualizerScreen.ms_bIsMediaLibraryLocked && PlayingSong() != null));
            Assert.Equal(2, VisualizerScreen.ms_oMediaLibrary.Songs.Count);
        }

        /// <summary>The title of the song the media stand-in is playing; null when it is not playing.</summary>
        private static string PlayingSong()
        {
            // State is compared by name because its enum type is only reached by reflection.
            if (ms_oMediaPlayerType.GetProperty("State").GetValue(null).ToString() != "Playing")
                return null;
            // dynamic reads ActiveSong.Name without the queue's type at compile time.
            dynamic oQueue = ms_oMediaPlayerType.GetProperty("Queue").GetValue(null);
            return oQueue.ActiveSong.Name;
        }

        private Label VisualizerLabel(string szField)
        {
            return (Label)typeof(VisualizerScreen).GetField(szField, mc_ePrivate).GetValue(Visualizer);
        }

        private static Controller Controller(string szName)
        {
            return CustomVis.Controllers.Find(oController => oController.m_Name == szName);
        }

        /// <summary>The loudest of the samples the active visualizer's widgets (oscilloscopes) draw.</summary>
        private float MaxSample()
        {
            float fMax = 0.0f;
            // Absolute values, so that negative samples count as loudness too.
            foreach (float fSample in ((CustomVis)Visualizer.m_oActiveVisualizer).m_oControllerDataSet.m_oVisData.Samples)
                fMax = Math.Max(fMax, Math.Abs(fSample));
            return fMax;
        }

        private static RollingMenu ActiveMenu()
        {
            return (RollingMenu)typeof(VisualizerScreen).GetField("ms_oActiveMenu", mc_ePrivateStatic).GetValue(null);
        }

        /// <summary>Waits until the menu has faded in and shown all its entries, and compares them.</summary>
        private void AssertMenuShows(RollingMenu oMenu, params string[] aszEntries)
        {
            // Entries are only complete after the fade-in and loading finish.
            Assert.True(m_oFixture.RunUntil(() => oMenu.Opacity == 1.0f && oMenu.AreAllEntriesLoaded(), 3));
            Assert.Equal(aszEntries, oMenu.Entries);
        }

        private static bool IsOpen(Screen oScreen)
        {
            // A screen that is still opening or closing does not count as open.
            return GravityCore.Instance.mVisualizerScreen.Overlay == oScreen && oScreen.ScreenState == ScreenState.Open;
        }

        private void ChooseMainMenuItem(string szItem)
        {
            // The menu can be shown while it is still fading; keys are only sent once it is Open.
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown && Core.mMainMenuScreen.ScreenState == ScreenState.Open));
            ChooseItem(Core.mMainMenuScreen, szItem);
        }

        /// <summary>Moves the focus of the screen's frame down (or up) to the item and presses Enter.</summary>
        private void ChooseItem(Screen oScreen, string szItem)
        {
            FocusItem(oScreen, szItem);
            m_oFixture.Press(Keys.Enter);
        }

        private void FocusItem(Screen oScreen, string szItem)
        {
            Frame oFrame = (Frame)oScreen.GetType().GetField("m_oMainFrame", mc_ePrivate).GetValue(oScreen);
            Keys eKey = Keys.Down;
            // Goes down until focus stops moving, then up, so items above the start are still
            // reached; at most 24 presses.
            for (int i = 0; i < 24 && ((Label)oFrame.FocusedControl).Text.Trim() != szItem; i++)
            {
                Control oBefore = oFrame.FocusedControl;
                m_oFixture.Press(eKey);
                if (oFrame.FocusedControl == oBefore)
                    eKey = Keys.Up;
            }
            Assert.Equal(szItem, ((Label)oFrame.FocusedControl).Text.Trim());
        }

        /// <summary>New Game (declining How to Play), the focused difficulty, player 1: until the match runs with no menu up.</summary>
        private void StartGameByKeys()
        {
            ChooseMainMenuItem("New Game");
            // The How to Play prompt does not always appear, so either outcome is awaited.
            Assert.True(m_oFixture.RunUntil(() => Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible || IsOpen(Core.mSelectDifficultyScreen)));
            if (Core.mMainMenuScreen.mShowHowToPlayPrompt.Visible)
            {
                m_oFixture.RunFor(0.7);
                m_oFixture.Press(Keys.Back);
            }
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mSelectDifficultyScreen)));
            // Enter takes whichever difficulty is focused.
            m_oFixture.Press(Keys.Enter);
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mPlayerSelectScreen)));
            m_oFixture.RunFor(1.0);
            m_oFixture.Press(Keys.Enter);
            // The match counts as started only when it is in progress with no overlay up.
            Assert.True(m_oFixture.RunUntil(() => Visualizer.Overlay == null && GravityGame.ms_eMainGameState == GravityMainGameState.InProgress));
        }

        /// <summary>Ends the match as its players' deaths do; Backspace on the results goes back to the main menu.</summary>
        private void EndGame()
        {
            foreach (PlayerWell oPlayer in GravityGame.ms_oPlayerWells)
            {
                // Only living players hold tokens to remove.
                if (oPlayer.bIsAlive)
                    oPlayer.RemoveTokens(oPlayer.m_nNumTokens, false);
            }
            Assert.True(m_oFixture.RunUntil(() => IsOpen(Core.mGameResultsScreen), 30));
            m_oFixture.Press(Keys.Back);
            Assert.True(m_oFixture.RunUntil(() => m_oFixture.MainMenuShown && Core.mMainMenuScreen.ScreenState == ScreenState.Open));
            // The results screen and Backspace must also clear GameStarted.
            Assert.False(Globals.GameStarted);
        }

        #endregion
    }
}
