using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Utils;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // One call history entry: call direction icon, the other party and time, and buttons for the
    // call actions the host allows plus the contact's CRM actions.
    public class CallHistoryItemControl : UserControl
    {
        private readonly PictureBox _statusPictureBox = new PictureBox { Dock = DockStyle.Left, Width = 28, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly LinkLabel _nameLabel = new LinkLabel { Dock = DockStyle.Top, Height = 20, AutoEllipsis = true, LinkBehavior = LinkBehavior.HoverUnderline };
        private readonly Label _timeLabel = new Label { Dock = DockStyle.Fill, ForeColor = Color.Gray };
        private readonly FlowLayoutPanel _buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false };
        private readonly FlowLayoutPanel _actionsPanel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
        private readonly LinkLabel _callLabel, _consultLabel, _transferLabel, _conferenceLabel;
        private readonly ToolTip _toolTip = new ToolTip();
        private CallHistoryViewModel _viewModel;

        public CallHistoryItemControl()
        {
            _callLabel = AddButton("Call", () => Call);
            _consultLabel = AddButton("Consult", () => Consult);
            _transferLabel = AddButton("Transfer", () => Transfer);
            _conferenceLabel = AddButton("Conference", () => ConferenceStart);
            _buttonsPanel.Controls.Add(_actionsPanel);
            _nameLabel.LinkClicked += (s, e) => Contact?.Invoke(this, System.EventArgs.Empty);

            var center = new Panel { Dock = DockStyle.Fill };
            center.Controls.Add(_timeLabel);
            center.Controls.Add(_nameLabel);
            Controls.Add(center);
            Controls.Add(_buttonsPanel);
            Controls.Add(_statusPictureBox);
        }

        public event EventHandler Call;
        public event EventHandler Consult;
        public event EventHandler Transfer;
        public event EventHandler ConferenceStart;
        public event EventHandler Contact;
        public event EventHandler<CrmAddinActionViewModelEventArgs> ActionClicked;

        public bool ShowMakeCall { get => _callLabel.Visible; set => _callLabel.Visible = value; }
        public bool ShowConsult { get => _consultLabel.Visible; set => _consultLabel.Visible = value; }
        public bool ShowTransfer { get => _transferLabel.Visible; set => _transferLabel.Visible = value; }
        public bool ShowConferenceStart { get => _conferenceLabel.Visible; set => _conferenceLabel.Visible = value; }

        public CallHistoryViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                if (_viewModel != null)
                    _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                _viewModel = value;
                if (_viewModel != null)
                    _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                UpdateViewModel();
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e) => this.Post(UpdateViewModel);

        private void UpdateViewModel()
        {
            var value = _viewModel;
            _nameLabel.Text = value?.DisplayName;
            _timeLabel.Text = value?.TranslatedDateTimeFormatted;
            _statusPictureBox.Image = value?.CallStatusImage?.ToImage();
            PopulationUtils.PopulateVPanelWithCrmActionsCombinedButton(_actionsPanel,
                value?.VisibleOrderedActions.ToArray() ?? new CrmAddinActionViewModel[0], BackColor, null, null,
                vm => ActionClicked?.Invoke(this, new CrmAddinActionViewModelEventArgs(vm)), _toolTip);
        }

        private LinkLabel AddButton(string text, Func<EventHandler> handler)
        {
            var label = new LinkLabel { Text = text, AutoSize = true, Margin = new Padding(3, 12, 3, 0) };
            label.LinkClicked += (s, e) => handler()?.Invoke(this, System.EventArgs.Empty);
            _buttonsPanel.Controls.Add(label);
            return label;
        }
    }
}
