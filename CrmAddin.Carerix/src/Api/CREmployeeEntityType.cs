/*
 * Maps CREmployee records to CREmployeeEntity objects and back as XML. ListAsync, SearchAsync and
 * GetAsync fetch records through the add-in's client and pass each returned element through the
 * private Deserialize. They request the shared Fields list, without photo when pictures are not
 * wanted. SearchAsync first builds a server query string with BuildQualifier, then pages through
 * the results and filters them again locally on phone digits. Serialize produces the XML body for
 * writes, and the capability flags tell the host which record actions this type offers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Carerix.Api
{
	internal class CREmployeeEntityType : CrmEntityType
	{
		public override bool SupportsShowRecord { get { return false; } }
		public override bool SupportsShowRecordInEditMode { get { return true; } }
		public override bool SupportsCreatePhoneActivity { get { return true; } }
		public override bool SupportsCreatePhoneActivityAndEdit { get { return true; } }
		public override bool SupportsCreatePhoneActivityAndShow { get { return false; } }

		public override string SingularName { get { return "Candidate"; } }
		public override string ApiResource { get { return "CREmployee"; } }

		/// <summary>
		/// Field paths requested on every list, search and get. The photo entry is dropped when
		/// pictures are not wanted, and dotted entries such as toHomeProvinceNode.value read the
		/// value of a linked node.
		/// </summary>
		internal static readonly string[] Fields =
		{
			"homeNumber", "homeNumberSuffix", "homeStreet", "homeCity", "homePostalCode", "toHomeProvinceNode.value", "toHomeCountryNode.value", "firstName", "lastName", "jobTitle", "category", "notes",
			"homeEmailAddress", "photo", "deleted", "modificationDate", "creationDate", "faxNumber", "phoneNumber", "mobileNumber", "faxNumberBusiness", "phoneNumberBusiness", "mobileNumberBusiness"
		};

		/// <summary>
		/// Writes only the address, name, job title, email, notes and six phone fields under a
		/// CREmployee root. Province, country, category, photo, deleted and the dates are not
		/// written. An entity that is not a CREmployeeEntity yields an empty root element.
		/// </summary>
		public override string Serialize(CrmEntity entity)
		{
			var xml = new XDocument();
			xml.Add(new XElement(ApiResource));
			var xmlRoot = xml.Root;
			var crmEntity = entity as CREmployeeEntity;
			if (crmEntity != null)
			{
				xmlRoot.Add(new XElement("homeNumber", crmEntity.HomeNumber));
				xmlRoot.Add(new XElement("homeNumberSuffix", crmEntity.HomeNumberSuffix));
				xmlRoot.Add(new XElement("homeStreet", crmEntity.HomeStreet));
				xmlRoot.Add(new XElement("homeCity", crmEntity.HomeCity));
				xmlRoot.Add(new XElement("homePostalCode", crmEntity.HomePostalCode));
				xmlRoot.Add(new XElement("firstName", crmEntity.FirstName));
				xmlRoot.Add(new XElement("lastName", crmEntity.LastName));
				xmlRoot.Add(new XElement("jobTitle", crmEntity.JobTitle));
				xmlRoot.Add(new XElement("homeEmailAddress", crmEntity.HomeEmailAddress));
				xmlRoot.Add(new XElement("notes", crmEntity.Notes));
				xmlRoot.Add(new XElement("faxNumber", crmEntity.FaxNumber));
				xmlRoot.Add(new XElement("phoneNumber", crmEntity.PhoneNumber));
				xmlRoot.Add(new XElement("mobileNumber", crmEntity.MobileNumber));
				xmlRoot.Add(new XElement("faxNumberBusiness", crmEntity.FaxNumberBusiness));
				xmlRoot.Add(new XElement("mobileNumberBusiness", crmEntity.MobileNumberBusiness));
				xmlRoot.Add(new XElement("phoneNumberBusiness", crmEntity.PhoneNumberBusiness));
			}
			return xmlRoot.ToString();
		}

		/// <summary>
		/// A missing element becomes a null string. Province, country and category come from the
		/// value child of a nested CRDataNode, and the null-conditional steps keep a missing node
		/// from throwing.
		/// </summary>
		private static CREmployeeEntity Deserialize(XElement xml)
		{
			RawImage image = null;
			var photoData = (string)xml.Element("photo");
			// An absent or empty photo leaves Photo null, while text that is not valid base64
			// makes Convert throw FormatException.
			if (!string.IsNullOrEmpty(photoData))
			{
				var bytes = Convert.FromBase64String(photoData);
				if (bytes.Length > 0)
					image = new RawImage(bytes);
			}
			// Deleted is true only for the exact text "1".
			var entity = new CREmployeeEntity
			{
				HomeNumber = (string)xml.Element("homeNumber"),
				HomeNumberSuffix = (string)xml.Element("homeNumberSuffix"),
				HomeStreet = (string)xml.Element("homeStreet"),
				HomeCity = (string)xml.Element("homeCity"),
				HomeProvince = (string)xml.Element("toHomeProvinceNode")?.Element("CRDataNode")?.Element("value"),
				HomePostalCode = (string)xml.Element("homePostalCode"),
				HomeCountry = (string)xml.Element("toHomeCountryNode")?.Element("CRDataNode")?.Element("value"),
				FirstName = (string)xml.Element("firstName"),
				LastName = (string)xml.Element("lastName"),
				Category = (string)xml.Element("toCategoryNode")?.Element("CRDataNode")?.Element("value"),
				JobTitle = (string)xml.Element("jobTitle"),
				HomeEmailAddress = (string)xml.Element("homeEmailAddress"),
				Notes = (string)xml.Element("notes"),
				FaxNumber = (string)xml.Element("faxNumber"),
				PhoneNumber = (string)xml.Element("phoneNumber"),
				MobileNumber = (string)xml.Element("mobileNumber"),
				MobileNumberBusiness = (string)xml.Element("mobileNumberBusiness"),
				PhoneNumberBusiness = (string)xml.Element("phoneNumberBusiness"),
				FaxNumberBusiness = (string)xml.Element("faxNumberBusiness"),
				Photo = image,
				Deleted = "1" == (string)xml.Element("deleted")
			};
			// Local times of the API time zone, tagged with its offset at that moment.
			var modificationDate = DateTime.Parse((string)xml.Element("modificationDate"), CultureInfo.InvariantCulture);
			// Both dates are required, because a missing element casts to null and DateTime.Parse
			// then throws.
			var creationDate = DateTime.Parse((string)xml.Element("creationDate"), CultureInfo.InvariantCulture);
			// The offset is looked up for that moment, so records from different seasons can carry
			// different offsets.
			entity.ModificationDate = new DateTimeOffset(modificationDate, CxRestClient.ApiTimeZone.GetUtcOffset(modificationDate));
			entity.CreationDate = new DateTimeOffset(creationDate, CxRestClient.ApiTimeZone.GetUtcOffset(creationDate));
			// The id comes from the root's id attribute, not from a child element.
			entity.SetId((string)xml.Attribute("id"));
			return entity;
		}

		public override CrmEntity Deserialize(string data)
		{
			return Deserialize(XDocument.Parse(data).Root);
		}

		public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, System.Threading.CancellationToken cancellationToken)
		{
			// The qualifier compares modificationDate with the UTC time written as yyyy-MM-dd
			// HH:mm:ss +0000 in invariant culture. The last argument is true only when a bound
			// later than DateTime.MinValue was given. The Select is lazy, so Deserialize runs as
			// the caller enumerates.
			var list = await ((CarerixAddin)addin).Client.ListAsync(ApiResource, Fields, FormattableString.Invariant($"modificationDate > (NSCalendarDate)'{modifiedAfterUtc:yyyy-MM-dd HH:mm:ss} +0000'"), start, count, DateTime.MinValue < modifiedAfterUtc).ConfigureAwait(false);
			return list.Select(x => Deserialize(x));
		}

		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
		{
			// An id bypasses every other criterion and yields at most one record.
			if(!string.IsNullOrEmpty(searchParameters.Id))
			{
				var record = await GetAsync(addin, searchParameters.Id, searchParameters.WithPictures).ConfigureAwait(false);
				return record == null ? Enumerable.Empty<CrmEntity>() : new[] { record };
			}
			// see: http://devcentral.carerix.com/content/en/Queries.html
			// also: http://devcentral.carerix.com/content/en/WBDs/CREmployee.html
			string qualifier = BuildQualifier(searchParameters);
			// The loop target is Offset + Count, so with Offset 20 and Count 10 up to 30 matches
			// are gathered. Skipping the first Offset of them is left to the caller.
			var crmEntities = new List<CREmployeeEntity>(searchParameters.Offset + searchParameters.Count);
			int start = 0;
			int count = searchParameters.Offset + searchParameters.Count;
			var wantedFields = searchParameters.WithPictures ? Fields : Fields.Except(new[] { "photo" }).ToArray();
			// Pages of count records are fetched until the filtered list holds Offset + Count
			// records. A short page ends the loop, so a page of exactly count records
			// always costs one more request.
			while(crmEntities.Count < count)
			{
				// Each request asks for count records from start, and start then advances by
				// count, so pages do not overlap.
				var employees = await ((CarerixAddin)addin).Client.ListAsync(ApiResource, wantedFields, qualifier, start, count, false).ConfigureAwait(false);
				// The server qualifier puts wildcards between digits, so it also matches numbers
				// with extra digits in between. This local check keeps only records where the
				// search digits appear next to each other in one of five numbers once non-digits
				// are stripped. For search digits 123, a number stored as 1-23 passes, but 1-4-23
				// (digits 1423) does not. With no search digits, the empty string matches every
				// record.
				crmEntities.AddRange(employees.Select(e => Deserialize(e)).Where(a => new[] { (a.PhoneNumber ?? "").DigitsOnly(), (a.MobileNumber ?? "").DigitsOnly(), (a.FaxNumber ?? "").DigitsOnly(), (a.MobileNumberBusiness ?? "").DigitsOnly(), (a.FaxNumberBusiness ?? "").DigitsOnly() }.Any(tel => tel.Contains(searchParameters.TelephoneNumber?.SearchDigits ?? ""))));
				// The check uses the unfiltered page size, so records dropped locally do not end
				// paging early.
				if(employees.Count() < count) // less than the count requested? -> no more employees to get
					break;
				start += count;
			}
			return crmEntities;
		}

		// quotes and backslashes would end or escape the literal; a wildcard still matches them
		private static string EscapeLiteral(string value)
		{
			// For example, O'Brien becomes O*Brien.
			return value.Replace("\\", "*").Replace("'", "*");
		}

		/// <summary>
		/// Each criterion adds a clause ending in " and ", and the last five characters are cut at
		/// the end. No criteria, or null parameters, give an empty string.
		/// </summary>
		private static string BuildQualifier(SearchParameters searchParameters)
		{
			if (searchParameters == null) return "";
			var qualifier = new System.Text.StringBuilder();
			if(!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
			{
				// search the candidate's phone & mobile: try to find all digits from {searchDigits} next to each other
				var delimitedSearchDigits = string.Join("*", searchParameters.TelephoneNumber.SearchDigits.Select(ch => ch));
				qualifier.AppendFormat(CultureInfo.InvariantCulture, "(phoneNumber like '*{0}*' or mobileNumber like '*{0}*' or faxNumber like '*{0}*' or mobileNumberBusiness like '*{0}*' or faxNumberBusiness like '*{0}*') and ", delimitedSearchDigits);
			}
			if(!string.IsNullOrEmpty(searchParameters.EmailAddress))
				qualifier.AppendFormat(CultureInfo.InvariantCulture, "homeEmailAddress like '*{0}*' and ", EscapeLiteral(searchParameters.EmailAddress.Trim()));
			// Each name forms its own clause joined by "and", so every name must match either the
			// first or the last name.
			foreach(var name in searchParameters.Names?.Where(n => !string.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>())
				qualifier.AppendFormat(CultureInfo.InvariantCulture, "(firstName like '*{0}*' or lastName like '*{0}*') and ", EscapeLiteral(name.Trim()));
			foreach(var place in searchParameters.Places?.Where(p => !string.IsNullOrWhiteSpace(p)) ?? Enumerable.Empty<string>())
				qualifier.AppendFormat(CultureInfo.InvariantCulture, "(homeNumber like '*{0}*' or homeNumberSuffix like '*{0}*' or homeStreet like '*{0}*' or homeCity like '*{0}*' or homePostalCode like '*{0}*' or toHomeCountryNode.value like '*{0}*' or toHomeProvinceNode.value like '*{0}*') and ", EscapeLiteral(place.Trim()));
			// All other words are joined by single spaces into one phrase. For example, sales and
			// manager are searched as the single substring "sales manager".
			string others = string.Join(" ", searchParameters.Others?.Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => w.Trim()) ?? Enumerable.Empty<string>());
			if(!string.IsNullOrEmpty(others))
				qualifier.AppendFormat(CultureInfo.InvariantCulture, "(jobTitle like '*{0}*' or category like '*{0}*' or notes like '*{0}*') and ", EscapeLiteral(others));
			if(qualifier.Length > 0)
			{
				// remove trailing " and "
				qualifier.Length -= 5;
				return qualifier.ToString();
			}
			return "";
		}

		public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
		{
			var fields = withPictures ? Fields : Fields.Except(new[] { "photo" }).ToArray();
			// The id is appended to the resource path as given, for example CREmployee/42.
			return Deserialize(await ((CarerixAddin)addin).Client.GetAsync(ApiResource + "/" + id, fields).ConfigureAwait(false));
		}

		public override CrmEntity CreateEmptyEntity()
		{
			return new CREmployeeEntity();
		}

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
		{
			return new CREmployeeEntity(abr);
		}
	}
}
