/*
 * Supplies CallHistoryView's title, its single fragment, and content-loaded handling that brands
 * the view and its fragment before connecting the presenter.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Common.Presentation;
using System.Collections.Generic;
using MyWebWindow;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.PerInstance, Restorable = true)]
    public partial class CallHistoryView : BaseTranslatableView
    {
        protected override string OriginalTitle => Title;

        public override IEnumerable<IFragment> Fragments => new IFragment[] { _callHistoryFragment };

        protected override void OnContentLoaded(JavaScriptEventEventArgs e)
        {
            base.OnContentLoaded(e);

            this.ApplyBranding();
            _callHistoryFragment.ApplyBranding();
            // The presenter receives this view only after the content has loaded and branding has
            // been applied.
            _presenter.View = this;
        }
    }
}
