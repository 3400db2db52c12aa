/*
 * Small helpers: UTF-8 conversion of text to bytes, JSON bytes decoded as UTF-8 and deserialised
 * into an object, and a column and row position that DataContract serialisation can round-trip.
 */
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;

namespace Dorrilia.Office.BusinessLibrary.Utility
{
    public static class Utility
    {
        public static byte[] ToArray(string text) => Encoding.UTF8.GetBytes(text);
    }

    public static class Serialization
    {
        public static T DeserializeFromJson<T>(byte[] json) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(json));
    }

    /// <summary>
    /// Zero-based column (X) and row (Y) position of a view on a sheet.
    /// </summary>
    [DataContract]
    public class XYCoordinates
    {
        /// <summary>
        /// The parameterless constructor is for serialisers and object initialisers.
        /// </summary>
        public XYCoordinates() { }

        public XYCoordinates(int x, int y)
        {
            X = x;
            Y = y;
        }

        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }
    }
}
