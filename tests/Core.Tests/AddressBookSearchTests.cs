using System;
using System.IO;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Localization;
using Xunit;

namespace Core.Tests
{
    // The rule a call's CRM lookup rests on: a record matches the number searched for, however either is written.
    public class AddressBookSearchTests
    {
        private static readonly Area London;

        static AddressBookSearchTests()
        {
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Areas.db")));
            London = AreaProvider.Default.FindAreaById(4420);
        }

        private static AddressBookRecord Record(string name, string phone, string email = null) =>
            new AddressBookRecord(null, name, new AddressBookField(AddressBookFieldDescriptor.ContactName, name),
                new AddressBookField(AddressBookFieldDescriptor.Phone, phone), new AddressBookField(AddressBookFieldDescriptor.Email, email));

        private static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, London) };

        [Fact]
        public void NumberMatchesWhateverWayItIsWritten()
        {
            var record = Record("Alice Smith", "+44 (20) 7123-4567");

            Assert.True(record.PhoneNumbersMatchSearchParameters(ByNumber("020 7123 4567")));
            Assert.True(record.PhoneNumbersMatchSearchParameters(ByNumber("0044 20 7123 4567")));
            Assert.True(record.PhoneNumbersMatchSearchParameters(ByNumber("7123 4567")));
            Assert.False(record.PhoneNumbersMatchSearchParameters(ByNumber("020 7123 4568")));
            Assert.False(record.PhoneNumbersMatchSearchParameters(ByNumber("+1 212 7123 4567")));
        }

        [Fact]
        public void EveryCriterionSetMustMatch()
        {
            var record = Record("Alice Smith", "020 7123 4567", "alice@example.com");

            Assert.True(record.MatchesSearchParameters(new SearchParameters { Names = new[] { "ali", "smi" } }));
            Assert.False(record.MatchesSearchParameters(new SearchParameters { Names = new[] { "lice" } }));
            Assert.True(record.MatchesSearchParameters(new SearchParameters { Names = new[] { "lice" } }, AddressBookRecordExtensions.NameMatchFlags.Contains));
            Assert.False(record.MatchesSearchParameters(new SearchParameters { Names = new[] { "alice" }, EmailAddress = "bob@example.com" }));
            Assert.False(record.MatchesSearchParameters(new SearchParameters { Names = new[] { "alice" }, TelephoneNumber = ByNumber("020 7999 0000").TelephoneNumber }));
        }
    }
}
