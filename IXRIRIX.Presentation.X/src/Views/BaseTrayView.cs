/*
 * Base for the tray menu window. It loads the tray HTML page, owns the call-history, address-book,
 * notification and event-bus fragments, and turns page callbacks into FragmentActionEventArgs
 * raised through Action. Data goes to the page as named SendFromCSharp messages: brand colors and
 * icons, the help URL, visible items derived from app caps, the preferred dialing endpoint list,
 * and the locale. Attached and Detached pair the subscription to the platform's last-call-request
 * event, and the first attach with an Action handler raises a one-time Restore. The Escape key and
 * the fragments' CancelTrayMenu events both end in the virtual DeactivateOnEscape, which does
 * nothing in this base class.
 */
using MyWebWindow;
using MyWebWindow.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using IXRIRIX.Common;
using IXRIRIX.Common.AppCap;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using Platform = IXRIRIX.Common.Platform.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.ViewModels.Search;
using IXRIRIX.Common.Services;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Fragments;
using IXRIRIX.Presentation.X.Fragments.Notifications;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Common.Resources;

namespace IXRIRIX.Presentation.X.Views
{
    public abstract class BaseTrayView : BaseTranslatableView, IAppCapsFragment, ICommonActionsFragment, IEventBusFragment, IDeviceListFragment, ICallActivitiesFragment
    {
        #region fields

        /// <summary>
        /// Maps each cap to a ready flag. It is null until ApplyCaps runs, so ApplyCaps must come
        /// before HandleCapReady or UpdateVisibleItems.
        /// </summary>
        private Dictionary<AppCap, bool> _caps;
        /// <summary>
        /// Currently bound endpoint collection; the DialingEndpoints setter moves its change
        /// handlers from the old collection to the new one.
        /// </summary>
        private ObservableCollectionEx<DialingEndpointViewModel> _endpoints;
        private readonly CallHistoryFragment _recentCallHistoryFragment;
        private readonly AddressBookFragment _abFragment;
        private readonly SimpleNotificationFragment _simpleNotificationsFragment;
        private readonly CommonEventBusFragment _commonEventHandler;
        /// <summary>
        /// Ensures the Restore action is raised once per view rather than on every reattach.
        /// </summary>
        private bool _isRestored = false;

        #endregion

        protected BaseTrayView(INativeWebWindow nativeWebWindow) : base(nativeWebWindow)
        {
            // The page is loaded before the fragments are built, and the fragments take this view
            // as their host.
            this.LoadHtmlFromResource("TrayMenu.TrayMenu.html");
            this._recentCallHistoryFragment = new CallHistoryFragment(this, true);
            // Both fragments' CancelTrayMenu events lead to DeactivateOnEscape, the same path the
            // Escape key takes.
            this._recentCallHistoryFragment.CancelTrayMenu += this.OnCancelTrayMenu;
            this._abFragment = new AddressBookFragment(this)
            {
                OverrideSearchQuery = true
            };
            this._abFragment.CancelTrayMenu += this.OnCancelTrayMenu;
            this._simpleNotificationsFragment = new SimpleNotificationFragment();
            // Each added notification navigates to the notification view; see
            // NotificationsOnCollectionChanged.
            this._simpleNotificationsFragment.CollectionChanged += this.NotificationsOnCollectionChanged;
            this._commonEventHandler = new CommonEventBusFragment();
        }

        private void OnCancelTrayMenu(object sender, System.EventArgs e)
        {
            this.DeactivateOnEscape();
        }

        public override bool IsRoot => true;

        #region Public overrides

        /// <summary>
        /// Resolves the productname placeholder to the application name; other names fall back to
        /// the base, which returns null.
        /// </summary>
        protected override object GetTranslationParameter(string name)
        {
            if (name == "productname")
            {
                return UcEnvironment.AppName;
            }

            return base.GetTranslationParameter(name);
        }

