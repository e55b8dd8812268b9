using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorlaRix;
using LorlaRix.GUI;

using Gravity.Game_Objects;

namespace Gravity
{
    /// <summary>
    /// Static store for accomplishment data and per-player unlock queues. Entry i of Names,
    /// Descriptions and UnlockedTextureFiles describes the same accomplishment, so the three arrays
    /// must stay in matching order.
    /// </summary>
    public static class Accomplishments
    {
        /// <summary>
        /// The amount of time a Help Hand explosion needs to be referenced to unlock this accomplishment.
        /// </summary>
        public const float HelpingHandTime = 6.0f;

        /// <summary>
        /// The amount of tie a Big Bang Theory explosion needs to be referenced to unlock this accomplishment.
        /// </summary>
        public const float BigBangTheoryTime = 6.0f;

        /// <summary>
        /// The amount of time a Cosmic Redirection explosion needs to be referenced to unlock this accomplishment.
        /// </summary>
        public const float CosmicRedirectionTime = 6.0f;

        /// <summary>
        /// The names for each accomplishment.
        /// </summary>
        public static string[] Names = new string[]
        {
            "10 Grand",
            "100 Grand",
            "1 Mil!",
            "Big Bang Theory",
            "Helping Hand",
            "Cosmic Redirection",
            "Top Dog",
            "Extended Run",
            "Ride the Wave",
            "Your Head A Splode!"
        };

        /// <summary>
        /// The description for each accomplishment.
        /// </summary>
        public static string[] Descriptions = new string[]
        {
            "Reach a score of 10,000 Points.",
            "Reach a score of 100,000 Points.",
            "Reach a score of 1,000,000 Points.",
            "Use an Explosion to merge two Gravity Wells.",
            "Use an Explosion to push a Player into a Gravity Well.",
            "Use an Explosion to redirect a Comet into another Player.",
            "Win a Multiplayer match.",
            "Use your Boost ability to keep yourself boosted for 10 seconds.",
            "Ride the influence of a Gravity Well for 5 seconds.",
            "Cause another player to die."
        };

        /// <summary>
        /// The texture representing a locked accomplishment.
        /// </summary>
        public static Texture2D LockedTexture = null;

        /// <summary>
        /// The filepaths the "Unlocked" textures will be loaded from.
        /// </summary>
        public static string[] UnlockedTextureFiles =
        {
            "HUD\\Accomplishments\\TenGrand",
            "HUD\\Accomplishments\\HundredGrand",
            "HUD\\Accomplishments\\OneMil",
            "HUD\\Accomplishments\\BigBangTheory",
            "HUD\\Accomplishments\\HelpingHand",
            "HUD\\Accomplishments\\CosmicRedirection",
            "HUD\\Accomplishments\\TopDog",
            "HUD\\Accomplishments\\ExtendedRun",
            "HUD\\Accomplishments\\RideTheWave",
            "HUD\\Accomplishments\\YourHeadASplode"
        };

        /// <summary>
        /// The textures representing the unlocked accomplishments.
        /// </summary>
        public static Texture2D[] UnlockedTextures = new Texture2D[10];

        /// <summary>
        /// A separate queue for each player to keep track of the various accomplishments they have unlocked/need to unlock.
        /// Do not add accomplishments unlock queue if they are already in there.
        /// </summary>
        public static Queue<AccomplishmentQueuePair>[] AccompQueue = new Queue<AccomplishmentQueuePair>[4];

        /// <summary>
        /// Creates one queue per player index, four in all, so the Enqueue calls below can index
        /// AccompQueue by m_ePlayerIndex without a null check.
        /// </summary>
        static Accomplishments()
        {
            for (int i = 0; i < 4; i++)
            {
                AccompQueue[i] = new Queue<AccomplishmentQueuePair>();
            }
        }

        /// <summary>
        /// Loads any textures related to accomplishment visualization.
        /// </summary>
        public static void LoadContent()
        {
            LockedTexture = GameCore.mContent.Load<Texture2D>("HUD\\Accomplishments\\LockedIcon");

            // UnlockedTextures has a fixed length of 10, so adding an eleventh file path makes
            // this loop throw IndexOutOfRangeException.
            for (int i = 0; i < UnlockedTextureFiles.Length; ++i)
            {
                UnlockedTextures[i] = GameCore.mContent.Load<Texture2D>(UnlockedTextureFiles[i]);
            }
        }

