using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CrmAddin.Tekmetric;
using CrmAddin.Tekmetric.Api;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch08.Tests
{
    // Tekmetric (CrmAddin.Tekmetric) against its stand-in (stubs/StubServers/Crm/Tekmetric.cs, data stubs/data/tekmetric.json): the
    // settings page signs in with the client's credentials and lists its shops; then lookup, show, call log as an
    // appointment, new customer and cached sync in the chosen shop.
    [Collection("App")]
    public class TekmetricTests
    {
        private readonly App _app;

        public TekmetricTests(App app)
        {
            _app = app;
        }

        private TekmetricAddin Loaded(string id, string shop = "238: Riverside Auto")
        {
            var addin = Crm.Create<TekmetricAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Client id"] = "tm-client", ["Client secret"] = "tm-secret" }, c =>
            {
                Crm.Control<Button>(c, "Authorize...").OnClick();
                App.Until(() => c.OfType<Tip>().Single().Value == "Authorized");
                Crm.Control<OptionList>(c, "Shop").Text = shop;
            });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters ByNumber(string tel) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, null), Count = 10 };

        [Fact]
        public void FindsTheCallerShowsItAndLogsTheCallAsAnAppointment()
        {
            var addin = Loaded("tekmetric1");

            var maria = Assert.Single(addin.Search(ByNumber("+15125550111")).Result);
            var fleet = Assert.Single(addin.Search(new SearchParameters { EmailAddress = "fleet@lopez.example", Count = 10 }).Result);
            var actions = addin.GetActions(maria);
            addin.DoAction(actions.Single(a => a.Action == "ShowRecord")).Wait();
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Maria Lopez", DialString = "5125550111" }, Start = new DateTime(2024, 5, 6, 10, 30, 0, DateTimeKind.Utc), Duration = TimeSpan.FromMinutes(4), Direction = CallDirection.Incoming };
            var logged = addin.DoActivityAction(actions.Single(a => a.Action == "CreatePhoneActivity"), call).Result;

            Assert.Equal("501", maria.Id);
            Assert.Equal("Maria Lopez", maria.FirstName + " " + maria.LastName);
            Assert.Equal("Lopez Fleet LLC|Tom Reyes", fleet.CompanyName + "|" + fleet.FirstName + " " + fleet.LastName);
            Assert.Empty(addin.Search(ByNumber("+15125550144")).Result);
            Assert.Contains("https://shop.tekmetric.com/admin/shop/238/customers/501", _app.Desktop.Opened);
            var stored = Get("appointments/" + logged.Id);
            Assert.Equal($"501|238|{call.Subject}", $"{stored["customerId"]}|{stored["shopId"]}|{stored["title"]}");
            Assert.Equal(call.Start + call.Duration, (DateTime)stored["endTime"]);
        }

        [Fact]
        public void AddsACustomerAndSyncsTheShopsCustomers()
        {
            var addin = Loaded("tekmetric2");
            var name = "Newcar" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var record = addin.CreateEmptyRecord("Customer");
            record.SetValue(FieldWellKnownName.FirstName, "Nina");
            record.SetValue(FieldWellKnownName.LastName, name);
            record.SetValue(FieldWellKnownName.Email, name + "@example.com");

            var saved = addin.Save(record).Result;
            var byEmail = addin.Search(new SearchParameters { EmailAddress = name + "@example.com", Count = 10 }).Result;
            var synced = Crm.Sync(addin);

            Assert.Equal(saved.Id, Assert.Single(byEmail).Id);
            Assert.Equal(name, (string)Get("customers/" + saved.Id)["lastName"]);
            Assert.Equal(CursorOperationType.Reset, synced[0].OperationType);
            var ids = synced.Skip(1).Select(o => o.AddressBookRecord.Id).ToList();
            Assert.Contains("501", ids);
            Assert.Contains("502", ids);
            Assert.Contains(saved.Id, ids);
            Assert.DoesNotContain("503", ids);
            Assert.DoesNotContain("601", ids);
            Assert.All(synced.Skip(1), o => Assert.Equal(CursorOperationType.Added, o.OperationType));
        }

        [Fact]
        public void AWrongSecretLeavesThePageNotAuthorized()
        {
            var addin = Crm.Create<TekmetricAddin>(_app, "tekmetric3");
            var config = addin.CreateConfiguration();
            config.LoadConfig(Crm.Storage(_app, addin.Id)).Wait();
            Crm.Control<TextBox>(config.Controls, "Client id").Value = "tm-client";
            Crm.Control<TextBox>(config.Controls, "Client secret").Value = "wrong";
            Crm.Control<Button>(config.Controls, "Authorize...").OnClick();
            var state = config.Controls.OfType<Tip>().Single();

            App.Until(() => state.Value != "Not authorized" && Crm.Control<Button>(config.Controls, "Authorize...").Enabled);
            Assert.Equal("Not authorized. Check your settings and try again.", state.Value);
            Assert.Empty(Crm.Control<OptionList>(config.Controls, "Shop").Items);
        }

        // Reads back what the stand-in stored, as the shop's own API shows it.
        private static JObject Get(string path)
        {
            using (var http = new HttpClient())
            {
                var token = JObject.Parse(http.PostAsync("https://shop.tekmetric.com/api/v1/oauth/token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "client_credentials", ["client_id"] = "tm-client", ["client_secret"] = "tm-secret"
                })).Result.Content.ReadAsStringAsync().Result);
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
                return JObject.Parse(http.GetStringAsync("https://shop.tekmetric.com/api/v1/" + path).Result);
            }
        }
    }
}