        /// <summary>
        /// A new array is built on each read, always in this fixed order.
        /// </summary>
        public override IEnumerable<IFragment> Fragments => new IFragment[]
        {
            this._recentCallHistoryFragment, this._simpleNotificationsFragment, this._commonEventHandler, this._abFragment
        };

        #endregion

        #region Public overrides debug

        public override void Attached()
        {
            base.Attached();
            // If no Action handler exists yet, the flag stays false so that a later attach can
            // still raise Restore.
            if (!this._isRestored && this.Action != null)
            {
                this.Action.Raise(this, FragmentActionEventArgs.Restore());
                this._isRestored = true;
            }

            // Subscribed on each attach and removed in Detached, so call requests are only picked
            // up while the view is attached.
            Platform.Current.LastCallRequestChanged += this.OnLastCallRequestChanged;
        }

        public override void Detached()
        {
            base.Detached();

            Platform.Current.LastCallRequestChanged -= this.OnLastCallRequestChanged;
        }

        #endregion

        #region Call request

        private void OnLastCallRequestChanged(object sender, System.EventArgs e)
        {
            // Taking the request consumes it, and a null result means nothing is pending, so
            // nothing is raised. A pending request becomes a MakeCall action for its number, with
            // MessageBoxUtils.MakeCallExceptionHandler to report failures.
            var callRequest = Platform.Current.TakeLastCallRequest();
            if (callRequest == null)
            {
                return;
            }

            this.Action?.Raise(this, FragmentActionEventArgs.MakeCall(callRequest.Tel, null, MessageBoxUtils.MakeCallExceptionHandler));
        }

        #endregion

        #region Event handlers

        #region override

        protected override void OnPopup(PopupEventArgs e)
        {
            // Popup links open in the system browser, and cancelling stops the web window from
            // opening its own popup.
            Platform.Current.OpenUrlInBrowser(e.TargetUrl);
            e.Cancel = true;
        }

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            // Once the page has loaded and can take messages, the fragments are branded first,
            // then this view, and translation runs last.
            this._recentCallHistoryFragment.ApplyBranding();
            this._abFragment.ApplyBranding();
            this.ApplyBranding();
            this.Translate();
        }

        #endregion

        #region callbacks

        [Callback("menu_item_click")]
        protected void OnMenuItemClick(EventData e)
        {
            // The payload is the clicked item's key. Each known key maps to one navigation, quit
            // or logout action, and unknown keys are ignored.
            switch (e.Payload.ToString())
            {
                case "presence":
                    this.Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Presence"));
                    break;

                case "address_book":
                    this.Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.AddressBook"));
                    break;

                case "call_history":
                    this.Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.CallHistory"));
                    break;

                case "configuration":
                    this.Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Configuration"));
                    break;

                case "unload":
                    this.Action.Raise(this, FragmentActionEventArgs.Quit());
                    break;

                case "log_out":
                    this.Action.Raise(this, FragmentActionEventArgs.Logout());
                    break;
            }
        }

        [Callback("sidemenu_item_click")]
        protected void OnSideMenuClick(EventData e)
        {
            var data = e.Payload.ToString();
            // Help with a configured external URL opens the browser and leaves the side menu
            // selection unchanged. Every other item, including help without a URL, is echoed back
            // to the page as the selected side menu item.
            if (data == "help" && !this.ExternalHelpUrl.IsNullOrEmpty())
            {
                Platform.Current.OpenUrlInBrowser(this.ExternalHelpUrl);
                return;
            }
            this.SendFromCSharp("set_sidemenu_item", data);
        }

        #endregion

        #region Branding

        [Brandable("ExternalHelpUrlString")]
        protected string ExternalHelpUrl { get; set; }