        /// <summary>
        /// Checks if the player has previously unlocked a given accomplishment.
        /// </summary>
        /// <param name="szPlayer">The player to check.</param>
        /// <param name="accomplishment">The ID of the accomplishment to check.</param>
        /// <returns>Returns the level the player has unlocked the selected accomplishment at, None otherwise.</returns>
        public static AccomplishmentLevel IsAccomplishmentUnlocked(String szPlayer, AccomplishmentID accomplishment)
        {
            // Returns None when there is no config, when the player has no entry, or when the
            // stored value is not above None. Otherwise it casts the stored int back to the level,
            // so AccompDict arrays hold AccomplishmentLevel values indexed by AccomplishmentID.
            return (Globals.mGameConfig != null && Globals.mGameConfig.AccompDict.ContainsKey(szPlayer) && Globals.mGameConfig.AccompDict[szPlayer][(int)accomplishment] > (int)AccomplishmentLevel.None) ? 
                (AccomplishmentLevel)Globals.mGameConfig.AccompDict[szPlayer][(int)accomplishment] : 
                AccomplishmentLevel.None;
        }

        /// <summary>
        /// Checks to see if the player has unlocked ALL accomplishments.
        /// </summary>
        /// <param name="szPlayer">The player to check.</param>
        /// <returns>Returns the lowest level among all accomplishments if every one is unlocked, None otherwise.</returns>
        public static AccomplishmentLevel AreAllAccomplishmentsUnlocked(String szPlayer)
        {
            // Starts at the highest level and keeps the lowest one seen, so it relies on levels
            // ascending from Bronze to Platinum. For example, Gold, Bronze and Platinum give
            // Bronze. A single None returns None at once.
            AccomplishmentLevel minLevel = AccomplishmentLevel.Platinum;

            for (int i = 0; i < (int)AccomplishmentID.NumAccomplishments; ++i)
            {
                AccomplishmentLevel lvl = IsAccomplishmentUnlocked(szPlayer, (AccomplishmentID)i);

                if (lvl == AccomplishmentLevel.None)
                {
                    return AccomplishmentLevel.None;
                }

                if (lvl < minLevel)
                {
                    minLevel = lvl;
                }
            }

            return minLevel;
        }

        /// <summary>
        /// Converts a given difficulty to its representative accomplishment level.
        /// Levels are as follows: 
        ///     Easy = Bronze
        ///     Normal = Silver
        ///     Hard = Gold
        ///     Extreme = Platinum
        /// </summary>
        /// <param name="difficulty">The difficulty to convert.</param>
        /// <returns>The accomplishment level for the difficulty.</returns>
        public static AccomplishmentLevel GetAccomplishmentLevel(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.Easy:
                    {
                        return AccomplishmentLevel.Bronze;
                    }
                case Difficulty.Normal:
                    {
                        return AccomplishmentLevel.Silver;
                    }
                case Difficulty.Hard:
                    {
                        return AccomplishmentLevel.Gold;
                    }
                case Difficulty.Extreme:
                    {
                        return AccomplishmentLevel.Platinum;
                    }
                default:
                    // An unknown difficulty maps to None. None is never greater than a stored
                    // level, so the unlock checks grant nothing at that difficulty.
                    return AccomplishmentLevel.None;
            }
        }

