/*
 * Holds the player's saved settings and progress and writes them to, or reads them from, an XML
 * file inside an XNA storage container. Saving copies the accomplishment dictionary into two
 * parallel lists because XmlSerializer cannot write a Dictionary, then serializes the whole
 * object. Loading deserializes a new instance, rebuilds the dictionary from those lists by index,
 * then empties the lists. The volume properties clamp to 0–1 and push the value straight into the
 * audio engine. Because XmlSerializer sets public properties, loading also applies the stored
 * volumes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Microsoft.Xna.Framework.Storage;

namespace Gravity
{
    public class GameConfig
    {
        /// <summary>
        /// The border effects option: the values mBorderMode takes
        /// </summary>
        public enum BorderMode
        {
            Simple,
            Normal,
            Advanced,
            /// <summary>
            /// Not a mode: as the last member it equals the number of real modes, three.
            /// </summary>
            Count
        }

        #region Member Variables
        public bool mUIRumbleEnabled = false;
        public bool mGameRumbleEnabled = true;
        /// <summary>
        /// Stored as an int, not a BorderMode; the default 2 is Advanced.
        /// </summary>
        public int mBorderMode = 2;

        
        private float mSoundVolume = 1.0f;
        private float mMusicVolume = 1.0f;

        public int mBuildNumber = -1;
       
        public bool bInvertColors = false;
        #endregion

        #region Properties
        /// <summary>
        /// XmlSerializer cannot serialize a Dictionary, so this is ignored and its contents travel
        /// through mAccompNameList and mAccompMaskList instead.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, int[]> AccompDict
        {
            get { return mAccomplishmentsDictionary; }
        }

        private Dictionary<string, int[]> mAccomplishmentsDictionary = new Dictionary<string, int[]>();
        /// <summary>
        /// These lists hold data only during save and load. SaveToFile fills both from the
        /// dictionary in the same order, and LoadFromFile pairs entry i of each back into it, so
        /// the two must stay equal in length.
        /// </summary>
        public List<string> mAccompNameList = new List<string>();
        public List<int[]> mAccompMaskList = new List<int[]>();

        public HighScoresDictionary mHighScoresDictionary = new HighScoresDictionary();
        public bool bShowHowToPlayPrompt = true;
        public bool bShowPopUpText = true;

        public float SoundVolume
        {
            get { return mSoundVolume; }
            set
            {
                mSoundVolume = value;

                // Clamps to 0–1, so 1.4 becomes 1.0 and -0.2 becomes 0.
                if (mSoundVolume < 0)
                    mSoundVolume = 0.0f;
                if (mSoundVolume > 1.0f)
                    mSoundVolume = 1.0f;

                // While a menu is open the category plays at a quarter of the setting, so 0.8
                // gives 0.2; otherwise it gets the full value.
                if (Globals.bMenuActive)
                {
                    AudioCategory oCategory = Sounds.DefaultCategory;
                    oCategory.SetVolume(mSoundVolume * 0.25f);
                }
                else
                {
                    Sounds.DefaultCategory.SetVolume(mSoundVolume);
                }   
            }
        }

        public float MusicVolume
        {
            get { return mMusicVolume; }
            set
            {
                mMusicVolume = value;

                if (mMusicVolume < 0)
                    mMusicVolume = 0.0f;
                if (mMusicVolume > 1.0f)
                    mMusicVolume = 1.0f;

                // Music plays at half the setting: 1.0 gives a MediaPlayer volume of 0.5.
                MediaPlayer.Volume = mMusicVolume * 0.5f;
            }
        }
        #endregion

        public bool SaveToFile(StorageDevice device, string gameTitle, string filename)
        {
            Stream fileStream = null;
            StorageContainer container = null;

            try
            {
                // Cleared first so saving twice does not write each accomplishment twice.
                mAccompNameList.Clear();
                mAccompMaskList.Clear();
                foreach (KeyValuePair<string, int[]> pair in mAccomplishmentsDictionary)
                {
                    mAccompNameList.Add(pair.Key);
                    mAccompMaskList.Add(pair.Value);
                }

                container = device.OpenContainer(gameTitle);
                // File.Create below replaces any existing file at this path.
                filename = Path.Combine(container.Path, filename);
                //Convert the object to XML data and put it in the stream
                fileStream = File.Create(filename);

                // The same extra types are passed here and in LoadFromFile, so the serializer
                // built on load matches the one that wrote the file.
                Type[] extraTypes = new Type[] { typeof(LorlaRix.ColorWrapper), typeof(LorlaRix.FloatWrapper) };
                XmlSerializer serializer = new XmlSerializer(typeof(GameConfig), extraTypes);
 
                serializer.Serialize(fileStream, this);

                fileStream.Close();
                //Close the file
                container.Dispose();
                return true;
            }
            catch (Exception)
            {
                // Any failure ends here, such as an unavailable container or a serialization
                // error. The stream and container are released and false is returned.
                if (fileStream != null)
                    fileStream.Close();
                if (container != null)
                {
                    if (!container.IsDisposed)
                        container.Dispose();
                }
            }
                return false;
        } 
       
        static public GameConfig LoadFromFile(StorageDevice device, string gameTitle, string filename)
        {
            Stream fileStream = null;
            StorageContainer container = null;

            try
            {
                container = device.OpenContainer(gameTitle);
                filename = Path.Combine(container.Path, filename);
                // A missing file makes File.OpenRead throw and ends in the catch, so callers get
                // null rather than an exception.
                fileStream = File.OpenRead(filename);
                Type[] extraTypes = new Type[] { typeof(LorlaRix.ColorWrapper), typeof(LorlaRix.FloatWrapper) };
                XmlSerializer serializer = new XmlSerializer(typeof(GameConfig), extraTypes);

                GameConfig config = (GameConfig)serializer.Deserialize(fileStream);

                fileStream.Close();
                //Close the file
                container.Dispose();

                // Rebuilds the dictionary from the parallel lists. A repeated name makes Add throw
                // and a shorter mask list throws on indexing; both cases return null.
                for (int i = 0; i < config.mAccompNameList.Count; i++)
                    config.AccompDict.Add(config.mAccompNameList[i], config.mAccompMaskList[i]);

                // Emptied so the lists stay idle until the next save refills them.
                config.mAccompNameList.Clear();
                config.mAccompMaskList.Clear();

                return config;
            }
            catch (Exception)
            {
                if (fileStream != null)
                    fileStream.Close();
                if (container != null)
                {
                    if (!container.IsDisposed)
                        container.Dispose();
                }
            }

            return null;
        }

    }    
}
