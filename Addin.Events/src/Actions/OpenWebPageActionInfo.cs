/*
 * Opens the configured URL in the browser after filling its placeholders. The URL is opened only
 * if the result parses as an absolute URI; otherwise the action does nothing.
 */
using System;
using IXRIRIX.Common.Platform;

namespace Addin.Events.Actions
{
    public class OpenWebPageActionInfo : ActionInfo
    {
        public OpenWebPageActionInfo()
            : base(ActionType.OpenWebPage)
        {
        }

        public string Url { get; set; }

        public override void Execute(BaseEventsAddin addin, CalculatedActionObject actionObject)
        {
            if (Uri.TryCreate(ParseParameters(Url, addin.AddinHost, actionObject), UriKind.Absolute, out var uri))
            {
                Platform.Current.OpenUrlInBrowser(uri.ToString());
            }
        }
    }
}
