/*
 * Stores named sets of widget parameter values and saves or loads them as XML. A WidgetPreset
 * records the widget class ID and version it belongs to along with its parameter list.
 * WidgetPresetList serializes its whole list through XmlSerializer, either to a file or to any
 * stream. The file methods open the file and delegate to the stream methods. A content-pipeline
 * reader lets preset lists be loaded as XNA content with the same XML code.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Gravity.Editing.Widgets
{
    public class WidgetPreset
    {
        public string Name;
        /// <summary>
        /// The class ID and version default to -1 until they are assigned.
        /// </summary>
        public int WidgetClassID = -1;
        public int WidgetClassVersion = -1;
        public List<WidgetParameter> Parameters;
    }

    public class WidgetPresetList
    {
        public List<WidgetPreset> m_oPresets = new List<WidgetPreset>();

        /// <summary>
        /// Creates or overwrites the file; returns false if opening or writing throws, and closes
        /// the stream on both paths.
        /// </summary>
        public bool SaveToFile(string fileName)
        {
            Stream oStream = null;

            try
            {
                oStream = File.Create(fileName);

                bool bResult = SaveToStream(oStream);

                oStream.Close();

                return bResult;
            }
            catch 
            { 
                if (oStream != null) oStream.Close(); 
                return false; 
            }
        }

        public bool SaveToStream(Stream stream)
        {
            if (stream == null)
                return false;

            try
            {
                // The parameter subclasses are listed as extra types so that the serializer can
                // write and read derived parameter objects held in Parameters; LoadFromStream uses
                // the same list, so a type added to one must be added to the other.
                Type[] types = new Type[] 
                { 
                    typeof(WidgetParameter),
                    typeof(WidgetIntParameter),
                    typeof(WidgetFloatParameter),
                    typeof(WidgetColorParameter),
                    typeof(WidgetPreset)
                };

                XmlSerializer oSerializer = new XmlSerializer(typeof(WidgetPresetList), types);

                oSerializer.Serialize(stream, this);

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns null when the file cannot be opened or its contents do not deserialize, rather
        /// than throwing.
        /// </summary>
        public static WidgetPresetList LoadFromFile(string filename)
        {
            Stream oStream = null;
            
            try
            {
                oStream = File.OpenRead(filename);

                WidgetPresetList oPresetsList = LoadFromStream(oStream);

                oStream.Close();

                return oPresetsList;
            }
            catch
            {
                if (oStream != null) oStream.Close();
                return null;
            }
        }

        /// <summary>
        /// Returns null for a null stream or any deserialization failure.
        /// </summary>
        public static WidgetPresetList LoadFromStream(Stream stream)
        {
            if (stream == null)
                return null;

            try
            {
                Type[] types = new Type[] 
                { 
                    typeof(WidgetParameter),
                    typeof(WidgetIntParameter),
                    typeof(WidgetFloatParameter),
                    typeof(WidgetColorParameter),
                    typeof(WidgetPreset)
                };

                XmlSerializer oSerializer = new XmlSerializer(typeof(WidgetPresetList), types);

                WidgetPresetList oPresetList = (WidgetPresetList)oSerializer.Deserialize(stream);

                return oPresetList;
            }
            catch 
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Lets the content manager load a WidgetPresetList by deserializing the XML from the reader's
    /// underlying stream; existingInstance is not used, and a null result comes back on failure.
    /// </summary>
    public class WidgetPresetListReader : Microsoft.Xna.Framework.Content.ContentTypeReader<WidgetPresetList>
    {
        protected override WidgetPresetList Read(ContentReader input, WidgetPresetList existingInstance)
        {
            return WidgetPresetList.LoadFromStream(input.BaseStream);
        }
    }
}
