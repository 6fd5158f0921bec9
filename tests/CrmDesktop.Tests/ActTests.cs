using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Act.Framework;
using Act.Framework.MutableEntities;
using Act.UI;
using CrmAddin.Act;
using Daldevan.Act.Plugin;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmDesktop.Tests
{
    // Act! (CrmAddin.Act) through the Act! SDK stand-in (stubs/Act) on a database the test fills: caller lookup, search, a call
    // logged as a history and listed in the related data, a new contact, and the pop through the Act! plug-in (Daldevan.Act.Plugin).
    [Collection("App")]
    public class ActTests
    {
        private const string Db = "/tmp/act/Contacts.pad";
        private readonly App _app;
        private readonly ActAddin _addin;
        private readonly ActFramework _act;

        public ActTests(App app)
        {
            lock (ActFramework.Databases)
            {
                if (!ActFramework.Databases.ContainsKey(Db))
                {
                    var db = new Database();
                    db.Users["Chris"] = "act-pw";
                    ActFramework.Databases[Db] = db;
                    var seed = new ActFramework();
                    seed.LogOn(Db, "Chris", "act-pw");
                    Add(seed.Contacts.CreateMutableEntity(), "TBL_CONTACT", ("FULLNAME", "Tim Holt"), ("COMPANYNAME", "Brook Farm"), ("BUSINESS_PHONE", "+44 20 7946 0101"), ("BUSINESS_EMAIL", "tim@brook.example"));
                    Add(seed.Contacts.CreateMutableEntity(), "TBL_CONTACT", ("FULLNAME", "Sue Bell"), ("COMPANYNAME", "Abbey Bakery"), ("BUSINESS_PHONE", "+44 20 7946 0202"));
                    Add(seed.Companies.CreateMutableEntity(), "TBL_COMPANY", ("NAME", "Brook Farm"), ("BUSINESS_PHONE", "+44 20 7946 0100"));
                }
            }
            _act = new ActFramework();
            _act.LogOn(Db, "Chris", "act-pw");
            _app = app;
            _addin = Crm.Create<ActAddin>(app, "act1");
            Crm.Configure(app, _addin, new Dictionary<string, string> { ["Username"] = "Chris", ["Password"] = "act-pw" },
                c => Crm.Control<FilePicker>(c, "Database").Value = Db);
            _addin.Load(Crm.Storage(app, "act1")).Wait();
        }

        private static void Add(MutableEntity entity, string table, params (string Column, string Value)[] fields)
        {
            foreach (var f in fields)
                entity.Fields[table + "." + f.Column, true] = f.Value;
            entity.Update();
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 10;
            return _addin.Search(p).Result;
        }

        private static PhoneNumber Number(string tel) => AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420));

        [Fact]
        public void FindsTheCallerAndSearchesByName()
        {
            var caller = Search(new SearchParameters { TelephoneNumber = Number("020 7946 0101") });
            var holt = Search(new SearchParameters { Names = new[] { "holt" } });
            var brook = Search(new SearchParameters { Names = new[] { "brook" } });

            var tim = Assert.Single(caller);
            Assert.StartsWith("p{", tim.Id);
            Assert.Equal("Tim Holt", tim.ContactName);
            Assert.Equal("tim@brook.example", tim.Email);
            Assert.Equal(tim.Id, Assert.Single(holt).Id);
            Assert.Equal("Brook Farm", Assert.Single(brook).CompanyName);
            Assert.StartsWith("c{", brook[0].Id);
        }

        // Companies map no e-mail field, so an e-mail search builds no criteria for them: it finds the contact alone.
        [Fact]
        public void SearchesByEmail()
        {
            var found = Search(new SearchParameters { EmailAddress = "tim@brook.example" });

            Assert.Equal("Tim Holt", Assert.Single(found).ContactName);
        }

        [Fact]
        public void LogsACallAsHistoryAndListsItAsRelatedData()
        {
            var tim = Search(new SearchParameters { TelephoneNumber = Number("020 7946 0101") }).Single();
            var action = _addin.GetActions(tim).Single(a => a.Action == "CreatePhoneActivity");
            var caller = "Tim " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = caller, DisplayTel = "020 7946 0101" }, Called = new ActivityContact { DisplayName = "Chris" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(3), Direction = CallDirection.Incoming };

            var history = (RelatedDataRecord)_addin.DoActivityAction(action, call).Result;
            var related = _addin.GetRelatedData(tim, tim.Type.RelatedDataRecordTypes.Where(t => t.Name == "History").ToArray(), 0, 50).Result;

            Assert.StartsWith("h{", history.Id);
            Assert.Contains(related.Cast<RelatedDataRecord>(), r => r.Title == call.Subject && r.Title.Contains(caller) && r.Fields["Type"].Equals("Call Received"));
        }

        [Fact]
        public void ListsALaterPageOfRelatedData()
        {
            var tim = Search(new SearchParameters { TelephoneNumber = Number("020 7946 0101") }).Single();
            var action = _addin.GetActions(tim).Single(a => a.Action == "CreatePhoneActivity");
            var types = tim.Type.RelatedDataRecordTypes.Where(t => t.Name == "History").ToArray();
            for (var i = 0; i < 2; i++)
                _addin.DoActivityAction(action, new CallActivityObject { Caller = new ActivityContact { DisplayName = "Tim Holt", DisplayTel = "020 7946 0101" }, Called = new ActivityContact { DisplayName = "Chris" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(1), Direction = CallDirection.Incoming }).Wait();

            var all = _addin.GetRelatedData(tim, types, 0, 50).Result;
            var second = _addin.GetRelatedData(tim, types, 1, 1).Result;

            Assert.Equal(all[1].Id, Assert.Single(second).Id);
        }

        [Fact]
        public void AddsAContact()
        {
            var (saved, found, email) = Crm.AddContact(_addin, _addin.CreateEmptyRecord("TBL_CONTACT"), _addin.Save);

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal(email, found.Email);
        }

        // Act! runs with the plug-in it loaded: the add-in's "show" pops the contact and the company in Act! through it.
        [Fact]
        public void PopsAContactAndACompanyThroughThePlugin()
        {
            var plugin = new ActPlugin();
            plugin.OnLoad(new ActApplication(_act));
            // Act! and the program share this process here: the program's IPC client channel takes a name beside the
            // plug-in's server channel, and the plug-in's object is made (by a first call) before the program names its
            // URL as a remote type, as in Act!'s own process.
            if (ChannelServices.GetChannel("act client") == null)
                ChannelServices.RegisterChannel(new IpcClientChannel(new Hashtable { ["name"] = "act client" }, null), false);
            Assert.True(((Remote)Activator.GetObject(typeof(Remote), $"ipc://Daldevan.Act.Plugin.{Process.GetCurrentProcess().SessionId}/Plugin.rem")).IsRunning);
            var act = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Act!"), "60");
            try
            {
                var tim = Search(new SearchParameters { Names = new[] { "holt" } }).Single();
                var brook = Search(new SearchParameters { Names = new[] { "brook" } }).Single();
                foreach (var record in new[] { tim, brook })
                    _addin.DoAction(_addin.GetActions(record).Single(a => a.Action == "ShowRecordInEditMode")).Wait();

                Assert.Contains("Contact " + Guid.Parse(tim.Id.Substring(1)), ActApplication.Shown);
                Assert.Contains("Company " + Guid.Parse(brook.Id.Substring(1)), ActApplication.Shown);
            }
            finally
            {
                act.Kill();
                plugin.OnUnLoad();
            }
        }

        // With the mobile column mapped as Mobile, a mobile that reads as no number (one with an extension) is saved as typed.
        [Fact]
        public void SavesAMobileThatIsNoPlainNumberAsTyped()
        {
            var addin = Crm.Create<ActAddin>(_app, "act2");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Username"] = "Chris", ["Password"] = "act-pw" }, c =>
            {
                Crm.Control<FilePicker>(c, "Database").Value = Db;
                Crm.Control<OptionButton>(c, "Customize fields (advanced)").Selected = true;
                Crm.Control<FieldMap>(c, "Contact fields").Mappings.Single(m => m.ColumnName == "Mobile_Phone").DescriptorTypeName = "Mobile";
            });
            addin.Load(Crm.Storage(_app, "act2")).Wait();
            var record = addin.CreateEmptyRecord("TBL_CONTACT");
            record.SetValue(FieldWellKnownName.ContactName, "Ann Reed");
            record.SetValue(FieldWellKnownName.Mobile, "07700 900123 ext 5");

            var saved = addin.Save(record).Result;

            Assert.Equal("07700 900123 ext 5", _act.Contacts.GetContactsByID(null, Guid.Parse(saved.Id.Substring(1)))[0].Fields["TBL_CONTACT.MOBILE_PHONE", true]);
        }

        [Fact]
        public void RefusesACompanyWithoutAName()
        {
            var company = _addin.CreateEmptyRecord("TBL_COMPANY");

            Assert.Equal("Company name is required.", Crm.Error(() => _addin.Save(company).Wait()).Message);
        }
    }
}
