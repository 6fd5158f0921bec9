using System;
using System.Drawing;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.X.Views
{
    // The welcome screen of the first start; continuing leads to login.
    [ViewBehaviour(ViewCreationMethod.SingleOfAType, ShowOnNavigate = false)]
    public class SplashView : BaseTranslatableView, ICommonActionsFragment
    {
        private const int WindowWidth = 500;
        private readonly IViewPresenter _presenter;

        public override bool IsRoot => true;

        public SplashView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            Maximizable = false,
            Minimizable = false,
            Resizable = false,
            ShowInTaskbar = true,
            Title = UcEnvironment.AppName,
            Size = new Size(WindowWidth, 1).ScalingAware()
        })
        {
            _presenter = presenter;
            LoadHtmlFromResource("Splash.Splash.html");
        }

        public event EventHandler<FragmentActionEventArgs> Action;

        [BrandableMethod]
        protected void OnBranding([Brandable("LoginWindowLogoImage", Modifier = BrandingModifiers.LowRes)] RawImage logo)
        {
            this.SendFromCSharp("load_branding", new
            {
                logoUrl = logo?.ToDataUri(),
                fromProductCode = State?.Has("IsFromProductCodeScreen") ?? false
            });
        }

        protected override object GetTranslationParameter(string name)
        {
            return name == "productname" ? UcEnvironment.AppName : base.GetTranslationParameter(name);
        }

        protected override void OnFormResize(EventData e)
        {
            // The page reports its height; the window shows once it has one.
            var height = e.Payload.Value<int>("height");
            if (height <= 0)
            {
                return;
            }

            NativeWebWindow.ContentSize = new Size(WindowWidth, height).ScalingAware();
            ApplyCenterLocationOnce();
            this.Post(Show, TimeSpan.FromMilliseconds(100));
        }

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.ApplyBranding();
            Translate();
            _presenter.View = this;
        }

        [Callback("continue")]
        protected void OnContinue()
        {
            Action.Raise(this, FragmentActionEventArgs.Navigate("ViewRole.Login"));
        }

        [Callback("cancel")]
        protected void OnCancel()
        {
            Action.Raise(this, FragmentActionEventArgs.Quit());
            Close();
        }
    }
}
