// Stand-in for SimpleSOAPClient.Models.SoapEnvelopeHeader: the header elements of an envelope.
using System.Xml.Linq;

namespace SimpleSOAPClient.Models
{
    public class SoapEnvelopeHeader
    {
        public XElement[] Headers { get; set; }
    }
}
