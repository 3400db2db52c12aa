/*
 * Marks a value as text and records which TextType it is, passing DataType.TEXT to DerivedFormat.
 * The protected constructor defaults to General, and the static constructor keeps one shared
 * DEFAULT_INSTANCE built that way.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class TextFormat : DerivedFormat
    {
        public static TextFormat DEFAULT_INSTANCE { get; }

        static TextFormat()
        {
            DEFAULT_INSTANCE = new TextFormat();
        }

        protected TextFormat() : this(TextType.General)
        {
        }

        public TextFormat(TextType textType) : base(DataType.TEXT)
        {
            TextType = textType;
        }

        [DataMember]
        public TextType TextType { get; set; }
    }
}
