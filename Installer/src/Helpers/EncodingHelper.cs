/*
 * Fills an object from its XML text; empty text leaves the object as it was.
 */
using System.IO;
using System.Xml.Serialization;

namespace Installer.Helpers
{
    public static class EncodingHelper
    {
        public static void FromXmlString<T>(ref T value, string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            using (var reader = new StringReader(xml))
            {
                value = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
