/*
 * Shows call notifications in a web-rendered window and keeps one fragment per notification, keyed
 * by QuickId. A bound collection of notification view models drives the fragments: additions
 * create fragments and removals drop them. Page callbacks ("action", "crm_action",
 * "close_notification") are routed back to the matching fragment. Every notification is also
 * registered with an auto-hider, whose HideNotification event closes the fragment without raising
 * DismissNotification. Once the page content has loaded, icons, colors and config are pushed to
 * the script before translation starts. The window closes as soon as no fragment is left or none
 * is visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using MyWebWindow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Consts;
using IXRIRIX.Common.Diagnostics;
using IXRIRIX.Common.Events;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Logic;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Models;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Fragments.Notifications;
using IXRIRIX.Presentation.X.Interop;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Common.Graphics.Default.Extensions;

namespace IXRIRIX.Presentation.X.Views
{
    public partial class BaseNotificationView : BaseTranslatableView, INotificationFragment, IHookStateThumbnailImageProfileProvider, IConfigurationFragment
    {
        public BaseNotificationView(MyWebWindow.Native.INativeWebWindow native)
            : base(native)
        {
            // Both the auto-hider and the fragment map are created here, before the collection can
            // be bound, so the add and remove handlers never find them null.
            _autoHider = new AutoNotificationHider();
            _fragments = new Dictionary<uint, BaseNotificationFragment>();

            // Image profile handed to fragments for add-in action images: a 64x64 size passed
            // through ScalingAware, a transparent background, and a width of 6 that also goes
            // through scaling.
            _actionImageProfileProvider = new PerAddinActionImageProfileProvider
                                          (
                                              MyWebWindow.Extensions.GraphicsExtensions.ScalingAware(new Size(64, 64)).ToUcSize(),
                                              UcColor.Transparent,
                                              MyWebWindow.Extensions.GraphicsExtensions.ScalingAwareWidth(6)                                              
                                          );

            // The compose-call lifetime comes from branding and is fixed at construction. The
            // connected-call lifetime arrives later through LoadConfigItem.
            _autoHider.ComposeCallTtlSeconds = IXRIRIX.Common.Branding.Branding.Preview.ComposeCallTtlSeconds.Value;

            // Subscribed before any notification can be registered, so an auto-hide can't fire
            // unobserved.
            _autoHider.HideNotification += AutoHider_HideNotification;

            // Nothing is sent to the page here. Icons, colors and config wait for OnContentLoaded,
            // after the HTML is ready to receive them.
            LoadHtmlFromResource("CallPreview.CallPreview.html");
        }

        public event EventHandler<NotificationViewModelEventArgs> DismissNotification;

        public IHookStateImageProfileProvider HookStateImageProfileProvider
        {
            get
            {
                // No hook-state image profile is supplied. Only the thumbnail profile is offered,
                // by returning this view.
                return null;
            }
        }
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider
        {
            get
            {
                return this;
            }
        }
        public HookStateThumbnailImageProfile ThumbnailWithHookStateProfile
        {
            get
            {
                // Built on first access and cached, so every caller shares one 128x128 profile
                // with its size run through ScalingAware.
                return _thumbnailWithHookStateProfile
                    ?? (_thumbnailWithHookStateProfile = new HookStateThumbnailImageProfile
                                                         {
                                                             ImageSize = MyWebWindow.Extensions.GraphicsExtensions.ScalingAware(new Size(128, 128)).ToUcSize()
                                                         });
            }
        }
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider
        {
            get
            {
                return _actionImageProfileProvider;
            }
        }

        private void LoadColors()
        {
            // Each branding color is sent as a hex string, under the property names the page
            // script reads for each region.
            this.SendFromCSharp("load_colors", new { endpointBackColor = PreviewWindowEndpointBackColor.ToHex(), endpointForeColor = PreviewWindowEndpointForeColor.ToHex(), durationBackColor = PreviewWindowDurationBackColor.ToHex(), durationForeColor = PreviewWindowDurationForeColor.ToHex(), contactBackColor = PreviewWindowContactBackColor.ToHex(), notesForeColor = PreviewWindowNotesForeColor.ToHex(), notesBackColor = PreviewWindowNotesBackColor.ToHex(), deactivatedColor = PreviewWindowDeactivatedColor.ToHex(), activatedColor = PreviewWindowActivatedColor.ToHex() });
        }
        private void LoadIcons()
        {
            // Images go to the page as data URIs, each action with a normal and a hover variant.
            // That way the page can show them without loading separate resources.
            this.SendFromCSharp("load_icons", new { conference = TelephonyActionConferenceImage.ToDataUri(), conferenceHover = TelephonyActionConferenceHoverImage.ToDataUri(), deflect = TelephonyActionDeflectImageImage.ToDataUri(), deflectHover = TelephonyActionDeflectHoverImage.ToDataUri(), hangup = TelephonyActionHangupImage.ToDataUri(), hangupHover = TelephonyActionHangupHoverImage.ToDataUri(), answer = TelephonyActionAnswerImage.ToDataUri(), answerHover = TelephonyActionAnswerHoverImage.ToDataUri(), sendDigits = TelephonyActionSendDigitsImage.ToDataUri(), sendDigitsHover = TelephonyActionSendDigitsHoverImage.ToDataUri(), hold = TelephonyActionHoldImage.ToDataUri(), holdHover = TelephonyActionHoldHoverImage.ToDataUri(), unhold = TelephonyActionUnholdImage.ToDataUri(), unholdHover = TelephonyActionUnholdHoverImage.ToDataUri(), transfer = TelephonyActionTransferImage.ToDataUri(), transferHover = TelephonyActionTransferHoverImage.ToDataUri(), consult = TelephonyActionConsultImage.ToDataUri(), consultHover = TelephonyActionConsultHoverImage.ToDataUri(), transferComplete = TelephonyActionTransferCompleteImage.ToDataUri(), transferCompleteHover = TelephonyActionTransferCompleteHoverImage.ToDataUri(), transferCancel = TelephonyActionTransferCancelImage.ToDataUri(), transferCancelHover = TelephonyActionTransferCancelHoverImage.ToDataUri(), makeCall = TelephonyActionMakeCallImage.ToDataUri(), makeCallHover = TelephonyActionMakeCallHoverImage.ToDataUri(), greenTick = PreviewWindowGreenTickImage.ToDataUri(), greenTickHover = PreviewWindowGreenTickHoverImage.ToDataUri(), redCross = PreviewWindowRedCrossImage.ToDataUri(), redCrossHover = PreviewWindowRedCrossHoverImage.ToDataUri(), close = PreviewWindowCloseImage.ToDataUri(), closeHover = PreviewWindowCloseHoverImage.ToDataUri() });
        }

        /// <summary>
        /// Reuses the "load_config" message but carries only the activate flag, so Activate(false)
        /// sends activate=false and nothing else.
        /// </summary>
        public void Activate(bool activate = true)
        {
            this.SendFromCSharp("load_config", new { activate });
        }

        private void LoadConfig()
        {
            // The first config message always carries activate=true along with the endpoint
            // visibility flag.
            this.SendFromCSharp("load_config", new { showEndpoint = PreviewWindowShowEndpointBoolean, activate = true });
        }

        protected override void OnContentLoaded(JavaScriptEventEventArgs e)
        {
            base.OnContentLoaded(e);

            // Icons, colors and config reach the page before drag handles and the locale are set.
            LoadIcons();
            LoadColors();
            LoadConfig();

            // Page elements matching the ".draggable" selector become drag handles for the window.
            SetDraggable(".draggable", true);
            Translate();

            // The hider gets its owner window only here, after content has loaded.
            _autoHider.Owner = this.NativeWebWindow;
        }

        public ObservableCollectionEx<NotificationViewModel> Notifications
        {
            // Write-only. Items already in the assigned collection get no fragment; only later Add
            // events create fragments. Unsubscribing from the previous collection prevents
            // handling its changes twice.
            set
            {
                if (_notifications != null)
                    _notifications.CollectionChanged -= NotificationsOnCollectionChanged;

                _notifications = value;

                if (_notifications != null)
                    _notifications.CollectionChanged += NotificationsOnCollectionChanged;
            }
        }

        private void CloseIfNeeded()
        {
            // Closes when no fragment exists or every stored fragment reports Visible false.
            if (!_fragments.Any() || _fragments.All(a => !a.Value.Visible))
                Close();
        }
        protected override void OnLocationChanged()
        {
            base.OnLocationChanged();

            // The center is stored as UcPointF text so ApplyQuadrantLocation can parse it back on
            // a later run.
            string str = this.NativeWebWindow.GetCenter().ToUcPointF().ToString();
            Preferences.Default.SetString(CenterProperty, str);
        }
        protected void ApplyQuadrantLocation()
        {
            // If no saved center exists or it fails to parse, the current center is used. A saved
            // "10.6, 20.4" style value becomes Point(11, 20) after rounding.
            string str = Preferences.Default.GetString(CenterProperty);
            Point point = Point.Empty;
            UcPointF pointF;
            if (!str.IsNullOrEmpty() && UcPointF.TryParse(str, out pointF))
                point = Point.Round(pointF.ToPointF());
            else
                point = this.NativeWebWindow.GetCenter();

            // The indent point is scaled before use. The value 2 is passed through unchanged.
            this.NativeWebWindow.ApplyQuadrantLocation(point, MyWebWindow.Extensions.GraphicsExtensions.ScalingAware(PreviewWindowQuadrantIndentPoint.ToPoint()), 2);
        }

        protected override void OnGone()
        {
            // The hider is disposed first so it raises no HideNotification during teardown. The
            // collection handler is detached next, then removal is announced for each remaining
            // fragment before the map is cleared.
            _autoHider.Dispose();

            if (_notifications != null)
                _notifications.CollectionChanged -= NotificationsOnCollectionChanged;

            foreach (var fragment in _fragments)
            {
                RaiseFragmentRemoved(fragment.Value);
            }

            _fragments.Clear();

            base.OnGone();
        }

        protected virtual void OnNotificationRemoved(NotificationViewModel vm)
        {
            // Unregistering from the hider comes first, so a pending auto-hide can't try to close
            // a fragment that is already gone.
            _autoHider.UnregisterNotification(vm);

            BaseNotificationFragment fragment;
            if (_fragments.TryRemove(vm.QuickId, out fragment))                
                RaiseFragmentRemoved(fragment);

            // Runs even when no fragment matched the id, so a stray remove can still close an
            // empty window.
            CloseIfNeeded();
        }

        [Callback("action")]
        protected void OnAction(EventData e)
        {
            // The payload carries the notification id, an action id and an optional value, all
            // read as typed fields.
            uint notificationId = e.Payload.Value<uint>("notificationId");
            string actionId = e.Payload.Value<string>("actionId");
            string value = e.Payload.Value<string>("value");

            BaseNotificationFragment fragment;
            // The notification closes, and DismissNotification is raised, only when the fragment
            // reports the call action as handled by returning true.
            if (_fragments.TryGetValue(notificationId, out fragment) && fragment.HandleCallAction(actionId, value))
                CloseNotification(notificationId, true);
        }

        [Callback("crm_action")]
        protected void OnCrmAction(EventData e)
        {
            uint notificationId = e.Payload.Value<uint>("notificationId");
            uint actionId = e.Payload.Value<uint>("actionId");

            BaseNotificationFragment fragment;
            // CRM actions never close the notification; the fragment alone decides what happens.
            if (_fragments.TryGetValue(notificationId, out fragment))
                fragment.HandleCrmAction(actionId);
        }

        [Callback("close_notification")]
        protected void OnNotificationClosed(EventData e)
        {
            uint id = e.Payload.Value<uint>("id");

            // A close from the page counts as a user dismissal, so DismissNotification is raised.
            CloseNotification(id, true);
        }

        private void CloseNotification(uint id, bool dismiss)
        {
            // The dismissal is raised before the fragment lookup, so it fires even for an id with
            // no fragment.
            if (dismiss)
            {
                DismissNotification.Raise(this, new NotificationViewModelEventArgs(id));
            }

            BaseNotificationFragment fragment;

            // Unknown ids stop here, which makes repeated closes of the same id harmless after the
            // first.
            if (!_fragments.TryRemove(id, out fragment))
                return;
            
            fragment.HideNotification();

            RaiseFragmentRemoved(fragment);

            CloseIfNeeded();
        }

        protected override void OnStateChanged()
        {
            base.OnStateChanged();

            if (State == null)
                return;

            // A missing "Activate" item is treated as false, so no fragment is shown again.
            if ((bool)State.Items.GetValueOrDefault<string, object>("Activate", false))
            {
                ActivateNotifications();
            }
        }

        protected virtual void ActivateNotifications()
        {
            // Calls ShowNotification on every stored fragment, including ones already hidden.
            _fragments.Values.ForEach(f =>
            {
                f.ShowNotification();
            });
        }

        protected virtual void OnNotificationAdded(NotificationViewModel vm)
        {
            // Registration with the hider happens for every view model, even one of a type that
            // gets no fragment below.
            _autoHider.RegisterNotification(vm);

            var merged = vm as MergedCallNotificationViewModel;
            if (merged != null)
            {
                // Call previews take the endpoint setting at creation, so later config changes
                // don't reach existing fragments.
                var fragment = new CallPreviewNotificationFragment(this, merged)
                {
                    ShowEndpoint = PreviewWindowShowEndpointBoolean
                };

                fragment.ApplyBranding();

                // Indexer assignment replaces any fragment already stored under the same QuickId.
                _fragments[merged.QuickId] = fragment;
                RaiseFragmentAdded(fragment);

                return;
            }

            var compose = vm as ComposeCallNotificationViewModel;
            if (compose != null)
            {
                // Compose fragments get no ApplyBranding call, unlike the other two kinds.
                var fragment = new ComposeNotificationFragment(this, compose);

                _fragments[compose.QuickId] = fragment;
                RaiseFragmentAdded(fragment);

                return;
            }

            var msgNotification = vm as MissedCallsNotificationViewModel;
            if (msgNotification != null)
            {
                var fragment = new MissedCallNotificationFragment(this, msgNotification);

                _fragments[msgNotification.QuickId] = fragment;

                fragment.ApplyBranding();

                RaiseFragmentAdded(fragment);
                return;
            }
        }

        private void NotificationsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled. Replace, Move and Reset leave the fragments
            // unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                e.NewItems.Cast<NotificationViewModel>().ForEach(OnNotificationAdded);

                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                e.OldItems.Cast<NotificationViewModel>().ForEach(OnNotificationRemoved);
            }
        }

        private void AutoHider_HideNotification(object sender, AutoNotificationHider.NotificationEventArgs e)
        {
            // An auto-hide closes the fragment without raising DismissNotification, which sets it
            // apart from a user close.
            CloseNotification(e.Notification.QuickId, false);
        }

        public IEnumerable<string> RequiredConfigurationItems
        {
            get
            {
                // The configuration names this view asks for. Only the lifetime and always-on-top
                // entries are acted on in LoadConfigItem.
                return new[]
                       {
                           "ConfigurationItems.ShowPreviewForCallNotifications",
                           "ConfigurationItems.PreviewWindowTtl",
                           ConfigurationItems.PreviewWindowAlwaysOnTop,
                           "ConfigurationItems.ShowPreviewForMissedCalls"                           
                       };
            }
        }

        public void LoadConfigItem(string name, string value)
        {
            if (name == "ConfigurationItems.PreviewWindowTtl")
            {
                // Connected-call lifetime in seconds, with 10 passed to ToSafe as the default.
                _autoHider.ConnectedCallTtlSeconds = value.ToSafe(10);
            }
            else if (name == ConfigurationItems.PreviewWindowAlwaysOnTop)
            {
                // The property and the native window's TopMost flag are kept in step, with true
                // passed as the default.
                AlwaysOnTop = value.ToSafe(true);
                NativeWebWindow.TopMost = AlwaysOnTop;
            }
        }
    }
}
