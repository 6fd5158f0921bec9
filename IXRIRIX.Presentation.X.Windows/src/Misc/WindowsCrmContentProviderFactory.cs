/*
 * Chooses how CRM configuration content is shown. Legacy configurations, and non-legacy content
 * that reports unsupported controls, are replaced by a single "Configure..." button. That button
 * opens ContentForm as a modal dialog filled from the configuration. All other content comes from
 * the base factory unchanged.
 */
using System.Linq;
using System.Windows.Forms;

using IXRIRIX.Presentation.X.Misc;

namespace IXRIRIX.Presentation.X.Windows.Misc
{
	using MyWebWindow;

	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Windows.Extensions;
	using IXRIRIX.Common.X.ConfigContent;
	using IXRIRIX.Common.X.Extensions;

	public class WindowsCrmContentProviderFactory : XNewCrmContentProviderFactory
	{
		public override ICrmContent CreateContent(string title, bool isLegacy, ICrmConfiguration config)
		{
			if (isLegacy)
			{
				return new FallbackOrLegacyCrmContent(title, config);
			}

			// The base result is checked first; if it is an XCrmContent with unsupported controls,
			// it is discarded and the fallback is used instead.
			var o = base.CreateContent(title, false, config);
			if (o is XCrmContent xcc && xcc.HasUnsupportedControls)
			{
				return new FallbackOrLegacyCrmContent(title, config);
			}

			return o;
		}

		private class FallbackOrLegacyCrmContent : XCrmContent
		{
			private readonly string _title;
			private readonly ICrmConfiguration _config;

			public FallbackOrLegacyCrmContent(string title, ICrmConfiguration config) : base(title, new[]
			{
				ContentElement.CreateWithNewId("Button").WithTitle("Configuration").WithText("Configure...").CreateWrapper()
			})
			{
				this._title = title;
				this._config = config;
			}

			/// <summary>
			/// The constructor passes exactly one element, so First is that button.
			/// </summary>
			private ContentElementWrapper ConfigureButton => Controls.First();

			public override void Load(WebWindow parent)
			{
				// Each click builds a new dialog titled with the content title and disposes it
				// once ShowDialog returns.
				ConfigureButton.ButtonClick += (sender, args) =>
				{
					using (var ccf = new ContentForm())
					{
						ccf.Text = Title;
						ccf.PopulateConfig(_config);
						ccf.ShowDialog();
					}
				};

				base.Load(parent);
			}
		}
	}
}
