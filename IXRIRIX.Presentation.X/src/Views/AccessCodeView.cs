/*
 * Shows a small top-most window where the user enters a product code or picks an environment, then
 * asks for discovery. After the page loads, the view brands and translates itself, attaches to the
 * presenter, and either starts discovery at once or waits to be shown. Showing is deferred until
 * translation has finished and is retried on every resize with a positive height. The discovery
 * result decides the next screen: splash or login on success, this window again otherwise.
 * SetupMode decides which page field ProductCode reads and writes, so the mode must be set before
 * the code is read in environment mode.
 */
using System;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using Platform = IXRIRIX.Common.Platform.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.SingleOfAType, ShowOnNavigate = false)]
    public class AccessCodeView : BaseTranslatableView, IDiscoveryFragment2, ICommonActionsFragment
    {
        private readonly IViewPresenter _presenter;
        /// <summary>
        /// Set by SetupMode; selects the environment or access_code field and the 600 or 300 pixel
        /// width.
        /// </summary>
        private bool _isEnvMode;
        private const int EnvModeWidth = 600;
        private const int NormalModeWidth = 300;
        public override bool IsRoot => true;
        /// <summary>
        /// The window starts one pixel tall; the real height arrives from the page through
        /// OnFormResize.
        /// </summary>
        public AccessCodeView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            ControlBox = false,
            Maximizable = false,
            Minimizable = false,
            Resizable = false,
            Frameless = false,
            ShowInTaskbar = true,
            TopMost = true,
            Title = " ",
            Size = new Size(NormalModeWidth, 1).ScalingAware()
        })
        {
            _presenter = presenter;
            LoadHtmlFromResource("AccessCode.AccessCode.html");
        }
        [BrandableMethod]
        protected void OnBranding([Brandable("ProductCodeWindowDontKnowMyProductCodeUrlString")] string dontKnowUrl)
        {
            this.SendFromCSharp("set_help_url", dontKnowUrl);
        }
        protected override void OnPopup(PopupEventArgs e)
        {
            // Links opened by the page go to the system browser, and cancelling keeps them out of
            // this window.
            Platform.Current.OpenUrlInBrowser(e.TargetUrl);
            e.Cancel = true;
        }
        protected override void OnTranslated()
        {
            base.OnTranslated();
            ShowIfReady();
        }
        private void ShowIfReady()
        {
            // Before translation nothing is shown; once translated, Show is posted 100 ms later so
            // it runs after the current handler returns.
            if(IsTranslated)
                Post(Show, TimeSpan.FromMilliseconds(100));
        }
        protected override void OnFormResize(EventData e)
        {
            var height = e.Payload.Value<int>("height");
            // Zero or negative heights are ignored, leaving the previous size in place.
            if(height <= 0)
                return;
            // The width is fixed by mode; for example height 180 in access-code mode gives 300x180
            // before scaling.
            NativeWebWindow.ContentSize = new Size(_isEnvMode ? EnvModeWidth : NormalModeWidth, height).ScalingAware();
            ApplyCenterLocationOnce();
            ShowIfReady();
        }
        private bool IsProductCodeKnown => !ProductCode.IsNullOrEmpty();
        /// <summary>
        /// These flags come from the navigation state; a null State counts as every flag being
        /// absent.
        /// </summary>
        private bool IsChangingProductCode => State?.Has("ChangeProductCode") ?? false;
        private bool IsFaultyProductCode => State?.Has("FaultyProductCode") ?? false;
        private bool DisableAutoDiscovery => State?.Has("DisableAutoDiscovery") ?? false;
        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.ApplyBranding();
            Translate();
            // Assigned before discovery is raised, so the presenter already holds this view if it
            // handles PerformDiscovery.
            _presenter.View = this;
            if(IsProductCodeKnown && !IsChangingProductCode && !IsFaultyProductCode && !DisableAutoDiscovery)
                // automatically run the discovery if product code is already set
                // and not on normal entry from environment selection
                RaisePerformDiscovery();
            else
                ShowIfReady();
        }
        public string ProductCode
        {
            // The field read depends on _isEnvMode, so in environment mode the product code is the
            // chosen environment key.
            get => this.GetFieldPropertyAs<string>(_isEnvMode ? "environment" : "access_code", null);
            set => this.SetFieldProperty(_isEnvMode ? "environment" : "access_code", null, value);
        }
        private void RaisePerformDiscovery()
        {
            // The outcome of discovery comes back through the Completed callback, not through a
            // return value.
            PerformDiscovery.Raise(this, new DiscoveryEventArgs(ProductCode)
            {
                Completed = (res, exception) =>
                {
                    if(exception == null && res == DiscoveryEventArgs.DiscoveryResult.ReadyToLogin)
                    {
                        // A first start (RestartNumber 0) outside a code change goes to the splash
                        // with a marker state; restarts and code changes go straight to login.
                        if (UcEnvironment.RestartNumber == 0 && !IsChangingProductCode)
                            Action.Raise(this,
                                FragmentActionEventArgs.Navigate("ViewRole.Splash",
                                    StateObject.New().Add("IsFromProductCodeScreen", true)));
                        else
                            Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Login"));

                    }
                    else
                    {
                        // Any other outcome, with or without an exception, shows this window again
                        // so the code can be corrected.
                        if (exception != null)
                            Platform.Current.ShowException(exception);
                        Show();
                    }
                }
            });
        }
        [Callback("cancel")]
        protected void OnCancelClicked()
        {
            // While an existing code is being changed, cancel returns to login; otherwise it
            // raises a quit action and closes the window.
            if(IsChangingProductCode)
                Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Login"));
            else
            {
                Action.Raise(this, FragmentActionEventArgs.Quit());
                Close();
            }
        }
        [Callback("ok")]
        protected void OnButtonClicked()
        {
            RaisePerformDiscovery();
        }
        public event EventHandler<FragmentActionEventArgs> Action;
        public event EventHandler<DiscoveryEventArgs> PerformDiscovery;
        public void SetupMode(bool isEnvironmentMode, string productCode, System.Collections.Generic.KeyValuePair<string, string>[] dataSource)
        {
            _isEnvMode = isEnvironmentMode;
            this.SendFromCSharp("set_mode", isEnvironmentMode ? "environment" : "access_code");
            if(isEnvironmentMode)
            {
                var list = dataSource.ToEnumerableWithNullCheck().Select(s => new { key = s.Key, value = s.Value }).ToList();
                // A productCode not among the keys, including null, falls back to the first entry;
                // for keys "dev" and "prod", "qa" becomes "dev". With an empty list First() throws
                // InvalidOperationException.
                productCode = list.Any(a => a.key.Equals(productCode)) ? productCode : list.First().key;
                this.SendFromCSharp("load_environments", list);
            }
            // In access-code mode a null code leaves the field as it was.
            if(productCode != null)
                ProductCode = productCode;
        }
    }
}
