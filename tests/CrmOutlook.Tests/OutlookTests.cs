using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Outlook;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmOutlook.Tests
{
    // Outlook (CrmAddin.Outlook) through its session library, out of process in the server (CrmAddin.Outlook.Server, started by the RPC client over named
    // pipes), on the Outlook stand-in (stubs/Outlook, mailbox from stubs/data/outlook.json). The settings page picks the
    // default profile and store, and the test adds Inbox, Sent Items and Calendar as related data folders.
    [Collection("App")]
    public class OutlookTests : IDisposable
    {
        private readonly App _app;
        private readonly OutlookAddin _addin;

        public OutlookTests(App app)
        {
            _app = app;
            lock (typeof(OutlookTests))
            {
                if (!App.BrandingValues.ContainsKey("GeneralRelatedDataEnabledBoolean"))
                {
                    App.BrandingValues["GeneralRelatedDataEnabledBoolean"] = "true";
                    Branding.Load(new DictionaryBranding(App.BrandingValues));
                }
            }
            _addin = Crm.Create<OutlookAddin>(app, "outlook1");
            Crm.Configure(app, _addin, new Dictionary<string, string>(), c =>
            {
                var store = Crm.Control<OptionList>(c, "Store");
                var folders = Crm.Control<TreeList>(c, "Folders");
                App.Until(() => store.SelectedIndices.Length > 0 && folders.Enabled && Crm.Control<TextBox>(c, "Contacts folder").Value == "Contacts");
                foreach (var name in new[] { "Inbox", "Sent Items", "Calendar" })
                {
                    folders.SelectNode(name, true);
                    Crm.Control<Button>(c, "Add to related data folders").OnClick();
                }
            });
            _addin.Load(Crm.Storage(app, "outlook1")).Wait();
        }

        public void Dispose()
        {
            _addin.Unload().Wait();
            _addin.Dispose();
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 10;
            return _addin.Search(p).Result;
        }

        private static PhoneNumber Number(string tel) => AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420));

        [Fact]
        public void FindsTheCallerByNumberAndSearchesByName()
        {
            var caller = Assert.Single(Search(new SearchParameters { TelephoneNumber = Number("020 7946 0411") }));
            var lindqvists = Search(new SearchParameters { Names = new[] { "lindqvist" } });

            Assert.Equal("00000000C0000001", caller.Id);
            Assert.Equal("Tessa Lindqvist", caller.ContactName);
            Assert.Equal("Harbour Joinery", caller.CompanyName);
            Assert.Equal("tessa@harbourjoinery.example", caller.Email);
            Assert.Equal(new[] { "Greta Lindqvist", "Tessa Lindqvist" }, lindqvists.Select(r => r.ContactName).OrderBy(n => n));
        }

        // Mails from or to the contact in Inbox and Sent Items, and the appointment they attend, within the dates asked.
        [Fact]
        public void ListsTheContactsMailsAndAppointments()
        {
            var types = _addin.RecordTypes.OfType<AddressBookRecordType>().First().RelatedDataRecordTypes;
            var related = _addin.GetRelatedDataBySearchParameters(new RelatedSearchParameters
            {
                EmailAddress = "tessa@harbourjoinery.example", StartDate = new DateTime(2026, 5, 1, 0, 0, 0, DateTimeKind.Utc), EndDate = new DateTime(2026, 5, 31, 0, 0, 0, DateTimeKind.Utc), Count = 10
            }, types).Result.Cast<RelatedDataRecord>().ToArray();

            Assert.Equal(new[] { "Inbox: 00000000D0000001", "Sent Items: 00000000D0000003", "Calendar: 00000000E0000001" }, related.Select(r => r.Type.Name + ": " + r.Id));
            Assert.Equal(new[] { "Oak shelving quote", "Oak shelving quote", "Shelving fitting" }, related.Select(r => r.Title));
        }

        [Fact]
        public void AddsAContact()
        {
            var (saved, found, email) = Crm.AddContact(_addin, _addin.CreateEmptyRecord("CONTACT"), _addin.Save);

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal(email, found.Email);
        }

        // The sync reads the contacts folder and the global address list (its MAPI table), less the entries hidden from it.
        [Fact]
        public void SyncsTheContactsAndTheAddressList()
        {
            var records = Crm.Sync(_addin).Select(o => o.AddressBookRecord).ToArray();

            Assert.Equal(new[] { "Greta Lindqvist", "Omar Haddad", "Tessa Lindqvist" }, records.Where(r => r.Type.Id == "CONTACT").Select(r => r.ContactName).Where(n => !n.StartsWith("Nina ")).OrderBy(n => n));
            var dana = Assert.Single(records, r => r.Type.Id == "EXCHANGEUSER");
            Assert.Equal("Dana Reyes", dana.ContactName);
            Assert.Equal("dana@fenwick.example", dana.Email);
        }

        // A profile that the settings name but Outlook no longer has: the add-in doesn't load, and says which profile.
        [Fact]
        public void RefusesAProfileThatIsGone()
        {
            var addin = Crm.Create<OutlookAddin>(_app, "outlook2");
            try
            {
                Crm.Storage(_app, "outlook2").SetString("config.json", "{ \"Version\": 4, \"Profile\": \"Gone\" }").Wait();

                Assert.Contains("The profile 'Gone' is not valid", Crm.Error(() => addin.Load(Crm.Storage(_app, "outlook2")).Wait()).GetBaseException().Message);
            }
            finally
            {
                addin.Unload().Wait();
                addin.Dispose();
            }
        }
    }
}
