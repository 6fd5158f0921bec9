/*
 * Maps Carerix company records between the REST API's XML, CRCompanyEntity objects and the address
 * book. Listing, search and single-record reads all go through the addin's client, ask for the
 * Fields paths, and turn each returned XML element into an entity with the private Deserialize.
 * Search either fetches one record by id, or builds a qualifier string from the search terms,
 * pages through the results and keeps those whose phone digits match. Serialize writes the plain
 * editable fields back as XML. CreateAbrFromEntity swaps a stored photo token for what the
 * client's GetPhotoAsync returns.
 */
using static CrmAddin.Carerix.Api.CxRestClient;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.AddressBook;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using Task = System.Threading.Tasks.Task;

namespace CrmAddin.Carerix.Api
{
    class CRCompanyEntityType : CrmEntityType
    {
        internal const string EntityName = "CRCompany";
        /// <summary>
        /// Field paths requested from the API; dotted paths reach into related nodes, such as the
        /// value of the visit country node. The attachment tag path is what lets Deserialize find a
        /// photo, and SearchAsync and GetAsync drop it when pictures are not wanted.
        /// </summary>
        internal static readonly string[] Fields = new string[]
        {
            "visitNumber", "visitNumberSuffix", "visitStreet", "visitCity", "visitPostalCode",
            "toVisitProvinceNode.value", "toVisitCountryNode.value", "name", "toKindNode.value", "division",
            "emailAddress", "notes", "faxNumber", "phoneNumber", "url", "attachments.toTypeNode.tag",
            "creationDate", "deleted", "modificationDate"
        };

        /// <summary>
        /// Show in edit mode and phone activities with edit are offered; plain show and phone
        /// activity with show are not.
        /// </summary>
        public override bool SupportsShowRecord
        { get { return false; } }

        public override bool SupportsShowRecordInEditMode
        { get { return true; } }

        public override bool SupportsCreatePhoneActivity
        { get { return true; } }

        public override bool SupportsCreatePhoneActivityAndEdit
        { get { return true; } }

        public override bool SupportsCreatePhoneActivityAndShow
        { get { return false; } }

        public override string SingularName
        { get { return "Company"; } }

        public override string PluralName
        { get { return "Companies"; } }

        public override string ApiResource
        { get { return "CRCompany"; } }

        /// <summary>
        /// Writes only twelve plain text fields under a root element named after ApiResource;
        /// node-valued fields, dates and the deleted flag are not sent. A null property gives an
        /// empty element, and an entity of another type gives an empty root.
        /// </summary>
        public override string Serialize(CrmEntity entity)
        {
            var xml = new XDocument();
            xml.Add(new XElement(this.ApiResource));
            var root = xml.Root;
            if (entity is CRCompanyEntity recEntity)
            {
                root.Add(new XElement("visitNumber", recEntity.VisitNumber));
                root.Add(new XElement("visitNumberSuffix", recEntity.VisitNumberSuffix));
                root.Add(new XElement("visitStreet", recEntity.VisitStreet));
                root.Add(new XElement("visitCity", recEntity.VisitCity));
                root.Add(new XElement("visitPostalCode", recEntity.VisitPostalCode));
                root.Add(new XElement("name", recEntity.Name));
                root.Add(new XElement("division", recEntity.Division));
                root.Add(new XElement("emailAddress", recEntity.EmailAddress));
                root.Add(new XElement("url", recEntity.Url));
                root.Add(new XElement("notes", recEntity.Notes));
                root.Add(new XElement("faxNumber", recEntity.FaxNumber));
                root.Add(new XElement("phoneNumber", recEntity.PhoneNumber));
            }

            return root.ToString();
        }

