/*
 * Holds the cue names for game events and the helpers that play them. Nested static classes group
 * the names by game object. Initialize loads the audio engine, wave bank and sound bank into
 * GameCore and caches the "Default" category. Initialize must run before any playback or
 * DefaultCategory read, because both use what it stores.
 */
using LorlaRix;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Gravity.Visualization.Visualizers;

namespace Gravity
{
    public static class Sounds
    {
        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public static AudioCategory DefaultCategory
        {
            get { return mDefaultCategory; }
        }

        public static class Accomplishment
        {
            public const string AccomplishmentUnlocked = "Accomplishment";
        }

        public static class Button
        {
            public const string Click = "Button_Click";
            public const string RollOver = "Button_RollOver";
        }

        public static class Comet
        {
            public const string MergeIntoGravityWell = "CometMerge";
        }

        public static class GameToken
        {
            /// <summary>
            /// A null cue name marks an event with no sound. Both play helpers return early on
            /// null, so callers can pass these constants without checking.
            /// </summary>
            public const string Spawn = null;
            public const string PickedUp = "Pickup";
            public const string Multiplier = "Multiplier";
        }

        public static class GravityWell
        {
            public const string Spawn = "GravityWellSpawn";
            public const string Destroy = "GravityWellDie";
            public const string Merge = "Merge";
            public const string IdleLoop = null;
        }

        public static class Misc
        {
            public const string Beep = "Beep";
            public const string BeepStart = "BeepStart";
        }

        public static class PlayerWell
        {
            public const string SpeedBoost = "SpeedBoost";
            public const string MassChargeLoop = "MassCharge";
            public const string MassExplosion = "MassBlast";
            public const string HitByGravityWell = "HitByGravityWell";
            public const string HitByComet = "HitByComet";
            public const string Death = "PlayerDeath";
            public const string AffectedByGravityWellLoop = null;
        }

        private static AudioCategory mDefaultCategory;

        public static void Initialize()
        {
            GameCore.mAudioEngine = new AudioEngine(@"Content\Sounds\Gravity.xgs");
            GameCore.mWaveBank = new WaveBank(GameCore.mAudioEngine, @"Content\Sounds\Gravity.xwb");
            GameCore.mSoundBank = new SoundBank(GameCore.mAudioEngine, @"Content\Sounds\Gravity.xsb");

            mDefaultCategory = GameCore.mAudioEngine.GetCategory("Default");
            // The default category is set to full volume each time the audio is initialised.
            DefaultCategory.SetVolume(1.0f);
        }

        public static void PlayCue(string cueName)
        {
            if (cueName == null)
                return;
            GameCore.mSoundBank.PlayCue(cueName);
        }

        /// <summary>
        /// Returns the playing Cue so the caller keeps a handle to it, for example for a looping
        /// cue. A null name yields null rather than a cue.
        /// </summary>
        public static Cue GetAndPlayCue(string cueName)
        {
            if (cueName == null)
                return null;
            Cue cue = GameCore.mSoundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }
    }
}
