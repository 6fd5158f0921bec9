using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    // A Pipedrive person as persons/{id} returns it and persons takes it: phones and e-mails as { value, label, primary }
    // lists, org_id as the organisation ({ value, name }) when read and as its id when sent.
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    internal class PersonEntity : CrmEntity
    {
        [JsonProperty("id")]
        private int? RawId { get => int.TryParse(GetId(), out var id) ? id : (int?)null; set => SetId(value?.ToString()); }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("phone")]
        public JArray Phone { get; set; }

        [JsonProperty("email")]
        public JArray Email { get; set; }

        [JsonProperty("org_id")]
        public JToken OrgId { get; set; }

        [JsonProperty("org_name")]
        public string OrgName { get; set; }

        [JsonProperty("picture_id")]
        public JToken Picture { get; set; }

        public bool ShouldSerializePicture() => false;

        public void SetOrgId(int id) => OrgId = id;

        private static IEnumerable<AddressBookField> Values(JArray values, AddressBookFieldDescriptor descriptor) =>
            (values ?? new JArray()).Where(v => !string.IsNullOrEmpty((string)v["value"]))
                .Select(v => new AddressBookField(string.IsNullOrEmpty((string)v["label"]) ? descriptor : descriptor.CloneWithNewName((string)v["label"]), (string)v["value"]));

        public override IEnumerable<AddressBookField> GetABFields() => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.ContactName, Name),
            new AddressBookField(AddressBookFieldDescriptor.FirstName, FirstName),
            new AddressBookField(AddressBookFieldDescriptor.LastName, LastName),
            new AddressBookField(AddressBookFieldDescriptor.CompanyName, OrgName ?? (OrgId as JObject)?["name"]?.ToString()),
            new AddressBookField(AddressBookFieldDescriptor.Picture, (Picture as JObject)?["pictures"]?["128"]?.ToString()),
        }.Concat(Values(Phone, AddressBookFieldDescriptor.Phone)).Concat(Values(Email, AddressBookFieldDescriptor.Email));

        internal PersonEntity()
        {
        }

        internal PersonEntity(AddressBookRecord abr)
        {
            Name = string.IsNullOrWhiteSpace(abr.ContactName) ? $"{abr.FirstName} {abr.LastName}".Trim() : abr.ContactName;
            FirstName = abr.FirstName;
            LastName = abr.LastName;
            OrgName = abr.CompanyName;
            Phone = new JArray(abr.TelephoneNumbers.Where(t => !string.IsNullOrWhiteSpace(t)).Select((t, i) => new JObject { ["value"] = t, ["primary"] = i == 0 }));
            Email = new JArray(abr.EmailAddresses.Where(e => !string.IsNullOrWhiteSpace(e)).Select((e, i) => new JObject { ["value"] = e, ["primary"] = i == 0 }));
        }
    }
}
