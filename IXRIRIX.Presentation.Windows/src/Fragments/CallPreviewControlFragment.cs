/*
 * Shows a call preview that is either one contact preview or, for conferenced calls when branding
 * allows it, a scrollable list with one contact preview per participant, plus an optional
 * call-details strip and a call-actions row. Assigning CallViewModel moves the PropertyChanged and
 * Participants subscriptions from the old view model to the new one, passes the call to the
 * actions control, then runs UpdateAll and rebuilds the participant rows. After that, participant
 * collection changes add or remove single rows, and property changes re-run UpdateAll with the
 * changed property's name. Participant fragments created while nothing listens to FragmentAdded
 * are queued and announced when Attached runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core.DependencyInjection;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Smartface;
using IXRIRIX.Presentation.Windows.Actions;
using IXRIRIX.Presentation.Windows.Services;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Presentation.Windows.Controls;
using static IXRIRIX.Common.Branding.Branding;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    [BrandableField("BackColor", "PreviewWindowBackColor", new string[] { "contactPreviewControl" })]
    [BrandableProperty("Font", "GeneralFont")]
    [BrandableField("BackColor", "PreviewWindowSeparatorBackColor", new string[] { "label1" })]
    [BrandableField("ForeColor", "PreviewWindowAcdCallDetailsForeColor", new string[] { "localContactLabel" })]
    public partial class CallPreviewControlFragment : BaseControlEx, ICompoundFragment, PreviewHostControl.IContentControl
    {
        // Participant fragments created while FragmentAdded had no subscribers; Attached announces
        // and empties it, and the removal paths drop disposed entries so they are never announced
        // later.
        private readonly List<IFragment> _notAttached = new List<IFragment>();

        // Pixel cap on the participants panel height, applied only in
        // ParticipantsTableLayoutPanel_SizeChanged, so the designer's 250-pixel MaximumSize holds
        // until the participants table first changes size.
        [Browsable(false)]
        [Brandable]
        public int PreviewWindowMaxParticipantsHeightInteger { get; set; } = 400;

        public CallPreviewControlFragment(bool demo)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the class's branding attributes name fields
            // such as contactPreviewControl, label1 and localContactLabel that InitializeComponent
            // creates.
            this.ApplyBranding();
            this.callActionsControl.ApplyBrandingColors();
        }

        // Sizes the auto-scrolling outer panel to the table up to the cap; with the default 400, a
        // 520-pixel table gives a 400-pixel panel that scrolls, and a 180-pixel table gives 180.
        private void ParticipantsTableLayoutPanel_SizeChanged(object sender, System.EventArgs e)
        {
            participantsPanel.MaximumSize = new System.Drawing.Size(999999, PreviewWindowMaxParticipantsHeightInteger);
            participantsPanel.Height = Math.Min(PreviewWindowMaxParticipantsHeightInteger, participantsTableLayoutPanel.Height);
        }

        // Participant rows with an odd index get this color and rows 0, 2, 4 get the even color,
        // both set in participantsTableLayoutPanel_CellPaint.
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Brandable]
        private Color PreviewWindowParticipantOddBackColor { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Brandable]
        private Color PreviewWindowParticipantEvenBackColor { get; set; }

        // Painted behind the call-actions row by tableLayoutPanel1_CellPaint.
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Brandable("PreviewWindowCallActionsBackColor")]
        private Color CallActionsBackColor { get; set; }

        // UpdateAll uses the Acd border and fill colors when the call has an AcdGroup, and the
        // NonAcd pair when it does not.
        [Browsable(false)]
        [Brandable]
        public Color PreviewWindowNonAcdCallDetailsBorderColor { get; set; }

        [Browsable(false)]
        [Brandable]
        public Color PreviewWindowAcdCallDetailsBorderColor { get; set; }

        [Browsable(false)]
        [Brandable]
        public Color PreviewWindowNonAcdCallDetailsColor { get; set; }

        [Browsable(false)]
        [Brandable]
        public Color PreviewWindowAcdCallDetailsColor { get; set; }

        [Browsable(false)]
        [Brandable("PreviewWindowDdiImage")]
        public Image DdiImage
        {
            get => this.ddiPictureBox.Image;
            set => this.ddiPictureBox.Image = value;
        }

        // Lists only the two fixed child fragments; participant fragments are reported one by one
        // through FragmentAdded and FragmentRemoved instead.
        [Browsable(false)]
        public IEnumerable<IFragment> Fragments
        {
            get
            {
                yield return callActionsControl;
                yield return contactPreviewControl;
            }
        }

        #region Items

        private MergedCallViewModel _viewModel;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MergedCallViewModel CallViewModel
        {
            get => _viewModel;
            // Handlers are detached before the field is replaced so the old view model stops
            // driving this control; with null, the actions control gets null, UpdateAll returns at
            // once and ReloadParticipants only clears rows.
            set
            {
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                    _viewModel.Participants.CollectionChanged -= Participants_CollectionChanged;
                }

                _viewModel = value;

                this.callActionsControl.Call = value;

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
                    _viewModel.Participants.CollectionChanged += Participants_CollectionChanged;
                }

                UpdateAll();

                ReloadParticipants();
            }
        }

        public event EventHandler<FragmentEventArgs> FragmentAdded;
        public event EventHandler<FragmentEventArgs> FragmentRemoved;

        // Another item may be selected only while no call action is selected on the actions
        // control.
        public bool CanSelectAnotherItem
        {
            get { return callActionsControl.SelectedAction == DefaultAction.Unknown; }
        }

        public override void Attached()
        {
            base.Attached();

            // Announces queued fragments in creation order, then clears the queue so each one is
            // announced exactly once.
            _notAttached.ForEach(f => FragmentAdded?.Invoke(this, new FragmentEventArgs(f, null)));
            _notAttached.Clear();
        }

        // Add and Remove update rows item by item and Reset rebuilds them all; any other action,
        // such as Replace or Move, throws NotSupportedException.
        private void Participants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var c in e.NewItems.Cast<ContactViewModel>())
                {
                    AddParticipant(c);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var c in e.OldItems.Cast<ContactViewModel>())
                {
                    RemoveParticipant(c);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ReloadParticipants();
            }
            else
            {
                throw new NotSupportedException(e.Action.ToString());
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAll(e.PropertyName);
        }

        #endregion

        #region Participants

        // Removes every participant control, raising FragmentRemoved and dequeuing each fragment
        // before disposing it; the ToArray snapshot is taken because removing while enumerating
        // Controls would change the collection.
        private void ClearParticipants()
        {
            this.participantsTableLayoutPanel.SuspendLayout();
            foreach (Control c in this.participantsTableLayoutPanel.Controls.OfType<Control>().ToArray())
            {
                this.participantsTableLayoutPanel.Controls.Remove(c);
                if (c is IFragment f)
                {
                    FragmentRemoved?.Invoke(this, new FragmentEventArgs(f, null));
                    _notAttached.Remove(f);
                }

                (c as IDisposable)?.Dispose();
            }

            // Resetting rows and styles lets AddRow start again from an empty table.
            this.participantsTableLayoutPanel.RowCount = 0;
            this.participantsTableLayoutPanel.RowStyles.Clear();
            this.participantsTableLayoutPanel.ResumeLayout(false);
        }

        // Every participant preview shows a separator except the last in Controls order; three
        // controls get true, true, false.
        private void ToggleParticipantsSeparator()
        {
            var controls = this.participantsTableLayoutPanel.Controls.OfType<ContactPreviewControlFragment>().ToArray();
            for (int i = 0; i < controls.Length; i++)
            {
                var hasNextElement = i + 1 < controls.Length;
                controls[i].ShowSeparator = hasNextElement;
            }
        }

        private void AddParticipant(ContactViewModel p)
        {
            // Tag holds the participant's Id so RemoveParticipant can find this control again.
            var ctrl = new ContactPreviewControlFragment
            {
                Anchor = AnchorStyles.Left |AnchorStyles.Right | AnchorStyles.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ShowActions = true,
                ShowNotes = true,
                Contact = p,
                Tag = p.Id,
                Margin = new Padding(0),
                Visible = true
            };

            ctrl.SizeChanged += Ctrl_SizeChanged;

            this.participantsTableLayoutPanel.AddRow(new RowStyle(SizeType.AutoSize), ctrl);

            // With a subscriber present the fragment is announced now; otherwise it waits in
            // _notAttached until Attached.
            if (FragmentAdded != null)
            {
                FragmentAdded?.Raise(this, new FragmentEventArgs(ctrl));
            }
            else
            {
                _notAttached.Add(ctrl);
            }

            ToggleParticipantsSeparator();
        }

        private void Ctrl_SizeChanged(object sender, System.EventArgs e)
        {
        }

        private void RemoveParticipant(ContactViewModel p)
        {
            // Matches on Tag through p.Id.Equals; only the first match is removed, and an unknown
            // participant is ignored.
            var ctrl = this.participantsTableLayoutPanel.Controls.OfType<ContactPreviewControlFragment>().FirstOrDefault(f => p.Id.Equals(f.Tag));
            if (ctrl == null)
            {
                return;
            }

            // Listeners are told before the row is removed and the control disposed.
            FragmentRemoved?.Raise(this, new FragmentEventArgs(ctrl));

            var row = this.participantsTableLayoutPanel.GetRow(ctrl);
            if (row >= 0)
            {
                this.participantsTableLayoutPanel.RemoveRow(row);
            }

            _notAttached.Remove(ctrl);
            ctrl.Dispose();

            ToggleParticipantsSeparator();
        }

        private void ReloadParticipants()
        {
            ClearParticipants();
            if (this.CallViewModel != null)
            {
                // Layout is suspended so adding many rows does not lay out the table after each
                // one.
                this.participantsTableLayoutPanel.SuspendLayout();
                foreach (var p in CallViewModel.Participants.ToEnumerableWithNullCheck())
                {
                    AddParticipant(p);
                }

                this.participantsTableLayoutPanel.ResumeLayout(false);
            }
        }

        #endregion

        // A null propertyName means a full refresh, as done on view model assignment.
        private void UpdateAll(string propertyName = null)
        {
            var viewModel = CallViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Participants are listed only when branding enables it and the call is conferenced;
            // the single contact is the Caller for incoming calls and the Called party otherwise.
            bool showParticipants = Branding.General.ConferenceShowParticipants.Value && viewModel.CallState == CallState.Conferenced;
            var contact = viewModel.Direction == CallDirection.Incoming ? viewModel.Caller : viewModel.Called;

            // Switching between single contact and participant list happens on a full refresh or
            // on a CallState change to any state other than Connected; a change to Connected keeps
            // the current layout.
            if (propertyName == null || ((propertyName == nameof(MergedCallViewModel.CallState)) && viewModel.CallState != CallState.Connected))
            {
                if (showParticipants)
                {
                    this.contactPreviewControl.Visible = false;
                    this.participantsTableLayoutPanel.Visible = this.participantsPanel.Visible = true;
                }
                else
                {
                    this.contactPreviewControl.Contact = contact;
                    this.contactPreviewControl.Visible = true;
                    this.participantsTableLayoutPanel.Visible = this.participantsPanel.Visible = false;
                }
            }
            else if (!showParticipants && (propertyName == nameof(viewModel.Called) || propertyName == nameof(viewModel.Caller)))
            {
                this.contactPreviewControl.Contact = contact;
                this.contactPreviewControl.Visible = true;
                this.participantsTableLayoutPanel.Visible = this.participantsPanel.Visible = false;
            }

            if (viewModel.СallDetailsSectionVisible)
            {
                // The ACD group is preferred over the local party; number and name are joined with
                // a space, skipping null or empty parts, so a number alone shows just the number.
                var group = viewModel.AcdGroup ?? viewModel.Local;
                this.localContactLabel.Text = String.Join(" ", new [] {group?.Number, group?.Name}.WhereIsNotNullOrEmpty());
            }

            // Fill and border colors follow whether an AcdGroup is present, and are set even when
            // the strip is hidden below.
            this.indigoPanel.BackColor = viewModel.AcdGroup.IfNull(
                () => PreviewWindowNonAcdCallDetailsColor,
                _ => PreviewWindowAcdCallDetailsColor);

            this.borderLineLabel.BackColor = viewModel.AcdGroup.IfNull(
                () => PreviewWindowNonAcdCallDetailsBorderColor,
                _ => PreviewWindowAcdCallDetailsBorderColor);

            this.indigoPanel.Visible = viewModel.СallDetailsSectionVisible;
        }

        private void contactPreviewControl_Load(object sender, System.EventArgs e)
        {

        }

        private void tableLayoutPanel1_ControlAdded(object sender, ControlEventArgs e)
        {

        }

        private void contactPreviewControl_SizeChanged(object sender, System.EventArgs e)
        {

        }

        private void tableLayoutPanel1_SizeChanged(object sender, System.EventArgs e)
        {

        }

        // Alternating colors come from setting each row's control BackColor rather than painting
        // the cell; row 0 counts as even.
        private void participantsTableLayoutPanel_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            var rowIndex = e.Row;
            var rowColor = (rowIndex % 2) == 0
                ? PreviewWindowParticipantEvenBackColor
                : PreviewWindowParticipantOddBackColor;

            var ctrl = participantsTableLayoutPanel.GetControlFromPosition(0, rowIndex);
            if (ctrl != null)
            {
                ctrl.BackColor = rowColor;
            }
        }

        private void tableLayoutPanel1_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            // The actions row is looked up on every paint, so the fill follows the control if its
            // row changes.
            var actionsRowIndex = this.tableLayoutPanel1.GetRow(this.callActionsControl);
            if (e.Row == actionsRowIndex)
            {
                using (var br = new SolidBrush(CallActionsBackColor))
                {
                    e.Graphics.FillRectangle(br, e.CellBounds);
                }
            }
        }
    }
}
