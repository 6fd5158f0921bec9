/*
 * Describes one kind of related record and turns its JSON into a RelatedDataRecord. The
 * constructor stores which JSON paths supply the date, title, description and extra fields, and
 * GetRdr reads them with SelectToken; an empty path leaves that part null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoCrm
{
	class ZohoCrmRelatedDataRecordType : RelatedDataRecordType
	{
		public ZohoCrmRelatedDataRecordType (ZohoCrmAddin addin, string relatedApiName, string moduleApiName, string displayName, RelatedDataKind relationKind, string[] fields, string dateField, string titleField, string descriptionField, string popTab) : base (addin, relatedApiName, displayName, relationKind)
		{
			RelatedApiName = relatedApiName;
			ModuleApiName = moduleApiName;
			Fields = fields;
			DateField = dateField;
			TitleField = titleField;
			DescriptionField = descriptionField;
			PopTab = popTab;
		}

		internal string RelatedApiName { get; }
		internal string ModuleApiName { get; }
		internal string [] Fields { get; }
		internal string DateField { get; }
		internal string TitleField { get; }
		internal string DescriptionField { get; }
		internal string PopTab { get; }

		internal RelatedDataRecord GetRdr (JObject json)
		{
			var image = ZohoCrmAddin.GetImage (Name);
			// The DateTime? cast gives null for a missing token and throws if the token cannot be
			// read as a date.
			var date = string.IsNullOrEmpty (DateField) ? null : (DateTime?)json.SelectToken (DateField);
			var title = string.IsNullOrEmpty (TitleField) ? null : (string)json.SelectToken (TitleField);
			var description = string.IsNullOrEmpty (DescriptionField) ? null : (string)json.SelectToken (DescriptionField);
			// A listed field may be absent from the JSON; a missing path gives a null token
			// here, which leaves that field empty.
			var fields = Fields.Select (f => new KeyValuePair<string, object> (f, json.SelectToken (f)?.Value<object> ())).ToDictionary (kvp => kvp.Key, kvp => kvp.Value);
			// A non-empty prefix from Activity_Type or PopTab gets a slash, so prefix Calls with
			// id 123 gives Calls/123, and an empty prefix leaves the bare id.
			var activityType = ((string)json.SelectToken ("Activity_Type")).OrDefaultIfNullOrEmpty (PopTab);
			if (!string.IsNullOrEmpty (activityType))
				activityType += "/";
			// Records without an id key use message_id.
			string id = activityType + (json.ContainsKey ("id") ? (string)json ["id"] : (string)json ["message_id"]);
			// A missing date becomes default(DateTime), and a missing title becomes (untitled).
			return new RelatedDataRecord (this, id, image, date.GetValueOrDefault (), title ?? "(untitled)", description, fields);
		}
	}
}
