using System;
using Newtonsoft.Json;

namespace CrmAddin.RecruitNowCockpit.Api
{
	/// <summary>
	/// Property names are sent in camelCase, so Id is written as "id".
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
	public class CockpitContactMoment
	{
		/// <summary>
		/// Id of the created contact moment, null in contact moment creation requests
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Date and time of contact.
		/// </summary>
		public DateTime TimeOfContact { get; set; }

		/// <summary>
		/// Notes of this contact moment.
		/// </summary>
		public string Remarks { get; set; }

		/// <summary>
		/// Category of this contact moment
		/// </summary>
		public CreateContactMomentCategory Category { get; set; }

		/// <summary>
		/// The owner that logged the contact moment
		/// </summary>
		public CockpitOwner Owner { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
	public class CreateContactMomentCategory
	{
		/// <summary>
		/// The id of the contact moment category
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The id of the contact moment subcategory.
		/// If the contact moment category type has no subcategory, this should be omitted.
		/// </summary>
		public string SubCategoryId { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
	public class ContactMomentCategory
	{
		/// <summary>
		/// The Id of the category
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The name of the category
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The category type
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// The subcategories of this category.
		/// </summary>
		public CockpitIdNamePair[] SubCategories { get; set; }
	}

	/// <summary>
	/// Used for users, departments, sub-categories and search hits. Search results use only the Id.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
	public class CockpitIdNamePair
	{
		/// <summary>
		/// Id
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
	public class CockpitOwner
	{
		/// <summary>
		/// Id of the user. 
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// Id of the department if needed, null if department is not used.
		/// If a department id must be given, the given user must have this department available.
		/// </summary>
		public string DepartmentId { get; set; }
	}

	/// <summary>
	/// A single search page. The cursor advances by ResultCount until that reaches TotalResults.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
	public class CockpitQueryResults
	{
		/// <summary>
		/// Number of results included in this response.
		/// </summary>
		public int ResultCount { get; set; }

		/// <summary>
		/// Number of results skipped before start of result set.
		/// </summary>
		public int SkippedResults { get; set; }

		/// <summary>
		/// Number of results available.
		/// </summary>
		public int TotalResults { get; set; }

		/// <summary>
		/// array of query results.
		/// </summary>
		public CockpitIdNamePair[] Results { get; set; }
	}
}
