namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// The well-known fields of a CRM record whose descriptors carry their own JSON path; each
    /// stands for one of the address book's field types and well-known names.
    /// </summary>
    public enum CrmFieldWellKnownName
    {
        Id,
        Timestamp,
        FullName,
        GivenName,
        CompanyName,
        EmailAddress,
        Telephone1,
        Telephone2,
        Telephone3,
        PostalCode,
    }

    /// <summary>
    /// The property names under which record types map those well-known fields.
    /// </summary>
    public static class WellKnownFields
    {
        public const string Id = nameof(Id);
        public const string Timestamp = nameof(Timestamp);
        public const string FullName = nameof(FullName);
        public const string EmailAddress = nameof(EmailAddress);
        public const string Telephone1 = nameof(Telephone1);
        public const string Telephone2 = nameof(Telephone2);
        public const string Telephone3 = nameof(Telephone3);
    }
}
