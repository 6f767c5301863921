/*
 * Turns an XML string into an object of the requested type with XmlSerializer, by encoding the
 * text as UTF-16 big-endian bytes and reading them back through a memory stream.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Installer.Helpers
{
    public static class SerializeHelper
    {
        /// <summary>
        /// Deserializes a XML values to <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">The data type</typeparam>
        /// <param name="value">Serialized value</param>
        /// <returns></returns>
        public static T DeserializeXml<T>(string value) where T : class
        {
            var serializer = new XmlSerializer(typeof(T));
            T model;
            var bytes = Encoding.BigEndianUnicode.GetBytes(value);
            try
            {
                using (var reader = new MemoryStream(bytes))
                {
                    model = (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as malformed XML or a type mismatch, is rethrown as a plain
                // Exception with the original kept as InnerException.
                throw new Exception("Error deserialization XML", ex);
            }
            return model;
        }
    }
}
