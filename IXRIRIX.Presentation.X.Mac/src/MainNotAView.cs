/*
 * Puts the application into the macOS menu bar as a square status item whose menu offers
 * configuration, an about box and quit, and turns those choices into Action events. The
 * constructor builds the menu, applies branding, creates the common event-bus handler and only
 * then hands itself to the presenter. While attached, it listens for pending call requests from
 * the platform and forwards each one as a make-call action. Tray image and tooltip arrive through
 * write-only properties, and the icon size comes from a lazily created profile.
 */
using AppKit;
using System;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Mac.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.UtilityClasses;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.UtilityClasses.Branding;
using IXRIRIX.Presentation.X.Misc;

namespace IXRIRIX.Presentation.X.Mac
{
    /// <summary>
    /// Plattform-Implmentation of <see cref="IView"/> for the tray icon. 
    /// </summary>
    public class MainNotAView : IView, ICommonActionsFragment, IFragment, ITrayIconFragment, ITrayIconImageProfileProvider
    {
        /// <summary>
        /// Created in the constructor, so the TrayIcon and TrayText setters can use it without a
        /// null check.
        /// </summary>
        private NSStatusItem _item;
        private TrayIconImageProfile _trayIconImageProfile;
        private readonly CommonEventBusFragmentHandler _commonEventHandler;

        public MainNotAView(IViewPresenter presenter)
        {
            Initialize();
            this.ApplyBranding();
            _commonEventHandler = new CommonEventBusFragmentHandler();

            // Done last so the presenter receives a view whose menu and event handler already
            // exist.
            presenter.View = this;
        }


        #region IView

        [Brandable("CopyrightString")] public string Copyright { get; set; }
          
        [Brandable("ProductNameString")] public string ProductName { get; set; }

        public StateObject State { get; set; }

        public string Title { get; set; }

        public bool IsRoot { get { return true; } }
                   
        /// <summary>
        /// Builds a new array on each read; the common event-bus handler is its only entry.
        /// </summary>
        public IEnumerable<IFragment> Fragments
        {
            get
            {
                var fragments = new List<IFragment>();
                fragments.Add(_commonEventHandler);
                return fragments.ToArray();
            }
        }

        #endregion

        #region ITrayIconFragment

        private void CreateStatusBarMenu()
        {
            var statusBarManager = NSStatusBar.SystemStatusBar;

            _item = statusBarManager.CreateStatusItem(NSStatusItemLength.Square);
            // HighlightMode makes the menu bar item show as selected while its menu is open.
            _item.HighlightMode = true;
            _item.Menu = new NSMenu();

            var cfgMenuItem = new NSMenuItem("Configuration".Translate(), (sender, e) => Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Configuration", null)));
            _item.Menu.AddItem(cfgMenuItem);

            _item.Menu.AddItem(NSMenuItem.SeparatorItem);

            // The template and app name stay in the TranslatedString, so the language handler
            // below can call ToString again to get the text in the new language.
            var about = new TranslatedString("About <1>", UcEnvironment.AppName);
            var aboutMenuItem = new NSMenuItem(about.ToString(), (sender, e) => Platform.Current.ShowMessageBox(UcEnvironment.AppName, $"{ProductName} {Platform.Current.Version}{Environment.NewLine}{Copyright}"));
            _item.Menu.AddItem(aboutMenuItem);

            var quit = new TranslatedString("Quit <1>", UcEnvironment.AppName);
            var quitMenuItem = new NSMenuItem(quit.ToString(), (sender, e) => Action.Raise(this, FragmentActionEventArgs.Quit()));
            _item.Menu.AddItem(quitMenuItem);


            // Resets the three titles on each language change; the separator has no title to
            // update.
            Translator.Default.LanguageChanged += (e, args) =>
            {
                cfgMenuItem.Title = "Configuration".Translate();

                aboutMenuItem.Title = about.ToString();
                quitMenuItem.Title = quit.ToString();
            };
        }


        public RawImage TrayIcon
        {
            // Each assignment converts the raw image to a new NSImage for the status item.
            set { _item.Image = value.ToNSImage(); }
        }

        public string TrayText { set { _item.ToolTip = value; } }

        #endregion

        #region ITrayIconImageProfileProvider

        public ITrayIconImageProfileProvider TrayIconImageProfileProvider { get { return this; } }

        public TrayIconImageProfile TrayIconImageProfile
        {
            get
            {
                // Created on first read and then cached, so every caller gets the same 18 by 18
                // profile.
                return _trayIconImageProfile
                       ?? (_trayIconImageProfile = new TrayIconImageProfile
                       {
                           Size = new UcSizeF(18, 18)
                       });
            }
        }

        #endregion

        #region creation

        private void Initialize()
        {
            CreateStatusBarMenu();
        }

        #endregion

        #region visual state

        public void LoadVisualState(Dictionary<string, string> dict)
        {

        }

        public void SaveVisualState(Dictionary<string, string> dict)
        {

        }

        #endregion

        #region attaching

        public void Attached()
        {
            Platform.Current.LastCallRequestChanged += Current_LastCallRequestChanged;
            // Called right after subscribing so a request that was already pending before
            // attaching is still handled.
            OnLastCallRequestChanged();
        }

        private void Current_LastCallRequestChanged(object sender, System.EventArgs e)
        {
            OnLastCallRequestChanged();
        }

        private void OnLastCallRequestChanged()
        {
            var call = Platform.Current.TakeLastCallRequest();

            // A null result means no request is waiting, and nothing is raised.
            if (call == null) return;

            // Copying the delegate to a local keeps the null check and the raise on the same
            // handler list, even if a listener unsubscribes in between.
            var evh = Action;
            if (evh == null) return;

            evh.Raise(this, new MakeCallFragmentActionEventArgs(call.Tel)
            {
                Completed = exc =>
                {
                    // The callback receives null on success, so only a real exception produces the
                    // error dialog.
                    if (exc != null) Platform.Current.ShowException(exc, "Error");
                }
            });
        }

        public void Detached()
        {
            Platform.Current.LastCallRequestChanged -= Current_LastCallRequestChanged;
        }
        #endregion

        #region IView
        public event EventHandler StateChanged;

        public event EventHandler<FragmentEventArgs> FragmentAdded;

        public event EventHandler<FragmentEventArgs> FragmentRemoved;

        public event EventHandler Disposed;

        public event EventHandler VisualStateChanged;

        /// <summary>
        /// Carries navigate, quit and make-call requests from this view to whoever subscribes.
        /// </summary>
        public event EventHandler<FragmentActionEventArgs> Action;

        #endregion
    }
}
