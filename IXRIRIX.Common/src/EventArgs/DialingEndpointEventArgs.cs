/*
 * Event data carrying one DialingEndpoint, set by the constructor and read-only afterwards.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
    public class DialingEndpointEventArgs : System.EventArgs
    {
        public DialingEndpoint Endpoint { get; }
        public DialingEndpointEventArgs(DialingEndpoint endpoint)
        {
            Endpoint = endpoint;
        }
    }
}
