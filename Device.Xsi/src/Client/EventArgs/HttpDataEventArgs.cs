/*
 * Event arguments carrying one string of data, fixed when created.
 */
using System;

namespace Device.Xsi.Client.EventArgs
{
  public class HttpDataEventArgs : System.EventArgs
    {
        public HttpDataEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; }
    }
}
