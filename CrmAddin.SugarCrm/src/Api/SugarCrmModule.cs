/*
 * Holds one CRM module's settings and its full field list, and derives phone, email, name and
 * address field views by filtering that list on field type or well-known name; each view re-runs
 * its filter every time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SugarCrm.Api
{    
    public class SugarCrmModule
    {
        /// <summary>
        /// AddressFields keeps a field only if its well-known name is one of these five.
        /// </summary>
        private static readonly FieldWellKnownName[] _addressFieldWkns = new[] { FieldWellKnownName.Address, FieldWellKnownName.City, FieldWellKnownName.Country, FieldWellKnownName.PostalCode, FieldWellKnownName.State };

        public bool Enabled { get; set; }
        public List<SugarCrmField> Fields { get; } = new List<SugarCrmField>(); // all fields regardless of Enabled & CanModify
        public string Name { get; set; }
        public string LabelPlural { get; set; }
        public string LabelSingular { get; set; }
        public bool CanModify { get; set; }
        internal RelatedDataKind RelationKind { get; set; } = RelatedDataKind.Undefined;

        // the following return fields regardless of their settings Enabled & CanModify
        internal IEnumerable<SugarCrmField> PhoneFields => Fields.Where(f => f.Properties.FieldType == FieldType.Phone);
        /// <summary>
        /// First email-typed field in list order, or null when there is none.
        /// </summary>
        internal SugarCrmField EmailField => Fields.FirstOrDefault(f => f.Properties.FieldType == FieldType.Email);
        internal IEnumerable<SugarCrmField> NameFields => Fields.Where(f => f.Properties.WellKnownName == FieldWellKnownName.ContactName || f.Properties.WellKnownName == FieldWellKnownName.CompanyName);
        internal IEnumerable<SugarCrmField> AddressFields => Fields.Where(f => _addressFieldWkns.Contains(f.Properties.WellKnownName));

        public override string ToString()
        {
            // With LabelPlural null and Name "Leads", this returns "Leads".
            return LabelPlural ?? Name;
        }
    }
}
