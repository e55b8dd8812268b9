/*
 * Writes a list of widgets to XML and reads it back. The output holds a count and then, for each
 * widget, its class ID followed by the widget's own XML. Reading rebuilds each widget from that ID
 * through WidgetDictionary, and the widget then parses its own fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Gravity.Editing.Widgets
{
    public class WidgetSet : IXmlSerializable
    {
        public List<IWidget> m_oWidgets = new List<IWidget>();

        public WidgetSet()
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            // The first call consumes the wrapper element the serializer places the reader on. The
            // second consumes the WidgetSet element that WriteXml writes inside it, and the two
            // ReadEndElement calls close them in reverse order.
            reader.ReadStartElement();
            reader.ReadStartElement();
            int nNumWidgets = reader.ReadElementContentAsInt();

            for ( int i = 0; i < nNumWidgets; i++ )
            {
                // The ID comes from the element that WriteXml names WidgetClassName. It must be
                // read before the widget exists, because it selects which widget type to create.
                int nClassID = reader.ReadElementContentAsInt();
                IWidget oWidget = WidgetDictionary.CreateWidgetByID( nClassID );

                if ( oWidget != null )
                {
                    oWidget.ReadXml( reader );
                    m_oWidgets.Add( oWidget );
                }
            }

            reader.ReadEndElement();
            reader.ReadEndElement();
        }

        public void WriteXml( XmlWriter writer )
        {
            writer.WriteStartElement( "WidgetSet" );

            writer.WriteStartElement( "NumWidgets" );
            writer.WriteString( m_oWidgets.Count.ToString() );
            writer.WriteEndElement();

            foreach ( IWidget oWidget in m_oWidgets )
            {
                writer.WriteStartElement( "WidgetClassName" );
                writer.WriteString( oWidget.GetWidgetClassID().ToString() );
                writer.WriteEndElement();

                oWidget.WriteXml( writer );
            }

            writer.WriteEndElement();
        }
    }
}
