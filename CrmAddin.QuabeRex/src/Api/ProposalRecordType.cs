/*
 * Read-only record type for proposals, with related notes. Its record id joins both
 * proposal_id_hash and proposal_id, and it maps display, contact-type, phone, postcode and email
 * properties to address-book fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class ProposalRecordType : QuabeRexRecordType
    {
        internal static string SingularName => "Proposal";
        internal static string PluralName => SingularName + "s";
        protected override string IdProperty => "proposal_id_hash";
        /// <summary>
        /// With the id "Proposal" the format is "Proposal/{0}/{1}", filled by GetAbrIdFromJson.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}/{1}";

        /// <summary>
        /// Example: proposal_id_hash "ab12" and proposal_id "7" give "Proposal/ab12/7".
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            var id = (string)json[IdProperty];
            var version = (string)json["proposal_id"];
            // A missing hash gives null; a missing proposal_id is formatted as an empty string,
            // giving "Proposal/ab12/".
            return id == null ? null : string.Format(IdFormat, id, version);
        }

        /// <summary>
        /// Read map; the write map is its reverse, so values must stay unique.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = 
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "display_name", AddressBookFieldDescriptor.ContactName },
                { "legal_form", AddressBookFieldDescriptor.ContactType },
                { "CompanyName", AddressBookFieldDescriptor.CompanyName },
                { "telephone_number", AddressBookFieldDescriptor.Phone },
                { "mobile_number", Mobile },
                { "telephone_number_2", Phone2 },
                { "postcode", AddressBookFieldDescriptor.PostalCode },
                { "email_address", AddressBookFieldDescriptor.Email }
            };

        /// <summary>
        /// canCreate keeps its default of false, and notes are this type's only related data.
        /// </summary>
        public ProposalRecordType(QuabeRexAddin addin) 
            : base(addin,
                "Proposal",
                SingularName,
                relatedDataRecordTypes: new RelatedDataRecordType[] { new QuabeRexRelatedNotesRecordType(addin) })
        {
        }
    }
}
