/*
 * Stores a set of named control configurations and an optional bounding rectangle, and saves or
 * loads them as XML. XmlSerializer cannot write the Dictionary, so both save methods first copy
 * its keys and values into the parallel Names and Configs lists, serialize, and then set the lists
 * back to null. Both load methods do the reverse: they deserialize, pair Names[i] with Configs[i]
 * back into the dictionary, and null the lists. None of the four methods let an exception escape;
 * they report failure as false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna; using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Audio; using Microsoft.Xna.Framework.Input; using Microsoft.Xna.Framework.Content; using Microsoft.Xna.Framework.Net; using Microsoft.Xna.Framework.GamerServices; using Microsoft.Xna.Framework.Storage;
using LorlaRix.Graphics;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Stores enough information to set up a UI.
    /// </summary>
    public class GUITemplate
    {
        #region Members

        //We need two lists so that Xml serilaization will work
        //We fill in the dictionary, and then throw the lists of keys
        //and values into the list and serialize those.
        Dictionary<string, ControlConfig> m_oConfigDictionary = new Dictionary<string, ControlConfig>();
        
        /// <summary>
        /// Names and Configs are parallel: the entry at index i of one belongs to the entry at
        /// index i of the other. Outside a save or load call they are normally null.
        /// </summary>
        List<string> m_oNames;
        List<ControlConfig> m_oConfigs;
        /// <summary>
        /// Stays Rectangle.Empty unless it is set, and it is written and read along with the lists.
        /// </summary>
        Rectangle m_oBestBounds = Rectangle.Empty;
        
        #endregion

        #region Properties

        /// <summary>
        /// Returns the Config Dictionary; it is not serialized by Xml serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public Dictionary<string, ControlConfig> ConfigDictionary { get { return m_oConfigDictionary; } }

        //Config name list
        public List<string> Names { get { return m_oNames; } set { m_oNames = value; } }

        //Config Value list
        public List<ControlConfig> Configs { get { return m_oConfigs; } set { m_oConfigs = value; } }

        //The best bounds for these UI conifgurations
        public Rectangle BestBounds { get { return m_oBestBounds;} set { m_oBestBounds = value; } }

        #endregion

        #region Serialization/Deserialzation
        public bool SaveToFile(string filename)
        {
            System.IO.Stream oStream = null;
            try
            {
                // The lists are rebuilt from the dictionary on every save, so they always match
                // its current contents.
                m_oNames = new List<string>(m_oConfigDictionary.Count);
                m_oConfigs = new List<ControlConfig>(m_oConfigDictionary.Count);

                // The key and its value are added in the same pass, which keeps Names[i] and
                // Configs[i] paired.
                foreach (string strKey in m_oConfigDictionary.Keys)
                {
                    m_oNames.Add(strKey);
                    m_oConfigs.Add(m_oConfigDictionary[strKey]);
                }

                oStream = System.IO.File.Create(filename);

                // Each config subclass that can appear in the dictionary must be listed here, or
                // serializing an instance of it throws. The same array appears in all four
                // methods.
                Type[] theTypes = { typeof(ControlConfig), typeof(ButtonConfig), typeof(CheckBoxConfig), typeof(TrackBarConfig), typeof(LabelConfig), typeof(TextBoxConfig) };

                System.Xml.Serialization.XmlSerializer oSer = new System.Xml.Serialization.XmlSerializer(typeof(GUITemplate), theTypes);
                oSer.Serialize(oStream, this);
                // This explicit Close covers the success path. On failure, the catch block closes
                // the stream instead.
                oStream.Close();

                m_oNames = null;
                m_oConfigs = null;
                
                return true;
            }
            catch
            {
                if (oStream != null)
                {
                    oStream.Close();
                }
                // Any exception gives false. A file created before the failure stays on disk.
                return false;
            }
        }

        /// <summary>
        /// The caller's stream is written from its current position and is neither closed nor
        /// rewound.
        /// </summary>
        public bool SaveToStream(System.IO.Stream stream)
        {
            // A null stream returns false before the lists are touched.
            if (stream == null)
                return false;
            
            try
            {
                m_oNames = new List<string>(m_oConfigDictionary.Count);
                m_oConfigs = new List<ControlConfig>(m_oConfigDictionary.Count);

                foreach (string strKey in m_oConfigDictionary.Keys)
                {
                    m_oNames.Add(strKey);
                    m_oConfigs.Add(m_oConfigDictionary[strKey]);
                }

                Type[] theTypes = { typeof(ControlConfig), typeof(ButtonConfig), typeof(CheckBoxConfig), typeof(TrackBarConfig), typeof(LabelConfig), typeof(TextBoxConfig) };

                System.Xml.Serialization.XmlSerializer oSer = new System.Xml.Serialization.XmlSerializer(typeof(GUITemplate), theTypes);
                oSer.Serialize(stream, this);

                m_oNames = null;
                m_oConfigs = null;

                return true;
            }
            catch
            {
                return false;
            }
        }
        
        public static GUITemplate LoadFromFile(string filename)
        {
            System.IO.Stream oStream = null;
            try
            {
                oStream = System.IO.File.OpenRead(filename);
                Type[] theTypes = { typeof(ControlConfig), typeof(ButtonConfig), typeof(CheckBoxConfig), typeof(TrackBarConfig), typeof(LabelConfig), typeof(TextBoxConfig) };

                System.Xml.Serialization.XmlSerializer oSer = new System.Xml.Serialization.XmlSerializer(typeof(GUITemplate), theTypes);
                // The serializer fills Names and Configs through their public setters.
                GUITemplate oRet = (GUITemplate)oSer.Deserialize(oStream);
                oStream.Close();

                //Fill in the Dictionary
                for (int i = 0; i < oRet.Names.Count; i++)
                {
                    // Add throws on a duplicate name, and the indexer throws if Configs is shorter
                    // than Names. Either way the catch block returns null.
                    oRet.ConfigDictionary.Add(oRet.Names[i], oRet.Configs[i]);
                }

                //Get rid of the lists, we don't need the space
                oRet.Names = null;
                oRet.Configs = null;

                return oRet;
            }
            catch
            {
                if (oStream != null)
                {
                    oStream.Close();
                }
                // The shared ms_bIgnoreBounds flags on IntRange and FloatRange are reset to false
                // only on this path. LoadFromStream's catch block does not reset them.
                IntRange.ms_bIgnoreBounds = FloatRange.ms_bIgnoreBounds = false;
                return null;
            }
        }

        /// <summary>
        /// Reads from the stream's current position and leaves the stream open for the caller.
        /// </summary>
        public static GUITemplate LoadFromStream(System.IO.Stream stream)
        {
            if (stream == null)
                return null;

            try
            {
                Type[] theTypes = { typeof(ControlConfig), typeof(ButtonConfig), typeof(CheckBoxConfig), typeof(TrackBarConfig), typeof(LabelConfig), typeof(TextBoxConfig) };
                System.Xml.Serialization.XmlSerializer oSer = new System.Xml.Serialization.XmlSerializer(typeof(GUITemplate), theTypes);
                GUITemplate oRet = (GUITemplate)oSer.Deserialize(stream);

                //Fill in the Dictionary
                for (int i = 0; i < oRet.Names.Count; i++)
                {
                    oRet.ConfigDictionary.Add(oRet.Names[i], oRet.Configs[i]);
                }

                //Get rid of the lists, we don't need the space
                oRet.Names = null;
                oRet.Configs = null;

                return oRet;
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