        CRCompanyEntity Deserialize(XElement xml)
        {
            // Attachments are optional: with none, photoAttachment stays null and so does
            // PhotoAttachmentId. Otherwise the first attachment whose type tag is exactly
            // PhotoTag, compared ordinally, supplies the id.
            var attachments = xml.Element("attachments")?.Elements("CRAttachment");
            var photoAttachment = attachments?.FirstOrDefault(attachment =>
                string.Equals("PhotoTag",
                    (string)attachment.Element("toTypeNode")?.Element("CRDataNode")?.Element("tag"),
                    StringComparison.Ordinal));
            var result = new CRCompanyEntity
            {
                EmailAddress = (string)xml.Element("emailAddress"),
                Notes = (string)xml.Element("notes"),
                FaxNumber = (string)xml.Element("faxNumber"),
                Name = (string)xml.Element("name"),
                PhoneNumber = (string)xml.Element("phoneNumber"),
                VisitNumber = (string)xml.Element("visitNumber"),
                VisitNumberSuffix = (string)xml.Element("visitNumberSuffix"),
                VisitStreet = (string)xml.Element("visitStreet"),
                VisitCity = (string)xml.Element("visitCity"),
            };
            // Node fields keep their text under the node element, then CRDataNode, then value; a
            // missing level anywhere gives null rather than an exception.
            result.ToVisitProvinceNode =(string)xml.Element("toVisitProvinceNode")?.Element("CRDataNode")?.Element("value");
            result.VisitPostalCode = (string)xml.Element("visitPostalCode");
            result.ToVisitCountryNode = (string)xml.Element("toVisitCountryNode")?.Element("CRDataNode")?.Element("value");
            result.ToKindNode = (string)xml.Element("toKindNode")?.Element("CRDataNode")?.Element("value");
            result.Division = (string)xml.Element("division");
            result.Url = (string)xml.Element("url");
            result.PhotoAttachmentId = (string)photoAttachment?.Attribute("id");
            // Only the exact text 1 marks the record deleted; a missing element or any other text
            // gives false.
            result.Deleted = "1" == (string)xml.Element("deleted");
            // Timestamps are read as invariant-culture local times of the API time zone, tagged
            // with its offset at that moment, so daylight saving is applied.
            var modificationDate = DateTime.Parse((string)xml.Element("modificationDate"), CultureInfo.InvariantCulture);
            // A missing or empty modificationDate or creationDate element makes DateTime.Parse
            // throw, so the response must carry both.
            var creationDate = DateTime.Parse((string)xml.Element("creationDate"), CultureInfo.InvariantCulture);
            result.ModificationDate = new DateTimeOffset(modificationDate, ApiTimeZone.GetUtcOffset(modificationDate));
            result.CreationDate = new DateTimeOffset(creationDate, ApiTimeZone.GetUtcOffset(creationDate));
            // The id comes from the root element's id attribute, not from a child element.
            result.SetId((string)xml.Attribute("id"));
            return result;
        }

        /// <summary>
        /// Parses a whole XML document and maps its root element; text that is not well-formed XML
        /// makes XDocument.Parse throw.
        /// </summary>
        public override CrmEntity Deserialize(string data)
        { return Deserialize(XDocument.Parse(data).Root); }

