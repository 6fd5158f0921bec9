using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;
using IXRIRIX.Presentation.Windows.Utils;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    // A contact's picture, name, number and notes with its CRM action buttons.
    public class ContactPreviewControlFragment : BaseControlEx, IContactFragment, ICrmAddinActionFragment
    {
        private readonly PictureBox _avatarPictureBox = new PictureBox { Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Margin = new Padding(3) };
        private readonly Label _nameLabel = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Margin = new Padding(3, 6, 3, 0) };
        private readonly Label _telLabel = new Label { AutoSize = true };
        private readonly Label _notesLabel = new Label { AutoSize = true, ForeColor = Color.Gray };
        private readonly FlowLayoutPanel _actionsPanel = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
        private readonly Label _separatorLabel = new Label { Dock = DockStyle.Bottom, Height = 1, BackColor = Color.LightGray, Visible = false };
        private readonly ToolTip _toolTip = new ToolTip();
        private ContactViewModel _contact;

        public ContactPreviewControlFragment()
        {
            var texts = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false, Margin = new Padding(0) };
            texts.Controls.AddRange(new Control[] { _nameLabel, _telLabel, _notesLabel, _actionsPanel });
            var row = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            row.Controls.AddRange(new Control[] { _avatarPictureBox, texts });
            Controls.Add(row);
            Controls.Add(_separatorLabel);
        }

        [DefaultValue(true)]
        public bool ShowActions { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowNotes { get; set; } = true;

        [DefaultValue(false)]
        public bool ShowTel { get; set; }

        [DefaultValue(false)]
        public bool ShowSeparator
        {
            get => _separatorLabel.Visible;
            set => _separatorLabel.Visible = value;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContactViewModel Contact
        {
            get => _contact;
            set
            {
                if (_contact != null)
                {
                    _contact.PropertyChanged -= ContactOnChanged;
                    _contact.Actions.CollectionChanged -= ContactOnChanged;
                    _contact.Actions.ItemPropertyChanged -= ContactOnChanged;
                }

                _contact = value;

                if (_contact != null)
                {
                    _contact.PropertyChanged += ContactOnChanged;
                    _contact.Actions.CollectionChanged += ContactOnChanged;
                    _contact.Actions.ItemPropertyChanged += ContactOnChanged;
                }

                UpdateContact();
            }
        }

        [Browsable(false)]
        public bool WithRelatedData => false;

        [Browsable(false)]
        public bool TrackConnectedCall => false;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrmRelatedDataRecordTypeViewModel[] RelatedRecordTypes { get; set; }

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;

        public event EventHandler<ChangeContactEventArgs> ChangeContact;
        public event EventHandler RefreshCrmInfo;
        public event EventHandler SaveRecordTypes;
        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

        public void TrackRelatedDataProgress(int state)
        {
        }

        private void ContactOnChanged(object sender, System.EventArgs e) => this.Post(UpdateContact);

        private void UpdateContact()
        {
            var c = _contact;
            _nameLabel.Text = c == null ? string.Empty : string.Join(" ", new[] { c.TranslatedName, c.Department }.WhereIsNotNullOrEmpty());
            _telLabel.Text = c?.Number;
            _telLabel.Visible = ShowTel && !string.IsNullOrEmpty(c?.Number);
            _notesLabel.Text = string.Join(" | ", c?.AllNotes.ToEnumerableWithNullCheck() ?? Enumerable.Empty<string>());
            _notesLabel.Visible = ShowNotes && _notesLabel.Text.Length > 0;
            _avatarPictureBox.Image = c?.ThumbnailWithHookState?.ToImage();
            _actionsPanel.Visible = ShowActions;
            PopulationUtils.PopulateVPanelWithCrmActionsCombinedButton(_actionsPanel,
                c?.VisibleOrderedActions.ToArray() ?? new CrmAddinActionViewModel[0], BackColor, null, null,
                vm => PerformCrmAction?.Invoke(this, new CrmAddinActionViewModelEventArgs(vm)), _toolTip);
        }
    }
}
