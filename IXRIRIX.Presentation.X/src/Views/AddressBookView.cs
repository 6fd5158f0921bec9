/*
 * Runs a resizable address-book window that hosts one address-book fragment with phone numbers
 * shown. The constructor centers the window and loads its page; after the page loads, window and
 * fragment are branded and translated, and the presenter receives the view on a posted callback. A
 * language change reloads the fragment's data, also on a posted callback.
 */
using System;
using System.Collections.Generic;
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
using IXRIRIX.Domain;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.X.Extensions;
namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.SingleOfAType, Restorable = true)]
    public class AddressBookView : BaseTranslatableView
    {
        private readonly IViewPresenter _presenter;
        private readonly Fragments.AddressBookFragment _abFragment;
        private const string Title = "Address Book";
        public AddressBookView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            CloseOnEscape = true,
            Resizable = true,
            Title = Title.Translate(),
            Size = new Size(800, 600).ScalingAware(),
            MinSize = new Size(100, 150).ScalingAware(),
            Icon = new RawImage(Branding.Current.GetByteArray("AddressBookWindowIconImage")).ToBufferImage()
        })
        {
            _presenter = presenter;
            _abFragment = new Fragments.AddressBookFragment(this)
            {
                ShowTel = true
            };
            ApplyCenterLocationOnce();
            LoadHtmlFromResource("AddressBook.AddressBook.html");
        }
        protected override string OriginalTitle => Title;
        protected override void OnLoaded(MyWebWindow.JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.ApplyBranding();
            _abFragment.ApplyBranding();
            Translate();
            // Posted so the presenter attaches after the load handlers have finished.
            Post(() => _presenter.View = this);
        }
        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            base.OnLanguageChanged(sender, e);
            // The base handler runs first, then the fragment reload is queued behind it.
            Post(() => _abFragment.Reload());
        }
        /// <summary>
        /// Returns a new array on each call, holding the single fragment.
        /// </summary>
        public override IEnumerable<IFragment> Fragments => new[] { _abFragment };
    }
}
