/*
 * Event data carrying a Uri, set at construction and changeable afterwards.
 */
using System;

namespace IXRIRIX.Common.CrmAddin;

public class CallbackHitEventArgs : System.EventArgs
{
    public Uri Uri { get; set; }

    public CallbackHitEventArgs(Uri uri)
        => Uri = uri;
}