        /// <summary>
        /// Updates an accomplishment to the selected level for the given player.
        /// </summary>
        /// <param name="szPlayerName">The name of the player.</param>
        /// <param name="accompID">The ID of the accomplishment.</param>
        /// <param name="accompLevel">The level the player achieved while unlocking this accomplishment.</param>
        public static void SetAccomplishment(String szPlayerName, AccomplishmentID accompID, AccomplishmentLevel accompLevel)
        {
            // Unlike IsAccomplishmentUnlocked, this reads mGameConfig without a null check, so
            // callers must have a loaded config.
            if (!Globals.mGameConfig.AccompDict.ContainsKey(szPlayerName))
            {
                // A player seen for the first time gets one zeroed slot per accomplishment.
                int[] arrView = new int[(int)AccomplishmentID.NumAccomplishments];

                for (int i = 0; i < arrView.Length; ++i)
                {
                    arrView[i] = 0;
                }

                Globals.mGameConfig.AccompDict.Add(szPlayerName, arrView);
            }

            // Overwrites without comparing, so a lower level would replace a higher one. Every
            // caller shown checks the stored level first.
            Globals.mGameConfig.AccompDict[szPlayerName][(int)accompID] = (int)accompLevel;
            // Marks the config as changed so the new level gets saved.
            GravityCore.ms_bSaveNeeded = true;
        }

