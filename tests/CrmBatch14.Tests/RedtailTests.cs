using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CrmAddin.Redtail;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using Xunit;

namespace CrmBatch14.Tests
{
    // Redtail (CrmAddin.Redtail) against its stand-in (stubs/StubServers/Crm/Redtail.cs), signed in with the product's API key from the
    // branding (here the stand-in's) and the user's name and password: caller lookup by number and name, cached sync,
    // screen pop, a call logged for a contact, a new contact with its phone, e-mail, address and photo, a wrong password.
    [Collection("App")]
    public class RedtailTests
    {
        private const string ApiKeyBranding = "CrmRedtailApiKeyString";
        private readonly App _app;

        public RedtailTests(App app)
        {
            _app = app;
            if (!App.BrandingValues.ContainsKey(ApiKeyBranding))
            {
                App.BrandingValues[ApiKeyBranding] = "redtail-stand-in-key";
                IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
            }
        }

        private RedtailAddin Loaded(string id, string password = "advisor-pass")
        {
            var addin = Crm.Create<RedtailAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Username"] = "advisor", ["Password"] = password });
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        private static AddressBookRecord ByNumber(RedtailAddin addin, string number) =>
            addin.Search(new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(number, null), Count = 10 }).Result.Single();

        [Fact]
        public void LooksUpCallersByNumberAndNameSyncsAndShowsAContact()
        {
            var addin = Loaded("redtail1");

            var margaret = ByNumber(addin, "+15125550101");
            var walter = addin.Search(new SearchParameters { Names = new[] { "Walter", "Saver" }, Count = 10 }).Result.Single();
            var synced = Crm.Sync(addin).Select(o => o.AddressBookRecord.Id).ToList();
            addin.DoAction(addin.GetActions(margaret).Single(a => a.Action == "ShowRecord")).Wait();

            Assert.Equal(new[] { "Margaret", "Investor", "Investor Family Trust", "12 Lake Drive", "margaret@investor.example" },
                new[] { margaret.FirstName, margaret.LastName, margaret.CompanyName, margaret.Street, margaret.Email });
            Assert.Equal(new[] { "5125550177", "5125550178" }, walter.TelephoneNumbers);
            Assert.Subset(new HashSet<string>(synced), new HashSet<string> { "1001", "1002", "1003" });
            Assert.Contains("https://crm.redtailtechnology.com/contacts/1001", _app.Desktop.Opened);
        }

        [Fact]
        public void LogsACallForAContactAndShowsItsActivities()
        {
            var addin = Loaded("redtail2");
            var rita = ByNumber(addin, "+17375550190");
            var call = new CallActivityObject { Caller = new ActivityContact { DisplayName = "Rita Retiree", DisplayTel = "+1 737 555 0190" }, Called = new ActivityContact { DisplayTel = "100" }, Start = DateTime.UtcNow, Duration = TimeSpan.FromMinutes(2), Direction = CallDirection.Incoming };

            var logged = addin.DoActivityAction(addin.GetActions(rita).Single(a => a.Action == "CreatePhoneActivityAndShow"), call).Result;

            Assert.EndsWith("/1003", logged.Id);
            Assert.Contains("https://crm.redtailtechnology.com/contacts/1003/activities", _app.Desktop.Opened);
            Assert.Equal("https://crm.redtailtechnology.com/contacts/1003/activities", addin.GetActions(logged).Single(a => a.Action == "ShowRecord").Url);
        }

        [Fact]
        public void AddsAContactWithItsPhoneEmailAndAddress()
        {
            var addin = Loaded("redtail3");
            var record = addin.CreateEmptyRecord("Contact");
            record.SetValue(FieldWellKnownName.FirstName, "Nora");
            record.SetValue(FieldWellKnownName.LastName, "Newclient");
            record.SetValue(FieldWellKnownName.Phone, "+1 512 555 0166");
            record.SetValue(FieldWellKnownName.Email, "nora@newclient.example");
            record.SetValue(FieldWellKnownName.Street, "5 River Road");
            record.Fields.Single(f => f.Descriptor.Name == "AddressStreet2").Value = "Apt 2";
            record.SetValue(FieldWellKnownName.City, "Austin");
            var photo = new IXRIRIX.Common.Graphics.RawImage(Png());
            record.SetValue(FieldWellKnownName.Picture, photo);

            var saved = addin.Save(record).Result;
            var found = ByNumber(addin, "+15125550166");
            var withPicture = addin.Search(new SearchParameters { Names = new[] { "Nora", "Newclient" }, Count = 10, WithPictures = true }).Result.Single();

            Assert.Equal(saved.Id, found.Id);
            Assert.Equal(photo.Buffer, withPicture.Picture.Buffer);
            Assert.Equal(new[] { "Nora", "nora@newclient.example", "5 River Road", "Apt 2", "Austin" },
                new[] { found.FirstName, found.Email, found.Street, found.GetValue<string>(FieldWellKnownName.Custom), found.City });
        }

        private static byte[] Png()
        {
            using (var bitmap = new System.Drawing.Bitmap(40, 30))
            using (var png = new System.IO.MemoryStream())
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedAtLoad()
        {
            var error = Crm.Error(() => Loaded("redtail4", "wrong-pass"));
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
        }
    }
}
