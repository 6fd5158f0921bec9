// Stand-in for SimpleSOAPClient.SoapEnvelopeSerializationProvider: the writer settings and namespaces of envelope XML.
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SimpleSOAPClient
{
    public class SoapEnvelopeSerializationProvider
    {
        public XmlWriterSettings XmlWriterSettings { get; } = new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true };

        public XmlSerializerNamespaces XmlSerializerNamespaces { get; } = new XmlSerializerNamespaces(new[] { new XmlQualifiedName("soapenv", "http://schemas.xmlsoap.org/soap/envelope/") });
    }
}
