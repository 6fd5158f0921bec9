using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Helpers;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments
{
    // The call history list (or the recent calls of the tray menu) drawn into the parent's page.
    public class CallHistoryFragment : BaseNewFragment, ICallHistoryFragment, ICommonActionsFragment, ICrmAddinActionFragment, IThumbnailImageProfileProvider
    {
        private ObservableCollectionEx<CallHistoryViewModel> _callHistory;
        private uint[] _visibleItems = Array.Empty<uint>();

        public CallHistoryFragment(BaseView parent, bool isRecent) : base(parent)
        {
            IsRecent = isRecent;
        }

        public bool IsRecent { get; }

        public event EventHandler CancelTrayMenu;

        public event EventHandler VisibleItemsChanged;

        public event EventHandler<AsyncEventArgs> RefreshCallHistory;

        public event EventHandler<FragmentActionEventArgs> Action;

        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

        public IEnumerable<uint> VisibleItems => _visibleItems;

        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => this;

        public ThumbnailImageProfile ThumbnailImageProfile => AddressBookHelper.ThumbnailImageProfile;

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => AddressBookHelper.ActionImageProfileProvider;

        public ObservableCollectionEx<CallHistoryViewModel> CallHistory
        {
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

                Reload();
            }
        }

        [BrandableMethod]
        protected void OnBranding(
            [Brandable("TelephonyActionMakeCallImage")] RawImage callImage,
            [Brandable("TelephonyActionMakeCallHoverImage")] RawImage callHoverImage)
        {
            Parent.SendFromCSharp("call_history_load_icons", new
            {
                call = callImage.ToDataUri(),
                callHover = callHoverImage.ToDataUri()
            });
        }

        private void Reload()
        {
            Parent.SendFromCSharp("call_history_load_items", new
            {
                recent = IsRecent,
                items = _callHistory.ToEnumerableWithNullCheck().Select(CreateItem).ToArray()
            });
        }

        private static object CreateItem(CallHistoryViewModel vm)
        {
            return new
            {
                id = vm.QuickId.ToString(),
                name = vm.DisplayName,
                tel = vm.Number,
                initials = vm.Initials,
                avatar = vm.Thumbnail?.ToDataUri(),
                statusIcon = vm.CallStatusImage?.ToDataUri(),
                time = vm.TranslatedDateTimeFormatted,
                groupName = vm.TranslatedGroupName,
                groupSortOrder = vm.GroupNameForSorting,
                actions = vm.VisibleOrderedActions.Select(a => new
                {
                    id = a.QuickId.ToString(),
                    icon = a.Icon?.ToDataUri(),
                    iconHover = a.HoverIcon?.ToDataUri(),
                    text = a.TranslatedDisplayText
                }).ToArray()
            };
        }

        private void CallHistoryOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reload();
        }

        private void CallHistoryOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Parent.SendFromCSharp("call_history_update_item", CreateItem((CallHistoryViewModel) sender));
        }

        private CallHistoryViewModel FindItem(string id)
        {
            return _callHistory.ToEnumerableWithNullCheck().FirstOrDefault(f => f.QuickId.ToString() == id);
        }

        [Callback("call_history_visible_items")]
        private void OnVisibleItems(EventData e)
        {
            _visibleItems = e.Payload?.ToObject<uint[]>() ?? Array.Empty<uint>();
            VisibleItemsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("call_history_refresh")]
        private void OnRefresh()
        {
            // The page keeps its refresh indicator until the presenter reports completion.
            RefreshCallHistory?.Invoke(this, new AsyncEventArgs
            {
                Completed = ex => Parent.SendFromCSharp("call_history_refreshed", ex?.Message)
            });
        }

        [Callback("call_history_call")]
        private void OnCall(EventData e)
        {
            var vm = FindItem(e.Payload.ToString());
            if (vm?.Number.IsNullOrEmpty() != false)
            {
                return;
            }

            Action?.Invoke(this, FragmentActionEventArgs.MakeCall(vm.Number, null, MessageBoxUtils.MakeCallExceptionHandler));
            CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("call_history_crm_action")]
        private void OnCrmAction(EventData e)
        {
            var action = FindItem(e.Payload.Value<string>("id"))?.VisibleOrderedActions
                .FirstOrDefault(f => f.QuickId.ToString() == e.Payload.Value<string>("actionId"));
            if (action == null)
            {
                return;
            }

            PerformCrmAction?.Invoke(this, new CrmAddinActionViewModelEventArgs(action));
            CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("call_history_copy")]
        private void OnCopy(EventData e)
        {
            FindItem(e.Payload.ToString())?.CopyToClipboard();
        }

        [Callback("call_history_cancel")]
        private void OnCancel()
        {
            CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
