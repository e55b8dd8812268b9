using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Gravity;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IrisFreestyle.Tests
{
    /// <summary>
    /// Starts the program (002's IrisFreestyle, on the game's code and content) once for the tests of the
    /// "Program" collection, with its storage and music folders in a temporary folder, and runs it frame by frame.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public readonly string StorageFolder;
        public readonly string MusicFolder;
        public readonly IrisFreestyle Program;

        /// <summary>
        /// Found by reflection because it is not public. If it is absent, this field is null and
        /// every Press and Hold throws on Invoke.
        /// </summary>
        private static readonly MethodInfo ms_oSetKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic);

        public ProgramFixture()
        {
            // A new folder per run, so no run reads storage or music left by another.
            string szRoot = Path.Combine(Path.GetTempPath(), "gravity-tests-" + Guid.NewGuid().ToString("N"));
            StorageFolder = Path.Combine(szRoot, "storage");
            MusicFolder = Path.Combine(szRoot, "music");
            Directory.CreateDirectory(MusicFolder);
            // The variables are read by the program, so they must be set before it is constructed.
            Environment.SetEnvironmentVariable("GRAVITY_STORAGE_DIR", StorageFolder);
            Environment.SetEnvironmentVariable("GRAVITY_MUSIC_DIR", MusicFolder);
            Environment.SetEnvironmentVariable("GRAVITY_GAMERTAG", "Tester");

            Program = new IrisFreestyle();
            // Allows up to 60 seconds, since content loading runs inside these frames.
            Assert.True(RunUntil(() => MainMenuShown, 60), "the main menu did not open over the visualizer");
        }

        public GravityCore Core
        {
            get { return Program; }
        }

        public bool MainMenuShown
        {
            // The main menu only counts while it is the overlay of the visualizer and the
            // visualizer is the current screen.
            get { return Core.mCurrentScreen != null && Core.mCurrentScreen == Core.mVisualizerScreen && Core.mVisualizerScreen.Overlay == Core.mMainMenuScreen; }
        }

        /// <summary>Runs frames until the condition holds (true) or the seconds are over (false).</summary>
        public bool RunUntil(Func<bool> oCondition, double fSeconds = 10)
        {
            Stopwatch oWatch = Stopwatch.StartNew();
            // The condition is checked before each frame, so one that already holds runs no frame
            // at all.
            while (!oCondition())
            {
                if (oWatch.Elapsed.TotalSeconds > fSeconds)
                    return false;
                Program.RunOneFrame();
                Thread.Sleep(2);
            }
            return true;
        }

        public void RunFor(double fSeconds)
        {
            Stopwatch oWatch = Stopwatch.StartNew();
            // The extra second keeps the timeout from ending the wait before the time is up.
            RunUntil(() => oWatch.Elapsed.TotalSeconds >= fSeconds, fSeconds + 1);
        }

        /// <summary>Holds the keys down for one frame and lets go, as a player's key press reaches the sensors.</summary>
        public void Press(params Keys[] aeKeys)
        {
            ms_oSetKeys.Invoke(null, new object[] { new List<Keys>(aeKeys) });
            Program.RunOneFrame();
            // Releasing the keys and running a second frame makes the press last exactly one
            // frame.
            ms_oSetKeys.Invoke(null, new object[] { new List<Keys>() });
            Program.RunOneFrame();
        }

        /// <summary>Holds the keys down for some seconds of frames and lets go, as a player holding keys.</summary>
        public void Hold(double fSeconds, params Keys[] aeKeys)
        {
            ms_oSetKeys.Invoke(null, new object[] { new List<Keys>(aeKeys) });
            RunFor(fSeconds);
            ms_oSetKeys.Invoke(null, new object[] { new List<Keys>() });
            Program.RunOneFrame();
        }

        public void Dispose()
        {
            Program.Dispose();
        }
    }

    /// <summary>
    /// Every class in the "Program" collection shares one fixture, and so one running program.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
