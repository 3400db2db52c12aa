using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Dorrilia.Office.BusinessLibrary.Helpers
{
    /// <summary>
    /// XML (de)serialisation of the objects kept in shape tags and custom XML parts.
    /// </summary>
    public static class SerialisationHelper
    {
        public static string SerialiseToXml(object item)
        {
            if (item == null) { throw new ArgumentNullException(nameof(item)); }

            using (var writer = new StringWriter())
            {
                new XmlSerializer(item.GetType()).Serialize(writer, item);
                return writer.ToString();
            }
        }

        public static T DeserialiseFromString<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml)) return default(T); // no custom part yet (DataModelDecorator starts an empty cache)
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }

    public static class ValidationHelper
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> naming the position of the first null parameter.
        /// </summary>
        public static void ValidateParametersNotNull(params object[] parameters)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] == null) { throw new ArgumentNullException($"parameter {i + 1}"); }
            }
        }
    }
}
