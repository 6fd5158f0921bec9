using System;
using System.Collections.Generic;
using IXRIRIX.Common.Contacts;

namespace IXRIRIX.Common.Device
{
    // One report from a device about a call, applied by CallHub.UpdateCall through Call.Update.
    public class CallUpdateInfo
    {
        public CallUpdateInfo(string hostId, CallState state)
        {
            HostId = hostId;
            State = state;
        }

        public string HostId { get; }
        public CallState State { get; }
        public CallDirection Direction { get; set; }
        public Contact Caller { get; set; }
        public Contact Called { get; set; }
        public bool IsCallerOwner { get; set; }
        public bool IsCalledOwner { get; set; }
        public Contact[] Participants { get; set; }
        public Sounds Sound { get; set; }
        public bool? IsMuted { get; set; }
        public DateTime? StartTimeUtc { get; set; }
        public string Outcome { get; set; }
        public Contact AcdGroup { get; set; }
        public string AcdGroupId { get; set; }
        public string EndpointAdd { get; set; }
        public string EndpointRemove { get; set; }
        public string EndpointReplace { get; set; }
        public Dictionary<string, string> CustomDataAddOrUpdate { get; set; }
        // Device-specific state carried along with the update.
        public object Data { get; set; }

        public override string ToString() => $"HostId: {HostId} State: {State} Direction: {Direction}";
    }
}
