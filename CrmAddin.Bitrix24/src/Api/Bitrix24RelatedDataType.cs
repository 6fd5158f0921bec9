/*
 * Shared base for the Bitrix24 related-record types. It forwards constructor arguments to
 * CrmRelatedRecordType and overrides value lookup, so Icon, Id and Description get special
 * handling and other columns fall back to null when the lookup throws.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bitrix24.Api {
	abstract class Bitrix24RelatedDataType : CrmRelatedRecordType {
		protected Bitrix24RelatedDataType(Bitrix24Addin addin, string id, string name, RelatedDataKind relationKind)
			: base(addin, id, name, relationKind) {
		}

		string TryStripTags(string html) {
			try {
				// Removes each bracketed segment together with one space before it, matching
				// lazily so that each match ends at the first ']'. For example, "Call [b]now[/b]"
				// becomes "Callnow". A null input makes Replace throw, and the null is returned
				// unchanged.
				return Regex.Replace(html, " ?\\[.*?\\]", string.Empty);
			} catch (Exception) {
				return html;
			}
		}
		public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json) {
			if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
				return Bitrix24Addin.GetImage(Name.Replace(" ", ""));
			else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
				return $"{Name}:{base.GetFieldValue(descriptor, json)}";
			else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
				return TryStripTags((string)base.GetFieldValue(descriptor, json));
			else
				try {
					return base.GetFieldValue(descriptor, json);
				} catch {
					return null;
				}
		}
	}
}
