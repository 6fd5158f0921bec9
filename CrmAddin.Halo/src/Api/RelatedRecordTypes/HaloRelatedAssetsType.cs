/*
 * Describes a record's assets as child related records: the base gets the resource names,
 * PopFormat places a value into an assets link, and Fields maps display slots onto asset JSON
 * properties.
 */
namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	using IXRIRIX.Common.CrmAddin;

	class HaloRelatedAssetsType : HaloRelatedRecordType
	{
		internal HaloRelatedAssetsType(HaloAddinBase addin)
			: base(addin, "asset", "Asset", "assets", RelatedDataKind.Child)
		{
		}

		protected override string PopFormat { get; } = "/assets?id={0}";
		/// <summary>
		/// The Icon slot reads a property named "placeholder".
		/// </summary>
		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Inventory Number", "inventory_number"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Asset Type Name", "assettype_name"),
		};
	}
}
