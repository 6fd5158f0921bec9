/*
 * Event arguments naming a popup's target url; handlers may set Cancel or change TargetUrl.
 */
using System;

namespace MyWebWindow
{
    public class PopupEventArgs : EventArgs
    {
        public PopupEventArgs(string targetUrl)
        {
            TargetUrl = targetUrl;
        }

        public bool Cancel { get; set; }

        public string TargetUrl { get; set; }
    }
}
