using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using CrmAddin.Trengo;
using Domain.Tests;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch09.Tests
{
    // Trengo (CrmAddin.Trengo) against its stand-in (stubs/StubServers/Crm/Trengo.cs): caller lookup, name search over pages, show,
    // a call note, add a contact, cached sync, call events posted to the SIP channel, and a wrong API key.
    [Collection("App")]
    public class TrengoTests
    {
        private readonly App _app;

        public TrengoTests(App app)
        {
            _app = app;
        }

        private TrengoAddin Loaded(string id, string key)
        {
            var addin = Crm.Create<TrengoAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API key"] = key, ["SIP channel token"] = "" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters Number(string n) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(n, null), Count = 10 };

        [Fact]
        public void FindsContactsByNumberAndNameAndShowsThem()
        {
            var addin = Loaded("tre1", "trengo-key-1");

            var tim = addin.Search(Number("+31612345002")).Result.Single();
            var maas = addin.Search(new SearchParameters { Names = new[] { "Maas" }, Count = 10 }).Result;
            var lotte = addin.Search(new SearchParameters { Id = "505", Count = 1 }).Result.Single();
            addin.DoAction(addin.GetActions(tim).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal("Tim Dekker", tim.ContactName);
            Assert.Equal("tim@dekker.example", tim.Email);
            Assert.Equal(new[] { "Anouk Maas", "Sophie Maas" }, maas.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("Lotte Visser", lotte.ContactName);
            Assert.Contains("https://app.trengo.com/contacts/502", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallNoteAndAddsAContact()
        {
            var addin = Loaded("tre2", "trengo-key-1");
            var ruben = addin.Search(Number("+31201110004")).Result.Single();
            var call = new CallActivityObject
            {
                CallId = Guid.NewGuid().ToString("N"),
                Caller = new ActivityContact { DisplayName = "Ruben", DialString = "+31201110004", DisplayTel = "+31201110004" },
                Called = new ActivityContact { DisplayName = "Agent", DialString = "+31209990000", DisplayTel = "+31209990000" },
                Start = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc),
                Duration = TimeSpan.FromSeconds(80),
                Direction = CallDirection.Incoming,
                Completed = true,
            };
            var logged = addin.DoActivityAction(addin.GetActions(ruben).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            var contact = addin.CreateEmptyRecord("contacts");
            var name = "Femke Bos" + new Random().Next(1000, 9999);
            contact.SetValue(FieldWellKnownName.ContactName, name);
            contact.SetValue(FieldWellKnownName.Email, "femke@bos.example");
            var saved = addin.Save(contact).Result;
            var found = addin.Search(new SearchParameters { Names = name.Split(' '), Count = 10 }).Result.Single();

            Assert.Same(ruben, logged);
            Assert.Contains("https://app.trengo.com/contacts/504", _app.Desktop.Opened);
            Assert.False(string.IsNullOrEmpty(saved.Id));
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("femke@bos.example", found.Email);
        }

        [Fact]
        public void SyncsAllContactsOverThePages()
        {
            var addin = Loaded("tre3", "trengo-key-1");

            var names = Crm.Sync(addin).Select(o => o.AddressBookRecord.ContactName).ToList();

            Assert.True(names.Count >= 5);
            Assert.Contains("Sophie Maas", names);
            Assert.Contains("Lotte Visser", names);
            Assert.Equal(names.Count, names.Distinct().Count());
        }

        [Fact]
        public void PostsCallEventsToTheSipChannel()
        {
            var channel = "sip-" + Guid.NewGuid().ToString("N");
            var addin = Crm.Create<TrengoAddin>(_app, "tre5");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API key"] = "trengo-key-1", ["SIP channel token"] = channel, ["Extension number"] = "201" });
            addin.Load(Crm.Storage(_app, "tre5")).Wait();
            var tel = "0207946" + new Random().Next(1000, 9999);
            // Other tests' calls may still ring in the shared program: only this call's events count.
            JToken[] Posted()
            {
                var http = new HttpClient();
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "trengo-key-1");
                return JArray.Parse(http.GetStringAsync("https://app.trengo.com/api/v2/voip/sip/callback?channel_token=" + channel).Result)
                    .Where(e => ((string)e["origin"]).EndsWith(tel.Substring(1))).ToArray();
            }
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                App.Until(() => Posted().Length > 0);
                _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
                App.Until(() => Posted().Any(e => (string)e["status"] == "completed"));

                var sent = Posted();
                Assert.Equal(new[] { "ringing|inbound", "completed|inbound" }, sent.Select(e => $"{e["status"]}|{e["direction"]}"));
                Assert.All(sent, e => Assert.Equal("201", (string)e["extensions"][0]));
                Assert.Single(sent.Select(e => (string)e["call_id"]).Distinct());
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void AWrongKeyIsRefused()
        {
            var addin = Loaded("tre4", "wrong");
            var error = Crm.Error(() => addin.Search(Number("+31612345002")).Wait());
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
