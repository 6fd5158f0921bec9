using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace CrmAddin.SugarCrm.Api
{
    /// <summary>
    /// A module field as the settings keep it: the server's field name, the component fields of a
    /// fullname field, and the properties that show it in the address book.
    /// </summary>
    public class SugarCrmField
    {
        private AddressBookFieldDescriptor _descriptor;

        public SugarCrmField()
        {
        }

        public SugarCrmField(IEnumerable<string> fieldParts)
        {
            FieldParts.AddRange(fieldParts ?? Enumerable.Empty<string>());
        }

        /// <summary>
        /// The server field types that the add-in shows; any other type gives null.
        /// </summary>
        internal static SugarCrmFieldProperties PropertiesFromFieldType(string fieldType)
        {
            return fieldType switch
            {
                "fullname" => new SugarCrmFieldProperties(AddressBookFieldDescriptor.ContactName),
                "name" => new SugarCrmFieldProperties(AddressBookFieldDescriptor.CompanyName),
                "email" => new SugarCrmFieldProperties(AddressBookFieldDescriptor.Email),
                "phone" => new SugarCrmFieldProperties(AddressBookFieldDescriptor.Phone) { Id = null, Name = null },
                "image" => new SugarCrmFieldProperties(AddressBookFieldDescriptor.Picture),
                "url" => new SugarCrmFieldProperties(AddressBookFieldDescriptor.Website),
                _ => null,
            };
        }

        public SugarCrmFieldProperties Properties { get; set; }
        public string Field { get; set; }
        public List<string> FieldParts { get; private set; } = new List<string>();
        public int MaxLength { get; set; }
        public bool CanModify { get; set; }

        /// <summary>
        /// One descriptor per field, so that a record's fields are matched to the module's by reference.
        /// </summary>
        [JsonIgnore]
        public AddressBookFieldDescriptor Descriptor => _descriptor ??=
            new AddressBookFieldDescriptor(Properties.Id ?? Field, Properties.FieldType, Properties.WellKnownName, Properties.Name ?? Field);
    }

    /// <summary>
    /// What a field is in the address book; a name the server gives replaces an empty one.
    /// </summary>
    public class SugarCrmFieldProperties
    {
        public SugarCrmFieldProperties()
        {
        }

        internal SugarCrmFieldProperties(AddressBookFieldDescriptor descriptor, string name = null)
        {
            Id = name == null ? descriptor.Id : descriptor.ButWithName(name).Id;
            Name = name ?? descriptor.Name;
            FieldType = descriptor.FieldType;
            WellKnownName = descriptor.WellKnownName;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public FieldType FieldType { get; set; }
        public FieldWellKnownName WellKnownName { get; set; }
    }
}
