// Stand-in for SimpleSOAPClient.Models.SoapEnvelope: a SOAP envelope of header and body.
namespace SimpleSOAPClient.Models
{
    public class SoapEnvelope
    {
        public SoapEnvelopeHeader Header { get; set; }

        public SoapEnvelopeBody Body { get; set; }
    }
}
