/*
 * Supplies field values for Business Central related-record lists. The icon and id fields are
 * built here, and every other field defers to the base lookup.
 */
namespace CrmAddin.BusinessCentral
{
    using Newtonsoft.Json.Linq;

    using IXRIRIX.Common.CrmAddin;

    internal abstract class BusinessCentralRelatedDataType : CrmRelatedRecordType
    {
        protected BusinessCentralRelatedDataType(
            BusinessCentralAddin addin,
            string id,
            string name,
            RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // Looks up the image by display name with spaces removed, so "Sales Orders"
                // becomes "SalesOrders".
                return BusinessCentralAddin.GetImage(Name.Replace(" ", ""));
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // The id becomes "<Name>/<CompanyEntityId>/<base value>". For example, "Sales
                // Orders/<company id>/SO1001".
                return string.Format("{0}/{1}/{2}", Name, json["CompanyEntityId"], base.GetFieldValue(descriptor, json));
            }

            try
            {
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                // Any failure reading another field gives null, so one bad value does not stop the
                // row.
                return null;
            }
        }
    }
}
