namespace CrmAddin.Clio.Api
{
    // The record type ids of Clio contacts (AddressBookRecordType ids "Person" and "Company").
    internal enum CrmAddressBookRecordType
    {
        Person,
        Company
    }
}
