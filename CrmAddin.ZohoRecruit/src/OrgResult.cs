/*
 * Data classes for organization details: OrgResult holds an array of Org entries, each with
 * company, contact and time zone fields plus a nested License giving paid status and user count.
 */
namespace CrmAddin.ZohoRecruit
{
	public class OrgResult
	{
		public OrgResult()
		{
		}

		/// <summary>
		/// Stays null until assigned, since the constructor sets nothing.
		/// </summary>
		public Org[] Org { get; set; }
	}
    public class Org
    {
        public string Description { get; set; }
        public string Type { get; set; }
        public string TimeZone { get; set; }
        public string CountryCode { get; set; }
        public License LicenseDetails { get; set; }
        public string Zgid { get; set; }
        public string CompanyName { get; set; }
        public string PrimaryUserid { get; set; }
        public string PrimaryEmail { get; set; }
    }
    public class License
    {
        public bool Paid { get; set; }
        public string PaidType { get; set; }
        public int NoOfUsers { get; set; }
    }
}
