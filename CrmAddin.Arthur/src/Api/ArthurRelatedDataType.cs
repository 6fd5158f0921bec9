using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Arthur.Api
{
	/// <summary>
	/// Similar to regular <see cref="CrmRecordType"/>, but is designed to be a property of a <see cref="CrmRecord"/>.
	/// This class represents related data, such as the notes or tags that belong to a record.
	/// </summary>
	internal abstract class ArthurRelatedDataType : CrmRelatedRecordType
	{
		protected ArthurRelatedDataType(ArthurAddin addin, string id, string name, RelatedDataKind relationKind) 
			: base(addin, id, name, relationKind)
		{
		}

		/// <summary>
		/// Turns related-record JSON into field values, with special handling for the icon and the
		/// composite id.
		/// </summary>
		public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
		{
			// The Icon slot carries the type's icon, looked up by Name with spaces removed, e.g.
			// "Credit Check" becomes "CreditCheck".
			if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
			{
				return ArthurAddin.GetImage(Name.Replace(" ", ""));
			}
			if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
			{
				// Same company-scoped shape as top-level ids, e.g. "Note/7/15", so the entity id
				// travels with the record.
				return $"{Name}/{json["CompanyEntityId"]}/{base.GetFieldValue(descriptor, json)}";
			}
			// Any failure reading a field shows as an empty value rather than breaking the whole
			// list.
			try
			{
				return base.GetFieldValue(descriptor, json);
			}
			catch
			{
				return null;
			}	
		}
	}
}
