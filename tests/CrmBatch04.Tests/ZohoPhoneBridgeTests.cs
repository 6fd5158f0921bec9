using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Autofac;
using CrmAddin.ZohoPhoneBridge;
using Domain.Tests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch04.Tests
{
    // Zoho PhoneBridge (CrmAddin.ZohoPhoneBridge) against its stand-in (stubs/StubServers/Crm/ZohoPhoneBridge.cs, data
    // stubs/data/zohophonebridge.json): Load refreshes the stored token and registers the add-in's callbacks on the
    // program's web server (http://localhost:10080/ in the harness's branding); Zoho's click-to-dial request then dials
    // on the demo device. Its settings page only signs in through the browser, so the test stores the signed-in settings.
    [Collection("App")]
    public class ZohoPhoneBridgeTests
    {
        private readonly App _app;

        public ZohoPhoneBridgeTests(App app)
        {
            _app = app;
        }

        private ZohoPB Create(string id, string tokens)
        {
            var addin = (ZohoPB)_app.Scope.Resolve<IXRIRIX.Common.CrmAddin.ICrmAddinFactory>().CreateCrmAddin(typeof(ZohoPB), id);
            var settings = new JObject { ["Version"] = 1, ["Location"] = "in", ["ClientId"] = "zpb-client", ["ClientSecret"] = "zpb-secret", ["Tokens"] = tokens };
            Crm.Storage(_app, id).SetString("config.json", settings.ToString()).Wait();
            return addin;
        }

        [Fact]
        public void ClickToDialFromZohoDialsOnTheDemoDevice()
        {
            var addin = Create("zohopb1", new JObject { ["access_token"] = "expired", ["refresh_token"] = "zpb-refresh-1", ["api_domain"] = "https://www.zohoapis.in" }.ToString());
            addin.Load(Crm.Storage(_app, "zohopb1")).Wait();
            try
            {
                HttpResponseMessage response = null;
                App.Until(() =>
                {
                    try
                    {
                        response = new HttpClient().PostAsync("http://localhost:10080/zoho/clicktodial", new FormUrlEncodedContent(new Dictionary<string, string> { ["tonumber"] = "01632960471" })).Result;
                        return response.StatusCode != HttpStatusCode.NotFound;
                    }
                    catch (AggregateException)
                    {
                        return false;
                    }
                });

                App.Until(() => _app.Call("01632960471") != null);
                _app.Session.MergedCallHub.Hangup(_app.Call("01632960471")).Wait();
                App.Until(() => _app.Call("01632960471") == null);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void LoadWithoutSigningInAsksForConfiguration()
        {
            var addin = (ZohoPB)_app.Scope.Resolve<IXRIRIX.Common.CrmAddin.ICrmAddinFactory>().CreateCrmAddin(typeof(ZohoPB), "zohopb2");

            var e = Crm.Failure(() => addin.Load(Crm.Storage(_app, "zohopb2")).Wait());

            Assert.Equal("Configuration is required", Assert.IsType<ArgumentException>(e).Message);
        }
    }
}
