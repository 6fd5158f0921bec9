/*
 * Drives a demo telephony device from a small form: telephony events add or remove call view
 * models in a bound list, and button clicks run call actions on the selected entry. Each
 * call-action button's Enabled state is bound to a Can… property of whichever view model the
 * binding source currently points at, so the buttons follow both the selection and each call's
 * reloaded state. Call actions go through DoAsyncOnCall and DoAsync, which send any failure to
 * OnError as a message box. A timer can place and hang up calls in turn, and the reload button
 * restarts the device with edited load info.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Windows.Extensions;

namespace Device.Demo
{
   public partial class PhoneForm : Form
   {
      private readonly DemoDevice _device;
      /// <summary>
      /// Taken from the device once in the constructor; its CallCreated and CallRemoved events feed
      /// the Calls list.
      /// </summary>
      private readonly ITelephonyFeature _telephonyFeature;
      
      /// <summary>
      /// Used only by the timer to remember the call it placed, so the next tick knows whether to
      /// dial or hang up.
      /// </summary>
      private Call _call;
      /// <summary>
      /// Holds one view model per live call and is the data source for the list box and the button
      /// bindings.
      /// </summary>
      private BindingList<ViewModels.CallViewModel> Calls { get; } = new BindingList<ViewModels.CallViewModel>();

      public PhoneForm(DemoDevice device)
      {
         InitializeComponent();
         _device = device;
         _telephonyFeature = _device.TelephonyFeature();
         _telephonyFeature.CallCreated += OnCallCreated;
         _telephonyFeature.CallRemoved += OnCallRemoved;
         // The list box shows DisplayText of each view model through the binding source, which
         // also tracks the selected item.
         callsBindingSource.DataSource = Calls;
         lCalls.DisplayMember = "DisplayText";

         // Formatting is enabled and the mode is OnPropertyChanged, so each button's Enabled
         // follows the current view model's Can… value once that model raises a change.
         bAnswer.DataBindings.Add("Enabled", callsBindingSource, "CanAnswer", true, DataSourceUpdateMode.OnPropertyChanged);
         bHangup.DataBindings.Add("Enabled", callsBindingSource, "CanHangup", true, DataSourceUpdateMode.OnPropertyChanged);
         bHold.DataBindings.Add("Enabled", callsBindingSource, "CanHold", true, DataSourceUpdateMode.OnPropertyChanged);
         bUnhold.DataBindings.Add("Enabled", callsBindingSource, "CanUnhold", true, DataSourceUpdateMode.OnPropertyChanged);
         bCancelXfer.DataBindings.Add("Enabled", callsBindingSource, "CanTransferCancel", true, DataSourceUpdateMode.OnPropertyChanged);
         bCompleteXfer.DataBindings.Add("Enabled", callsBindingSource, "CanTransferComplete", true, DataSourceUpdateMode.OnPropertyChanged);
         bConference.DataBindings.Add("Enabled", callsBindingSource, "CanConference", true, DataSourceUpdateMode.OnPropertyChanged);
         bSetupXfer.DataBindings.Add("Enabled", callsBindingSource, "CanTransferConsult", true, DataSourceUpdateMode.OnPropertyChanged);
         bBlind.DataBindings.Add("Enabled", callsBindingSource, "CanTransferBlind", true, DataSourceUpdateMode.OnPropertyChanged);
         bDeflect.DataBindings.Add("Enabled", callsBindingSource, "CanDeflect", true, DataSourceUpdateMode.OnPropertyChanged);

         MyTelTextBox.Text = _device.OwnerContactExt.Tel;
      }

      /// <summary>
      /// Finds the wrapper by reference to the event's call and removes it; an unknown call is
      /// ignored, and two wrappers for one call would make SingleOrDefault throw.
      /// </summary>
      private void OnCallRemoved(object sender, IXRIRIX.Common.EventArgs.CallEventArgs e)
      {
         this.SmartInvoke(() =>
         {
            var call = Calls.SingleOrDefault(s => s.Call == e.Call);
            if (call != null)
            {
               Calls.Remove(call);
            }
         });
      }

      /// <summary>
      /// Wraps the new call, lists it, and reloads the wrapper on every Updated event, which
      /// refreshes the bound button states.
      /// </summary>
      private void OnCallCreated(object sender, IXRIRIX.Common.EventArgs.CallEventArgs e)
      {
         this.SmartInvoke(() =>
         {
            var call = new ViewModels.CallViewModel(e.Call);
            Calls.Add(call);
            e.Call.Updated += (s, ev) => this.SmartInvoke(() => call.Reload());
         });
      }

      public Call SelectedCall => 
         (lCalls.SelectedItem as ViewModels.CallViewModel)?.Call;

      /// <summary>
      /// The entry above the selected one, wrapping to the last when the first is selected: with
      /// three calls, index 0 gives Items[2] and index 2 gives Items[1]. With a single call at
      /// index 0, this is the selected call itself.
      /// </summary>
      internal Call OtherCall => 
         (lCalls.Items[(lCalls.SelectedIndex == 0 ? lCalls.Items.Count : lCalls.SelectedIndex) - 1] as ViewModels.CallViewModel)?.Call;

      /// <summary>
      /// With no selection the exception is thrown inside the callback, so DoAsync catches it and
      /// hands it to the handler instead of the caller.
      /// </summary>
      private Task DoAsyncOnCall(Func<Call, Task> callback, Action<Exception> exceptionHandler = null)
      {
         return DoAsync(() =>
         {
            if (SelectedCall == null)
               throw new NullReferenceException("Call not selected!");

            return callback(SelectedCall);
         }, exceptionHandler);
      }
      
      /// <summary>
      /// Without a handler the exception is rethrown to the awaiting caller; with one, it is
      /// swallowed after the handler runs.
      /// </summary>
      private static async Task DoAsync(Func<Task> callback, Action<Exception> exceptionHandler = null)
      {
         try
         {
            await callback();
         }
         catch (Exception ex)
         {
            if (exceptionHandler == null)
               throw;

            exceptionHandler(ex);
         }
      }

      /// <summary>
      /// Shows the exception's full ToString text, including its type and stack trace, not just the
      /// message.
      /// </summary>
      private void OnError(Exception ex)
      {
         ShowError($"{ex}");
      }

      private void ShowError(string text, MessageBoxIcon icon = MessageBoxIcon.Error)
      {
         MessageBox.Show(this, text, "Error",
                             MessageBoxButtons.OK,
                             icon);
      }

      private async void bMakeCall_Click(object sender, EventArgs e)
      {
         await _telephonyFeature.MakeCall(tTel.Text);
      }

      private void bIncoming_Click(object sender, EventArgs e)
      {
         _device.SimulateIncomingCall(tTel.Text);
      }

      private async void bAnswered_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Answer(), OnError);
      }

      private async void bAnswer_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Answer(), OnError);
      }

      private async void bHangup_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Hangup(), OnError);
      }

      private async void bHold_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Hold(), OnError);
      }

      private async void bUnhold_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Unhold(), OnError);
      }

      private async void bDeflect_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Deflect("2278"), OnError);
      }

      private async void bConference_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.Conference(OtherCall), OnError);
      }

      private async void bSetupXfer_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.TransferConsult("2278"), OnError);
      }

      private async void bCancelXfer_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.TransferCancel(OtherCall), OnError);
      }

      private async void bBlind_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.TransferBlind("2278"), OnError);
      }

      private async void bCompleteXfer_Click(object sender, EventArgs e)
      {
         await DoAsyncOnCall(call => call.TransferComplete(OtherCall), OnError);
      }

      /// <summary>
      /// Flips the device's online flag on each change; the designer starts the box checked, and
      /// the colour and caption follow Checked.
      /// </summary>
      private void onlineCheckBox_CheckedChanged(object sender, EventArgs e)
      {
         _device.IsOnline = !_device.IsOnline;
         onlineCheckBox.BackColor = onlineCheckBox.Checked ? System.Drawing.Color.Lime : System.Drawing.Color.Red;
         onlineCheckBox.Text = onlineCheckBox.Checked ? "Online" : "Offline";
      }

      private void PhoneForm_Load(object sender, EventArgs e)
      {

      }

      private void PhoneForm_FormClosed(object sender, FormClosedEventArgs e)
      {
      }

      private void PhoneForm_VisibleChanged(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Hangs up the selected call through the same error path as the Hangup button.
      /// </summary>
      private void MissedButton_Click(object sender, EventArgs e)
      {
         DoAsyncOnCall(call => call.Hangup(), OnError);
      }

      /// <summary>
      /// Starts or stops the alternating call cycle in timer1_Tick.
      /// </summary>
      private void button1_Click(object sender, EventArgs e)
      {
         timer1.Enabled = !timer1.Enabled;
      }

      /// <summary>
      /// Each tick either dials tTel.Text or hangs up the call from the previous tick, so at most
      /// one timer call is open at a time; if MakeCall yields null, the next tick dials again.
      /// </summary>
      private async void timer1_Tick(object sender, EventArgs e)
      {
         if (_call == null)
         {
           _call = await _telephonyFeature.MakeCall(tTel.Text);
         }
         else
         {
            await _call.Hangup();
            _call = null;
         }
      }

      private void button2_Click(object sender, EventArgs e)
      {
         _device.SimulateMeeting(tTel.Text);
      }

      /// <summary>
      /// Keeps an existing internal number and fills in "2222" only when it is empty, then takes
      /// the external number from MyTelTextBox. The device is unloaded before it is loaded again
      /// with this info.
      /// </summary>
      private async void ReloadButton_Click(object sender, EventArgs e)
      {
         var dli = _device.LoadInfo;
         if (string.IsNullOrEmpty(dli.InternalTel))
         {
            dli.InternalTel = "2222";
         }

         dli.ExternalTel = MyTelTextBox.Text;
         await _device.Unload(false);
         await _device.Load(dli);
      }
   }
}
