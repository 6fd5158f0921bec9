/*
 * Call history window: a single, restorable view that loads a packaged HTML page and hosts one
 * call history fragment. The constructor takes its window size, minimum size and icon from
 * branding. It centers the window once. After the page reports loaded, the view and its fragment
 * are branded, and the view is then handed to the presenter.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Fragments;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour( ViewCreationMethod.SingleOfAType, Restorable = true )]
    public partial class CallHistoryView : BaseTranslatableView
    {
        private readonly IViewPresenter _presenter;
        private readonly CallHistoryFragment _callHistoryFragment;
        /// <summary>
        /// This constant hides the inherited Title property inside this class. The window itself
        /// gets the translated text, and OriginalTitle returns the untranslated constant.
        /// </summary>
        private new const string Title = "Call History";

        public CallHistoryView( IViewPresenter presenter ) : base( new NativeWindowConfiguration()
        {
            CloseOnEscape = true,
            Resizable = true,
            Title = Title.Translate(),
            Size = new System.Drawing.Size( 800, 600 ).ScalingAware(),
            MinSize = Branding.Current.Get<UcSizeF>( "CallHistoryWindowMinSize" )
                .ToSize()
                .ScalingAware(),
            Icon = new RawImage( Branding.Current.GetByteArray( "CallHistoryWindowIconImage" ) )
                .ToBufferImage()
        } )
        {
            LoadHtmlFromResource( "CallHistory.CallHistory.html" );
            _presenter = presenter;
            // The fragment is created against this view before the page has loaded. It is branded
            // later, in OnLoaded.
            _callHistoryFragment = new CallHistoryFragment( this, false );

            this.ApplyCenterLocationOnce();
        }

        protected override string OriginalTitle
        {
            get { return Title; }
        }

        public override IEnumerable<IFragment> Fragments
        {
            get
            {
                // A new one-element array is built on every read, but it always holds the same
                // fragment instance.
                return new IFragment[] { _callHistoryFragment };
            }
        }

        protected override void OnLoaded( JavaScriptEventEventArgs e )
        {
            base.OnLoaded( e );
            // Branding waits until the page has loaded, so the page exists by the time the view
            // and fragment are branded.
            this.ApplyBranding();
            _callHistoryFragment.ApplyBranding();
            // The presenter receives the view only after loading and branding, so it never sees a
            // view whose page is not ready.
            _presenter.View = this;
        }
    }
}
