/*
 * Turns organization JSON from the API into address-book records. It uses property maps like the
 * contact type, plus a custom "Code" text field. GetFieldValue builds the company name, falling
 * back to the code and a "(No name)" marker. It also flattens the address into one comma-separated
 * line, whether the JSON holds it as an object or as multi-line text. All other descriptors go to
 * the base implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Misc;

namespace CrmAddin.Belnono.Api
{
    internal class OrganizationRecordType : CrmRecordType
    {
        internal static string SingularName => "Organization";
        internal static string PluralName => SingularName + "s";
        /// <summary>
        /// Contact ids from ContactRecordType begin with this same "organization/{id}" shape.
        /// </summary>
        protected override string IdFormat => "organization/{0}";

        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;
        // The add-in searches both types in one call (BelnonoAddin.Search).
        public override System.Threading.Tasks.Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotSupportedException();

        /// <summary>
        /// "homeAddress" is read whole as Address and flattened in GetFieldValue. "code" uses the
        /// static Code descriptor declared below.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                ["homeAddress"] = AddressBookFieldDescriptor.Address,
                ["city"] = AddressBookFieldDescriptor.City,
                ["country"] = AddressBookFieldDescriptor.Country,
                ["name"] = AddressBookFieldDescriptor.CompanyName,
                ["code"] = Code,
                ["phoneNumber"] = AddressBookFieldDescriptor.Phone
            };

        /// <summary>
        /// The reverse direction uses dotted paths into homeAddress and "name[0]". Address itself
        /// has no entry, only its parts.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                [AddressBookFieldDescriptor.Street] = "homeAddress.addressLine",
                [AddressBookFieldDescriptor.City] = "homeAddress.city",
                [AddressBookFieldDescriptor.State] = "homeAddress.state",
                [AddressBookFieldDescriptor.PostalCode] = "homeAddress.postalCode",
                [AddressBookFieldDescriptor.Country] = "homeAddress.country",
                [AddressBookFieldDescriptor.CompanyName] = "name[0]",
                [AddressBookFieldDescriptor.Email] = "email",
                [AddressBookFieldDescriptor.Phone] = "tel"
            };

        /// <summary>
        /// Empty, so organizations define no dynamic descriptors.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[0];

        /// <summary>
        /// Used to split a string-valued address into lines on CR and LF.
        /// </summary>
        internal static readonly char[] _newLineChars = { '\r', '\n' };
        /// <summary>
        /// Custom text descriptor for the organization code. Its ordinal is int.MaxValue.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Code = new AddressBookFieldDescriptor("Code", FieldType.Text, FieldWellKnownName.Custom, "Code", int.MaxValue);

        public OrganizationRecordType(ICrmAddin addin) : base(addin, SingularName, SingularName)
        {
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            if (descriptor == AddressBookFieldDescriptor.CompanyName)
            {
                // A non-blank name is returned trimmed. Otherwise, code " X9 " gives "X9 (No
                // name)", and a blank code gives "(No name)".
                string text = (string)json["name"];
                if (string.IsNullOrWhiteSpace(text))
                {
                    string code = (string)json["code"];
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        text = code.Trim() + " ";
                    }
                    text += "(No name)";
                }
                return text.Trim();
            }
            else if (descriptor == AddressBookFieldDescriptor.Address)
            {
                // property is the map key, "homeAddress", used as a JSON path.
                var token = json.SelectToken(property);
                if (token?.Type == JTokenType.Object)
                {
                    var address = token.ToObject<BelnonoAddress>();
                    var sb = new StringBuilder();

                    // Only non-blank results of address.Lines() are joined.
                    foreach (string line in address.Lines().Where(line => !string.IsNullOrWhiteSpace(line)))
                    {
                        sb.Append(line).Append(", ");
                    }
                    // Drops the trailing ", ". Example: "Main St 1" and "Town" give "Main St 1,
                    // Town". With no non-blank lines, the result is an empty string, not null.
                    if (sb.Length >= 2 && sb.ToString(sb.Length - 2, 2) == ", ")
                    {
                        sb.Remove(sb.Length - 2, 2);
                    }
                    return sb.ToString();
                }
                else if (token?.Type == JTokenType.String)
                {
                    // Example: "A\r\nB" gives "A, B". Empty pieces from CRLF pairs are removed,
                    // but whitespace-only lines are kept, unlike the object path.
                    string[] lines = ((string)token).Split(_newLineChars, StringSplitOptions.RemoveEmptyEntries);
                    return string.Join(", ", lines);
                }
                else
                {
                    // A missing token or any other token type yields null.
                    return null;
                }
            }

            return base.GetFieldValue(descriptor, property, json);
        }
    }
}
