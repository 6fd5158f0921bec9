// Stand-in for SimpleSOAPClient.Models.SoapEnvelopeBody: the body element of an envelope.
using System.Xml.Linq;

namespace SimpleSOAPClient.Models
{
    public class SoapEnvelopeBody
    {
        public XElement Value { get; set; }
    }
}
