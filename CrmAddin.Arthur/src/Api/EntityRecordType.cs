/*
 * Describes company records, which are read from the entities endpoint and carry notes and tags as
 * related data. The type maps only the id, search string, display name and creation time. The
 * company name comes from DisplayName, and only the id is required.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Arthur.Api
{
	internal class EntityRecordType : ArthurRecordType
	{
		internal static string SingularName => "Company";
		internal static string PluralName => "Companies";

		public override string EntityApiEndPoint => "entities";

		/// <summary>
		/// Related types are listed in order: notes, then tags.
		/// </summary>
		internal EntityRecordType(ArthurAddin addin)
			: base(addin, "Entity", SingularName, false, new RelatedDataRecordType[]
			{
				new ArthurRelatedNoteRecordType(addin),
				new ArthurRelatedTagRecordType(addin),
			})
		{
		}

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				{ "Id", IdField},
				{ "SearchString",SearchField},
				{ "DisplayName",AddressBookFieldDescriptor.CompanyName},
				{ "CreatedAt", CreatedAt}
			};

		/// <summary>
		/// The map is inverted again on every read. This depends on each descriptor appearing once
		/// in the map.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
			PropertyToDescriptorMap.InvertDictionary();

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
		{
			IdField
		};
	}
}
