using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using CrmAddin.TempWorks;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch05.Tests
{
    // TempWorks (CrmAddin.TempWorks) against its stand-in (stubs/StubServers/Crm/TempWorks.cs): universal search by name and number, screen pop,
    // the default (advanced) search for a caller and a call logged on them, the sync of every type.
    [Collection("App")]
    public class TempWorksTests
    {
        private readonly App _app;

        public TempWorksTests(App app)
        {
            _app = app;
        }

        private TempWorksAddin Loaded(string id, string token, string method = "Universal")
        {
            var addin = Crm.Create<TempWorksAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Account SID"] = "AC100", ["Auth Token"] = token, ["Subdomain"] = "acme" },
                c => Crm.Control<OptionList>(c, "Live Search Method").Value = method);
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void SearchesByNameAndNumberAndShowsARecord()
        {
            var addin = Loaded("tempworks1", "tw-token-1");

            var byName = addin.Search(new SearchParameters { Query = "smith", Count = 10 }).Result;
            var byNumber = addin.Search(new SearchParameters { Query = "9525550901", Count = 10 }).Result;
            var carla = byName.Single(r => r.Type.Id == "Contact");
            addin.DoAction(addin.GetActions(carla).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal(new[] { "Contact", "Customer" }, byName.Select(r => r.Type.Id).OrderBy(t => t));
            Assert.Equal("Carla", carla.FirstName);
            Assert.Equal("Walker", byNumber.Single().LastName);
            Assert.Contains("https://acme.ontempworks.com/contact/" + carla.Id, _app.Desktop.Opened);
        }

        [Fact]
        public void FindsTheCallerAndLogsTheCallOnThem()
        {
            var addin = Loaded("tempworks3", "tw-token-1", "Advanced");
            var caller = addin.Search(Crm.ByNumber("+1 612 555 0101", 1212)).Result.Single();
            var name = "Carla " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = name }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(1) };

            addin.DoActivityAction(addin.GetActions(caller).Single(a => a.Action == "CreatePhoneActivity"), call).Wait();

            Assert.Equal(new[] { "Contact", "501" }, new[] { caller.Type.Id, caller.Id });
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("x-tw-token", Convert.ToBase64String(Encoding.UTF8.GetBytes("AC100:tw-token-1")));
                var logged = JObject.Parse(http.GetStringAsync("https://api.ontempworks.com/contacts/501/messages").Result)["data"];
                Assert.Single(logged, m => ((string)m["body"]).StartsWith("Phone Call : ") && ((string)m["body"]).Contains(name));
            }
        }

        [Fact]
        public void SyncsEveryType()
        {
            var records = Crm.Sync(Loaded("tempworks4", "tw-token-1")).Select(o => o.AddressBookRecord);

            Assert.Equal(new[] { "Contact/501", "Contact/502", "Customer/701", "Employee/901" }, records.Select(r => r.Type.Id + "/" + r.Id).OrderBy(i => i));
        }

        [Fact]
        public void AWrongTokenIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("tempworks2", "wrong"));
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