        /// <summary>
        /// Loops through all active players and checks to see if they've gotten any new accomplishments.
        /// </summary>
        public static void UpdateAccomplishments()
        {
            if (!Globals.GameStarted)
            {
                return;
            }

            // No unlocks while paused or before a config is loaded.
            if (Globals.mGameConfig == null || !Globals.GameStarted || Globals.bIsPaused)
            {
                return;
            }

            for (int index = 0; index < GravityGame.ms_oPlayerWells.Count; ++index)
            {
                PlayerWell player = GravityGame.ms_oPlayerWells[index];

                // A player who is not signed in has no gamertag to key progress on, so that player
                // is skipped.
                if (GravityCore.Instance.m_oSignedInGamers[(int)player.m_ePlayerIndex] == null)
                {
                    continue;
                }

                String name = GravityCore.Instance.m_oSignedInGamers[(int)player.m_ePlayerIndex].Gamertag;

                // The unlock level follows the current difficulty. Replaying at a higher
                // difficulty upgrades an accomplishment, and the strict > checks below stop a
                // lower difficulty from downgrading it.
                AccomplishmentLevel accompLevel = Accomplishments.GetAccomplishmentLevel(Globals.CurrentDifficulty);

                // Create if it doesn't exist
                if (!Globals.mGameConfig.AccompDict.ContainsKey(name))
                {
                    int[] arrView = new int[(int)AccomplishmentID.NumAccomplishments];

                    for (int i = 0; i < arrView.Length; ++i)
                    {
                        arrView[i] = 0;
                    }

                    Globals.mGameConfig.AccompDict.Add(name, arrView);
                }

                // Enqueues only when the level rises, and the same call stores the new level. This
                // keeps a repeat of the same level out of the queue on later frames.
                if (accompLevel > Accomplishments.IsAccomplishmentUnlocked(name, AccomplishmentID.Score10K))
                {
                    // The comparison is strict, so a score of exactly 10,000 does not count. The
                    // same holds for the 100K and 1M checks.
                    if (player.m_nCurrentScore > 10000)
                    {
                        Accomplishments.AccompQueue[(int)player.m_ePlayerIndex].Enqueue(new AccomplishmentQueuePair(AccomplishmentID.Score10K, accompLevel));
                        Accomplishments.SetAccomplishment(name, AccomplishmentID.Score10K, accompLevel);
                    }
                }

                if (accompLevel > Accomplishments.IsAccomplishmentUnlocked(name, AccomplishmentID.Score100K))
                {
                    if (player.m_nCurrentScore > 100000)
                    {
                        Accomplishments.AccompQueue[(int)player.m_ePlayerIndex].Enqueue(new AccomplishmentQueuePair( AccomplishmentID.Score100K, accompLevel));
                        Accomplishments.SetAccomplishment(name, AccomplishmentID.Score100K, accompLevel);
                    }
                }

                if (accompLevel > Accomplishments.IsAccomplishmentUnlocked(name, AccomplishmentID.Score1M))
                {
                    if (player.m_nCurrentScore > 1000000)
                    {
                        Accomplishments.AccompQueue[(int)player.m_ePlayerIndex].Enqueue(new AccomplishmentQueuePair(AccomplishmentID.Score1M, accompLevel));
                        Accomplishments.SetAccomplishment(name, AccomplishmentID.Score1M, accompLevel);
                    }
                }
                if (accompLevel > Accomplishments.IsAccomplishmentUnlocked(name, AccomplishmentID.RideTheWave))
                {
                    // The 5 s here and the 10 s for ExtendedRun are hard-coded and match the
                    // Descriptions text.
                    if (player.m_fGravWellInfluenceTimer >= 5.0f)
                    {
                        Accomplishments.AccompQueue[(int)player.m_ePlayerIndex].Enqueue(new AccomplishmentQueuePair( AccomplishmentID.RideTheWave, accompLevel));
                        Accomplishments.SetAccomplishment(name, AccomplishmentID.RideTheWave, accompLevel);
                    }
                }

                if (accompLevel > Accomplishments.IsAccomplishmentUnlocked(name, AccomplishmentID.ExtendedRun))
                {
                    if (player.m_fBoostTimer >= 10.0f)
                    {
                        Accomplishments.AccompQueue[(int)player.m_ePlayerIndex].Enqueue(new AccomplishmentQueuePair(AccomplishmentID.ExtendedRun, accompLevel));
                        Accomplishments.SetAccomplishment(name, AccomplishmentID.ExtendedRun, accompLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Updates a specific accomplishment for a specific player. Used primarily for explosions.
        /// </summary>
        /// <param name="playerWell">The PlayerWell to update.</param>
        /// <param name="accomplishmentID">The ID of the accomplishment to update.</param>
        public static void UpdateSpecificAccomplishment(PlayerWell playerWell, AccomplishmentID accomplishmentID)
        {
            if (!Globals.GameStarted)
            {
                return;
            }

            if (Globals.mGameConfig == null || GravityCore.Instance.m_oSignedInGamers[(int)playerWell.m_ePlayerIndex] == null)
            {
                return;
            }

            String name = GravityCore.Instance.m_oSignedInGamers[(int)playerWell.m_ePlayerIndex].Gamertag;

            // Create if it doesn't exist
            if (!Globals.mGameConfig.AccompDict.ContainsKey(name))
            {
                int[] arrView = new int[(int)AccomplishmentID.NumAccomplishments];

                for (int i = 0; i < arrView.Length; ++i)
                {
                    arrView[i] = 0;
                }

                Globals.mGameConfig.AccompDict.Add(name, arrView);
            }

            AccomplishmentLevel accompLevel = Accomplishments.GetAccomplishmentLevel(Globals.CurrentDifficulty);

            // The caller has already decided the condition was met. This only upgrades the stored
            // level and queues the notice when the current difficulty beats it.
            if (accompLevel > Accomplishments.IsAccomplishmentUnlocked(name, accomplishmentID))
            {
                Accomplishments.AccompQueue[(int)playerWell.m_ePlayerIndex].Enqueue(new AccomplishmentQueuePair(accomplishmentID, accompLevel));
                Accomplishments.SetAccomplishment(name, accomplishmentID, accompLevel);
            }
        }

        /// <summary>
        /// Sets the text and color of a label to represent an accomplishment level.
        /// </summary>
        /// <param name="label">The label to set.</param>
        /// <param name="level">The accomplishment level to display.</param>
        public static void SetAccomplishmentLevelLabel(Label label, AccomplishmentLevel level)
        {
            switch (level)
            {
                case AccomplishmentLevel.None:
                    {
                        label.Text = "Locked";
                        // Transparent hides the label for locked accomplishments while still
                        // setting its text.
                        label.ForeColor = Color.Transparent;
                        break;
                    }
                case AccomplishmentLevel.Bronze:
                    {
                        label.Text = "Noob";
                        label.ForeColor = new Color(50, 255, 50);
                        break;
                    }
                case AccomplishmentLevel.Silver:
                    {
                        label.Text = "Normal";
                        label.ForeColor = new Color(255, 255, 50);
                        break;
                    }
                case AccomplishmentLevel.Gold:
                    {
                        label.Text = "Epic";
                        label.ForeColor = new Color(255, 150, 50);
                        break;
                    }
                case AccomplishmentLevel.Platinum:
                    {
                        label.Text = "ex7r3m3!";
                        label.ForeColor = new Color(255, 50, 50);
                        break;
                    }
            }
        }
    }
}
