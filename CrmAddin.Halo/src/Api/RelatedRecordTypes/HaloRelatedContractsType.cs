/*
 * Describes contracts linked to a record, read from the "contracts" data. The id given by the
 * caller, ClientContract or SupplierContract, chooses the page that each contract id links to.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	internal class HaloRelatedContractsType : HaloRelatedRecordType
	{
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Ref", "ref"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Note", "note"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start Date", "start_date"),
		};

		internal HaloRelatedContractsType(HaloAddinBase addin, string id)
			: base(addin, id, "Contract", "contracts", RelatedDataKind.Child)
		{
		}

		/// <summary>
		/// With Id "ClientContract" and contract id 12, the link becomes
		/// /contracts?mainview=clientcontracts&amp;clientcontractid=12. Any other id gives no
		/// format.
		/// </summary>
		protected override string PopFormat
		{
			get
			{
				if (Id == "SupplierContract")
				{
					return "/contracts?mainview=suppliercontracts&suppliercontractid={0}";
				}
				else if (Id == "ClientContract")
				{
					return "/contracts?mainview=clientcontracts&clientcontractid={0}";
				}
				else return null;
			}
		}
	}
}
