using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Domain.Tests;
using DeviceTestCommon.Controls;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Platform;
using Xunit;

namespace SidePrograms.Tests
{
    // DeviceTestCommon.Controls's CallControl on a form, driving the demo device of the program as it joins it.
    [Collection("App")]
    public class CallControlTests : IDisposable
    {
        private readonly App _app;
        private Form _form;
        private CallControl _control;

        public CallControlTests(App app)
        {
            _app = app;
            UiContext.Execute(() =>
            {
                _control = new CallControl { Dock = DockStyle.Fill, TelephonyFeature = (ITelephonyFeature)app.Demo.GetFeature(FeatureType.Telephony) };
                _form = new Form();
                _form.Controls.Add(_control);
                _form.Show();
            });
        }

        private T Find<T>(string name) where T : Control => (T)_control.Controls.Find(name, true).Single();

        private void Click(string button) => UiContext.Execute(() => typeof(CallControl).GetMethod(button + "_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_control, new object[] { null, EventArgs.Empty }));

        private Call[] Calls()
        {
            Call[] calls = null;
            UiContext.Execute(() => calls = _control.Calls.ToArray());
            return calls;
        }

        // A call made from the control appears in its list and on the device; hanging up the selected call removes it.
        [Fact]
        public void MakesAndHangsUpACall()
        {
            UiContext.Execute(() => Find<Control>("tTel").Text = "+3120555" + new Random().Next(1000, 9999));
            Click("bMakeCall");
            App.Until(() => Calls().Length == 1);
            var call = Calls()[0];
            Assert.Equal(CallDirection.Outgoing, call.Direction);

            UiContext.Execute(() => Find<ListBox>("lCalls").SelectedIndex = 0);
            Click("bHangup");
            App.Until(() => Calls().Length == 0);
        }

        // Harmless mistake: Answer with no call selected answers nothing and says so in an error box; the ringing call keeps ringing.
        [Fact]
        public void AnswerWithoutASelectedCallAnswersNothing()
        {
            var call = _app.Demo.SimulateIncomingCall("+3120555" + new Random().Next(1000, 9999));
            App.Until(() => Calls().Contains(call));
            UiContext.Execute(() => Find<ListBox>("lCalls").ClearSelected());
            var click = UiContext.ExecuteUiNonblockingAsync(() => { Click("bAnswer"); return Task.CompletedTask; });
            Form box = null;
            App.Until(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Error")) != null);
            box.BeginInvoke(new Action(box.Close));
            click.Wait();
            Assert.Equal(CallState.Ringing, call.CallState);

            UiContext.Execute(() => Find<ListBox>("lCalls").SelectedIndex = 0);
            Click("bHangup");
            App.Until(() => Calls().Length == 0);
        }

        public void Dispose()
        {
            UiContext.Execute(() => _form.Dispose());
        }
    }
}