        /// <summary>
        /// Parameters are filled from the named brand values; backColor and unselectedColor both
        /// read the same key. Colors go to the page as hex strings and images as data URIs, and the
        /// help URL is sent last.
        /// </summary>
        [BrandableMethod]
        protected void OnBranding(
            [Brandable("TrayMenuSideBackColor")] UcColor backColor,
            [Brandable("TrayMenuHeaderBottomColor")] UcColor bottomColor,
            [Brandable("TrayMenuSideHoverColor")] UcColor hoverColor,
            [Brandable("TrayMenuSideBackColor")] UcColor unselectedColor,
            [Brandable("GeneralHighlightDarkColor")] UcColor selectedColor,
            [Brandable("GeneralHoverColor")] UcColor itemHoverColor,
            [Brandable("TrayMenuExitImage", Modifier = BrandingModifiers.Information)] RawImage exitImage,
            [Brandable("TrayMenuAvailabilityImage", Modifier = BrandingModifiers.Information)] RawImage avImage,
            [Brandable("TrayMenuRecentImage", Modifier = BrandingModifiers.Information)] RawImage recentImage,
            [Brandable("TrayMenuHelpImage", Modifier = BrandingModifiers.Information)] RawImage helpImage,
            [Brandable("TrayMenuHomeImage", Modifier = BrandingModifiers.Information)] RawImage homeImage,
            [Brandable("TrayMenuDevicesImage", Modifier = BrandingModifiers.Information)] RawImage devImage,
            [Brandable("TrayMenuAcdImage", Modifier = BrandingModifiers.Information)] RawImage acdImage,
            [Brandable("TrayMenuPresenceImage", Modifier = BrandingModifiers.Information)] RawImage presImage,
            [Brandable("TrayMenuPhoneImage", Modifier = BrandingModifiers.Information)] RawImage phoneImage,
            [Brandable("TrayMenuCallSettingsImage", Modifier = BrandingModifiers.Information)] RawImage callsetImage,
            [Brandable("TrayMenuAddressBookImage", Modifier = BrandingModifiers.Information)] RawImage abImage,
            [Brandable("TrayMenuCallHistoryImage", Modifier = BrandingModifiers.Information)] RawImage calHistImage,
            [Brandable("TrayMenuChangePasswordImage", Modifier = BrandingModifiers.Information)] RawImage pwdImage,
            [Brandable("TrayMenuLogoutImage", Modifier = BrandingModifiers.Information)] RawImage logoutImage,
            [Brandable("TrayMenuUnloadImage", Modifier = BrandingModifiers.Information)] RawImage unloadImage,
            [Brandable("TrayMenuSettingsImage", Modifier = BrandingModifiers.Information)] RawImage settingsImage,
            [Brandable("TrayMenuLogoImage", Modifier = BrandingModifiers.Information)] RawImage logoImage)
        {
            this.SendFromCSharp("load_colors", new
            {
                backColor = backColor.ToHex(),
                bottomColor = bottomColor.ToHex(),
                hoverColor = hoverColor.ToHex(),
                unselectedColor = unselectedColor.ToHex(),
                selectedColor = selectedColor.ToHex(),
                itemHoverColor = itemHoverColor.ToHex()
            });
            this.SendFromCSharp("load_tray_menu_icons", new
            {
                logo = logoImage.ToDataUri(),
                exit = exitImage.ToDataUri(),
                av = avImage.ToDataUri(),
                recent = recentImage.ToDataUri(),
                help = helpImage.ToDataUri(),
                home = homeImage.ToDataUri(),
                dev = devImage.ToDataUri(),
                acd = acdImage.ToDataUri(),
                pres = presImage.ToDataUri(),
                phone = phoneImage.ToDataUri(),
                callset = callsetImage.ToDataUri(),
                ab = abImage.ToDataUri(),
                calHist = calHistImage.ToDataUri(),
                pwd = pwdImage.ToDataUri(),
                logout = logoutImage.ToDataUri(),
                unload = unloadImage.ToDataUri(),
                settings = settingsImage.ToDataUri(),
            });
            this.LoadHelpUrl();
        }

        #endregion

        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            base.OnLanguageChanged(sender, e);

