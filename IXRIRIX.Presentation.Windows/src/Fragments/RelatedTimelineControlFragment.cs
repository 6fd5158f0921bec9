/*
 * Shows one kind of a contact's related CRM records as a grouped, virtualized timeline. Setting
 * Contact subscribes to the view model's RelatedData, rebuilds the grouped array and asks the tile
 * control to reorganize. Collection and item changes repeat that cycle. The tile control's
 * virtual-mode handlers read the group array to report group sizes, pick header or item control
 * types and fill each control by index. Header icon clicks toggle a group's expansion, and
 * progress reports decide when the empty-state label appears.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Windows;
using IXRIRIX.Common.Windows.Attributes;
using IXRIRIX.Common.Windows.Components;
using IXRIRIX.Common.Windows.Controls;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    [NonTranslatableControl]
    public class RelatedTimelineControlFragment : Controls.BaseControl, IContactFragment, ICrmAddinActionFragment
    {
        /// <summary>
        /// One static provider is shared by every instance and handed out through
        /// AddinActionImageProfileProvider.
        /// </summary>
        private static readonly PerAddinActionImageProfileProvider PerAddinActionImageProfileProvider = new (UcSizeF.Size24, UcColor.Transparent, 2f);
        private ContactViewModel _contactViewModel;
        /// <summary>
        /// Starts empty so the handlers work before any contact is set. It becomes null when
        /// Contact is set to null, which is why readers wrap it in ToEnumerableWithNullCheck.
        /// </summary>
        private GroupState<CrmRelatedDataRecordViewModel>[] _groupedViewModels = Array.Empty<GroupState<CrmRelatedDataRecordViewModel>>();
        private int _relatedDataProgress;

        private const string NoActivitiesText = "No Activities found";
        private const string NoRelatedDataText = "No Related Data";

        private IContainer components;
        private TileControl tileControl1;
        private Label emptyLabel;
        private NonTranslableControlsComponent nonTranslableControlsComponent1;

        [DefaultValue(RelatedDataKind.Activity)]
        public RelatedDataKind RelatedDataKind { get; set; } = RelatedDataKind.Activity;

        public RelatedTimelineControlFragment()
        {
            InitializeComponent();
            this.ApplyBranding();
            // Measures a throwaway item control parented to this fragment, after AdjustHeight,
            // once on first use. Every group then reuses that size instead of measuring each row.
            TimelineControlSize = new Lazy<Size>(() =>
            {
                using var row = new TimelineItemControl { Parent = this };
                row.AdjustHeight();
                return row.Size;
            });
        }

        private Lazy<Size> TimelineControlSize { get; }

        [Browsable(false)]
        public bool WithRelatedData => true;

        [Browsable(false)]
        public bool TrackConnectedCall { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ContactViewModel Contact
        {
            get =>  _contactViewModel;
            set
            {
                // Detaching from the previous view model stops its changes from regrouping this
                // fragment after the contact is replaced.
                if (_contactViewModel != null)
                {
                    _contactViewModel.RelatedData.CollectionChanged -= RelatedDataOnCollectionChanged;
                    _contactViewModel.RelatedData.ItemPropertyChanged -= RelatedDataOnItemPropertyChanged;
                }

                _contactViewModel = value;

                if (_contactViewModel != null)
                {
                    _contactViewModel.RelatedData.CollectionChanged += RelatedDataOnCollectionChanged;
                    _contactViewModel.RelatedData.ItemPropertyChanged += RelatedDataOnItemPropertyChanged;
                }

                // Grouping is rebuilt before the reorganize call because the virtual-mode handlers
                // read _groupedViewModels.
                UpdateGrouping();
                tileControl1.ReorganizeControls(false);
                ContactChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public event EventHandler ContactChanged;
        public event EventHandler<ChangeContactEventArgs> ChangeContact;
        public event EventHandler RefreshCrmInfo;
        public event EventHandler SaveRecordTypes;

        public event EventHandler RelatedDataProgressChanged;
        [Browsable(false)]
        public int RelatedDataProgress
        {
            get => _relatedDataProgress;
            set
            {
                // ProgressChanged fires only on a real change, so repeating the same value is
                // silent.
                if (value != _relatedDataProgress)
                {
                    _relatedDataProgress = value;
                    RelatedDataProgressChanged.Raise(this);
                }
            }
        }

        public override void Detached()
        {
            base.Detached();

            // The handlers are removed here, but _contactViewModel is kept.
            if (_contactViewModel != null)
            {
                _contactViewModel.RelatedData.CollectionChanged -= RelatedDataOnCollectionChanged;
                _contactViewModel.RelatedData.ItemPropertyChanged -= RelatedDataOnItemPropertyChanged;
            }
        }

        private void RelatedDataOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateGrouping();
            tileControl1.ReorganizeControls(false);
        }

        private void RelatedDataOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a group-name change can move records between groups. Other property changes
            // just relayout the existing groups.
            if (e.PropertyName == "TranslatedGroupName")
            {
                UpdateGrouping();
            }

            tileControl1.ReorganizeControls(false);
        }

        private void UpdateGrouping()
        {
            // Keeps records whose kind matches RelatedDataKind and groups them by translated name.
            // Each group is sorted newest first and dated by its newest record. Groups are then
            // ordered by that date, newest first; the earlier key sort breaks ties because LINQ
            // ordering is stable. Example: Calls newest at 10:00 and Emails newest at 12:00 puts
            // Emails first. Each group's state is built from the newest record's GroupName, the
            // translated key and the sorted records.
            _groupedViewModels = _contactViewModel?.RelatedData
                .Where(w => w.RelatedDataKind == RelatedDataKind)
                .GroupBy(g => g.TranslatedGroupName)
                .OrderByDescending(o => o.Key)
                .Select(s => new
                {
                    s.Key,
                    Values = s.OrderByDescending(o => o.DateTime),
                    Date = s.First().DateTime,
                })
                .OrderByDescending(o => o.Date)
                .Select(s => new GroupState<CrmRelatedDataRecordViewModel>(s.Values.First().GroupName, s.Key, s.Values))
                .ToArray();
        }

        public void TrackRelatedDataProgress(int state)
        {
            RelatedDataProgress = state;

            // Below 100 the load is still running, so the label stays hidden. For example, a state
            // of 40 hides it.
            if (state < 100)
            {
                emptyLabel.Visible = false;
                return;
            }

            emptyLabel.Text = RelatedDataKind == RelatedDataKind.Activity
                ? NoActivitiesText
                : NoRelatedDataText;

            // At 100 or above, the label shows only when there are no groups. For example, an
            // Activity fragment with no matching records shows "No Activities found".
            emptyLabel.Visible = !_groupedViewModels.ToEnumerableWithNullCheck().Any();
        }

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider  => PerAddinActionImageProfileProvider;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider  => null;

        public CrmRelatedDataRecordTypeViewModel[] RelatedRecordTypes { get; set; }
        #region tileControl
        private void tileControl1_VirtualModeUpdateControl(object sender, TileControl.VirtualModeControlEventArgs e)
        {
            // GroupTag is the GroupState object placed in Tag by VirtualModeInfo.
            var @group = (GroupState<CrmRelatedDataRecordViewModel>)e.GroupTag;

            if (e.IsGroupHeader)
            {
                var control = (PresenceGroupHeaderControl)e.Control;
                control.Text = group.Title;
                // The header's Tag lets its icon-click handler find the group to toggle.
                control.Tag = group;
                return;
            }

            var cn = (TimelineItemControl)e.Control;
            // The index counts only item rows within this group, so it maps directly to the sorted
            // records.
            var record = @group[e.Index];
            cn.ViewModel = record;
        }

        private void tileControl1_VirtualModeInfo(object sender, TileControl.VirtualModeInfoEventArgs e)
        {
            // A collapsed group reports zero controls, so only its 40-pixel header remains. Every
            // item row shares the lazily measured size.
            e.Groups = _groupedViewModels.ToEnumerableWithNullCheck().Select(s => new TileControl.GroupInfo
            {
                Tag = s,
                ControlCount = s.IsExpanded ? s.Count : 0,
                Size = TimelineControlSize.Value,
                GroupHeaderHeight = 40,
            }).ToArray();
        }

        private void tileControl1_VirtualModeCreateControl(object sender, TileControl.VirtualModeControlEventArgs e)
        {
            e.ControlType = e.IsGroupHeader ? typeof(PresenceGroupHeaderControl) : typeof(TimelineItemControl);
        }

        private void tileControl1_VirtualModeControlCreated(object sender, TileControl.VirtualModeControlEventArgs e)
        {
            if (e.Control is TimelineItemControl tcontrol)
            {
                // Date and time are shown only on activity timelines.
                tcontrol.ShowDateTime = RelatedDataKind == RelatedDataKind.Activity;

                // Action clicks from any row surface as this fragment's PerformCrmAction, with the
                // row's arguments passed through.
                tcontrol.ActionClicked += (o, args) => PerformCrmAction.Raise(this, args);
                return;
            }

            if (e.Control is PresenceGroupHeaderControl header)
            {
                header.IconClicked += (s, args) =>
                {
                    var control = (PresenceGroupHeaderControl) s;
                    // A header that has not yet been updated has no group attached, so the click
                    // is ignored.
                    if (control.Tag == null)
                    {
                        return;
                    }

                    var group = (GroupState<CrmRelatedDataRecordViewModel>) control.Tag;
                    group.IsExpanded = !group.IsExpanded;
                    // The header's open state mirrors the group. Reorganizing re-queries the group
                    // counts, so collapsed rows disappear.
                    control.IsOpen = group.IsExpanded;
                    tileControl1.ReorganizeControls(false);
                };
            }
        }
        #endregion
        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;
        /// <summary>
        /// Only raises ChangeContact; the Contact property is left for the handler to set.
        /// </summary>
        public void LoadContact(object payload, ICallSourceModel call = null) =>
            ChangeContact.Raise(this, new ChangeContactEventArgs(payload, call));
        public void RaiseSaveRecordTypes() => SaveRecordTypes.Raise(this);
        public void RaiseRefreshCrmInfo() => RefreshCrmInfo.Raise(this);

        protected override void Dispose(bool disposing)
        {
            // The components container owns nonTranslableControlsComponent1.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            tileControl1 = new TileControl();
            emptyLabel = new Label();
            nonTranslableControlsComponent1 = new NonTranslableControlsComponent(components);
            SuspendLayout();

            tileControl1.ColumnCount = 1;
            tileControl1.ControlPadding = new Padding(0);
            tileControl1.Dock = DockStyle.Fill;
            tileControl1.FullWidth = true;
            tileControl1.GroupDistance = 1;
            tileControl1.GroupHeaderVisible = true;
            tileControl1.Location = new Point(0, 0);
            tileControl1.Margin = new Padding(0);
            tileControl1.Name = "tileControl1";
            tileControl1.OverflowControls = false;
            tileControl1.Size = new Size(150, 150);
            tileControl1.TabIndex = 0;
            tileControl1.VirtualModeInfo += tileControl1_VirtualModeInfo;
            tileControl1.VirtualModeCreateControl += tileControl1_VirtualModeCreateControl;
            tileControl1.VirtualModeUpdateControl += tileControl1_VirtualModeUpdateControl;
            tileControl1.VirtualModeControlCreated += tileControl1_VirtualModeControlCreated;

            emptyLabel.BackColor = Color.White;
            emptyLabel.Dock = DockStyle.Fill;
            emptyLabel.ForeColor = Color.Gray;
            emptyLabel.Location = new Point(0, 0);
            emptyLabel.Name = "emptyLabel";
            emptyLabel.Size = new Size(150, 150);
            emptyLabel.TabIndex = 2;
            emptyLabel.Text = "No related data";
            emptyLabel.TextAlign = ContentAlignment.MiddleCenter;
            nonTranslableControlsComponent1.SetTranslatable(emptyLabel, TranslatableState.NotTranslatable);
            emptyLabel.Visible = false;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(emptyLabel);
            Controls.Add(tileControl1);
            Margin = new Padding(0);
            Name = "RelatedTimelineControlFragment";
            ResumeLayout(false);
        }
    }
}
