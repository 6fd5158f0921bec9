/*
 * Describes users linked to a record, under the display name "User" or "Contact". Only the "User"
 * form can be shown and keeps the plain query. Any other name also asks for site 0 and orders the
 * results by id.
 */
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	internal class HaloRelatedUsersType : HaloRelatedRecordType
	{
		protected override string PopFormat { get; } = "/customers?userid={0}";

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
		};

		internal HaloRelatedUsersType(HaloAddinBase addin, string singularDisplayName)
			: base(addin, "users", singularDisplayName, "users", RelatedDataKind.Child)
		{
		}

		/// <summary>
		/// Showing is allowed only for the "User" form.
		/// </summary>
		public override bool SupportsShow => Name == "User";

		/// <summary>
		/// For "Contact" with record id "Supplier/3", the result is
		/// users?…&amp;supplier_id=3&amp;site_id=0&amp;order=id. The site_id and order values are
		/// set after the base query is built.
		/// </summary>
		internal override string BuildPathAndQuery(string recordId, int limit, int page)
		{
			if (Name == "User") return base.BuildPathAndQuery(recordId, limit, page);
			var split = base.BuildPathAndQuery(recordId, limit, page).Split('?');
			var query = HttpUtility.ParseQueryString(split[1]);
			query["site_id"] = "0";
			query["order"] = "id";
			return split[0] + '?' + query.XamarinSafeQueryToString();
		}
	}
}
