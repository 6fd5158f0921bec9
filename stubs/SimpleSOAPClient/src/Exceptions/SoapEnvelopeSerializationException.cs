// Stand-in for SimpleSOAPClient.Exceptions.SoapEnvelopeSerializationException: an envelope that could not be written.
using System;
using SimpleSOAPClient.Models;

namespace SimpleSOAPClient.Exceptions
{
    public class SoapEnvelopeSerializationException : Exception
    {
        public SoapEnvelopeSerializationException(SoapEnvelope envelope, Exception innerException) : base("The SOAP envelope could not be serialized.", innerException)
        {
            Envelope = envelope;
        }

        public SoapEnvelope Envelope { get; }
    }
}
