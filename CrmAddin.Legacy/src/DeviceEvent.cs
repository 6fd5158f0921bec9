/*
 * Serializable Request subtype wrapping a single device packet as a string.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class DeviceEvent : Request
    {
        public string Packet { get; set; }
    }
}
