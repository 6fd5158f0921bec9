// Stand-in for SimpleSOAPClient.ISoapEnvelopeSerializationProvider: turns envelopes into XML and back.
using SimpleSOAPClient.Models;

namespace SimpleSOAPClient
{
    public interface ISoapEnvelopeSerializationProvider
    {
        string ToXmlString(SoapEnvelope envelope);

        SoapEnvelope ToSoapEnvelope(string xml);
    }
}
