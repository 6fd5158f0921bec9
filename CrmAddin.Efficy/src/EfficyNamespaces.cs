/*
 * Holds the SOAP envelope namespace and the CRM's XML namespace, which the request and response
 * builders share.
 */
using System.Xml.Linq;

namespace CrmAddin.Efficy
{
    static class EfficyNamespaces
    {
        internal static readonly XNamespace SoapEnv = "http://schemas.xmlsoap.org/soap/envelope/";
        internal static readonly XNamespace Efficy = "http://www.efficy.com";
    }
}
