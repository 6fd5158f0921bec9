/*
 * Builds a signed customer-search request as a STAR GetCustomerInformation document and posts it.
 * The constructor writes the fixed header from the key-server client's vendor name and dealer id
 * and leaves an empty CustomerParty. The With methods are chained on the returned instance; each
 * appends criteria into CustomerParty, most of them through one shared SpecifiedPerson element.
 * PostAsync serializes the document, signs that text with an HMAC keyed by the private key, sends
 * it with the public key, and wraps the reply in a DealerSocketSoapResponse, which throws when the
 * reply reports failure.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.DealerSocket.Api;
using IXRIRIX.Common.Extensions;
using System.Xml.Linq;

namespace CrmAddin.DealerSocket
{
	internal class DealerSocketSoapRequest
	{
		/// <summary>
		/// Supplies vendor name, dealer id and the key pair; read in the constructor for the header
		/// and again in PostAsync for signing.
		/// </summary>
		private readonly GalnotecKeyServerClient _keyServerClient;
		private readonly XDocument _doc;
		/// <summary>
		/// Created detached and attached to CustomerParty only by the first person-criteria call,
		/// so a search by id alone carries no SpecifiedPerson element.
		/// </summary>
		private readonly XElement SpecifiedPerson;
		private readonly XElement CustomerParty;




		/// <summary>
		/// Returns the Base64 text of the HMAC-SHA256 over the UTF-8 bytes of body, keyed by the
		/// UTF-8 bytes of privateKey; the 32-byte hash always encodes to a 44-character string.
		/// </summary>
		private static string HashBody(string body, string privateKey)
		{
			using (var alg = new HMACSHA256(Encoding.UTF8.GetBytes(privateKey)))
			{
				using (var str = new MemoryStream(Encoding.UTF8.GetBytes(body)))
				{
					return Convert.ToBase64String(alg.ComputeHash(str));
				}
			}
		}




		internal DealerSocketSoapRequest(GalnotecKeyServerClient keyServerClient)
		{
			_keyServerClient = keyServerClient;
			// Local time with no offset, fixed when the request is built rather than when it is
			// posted.
			var datetimestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

			SpecifiedPerson = new XElement(DealerSocketNamespaces.StarStandard + "SpecifiedPerson");





			CustomerParty = new XElement(DealerSocketNamespaces.StarStandard + "CustomerParty");
			// CustomerParty ends up at
			// GetCustomerInformationDataArea/CustomerInformation/CustomerInformationDetail; the
			// destination code is always DS, and the xsd and xsi prefixes are declared on the
			// root.
			_doc = new XDocument(new XElement(DealerSocketNamespaces.StarStandard + "GetCustomerInformation", new XAttribute(XNamespace.Xmlns + "xsd", DealerSocketNamespaces.W3Schema.NamespaceName + "XMLSchema"), new XAttribute(XNamespace.Xmlns + "xsi", DealerSocketNamespaces.W3Schema.NamespaceName + "XMLSchema-instance"), new XElement(DealerSocketNamespaces.StarStandard + "ApplicationArea", new XElement(DealerSocketNamespaces.StarStandard + "Sender", new XElement(DealerSocketNamespaces.StarStandard + "CreatorNameCode", _keyServerClient.VendorName), new XElement(DealerSocketNamespaces.StarStandard + "SenderNameCode", _keyServerClient.VendorName), new XElement(DealerSocketNamespaces.StarStandard + "DealerNumberID", _keyServerClient.DealerId)), new XElement(DealerSocketNamespaces.StarStandard + "CreationDateTime", datetimestamp), new XElement(DealerSocketNamespaces.StarStandard + "Destination", new XElement(DealerSocketNamespaces.StarStandard + "DestinationNameCode", "DS"))), new XElement(DealerSocketNamespaces.StarStandard + "GetCustomerInformationDataArea", new XElement(DealerSocketNamespaces.StarStandard + "CustomerInformation", new XElement(DealerSocketNamespaces.StarStandard + "CustomerInformationDetail", CustomerParty)))));


		}

		internal DealerSocketSoapRequest WithSearchContactsByFamilyName(string familyName)
		{
			// Adding an element that already has a parent clones it, so SpecifiedPerson is added
			// only once and every With method then writes into that same element.
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			// Each call appends another FamilyName, so calling twice leaves two FamilyName
			// elements.
			SpecifiedPerson.Add(new XElement(DealerSocketNamespaces.StarStandard + "FamilyName", familyName));
			return this;
		}

		internal DealerSocketSoapRequest WithSearchContactsByGivenName(string givenName)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			SpecifiedPerson.Add(new XElement(DealerSocketNamespaces.StarStandard + "GivenName", givenName));
			return this;
		}

		internal DealerSocketSoapRequest WithSearchContactsByCompanyName(string companyName)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			// starstandard:SpecifiedOccupation/starstandard:Description
			SpecifiedPerson.Add(new XElement(DealerSocketNamespaces.StarStandard + "SpecifiedOccupation", new XElement(DealerSocketNamespaces.StarStandard + "Description", companyName)));
			return this;
		}

		/// <summary>
		/// Empty or null parts are left out, but the PostalAddress element is added even when all
		/// three are empty.
		/// </summary>
		internal DealerSocketSoapRequest WithSearchContactsByAddress(string cityName, string lineOne, string state)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			var postalAddress = new XElement(DealerSocketNamespaces.StarStandard + "PostalAddress");
			if (!string.IsNullOrEmpty(cityName))
			{
				postalAddress.Add(new XElement(DealerSocketNamespaces.StarStandard + "CityName", cityName));
			}
			if (!string.IsNullOrEmpty(lineOne))
			{
				postalAddress.Add(new XElement(DealerSocketNamespaces.StarStandard + "LineOne", lineOne));
			}
			if (!string.IsNullOrEmpty(state))
			{
				postalAddress.Add(new XElement(DealerSocketNamespaces.StarStandard + "StateOrProvinceCountrySub-DivisionID", state));
			}
			SpecifiedPerson.Add(postalAddress);
			return this;
		}

		/// <summary>
		/// Each address method adds its own PostalAddress, so chaining this with
		/// WithSearchContactsByState yields two PostalAddress elements rather than one holding both
		/// fields.
		/// </summary>
		internal DealerSocketSoapRequest WithSearchContactsByCityName(string cityName)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			var postalAddress = new XElement(DealerSocketNamespaces.StarStandard + "PostalAddress");
			if (!string.IsNullOrEmpty(cityName))
			{
				postalAddress.Add(new XElement(DealerSocketNamespaces.StarStandard + "CityName", cityName));
			}
			SpecifiedPerson.Add(postalAddress);
			return this;
		}

		internal DealerSocketSoapRequest WithSearchContactsByLineOne(string lineOne)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			var postalAddress = new XElement(DealerSocketNamespaces.StarStandard + "PostalAddress");
			if (!string.IsNullOrEmpty(lineOne))
			{
				postalAddress.Add(new XElement(DealerSocketNamespaces.StarStandard + "LineOne", lineOne));
			}
			SpecifiedPerson.Add(postalAddress);
			return this;
		}

		internal DealerSocketSoapRequest WithSearchContactsByState(string state)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			var postalAddress = new XElement(DealerSocketNamespaces.StarStandard + "PostalAddress");
			if (!string.IsNullOrEmpty(state))
			{
				postalAddress.Add(new XElement(DealerSocketNamespaces.StarStandard + "StateOrProvinceCountrySub-DivisionID", state));
			}
			SpecifiedPerson.Add(postalAddress);
			return this;
		}

		internal DealerSocketSoapRequest WithSearchContactsByEmail(string email)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			// The channel code is always the text email address; the searched value goes in URIID.
			SpecifiedPerson.Add(new XElement(DealerSocketNamespaces.StarStandard + "URICommunication", new XElement(DealerSocketNamespaces.StarStandard + "ChannelCode", "email address"), new XElement(DealerSocketNamespaces.StarStandard + "URIID", email)));
			return this;
		}

		internal DealerSocketSoapRequest WithSearchContactsByTelephone(string telephone)
		{
			if (SpecifiedPerson.Parent == null) CustomerParty.Add(SpecifiedPerson);
			SpecifiedPerson.Add(new XElement(DealerSocketNamespaces.StarStandard + "TelephoneCommunication", new XElement(DealerSocketNamespaces.StarStandard + "CompleteNumber", telephone)));
			return this;
		}

		/// <summary>
		/// PartyID goes straight into CustomerParty and does not attach SpecifiedPerson; its
		/// position among CustomerParty's children follows call order.
		/// </summary>
		internal DealerSocketSoapRequest WithSearchContactsById(string PartyID)
		{
			CustomerParty.Add(new XElement(DealerSocketNamespaces.StarStandard + "PartyID", PartyID));
			return this;
		}

		internal async Task<DealerSocketSoapResponse> PostAsync(HttpClient client)
		{
			// The hash is taken over the same serialized text that is sent as the body, so the
			// document must not change between hashing and building the content.
			var hash = HashBody(_doc.ToString(), _keyServerClient.PrivateKey);
			using (var content = new StringContent(_doc.ToString(), Encoding.UTF8, "text/xml"))
			{
				// The header is set on this request's content, so the shared client keeps no
				// earlier value and concurrent posts do not share it.
				content.Headers.TryAddWithoutValidation("Authentication", $"{_keyServerClient.PublicKey}:{hash}");
				// The reply text is parsed by the DealerSocketSoapResponse constructor, which
				// throws DealerSocketFaultException on an error message or a non-success status;
				// ConfigureAwait(true) resumes on the captured context.
				return new DealerSocketSoapResponse(await client.PostContentForResultAsString("https://api.dealersocket.com/api/DealerSocket/SearchEntity", content, null).ConfigureAwait(true));
			}
		}

		/// <summary>
		/// Returns the same serialized text that PostAsync signs and sends.
		/// </summary>
		public override string ToString()
		{
			return _doc.ToString();
		}
	}
}
