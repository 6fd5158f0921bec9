/*
 * Parses a SOAP reply and turns a Fault inside its Body into an EfficyFaultException. It then
 * exposes the category and function elements named by the request, and the row elements under
 * function/document/rows. The exception's message comes from a small table of detail IDs and
 * otherwise falls back to the fault text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXRIRIX.Common;

namespace CrmAddin.Efficy
{
    class EfficySoapResponse
    {
        readonly XDocument _doc;
        readonly XName _category;
        readonly XName _function;
        internal XElement Body => _doc.Element(EfficyNamespaces.SoapEnv + "Envelope").Element(EfficyNamespaces.SoapEnv + "Body").Element(_category);
        internal EfficySoapResponse(string xml, XName category, XName function)
        {
            // XDocument.Parse throws on malformed XML. The Envelope and Body lookups have no null
            // checks, so the reply must contain both.
            _doc = XDocument.Parse(xml);
            XElement f = _doc.Element(EfficyNamespaces.SoapEnv + "Envelope").Element(EfficyNamespaces.SoapEnv + "Body")
                .Element(EfficyNamespaces.SoapEnv + "Fault");
            if (f != null)
            {
                throw EfficyFaultException.FromFaultElement(f);
            }

            _category = category;
            _function = function;
        }

        /// <summary>
        /// A missing function, document or rows element yields an empty sequence rather than null.
        /// </summary>
        internal IEnumerable<XElement> Rows => Function?.Element("document")?.Element("rows")?.Elements() ?? Enumerable.Empty<XElement>();

        internal XElement Function => Body.Element(_function);

    }
    public class EfficyFaultException : System.Exception
    {
        public string DetailId { get; }
        public string Fault { get; }
        public string FaultCode { get; }

        static string ExceptionMessageFromFaultDetailId(string detailId)
        {
            // Known detail IDs map to a readable message, e.g. "FRMK-2490" gives "The API key is
            // invalid". Null makes the constructor fall back to the fault text through its ??
            // operator.
            switch (detailId)
            {
                case "FRMK-2490":
                    return "The API key is invalid";
                case "ENTT-1518":
                    return "The query key is invalid";
                default:
                    return null;
            }
        }

        EfficyFaultException(string detailId, string fault, string faultCode)
            : base(ExceptionMessageFromFaultDetailId(detailId) ?? fault)
        {
            DetailId = detailId;
            Fault = fault;
            FaultCode = faultCode;
        }

        /// <summary>
        /// Children are looked up without a namespace. When there is no faultstring, the whole
        /// fault element, serialized without formatting, becomes the fault text.
        /// </summary>
        internal static EfficyFaultException FromFaultElement(XElement fault) =>
            new EfficyFaultException(
                fault?.Element("Detail")
                    ?.Value,
                fault?.Element("faultstring")
                    ?.Value ?? fault?.ToString(SaveOptions.DisableFormatting),
                fault?.Element("faultcode")
                    ?.Value);

        public EfficyFaultException(string message)
            : base(message)
        { }

        public EfficyFaultException(string message, System.Exception innerException)
            : base(message, innerException)
        { }

        public EfficyFaultException()
        { }
    }
}
