using System;
using System.Linq;
using Microsoft.Xna.Framework.Storage;

using System.Xml.Serialization;
using System.IO;

namespace LorlaRix
{
    /// <summary>
    /// Top-ten table where index 0 holds the highest score. The fields are public so XmlSerializer
    /// writes them.
    /// </summary>
    [Serializable]
    public class HighScores
    {
        public const int mNumRecords = 10;
        /// <summary>
        /// Parallel arrays: mNames[i] belongs to mHighScores[i].
        /// </summary>
        public int[] mHighScores = new int[mNumRecords];
        public String[] mNames = new String[mNumRecords];

        public HighScores()
        {
            for (int i = 0; i < mNumRecords; i++)
            {
                mHighScores[i] = 0;
                mNames[i] = "";
            }
        }

        /// <summary>
        /// Adds a score and name to the high score record if it qualifies
        /// </summary>
        /// <param name="score">Score to be applied</param>
        /// <param name="name">Corresponding name for the score if it makes the record</param>
        /// <returns>-1 if score is too low for high score record, 0-9 otherwise with 0 being the highest score</returns>
        public int AddScore(int score, String name)
        {
            int rank = GetScoreRank(score);
            if (rank!=-1)
            {
                // Shifts from the bottom up so each entry is copied before it is overwritten; the
                // last entry drops off.
                for (int i = mNumRecords-1; i>rank; i--)
                {
                    mHighScores[i] = mHighScores[i - 1];
                    mNames[i] = mNames[i - 1];
                }
                mHighScores[rank] = score;
                mNames[rank] = name;
            }
            return rank;
        }

        /// <summary>
        /// Returns the rank of the score if it makes the high score table
        /// </summary>
        /// <param name="score">Score to be checked</param>
        /// <returns>-1 if score is too low for high score record, 0-9 otherwise with 0 being the highest score</returns>
        public int GetScoreRank(int score)
        {
            for (int i = 0; i < mNumRecords; i++)
            {
                // Strict comparison, so a tie ranks below existing equal scores. With 100, 80, 80,
                // a new 80 gets rank 3. Against an all-zero table only positive scores qualify.
                if (score > mHighScores[i])
                {
                    return i;
                }
            }
            return -1;
        }

        //gets rank of highest score matching the score given
        public int GetHighestRankMatchingScore(int score)
        {
            // Zero and negative scores never match, so empty zero slots are not reported.
            if (score <= 0)
                return -1;
            for (int i = 0; i < mNumRecords; i++)
            {
                if (score == mHighScores[i])
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Saves the high score table to the specified device and title
        /// </summary>
        /// <param name="device">Device where the high score table is to be saved</param>
        /// <param name="gameTitle">Title of the game</param>
        /// <param name="fileName">High score table file name</param>
        /// <returns>True if high scores were successfully saved, false otherwise</returns>
        public bool SaveToFile(StorageDevice device, string gameTitle, string fileName)
        {
            Stream s = null;
            StorageContainer container = null;
            try
            {
                container = device.OpenContainer(gameTitle);
                fileName = Path.Combine(container.Path, fileName);
                // File.Create overwrites an existing file of the same name.
                s = File.Create(fileName);
                XmlSerializer xml = new XmlSerializer(typeof(HighScores));
                xml.Serialize(s, this);
                // The stream is closed before the container is disposed. On any exception both are
                // released and false is returned.
                s.Close();
                container.Dispose();
                return true;
            }
            catch (Exception)
            {
                if (s != null)
                    s.Close();
                if (container!=null && !container.IsDisposed)
                    container.Dispose();
                return false;
            }
        }


        /// <summary>
        /// Loads the high scores from file on the specified device and title
        /// </summary>
        /// <param name="device">Device where the high score table is saved</param>
        /// <param name="gameTitle">Title of the game</param>
        /// <param name="fileName">High score table file name</param>
        /// <returns>The loaded high scores, or null if they could not be loaded</returns>
        public static HighScores LoadFromFile(StorageDevice device, string gameTitle, string fileName)
        {
            Stream s = null;
            StorageContainer container = null;
            try
            {
                container = device.OpenContainer(gameTitle);
                fileName = Path.Combine(container.Path, fileName);
                s = File.OpenRead(fileName);
                XmlSerializer xml = new XmlSerializer(typeof(HighScores));
                HighScores r = (HighScores)xml.Deserialize(s);
                s.Close();
                container.Dispose();
                return r;
            }
            catch (Exception)
            {
                if (s != null)
                    s.Close();
                if (container!=null && !container.IsDisposed)
                    container.Dispose();
                // A missing file or unreadable XML gives null rather than an exception; callers
                // must check for it.
                return null;
            }
        }
    }
}
