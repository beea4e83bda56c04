using System.IO;
using System.Xml.Serialization;

namespace Serialization
{
    /// <summary>
    /// XML text to and from objects of type T, in the layout XmlSerializer gives T.
    /// </summary>
    public static class XmlSerializerT<T>
    {
        public static string Serialize(T value)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize(string xmlText)
        {
            using (StringReader reader = new StringReader(xmlText))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
