/*
 * Deserialization targets for an object schema: its labels, associations and property definitions.
 * Schema holds the property list and the names that are required, searchable or the primary
 * display property. Each Property carries its name, label, types and flags.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CrmAddin.Hubspot.Api.Entities;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://legacydocs.hubspot.com/docs/methods/contacts/contacts-overview#definitions
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class Schema
	{
		public Association[]? Associations { get; set; }
		public string ObjectTypeId { get; set; }
		public string Description { get; set; }
		public string FullyQualifiedName { get; set; }
		public Labels Labels { get; set; }
		public bool Archived { get; set; }
		/// <summary>
		/// Nullable, so these stay null when the response leaves them out.
		/// </summary>
		public string[]? RequiredProperties { get; set; }
		public string[]? SearchableProperties { get; set; }
		public string PrimaryDisplayProperty { get; set; }
		public string Name { get; set; }
		public string Id { get; set; }
		public Property[] Properties { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class Labels
	{
		public string Plural { get; set; }
		public string Singular { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class Property
	{
		public string Type { get; set; }
		/// <summary>
		/// PropertyMap.FromSchema maps a FieldType of phonenumber to the phone descriptor.
		/// </summary>
		public string FieldType { get; set; }
		public bool Archived { get; set; }
		public bool Calculated { get; set; }
		public bool Hidden { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
	}
}
