/*
 * Builds a HubSpot entity from a custom-object schema and searches it by phone or by names. The
 * constructor derives the record type, related entities, an association name and the property
 * mappings from the schema before the base class receives them. GetSearchFilterGroups matches
 * names as a prefix on the schema's primary display property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Hubspot.Api.RelatedEntities;
using CrmAddin.Hubspot.Api.Types;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Hubspot.Api.Entities
{
	internal class CustomObjectEntity : HubspotEntity
	{
		private readonly Schema _schema;
		internal string ObjectTypeId { get; }
		internal override IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search)
		{
			var query = new List<FilterGroup>();
			if (search.TelephoneNumber != null)
				query.AddRange(GetPhoneSearchFilters(search.TelephoneNumber));
			else
				query.Add(new FilterGroup(Enumerable.Empty<Filter>()));

			// Non-empty names are joined with spaces and given a trailing "*", e.g. "Jo Sm"
			// becomes "Jo Sm*". The result is added to each group with fewer than six filters.
			var allFirstNames = string.Join(" ", search.Names.SelectNonEmptyAndTrim());
			if (!string.IsNullOrEmpty(allFirstNames))
				foreach (var filterGroup in query.Where(fg => fg.Count < 6))
					filterGroup.Add(new Filter(_schema.PrimaryDisplayProperty, "CONTAINS_TOKEN", allFirstNames + "*"));

			return query;
		}

		internal CustomObjectEntity(HubspotAddin addin, Schema schema) 
			: base(addin, new AddressBookRecordType(addin, schema.FullyQualifiedName, schema.Labels.Singular, true, false, 
					GetRelatedRecordTypes(addin, schema), false), schema.FullyQualifiedName, GetAssociation(schema), "hs_lastmodifieddate",
				GetProperties(schema))
		{
			_schema = schema;
			ObjectTypeId = _schema.ObjectTypeId;
		}

		private static RelatedDataRecordType[] GetRelatedRecordTypes(HubspotAddin addin, Schema schema)
		{
			return addin.AllRelatedEntities
				.Where(entity => schema.Associations.Any(ass => ass.ToObjectTypeId == entity.ObjectTypeId))
				.Select(entity => entity.RecordType)
				.ToArray();
		}

		private static string GetAssociation(Schema schema)
		{
			// Returns the name of the first association targeting type "0-48", with a leading
			// "call_to_" removed regardless of case, e.g. "call_to_ticket" gives "ticket"; returns
			// null when there is none.
			var association = schema.Associations.FirstOrDefault(
				ass => ass.ToObjectTypeId == "0-48");
			return association?.Name?.StripPrefix("call_to_", StringComparison.OrdinalIgnoreCase);
		}

		private static PropertyMap[] GetProperties(Schema schema)
		{
			// && binds tighter than ||, so the primary display property is kept even if archived
			// or calculated, while other properties must be live, non-calculated phone numbers.
			return schema.Properties.Where(prop => 
				!prop.Archived && !prop.Calculated && prop.FieldType == "phonenumber"
					|| prop.Name == schema.PrimaryDisplayProperty)
				.Select(prop => PropertyMap.FromSchema(prop, prop.Name == schema.PrimaryDisplayProperty))
				.ToArray();
		}
	}
}
