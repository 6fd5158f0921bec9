using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;
using Action = IXRIRIX.Common.CallAction;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    // Buttons for the actions the call allows. Actions that need a number (deflect, transfer,
    // consult, conference, digits) are selected first and raised once the number is entered.
    [BrandableProperty(nameof(BackColor), "PreviewWindowCallActionsBackColor")]
    public class CallActionsControlFragment : BaseControl, ICallActionsFragment
    {
        private readonly FlowLayoutPanel _buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private readonly TextBox _telTextBox = new TextBox { Width = 150, Visible = false };
        private readonly (Action Action, DefaultAction Selects, string Text, Func<MergedCallViewModel, bool> Can)[] _actions =
        {
            (Action.Answer, DefaultAction.Unknown, "Answer", c => c.CanAnswer),
            (Action.Hangup, DefaultAction.Unknown, "Hang up", c => c.CanHangup),
            (Action.Hold, DefaultAction.Unknown, "Hold", c => c.CanHold),
            (Action.Unhold, DefaultAction.Unknown, "Retrieve", c => c.CanUnhold),
            (Action.Mute, DefaultAction.Unknown, "Mute", c => c.CanMute),
            (Action.Unmute, DefaultAction.Unknown, "Unmute", c => c.CanUnmute),
            (Action.TransferComplete, DefaultAction.Unknown, "Complete transfer", c => c.CanTransferComplete),
            (Action.TransferCancel, DefaultAction.Unknown, "Cancel transfer", c => c.CanTransferCancel),
            (Action.Conference, DefaultAction.Unknown, "Conference", c => c.CanConference),
            (Action.Deflect, DefaultAction.Deflect, "Deflect", c => c.CanDeflect),
            (Action.TransferBlind, DefaultAction.Transfer, "Transfer", c => c.CanTransferBlind),
            (Action.TransferConsult, DefaultAction.Consult, "Consult", c => c.CanTransferConsult),
            (Action.ConferenceStart, DefaultAction.ConferenceStart, "Add to conference", c => c.CanConferenceStart),
            (Action.SendDigits, DefaultAction.SendDigits, "Send digits", c => c.CanSendDigits),
        };
        private MergedCallViewModel _call;

        public CallActionsControlFragment()
        {
            Controls.Add(_buttonsPanel);
            _telTextBox.KeyDown += TelTextBoxOnKeyDown;
        }

        public event EventHandler<CallActionEventArgs> CallAction;

        // The call action waiting for its number; Unknown when none is.
        [Browsable(false)]
        public DefaultAction SelectedAction { get; private set; } = DefaultAction.Unknown;

        public string Tel
        {
            get => _telTextBox.Text;
            set => _telTextBox.Text = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MergedCallViewModel Call
        {
            get => _call;
            set
            {
                if (_call != null)
                    _call.PropertyChanged -= CallOnPropertyChanged;
                _call = value;
                if (_call != null)
                    _call.PropertyChanged += CallOnPropertyChanged;
                SelectedAction = DefaultAction.Unknown;
                UpdateButtons();
            }
        }

        public void ApplyBrandingColors() => this.ApplyBranding();

        private void CallOnPropertyChanged(object sender, PropertyChangedEventArgs e) => this.Post(UpdateButtons);

        private void UpdateButtons()
        {
            _buttonsPanel.SuspendLayout();
            foreach (var old in _buttonsPanel.Controls.OfType<Control>().Where(w => w != _telTextBox).ToArray())
                old.Dispose();
            _buttonsPanel.Controls.Clear();

            if (_call != null)
            {
                foreach (var a in _actions.Where(w => w.Can(_call)))
                {
                    var button = new Button { Text = a.Text, AutoSize = true, UseVisualStyleBackColor = true };
                    button.Click += (s, e) => OnActionClicked(a.Action, a.Selects);
                    _buttonsPanel.Controls.Add(button);
                }
            }

            _telTextBox.Visible = SelectedAction != DefaultAction.Unknown;
            _buttonsPanel.Controls.Add(_telTextBox);
            _buttonsPanel.ResumeLayout();
        }

        private void OnActionClicked(Action action, DefaultAction selects)
        {
            if (selects == DefaultAction.Unknown)
            {
                Raise(action, null);
                return;
            }

            // A second click on the selected action raises it with the number entered.
            if (SelectedAction == selects && Tel.Length > 0)
            {
                Raise(action, Tel);
                return;
            }

            SelectedAction = selects;
            UpdateButtons();
            _telTextBox.Focus();
        }

        private void TelTextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            if (SelectedAction == DefaultAction.Unknown)
                return;
            if (e.KeyCode == Keys.Escape)
            {
                SelectedAction = DefaultAction.Unknown;
                UpdateButtons();
            }
            else if (e.KeyCode == Keys.Enter && Tel.Length > 0)
            {
                Raise(_actions.First(f => f.Selects == SelectedAction).Action, Tel);
            }
        }

        private void Raise(Action action, string tel)
        {
            if (_call == null)
                return;
            CallAction?.Invoke(this, new CallActionEventArgs(action, _call) { Tel = tel });
            SelectedAction = DefaultAction.Unknown;
            Tel = string.Empty;
            UpdateButtons();
        }
    }
}
