/*
 * Maps the remote CRUser contact resource to CRUserEntity objects and back. Serialize builds the
 * XML body for writes, and the private Deserialize turns each returned XML element into an entity
 * with a photo attachment id, a deleted flag and zoned timestamps. ListAsync, SearchAsync and
 * GetAsync all fetch through the client of the CarerixAddin, sending the Fields list as repeated
 * show parameters, and pass every returned element through Deserialize. SearchAsync filters on the
 * server with a qualifier from BuildQualifier and then filters phone digits again locally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Carerix.Api {
	internal class CRUserEntityType : CrmEntityType {
		internal const string EntityName = "CRUser";
		/// <summary>
		/// Field paths sent as show parameters. Dotted entries such as toCompany.name pull values
		/// from related records, which Deserialize reads from nested elements. Dropping
		/// attachments.toTypeNode.tag when pictures are not wanted leaves PhotoAttachmentId null.
		/// </summary>
		internal static readonly string[] Fields = {
			"visitNumber",
			"visitNumberSuffix",
			"visitStreet",
			"visitCity",
			"visitPostalCode",
			"toVisitProvinceNode.value",
			"toVisitCountryNode.value",

			"firstName",
			"lastName",
			"toCompany.name",
			"businessOrPrivateEmailAddress",
			"attachments.toTypeNode.tag",
			"jobTitle",
			"toSourceNode.value",
			"internalAddress",
			"userInformation",

			"deleted",

			"modificationDate",
			"creationDate",

			"faxNumber",
			"phoneNumber",
			"mobileNumber",
			"faxNumberBusiness",
			"phoneNumberBusiness",
			"mobileNumberBusiness"
		};

		public override bool SupportsShowRecord => false;
		public override bool SupportsShowRecordInEditMode => true;
		public override bool SupportsCreatePhoneActivity => true;
		public override bool SupportsCreatePhoneActivityAndEdit => true;
		public override bool SupportsCreatePhoneActivityAndShow => false;
		public override string SingularName => "Contact";
		public override string ApiResource => "CRUser";

		/// <summary>
		/// Only the writable scalar fields are written; related nodes, dates and deleted are left
		/// out. An entity that is not a CRUserEntity yields an empty CRUser element, and a null
		/// property yields an empty child element.
		/// </summary>
		public override string Serialize(CrmEntity entity) {
			var document = new XDocument();
			document.Add(new XElement("CRUser"));
			var root = document.Root;
			if (entity is CRUserEntity crUser) {
				root.Add(new XElement("firstName", crUser.FirstName));
				root.Add(new XElement("lastName", crUser.LastName));
				root.Add(new XElement("faxNumber", crUser.FaxNumber));
				root.Add(new XElement("phoneNumber", crUser.PhoneNumber));
				root.Add(new XElement("mobileNumber", crUser.MobileNumber));
				root.Add(new XElement("faxNumberBusiness", crUser.FaxNumberBusiness));
				root.Add(new XElement("mobileNumberBusiness", crUser.MobileNumberBusiness));
				root.Add(new XElement("phoneNumberBusiness", crUser.PhoneNumberBusiness));
				root.Add(new XElement("visitNumber", crUser.VisitNumber));
				root.Add(new XElement("visitNumberSuffix", crUser.VisitNumberSuffix));
				root.Add(new XElement("visitStreet", crUser.VisitStreet));
				root.Add(new XElement("visitCity", crUser.VisitCity));
				root.Add(new XElement("visitPostalCode", crUser.VisitPostalCode));
				root.Add(new XElement("jobTitle", crUser.JobTitle));
				root.Add(new XElement("businessOrPrivateEmailAddress", crUser.BusinessOrPrivateEmailAddress));
				root.Add(new XElement("internalAddress", crUser.InternalAddress));
				root.Add(new XElement("userInformation", crUser.UserInformation));
				// userRoleID is sent only when the entity names a company; the company name itself
				// is not written.
				if (!String.IsNullOrEmpty(crUser.ToCompany)) {
					root.Add(new XElement("userRoleID", 11));
				}
			}
			return root.ToString();
		}

		public override CrmEntity Deserialize(string data) => Deserialize(XDocument.Parse(data).Root);

		private static CRUserEntity Deserialize(XElement xml) {
			// The photo is the first CRAttachment whose type node tag equals PhotoTag exactly,
			// case included. Each step uses ?. so a record without attachments gives a null
			// PhotoAttachmentId.
			var photoAttachment = xml.Element("attachments")?.Elements("CRAttachment")?.FirstOrDefault(attachment => "PhotoTag".Equals(attachment.Element("toTypeNode")?.Element("CRDataNode")?.Element("tag")?.Value, StringComparison.Ordinal));
			// The explicit string casts turn missing child elements into null. Node-valued fields
			// such as toVisitCountryNode read the value element of the nested CRDataNode.
			var entity = new CRUserEntity {
				VisitNumber = (string)xml.Element("visitNumber"),
				VisitNumberSuffix = (string)xml.Element("visitNumberSuffix"),
				VisitStreet = (string)xml.Element("visitStreet"),
				VisitCity = (string)xml.Element("visitCity"),
				ToVisitProvinceNode = (string)xml.Element("toVisitProvinceNode")?.Element("CRDataNode")?.Element("value"),
				VisitPostalCode = (string)xml.Element("visitPostalCode"),
				ToVisitCountryNode = (string)xml.Element("toVisitCountryNode")?.Element("CRDataNode")?.Element("value"),
				FirstName = (string)xml.Element("firstName"),
				LastName = (string)xml.Element("lastName"),
				ToSourceNode = (string)xml.Element("toSourceNode")?.Element("CRDataNode")?.Element("value"),
				JobTitle = (string)xml.Element("jobTitle"),
				BusinessOrPrivateEmailAddress = (string)xml.Element("businessOrPrivateEmailAddress"),
				UserInformation = (string)xml.Element("userInformation"),
				FaxNumber = (string)xml.Element("faxNumber"),
				PhoneNumber = (string)xml.Element("phoneNumber"),
				MobileNumber = (string)xml.Element("mobileNumber"),
				MobileNumberBusiness = (string)xml.Element("mobileNumberBusiness"),
				PhoneNumberBusiness = (string)xml.Element("phoneNumberBusiness"),
				FaxNumberBusiness = (string)xml.Element("faxNumberBusiness"),
				PhotoAttachmentId = (string)photoAttachment?.Attribute("id"),
				InternalAddress = (string)xml.Element("internalAddress"),
				ToCompany = (string)xml.Element("toCompany")?.Elements()?.First()?.Element("name")
			};
			// Only the exact text 1 marks a record deleted; a missing element or any other text
			// means not deleted.
			entity.Deleted = "1" == (string)xml.Element("deleted");
			// The API returns local times with no offset. The offset of the API time zone at
			// that moment is applied, so daylight saving is taken into account. A missing date makes
			// DateTime.Parse throw.
			var modificationDate = DateTime.Parse((string)xml.Element("modificationDate"), CultureInfo.InvariantCulture);
			var creationDate = DateTime.Parse((string)xml.Element("creationDate"), CultureInfo.InvariantCulture);
			entity.ModificationDate = new DateTimeOffset(modificationDate, CxRestClient.ApiTimeZone.GetUtcOffset(modificationDate));
			entity.CreationDate = new DateTimeOffset(creationDate, CxRestClient.ApiTimeZone.GetUtcOffset(creationDate));
			entity.SetId((string)xml.Attribute("id"));
			return entity;
		}

		/// <summary>
		/// A modifiedAfterUtc above DateTime.MinValue is passed as includeDeleted, so incremental
		/// listings also return deleted records, which Deserialize flags through Deleted. The
		/// timestamp is written with a fixed +0000 offset, so it must already be UTC.
		/// </summary>
		public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) {
			var cxAddin = addin as CarerixAddin;
			var data = await cxAddin!.Client.ListAsync(
				ApiResource,
				Fields,
				String.Format(CultureInfo.InvariantCulture, "modificationDate > (NSCalendarDate)'{0:yyyy-MM-dd HH:mm:ss} +0000'", modifiedAfterUtc),
				start,
				count,
				modifiedAfterUtc > DateTime.MinValue).ConfigureAwait(false);
			return data.Select(x => Deserialize(x));
		}

		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters) {
			// Get all wanted fields (but no pictures if the caller does not need those)
			var wantedFields = searchParameters.WithPictures ? Fields : Fields.Except(new []{ "attachments.toTypeNode.tag" }).ToArray();
			// First try a straight-up lookup by ID
			if (!String.IsNullOrEmpty(searchParameters.Id)) {
				// An id lookup ignores every other search parameter; a null result gives an empty
				// sequence.
				var entity = await GetAsync(addin, searchParameters.Id, searchParameters.WithPictures).ConfigureAwait(false);
				return entity == null ? Enumerable.Empty<CrmEntity>() : new CrmEntity[]{ entity };
			}
			var qualifier = BuildQualifier(searchParameters);
			// Make the API call (will throw on network troubles)
			var entities = new List<CRUserEntity>(searchParameters.Offset + searchParameters.Count);
			var start = 0;
			// Each request asks for Offset + Count records, and start moves by that same amount.
			// For example, Offset 10 and Count 5 request pages of 15 at start 0, 15, 30. The
			// collected list is returned whole, so it can hold more than count entries.
			var count = searchParameters.Offset + searchParameters.Count;
			// The loop ends once Offset + Count phone-matching records are collected. It also
			// ends when a page comes back short.
			while (entities.Count < count) { // exit condition: all requested entities gotten
				var data = await (addin as CarerixAddin)!.Client.ListAsync(ApiResource, wantedFields, qualifier, start, count).ConfigureAwait(false);
				var xml = data.ToArray();
				// The server qualifier allows any characters between digits, so this keeps only
				// records where one of the six numbers, stripped to digits, holds the search
				// digits as an unbroken run. With no telephone number the search string is empty,
				// and every record passes.
				entities.AddRange(xml.Select(e => Deserialize(e)).Where(a => new[] {
					(a.PhoneNumber ?? "").DigitsOnly(), (a.MobileNumber ?? "").DigitsOnly(), (a.FaxNumber ?? "").DigitsOnly(),
					(a.MobileNumberBusiness ?? "").DigitsOnly(), (a.FaxNumberBusiness ?? "").DigitsOnly(), (a.PhoneNumberBusiness ?? "").DigitsOnly()
				}.Any(tel => tel.Contains(searchParameters.TelephoneNumber?.SearchDigits ?? ""))));
				if (xml.Length < count) break;
				start += count;
			}
			return entities;
		}

		/// <summary>
		/// Each clause is appended with a trailing " and ", and the last five characters are cut
		/// off at the end. Null parameters, or no usable values, give an empty string, which means
		/// no filter.
		/// </summary>
		private static string BuildQualifier(SearchParameters searchParameters) {
			if (searchParameters == null) return "";
			var builder = new StringBuilder();
			if (!String.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits)) {
				// Digits are joined with * so they match with separators in between. For example,
				// 123 becomes 1*2*3 and matches 1-2 3.
				var spacedDigits = String.Join("*", searchParameters.TelephoneNumber.SearchDigits.Select(ch => ch));
				builder.AppendFormat(CultureInfo.InvariantCulture, "(phoneNumber like '*{0}*' or mobileNumber like '*{0}*' or faxNumber like '*{0}*' or mobileNumberBusiness like '*{0}*' or faxNumberBusiness like '*{0}*' or phoneNumberBusiness like '*{0}*') and ", spacedDigits);
			}
			if (!String.IsNullOrEmpty(searchParameters.EmailAddress)) {
				builder.AppendFormat(CultureInfo.InvariantCulture, "businessOrPrivateEmailAddress like '*{0}*' and ", EscapeQualifierValue(searchParameters.EmailAddress.Trim()));
			}
			// Each non-blank name adds its own clause, so every name must match, each in either
			// the first or the last name.
			foreach (var name in searchParameters.Names?.Where(n => !String.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>()) {
				builder.AppendFormat(CultureInfo.InvariantCulture, "(firstName like '*{0}*' or lastName like '*{0}*') and ", EscapeQualifierValue(name.Trim()));
			}
			foreach (var place in searchParameters.Places?.Where(p => !String.IsNullOrWhiteSpace(p)) ?? Enumerable.Empty<string>()) {
				builder.AppendFormat(CultureInfo.InvariantCulture, "(visitNumber like '*{0}*' or visitNumberSuffix like '*{0}*' or visitStreet like '*{0}*' or visitCity like '*{0}*' or visitPostalCode like '*{0}*' or toVisitCountryNode.value like '*{0}*' or toVisitProvinceNode.value like '*{0}*') and ", EscapeQualifierValue(place.Trim()));
			}
			// Other terms are joined with spaces into one phrase. For example, sales and manager
			// search for the text sales manager in a single field.
			var other = String.Join(" ", searchParameters.Others?.Where(w => !String.IsNullOrWhiteSpace(w)).Select(w => w.Trim()) ?? Enumerable.Empty<string>());
			if (!String.IsNullOrEmpty(other)) {
				builder.AppendFormat(CultureInfo.InvariantCulture, "(jobTitle like '*{0}*' or userInformation like '*{0}*' or internalAddress like '*{0}*') and ", EscapeQualifierValue(other));
			}
			return builder.Length > 0 ? builder.ToString(0, builder.Length - 5) : "";
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslash added before a quote
		/// is not doubled again. For example, O'Neil becomes O\'Neil.
		/// </summary>
		private static string EscapeQualifierValue(string value) => value.Replace("\\", "\\\\").Replace("'", "\\'");

		public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) {
			// Same field choice as SearchAsync; the record is fetched from the path CRUser/id.
			var wantedFields = withPictures ? Fields : Fields.Except(new []{ "attachments.toTypeNode.tag" }).ToArray();
			var data = await (addin as CarerixAddin)!.Client.GetAsync($"{ApiResource}/{id}", wantedFields).ConfigureAwait(false);
			return Deserialize(data);
		}

		public override CrmEntity CreateEmptyEntity() => new CRUserEntity();

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => new CRUserEntity(abr);

		/// <summary>
		/// The base record carries the photo attachment id in its Picture field. A non-empty id is
		/// replaced by the task from GetPhotoAsync, which is not awaited here. The download
		/// therefore starts now, and consumers receive a Task of RawImage instead of a string.
		/// </summary>
		public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity) {
			var abr = base.CreateAbrFromEntity(addin, entity);
			var pictureField = abr.Fields.FirstOrDefault(f => f.Descriptor == AddressBookFieldDescriptor.Picture);
			if (pictureField != null) {
				if (pictureField.Value is string attachmentId && !String.IsNullOrEmpty(attachmentId)) {
					pictureField.Value = (addin as CarerixAddin)!.Client.GetPhotoAsync(attachmentId);
				}
			}
			return abr;
		}
	}
}
