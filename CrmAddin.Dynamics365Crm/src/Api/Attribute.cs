/*
 * Turns Dynamics 365 attribute metadata into address book field descriptors.
 * AsFieldDescriptorForEntity first reuses a descriptor the entity already supplies for the same
 * logical name. Otherwise it runs an ordered chain of checks on the logical name, format and
 * entity, and the first match sets the field type, well-known name and ordinal. It returns null
 * for attributes that should not become fields. ToString and IsEnum give a display text and an
 * enum test from the same metadata.
 */
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Dynamics365Crm.Api
{
	public class Attribute
    {
		/// <summary>
		/// IsEnum compares AttributeTypeName.Value against these type names with ordinal,
		/// case-sensitive equality.
		/// </summary>
		private static readonly string[] _enumAttrTypes = new[] { "PicklistType", "MultiSelectPicklistType", "StatusType", "StateType", "BooleanType" };
		/// <summary>
		/// Phone-format attributes with these exact logical names are dropped by
		/// AsFieldDescriptorForEntity.
		/// </summary>
		private static readonly string[] _unwantedTelNames = new[] { "managerphone", "assistantphone", "company" };

		public StringValue AttributeTypeName { get; set; } = default!;
		public StringValue? FormatName { get; set; }
		public string LogicalName { get; set; } = default!;
		public Label? DisplayName { get; set; }
		public bool IsValidForCreate { get; set; }
		public bool IsValidForRead { get; set; }
		public bool IsValidForUpdate { get; set; }
		public bool IsRequiredForForm { get; set; }

		#region local properties
		public bool EnabledForSearch { get; set; } = true;
		#endregion

		public override string ToString()
        {
			// A null label or an empty label both fall back to LogicalName.
			var value = DisplayName?.UserLocalizedLabel?.Label;
			if (string.IsNullOrEmpty(value))
            {
				value = LogicalName;
            }
			return value;
        }

		internal bool IsEnum => _enumAttrTypes.Contains(AttributeTypeName.Value);

		/// <summary>
		/// Checks run in order and the first match wins. For example, "address1_telephone1" with
		/// format "Phone" takes the Phone branch and returns null before any later check runs.
		/// </summary>
		internal AddressBookFieldDescriptor? AsFieldDescriptorForEntity(Entity entity)
		{
			var wellKnownName = FieldWellKnownName.Custom;
			var type = FieldType.String;
			// Keeps int.MaxValue and Custom for the branches that set nothing, such as the primary
			// id and form-required fields; those are still returned, not skipped.
			var ordinal = int.MaxValue;
			var fieldDescriptors = entity.GetAddressDescriptors();
			var abDescriptor = fieldDescriptors.FirstOrDefault(d => d.Id.Equals(LogicalName, System.StringComparison.Ordinal));
			if (abDescriptor is not null)
            {
				return abDescriptor;
            }
			// The primary image test comes before the format tests, so the image attribute always
			// becomes Photo.
			if (LogicalName.Equals(entity.PrimaryImageAttribute, System.StringComparison.Ordinal))
			{
				wellKnownName = FieldWellKnownName.Photo;
				type = FieldType.Image;
				ordinal = AddressBookFieldDescriptor.Picture.Ordinal;
			}
			else if (LogicalName.Equals(entity.PrimaryIdAttribute, System.StringComparison.Ordinal))
			{
			}
			else if ("Email".Equals(FormatName?.Value))
			{
				type = FieldType.Email;
				wellKnownName = FieldWellKnownName.EMail;
				ordinal = AddressBookFieldDescriptor.Email.Ordinal;
			}
			else if ("Phone".Equals(FormatName?.Value))
			{
				type = FieldType.PhoneNumber;
				wellKnownName = FieldWellKnownName.Telephone;
				ordinal = AddressBookFieldDescriptor.Phone.Ordinal;
				// The type and ordinal set above are discarded here: "address…" names and the
				// names in _unwantedTelNames return null.
				if (LogicalName.StartsWith("address", System.StringComparison.Ordinal) || _unwantedTelNames.Contains(LogicalName))
				{
					return null;
				}
			}
			else if ("Url".Equals(FormatName?.Value) && !LogicalName.Equals(entity.PrimaryImageAttribute + "_url")
				&& !LogicalName.Equals("ftpsiteurl", System.StringComparison.Ordinal))
			{
				// The type stays String. The image's "<image>_url" companion and "ftpsiteurl" fall
				// through to the later checks.
				wellKnownName = FieldWellKnownName.Websites;
				ordinal = AddressBookFieldDescriptor.Website.Ordinal;
			}
			else if (LogicalName.Equals(entity.PrimaryNameAttribute, System.StringComparison.Ordinal))
			{
				// On "account" the primary name is the company. On every other entity it maps to
				// the contact name.
				if ("account".Equals(entity.LogicalName))
				{
					wellKnownName = FieldWellKnownName.CompanyName;
					ordinal = AddressBookFieldDescriptor.CompanyName.Ordinal;
				}
				else
				{
					wellKnownName = FieldWellKnownName.Name;
					ordinal = AddressBookFieldDescriptor.ContactName.Ordinal;
				}
			}
			else if ("parentcustomerid".Equals(LogicalName))
			{
				wellKnownName = FieldWellKnownName.CompanyName;
				ordinal = AddressBookFieldDescriptor.CompanyName.Ordinal;
			}
			else if ("lead".Equals(entity.LogicalName) && "companyname".Equals(LogicalName))
			{
				wellKnownName = FieldWellKnownName.CompanyName;
				ordinal = AddressBookFieldDescriptor.CompanyName.Ordinal;
			}
			else if (IsRequiredForForm)
			{
				// do not skip these fields to achieve dataverse compliance
			}
			else if (Entity.NotesFieldName?.Equals(LogicalName, System.StringComparison.Ordinal) ?? false)
			{
				// Only reached when IsRequiredForForm is false, so a form-required notes field
				// stays Custom.
				wellKnownName = FieldWellKnownName.Notes;
				ordinal = AddressBookFieldDescriptor.Notes.Ordinal;
			}
			else if (entity.TypeFieldName?.Equals(LogicalName, System.StringComparison.Ordinal) ?? false)
			{
				wellKnownName = FieldWellKnownName.ContactType;
				ordinal = AddressBookFieldDescriptor.ContactType.Ordinal;
			}
			else
			{
				// Any attribute that matches none of the checks is left out of the address book.
				return null;
			}
			// The label is the fixed localized label, or LogicalName when FixFieldLabel yields
			// null.
			return new AddressBookFieldDescriptor(
				LogicalName,
				type,
				wellKnownName,
				Entity.FixFieldLabel(DisplayName?.UserLocalizedLabel?.Label) ?? LogicalName,
				ordinal
			);
		}
	}
}
