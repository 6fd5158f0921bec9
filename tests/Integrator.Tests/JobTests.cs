using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;
using IXRIRIX.Presentation.Windows.Views;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using static Integrator.Tests.IntegratorApp;

namespace Integrator.Tests
{
    // The Integrator's jobs through its WinForms views, in the program's order (by name): the access code and login first,
    // then the screens behind the licence check.
    [Collection("Integrator"), TestCaseOrderer("Integrator.Tests.ByName", "Integrator.Tests")]
    public class JobTests
    {
        private readonly IntegratorApp _app;

        public JobTests(IntegratorApp app)
        {
            _app = app;
        }

        // The harmless mistake: OK with no access code shows the code's own message and stays on the access code screen.
        [Fact]
        public void A1_AnEmptyAccessCodeIsRefused()
        {
            var view = _app.Opened<AccessCodeFormView>();
            UiContext.Execute(() => { view.ProductCode = ""; view.Discover(); });

            App.Until(() => Ui(() => view.Status) == "Access code is missing or invalid!");
            Assert.Same(view, Ui(() => WindowsApp.Context.MainForm));
        }

        // Discovery of DEMO leads on to the login, which takes over as main window; a user of the profile stand-in signs in:
        // the profile holds no licence, so the login ends at the licence check.
        [Fact]
        public void A2_AccessCodeLeadsToTheLoginWhichEndsAtTheLicenceCheck()
        {
            var view = _app.Opened<AccessCodeFormView>();
            UiContext.Execute(() => { view.ProductCode = "DEMO"; view.Discover(); });

            var login = _app.Opened<LoginView>();
            Assert.Equal("DEMO", Preferences.Login.ProductCode);
            App.Until(() => Ui(() => WindowsApp.Context.MainForm) == login && Ui(() => view.IsDisposed));
            UiContext.Execute(() => { login.Username = "alice@ixririx.com"; login.Password = "alice-secret"; login.Login(); });
            App.Until(() => Ui(() => login.Status).StartsWith("Could not retrieve a valid license")
                || _app.Desktop.Errors.Any(e => e.StartsWith("Could not retrieve a valid license")));
            Assert.False(_app.Session.IsLoggedIn);
        }

        // A wrong password: the profile stand-in refuses it, and the login's status line says that the login was refused.
        [Fact]
        public void A3_AWrongPasswordIsRefusedOnTheLogin()
        {
            var login = _app.Opened<LoginView>();
            UiContext.Execute(() => { login.Username = "alice@ixririx.com"; login.Password = "wrong"; login.Login(); });

            App.Until(() => Ui(() => login.Controls["login"].Enabled));
            Assert.Equal("Could not login: Unauthorized", Ui(() => login.Status));
        }

        // A branding that lists no connection method the login knows: the login's data fails to load, yet its Login button
        // still answers, ending with the failure on the status line rather than staying disabled.
        [Fact]
        public void A4_ALoginWhoseDataFailedToLoadStillAnswersItsButton()
        {
            var discovered = Branding.Current;
            Branding.Load(new BrandingHub(new IBranding[] { new DictionaryBranding(new Dictionary<string, object> { ["LoginConnectionMethodStringArray"] = "Carrier pigeon" }), discovered }));
            try
            {
                UiContext.Execute(() => _app.Scope.Resolve<IViewService>().NavigateTo(new NavigateOptions("ViewRole.Login", null) { State = StateObject.New() }));
                var login = _app.Opened<LoginView>();
                UiContext.Execute(() => { login.Username = "alice@ixririx.com"; login.Password = "alice-secret"; login.Login(); });

                App.Until(() => Ui(() => login.Controls["login"].Enabled));
                Assert.NotEqual("", Ui(() => login.Status));
                Assert.False(_app.Session.IsLoggedIn);
            }
            finally
            {
                Branding.Load(discovered);
            }
        }

        // Contact lookup: the address book view searches the Mock CRM add-in.
        [Fact]
        public void B_AddressBookFindsContactsInTheMockCrm()
        {
            _app.SignedIn();
            var view = _app.Open<AddressBookFormView>("ViewRole.AddressBook");
            App.Until(() => Ui(() => view.Search.Sources?.Any(s => s.Id == App.MockAddinId)) == true);
            UiContext.Execute(() => { view.Search.SelectedSourceId = App.MockAddinId; view.Search.SearchQuery = "smith"; view.Search.RaiseSearch(); });

            string[] found = null;
            App.Until(() => (found = Ui(() => view.Search.SearchResults.OfType<SearchAddressBookRecordViewModel>().Select(r => r.RecordModel.RecordId).OrderBy(o => o).ToArray())).Length == 3);
            Assert.Equal(new[] { "103", "104", "106" }, found);
        }

        // Call history: a missed call on the demo device shows in the call history view.
        [Fact]
        public void C_CallHistoryViewShowsAMissedCall()
        {
            _app.SignedIn();
            var view = _app.Open<CallHistoryFormView>("ViewRole.CallHistory");
            Missed("01400223122");

            App.Until(() => Ui(() => view.CallHistory.CallHistory.Any(h => h.Item.Tel == "01400223122")));
            Assert.Equal(CallHistoryDirection.Missed, Ui(() => view.CallHistory.CallHistory.First(h => h.Item.Tel == "01400223122").Direction));
        }

