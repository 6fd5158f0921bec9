/*
 * Data shapes for the company record that the Housecall Pro API returns. The snake-case naming
 * strategy maps each PascalCase property to a lowercase, underscore-separated JSON name, so
 * SupportEmail binds to support_email.
 */
using Newtonsoft.Json;

namespace CrmAddin.HousecallPro.Api
{
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class Company
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string SupportEmail { get; set; }
		public string PhoneNumber { get; set; }
		public string LogoUrl { get; set; }
		public Address Address { get; set; }
		public string Website { get; set; }
		public string DefaultArrivalWindow { get; set; }
		public string TimeZone { get; set; }
		/// <summary>
		/// Locations reuses Company, so each location can carry its own address and time zone.
		/// </summary>
		public Company[] Locations { get; set; }
	}

	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class Address
	{
		public string Street { get; set; }
		public string StreetLine2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Country { get; set; }
	}
}
