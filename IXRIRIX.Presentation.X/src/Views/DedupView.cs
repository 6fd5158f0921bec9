using System.Collections.Generic;
using System.Drawing;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Fragments;

namespace IXRIRIX.Presentation.X.Views
{
    // Lets the user pick which of several matching CRM records the call belongs to.
    [ViewBehaviour(ViewCreationMethod.SingleOfAType)]
    public class DedupView : BaseTranslatableView
    {
        private const string Title = "Select contact";
        private readonly IViewPresenter _presenter;
        private readonly AddressBookFragment _abFragment;

        public DedupView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            CloseOnEscape = true,
            Resizable = true,
            Title = Title.Translate(),
            Size = new Size(600, 500).ScalingAware(),
            MinSize = new Size(100, 150).ScalingAware(),
            Icon = new RawImage(Branding.Current.GetByteArray("AddressBookWindowIconImage")).ToBufferImage()
        })
        {
            _presenter = presenter;
            _abFragment = new AddressBookFragment(this)
            {
                ShowTel = true
            };
            // The window closes once the chosen record is linked to the call.
            _abFragment.CancelTrayMenu += (sender, args) => Close();
            ApplyCenterLocationOnce();
            LoadHtmlFromResource("Dedup.Dedup.html");
        }

        protected override string OriginalTitle => Title;

        public override IEnumerable<IFragment> Fragments => new IFragment[] { _abFragment };

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.ApplyBranding();
            _abFragment.ApplyBranding();
            Translate();
            Post(() => _presenter.View = this);
        }

        [Callback("close")]
        protected void OnClose()
        {
            Close();
        }
    }
}
