/*
 * A WinForms user control that lists the calls of an ITelephonyFeature and runs call actions on
 * the one selected in lCalls. Assigning TelephonyFeature subscribes to its CallCreated and
 * CallRemoved events, which add or remove CallViewModel entries in a BindingList. That list feeds
 * callsBindingSource, to which the list box, the detail text boxes and the Enabled state of most
 * buttons are bound, so picking a call in lCalls updates them all. Each button handler awaits a
 * feature or call method through DoAsync or DoAsyncOnCall, and any failure is shown in an error
 * message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Windows.Extensions;
using Device.Demo.ViewModels;
using System.Threading.Tasks;

namespace DeviceTestCommon.Controls
{
    public partial class CallControl : UserControl
    {
        /// <summary>
        /// Backing field for TelephonyFeature; null while no feature is attached, which keeps the
        /// control disabled.
        /// </summary>
        private ITelephonyFeature _telephonyFeature;

        public CallControl()
        {
            InitializeComponent();

            // Set before the bindings below so that their member names resolve against
            // CallViewModel through the binding source.
            callsBindingSource.DataSource = _callViewModels;

            lCalls.DisplayMember = "DisplayText";
            // Each text box shows one property of the binding source's current item, which is the
            // call selected in lCalls; the true argument turns on formatting, so values are
            // converted to text.
            tStart.DataBindings.Add("Text", callsBindingSource, "Start", true, DataSourceUpdateMode.OnPropertyChanged);
            tEvent.DataBindings.Add("Text", callsBindingSource, "State", true, DataSourceUpdateMode.OnPropertyChanged);
            tId.DataBindings.Add("Text", callsBindingSource, "Id", true, DataSourceUpdateMode.OnPropertyChanged);
            tCallerTel.DataBindings.Add("Text", callsBindingSource, "CallerTel", true, DataSourceUpdateMode.OnPropertyChanged);
            tCalledTel.DataBindings.Add("Text", callsBindingSource, "CalledTel", true, DataSourceUpdateMode.OnPropertyChanged);
            tDir.DataBindings.Add("Text", callsBindingSource, "Dir", true, DataSourceUpdateMode.OnPropertyChanged);
            tType.DataBindings.Add("Text", callsBindingSource, "Type", true, DataSourceUpdateMode.OnPropertyChanged);
            tCallerName.DataBindings.Add("Text", callsBindingSource, "CallerName", true, DataSourceUpdateMode.OnPropertyChanged);
            tCalledName.DataBindings.Add("Text", callsBindingSource, "CalledName", true, DataSourceUpdateMode.OnPropertyChanged);

            // Button Enabled follows the Can* flags of the selected call's view model, so a button
            // greys out when that call does not permit the action.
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
            bSendDTMF.DataBindings.Add("Enabled", callsBindingSource, "CanSendDigits", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Projects the view models to their Call objects in list order, re-evaluated on each
        /// enumeration.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Call> Calls => from s in _callViewModels
                                          select s.Call;

        /// <summary>
        /// The event handlers change this list only inside SmartInvoke; the bound controls follow
        /// its changes.
        /// </summary>
        private readonly BindingList<CallViewModel> _callViewModels = new BindingList<CallViewModel>();

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITelephonyFeature TelephonyFeature
        {
            get => _telephonyFeature;
            set
            {
                // Unsubscribes from the old feature and drops its calls before switching.
                // Re-assigning the same feature also empties the list, and only later CallCreated
                // events refill it.
                if (_telephonyFeature != null)
                {
                    _telephonyFeature.CallCreated -= OnCallCreated;
                    _telephonyFeature.CallRemoved -= OnCallRemoved;
                    _callViewModels.Clear();
                }

                _telephonyFeature = value;

                if (_telephonyFeature != null)
                {
                    _telephonyFeature.CallCreated += OnCallCreated;
                    _telephonyFeature.CallRemoved += OnCallRemoved;
                }

                // A null feature disables the whole control, child controls included.
                Enabled = _telephonyFeature != null;
            }
        }

        [Browsable(false)]
        public Call SelectedCall => (lCalls.SelectedItem as CallViewModel)?.Call;

        /// <summary>
        /// First listed call in Held or HeldXfer state, or null if none; used as the other party
        /// for transfer and conference.
        /// </summary>
        public Call HeldCall => Calls.FirstOrDefault(f => f.CallState == CallState.Held || f.CallState == CallState.HeldXfer);

        /// <summary>
        /// Reads SelectedCall when the action runs; with nothing selected it throws, and that
        /// exception reaches exceptionHandler like any other failure, showing "Call not selected!".
        /// </summary>
        Task DoAsyncOnCall(Func<Call, Task> callback, Action<Exception> exceptionHandler = null) => DoAsync(() =>
        {
            if (SelectedCall == null)
            {
                throw new NullReferenceException("Call not selected!");
            }
            return callback(SelectedCall);
        }, exceptionHandler);

        /// <summary>
        /// The call to callback is inside the try, so a synchronous throw is caught as well as a
        /// faulted task. Without a handler the exception is rethrown unchanged; with one it is
        /// passed on and swallowed.
        /// </summary>
        static async Task DoAsync(Func<Task> callback, Action<Exception> exceptionHandler = null)
        {
            try
            {
                await callback();
            }
            catch (Exception ex)
            {
                if (exceptionHandler == null)
                {
                    throw;
                }
                else
                {
                    exceptionHandler(ex);
                }
            }
        }

        private void OnCallRemoved(object sender, CallEventArgs e)
        {
            this.SmartInvoke(() =>
            {
                // Finds the entry wrapping the removed call; an unknown call is ignored, while two
                // entries for the same call would make SingleOrDefault throw.
                var call = _callViewModels.SingleOrDefault(s => s.Call == e.Call);

                if (call != null)
                {
                    _callViewModels.Remove(call);
                }
            });
        }

        private void OnCallCreated(object sender, CallEventArgs e)
        {
            this.SmartInvoke(() =>
            {
                _callViewModels.Add(new CallViewModel(e.Call));
            });

        }

        private void OnError(Exception obj)
        {
            // Goes through SmartInvoke so the message box, owned by this control, is shown from
            // the UI thread.
            this.SmartInvoke(() => MessageBox.Show(this, obj.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error));
        }

        /// <summary>
        /// Shows or hides only the call details group box.
        /// </summary>
        public bool ShowCallDetails
        {
            get => callDetailsGroupBox.Visible;
            set => callDetailsGroupBox.Visible = value;
        }

        async private void bAnswer_Click(object sender, EventArgs e)
        {
            // The handlers are async void, so each passes OnError to keep exceptions from escaping
            // the event.
            await DoAsyncOnCall(call => call.Answer(null), OnError);
        }

        async private void bHangup_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.Hangup(), OnError);
        }

        async private void bMakeCall_Click(object sender, EventArgs e)
        {
            // Needs no selected call; the tTel text is cast to PreparedNumber and the two optional
            // arguments are passed as null.
            await DoAsync(() => TelephonyFeature.MakeCall((PreparedNumber)tTel.Text, null, null), OnError);
        }

        async private void bUnhold_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.Unhold(), OnError);
        }

        async private void bHold_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.Hold(), OnError);
        }

        async private void bCancelXfer_Click(object sender, EventArgs e)
        {
            // Transfer and conference actions pair the selected call with HeldCall, which is
            // passed as null when no call is held.
            await DoAsyncOnCall(call => call.TransferCancel(HeldCall), OnError);
        }

        async private void bCompleteXfer_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.TransferComplete(HeldCall), OnError);
        }

        async private void bConference_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.Conference(HeldCall), OnError);
        }

        async private void bSetupXfer_Click(object sender, EventArgs e)
        {
            // Consult and blind transfer, deflect, pickup and feature calls all take their number
            // from tTel2.
            await DoAsyncOnCall(call => call.TransferConsult((PreparedNumber)tTel2.Text, null), OnError);
        }

        async private void bBlind_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.TransferBlind((PreparedNumber)tTel2.Text, null), OnError);
        }

        async private void bDeflect_Click(object sender, EventArgs e)
        {
            await DoAsyncOnCall(call => call.Deflect((PreparedNumber)tTel2.Text), OnError);
        }

        async private void bPickup_Click(object sender, EventArgs e)
        {
            await DoAsync(() => TelephonyFeature.PickupCall((PreparedNumber)tTel2.Text, null), OnError);
        }

        async private void bFeature_Click(object sender, EventArgs e)
        {
            await DoAsync(() => TelephonyFeature.FeatureCall((PreparedNumber)tTel2.Text, null), OnError);
        }

        async private void bSendDTMF_Click(object sender, EventArgs e)
        {
            // Sends whatever text is in tCode, the combo box the designer fills with two code
            // items.
            await DoAsyncOnCall(call => call.SendDigits(tCode.Text), OnError);
        }
    }
}
