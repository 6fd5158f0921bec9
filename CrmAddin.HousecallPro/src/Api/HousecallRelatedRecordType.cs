/*
 * Base for the Housecall related record types. The icon field is answered with the add-in image
 * looked up by this record type's name, and every other field goes to the base JSON lookup.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Graphics;

namespace CrmAddin.HousecallPro.Api
{
	internal abstract class HousecallRelatedRecordType : CrmRelatedRecordType
	{
		protected HousecallRelatedRecordType(HousecallProAddin addin, string id, string name, RelatedDataKind relationKind)
			: base(addin, id, name, relationKind)
		{
		}

		public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
		{
			if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
			{
				return HousecallProAddin.GetImage(Name);
			}
			return base.GetFieldValue(descriptor, json);
		}
	}
}
