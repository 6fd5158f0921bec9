/*
 * Drives the tray menu, a web page loaded from an embedded HTML resource, and bridges it to C#.
 * Callbacks from the page, capability changes, event-bus messages and platform call requests
 * become FragmentActionEventArgs raised on Action, or calls back into the page through
 * SendFromCSharp. The view hosts four fragments, and the call-history and address-book fragments
 * route their cancel requests into DeactivateOnEscape, which subclasses override. Attached and
 * Detached must be paired, because they add and remove the platform's last-call-request handler.
 * The dialing endpoint collection is mirrored into the page and kept in sync through its change
 * events.
 */
using MyWebWindow.Native;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Fragments;
using IXRIRIX.Presentation.X.Fragments.Notifications;
using IXRIRIX.Presentation.X.Utils;
using IXRIRIX.Presentation.X.Utils.Environment;
using MyWebWindow;

namespace IXRIRIX.Presentation.X.Views
{
    public abstract partial class BaseTrayView : BaseTranslatableView, IAppCapsFragment,
        ICommonActionsFragment, IEventBusFragment, IDeviceListFragment, ICallActivitiesFragment
    {
        /// <summary>
        /// The page resource is requested before any fragment is created. Both list fragments share
        /// OnCancelTrayMenu, so a cancel from either one closes the menu the same way the Escape
        /// key does.
        /// </summary>
        protected BaseTrayView(INativeWebWindow nativeWebWindow)
            : base(nativeWebWindow)
        {
            LoadHtmlFromResource("TrayMenu.TrayMenu.html");
            _recentCallHistoryFragment = new CallHistoryFragment(this, true);
            _recentCallHistoryFragment.CancelTrayMenu += OnCancelTrayMenu;
            // With OverrideSearchQuery set, the search text comes from the tray page:
            // OnAddressBookSearch assigns SearchQuery and then calls RaiseSearch.
            _abFragment = new AddressBookFragment(this) { OverrideSearchQuery = true };
            _abFragment.CancelTrayMenu += OnCancelTrayMenu;
            _simpleNotificationsFragment = new SimpleNotificationFragment();
            // Only Add changes in the notification collection open the notification view; see
            // NotificationsOnCollectionChanged.
            _simpleNotificationsFragment.CollectionChanged += NotificationsOnCollectionChanged;

            // Add the common event handling fragment
            _commonEventHandler = new CommonEventBusFragment();
        }

        private void OnCancelTrayMenu(object sender, System.EventArgs e)
        {
            DeactivateOnEscape();
        }

        public override bool IsRoot => true;

        /// <summary>
        /// Only the "productname" placeholder is resolved here, to the app name; every other name
        /// falls through to the base view.
        /// </summary>
        protected override object GetTranslationParameter(string name)
        {
            if (name == "productname")
                return UcEnvironment.AppName;

            return base.GetTranslationParameter(name);
        }

        /// <summary>
        /// A new array is built on each read, holding the four fragments created in the
        /// constructor.
        /// </summary>
        public override IEnumerable<IFragment> Fragments
        {
            get { return new IFragment[] { _recentCallHistoryFragment, _simpleNotificationsFragment, _commonEventHandler, _abFragment }; }
        }

        /// <summary>
        /// Restore is raised at most once per instance. If Action has no subscriber on the first
        /// attach, _isRestored stays false and the next attach tries again. The platform handler is
        /// added on every attach, so each attach needs a matching Detached to avoid duplicate
        /// calls.
        /// </summary>
        public override void Attached()
        {
            base.Attached();
            if (!_isRestored && Action != null)
            {
                Action.Raise(this, FragmentActionEventArgs.Restore());
                _isRestored = true;
            }
            Platform.Current.LastCallRequestChanged += OnLastCallRequestChanged;
        }

        public override void Detached()
        {
            base.Detached();
            Platform.Current.LastCallRequestChanged -= OnLastCallRequestChanged;
        }

        private void OnLastCallRequestChanged(object sender, System.EventArgs e)
        {
            // A null request means there is nothing to dial, and the method returns without
            // raising anything.
            var lastCallRequest = Platform.Current.TakeLastCallRequest();
            if (lastCallRequest == null)
                return;

            // Action is copied to a local so that the null check and the raise use the same
            // delegate.
            var action = Action;
            if (action == null)
                return;

            // Only the phone number of the request is passed on, and call failures go to the
            // message-box exception handler.
            action.Raise(this, FragmentActionEventArgs.MakeCall(lastCallRequest.Tel, null, MessageBoxUtils.MakeCallExceptionHandler));
        }

        /// <summary>
        /// Popups never open a second web window: the target URL goes to the system browser and the
        /// popup is cancelled.
        /// </summary>
        protected override void OnPopup(PopupEventArgs e)
        {
            Platform.Current.OpenUrlInBrowser(e.TargetUrl);
            e.Cancel = true;
        }

        /// <summary>
        /// Order matters here. The base handling runs first, then the fragments and this view are
        /// branded, and translation runs last.
        /// </summary>
        protected override void OnContentLoaded(JavaScriptEventEventArgs e)
        {
            base.OnContentLoaded(e);

            _recentCallHistoryFragment.ApplyBranding();
            _abFragment.ApplyBranding();

            this.ApplyBranding();
            Translate();
        }

        /// <summary>
        /// Each page payload maps to one navigation, quit or logout action. Any payload not listed
        /// here is ignored.
        /// </summary>
        [Callback("menu_item_click")]
        protected void OnMenuItemClick(EventData e)
        {
            switch (e.Payload.ToString())
            {
                case "presence":
                    Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Presence"));
                    break;
                case "address_book":
                    Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.AddressBook"));
                    break;
                case "call_history":
                    Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.CallHistory"));
                    break;
                case "configuration":
                    Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Configuration"));
                    break;
                case "unload":
                    Action.Raise(this, FragmentActionEventArgs.Quit());
                    break;
                case "log_out":
                    Action.Raise(this, FragmentActionEventArgs.Logout());
                    break;
            }
        }

        /// <summary>
        /// The clicked side-menu item is echoed back to the page as the selected item.
        /// </summary>
        [Callback("sidemenu_item_click")]
        protected void OnSideMenuClick(EventData e)
        {
            this.SendFromCSharp("set_sidemenu_item", e.Payload.ToString());
        }

        /// <summary>
        /// The background and unselected colors read the same branding key, TrayMenuSideBackColor,
        /// so they are always equal. Every image is scaled by 1.5.
        /// </summary>
        [BrandableMethod]
        protected void OnBranding(
            [Brandable("TrayMenuSideBackColor")]UcColor backColor,
            [Brandable("TrayMenuHeaderBottomColor")]UcColor bottomColor,
            [Brandable("TrayMenuSideHoverColor")]UcColor hoverColor,
            [Brandable("TrayMenuSideBackColor")]UcColor unselectedColor,
            [Brandable("GeneralHighlightDarkColor")]UcColor selectedColor,
            [Brandable("GeneralHoverColor")]UcColor itemHoverColor,
            [Brandable("TrayMenuExitImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage exitImage,
            [Brandable("TrayMenuAvailabilityImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage avImage,
            [Brandable("TrayMenuRecentImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage recentImage,
            [Brandable("TrayMenuHelpImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage helpImage,
            [Brandable("TrayMenuHomeImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage homeImage,
            [Brandable("TrayMenuDevicesImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage devImage,
            [Brandable("TrayMenuAcdImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage acdImage,
            [Brandable("TrayMenuPresenceImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage presImage,
            [Brandable("TrayMenuPhoneImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage phoneImage,
            [Brandable("TrayMenuCallSettingsImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage callsetImage,
            [Brandable("TrayMenuAddressBookImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage abImage,
            [Brandable("TrayMenuCallHistoryImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage calHistImage,
            [Brandable("TrayMenuChangePasswordImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage pwdImage,
            [Brandable("TrayMenuLogoutImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage logoutImage,
            [Brandable("TrayMenuUnloadImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage unloadImage,
            [Brandable("TrayMenuSettingsImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage settingsImage,
            [Brandable("TrayMenuLogoImage", Modifier = BrandingModifiers.Scale1dot5)]RawImage logoImage
        )
        {
            // Colors are sent to the page as hex strings and the images as data URIs, each set in
            // one message.
            this.SendFromCSharp("load_colors", new { backColor = backColor.ToHex(), bottomColor = bottomColor.ToHex(), hoverColor = hoverColor.ToHex(), unselectedColor = unselectedColor.ToHex(), selectedColor = selectedColor.ToHex(), itemHoverColor = itemHoverColor.ToHex() });

            this.SendFromCSharp("load_tray_menu_icons", new { logoImage = logoImage.ToDataUri(), exitImage = exitImage.ToDataUri(), avImage = avImage.ToDataUri(), recentImage = recentImage.ToDataUri(), helpImage = helpImage.ToDataUri(), homeImage = homeImage.ToDataUri(), devImage = devImage.ToDataUri(), acdImage = acdImage.ToDataUri(), presImage = presImage.ToDataUri(), phoneImage = phoneImage.ToDataUri(), callsetImage = callsetImage.ToDataUri(), abImage = abImage.ToDataUri(), calHistImage = calHistImage.ToDataUri(), pwdImage = pwdImage.ToDataUri(), logoutImage = logoutImage.ToDataUri(), unloadImage = unloadImage.ToDataUri(), settingsImage = settingsImage.ToDataUri() });
            // The help URL is sent here and again on every language change, so the page always
            // receives a URL rebuilt after a language switch.
            LoadHelpUrl();
        }

        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            base.OnLanguageChanged(sender, e);
            LoadHelpUrl();
        }

        private void LoadHelpUrl()
        {
            this.SendFromCSharp("load_help_config", new { helpUrl = UcEnvironment.BuildHelpUrl() });
        }

        /// <summary>
        /// Each flag is true only if its capability is a key in _caps with the value true. A
        /// missing key reads as false, and add_corporate_dir is always false. For example, with
        /// caps {VisiblePresence}, only add_presence is true.
        /// </summary>
        private void UpdateVisibleItems()
        {
            this.SendFromCSharp("update_visible_items", new
            {
                add_const_people = _caps.GetValueOrDefault(AppCap.VisibleAddressBook, false),
                add_presence = _caps.GetValueOrDefault(AppCap.VisiblePresence, false),
                add_call_history = _caps.GetValueOrDefault(AppCap.VisibleHistory, false),
                add_extended_presence = _caps.GetValueOrDefault(AppCap.ExtendedPresence, false),
                add_ps_acd = _caps.GetValueOrDefault(AppCap.VisibleACD, false),
                add_ps_dtmf = _caps.GetValueOrDefault(AppCap.VisibleDTMF, false),
                add_ps_g722 = _caps.GetValueOrDefault(AppCap.VisibleG722, false),
                add_ps_echo = _caps.GetValueOrDefault(AppCap.VisibleEcho, false),
                add_corporate_dir = false
            });
        }

        public void ApplyCaps(ISet<AppCap> caps)
        {
            // Every capability in the set is keyed, and its flag is true. HandleCapReady can
            // later overwrite a single flag, and caps that are absent read as false.
            _caps = caps.ToDictionary(d => d, d => true);
            UpdateVisibleItems();
        }

        /// <summary>
        /// This adds or overwrites one key and then resends every flag. For example, after
        /// ApplyCaps({VisiblePresence}), HandleCapReady(VisibleHistory, true) turns
        /// add_call_history on, and HandleCapReady(VisiblePresence, false) hides presence again.
        /// </summary>
        public void HandleCapReady(AppCap cap, bool isReady)
        {
            _caps[cap] = isReady;
            UpdateVisibleItems();
        }

        public event EventHandler<FragmentActionEventArgs> Action;

        /// <summary>
        /// Returns true when the message is handled. Navigation always counts as handled, quit
        /// returns whatever OnLogoutOrQuit decides, and any other message type returns false.
        /// </summary>
        public bool HandleEventBusMessage(IEventBusMessage obj)
        {
            switch (obj)
            {
                case QuitEventBusMessage qebm:
                    return OnLogoutOrQuit(qebm);
                case NavigateEventBusMessage nebm:
                    return OnNavigate(nebm);
            }
            return false;
        }

        private bool OnNavigate(NavigateEventBusMessage nebm)
        {
            var navigateArgs = FragmentActionEventArgs.Navigate(nebm.ViewRole);
            // The message's custom title is carried over to the navigation arguments.
            navigateArgs.CustomTitle = nebm.CustomTitle;
            Action.Raise(this, navigateArgs);
            return true;
        }

        protected virtual bool OnLogoutOrQuit(QuitEventBusMessage qebm)
        {
            // The child implementation should return the quit flag
            return true;
        }

        protected override void OnKeyEvent(KeyEventArgs args)
        {
            base.OnKeyEvent(args);
            // The native key code for Escape differs by platform: 27 on Windows and 53 on every
            // other platform kind.
            var codeForEscapeKey = Platform.Current.Kind == RuntimePlatformKind.Windows ? 27 : 53;
            if (args.NativeKeyCode == codeForEscapeKey)
            {
                // Deactivation is marshalled onto the UI thread, and the key is marked handled.
                ExecuteOnUiThread(DeactivateOnEscape);
                args.Handled = true;
            }
        }

        /// <summary>
        /// The base implementation does nothing, so Escape and fragment cancels have no effect
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual void DeactivateOnEscape()
        {
        }

        [Callback("address_book_search")]
        protected void OnAddressBookSearch(EventData e)
        {
            var query = e.Payload.ToString();
            // A null or empty query is ignored, so the address book keeps its previous search.
            if (!query.IsNullOrEmpty())
            {
                _abFragment.SearchQuery = query;
                _abFragment.RaiseSearch();
            }
        }

        [Callback("selected_preferred_device_item")]
        protected void OnPreferredChanged(EventData e)
        {
            string id = e.Payload.ToString();
            // The page's selection is confirmed back to the page only when the Completed callback
            // reports no exception. On failure an error box is shown and the confirmation is not
            // sent.
            PreferredDialingEndpointChanged.Raise(this, new GenericIdEventArgs(id)
            {
                Completed = exception =>
                {
                    if (exception != null)
                        MessageBoxUtils.ShowException(exception, "Error");
                    else
                        this.SendFromCSharp("selected_preferred_device_item", id);
                }
            });
        }

        /// <summary>
        /// The collection is write-only. Handlers are removed from the old collection before it is
        /// replaced, so it can no longer push updates into the page. The list is reloaded on every
        /// set, including a null value.
        /// </summary>
        public ObservableCollectionEx<DialingEndpointViewModel> DialingEndpoints
        {
            set
            {
                if (_endpoints != null)
                {
                    _endpoints.ListChanged -= EndpointsOnListChanged;
                    _endpoints.ItemPropertyChanged -= EndpointsOnItemPropertyChanged;
                }

                _endpoints = value;

                if (_endpoints != null)
                {
                    _endpoints.ListChanged += EndpointsOnListChanged;
                    _endpoints.ItemPropertyChanged += EndpointsOnItemPropertyChanged;
                }

                ReloadEndpoints();
            }
        }

        /// <summary>
        /// Only a change to Name is forwarded, as a single-item update keyed by Id. Changes to any
        /// other property are ignored.
        /// </summary>
        private void EndpointsOnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DialingEndpointViewModel.Name))
            {
                var endpointVM = (DialingEndpointViewModel)sender;
                this.SendFromCSharp("update_preferred_device_item", new { id = endpointVM.Id, name = endpointVM.Name });
            }
        }

        private void ReloadEndpoints()
        {
            // The endpoint projection is sent as one array of id/name objects, wrapped as the
            // single element of the outer argument array.
            this.SendFromCSharp("load_preferred_device_items", new object[] { _endpoints.ToEnumerableWithNullCheck().Select(s => new { id = s.Id, name = s.Name }).Cast<object>().ToArray() });
        }

        /// <summary>
        /// Any list change, of whatever kind, resends the whole endpoint list.
        /// </summary>
        private void EndpointsOnListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            ReloadEndpoints();
        }

        public event EventHandler<GenericIdEventArgs> PreferredDialingEndpointChanged;
        public string PreferredDialingEndpointId
        {
            // The getter asks the page for its current selection and casts the reply to string;
            // the setter pushes a new selection to the page.
            get { return (string)this.SendFromCSharp("selected_preferred_device_item"); }
            set { this.SendFromCSharp("selected_preferred_device_item", value); }
        }

        private void ShowNotifications(bool activate = false)
        {
            // The activate flag travels to the notification view in the state object under the key
            // "Activate".
            Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Notification", StateObject.New().Add("Activate", activate)));
        }

        public void ResetMenu()
        {
            // The search is cleared first, and then the side menu returns to the home item.
            this.SendFromCSharp("reset_search");
            this.SendFromCSharp("set_sidemenu_item", "home");
        }

        public void ActivateNotifications()
        {
            // Nothing happens unless the notification fragment currently holds notifications.
            if (_simpleNotificationsFragment.HasNotifications)
                ShowNotifications(true);
        }

        private void NotificationsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals, moves and resets never open the view, and additions open it without
            // activation.
            if (e.Action == NotifyCollectionChangedAction.Add)
                ShowNotifications(false);
        }
    }
}
