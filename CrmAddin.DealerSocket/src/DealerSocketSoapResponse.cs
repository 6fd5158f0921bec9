/*
 * Parses a search reply, throws DealerSocketFaultException when it carries an Error message or a
 * Show status other than success, and exposes the CustomerInformation elements as rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CrmAddin.DealerSocket
{
	internal class DealerSocketSoapResponse
	{
		private readonly XDocument _doc;

		/// <summary>
		/// Null when the root is not ShowCustomerInformation in the STAR namespace.
		/// </summary>
		internal XElement ShowCustomerInformation => _doc.Element(DealerSocketNamespaces.StarStandard + "ShowCustomerInformation");

		internal DealerSocketSoapResponse(string xml)
		{
			_doc = XDocument.Parse(xml);
			// The Error response element uses the default namespace instead of the declared ones
			var errorMessage = _doc.Element("Error")?.Element("Message")?.Value;
			if (errorMessage != null)
			{
				throw new DealerSocketFaultException($"Api failure : {errorMessage}");
			}
			var showStatus = ShowCustomerInformation.Element(DealerSocketNamespaces.StarStandard + "ShowCustomerInformationDataArea").Element(DealerSocketNamespaces.StarStandard + "Show");
			// A missing Show element passes unchecked; only a present value other than success
			// fails.
			if (showStatus != null && showStatus.Value != "success")
			{
				throw new DealerSocketFaultException($"Search failure : {showStatus.Value}");
			}
		}

		/// <summary>
		/// Empty, never null, when any level is missing; returns only direct children whose local
		/// name is CustomerInformation, in any namespace.
		/// </summary>
		internal IEnumerable<XElement> Rows => ShowCustomerInformation?.Element(DealerSocketNamespaces.StarStandard + "ShowCustomerInformationDataArea")?.Elements().Where(x => x.Name.LocalName == "CustomerInformation") ?? Enumerable.Empty<XElement>();
	}

	public class DealerSocketFaultException : Exception
	{
		public DealerSocketFaultException(string message) : base(message)
		{
			
		}
	}
}
