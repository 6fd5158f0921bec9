using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Device.Xsi.Client.Cti
{
    // Hands each XML document read from the CTI stream to the handler registered for its root element.
    public class XmlDispatcher
    {
        private readonly Dictionary<string, Action<XmlElement>> _handlers = new Dictionary<string, Action<XmlElement>>();

        private static string Key(string name, string ns) => ns + "|" + name;

        public void RegisterHandler<T>(Action<T> handler)
        {
            var root = (XmlRootAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlRootAttribute));
            var type = (XmlTypeAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlTypeAttribute));
            var name = string.IsNullOrEmpty(root?.ElementName) ? typeof(T).Name : root.ElementName;
            var serializer = new XmlSerializer(typeof(T));
            _handlers[Key(name, root?.Namespace ?? type?.Namespace ?? "")] = e => handler((T)serializer.Deserialize(new XmlNodeReader(e)));
        }

        public bool DispatchDocument(XmlDocument doc)
        {
            var e = doc.DocumentElement;
            if (e == null || !_handlers.TryGetValue(Key(e.LocalName, e.NamespaceURI), out var handler)) return false;
            handler(e);
            return true;
        }
    }
}
