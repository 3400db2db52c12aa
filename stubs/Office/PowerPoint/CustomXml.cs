// Stand-in for office.dll's CustomXMLParts/CustomXMLPart as a presentation holds them: in-memory XML parts.
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    public partial interface CustomXMLPart
    {
        string NamespaceURI { get; }
        string XML { get; }
        void Delete();
    }

    public class CustomXMLParts : IEnumerable
    {
        internal readonly List<CustomXMLPart> Parts = new List<CustomXMLPart>();

        public int Count => Parts.Count;

        /// <summary>Adds a part; its namespace is the root element's (as Office reads it).</summary>
        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            var part = new InMemoryCustomXMLPart(this, XML);
            Parts.Add(part);
            return part;
        }

        // A copy, so a part may be deleted while the collection is walked.
        public IEnumerator GetEnumerator() => Parts.ToArray().GetEnumerator();

        private class InMemoryCustomXMLPart : CustomXMLPart
        {
            private readonly CustomXMLParts _owner;

            public InMemoryCustomXMLPart(CustomXMLParts owner, string xml)
            {
                _owner = owner;
                XML = xml;
                NamespaceURI = string.IsNullOrEmpty(xml) ? "" : XDocument.Parse(xml).Root.Name.NamespaceName;
            }

            public string NamespaceURI { get; }
            public string XML { get; }
            public void Delete() => _owner.Parts.Remove(this);
        }
    }
}
