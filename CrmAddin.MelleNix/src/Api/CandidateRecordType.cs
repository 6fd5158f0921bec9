/*
 * Maps a candidate returned by the service as JSON onto address book fields, through the maps and
 * definitions the base record type reads. Fixed properties supply the name, email and picture.
 * Each entry of the phone_numbers array becomes its own phone field. The id "candidate" is the key
 * the addin uses to pick candidates out of a search response, and it is matched against the first
 * '|' part of a record id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.MelleNix.Api
{
    internal class CandidateRecordType : MelleNixRecordType
    {
        internal static string SingularName => "Candidate";
        /// <summary>
        /// The plural form is what settings store and the config grid offers; Load compares it
        /// case-insensitively, so "candidates" also enables this type.
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Keys are JSON property names; nameof(Name).ToLower() yields "name".
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(Name).ToLower(), AddressBookFieldDescriptor.ContactName },
            { "email", AddressBookFieldDescriptor.Email },
            { "profile_picture_url", AddressBookFieldDescriptor.Picture },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
        {
            new DynamicDescriptorDefinition
            {
                // Every element the selector matches yields one phone field, and the index
                // placeholder keeps several numbers' field ids apart.
                AbfdIdExpression = "Phone_@(index)",
                AbfValueExpression = "@(value)",
                Selector = "phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
            },
        };

        /// <summary>
        /// A candidate must carry a name.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };
        
        /// <summary>
        /// "candidate" is the Id that Search and record ids compare against.
        /// </summary>
        public CandidateRecordType(ICrmAddin addin) : base(addin, "candidate", SingularName)
        {
        }

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            throw new NotImplementedException();
        }
    }
}
