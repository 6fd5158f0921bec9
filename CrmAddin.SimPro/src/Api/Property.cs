namespace CrmAddin.SimPro.Api
{
    // Property names of simPRO's JSON records, named in the record types' field maps (nested ones as "Address.City").
    internal class Property
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public string CustomerType { get; set; }
        public string Phone { get; set; }
        public string WorkPhone { get; set; }
        public string CellPhone { get; set; }
        public string AltPhone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public Property Address { get; set; }
        public Property BillingAddress { get; set; }
        public Property PrimaryContact { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }
}