        /// <summary>
        /// Asks the client for one page of companies changed after the cutoff, written as a UTC
        /// timestamp with +0000 and invariant digits. A cutoff of DateTime.MinValue lists without
        /// deleted records; any later cutoff includes them, and Deserialize sets Deleted on those.
        /// </summary>
        public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count,
            CancellationToken cancellationToken)
        {
            return (await ((CarerixAddin)addin).Client
                    .ListAsync(this.ApiResource, Fields,
                        FormattableString.Invariant($"modificationDate > (NSCalendarDate)'{modifiedAfterUtc:yyyy-MM-dd HH:mm:ss} +0000'"), start,
                        count, includeDeleted: DateTime.MinValue < modifiedAfterUtc).ConfigureAwait(false))
                .Select(x => this.Deserialize(x));
        }

        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            // An id short-circuits the search: the other criteria are ignored and the result holds
            // zero or one entity.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var entity = await GetAsync(addin, searchParameters.Id, searchParameters.WithPictures)
                    .ConfigureAwait(false);
                return entity == null
                    ? Enumerable.Empty<CrmEntity>()
                    : new[] { entity };
            }

            var qualifier = BuildQualifier(searchParameters);
            // The target is Offset + Count: pages are fetched until that many matches are held.
            // The full list is returned, so applying the offset is left to the caller.
            var cache = new List<CRCompanyEntity>(searchParameters.Offset + searchParameters.Count);
            var start = 0;
            var count = searchParameters.Offset + searchParameters.Count;
            var wantedFields = searchParameters.WithPictures
                ? Fields
                : Fields.Except(new[] {"attachments.toTypeNode.tag"}).ToArray();
            // Each request asks for the whole target count from start. Example: Offset 10 and
            // Count 5 give a target of 15, so rows 0 to 14, then 15 to 29 are requested until 15
            // matches are held or a page returns fewer than 15 rows. A whole page is added at
            // once, so the list can exceed the target.
            while (cache.Count < count)
            {
                var result = await ((CarerixAddin)addin).Client
                    .ListAsync(this.ApiResource, wantedFields, qualifier, start, count,
                        includeDeleted: false).ConfigureAwait(false);
                // Rows are kept only when their phone digits contain the search digits; a null
                // phone number counts as empty. With no telephone number the search digits are
                // empty, Contains returns true, and every row is kept.
                cache.AddRange(result.Select(e => this.Deserialize(e))
                    .Where(a => (a.PhoneNumber??"").DigitsOnly(false).Contains(searchParameters.TelephoneNumber?.SearchDigits ?? "")));
                // The check uses the raw page size from before filtering, so a short page means
                // the API has no more rows.
                if (result.Count() < count)
                    break;
                start += count;
            }

            return cache;
        }

        /// <summary>
        /// Builds an API filter from clauses joined by and, each a like match with * wildcards
        /// around the term. Example: email x@y and name Acme give emailAddress like '*x@y*' and
        /// name like '*Acme*'. Null parameters or no usable terms give an empty string.
        /// </summary>
        private static string BuildQualifier(SearchParameters searchParameters)
        {
            if (searchParameters == null)
                return "";

            var q = new StringBuilder();
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // Search digits are spread with * between them, so other characters may sit
                // between the digits: 123 becomes the pattern '*1*2*3*'.
                var s = string.Join("*", searchParameters.TelephoneNumber.SearchDigits.Select(ch => ch));
                q.AppendFormat(CultureInfo.InvariantCulture, "phoneNumber like '*{0}*' and ", s);
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                q.AppendFormat(CultureInfo.InvariantCulture, "emailAddress like '*{0}*' and ", EscapeQualifierLiteral(searchParameters.EmailAddress.Trim()));
            }

            // Each non-blank name adds its own clause, so all names must match; entries are
            // trimmed, and blank or whitespace-only ones are skipped.
            foreach (var n in searchParameters.Names?.Where(n => !string.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>())
            {
                q.AppendFormat(CultureInfo.InvariantCulture, "name like '*{0}*' and ", EscapeQualifierLiteral(n.Trim()));
            }

            // Each place must appear in at least one of the seven address fields. The parentheses
            // keep the or terms from mixing with the surrounding and clauses.
            foreach (var p in searchParameters.Places?.Where(p => !string.IsNullOrWhiteSpace(p)) ?? Enumerable.Empty<string>())
            {
                q.AppendFormat(CultureInfo.InvariantCulture, "(visitNumber like '*{0}*' or visitNumberSuffix like '*{0}*' or visitStreet like '*{0}*' or visitCity like '*{0}*' or visitPostalCode like '*{0}*' or toVisitCountryNode.value like '*{0}*' or toVisitProvinceNode.value like '*{0}*') and ", EscapeQualifierLiteral(p.Trim()));
            }

            // All remaining words are trimmed and joined by single spaces into one phrase, which
            // must appear whole in notes, url or division.
            var remains = string.Join(" ", searchParameters.Others?.Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => w.Trim()) ?? Enumerable.Empty<string>());
            if (!string.IsNullOrEmpty(remains))
            {
                q.AppendFormat(CultureInfo.InvariantCulture, "(notes like '*{0}*' or url like '*{0}*' or division like '*{0}*') and ", EscapeQualifierLiteral(remains));
            }

            // Every clause ends with and plus its surrounding spaces, five characters that are cut
            // from the end of the last clause.
            return q.Length > 0 ? q.ToString(0, q.Length - 5) : "";
        }

        /// <summary>
        /// Backslashes are doubled before quotes get their backslash, so the backslash added for a
        /// quote is not doubled again: O'Neil becomes O\'Neil and a\b becomes a\\b.
        /// </summary>
        private static string EscapeQualifierLiteral(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Fetches one company at the resource path CRCompany/id and maps the response with
        /// Deserialize. The attachment tag path is left out unless pictures are wanted.
        /// </summary>
        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
        {
            var fields = withPictures
                ? Fields
                : Fields.Except(new[] { "attachments.toTypeNode.tag" }).ToArray();
            return this.Deserialize(await ((CarerixAddin)addin).Client.GetAsync(this.ApiResource + "/" + id, fields)
                .ConfigureAwait(false));
        }

        public override CrmEntity CreateEmptyEntity()
        {
            return new CRCompanyEntity();
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            return new CRCompanyEntity(abr);
        }

        /// <summary>
        /// Builds the record through the base mapping. When the Picture field holds a non-empty
        /// string token, that value is replaced with what the client's GetPhotoAsync returns for
        /// it; any other picture value is left as it is.
        /// </summary>
        public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity)
        {
            var abr = base.CreateAbrFromEntity(addin, entity);
            // Convert picture token to image.
            var photoField = abr.Fields.FirstOrDefault(f => ReferenceEquals(f.Descriptor, AddressBookFieldDescriptor.Picture));
            if (photoField != null)
            {
                if (photoField.Value is string photoToken && !string.IsNullOrEmpty(photoToken) )
                {
                    photoField.Value = ((CarerixAddin)addin).Client.GetPhotoAsync(photoToken);
                }
            }

            return abr;
        }
    }
}
