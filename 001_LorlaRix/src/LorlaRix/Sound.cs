/*
 * Wraps the XACT audio engine, wave bank and sound bank kept on GameCore, plus the Default and
 * Music categories, behind static calls. Initialize must run before any cue is played, because
 * every play call reaches through those GameCore objects. The nested Music class keeps a looping
 * title cue and a rotating game playlist, both advanced by polling and restarted whenever the
 * current cue is no longer playing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace LorlaRix
{
    public static class Sound
    {
        public static class Music
        {
            /// <summary>
            /// Starts the first song when no cue exists, and otherwise advances and wraps once the
            /// current cue stops. With three songs, finishing index 2 gives 3, which wraps to 0.
            /// GameSongs needs at least one entry, or the list index throws.
            /// </summary>
            public static void UpdateGameSong()
            {
                if (GameSongCue == null)
                {
                    GameSongIndex = 0;
                    GameSongCue = Sound.GetAndPlayCue(GameSongs[GameSongIndex]);
                }
                else
                {
                    if (GameSongCue.IsPlaying == false || GameSongCue.IsStopped == true)
                    {
                        GameSongIndex++;
                        if (GameSongIndex >= GameSongs.Count)
                        {
                            GameSongIndex = 0;
                        }
                        GameSongCue = Sound.GetAndPlayCue(GameSongs[GameSongIndex]);
                    }
                }
                
            }

            /// <summary>
            /// A fresh cue is fetched each time the title song ends, so the title song loops for as
            /// long as this is polled.
            /// </summary>
            public static void UpdateTitleSong()
            {
                if (TitleSongCue == null)
                {
                    TitleSongCue = Sound.GetAndPlayCue(TitleSong);
                }
                else
                {
                    if (TitleSongCue.IsPlaying == false || TitleSongCue.IsStopped == true)
                    {
                        TitleSongCue = Sound.GetAndPlayCue(TitleSong);
                    }
                }
                
            }

            public static string TitleSong = "";
            public static Cue TitleSongCue = null;

            public static readonly List<string> GameSongs = new List<string>();
            public static Cue GameSongCue = null;
            private static int GameSongIndex = 0;
        }

        public static AudioCategory DefaultCategory
        {
            get { return mDefaultCategory; }
        }
        public static AudioCategory MusicCategory
        {
            get { return mMusicCategory; }
        }

        public static bool SoundMuted
        {
            get
            {
                return ms_bSoundMuted;
            }
            set
            {
                // Only acts on a real change, and sets both categories to exactly 0 or 1,
                // replacing any other volume set on them.
                if (ms_bSoundMuted != value)
                {
                    ms_bSoundMuted = value;

                    if (ms_bSoundMuted == true)
                    {
                        DefaultCategory.SetVolume(0.0f);
                        MusicCategory.SetVolume(0.0f);
                    }
                    else
                    {
                        DefaultCategory.SetVolume(1.0f);
                        MusicCategory.SetVolume(1.0f);
                    }
                }
            }
        }



        public static void Initialize(string szAudioProjectName)
        {
            // Paths are built from the project name: "Game" gives Content\Audio\Game.xgs, .xwb and
            // .xsb. The engine is created first because both banks take it as an argument.
            GameCore.mAudioEngine = new AudioEngine("Content\\Audio\\" + szAudioProjectName + ".xgs");
            GameCore.mWaveBank = new WaveBank(GameCore.mAudioEngine, "Content\\Audio\\" + szAudioProjectName + ".xwb");
            GameCore.mSoundBank = new SoundBank(GameCore.mAudioEngine, "Content\\Audio\\" + szAudioProjectName + ".xsb");

            mDefaultCategory = GameCore.mAudioEngine.GetCategory("Default");
            mMusicCategory = GameCore.mAudioEngine.GetCategory("Music");

            // Applies the stored mute flag to the freshly fetched categories, so they start out
            // matching it.
            if (ms_bSoundMuted == true)
            {
                DefaultCategory.SetVolume(0.0f);
                MusicCategory.SetVolume(0.0f);
            }
            else
            {
                DefaultCategory.SetVolume(1.0f);
                MusicCategory.SetVolume(1.0f);
            }
        }

        public static void PlayCue(string cueName)
        {
            GameCore.mSoundBank.PlayCue(cueName);
        }

        /// <summary>
        /// Returns the playing Cue so callers such as Music can poll IsPlaying and IsStopped;
        /// PlayCue gives no handle back.
        /// </summary>
        public static Cue GetAndPlayCue(string cueName)
        {
            Cue cue = GameCore.mSoundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }

        private static bool ms_bSoundMuted = false;

        private static AudioCategory mDefaultCategory;
        private static AudioCategory mMusicCategory;
    }
}
