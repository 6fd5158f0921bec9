/*
 * The base for every Halo related record type. It holds the selector, builds the paged query for
 * records linked to a parent, and turns each related record's id into a link through the
 * subclass's PopFormat. The Icon field never comes from the JSON; it comes from an addin image
 * looked up by the type's display name.
 */
using Newtonsoft.Json.Linq;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Halo.Api.RelatedRecordTypes
{
	internal abstract class HaloRelatedRecordType : CrmRelatedRecordType
	{
		protected HaloRelatedRecordType(ICrmAddin addin, string id, string name, string selector, RelatedDataKind relationKind)
			: base(addin, id, name, relationKind) => Selector = selector;

		protected abstract string PopFormat { get; }

		internal string Selector { get; }

		/// <summary>
		/// The recordId must contain a slash, because it is split at the first one. For "Site/7",
		/// with limit 20 and page 2, this gives
		/// Id?pageinate=true&amp;page_no=2&amp;page_size=20&amp;site_id=7.
		/// </summary>
		internal virtual string BuildPathAndQuery(string recordId, int limit, int page)
		{
			int index = recordId.IndexOf('/');
			var refName = recordId.Substring(0, index);
			var refValue = recordId.Substring(index + 1);
			var query = HttpUtility.ParseQueryString(string.Empty);
			query["pageinate"] = "true";
			query["page_no"] = page.ToString();
			query["page_size"] = limit.ToString();
			query[refName.ToLower() + "_id"] = refValue;
			return Id + '?' + query.XamarinSafeQueryToString();
		}

		/// <summary>
		/// A ticket with id 55 and the format /ticket?id={0} gives the value /ticket?id=55.
		/// </summary>
		public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
		{
			if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon) return ((HaloAddinBase)Addin).GetImage(Name);
			var retVal = base.GetFieldValue(descriptor, json);
			if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id) retVal = string.Format(PopFormat, retVal);
			return retVal;
		}
	}
}
