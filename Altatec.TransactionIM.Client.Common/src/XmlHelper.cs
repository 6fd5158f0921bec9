/*
 * String-based XML round trip used by SymmetricCipher. The serializer is built from typeof(T), so
 * derived instances need an XmlInclude on T. Both methods catch every exception and return null,
 * so a caller gets the same null for null input, blank input, malformed XML or an object that
 * cannot be serialised.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Altatec.TransactionIM.Client.Common
{
    public static class XmlHelper
    {
        public static string SerializeObjectToXmlString<T>(T value) where T : class
        {
            try
            {
                if (value == null)
                    return null;

                using (StringWriter stringWriter = new StringWriter())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(stringWriter, value);
                    return stringWriter.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }

        }

        public static T DeserializeObjectFromXmlString<T>(string value) where T : class
        {
            T deserializeObject = null;
            try
            {
                if (string.IsNullOrWhiteSpace(value))
                    return deserializeObject;

                using (StringReader stringReader = new StringReader(value))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // The as cast yields null instead of throwing if the result is some other
                    // type.
                    deserializeObject = serializer.Deserialize(stringReader) as T;
                    return deserializeObject;
                }

            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
