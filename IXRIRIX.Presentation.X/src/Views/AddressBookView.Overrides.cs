/*
 * On content load the address book window applies branding to itself and its single fragment,
 * attaches to the presenter and translates. A language change reloads that fragment through a
 * posted call, and Fragments reports only it.
 */
using MyWebWindow;
using System.Collections.Generic;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.X.Extensions;

namespace IXRIRIX.Presentation.X.Views
{
	[ViewBehaviour(ViewCreationMethod.OnUiRequest, Restorable = true)]
	public partial class AddressBookView : BaseTranslatableView
	{
		protected override string OriginalTitle => Title;
		protected override void OnContentLoaded(JavaScriptEventEventArgs e)
		{
			base.OnContentLoaded(e);
			this.ApplyBranding();
			_abFragment.ApplyBranding();
			_presenter.View = this;
			Translate();
		}

		protected override void OnLanguageChanged(object sender, System.EventArgs e)
		{
			base.OnLanguageChanged(sender, e);

			this.Post(() =>
			{
				_abFragment.Reload();
			});
		}

		public override IEnumerable<IFragment> Fragments => new IFragment[] { _abFragment };
	}
}
