/*
 * Runs OAuth in an 800x600 web window on the UI context. Each URL change is checked by
 * IsAuthFinished against the redirect URI. A match builds the result and closes the window. If the
 * user closes the window first, null is returned.
 */
using System.Threading.Tasks;

using IXRIRIX.Common.Extensions;

using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;


using ImageSet = IXRIRIX.Common.Graphics.ImageSet;

namespace IXRIRIX.Common.X.OAuth
{
	public class XOAuthProvider : DefaultOAuthProvider
	{
		protected override Task<OAuthFormWithFormResult> InnerPerformOAuthWithForm(string addinName, ImageSet addinIcon, string uri, string redirectUri)
		{
			return UiContext.ExecuteUiNonblockingAsync(async () =>
			{
				var wnd = new MyWebWindow.WebWindow(new MyWebWindow.Native.NativeWindowConfiguration
				{
					Size = new System.Drawing.Size(800, 600),
					Title = "Authenticate".Translate(),
					TopMost = true,
				});

				OAuthFormWithFormResult res = null;
				await wnd.ShowUrl(uri, s =>
				{
					if (IsAuthFinished(redirectUri, s, out var purl))
					{
						res = new OAuthFormWithFormResult(purl);
						return true;
					}

					return false;
				});
				return res;
			});
		}
	}
}
