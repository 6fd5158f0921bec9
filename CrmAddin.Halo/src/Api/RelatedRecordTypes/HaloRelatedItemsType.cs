/*
 * Describes items linked to a record, with links to the items page. When the type is shown as
 * "Stock", the site filter is renamed to a stock-location filter.
 */
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	internal class HaloRelatedItemsType : HaloRelatedRecordType
	{
		protected override string PopFormat { get; } = "/items?itemid={0}";

		protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
		{
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
			new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
		};

		internal HaloRelatedItemsType(HaloAddinBase addin, string singularDisplayName)
			: base(addin, "Item", singularDisplayName, "items", RelatedDataKind.Child)
		{
		}

		/// <summary>
		/// For "Stock", the record id "Site/7" first gives Item?…&amp;site_id=7, and site_id is
		/// then replaced with stocklocation_id=7. The other query values stay as they are.
		/// </summary>
		internal override string BuildPathAndQuery(string recordId, int limit, int page)
		{
			var pathAndQuery = base.BuildPathAndQuery(recordId, limit, page);
			if (Name == "Stock")
			{
				var split1 = pathAndQuery.Split('?');
				var query = HttpUtility.ParseQueryString(split1[1]);
				query["stocklocation_id"] = query["site_id"];
				query.Remove("site_id");
				return split1[0] + '?' + query.XamarinSafeQueryToString();
			}
			else return pathAndQuery;
		}
	}
}