        // A call on the demo device: the Call link of a call history entry dials its number.
        [Fact]
        public void D_CallLinkInTheHistoryDialsOnTheDemoDevice()
        {
            _app.SignedIn();
            var view = _app.Open<CallHistoryFormView>("ViewRole.CallHistory");
            Missed("01536200101");

            LinkLabel call = null;
            App.Until(() => (call = Ui(() => Find<CallHistoryItemControl>(view).Where(c => c.ViewModel?.Item.Tel == "01536200101")
                .SelectMany(c => Find<LinkLabel>(c)).FirstOrDefault(l => l.Text == "Call"))) != null);
            UiContext.Execute(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(call, new object[] { new LinkLabelLinkClickedEventArgs(call.Links[0]) }));

            App.Until(() => _app.Session.MergedCallHub.MergedCalls.Any(c => c.Direction == CallDirection.Outgoing && c.CalledContact?.DialString == "01536200101"));
            var outgoing = _app.Session.MergedCallHub.MergedCalls.First(c => c.Direction == CallDirection.Outgoing);
            _app.Session.MergedCallHub.Hangup(outgoing).Wait();
        }

        // Contact lookup from the history: a missed call from a Mock CRM contact names it, and its name opens the contact view.
        [Fact]
        public void E_ContactNameInTheHistoryOpensTheContact()
        {
            _app.SignedIn();
            var view = _app.Open<CallHistoryFormView>("ViewRole.CallHistory");
            Missed("01536200101");

            LinkLabel name = null;
            App.Until(() => (name = Ui(() => Find<CallHistoryItemControl>(view).Where(c => c.ViewModel?.Item.Tel == "01536200101" && c.ViewModel.Contact?.ContactModel != null)
                .SelectMany(c => Find<LinkLabel>(c)).FirstOrDefault(l => l.Text.StartsWith("John Briggs")))) != null);
            UiContext.Execute(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(name, new object[] { new LinkLabelLinkClickedEventArgs(name.Links[0]) }));

            var contact = _app.Opened<ContactFormView>();
            App.Until(() => Ui(() => Find<Control>(contact).Any(c => c.Text.StartsWith("John Briggs"))));
        }

        // An outgoing call's history row: the Mock CRM names the called contact after the row is shown, and its name link follows.
        [Fact]
        public void E2_OutgoingCallsRowFollowsTheContactFoundLater()
        {
            _app.SignedIn();
            var view = _app.Open<CallHistoryFormView>("ViewRole.CallHistory");
            var hub = _app.Session.MergedCallHub;
            hub.MakeCall("0800443322", null).Wait();
            App.Until(() => hub.MergedCalls.Any(c => c.CalledContact?.DialString == "0800443322"));
            hub.Hangup(hub.MergedCalls.First(c => c.CalledContact?.DialString == "0800443322")).Wait();

            App.Until(() => Ui(() => Find<CallHistoryItemControl>(view).Any(c => c.ViewModel?.Item.Tel == "0800443322"
                && Find<LinkLabel>(c).Any(l => l.Text.StartsWith("Joe Bloggs")))));
        }

        // A profile's device: with Device.Xsi's HTTP XSI provider giving the profile (the licences still the test's), the sign-in loads
        // the user's XSI device (stubs/StubServers/Crm/Xsi.cs) beside the demo device.
        [Fact]
        public void F_SignInLoadsTheProfilesXsiDevice()
        {
            _app.Session.Logout().Wait();
            Branding.Load(_app.SignedInBrandingWith(new Dictionary<string, object>(App.BrandingValues)
                { ["ProviderProfileStringArray"] = "HttpXsiProvider", ["XsiUserAgentString"] = "TalraDex" }));
            try
            {
                _app.Session.Login(new LoginCredentials
                    { Server = "http://xsi.broadworks.example/com.broadsoft.xsi-actions", Username = "dave@xsi.example", Password = "dave-pw" }, false).Wait();

                IDevice xsi = null;
                App.Until(() => (xsi = _app.Session.DeviceHub.AllDevices.FirstOrDefault(d => d.DeviceType == DeviceType.XsiHttp && d.IsReady)) != null);
                Assert.Equal("Dave Dunn", xsi.OwnerContactInt.DisplayName);
            }
            finally
            {
                _app.Session.Logout().Wait();
            }
        }

        // An incoming call from tel on the demo device, hung up unanswered; the demo device ids its calls by the second.
        private void Missed(string tel)
        {
            System.Threading.Thread.Sleep(1000);
            _app.Demo.SimulateIncomingCall(tel);
            App.Until(() => _app.Session.MergedCallHub.MergedCalls.Any(c => c.CallerContact?.DialString == tel));
            _app.Session.MergedCallHub.Hangup(_app.Session.MergedCallHub.MergedCalls.First(c => c.CallerContact?.DialString == tel)).Wait();
        }

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
            => parent.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(Find<T>(c)));
    }

    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> cases) where TTestCase : ITestCase => cases.OrderBy(c => c.TestMethod.Method.Name);
    }
}
