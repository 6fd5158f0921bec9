using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CrmAddin.MelleNix;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace CrmBatch10.Tests
{
    // MelleNix (CrmAddin.MelleNix) against its stand-in (stubs/StubServers/Crm/MelleNix.cs): caller lookup over candidates and contacts,
    // show, look-up by id, incoming call registration (and its refusal when the number is not the record's), bad key.
    [Collection("App")]
    public class MelleNixTests
    {
        private readonly App _app;

        public MelleNixTests(App app)
        {
            _app = app;
        }

        private MelleNixAddin Loaded(string id, string key)
        {
            var addin = Crm.Create<MelleNixAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["API key"] = key, ["User email"] = "agent@office.example" });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static SearchParameters Number(string n) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(n, null), Count = 10 };

        [Fact]
        public void FindsCandidatesAndContactsByNumberAndShowsThem()
        {
            var addin = Loaded("mnx1", "mellenix-token-1");

            var both = addin.Search(Number("+31201234501")).Result;
            var pieter = addin.Search(Number("+31201234502")).Result.Single();
            var again = addin.Search(new SearchParameters { Id = pieter.Id, Count = 1 }).Result.Single();
            addin.DoAction(addin.GetActions(pieter).Single(a => a.Action == "ShowRecord")).Wait();
            var byName = Crm.Error(() => addin.Search(new SearchParameters { Names = new[] { "Bakker" }, Count = 10 }).Wait());

            Assert.Equal(new[] { "Eva Jansen", "Sanne de Vries" }, both.Select(r => r.ContactName).OrderBy(n => n));
            Assert.Equal("Jansen Logistiek", both.Single(r => r.Type.Name == "Contact").CompanyName);
            Assert.Equal("candidate|c2|https://app.mellenix.example/candidates/c2", pieter.Id);
            Assert.Equal("pieter@bakker.example", again.GetValue<string>(FieldWellKnownName.Email));
            Assert.Contains("https://app.mellenix.example/candidates/c2", _app.Desktop.Opened);
            Assert.IsType<UserFriendlyException>(byName);
        }

        [Fact]
        public void RegistersIncomingCallsOnTheMatchedRecord()
        {
            var addin = Loaded("mnx2", "mellenix-token-1");
            var eva = addin.Search(Number("+31201234501")).Result.Single(r => r.Type.Name == "Contact");
            var daan = addin.Search(Number("+31301112233")).Result.Single();
            CallActivityObject Call(string from) => new CallActivityObject
            {
                CallId = Guid.NewGuid().ToString("N"),
                Caller = new ActivityContact { DisplayName = "Caller", DialString = from, DisplayTel = from },
                Called = new ActivityContact { DisplayName = "Agent", DialString = "+31209990000", DisplayTel = "+31209990000" },
                Start = new DateTime(2024, 5, 6, 9, 0, 0, DateTimeKind.Utc),
                Duration = TimeSpan.FromSeconds(95),
                Direction = CallDirection.Incoming,
            };

            var logged = addin.DoActivityAction(addin.GetActions(eva).Single(a => a.Action == "CreatePhoneActivity"), Call("+31201234501")).Result;
            var mismatch = Crm.Error(() => addin.DoActivityAction(addin.GetActions(daan).Single(a => a.Action == "CreatePhoneActivity"), Call("+31201234501")).Wait());

            Assert.Null(logged);
            Assert.Equal("Failed to create activity - phone number not matched correctly.", Assert.IsType<UserFriendlyException>(mismatch).Message);
        }

        [Fact]
        public void AWrongKeyIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("mnx3", "wrong"));
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
