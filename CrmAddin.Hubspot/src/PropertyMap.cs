/*
 * Maps one or more named properties of a CRM record's JSON onto a single address book field.
 * Reading joins the named tokens with spaces, and writing splits the field value back across the
 * names. Equality and hashing depend only on the ordered names. FromSchema builds a single-name
 * map from a schema property.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Hubspot {
    internal class PropertyMap {
        internal AddressBookFieldDescriptor Descriptor { get; }

        private string[] _names;
        private int _hash;
        internal string[] Names {
            get { return _names; }
            private set {
                _names = value;
                // The hash is cached whenever Names is set, which happens only in the constructor,
                // so it stays consistent with Equals; null names hash like an empty list.
                _hash = string.Join(",", value ?? new string[0]).GetHashCode();
            }
        }
        internal string[] ValidValues { get; }
        internal bool IsInternal { get; }

        internal PropertyMap(string name, AddressBookFieldDescriptor descriptor) : this(new[] { name }, descriptor) { }

        internal PropertyMap(string name, AddressBookFieldDescriptor descriptor, string[] validValues) : this(name, descriptor) {
            ValidValues = validValues;
        }

        internal PropertyMap(IEnumerable<string> names, AddressBookFieldDescriptor descriptor) {
            Names = names.ToArray();
            Descriptor = descriptor;
        }

        internal PropertyMap(string name, AddressBookFieldDescriptor descriptor, bool isInternal) : this(name, descriptor) {
            IsInternal = isInternal;
        }

        internal AddressBookField GetField(JToken properties) {
            // Missing tokens cast to null and join as empty text, so names "first,last" with only
            // first = "Ann" give "Ann ".
            var p = properties == null ? "" : string.Join(" ", Names.Select(n => (string)properties.SelectToken(n)));
            // Internal maps yield no field at all when every token is empty, rather than an empty
            // field.
            if (IsInternal && string.IsNullOrEmpty(p)) {
                return null;
            }
            return new AddressBookField(Descriptor, p);
        }

        public override int GetHashCode() {
            return _hash;
        }

        public override bool Equals(object obj) {
            var other = obj as PropertyMap;
            // A map with null names never equals anything, not even itself.
            if (other == null || other.Names == null || Names == null) {
                return false;
            }

            return Names.SequenceEqual(other.Names);
        }

        internal IEnumerable<JProperty> GetJProperties(IEnumerable<AddressBookField> fields) {
            var properties = new JProperty[Names.Length];
            // The split count caps the parts at Names.Length, so the last name takes the
            // remainder: "Ann Lee Smith" over two names gives "Ann" and "Lee Smith".
            var fieldVal = (fields.SingleOrDefault(f => f.Descriptor.Id == Descriptor.Id)?.Value as string)?.Split(Space, Names.Length);
            var ret = (fieldVal ?? Enumerable.Empty<string>()).ToArray();
            // Pads with nulls so every name gets an entry, even when the field is absent or has
            // fewer words.
            ret = ret.Concat(Enumerable.Repeat((string)null, Names.Length - ret.Length)).ToArray();
            for (var i = 0; i < Names.Length; i++) {
                // With valid values set, a value that matches case-insensitively is sent
                // upper-cased; anything else, including null, becomes an empty string.
                if (ValidValues?.Length > 0) {
                    if (ValidValues.Contains(ret[i]?.ToUpperInvariant())) {
                        ret[i] = ret[i].ToUpperInvariant();
                    } else {
                        ret[i] = "";
                    }
                }
                properties[i] = new JProperty(Names[i], ret[i]);
            }

            return properties;
        }

        static readonly char[] Space = { ' ' };

        internal static PropertyMap FromSchema(Api.Types.Property property, bool isPrimaryDisplayProperty) {
            var name = property.Name;
            // A phone number type takes precedence over the primary display flag.
            var descriptor =   property.FieldType == "phonenumber"
                             ? AddressBookFieldDescriptor.Phone.ButWithName(property.Label)
                             : isPrimaryDisplayProperty
                               ? AddressBookFieldDescriptor.CompanyName.ButWithName(property.Label)
                               : new AddressBookFieldDescriptor(property.Name, FieldType.Text, FieldWellKnownName.Custom, property.Label, int.MaxValue);
            return new PropertyMap(name, descriptor);
        }
    }

}
