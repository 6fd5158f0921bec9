// Stand-in for UCClient's dbPacket: an XML element whose child elements are named values and sub-packets.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace UCClient
{
    public class dbPacket
    {
        public dbPacket(XmlElement element)
        {
            XmlElement = element;
        }

        // "Name" with optional values "Key=Value;Key2=Value2" as child elements.
        public dbPacket(string name, string values = null)
        {
            XmlElement = new XmlDocument().CreateElement(name);
            foreach (var pair in (values ?? "").Split(';').Where(p => p.Contains("=")))
                set_Value(pair.Substring(0, pair.IndexOf('=')), null, pair.Substring(pair.IndexOf('=') + 1));
        }

        public XmlElement XmlElement { get; }

        public string Name => XmlElement.Name;

        public string InnerText => XmlElement.InnerText;

        public string OuterXml => XmlElement.OuterXml;

        public IEnumerable<dbPacket> SubPackets => XmlElement.ChildNodes.OfType<XmlElement>().Select(e => new dbPacket(e)).ToList();

        public object this[string name] => get_Value(name, "");

        public object get_Value(string name, object defaultValue) => XmlElement[name]?.InnerText ?? defaultValue;

        public void set_Value(string name, object index, object value)
        {
            var child = XmlElement[name] ?? (XmlElement)XmlElement.AppendChild(XmlElement.OwnerDocument.CreateElement(name));
            child.InnerText = value?.ToString() ?? "";
        }

        public void Append(dbPacket packet)
        {
            XmlElement.AppendChild(XmlElement.OwnerDocument.ImportNode(packet.XmlElement, true));
        }
    }
}
