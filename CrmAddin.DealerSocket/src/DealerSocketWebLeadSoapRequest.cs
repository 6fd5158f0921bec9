/*
 * Builds a SOAP ProcessWebLead envelope that carries a phone call as a web lead and posts it. The
 * constructor fixes the envelope with an empty header, a fixed code and source, and keeps the
 * strXML element. WithCallPacket builds an ADF lead whose comments hold the call details and
 * stores the serialized lead as CDATA in strXML. PostAsync sends the envelope and reports only
 * whether the service answered 202 Accepted.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CrmAddin.DealerSocket
{
	internal class DealerSocketWebLeadSoapRequest
	{
		private readonly XDocument _doc;
		/// <summary>
		/// Kept so WithCallPacket can fill the payload after the envelope exists; it stays empty
		/// until then.
		/// </summary>
		private readonly XElement strXMLNode;

		internal DealerSocketWebLeadSoapRequest()
		{
			strXMLNode = new XElement(DealerSocketNamespaces.DS_WebLeadService + "strXML");
			_doc = new XDocument(new XElement(DealerSocketNamespaces.SoapEnvelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", DealerSocketNamespaces.SoapEnvelope.NamespaceName), new XAttribute(XNamespace.Xmlns + "ds", DealerSocketNamespaces.DS_WebLeadService.NamespaceName), new XElement(DealerSocketNamespaces.SoapEnvelope + "Header"), new XElement(DealerSocketNamespaces.SoapEnvelope + "Body", new XElement(DealerSocketNamespaces.DS_WebLeadService + "ProcessWebLead", strXMLNode, new XElement(DealerSocketNamespaces.DS_WebLeadService + "strCode", "DORDEREX"), new XElement(DealerSocketNamespaces.DS_WebLeadService + "strSource", "Galnotec")))));
		}

		/// <summary>
		/// Each call appends another CDATA section to strXML, so calling twice sends two lead
		/// documents in one element.
		/// </summary>
		internal DealerSocketWebLeadSoapRequest WithCallPacket(string ExternalSiteId, DateTime requestDate, string callType, int duration, string tollFreeNumber, string redirectNumber)
		{
			// Status is always Completed and recording always empty; only duration and the two
			// numbers come from the caller.
			var callPacket = new XDocument(
					new XElement("call",
						new XElement("duration", duration),
						new XElement("status", "Completed"),
						new XElement("recording", ""),
						new XElement("tollFreeNumber", tollFreeNumber),
						new XElement("redirect", redirectNumber)
					)
				);
			var xdfpacket = CreateXdfPacket(requestDate, ExternalSiteId, callType, callPacket);
			// The lead travels as escaped text rather than child nodes, so its elements are not in
			// the envelope's namespaces.
			strXMLNode.Add(new XCData(xdfpacket.ToString()));
			return this;
		}

		static XDocument CreateXdfPacket(DateTime requestDate, string ExternalSiteId, string callType, XDocument callPacket)
		{
			// Year-month-day with 24-hour time, later wrapped as { ts '...' } in requestdate.
			var formattedDate = requestDate.ToString("yyyy-MM-dd HH:mm:ss");
			// The call packet is serialized and nested as CDATA inside comments, one level deeper
			// than the lead itself.
			var holder = new XCData(callPacket.ToString());
			// Apart from callType, ExternalSiteId, the date and the comments, every field is fixed
			// or left empty; the prospect count and the Count id are always 1.
			var xdfpacket = new XDocument(
			new XElement("adf",
			  new XElement("prospectcount", "1"),
			  new XElement("uniqueidentifier"),
			  new XElement("prospect", new XAttribute("status", "new"),
				new XElement("dealersocket_department", "Sales"),
				new XElement("id", new XAttribute("sequence", "1"), new XAttribute("source", "VendorInternalCallId")),
				new XElement("id", new XAttribute("sequence", "2"), new XAttribute("source", "CallType"), callType),
				new XElement("id", new XAttribute("sequence", "3"), new XAttribute("source", "Count"), "1"),
				new XElement("requestdate", "{ ts '" + formattedDate + "' }"),
				new XElement("vehicle",
				  new XElement("year"),
				  new XElement("make"),
				  new XElement("model")),
				new XElement("customer", new XElement("contact",
					 new XElement("name", new XAttribute("part", "first")),
					 new XElement("name", new XAttribute("part", "last")),
					 new XElement("phone", new XAttribute("type", "voice")),
					 new XElement("address", new XAttribute("type", "home"),
					   new XElement("street", new XAttribute("line", "1")),
					   new XElement("city"),
					   new XElement("regioncode"),
					   new XElement("postalcode"),
					   new XElement("country")
			   )
				)),
				new XElement("comments", holder)),
			  new XElement("vendor",
				new XElement("id", new XAttribute("sequence", "1"), new XAttribute("source", "ExternalSiteId"), ExternalSiteId),
				new XElement("id", new XAttribute("sequence", "2"), new XAttribute("source", "AgentID")),
				new XElement("vendorname")
			  ),
			  new XElement("provider",
				new XElement("service")
			  )
			));
			return xdfpacket;
		}

		internal async Task<bool> PostAsync(HttpClient client)
		{
			using (var content = new StringContent(_doc.ToString(), Encoding.UTF8, "text/xml"))
			{
				// Only 202 Accepted gives true; any other status, including 200 OK, gives false,
				// and the response body is not read.
				var xdfResponse = await client.PostAsync("https://websecure-sprint.dealersocket.engineering/DS_WebLeadService/Process.asmx?op=ProcessWebLead", content).ConfigureAwait(true);
				return xdfResponse.StatusCode == System.Net.HttpStatusCode.Accepted;
			}
		}

		public override string ToString()
		{
			return _doc.ToString();
		}
	}
}
