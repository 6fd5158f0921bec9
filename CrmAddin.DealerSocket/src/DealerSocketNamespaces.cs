/*
 * Holds the XML namespaces shared by the request and response builders, so names built in one file
 * match names looked up in another.
 */
using System.Xml.Linq;

namespace CrmAddin.DealerSocket
{
	internal static class DealerSocketNamespaces
	{
		/// <summary>
		/// Only a prefix: the search request appends XMLSchema or XMLSchema-instance to form its
		/// xsd and xsi namespace declarations.
		/// </summary>
		internal static readonly XNamespace W3Schema = @"http://www.w3.org/2001/";
		internal static readonly XNamespace StarStandard = @"http://www.starstandard.org/STAR/5";
		internal static readonly XNamespace Oagis = @"http://www.openapplications.org/oagis/9";
		internal static readonly XNamespace DS_WebLeadService = @"https://websecure.dealersocket.com/DS_WebLeadService";
		internal static readonly XNamespace SoapEnvelope = @"http://schemas.xmlsoap.org/soap/envelope/";
	}
}
