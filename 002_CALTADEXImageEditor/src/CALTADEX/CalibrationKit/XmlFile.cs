using System.IO;
using System.Xml.Serialization;

namespace CALTADEX.Configuration
{
    /// <summary>
    /// Writes an object to an XML file and reads it back, with XmlSerializer.
    /// </summary>
    public static class XmlFile
    {
        /// <summary>
        /// Writes the value as XML to the file at path, replacing it.
        /// </summary>
        public static void save<T>(T value, string path)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }

        /// <summary>
        /// Reads a value from the XML file at path.
        /// </summary>
        public static T load<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
