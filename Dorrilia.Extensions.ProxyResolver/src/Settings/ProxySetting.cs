/*
 * One named proxy entry, found by its Name in Override mode; Name, Address and Port serialize as
 * XML attributes.
 */
namespace Dorrilia.Extensions.ProxyResolver.Settings
{
    using global::System;
    using System.Xml.Serialization;

    [Serializable]
    public class ProxySetting
    {
        public ProxySetting()
        {
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Address { get; set; }

        /// <summary>
        /// 0 means no port is appended to Address.
        /// </summary>
        [XmlAttribute]
        public int Port { get; set; }

        public string[] BypassList { get; set; }
    }
}
