using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace IXRIRIX.Common.Extensions
{
    // The helpers the XSI client uses: schema objects to and from XML text/elements, URI joining, map reversal.
    public static class XsiClientExtensions
    {
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }

        public static string SerializeToXml(this object value, XmlSerializerNamespaces namespaces = null)
        {
            using (var writer = new Utf8StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value, namespaces);
                return writer.ToString();
            }
        }

        public static XmlElement ToXmlElement(this object value)
        {
            var doc = new XmlDocument();
            using (var writer = doc.CreateNavigator().AppendChild())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            }
            return doc.DocumentElement;
        }

        public static T Deserialize<T>(this XmlElement element) => (T)element.Deserialize(typeof(T));

        public static object Deserialize(this XmlElement element, Type type) => new XmlSerializer(type).Deserialize(new XmlNodeReader(element));

        public static Uri Append(this Uri uri, string pathAndQuery) => new Uri(uri.ToString().TrimEnd('/') + pathAndQuery);
    
        public static Dictionary<TValue, TKey> Reverse<TKey, TValue>(this Dictionary<TKey, TValue> map) => map.ToDictionary(p => p.Value, p => p.Key);
    
        public static T[] ToArrayOrNullIfEmpty<T>(this IEnumerable<T> items)
        {
            var array = items?.ToArray();
            return array == null || array.Length == 0 ? null : array;
        }

        public static XElement WithAttribute(this XElement element, XName name, object value)
        {
            element.SetAttributeValue(name, value);
            return element;
        }

        public static XElement WithValue(this XElement element, object value)
        {
            element.SetValue(value ?? string.Empty);
            return element;
        }

        // The document with its declaration.
        public static string SaveToString(this XDocument doc) => (doc.Declaration != null ? doc.Declaration + Environment.NewLine : "") + doc;

        public static XDocument ToXDocument(this XmlDocument doc) => XDocument.Parse(doc.OuterXml);
    }
}
