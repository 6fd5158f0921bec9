/*
 * Shows call history as collapsible groups of tiles in a virtual-mode TileControl, and swaps to a
 * "No calls to display" label when the history is empty. Changes to CallHistory rebuild
 * _groupedViewModels and ask the tile control to reorganize. The tile control then pulls group
 * sizes, control types and per-item data back through its VirtualMode events. The first connected
 * call in Calls decides which buttons each entry shows. Entry buttons raise Action or
 * PerformCrmAction for the entry's contact, and clicking a header icon expands or collapses its
 * group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Windows.Controls;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Windows.Utils;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;
using IXRIRIX.Presentation.Windows.Views;

namespace IXRIRIX.Presentation.Windows.Fragments
{
    [BrandableProperty("Font", "GeneralFont")]
    public class CallHistoryControlFragment : BaseControl, ICallHistoryFragment, IFragment, IThumbnailImageProfileProvider, ICommonActionsFragment, ICrmAddinActionFragment, ICallAwareFragment
    {
        private IContainer components;
        private TileControl tileControl1;
        private Label label1;

        public CallHistoryControlFragment()
        {
            // InitializeComponent creates tileControl1 and label1, and the Calls and CallHistory
            // setters call into them, so it must run before either property is assigned.
            InitializeComponent();

            this.ApplyBranding();
        }

        protected override void InnerDispose() { }

        public override void Pinned()
        {
            // Asks for an immediate reorganize, unlike every other reorganize call in this class,
            // which passes false.
            tileControl1.ReorganizeControls(immediate: true);
        }

        /// <summary>
        /// The first call in Calls whose state is Connected, or null; UpdateControl reads it to
        /// choose which buttons entries show.
        /// </summary>
        private MergedCallViewModel _connectedCall;
        private ObservableCollectionEx<MergedCallViewModel> _calls;

        public ObservableCollectionEx<MergedCallViewModel> Calls
        {
            get { return _calls; }
            set
            {
                // Detach from the old collection first, so its later changes no longer trigger
                // updates on this fragment.
                if (_calls != null)
                {
                    _calls.CollectionChanged -= CallsOnCollectionChanged;
                    _calls.ItemPropertyChanged -= CallsOnItemPropertyChanged;
                }

                _calls = value;

                if (_calls != null)
                {
                    _calls.CollectionChanged += CallsOnCollectionChanged;
                    _calls.ItemPropertyChanged += CallsOnItemPropertyChanged;
                }

                UpdateConnectedCall();
            }
        }

        private void UpdateConnectedCall()
        {
            // With several connected calls the earliest in the collection wins; a null Calls
            // yields null.
            var newConnectedCall = Calls?.ToEnumerableWithNullCheck().FirstOrDefault(f => f.CallState == CallState.Connected);

            // Compares by Id, so swapping in another object with the same Id changes nothing.
            // Example: connected call 5 ends, the new Id is null, which differs from 5, so tiles
            // are redrawn with MakeCall shown again.
            if (newConnectedCall?.Id != _connectedCall?.Id)
            {
                _connectedCall = newConnectedCall;
                tileControl1.ReorganizeControls(immediate: false);
            }
        }

        private void CallsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to these three properties re-evaluate the connected call; other
            // property changes are ignored.
            if (e.PropertyName == nameof(MergedCallViewModel.CanTransferBlind) ||
                e.PropertyName == nameof(MergedCallViewModel.CanTransferConsult) ||
                e.PropertyName == nameof(MergedCallViewModel.CallState))
            {
                ScheduleUpdate();
            }
        }

        private void ScheduleUpdate()
        {
            // Runs synchronously on the thread that raised the change.
            UpdateConnectedCall();
        }

        private void CallsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ScheduleUpdate();
        }

        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => this;

        private ThumbnailImageProfile _thumbnailImageProfile;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ThumbnailImageProfile ThumbnailImageProfile => _thumbnailImageProfile ?? (_thumbnailImageProfile = new ThumbnailImageProfile()
        {
            ImageSize = new UcSizeF(48, 48)
        });

        public event EventHandler<FragmentActionEventArgs> Action;
        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

        [DefaultValue(false)]
        public bool IsRecent { get; set; }

        private readonly PerAddinActionImageProfileProvider _actionImageProfileProvider = new PerAddinActionImageProfileProvider(
            UcSizeF.Size24,
            UcColor.Transparent,
            2f);

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => _actionImageProfileProvider;

        public IAddinImageProfileProvider AddinImageProfileProvider => null;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;

        /// <summary>
        /// Maps each (group index, item index) pair reported by the tile control to the entry's
        /// QuickId; the indexes are valid only against the current _groupedViewModels.
        /// </summary>
        public IEnumerable<uint> VisibleItems => tileControl1.VisibleItems.Select(s => _groupedViewModels[s.Item1][s.Item2].QuickId);

        public event EventHandler VisibleItemsChanged;

        public event EventHandler<AsyncEventArgs> RefreshCallHistory;

        public bool DisplayGroups
        {
            get => tileControl1.GroupHeaderVisible;
            set => tileControl1.GroupHeaderVisible = value;
        }

        /// <summary>
        /// Starts empty, so VirtualModeInfo reports zero groups before any history is assigned.
        /// </summary>
        private GroupState<CallHistoryViewModel>[] _groupedViewModels = new GroupState<CallHistoryViewModel>[0];

        private readonly string _updateGroupingAction = Guid.NewGuid().ToString();

        /// <summary>
        /// Changes to this initial collection are not observed; handlers attach only through the
        /// CallHistory setter.
        /// </summary>
        private ObservableCollectionEx<CallHistoryViewModel> _callHistory = new ObservableCollectionEx<CallHistoryViewModel>();

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollectionEx<CallHistoryViewModel> CallHistory
        {
            get => _callHistory;
            set
            {
                if (_callHistory != null)
                {
                    _callHistory.CollectionChanged -= CallHistoryOnCollectionChanged;
                    _callHistory.ItemPropertyChanged -= CallHistoryOnItemPropertyChanged;
                }

                _callHistory = value;

                if (_callHistory != null)
                {
                    _callHistory.CollectionChanged += CallHistoryOnCollectionChanged;
                    _callHistory.ItemPropertyChanged += CallHistoryOnItemPropertyChanged;
                }

                // Assigning a new history rebuilds the groups and swaps the empty label as a
                // collection change does.
                CallHistoryOnCollectionChanged(this, null);
            }
        }

        private void CallHistoryOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the translated group name affects grouping or headers, so only it
            // triggers a regroup.
            if (e.PropertyName == nameof(CallHistoryViewModel.TranslatedGroupName))
            {
                UpdateGrouping();
                tileControl1.ReorganizeControls(immediate: false);
            }
        }

        private void CallHistoryOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Both controls fill the fragment, so exactly one of them is made visible.
            if (CallHistory.ToEnumerableWithNullCheck().Any())
            {
                tileControl1.Visible = true;
                label1.Visible = false;
            }
            else
            {
                tileControl1.Visible = false;
                label1.Visible = true;
            }

            UpdateGrouping();
            tileControl1.ReorganizeControls(immediate: false);
        }

        private void UpdateGrouping()
        {
            // Groups by GroupNameForSorting, orders groups ascending by that key, and orders
            // entries newest first. The title comes from the first entry in source order. Example:
            // keys "1" and "0" give group "0" first. Each call builds new GroupState objects, and
            // expansion state on the old ones is not copied.
            _groupedViewModels = _callHistory.ToEnumerableWithNullCheck().GroupBy(g => g.GroupNameForSorting).Select(s => new { Key = s.Key, Title = s.First().TranslatedGroupName, Values = s.OrderByDescending(o => o.DateTime), SortDate = s.First().DateTime }).OrderBy(o => o.Key).Select(s => new GroupState<CallHistoryViewModel>(s.Values.First().GroupName, s.Title, s.Values)).ToArray();
        }

        private void tileControl1_VirtualModeCreateControl(object sender, TileControl.VirtualModeControlEventArgs e)
        {
            // These types are what the casts in the update and created handlers expect.
            e.ControlType = e.IsGroupHeader
                ? typeof(PresenceGroupHeaderControl)
                : typeof(CallHistoryItemControl);
        }

        private void tileControl1_VirtualModeInfo(object sender, TileControl.VirtualModeInfoEventArgs e)
        {
            // A collapsed group reports zero controls, so only its header shows. The Tag set here
            // comes back as e.GroupTag in the update handler.
            e.Groups = _groupedViewModels
                .Select(s => new TileControl.GroupInfo() { Tag = s, ControlCount = s.IsExpanded ? s.Count : 0, Size = new Size(391, 40), GroupHeaderHeight = 40 })
                .ToArray();
        }

        private void UpdateControl(CallHistoryItemControl c, CallHistoryViewModel vm)
        {
            // A null contact counts as unknown via "?? true", so MakeCall is shown only for a
            // known contact while no call is connected.
            c.ShowMakeCall = _connectedCall == null && !(vm.Contact?.IsUnknown ?? true);
            // Consult, transfer and conference follow the capabilities of the connected call and
            // need a contact on the entry. With no connected call all three are hidden.
            c.ShowConsult = vm.Contact != null && _connectedCall?.CanTransferConsult == true;
            c.ShowTransfer = vm.Contact != null && _connectedCall?.CanTransferBlind == true;
            c.ShowConferenceStart = vm.Contact != null && _connectedCall?.CanConferenceStart == true;

            // The click handlers read Tag when clicked, so they act on whichever entry was
            // assigned here last.
            c.ViewModel = vm;
            c.Tag = vm;
        }

        private void tileControl1_VirtualModeUpdateControl(object sender, TileControl.VirtualModeControlEventArgs e)
        {
            // GroupTag is the GroupState passed as Tag in tileControl1_VirtualModeInfo.
            var g = (GroupState<CallHistoryViewModel>) e.GroupTag;

            if (e.IsGroupHeader)
            {
                var c = (PresenceGroupHeaderControl) e.Control;
                c.Text = g.Title;
                c.Tag = g;
            }
            else
            {
                var c = (CallHistoryItemControl) e.Control;
                // e.Index indexes the group's newest-first entries.
                var vm = g[e.Index];
                UpdateControl(c, vm);
            }
        }

        private void tileControl1_VirtualModeControlCreated(object sender, TileControl.VirtualModeControlEventArgs e)
        {
            // Handlers are attached once, when the control is created. They resolve the entry from
            // Tag at click time, and do nothing if Tag is not a CallHistoryViewModel.
            if (e.Control is CallHistoryItemControl c)
            {
                c.Consult += (s, args) => ((Control) s).Tag.Cast<CallHistoryViewModel>()?.IfNotNull(vm =>
                {
                    ContactModel contact = vm.Contact.ContactModel;
                    // Consult is a transfer with true as its second argument; the plain Transfer
                    // handler passes false.
                    Action.Raise(this, FragmentActionEventArgs.Transfer(contact.DialString, true));
                });

                c.Contact += (s, args) => ((Control) s).Tag.Cast<CallHistoryViewModel>()?.IfNotNull(vm =>
                {
                    ContactModel contact = vm.Contact.ContactModel;
                    // Opens the contact form keyed by the contact's Id, passing the model itself
                    // under "#ContactModel".
                    Action.Raise(this, FragmentActionEventArgs.Navigate<ContactFormView>(StateObject.New(contact.Id).Add("#ContactModel", contact)));
                });

                c.Transfer += (s, args) => ((Control) s).Tag.Cast<CallHistoryViewModel>()?.IfNotNull(vm =>
                {
                    ContactModel contact = vm.Contact.ContactModel;
                    Action.Raise(this, FragmentActionEventArgs.Transfer(contact.DialString, false));
                });

                c.ConferenceStart += (s, args) => ((Control) s).Tag.Cast<CallHistoryViewModel>()?.IfNotNull(vm =>
                {
                    ContactModel contact = vm.Contact.ContactModel;
                    Action.Raise(this, FragmentActionEventArgs.ConferenceStart(contact.DialString));
                });

                c.Call += (s, args) => ((Control) s).Tag.Cast<CallHistoryViewModel>()?.IfNotNull(vm =>
                {
                    ContactModel contact = vm.Contact.ContactModel;
                    // Failures of the call attempt go to MessageBoxUtils.MakeCallExceptionHandler.
                    Action.Raise(this, FragmentActionEventArgs.MakeCall(contact.DialString, null, MessageBoxUtils.MakeCallExceptionHandler));
                });

                // CRM action arguments are forwarded unchanged, with this fragment as sender.
                c.ActionClicked += (o, args) => PerformCrmAction.Raise(this, args);
            }
            else if (e.Control is PresenceGroupHeaderControl c2)
            {
                c2.IconClicked += (s, args) =>
                {
                    var ph = ((PresenceGroupHeaderControl) s);

                    // A header that has not yet been bound to a group ignores clicks.
                    if (ph.Tag == null)
                        return;

                    var g = (GroupState<CallHistoryViewModel>) ph.Tag;
                    // Toggle the group and mirror the new state in the header's icon. The
                    // reorganize below makes VirtualModeInfo report the new control count.
                    g.IsExpanded = !g.IsExpanded;
                    ph.IsOpen = g.IsExpanded;

                    tileControl1.ReorganizeControls(immediate: false);
                };
            }
        }

        private void tileControl1_VisibleItemsChanged(object sender, System.EventArgs e)
        {
            // Re-raised with this fragment as sender.
            VisibleItemsChanged?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both children fill the fragment. Only tileControl1 subscribes to the virtual-mode events
        /// that feed it data and controls.
        /// </summary>
        private void InitializeComponent()
        {
            tileControl1 = new TileControl();
            label1 = new Label();
            SuspendLayout();

            tileControl1.BackColor = SystemColors.Control;
            tileControl1.ColumnCount = 1;
            tileControl1.ControlPadding = new Padding(0);
            tileControl1.Dock = DockStyle.Fill;
            tileControl1.FullWidth = true;
            tileControl1.GroupDistance = 0;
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
            tileControl1.VisibleItemsChanged += tileControl1_VisibleItemsChanged;

            label1.BackColor = Color.White;
            label1.Dock = DockStyle.Fill;
            label1.Location = new Point(0, 0);
            label1.Name = "label1";
            label1.Size = new Size(150, 150);
            label1.TabIndex = 1;
            label1.Text = "No calls to display";
            label1.TextAlign = ContentAlignment.MiddleCenter;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tileControl1);
            Controls.Add(label1);
            Name = "CallHistoryControlFragment";
            ResumeLayout(false);
        }
    }
}
