/*
 * Drives a web-based notification window that shows call, compose and missed-call notifications as
 * fragments, each keyed by the notification's QuickId. Changes to the assigned Notifications
 * collection create or remove fragments. Once the page has loaded, the window receives its OS
 * name, icons, colours and config. Page callbacks ("action", "crm_action", "close_notification")
 * are routed to the fragment with the matching id. An AutoNotificationHider expires registered
 * notifications through the same close path. The window closes itself as soon as the fragment map
 * becomes empty, and the last window centre is kept in preferences so it can be restored later.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Text;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Fragments.Notifications;
using IXRIRIX.Presentation.X.Misc;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common.API.Presentation;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Collections;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default;
using IXRIRIX.Common.Graphics.Platform;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using Platform = IXRIRIX.Common.Platform.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Text.Formatters;
using IXRIRIX.Presentation.Audio;
using IXRIRIX.Presentation.API;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Utils;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Presentation.X.Views
{
    public partial class BaseNotificationView : BaseTranslatableView, INotificationFragment, IFragment, IHookStateThumbnailImageProfileProvider, IConfigurationFragment
    {
        /// <summary>
        /// The hider and fragment map are created before the HTML is loaded, so both exist by the
        /// time any page callback arrives; the hider's Owner is only assigned later, in OnLoaded.
        /// </summary>
        public BaseNotificationView(INativeWebWindow native)
            : base(native)
        {
            _autoHider = new AutoNotificationHider();
            _fragments = new Dictionary<uint, BaseNotificationFragment>();
            // Add-in action images are rendered at 64x64 scaled to the display, on a transparent
            // background, with a scaled width of 6 passed as the last argument.
            _actionImageProfileProvider = new PerAddinActionImageProfileProvider(
                new Size(64, 64).ScalingAware().ToUcSize(),
                UcColor.Transparent, MyWebWindow.Extensions.GraphicsExtensions.ScalingAwareWidth(6));

            // The "s" sortable date-time format gives a second-resolution timestamp that tags
            // every trace line from this view, so log lines from different windows can be told
            // apart.
            _tempViewId = DateTime.Now.ToString("s");
            // The compose-call lifetime comes from branding, while the connected-call lifetime is
            // set later from configuration in LoadConfigItem.
            _autoHider.ComposeCallTtlSeconds = IXRIRIX.Common.Branding.Branding.Preview.ComposeCallTtlSeconds.Value;
            _autoHider.HideNotification += AutoHider_HideNotification;
            LoadHtmlFromResource("CallPreview.CallPreview.html");
        }

        /// <summary>
        /// Raised with the notification id when the user or the auto hider dismisses a
        /// notification, before its fragment is removed here.
        /// </summary>
        public event EventHandler<NotificationViewModelEventArgs> DismissNotification;

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => this;

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => _actionImageProfileProvider;

        private void LoadColors()
        {
            // Each colour is sent to the page as a hex string under the key the page script reads,
            // in one "load_colors" message.
            this.SendFromCSharp("load_colors", new
            {
                endpointBackColor = PreviewWindowEndpointBackColor.ToHex(),
                endpointForeColor = PreviewWindowEndpointForeColor.ToHex(),
                durationBackColor = PreviewWindowDurationBackColor.ToHex(),
                durationForeColor = PreviewWindowDurationForeColor.ToHex(),
                contactBackColor = PreviewWindowContactBackColor.ToHex(),                
                notesForeColor = PreviewWindowNotesForeColor.ToHex(),
                notesBackColor = PreviewWindowNotesBackColor.ToHex(),
                redColor = PreviewWindowDeactivatedColor.ToHex(),
                greenColor = PreviewWindowActivatedColor.ToHex(),
            });
        }

        private void LoadIcons()
        {
            // Every telephony action gets a normal and a hover image, each embedded as a data URI,
            // so the page needs no separate image requests.
            this.SendFromCSharp("load_icons", new
            {
                sourceConferenceIcon = TelephonyActionConferenceImage.ToDataUri(),
                hoverConferenceIcon = TelephonyActionConferenceHoverImage.ToDataUri(),
                sourceDeflectIcon = TelephonyActionDeflectImageImage.ToDataUri(),
                hoverDeflectIcon = TelephonyActionDeflectHoverImage.ToDataUri(),
                sourceEndIcon = TelephonyActionHangupImage.ToDataUri(),
                hoverEndIcon = TelephonyActionHangupHoverImage.ToDataUri(),
                sourceAnswerIcon = TelephonyActionAnswerImage.ToDataUri(),
                hoverAnswerIcon = TelephonyActionAnswerHoverImage.ToDataUri(),
                sourceDigitsIcon = TelephonyActionSendDigitsImage.ToDataUri(),
                hoverDigitsIcon = TelephonyActionSendDigitsHoverImage.ToDataUri(),
                sourcePauseIcon = TelephonyActionHoldImage.ToDataUri(),
                hoverPauseIcon = TelephonyActionHoldHoverImage.ToDataUri(),
                sourceResumeIcon = TelephonyActionUnholdImage.ToDataUri(),
                hoverResumeIcon = TelephonyActionUnholdHoverImage.ToDataUri(),
                sourceTransferIcon = TelephonyActionTransferImage.ToDataUri(),
                hoverTransferIcon = TelephonyActionTransferHoverImage.ToDataUri(),
                sourceConsultIcon = TelephonyActionConsultImage.ToDataUri(),
                hoverConsultIcon = TelephonyActionConsultHoverImage.ToDataUri(),
                sourceTransferConfirmIcon = TelephonyActionTransferCompleteImage.ToDataUri(),
                hoverTransferConfirmIcon = TelephonyActionTransferCompleteHoverImage.ToDataUri(),
                sourceTransferCancelIcon = TelephonyActionTransferCancelImage.ToDataUri(),
                hoverTransferCancelIcon = TelephonyActionTransferCancelHoverImage.ToDataUri(),
                sourceMakeCallIcon = TelephonyActionMakeCallImage.ToDataUri(),
                hoverMakeCallIcon = TelephonyActionMakeCallHoverImage.ToDataUri(),
                sourceMuteIcon = TelephonyActionMuteImage.ToDataUri(),
                hoverMuteIcon = TelephonyActionMuteHoverImage.ToDataUri(),
                sourceUnmuteIcon = TelephonyActionUnmuteImage.ToDataUri(),
                hoverUnmuteIcon = TelephonyActionUnmuteHoverImage.ToDataUri(),
                sourceTickIcon = PreviewWindowGreenTickImage.ToDataUri(),
                hoverTickIcon = PreviewWindowGreenTickHoverImage.ToDataUri(),
                sourceCrossIcon = PreviewWindowRedCrossImage.ToDataUri(),
                hoverCrossIcon = PreviewWindowRedCrossHoverImage.ToDataUri(),
                sourceCloseIcon = PreviewWindowCloseImage.ToDataUri(),
                hoverCloseIcon = PreviewWindowCloseHoverImage.ToDataUri()
            });
        }

        public void Activate(bool activate = true)
        {
            // Reuses the "load_config" message but sends only the activate flag, leaving
            // sendEndpoint as last set by LoadConfig.
            this.SendFromCSharp("load_config", new { activate = activate });
        }

        private void LoadConfig()
        {
            this.SendFromCSharp("load_config", new { sendEndpoint = PreviewWindowShowEndpointBoolean, activate = true });
        }

        private void SetOs()
        {
            this.SendFromCSharp("set_os", Platform.Current.Kind == RuntimePlatformKind.Mac ? "mac" : "windows");
        }

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            // The base handler runs first, then the page is configured in this order: OS, icons,
            // colours, config, draggable region, locale.
            base.OnLoaded(e);
            SetOs();
            LoadIcons();
            LoadColors();
            LoadConfig();
            SetDraggable(".draggable", true);
            Translate();
            _autoHider.Owner = NativeWebWindow;
        }

        public ObservableCollectionEx<NotificationViewModel> Notifications
        {
            set
            {
                // Unhooks the previous collection so it stops creating fragments in this view.
                if (_notifications != null)
                {
                    _notifications.CollectionChanged -= NotificationsOnCollectionChanged;
                }

                _notifications = value;

                if (_notifications != null)
                {
                    _notifications.CollectionChanged += NotificationsOnCollectionChanged;
                }
            }
        }

        private void CloseIfNeeded()
        {
            // The window stays open while at least one fragment remains; for example, with two
            // fragments, closing one leaves close false.
            var close = !_fragments.Any();
            Logger.Trace($"[UI][id:{_tempViewId}] Will notification form be closed? Answer: {close}");

            if (!close)
            {
                return;
            }

            Close();
        }

        protected override void OnLocationChanged()
        {
            base.OnLocationChanged();
            // Every move stores the window centre as a UcPointF string, which
            // ApplyQuadrantLocation reads back.
            var center = NativeWebWindow.GetCenter().ToUcPointF().ToString();
            Preferences.Default.SetString(CenterProperty, center);
        }

        protected void ApplyQuadrantLocation()
        {
            var point = Preferences.Default.GetString(CenterProperty);
            var center = Point.Empty;
            UcPointF cPoint;

            // A missing or unparsable preference falls back to the window's current centre
            // instead.
            if (!point.IsNullOrEmpty() && UcPointF.TryParse(point, out cPoint))
            {
                // The stored centre is in floating point and is rounded to whole pixels, e.g.
                // 100.6,200.4 becomes 101,200.
                center = Point.Round(cPoint.ToPointF()); // quadrant location         
            }
            else
            {
                center = NativeWebWindow.GetCenter(); // default to screen's center
            }

            NativeWebWindow.ApplyQuadrantLocation(center, PreviewWindowQuadrantIndentPoint.ToPoint().ScalingAware());
        }

        protected override void OnGone()
        {
            // The hider is disposed and the collection is unhooked first, so no further add,
            // remove or expiry reaches a view that is going away.
            _autoHider.Dispose();
            _notifications.CollectionChanged -= NotificationsOnCollectionChanged;

            // Subscribers are told about every remaining fragment before the map is cleared.
            foreach (var fragment in _fragments)
            {
                RaiseFragmentRemoved(fragment.Value);
            }
            
            _fragments.Clear();
            
            base.OnGone();
        }

        protected virtual void OnNotificationRemoved(NotificationViewModel vm)
        {
            // Unregistering first keeps the hider from firing an expiry for a notification that no
            // longer exists.
            _autoHider.UnregisterNotification(vm);

            // If CloseNotification already removed this fragment, the lookup fails and only the
            // log and close check run.
            if (_fragments.TryRemove(vm.QuickId, out var fragment))
            {
                fragment.HideNotification();
                RaiseFragmentRemoved(fragment);                
            }

            Logger.Trace($"[UI][id:{_tempViewId}] Notification removed (fragments: {_fragments.Count})! QuickId: {vm.QuickId}, Payload: {vm.Payload?.GetType()}");
            CloseIfNeeded();
        }

        [Callback("action")]
        protected void OnAction(EventData e)
        {
            // The page sends the notification id as "notificationId"; a fragment returning true
            // from HandleCallAction means the action ends the notification, so it is closed and
            // dismissed.
            var callId = e.Payload.Value<uint>("notificationId");
            var actionId = e.Payload.Value<string>("actionId");
            var value = e.Payload.Value<string>("value");

            if (_fragments.TryGetValue(callId, out var view) && view.HandleCallAction(actionId, value))
            {
                CloseNotification(callId, true);
            }
        }

        [Callback("crm_action")]
        protected void OnCrmAction(EventData e)
        {
            var notificationId = e.Payload.Value<uint>("notificationId");
            var actionId = e.Payload.Value<uint>("actionId");

            // Unknown ids are ignored, e.g. when the fragment was already closed.
            if (_fragments.TryGetValue(notificationId, out var fragment))
            {
                fragment.HandleCrmAction(actionId);
            }
        }

        [Callback("close_notification")]
        protected void OnNotificationClosed(EventData e)
        {
            var id = e.Payload.Value<uint>("id");
            CloseNotification(id, true);
        }
        
        private void CloseNotification(uint id, bool dismiss)
        {
            // DismissNotification is raised before the fragment lookup, even for an id with no
            // fragment. If a handler removes the view model from Notifications,
            // OnNotificationRemoved may already have taken the fragment out, and the lookup below
            // then returns early.
            if (dismiss)
            {
                DismissNotification?.Raise(this, new NotificationViewModelEventArgs(id));
            }

            if (!_fragments.TryRemove(id, out var fragment))
            {
                return;
            }

            fragment.HideNotification();
                
            RaiseFragmentRemoved(fragment);
                
            CloseIfNeeded();
        }

        protected override void OnStateChanged()
        {
            base.OnStateChanged();

            if (State == null)
            {
                return;
            }

            // A missing "Activate" item counts as false, so only an explicit true state shows
            // every fragment.
            var activate = (bool) State.Items.GetValueOrDefault("Activate", (object) false);
            if (activate)
            {
                ActivateNotifications();
            }
        }

        protected virtual void ActivateNotifications()
        {
            _fragments.Values.ForEach(f => f.ShowNotification());
        }

        protected virtual void OnNotificationAdded(NotificationViewModel vm)
        {
            Logger.Trace($"[UI][id:{_tempViewId}] Notification added (fragments: {_fragments.Count})! QuickId: {vm.QuickId}, Payload: {vm.Payload?.GetType()}");
            _autoHider.RegisterNotification(vm);

            // View model types other than these three are registered with the hider but get no
            // fragment. A repeated QuickId replaces the earlier fragment in the map.
            switch (vm)
            {
                case MergedCallNotificationViewModel callVm:
                    // Call fragments copy the endpoint-visibility setting and have branding
                    // applied before being stored and announced.
                    var callFragment = new CallPreviewNotificationFragment(this, callVm)
                    {
                        ShowEndpoint = PreviewWindowShowEndpointBoolean
                    };
                    callFragment.ApplyBranding();
                    _fragments[callVm.QuickId] = callFragment;
                    RaiseFragmentAdded(callFragment, null);
                    break;                    
                case ComposeCallNotificationViewModel composeVm:
                    var composeFragment = new ComposeNotificationFragment(this, composeVm);
                    _fragments[composeVm.QuickId] = composeFragment;
                    RaiseFragmentAdded(composeFragment, null);
                    break;
                case MissedCallsNotificationViewModel missedVm:
                    var missedFragment = new MissedCallNotificationFragment(this, missedVm);
                    _fragments[missedVm.QuickId] = missedFragment;
                    missedFragment.ApplyBranding();
                    RaiseFragmentAdded(missedFragment, null);
                    break;
            }
        }

        private void NotificationsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move and Reset change nothing here.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e.NewItems.Cast<NotificationViewModel>().ForEach(OnNotificationAdded);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.Cast<NotificationViewModel>().ForEach(OnNotificationRemoved);
                    break;
            }
        }

        private void AutoHider_HideNotification(object sender, AutoNotificationHider.NotificationEventArgs e)
        {
            // Only expired compose notifications raise DismissNotification; other expiries just
            // hide their fragment.
            CloseNotification(e.Notification.QuickId, e.Notification is ComposeCallNotificationViewModel);
        }

        public IXRIRIX.Presentation.Misc.HookStateThumbnailImageProfile ThumbnailWithHookStateProfile
        {
            get 
            {
                // Created on first access and cached, at 128x128 scaled to the display.
                return _thumbnailWithHookStateProfile ?? (_thumbnailWithHookStateProfile =
                    new IXRIRIX.Presentation.Misc.HookStateThumbnailImageProfile()
                    {
                        ImageSize = new Size(128, 128).ScalingAware().ToUcSize()
                    });                               
            }
        }

        /// <summary>
        /// A new array is returned on each access.
        /// </summary>
        public IEnumerable<string> RequiredConfigurationItems => new[]
        {
            "ConfigurationItems.ShowPreviewForCallNotifications",
            "ConfigurationItems.PreviewWindowTtl",
            "ConfigurationItems.PreviewWindowAlwaysOnTop",
            "ConfigurationItems.ShowPreviewForMissedCalls"
        };

        public void LoadConfigItem(string name, string value)
        {
            // Only the lifetime and always-on-top items are handled; the two show-preview items
            // are ignored here.
            if (name == "ConfigurationItems.PreviewWindowTtl")
            {
                // 10 is passed to ToSafe alongside the configured text.
                _autoHider.ConnectedCallTtlSeconds = value.ToSafe(10);
            }
            else if (name == "ConfigurationItems.PreviewWindowAlwaysOnTop")
            {
                // The value is kept in AlwaysOnTop and applied to the native window immediately.
                AlwaysOnTop = value.ToSafe(true);
                NativeWebWindow.TopMost = AlwaysOnTop;
            }
        }
    }
}
