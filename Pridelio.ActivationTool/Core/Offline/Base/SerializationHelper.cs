/*
 * Converts objects to and from XML with XmlSerializer; SerializeToXML goes through
 * SerializeToStream and loads the result into an XmlDocument.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Pridelio.ActivationTool.Core.Offline.Base
{
    internal class SerializationHelper
    {
        public SerializationHelper()
        {
        }

        public static Stream SerializeToStream<T>(T input)
        {
            XmlSerializer xsr = new XmlSerializer(typeof(T));
            using (MemoryStream buffer = new MemoryStream())
            {
                xsr.Serialize(buffer, input);

                // Copying the bytes into a fresh stream gives callers a stream positioned at the
                // start, and lets the written buffer be disposed.
                return new MemoryStream(buffer.ToArray());
            }
        }

        public static XmlDocument SerializeToXML<T>(T input)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(SerializeToStream(input));

            return doc;
        }

        public static T DeserializeFromStream<T>(Stream xmlStream)
        {
            XmlSerializer xser = new XmlSerializer(typeof(T));
            // Reading starts at the stream's current position.
            return (T)xser.Deserialize(xmlStream);
        }
    }
}
