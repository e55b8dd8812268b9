// Stand-in for the Xbox 360 media library and player: plays a Song by decoding its Ogg Vorbis file with NVorbis into a
// MonoGame DynamicSoundEffectInstance (16-bit PCM, the file's rate, mono or stereo). The instance asks for more PCM from
// FrameworkDispatcher.Update, i.e. on the game thread once a frame (Game.Tick calls it), so the events are raised there too.
// The mono mix of every submitted buffer is kept, so GetVisualizationData can analyse what is being heard now.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer
    {
        private const int mc_nBufferFrames = 8192;      // about 0.19 s a buffer at 44.1 kHz; MonoGame keeps 3 queued
        private const int mc_nHistoryFrames = 65536;    // a power of two, well over the 3 queued buffers

        private static readonly object ms_oLock = new object();
        private static readonly MediaQueue ms_oQueue = new MediaQueue();
        private static readonly SpectrumAnalyzer ms_oAnalyzer = new SpectrumAnalyzer();
        private static MediaState ms_eState = MediaState.Stopped;
        private static float ms_fVolume = 1.0f;
        private static bool ms_bIsMuted;
        private static bool ms_bIsRepeating;
        private static bool ms_bIsVisualizationEnabled;

        // The song being played.
        private static NVorbis.VorbisReader ms_oReader;
        private static Microsoft.Xna.Framework.Audio.DynamicSoundEffectInstance ms_oInstance;
        private static int ms_nSampleRate;
        private static int ms_nSourceChannels;
        private static int ms_nOutputChannels;
        private static bool ms_bEndOfSong;
        private static float[] ms_afDecoded = new float[mc_nBufferFrames * 2];
        private static byte[] ms_abPcm = new byte[mc_nBufferFrames * 2 * 2];

        // What has been submitted, and a clock for how much of it has been heard.
        private static readonly float[] ms_afHistory = new float[mc_nHistoryFrames];
        private static long ms_nSubmittedFrames;
        private static long ms_nClockBaseFrames;
        private static readonly Stopwatch ms_oClock = new Stopwatch();

        // MonoGame's audio objects belong to the thread that plays (the game thread); other threads leave work for it.
        private static int ms_nAudioThreadId;
        private static bool ms_bInsideBufferNeeded;
        private static bool ms_bStopPending;
        private static bool ms_bSongChangedPending;
        private static bool ms_bStateChangedPending;
        private static readonly List<Microsoft.Xna.Framework.Audio.DynamicSoundEffectInstance> ms_oRetiredInstances =
            new List<Microsoft.Xna.Framework.Audio.DynamicSoundEffectInstance>();

        public static event EventHandler ActiveSongChanged;
        public static event EventHandler MediaStateChanged;

        /// <summary>Always true: no other program plays music here.</summary>
        public static bool GameHasControl
        {
            get { return true; }
        }

        public static bool IsVisualizationEnabled
        {
            get { return ms_bIsVisualizationEnabled; }
            set { ms_bIsVisualizationEnabled = value; }
        }

        /// <summary>When the last song of the queue ends, start the queue again.</summary>
        public static bool IsRepeating
        {
            get { return ms_bIsRepeating; }
            set { ms_bIsRepeating = value; }
        }

        public static bool IsMuted
        {
            get { return ms_bIsMuted; }
            set
            {
                lock (ms_oLock)
                {
                    ms_bIsMuted = value;
                    ApplyVolume();
                }
            }
        }

        /// <summary>0..1 (clamped).</summary>
        public static float Volume
        {
            get { return ms_fVolume; }
            set
            {
                lock (ms_oLock)
                {
                    ms_fVolume = Math.Max(0.0f, Math.Min(1.0f, value));
                    ApplyVolume();
                }
            }
        }

        public static MediaState State
        {
            get
            {
                Pump();
                lock (ms_oLock)
                {
                    return ms_eState;
                }
            }
        }

        public static TimeSpan PlayPosition
        {
            get
            {
                Pump();
                lock (ms_oLock)
                {
                    if (ms_eState == MediaState.Stopped || ms_nSampleRate == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds((double)GetHeardFrames() / ms_nSampleRate);
                }
            }
        }

        public static MediaQueue Queue
        {
            get { return ms_oQueue; }
        }

        public static void Play(Song oSong)
        {
            if (oSong == null)
            {
                throw new ArgumentNullException("song");
            }
            Pump();
            bool bStateChanged;
            lock (ms_oLock)
            {
                ms_nAudioThreadId = Thread.CurrentThread.ManagedThreadId;
                MediaState eOldState = ms_eState;
                ms_oQueue.SetSong(oSong);
                StartActiveSong();
                bStateChanged = ms_eState != eOldState;
            }
            RaiseEvents(true, bStateChanged);
        }

        public static void Stop()
        {
            Pump();
            bool bStateChanged;
            lock (ms_oLock)
            {
                bStateChanged = ms_eState != MediaState.Stopped;
                ms_eState = MediaState.Stopped;
                if (IsAudioThread())
                {
                    CloseSong();
                }
                else if (ms_oInstance != null)
                {
                    // Only OpenAL is touched here (thread-safe); the game thread finishes the stop in Pump.
                    ms_oInstance.Pause();
                    ms_oClock.Stop();
                    ms_bStopPending = true;
                }
            }
            RaiseEvents(false, bStateChanged);
        }

        public static void Pause()
        {
            Pump();
            bool bStateChanged = false;
            lock (ms_oLock)
            {
                if (ms_eState == MediaState.Playing)
                {
                    ms_oInstance.Pause();
                    ms_oClock.Stop();
                    ms_eState = MediaState.Paused;
                    bStateChanged = true;
                }
            }
            RaiseEvents(false, bStateChanged);
        }

        public static void Resume()
        {
            Pump();
            bool bStateChanged = false;
            lock (ms_oLock)
            {
                if (ms_eState == MediaState.Paused)
                {
                    ms_oInstance.Resume();
                    ms_oClock.Start();
                    ms_eState = MediaState.Playing;
                    bStateChanged = true;
                }
            }
            RaiseEvents(false, bStateChanged);
        }

        /// <summary>Plays the next song of the queue (after the last: the first).</summary>
        public static void MoveNext()
        {
            MoveBy(1);
        }

        /// <summary>Plays the previous song of the queue (before the first: the last).</summary>
        public static void MovePrevious()
        {
            MoveBy(-1);
        }

        /// <summary>Fills the data from the PCM being heard now; zeros when not playing or visualization is disabled.</summary>
        public static void GetVisualizationData(VisualizationData oData)
        {
            if (oData == null)
            {
                throw new ArgumentNullException("visualizationData");
            }
            Pump();
            lock (ms_oLock)
            {
                if (!ms_bIsVisualizationEnabled || ms_eState != MediaState.Playing || ms_oInstance == null)
                {
                    oData.Clear();
                    return;
                }
                ms_oAnalyzer.Analyze(ms_afHistory, GetHeardFrames(), ms_nSampleRate, oData);
            }
        }

        private static void MoveBy(int nStep)
        {
            Pump();
            bool bStateChanged;
            lock (ms_oLock)
            {
                if (ms_oQueue.Count == 0)
                {
                    return;
                }
                ms_nAudioThreadId = Thread.CurrentThread.ManagedThreadId;
                MediaState eOldState = ms_eState;
                ms_oQueue.Move(nStep);
                StartActiveSong();
                bStateChanged = ms_eState != eOldState;
            }
            RaiseEvents(true, bStateChanged);
        }

        /// <summary>Opens the queue's active song and starts it; a song that cannot be played leaves the player Stopped.</summary>
        private static void StartActiveSong()
        {
            CloseSong();
            Song oSong = ms_oQueue.ActiveSong;
            try
            {
                ms_oReader = new NVorbis.VorbisReader(oSong.FilePath);
                ms_nSampleRate = ms_oReader.SampleRate;
                ms_nSourceChannels = ms_oReader.Channels;
                ms_nOutputChannels = ms_nSourceChannels == 1 ? 1 : 2;
                if (ms_afDecoded.Length < mc_nBufferFrames * ms_nSourceChannels)
                {
                    ms_afDecoded = new float[mc_nBufferFrames * ms_nSourceChannels];
                }

                ms_oInstance = new Microsoft.Xna.Framework.Audio.DynamicSoundEffectInstance(ms_nSampleRate,
                    ms_nOutputChannels == 1 ? Microsoft.Xna.Framework.Audio.AudioChannels.Mono : Microsoft.Xna.Framework.Audio.AudioChannels.Stereo);
                ms_oInstance.BufferNeeded += OnBufferNeeded;
                ApplyVolume();

                Array.Clear(ms_afHistory, 0, mc_nHistoryFrames);
                for (int i = 0; i < 3 && !ms_bEndOfSong; i++)
                {
                    SubmitNextBuffer();
                }
                ms_oInstance.Play();
                ms_oClock.Restart();
                ms_eState = MediaState.Playing;
            }
            catch (Exception oException)
            {
                Console.Error.WriteLine("MediaPlayer: cannot play \"" + oSong.FilePath + "\": " + oException.Message);
                CloseSong();
                ms_eState = MediaState.Stopped;
            }
        }

        /// <summary>Stops and lets go of the song being played (audio thread only).</summary>
        private static void CloseSong()
        {
            if (ms_oInstance != null)
            {
                ms_oInstance.BufferNeeded -= OnBufferNeeded;
                ms_oInstance.Stop();
                if (ms_bInsideBufferNeeded)
                {
                    ms_oRetiredInstances.Add(ms_oInstance); // MonoGame still uses it until the event returns
                }
                else
                {
                    ms_oInstance.Dispose();
                }
                ms_oInstance = null;
            }
            if (ms_oReader != null)
            {
                ms_oReader.Dispose();
                ms_oReader = null;
            }
            ms_bStopPending = false;
            ms_bEndOfSong = false;
            ms_nSubmittedFrames = 0;
            ms_nClockBaseFrames = 0;
            ms_oClock.Reset();
        }

        /// <summary>Decodes and queues the next buffer of the song; at its end sets ms_bEndOfSong.</summary>
        private static void SubmitNextBuffer()
        {
            int nWanted = mc_nBufferFrames * ms_nSourceChannels;
            int nRead = 0;
            try
            {
                while (nRead < nWanted)
                {
                    int nCount = ms_oReader.ReadSamples(ms_afDecoded, nRead, nWanted - nRead);
                    if (nCount <= 0)
                    {
                        ms_bEndOfSong = true;
                        break;
                    }
                    nRead += nCount;
                }
            }
            catch (Exception)
            {
                ms_bEndOfSong = true; // a damaged file ends where it breaks
            }

            int nFrames = nRead / ms_nSourceChannels;
            if (nFrames == 0)
            {
                return;
            }

            int nByte = 0;
            for (int nFrame = 0; nFrame < nFrames; nFrame++)
            {
                int nBase = nFrame * ms_nSourceChannels;
                float fMono;
                if (ms_nSourceChannels == 1)
                {
                    fMono = ms_afDecoded[nBase];
                    nByte = WriteSample(fMono, nByte);
                }
                else if (ms_nSourceChannels == 2)
                {
                    fMono = 0.5f * (ms_afDecoded[nBase] + ms_afDecoded[nBase + 1]);
                    nByte = WriteSample(ms_afDecoded[nBase], nByte);
                    nByte = WriteSample(ms_afDecoded[nBase + 1], nByte);
                }
                else
                {
                    // more than two channels: every channel mixed into both speakers
                    fMono = 0.0f;
                    for (int nChannel = 0; nChannel < ms_nSourceChannels; nChannel++)
                    {
                        fMono += ms_afDecoded[nBase + nChannel];
                    }
                    fMono /= ms_nSourceChannels;
                    nByte = WriteSample(fMono, nByte);
                    nByte = WriteSample(fMono, nByte);
                }
                ms_afHistory[(ms_nSubmittedFrames + nFrame) & (mc_nHistoryFrames - 1)] = fMono;
            }

            ms_oInstance.SubmitBuffer(ms_abPcm, 0, nByte);
            ms_nSubmittedFrames += nFrames;
        }

        private static int WriteSample(float fValue, int nByte)
        {
            short nSample = (short)(Math.Max(-1.0f, Math.Min(1.0f, fValue)) * 32767.0f);
            ms_abPcm[nByte] = (byte)nSample;
            ms_abPcm[nByte + 1] = (byte)(nSample >> 8);
            return nByte + 2;
        }

        /// <summary>Raised by MonoGame on the game thread when the instance has fewer than 3 buffers queued.</summary>
        private static void OnBufferNeeded(object oSender, EventArgs oArgs)
        {
            bool bSongChanged = false;
            bool bStateChanged = false;
            lock (ms_oLock)
            {
                if (oSender != ms_oInstance || ms_eState != MediaState.Playing || ms_bStopPending)
                {
                    return;
                }
                ms_bInsideBufferNeeded = true;

                if (ms_oInstance.PendingBufferCount == 0)
                {
                    if (ms_bEndOfSong)
                    {
                        // the song has been heard to its end: next song of the queue, or stop
                        if (!ms_oQueue.IsLastSong || ms_bIsRepeating)
                        {
                            ms_oQueue.Move(1);
                            StartActiveSong();
                            bSongChanged = true;
                            bStateChanged = ms_eState != MediaState.Playing;
                        }
                        else
                        {
                            CloseSong();
                            ms_eState = MediaState.Stopped;
                            bStateChanged = true;
                        }
                    }
                    else
                    {
                        // the game thread was late and everything queued has been heard: the clock restarts from there
                        ms_nClockBaseFrames = ms_nSubmittedFrames;
                        ms_oClock.Restart();
                    }
                }
                if (!bSongChanged && ms_oInstance != null && !ms_bEndOfSong && ms_eState == MediaState.Playing)
                {
                    SubmitNextBuffer();
                }
            }
            try
            {
                RaiseEvents(bSongChanged, bStateChanged);
            }
            finally
            {
                lock (ms_oLock)
                {
                    ms_bInsideBufferNeeded = false;
                }
            }
        }

        /// <summary>How many frames of the song have been heard, by the clock, kept within what the instance reports.</summary>
        private static long GetHeardFrames()
        {
            long nHeard = ms_nClockBaseFrames + (long)(ms_oClock.Elapsed.TotalSeconds * ms_nSampleRate);
            long nAtLeast = ms_nSubmittedFrames - (long)ms_oInstance.PendingBufferCount * mc_nBufferFrames;
            if (nHeard < nAtLeast)
            {
                ms_nClockBaseFrames = nAtLeast;
                ms_oClock.Restart();
                nHeard = nAtLeast;
            }
            return Math.Min(nHeard, ms_nSubmittedFrames);
        }

        private static void ApplyVolume()
        {
            if (ms_oInstance != null)
            {
                ms_oInstance.Volume = ms_bIsMuted ? 0.0f : ms_fVolume;
            }
        }

        private static bool IsAudioThread()
        {
            return ms_nAudioThreadId == 0 || ms_nAudioThreadId == Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>On the game thread: finishes what other threads asked for and frees instances MonoGame no longer uses.</summary>
        private static void Pump()
        {
            bool bSongChanged;
            bool bStateChanged;
            lock (ms_oLock)
            {
                if (!IsAudioThread() || ms_bInsideBufferNeeded)
                {
                    return;
                }
                if (ms_bStopPending && ms_eState == MediaState.Stopped)
                {
                    CloseSong();
                }
                for (int i = 0; i < ms_oRetiredInstances.Count; i++)
                {
                    ms_oRetiredInstances[i].Dispose();
                }
                ms_oRetiredInstances.Clear();
                bSongChanged = ms_bSongChangedPending;
                bStateChanged = ms_bStateChangedPending;
                ms_bSongChangedPending = false;
                ms_bStateChangedPending = false;
            }
            RaiseEvents(bSongChanged, bStateChanged);
        }

        /// <summary>Raises the events on the game thread; from another thread they wait for the next Pump.</summary>
        private static void RaiseEvents(bool bSongChanged, bool bStateChanged)
        {
            lock (ms_oLock)
            {
                if (!IsAudioThread())
                {
                    ms_bSongChangedPending |= bSongChanged;
                    ms_bStateChangedPending |= bStateChanged;
                    return;
                }
            }
            if (bSongChanged && ActiveSongChanged != null)
            {
                ActiveSongChanged(null, EventArgs.Empty);
            }
            if (bStateChanged && MediaStateChanged != null)
            {
                MediaStateChanged(null, EventArgs.Empty);
            }
        }
    }
}
