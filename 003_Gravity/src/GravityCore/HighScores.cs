/*
 * Keeps four HighScores records, created in the constructor, and returns the one whose index is
 * the current global difficulty cast to int.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using LorlaRix;

namespace Gravity
{
    public class HighScoresDictionary
    {
        public HighScores[] mHighScoreObjects = new HighScores[4];


        public HighScores CurrentHighScores
        {
            get { return mHighScoreObjects[(int)Globals.CurrentDifficulty]; }
        }

        public HighScoresDictionary()
        {
            for (int i = 0; i < 4; i++)
                mHighScoreObjects[i] = new HighScores();
        }
    }
}
