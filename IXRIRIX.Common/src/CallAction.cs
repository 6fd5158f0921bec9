using System;

namespace IXRIRIX.Common
{
    [Flags]
    public enum CallAction
    {
        None = 0,
        Answer = 1 << 0,
        Hangup = 1 << 1,
        Hold = 1 << 2,
        Unhold = 1 << 3,
        Mute = 1 << 4,
        Unmute = 1 << 5,
        Deflect = 1 << 6,
        SendDigits = 1 << 7,
        TransferBlind = 1 << 8,
        TransferConsult = 1 << 9,
        TransferCancel = 1 << 10,
        TransferComplete = 1 << 11,
        Conference = 1 << 12,
        ConferenceStart = 1 << 13,
        RecordSuspend = 1 << 14,
        RecordResume = 1 << 15,
        Reject = 1 << 16,
        TransferToVoiceMail = 1 << 17,
        Pickup = 1 << 18,
        Park = 1 << 19,
        Drop = 1 << 20,
        Swap = 1 << 21
    }
}
