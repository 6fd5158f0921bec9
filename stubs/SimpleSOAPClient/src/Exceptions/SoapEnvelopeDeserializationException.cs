// Stand-in for SimpleSOAPClient.Exceptions.SoapEnvelopeDeserializationException: XML that could not be read as an envelope.
using System;

namespace SimpleSOAPClient.Exceptions
{
    public class SoapEnvelopeDeserializationException : Exception
    {
        public SoapEnvelopeDeserializationException(string xml, Exception innerException) : base("The SOAP envelope could not be deserialized.", innerException)
        {
            Xml = xml;
        }

        public string Xml { get; }
    }
}
