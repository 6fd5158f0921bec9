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

        public string this[string path] => GetString(path, null);

        public string GetString(string path, string defaultValue)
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

        public DbPacket SubPacket(string name)
        {
            var e = XElement.Element(name);
            if (e == null)
            {
                e = new XElement(name);
                XElement.Add(e);
            }
            return new DbPacket(e);
        }

        public IEnumerator<DbPacket> GetEnumerator() => XElement.Elements().Select(e => new DbPacket(e)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => XElement.ToString();
    }
}
