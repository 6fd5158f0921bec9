/*
 * Drives a singleton root view where the user enters a product code or picks an environment, then
 * raises discovery for that value and navigates on the result. When the content loads, it applies
 * branding, starts translation and binds the presenter. If a code is already stored and no state
 * flag blocks it, discovery runs at once and the form stays hidden. The form appears once
 * translation has finished, from the translation and resize handlers, or directly when discovery
 * fails. Until SetupMode runs, ProductCode reads and writes the access_code field.
 */
using MyWebWindow;
using MyWebWindow.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.Singleton, ShowOnNavigate = false)]
    public class AccessCodeView : BaseTranslatableView, IDiscoveryFragment2, ICommonActionsFragment
    {
        public override bool IsRoot => true;

        [BrandableMethod]
        protected void OnBranding([Brandable("ProductCodeWindowDontKnowMyProductCodeUrlString")] string dontKnowUrl)
        {
            this.SendFromCSharp("set_help_url", dontKnowUrl);
        }

        /// <summary>
        /// Links the page tries to open as popups go to the system browser instead, and cancelling
        /// stops the web view from opening its own window.
        /// </summary>
        protected override void OnPopup(PopupEventArgs e)
        {
            Platform.Current.OpenUrlInBrowser(e.TargetUrl);
            e.Cancel = true;
        }

        protected override void OnTranslated()
        {
            base.OnTranslated();
            ShowIfReady();
        }

        /// <summary>
        /// Calls made before translation has finished do nothing. OnTranslated repeats the check,
        /// so the view still appears once translation is done.
        /// </summary>
        private void ShowIfReady()
        {
            if (IsTranslated)
            {
                this.Post(Show, TimeSpan.FromMilliseconds(100));
            }
        }

        protected override void OnFormResize(EventData e)
        {
            // Width is fixed by the mode and height follows the page content. A zero or negative
            // height is ignored, so the window is never resized to nothing.
            var h = e.Payload.Value<int>("height");
            if (h <= 0)
            {
                return;
            }

            NativeWebWindow.ContentSize = new Size(_isEnvMode ? EnvModeWidth : NormalModeWidth, h).ScalingAware();
            ApplyCenterLocationOnce();
            ShowIfReady();
        }

        private bool IsProductCodeKnown => !ProductCode.IsNullOrEmpty();
        private bool IsChangingProductCode => State?.Has("ChangeProductCode") ?? false;
        private bool IsFaultyProductCode => State?.Has("FaultyProductCode") ?? false;
        private bool DisableAutoDiscovery => State?.Has("DisableAutoDiscovery") ?? false;

        protected override void OnContentLoaded(JavaScriptEventEventArgs e)
        {
            base.OnContentLoaded(e);
            this.ApplyBranding();
            Translate();
            _presenter.View = this;
            // Discovery is skipped when the user is changing the code, the stored code was flagged
            // faulty, or state disables it. In those cases the form is shown for editing instead.
            if (IsProductCodeKnown && !IsChangingProductCode && !IsFaultyProductCode && !DisableAutoDiscovery)
            {
                RaisePerformDiscovery();
                return;
            }
            ShowIfReady();
        }

        public string ProductCode
        {
            // The same property maps to the "environment" field in environment mode and to
            // "access_code" otherwise.
            get => this.GetFieldPropertyAs(_isEnvMode ? "environment" : "access_code", (string)null);
            set => this.SetFieldProperty(_isEnvMode ? "environment" : "access_code", (string)null, value);
        }

        private void RaisePerformDiscovery()
        {
            PerformDiscovery.Raise(this, new DiscoveryEventArgs(ProductCode)
            {
                Completed = (res, exception) =>
                {
                    // Only an accessible result without an exception moves on. A first start
                    // (RestartNumber 0) that is not a code change goes to the splash view, tagged
                    // as coming from this screen. Restarts and code changes go straight to login.
                    // Any other outcome reports the exception, if there is one, and shows the form
                    // again.
                    if (exception == null && res == DiscoveryEventArgs.DiscoveryResult.Accessible)
                    {
                        if (UcEnvironment.RestartNumber == 0 && !IsChangingProductCode)
                        {
                            Action.Raise(this,
                                FragmentActionEventArgs.Navigate("ViewRole.Splash",
                                    StateObject.New().Add("IsFromProductCodeScreen", true)));
                        }
                        else
                        {
                            Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Login", null));
                        }
                    }
                    else
                    {
                        if (exception != null)
                        {
                            Platform.Current.ShowException(exception);
                        }
                        Show();
                    }
                }
            });
        }

        [Callback("cancel")]
        protected void OnCancelClicked()
        {
            // When the user is changing an existing code, cancel returns to login. Otherwise it
            // asks the application to quit and closes this view.
            if (IsChangingProductCode)
            {
                Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Login"));
            }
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

        public void SetupMode(bool isEnvironmentMode, string productCode, KeyValuePair<string, string>[] dataSource)
        {
            // set_mode is sent before _isEnvMode changes, and ProductCode below then writes to the
            // field for the new mode.
            this.SendFromCSharp("set_mode", isEnvironmentMode ? "environment" : "access_code");
            _isEnvMode = isEnvironmentMode;
            if (isEnvironmentMode)
            {
                var ds = ((IEnumerable<KeyValuePair<string, string>>)dataSource).ToEnumerableWithNullCheck()
                    .Select(s => new { key = s.Key, text = s.Value }).ToList();
                // A code that is not among the environment keys falls back to the first one. For
                // example, keys {dev, prod} with code "test" select "dev". With no environments,
                // First() throws.
                productCode = ds.Any(a => a.key.Equals(productCode)) ? productCode : ds.First().key;
                this.SendFromCSharp("load_environments", ds);
            }
            // A null code in access-code mode leaves the page field unchanged.
            if (productCode != null)
            {
                ProductCode = productCode;
            }
        }

        public event EventHandler<FragmentActionEventArgs> Action;
        public event EventHandler<DiscoveryEventArgs> PerformDiscovery;
    }
}
