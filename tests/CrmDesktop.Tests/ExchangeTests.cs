using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Exchange;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmDesktop.Tests
{
    // Exchange (CrmAddin.Exchange) through the EWS stand-in (stubs/Ews) against stubs/StubServers/Crm/Exchange.cs, Basic auth: caller
    // lookup, name search with the record's fields, the cached sync, a contact added, edited and deleted.
    [Collection("App")]
    public class ExchangeTests
    {
        private const string EwsUrl = "https://outlook.office365.com/EWS/Exchange.asmx";
        private readonly App _app;
        private readonly ExchangeAddin _addin;

        public ExchangeTests(App app)
        {
            _app = app;
            _addin = Load(app, "exchange1", "Mailbox#1");
        }

        private static ExchangeAddin Load(App app, string id, string password)
        {
            var addin = Crm.Create<ExchangeAddin>(app, id);
            Crm.Configure(app, addin, new Dictionary<string, string> { ["Username"] = "anna@contoso.example", ["Password"] = password }, c =>
            {
                Crm.Control<OptionButton>(c, "OAuth authentication (Exchange Online only)").Selected = false;
                Crm.Control<OptionButton>(c, "Use Basic authentication").Selected = true;
                Crm.Control<TextBox>(c, "EWS URL").Value = EwsUrl;
            });
            addin.Load(Crm.Storage(app, id)).Wait();
            return addin;
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 10;
            return _addin.Search(p).Result;
        }

        [Fact]
        public void FindsTheCallerAndShowsTheRecord()
        {
            var london = AreaProvider.Default.FindAreaById(4420);
            var caller = Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber("+44 117 496 0123", london), WithPictures = true });
            var northwind = Search(new SearchParameters { Names = new[] { "northwind" } });

            var peter = Assert.Single(caller);
            Assert.Equal("AAMkContact1", peter.Id);
            Assert.Equal("Peter Novak", peter.ContactName);
            Assert.Equal("peter.novak@northwind.example", peter.Email);
            Assert.Equal("Bristol", peter.City);
            Assert.Equal("https://www.northwind.example", peter.Website);
            Assert.NotNull(peter.Picture);
            Assert.Contains(northwind, r => r.Id == "AAMkContact1");
            Assert.Contains(northwind, r => r.Id == "AAMkContact3");
            Assert.DoesNotContain(northwind, r => r.Id == "AAMkContact2");
        }

        [Fact]
        public void SyncsTheContactsFolder()
        {
            var all = Crm.Sync(_addin);

            Assert.All(all, o => Assert.Equal(CursorOperationType.Added, o.OperationType));
            Assert.Subset(new HashSet<string>(all.Select(o => o.AddressBookRecord.Id)), new HashSet<string> { "AAMkContact1", "AAMkContact2", "AAMkContact3" });
            Assert.Equal("Fabrikam", all.Single(o => o.AddressBookRecord.Id == "AAMkContact2").AddressBookRecord.CompanyName);
        }

        [Fact]
        public void AddsEditsAndDeletesAContact()
        {
            var name = "Lena Orbit" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = _addin.CreateEmptyRecord(_addin.RecordTypes.Single().Id);
            record.SetValue(FieldWellKnownName.ContactName, name);
            record.SetValue(FieldWellKnownName.CompanyName, "Contoso");
            record.SetValue(FieldWellKnownName.Phone, "+44 20 7946 0555");
            record.SetValue(FieldWellKnownName.Email, "lena@contoso.example");

            var id = _addin.Save(record).Result.Id;
            var added = Assert.Single(Search(new SearchParameters { Names = new[] { "contoso" } }).Where(r => r.Id == id));
            added.SetValue(FieldWellKnownName.CompanyName, "Contoso Ltd");
            _addin.Save(added).Wait();
            var edited = Search(new SearchParameters { Id = id }).Single();
            _addin.Delete(edited).Wait();

            Assert.Equal(name, added.ContactName);
            Assert.Contains("+44 20 7946 0555", added.TelephoneNumbers);
            Assert.Equal("lena@contoso.example", added.Email);
            Assert.Equal("Contoso Ltd", edited.CompanyName);
            Assert.Empty(Search(new SearchParameters { Id = id }));
        }

        [Fact]
        public void RefusesARecordWithoutIdAndAWrongPassword()
        {
            var unsaved = _addin.CreateEmptyRecord(_addin.RecordTypes.Single().Id);
            var wrong = Load(_app, "exchange2", "wrong");

            Assert.Equal("Address book record id is not set", Crm.Error(() => _addin.Delete(unsaved).Wait()).Message);
            Assert.Contains("(401)", Crm.Error(() => wrong.Search(new SearchParameters { Names = new[] { "novak" }, Count = 5 }).Wait()).Message);
        }
    }
}