            // Resends the help URL after the base has retitled and relocalized, so the page gets a
            // newly built value for each language.
            this.LoadHelpUrl();
        }

        #endregion

        #region UI Methods

        private void LoadHelpUrl()
        {
            // The help configuration carries only the URL built by UcEnvironment.BuildHelpUrl.
            this.SendFromCSharp("load_help_config", new
            {
                url = UcEnvironment.BuildHelpUrl()
            });
        }

        private void UpdateVisibleItems()
        {
            // Caps missing from _caps read as false through GetValueOrDefault, and Call_option is
            // always sent as false.
            this.SendFromCSharp("update_visible_items",
                new
                {
                    Chat = this._caps.GetValueOrDefault(AppCap.ChatReady),
                    Call = this._caps.GetValueOrDefault(AppCap.CallRouting),
                    Call_avail = this._caps.GetValueOrDefault(AppCap.Availability),
                    Call_queue = this._caps.GetValueOrDefault(AppCap.ACDv2),
                    Call_registration = this._caps.GetValueOrDefault(AppCap.Registration),
                    Conference = this._caps.GetValueOrDefault(AppCap.Conference),
                    DialTone = this._caps.GetValueOrDefault(AppCap.DialTone),
                    Presence = this._caps.GetValueOrDefault(AppCap.Presence),
                    Password_change = this._caps.GetValueOrDefault(AppCap.PasswordChange),
                    Call_option = false
                });
        }

        public void ApplyCaps(ISet<AppCap> caps)
        {
            // Each listed cap starts ready only if its numeric enum value is above zero; a cap
            // whose value is 0 starts not ready. Caps outside the set are absent and later read as
            // false.
            this._caps = caps.ToDictionary(d => d, d => (int) d > 0);
            this.UpdateVisibleItems();
        }

        public void HandleCapReady(AppCap cap, bool isReady)
        {
            // Adds the cap if it is absent, otherwise overwrites it, then resends the full set of
            // visible items.
            this._caps[cap] = isReady;
            this.UpdateVisibleItems();
        }

        #endregion

        #region Action

        public event EventHandler<FragmentActionEventArgs> Action;

        #endregion

        public bool HandleEventBusMessage(IEventBusMessage obj)
        {
            // Returns whether the message was handled. Quit messages defer to OnLogoutOrQuit,
            // navigation always returns true, and any other message returns false.
            switch (obj)
            {
                case QuitEventBusMessage qebm:
                    return this.OnLogoutOrQuit(qebm);

                case NavigateEventBusMessage nebm:
                    return this.OnNavigate(nebm);

                default:
                    return false;
            }
        }

        private bool OnNavigate(NavigateEventBusMessage nebm)
        {
            // The bus message's view role, state and custom title are carried over into the
            // Navigate action.
            var naa = FragmentActionEventArgs.Navigate(nebm.ViewRole, nebm.State);
            naa.CustomTitle = nebm.CustomTitle;

            this.Action.Raise(this, naa);
            return true;
        }

        /// <summary>
        /// By default a quit message counts as handled without raising any action.
        /// </summary>
        protected virtual bool OnLogoutOrQuit(QuitEventBusMessage qebm) => true;

        #region Overrides

        protected override void OnKeyEvent(KeyEventArgs args)
        {
            base.OnKeyEvent(args);
            // Native key codes differ by platform, so Escape is matched against the code for the
            // running platform.
            var escKeyCode = Platform.Current.Kind == RuntimePlatformKind.Windows ? 27 : 53; // linux & mac
            if (args.NativeKeyCode == escKeyCode)
            {
                // Deactivation is marshalled onto the UI thread, and the key event is marked as
                // handled.
                this.ExecuteOnUiThread(this.DeactivateOnEscape);
                args.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Hook for subclasses. The base does nothing, so Escape and CancelTrayMenu have no effect
        /// unless a subclass overrides it.
        /// </summary>
        protected virtual void DeactivateOnEscape()
        {
        }

        #region Devices

        public ObservableCollectionEx<DeviceViewModel> Devices { get; set; }

        [Callback("address_book_search")]
        protected void OnAddressBookSearch(EventData e)
        {
            var search = e.Payload.ToString();
            // Empty searches are ignored. Otherwise the query is pushed into the address-book
            // fragment, which was built with OverrideSearchQuery, and its search is raised.
            if (!search.IsNullOrEmpty())
            {
                this._abFragment.SearchQuery = search;
                this._abFragment.RaiseSearch();
            }
        }

        [Callback("selected_preferred_device_item")]
        protected void OnPreferredChanged(EventData e)
        {
            var id = e.Payload.ToString();
            // The selection is echoed back to the page only after the handler reports success
            // through Completed. On an exception an error box is shown and nothing is sent back.
            this.PreferredDialingEndpointChanged.Raise(this, new GenericIdEventArgs(id)
            {
                Completed = exception =>
                {
                    if (exception != null)
                    {
                        MessageBoxUtils.ShowException(exception, "Error");
                    }
                    else
                    {
                        this.SendFromCSharp("selected_preferred_device_item", id);
                    }
                }
            });
        }

        #endregion

        #region Endpoints

        public ObservableCollectionEx<DialingEndpointViewModel> DialingEndpoints
        {
            set
            {
                // Unhooks the old collection first so it no longer drives page updates, then hooks
                // the new one and resends the whole list.
                if (this._endpoints != null)
                {
                    this._endpoints.ListChanged -= this.EndpointsOnListChanged;
                    this._endpoints.ItemPropertyChanged -= this.EndpointsOnItemPropertyChanged;
                }
                this._endpoints = value;
                if (this._endpoints != null)
                {
                    this._endpoints.ListChanged += this.EndpointsOnListChanged;
                    this._endpoints.ItemPropertyChanged += this.EndpointsOnItemPropertyChanged;
                }

                this.ReloadEndpoints();
            }
        }

        private void EndpointsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Name change is forwarded, as a single-item update keyed by Id; other property
            // changes are not sent.
            if (e.PropertyName == nameof(DialingEndpointViewModel.Name))
            {
                var item = (DialingEndpointViewModel) sender;
                this.SendFromCSharp("update_preferred_device_item", new
                {
                    id = item.Id,
                    text = item.Name
                });
            }
        }

        private void ReloadEndpoints()
        {
            // Sends every endpoint as an id/text pair for the page's device list; each ListChanged
            // triggers this full reload.
            this.SendFromCSharp("load_preferred_device_items",
                this._endpoints.ToEnumerableWithNullCheck().Select(s => new
                {
                    id = s.Id,
                    text = s.Name
                }).Cast<object>().ToArray());
        }

        private void EndpointsOnListChanged(object sender, ListChangedEventArgs e)
        {
            this.ReloadEndpoints();
        }

        public event EventHandler<GenericIdEventArgs> PreferredDialingEndpointChanged;
        public string PreferredDialingEndpointId
        {
            // Reading sends the message with no argument and returns the page's reply; writing
            // sends the id to select.
            get => this.SendFromCSharp("selected_preferred_device_item");
            set => this.SendFromCSharp("selected_preferred_device_item", value);
        }

        #endregion

        #region Notifications

        private void ShowNotifications(bool activate = false)
        {
            // Opens the notification view and passes the Activate flag in its state object.
            this.Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Notification", StateObject.New().Add("Activate", activate)));
        }

        public void ResetMenu()
        {
            // Clears the search and selects the home side menu item.
            this.SendFromCSharp("reset_search");
            this.SendFromCSharp("set_sidemenu_item", "home");
        }

        public void ActivateNotifications()
        {
            // Opens and activates the notification view only when the notification fragment holds
            // notifications.
            if (this._simpleNotificationsFragment.HasNotifications)
            {
                this.ShowNotifications(true);
            }
        }

        private void NotificationsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions open the view, and without activating it; removals, resets and moves
            // do nothing.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.ShowNotifications();
            }
        }

        #endregion
    }
}
