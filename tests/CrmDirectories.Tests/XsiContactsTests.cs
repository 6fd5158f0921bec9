using System;
using System.Linq;
using CrmAddin.XsiContacts;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmDirectories.Tests
{
    // CrmAddin.XsiContacts, the XSI directories (BroadWorks phone lists), read through Device.Xsi's XSI-HTTP client, against stubs/StubServers/Crm/XsiDirectory.cs:
    // loaded as the add-in manager loads a permanent add-in, with the signed-in user's credentials.
    [Collection("App")]
    public class XsiContactsTests
    {
        private readonly App _app;

        public XsiContactsTests(App app)
        {
            _app = app;
            Directories.Brand();
        }

        private XsiContactsAddin Load(string password)
        {
            var addin = Crm.Create<XsiContactsAddin>(_app, "xsi-contacts");
            addin.LoadWithCredentials(new LoginCredentials { Username = "alice@xsi.example", Password = password, Server = "http://xsi.broadworks.example/com.broadsoft.xsi-actions" }, "demo").Wait();
            return addin;
        }

        private static void Set(AddressBookRecord r, string label, string value) => r.Fields.Single(f => f.Descriptor.Name == label).Value = value;

        [Fact]
        public void SyncsPersonalAndGroupPhoneLists_AddsEditsAndDeletesPersonalEntries()
        {
            var addin = Load("alice-pw");
            using (addin)
            {
                var all = Crm.Sync(addin).Select(o => o.AddressBookRecord).ToList();
                var grace = all.Single(r => r.ContactName == "Grace Green");
                Assert.Equal(("Green Gardens", "#Xsi_Personal", "+442079460141"), (grace.CompanyName, grace.Type.Id, grace.TelephoneNumbers.Single()));
                Assert.Equal("#Xsi_Group", all.Single(r => r.ContactName == "Parts & Service").Type.Id);
                Assert.DoesNotContain(all, r => r.ContactName == "Irene Ivy");

                var name = "Kim Knox " + Guid.NewGuid().ToString("N").Substring(0, 6);
                var record = addin.CreateEmptyRecord("#Xsi_Personal");
                Set(record, "Name", name);
                Set(record, "Company", "Knox; Knits");
                Set(record, "Telephone", "+441134960444");
                var saved = addin.Save(record).Result;
                Assert.Equal(name + "; Knox, Knits@@@#Xsi_Personal", saved.Id);
                Set(saved, "Telephone", "+447700900444");
                saved = addin.Save(saved).Result;
                var kim = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.ContactName == name);
                Assert.Equal((saved.Id, "Knox, Knits", "+447700900444"), (kim.Id, kim.CompanyName, kim.TelephoneNumbers.Single()));

                addin.Delete(kim).Wait();
                Assert.DoesNotContain(Crm.Sync(addin), o => o.AddressBookRecord.ContactName == name);
                Assert.All(addin.GetActions(kim), a => Assert.Equal(AddinActionKind.ApplicationToPerform, a.SpecialKind));
            }
        }

        // A rename is saved before the old entry is deleted: a name the list already holds is refused, and the entry stays as it was.
        [Fact]
        public void ARenameTheServerRefusesKeepsTheEntry_AndARenameThatIsSavedReplacesIt()
        {
            using (var addin = Load("alice-pw"))
            {
                var name = "Lena Lark " + Guid.NewGuid().ToString("N").Substring(0, 6);
                var record = addin.CreateEmptyRecord("#Xsi_Personal");
                Set(record, "Name", name);
                Set(record, "Telephone", "+441134960555");
                var saved = addin.Save(record).Result;

                Set(saved, "Name", "Henry Hill");
                Crm.Error(() => addin.Save(saved).Wait());
                var lena = Crm.Sync(addin).Select(o => o.AddressBookRecord).Single(r => r.ContactName == name);
                Assert.Equal((saved.Id, "+441134960555"), (lena.Id, lena.TelephoneNumbers.Single()));

                Set(lena, "Name", name + " Lee");
                addin.Delete(addin.Save(lena).Result).Wait();
                Assert.DoesNotContain(Crm.Sync(addin), o => o.AddressBookRecord.ContactName.StartsWith(name));
            }
        }

        [Fact]
        public void AnEntryWithNoNumberIsRefusedBeforeAnythingIsSent_AndAWrongPasswordFailsTheLoad()
        {
            using (var addin = Load("alice-pw"))
            {
                var record = addin.CreateEmptyRecord("#Xsi_Personal");
                Set(record, "Name", "Kim Knox");
                Assert.Equal("Please enter all mandatory fields", Assert.IsType<UserFriendlyException>(Crm.Error(() => addin.Save(record).Wait())).Message);
            }
            Crm.Error(() => Load("wrong"));
        }
    }
}
