/*
 * Turns the add-in's configured column mappings into address book field descriptors for one
 * list-item record type. The constructor matches each mapping to a list column by display name and
 * resolves a descriptor for it. It registers the column's internal name and the descriptor in both
 * lookup maps and collects the descriptors of required columns. SelectFields and the Notes text
 * conversion then work from those maps and descriptors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SharePointLists
{
    internal class SharePointListItem : CrmRecordType
    {
        /// <summary>
        /// Removes spaces from the mapping's type name and parses it case-insensitively, so a name
        /// such as "A B" is tried as "AB". A name that doesn't parse becomes Custom. Custom yields
        /// a text descriptor under the mapping's name with int.MaxValue as its last argument. For a
        /// built-in kind, the shared descriptor is returned unchanged when its name already
        /// matches. Otherwise ButWithName supplies it under the mapped name.
        /// </summary>
        private static AddressBookFieldDescriptor GetDescriptor(FieldMap.Mapping map)
        {
            if (!System.Enum.TryParse(map.DescriptorTypeName.Replace(" ", ""), ignoreCase: true,
                    out FieldWellKnownName wkn))
            {
                wkn = FieldWellKnownName.Custom;
            }

            if (wkn == FieldWellKnownName.Custom)
            {
                return new AddressBookFieldDescriptor(map.ColumnName, FieldType.Text, wkn,
                    map.DescriptorName, int.MaxValue);
            }

            AddressBookFieldDescriptor builtInDesc = Helpers.BuiltInDescriptors[wkn];
            return builtInDesc.Name == map.DescriptorName ? builtInDesc : builtInDesc.ButWithName(map.DescriptorName);
        }

        public SharePointListItem(SharePointListsAddin addin, Api.ColumnDefinition[] columns) : base(addin,
            id: "SharePointListItem", name: "Item", canCreate: false, canShowInEditMode: false,
            relatedDataRecordTypes: null, isResidential: false)
        {
            List<AddressBookFieldDescriptor> required = new List<AddressBookFieldDescriptor>();
            foreach (FieldMap.Mapping map in addin.Settings.Columns)
            {
                // The match is by display name, so if two columns share a display name, the first
                // one wins.
                Api.ColumnDefinition column = columns.FirstOrDefault(c => c.DisplayName == map.ColumnName);
                if (column == null)
                {
                    // A mapping with no matching column is skipped, so the field is missing from
                    // both maps rather than failing the whole record type.
                    Logger.Warning($@"List does not contain a column with a display name of '{map.ColumnName}'. The '{map.DescriptorTypeName}' field will not be available.");
                    continue;
                }

                AddressBookFieldDescriptor built = GetDescriptor(map);
                // Dictionary.Add throws ArgumentException on a duplicate key, for example when two
                // mappings name the same column.
                PropertyToDescriptorMap.Add(column.Name, built);
                DescriptorToPropertyMap.Add(built, column.Name);

                // A null Required flag counts as not required.
                if (column.Required.GetValueOrDefault())
                {
                    required.Add(built);
                }
            }

            // Holds only the required columns that were found and mapped.
            RequiredDescriptors = required.ToArray();
        }

        public override bool SupportsShowRecordInEditMode => true;

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            throw new System.NotImplementedException();
        }

        protected override string IdProperty => "id";

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }
        /// <summary>
        /// Gives the internal column names joined by commas in the map's key order. It is empty
        /// when no mapping matched.
        /// </summary>
        internal string SelectFields => string.Join(",", PropertyToDescriptorMap.Keys);
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>();
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>();

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>();

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // Only non-empty string values of Notes fields are treated as HTML and reduced to
            // plain text. Everything else goes to the base conversion.
            if (descriptor.WellKnownName == FieldWellKnownName.Notes && value is string html
                                                                     && !string.IsNullOrEmpty(html))
            {
                HtmlHelper.TryGetTextFromHtml(html, out string plainText);
                return new AddressBookField(descriptor: descriptor, value: plainText);
            }

            return base.GetAddressBookField(descriptor, value);
        }
    }
}
