using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIX.Common.Misc
{
    // An XML data packet; values are read by path ("Parent\\Child") from child elements or attributes.
    public class DbPacket : IEnumerable<DbPacket>
    {
        public DbPacket(string name)
            : this(new XElement(name))
        {
        }

        public DbPacket(XElement xElement)
        {
            XElement = xElement;
        }

        public XElement XElement { get; }

        public DbPacket Value => this;

        public string Id => this["Id"];

        public string this[string path]
        {
            get => GetString(path, null);
            set => SubPacket(path).XElement.Value = value ?? "";
        }

        public string OuterXml => XElement.ToString(SaveOptions.DisableFormatting);

        public string GetString(string path, string defaultValue = null)
        {
            var parts = path.Split('\\');
            var e = XElement;
            for (var i = 0; i < parts.Length - 1 && e != null; i++) e = e.Element(parts[i]);
            var last = parts[parts.Length - 1];
            return e?.Element(last)?.Value ?? e?.Attribute(last)?.Value ?? defaultValue;
        }

        public void SetValue(string name, string value, bool asAttribute)
        {
            if (asAttribute) XElement.SetAttributeValue(name, value);
            else XElement.SetElementValue(name, value);
        }

        // The packet at a path ("Parent\\Child"), created where missing.
        public DbPacket SubPacket(string path)
        {
            var e = XElement;
            foreach (var name in path.Split('\\'))
            {
                var child = e.Element(name);
                if (child == null)
                    e.Add(child = new XElement(name));
                e = child;
            }
            return new DbPacket(e);
        }

        // One empty child packet per comma-separated name.
        public void CreatePackets(string names)
        {
            foreach (var name in names.Split(','))
                SubPacket(name.Trim());
        }

        public void SetAttribute(string name, string value) => XElement.SetAttributeValue(name, value);

        public IEnumerator<DbPacket> GetEnumerator() => XElement.Elements().Select(e => new DbPacket(e)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => XElement.ToString();
    }
}
