using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A contact-like record of an add-in: a type, an id and a set of described fields. The named
    /// properties read and write the first field with that well-known name.
    /// </summary>
    public class AddressBookRecord : AddinRecord, ISearchable
    {
        public AddressBookRecord(AddressBookRecordType type, string id, params AddressBookField[] fields)
            : base(type?.Addin, id)
        {
            Type = type;
            Fields = fields ?? new AddressBookField[0];
        }

        public AddressBookRecordType Type { get; }

        public AddressBookField[] Fields { get; private set; }

        internal void AddField(AddressBookField field) => Fields = Fields.Concat(new[] { field }).ToArray();

        /// <summary>
        /// A copy of this record under the id the CRM gave it (after a save).
        /// </summary>
        public AddressBookRecord AssignId(string id) => new AddressBookRecord(Type, id, Fields);

        public Task<AddressBookRecord> Save() => ((IModifyFeature)CrmAddin).Save(this);

        public Task Delete() => ((IModifyFeature)CrmAddin).Delete(this);

        private string Get(FieldWellKnownName wkn) => this.GetValue<string>(wkn);

        public string ContactName { get => Get(FieldWellKnownName.ContactName); set => this.SetValue(FieldWellKnownName.ContactName, value); }
        public string CompanyName { get => Get(FieldWellKnownName.CompanyName); set => this.SetValue(FieldWellKnownName.CompanyName, value); }
        public string FirstName { get => Get(FieldWellKnownName.FirstName); set => this.SetValue(FieldWellKnownName.FirstName, value); }
        public string LastName { get => Get(FieldWellKnownName.LastName); set => this.SetValue(FieldWellKnownName.LastName, value); }
        public string Title { get => Get(FieldWellKnownName.Title); set => this.SetValue(FieldWellKnownName.Title, value); }
        public string Email { get => Get(FieldWellKnownName.Email); set => this.SetValue(FieldWellKnownName.Email, value); }
        public string Phone { get => Get(FieldWellKnownName.Phone); set => this.SetValue(FieldWellKnownName.Phone, value); }
        public string Fax { get => Get(FieldWellKnownName.Fax); set => this.SetValue(FieldWellKnownName.Fax, value); }
        public string Street { get => Get(FieldWellKnownName.Street); set => this.SetValue(FieldWellKnownName.Street, value); }
        public string City { get => Get(FieldWellKnownName.City); set => this.SetValue(FieldWellKnownName.City, value); }
        public string State { get => Get(FieldWellKnownName.State); set => this.SetValue(FieldWellKnownName.State, value); }
        public string County { get => Get(FieldWellKnownName.County); set => this.SetValue(FieldWellKnownName.County, value); }
        public string PostalCode { get => Get(FieldWellKnownName.PostalCode); set => this.SetValue(FieldWellKnownName.PostalCode, value); }
        public string Country { get => Get(FieldWellKnownName.Country); set => this.SetValue(FieldWellKnownName.Country, value); }
        public string Building { get => Get(FieldWellKnownName.Building); set => this.SetValue(FieldWellKnownName.Building, value); }
        public string Address { get => Get(FieldWellKnownName.Address); set => this.SetValue(FieldWellKnownName.Address, value); }
        public string Website { get => Get(FieldWellKnownName.Website); set => this.SetValue(FieldWellKnownName.Website, value); }
        public string Notes { get => Get(FieldWellKnownName.Notes); set => this.SetValue(FieldWellKnownName.Notes, value); }
        public string Department { get => Get(FieldWellKnownName.Department); set => this.SetValue(FieldWellKnownName.Department, value); }
        public string JobTitle { get => Get(FieldWellKnownName.JobTitle); set => this.SetValue(FieldWellKnownName.JobTitle, value); }
        public string ContactType { get => Get(FieldWellKnownName.ContactType); set => this.SetValue(FieldWellKnownName.ContactType, value); }
        public RawImage Picture { get => this.GetValue<RawImage>(FieldWellKnownName.Picture); set => this.SetValue(FieldWellKnownName.Picture, value); }

        private IEnumerable<string> TextValues(Func<AddressBookField, bool> filter) =>
            Fields.Where(filter).Select(f => f.Value as string).Where(v => !string.IsNullOrWhiteSpace(v));

        public IEnumerable<string> TelephoneNumbers => TextValues(f => f.Descriptor.FieldType == FieldType.Phone || f.Descriptor.WellKnownName == FieldWellKnownName.Phone);

        public IEnumerable<string> EmailAddresses => TextValues(f => f.Descriptor.FieldType == FieldType.Email || f.Descriptor.WellKnownName == FieldWellKnownName.Email);

        public IEnumerable<string> Names => TextValues(f => AddressBookRecordExtensions.NameFieldNames.Contains(f.Descriptor.WellKnownName));

        public IEnumerable<string> TelephonesIndex => TelephoneNumbers;
        public IEnumerable<string> EmailsIndex => EmailAddresses;
        public IEnumerable<string> NamesIndex => Names;
        public IEnumerable<string> PlacesIndex => TextValues(f => AddressBookRecordExtensions.AddressFieldNames.Contains(f.Descriptor.WellKnownName));
        public IEnumerable<string> OthersIndex => TextValues(f => f.Descriptor.FieldType == FieldType.Text && AddressBookRecordExtensions.OtherFieldNames.Contains(f.Descriptor.WellKnownName));

        /// <summary>
        /// Type id, id and fields (with their descriptors) as JSON; pictures are kept as base64.
        /// </summary>
        public string SaveToJson()
        {
            return new JObject
            {
                ["TypeId"] = Type?.Id,
                ["Id"] = Id,
                ["Fields"] = new JArray(Fields.Select(f => new JObject
                {
                    ["Id"] = f.Descriptor.Id,
                    ["FieldType"] = f.Descriptor.FieldType.ToString(),
                    ["WellKnownName"] = f.Descriptor.WellKnownName.ToString(),
                    ["Name"] = f.Descriptor.Name,
                    ["Ordinal"] = f.Descriptor.Ordinal,
                    ["Value"] = f.Value is RawImage img ? Convert.ToBase64String(img.Buffer)
                        : f.Value == null ? JValue.CreateNull() : JToken.FromObject(f.Value),
                })),
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static AddressBookRecord LoadFromJson(ICrmAddin addin, string json)
        {
            var o = JObject.Parse(json);
            var fields = ((JArray)o["Fields"]).Cast<JObject>().Select(f =>
            {
                var type = (FieldType)Enum.Parse(typeof(FieldType), (string)f["FieldType"]);
                var descriptor = new AddressBookFieldDescriptor((string)f["Id"], type,
                    (FieldWellKnownName)Enum.Parse(typeof(FieldWellKnownName), (string)f["WellKnownName"]),
                    (string)f["Name"], (int)f["Ordinal"]);
                var value = f["Value"];
                object v = value == null || value.Type == JTokenType.Null ? null
                    : type == FieldType.Image && value.Type == JTokenType.String ? new RawImage(Convert.FromBase64String((string)value))
                    : value is JValue jv ? jv.Value : value;
                return new AddressBookField(descriptor, v);
            }).ToArray();
            return new AddressBookRecord(addin.FindAddressBookRecordTypeById((string)o["TypeId"]), (string)o["Id"], fields);
        }
    }
}
