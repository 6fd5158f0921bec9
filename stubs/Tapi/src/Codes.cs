// Stand-in for the TAPI codes a service provider reports: errors, call states and the capability flags it fills in.
using System;

namespace Tapi
{
    public enum LINEERR { NONE = 0, INIFILECORRUPT = unchecked((int)0x8000001E), NOMEM = unchecked((int)0x80000044), OPERATIONUNAVAIL = unchecked((int)0x80000048), STRUCTURETOOSMALL = unchecked((int)0x8000004D) }

    [Flags] public enum LINECALLSTATE : uint { IDLE = 1, OFFERING = 2, ACCEPTED = 4, DIALTONE = 8, DIALING = 0x10, RINGBACK = 0x20, BUSY = 0x40, SPECIALINFO = 0x80, CONNECTED = 0x100, PROCEEDING = 0x200, ONHOLD = 0x400, CONFERENCED = 0x800, ONHOLDPENDCONF = 0x1000, ONHOLDPENDTRANSFER = 0x2000, DISCONNECTED = 0x4000, UNKNOWN = 0x8000 }
    [Flags] public enum LINEADDRCAPFLAGS : uint { ORIGOFFHOOK = 0x20, DIALED = 0x20000 }
    [Flags] public enum LINEADDRESSMODE : uint { ADDRESSID = 1, PHONENUMBER = 2 }
    public enum LINEADDRESSSHARING : uint { PRIVATE = 1 }
    [Flags] public enum LINEADDRFEATURE : uint { FORWARD = 1, MAKECALL = 2, PICKUP = 4 }
    [Flags] public enum LINEBEARERMODE : uint { VOICE = 1 }
    [Flags] public enum LINECALLFEATURE : uint { ANSWER = 4, BLINDTRANSFER = 8, COMPLETETRANSF = 0x20, DIAL = 0x40, DROP = 0x80, GENERATEDIGITS = 0x100, HOLD = 0x400, MONITORDIGITS = 0x1000, REDIRECT = 0x8000, SETUPCONF = 0x40000, SETUPTRANSFER = 0x80000, SWAPHOLD = 0x100000, UNHOLD = 0x200000 }
    [Flags] public enum LINECALLINFOSTATE : uint { APPSPECIFIC = 0x40, CALLID = 0x80, NUMMONITORS = 0x8, NUMOWNERINCR = 0x2, NUMOWNERDECR = 0x4, MEDIAMODE = 0x10, CALLERID = 0x8000, CALLEDID = 0x10000 }
    [Flags] public enum LINECALLPARTYID : uint { NAME = 8, ADDRESS = 0x10 }
    [Flags] public enum LINEDEVSTATE : uint { OPEN = 0x800, CLOSE = 0x1000, REINIT = 0x40000, TRANSLATECHANGE = 0x80000 }
    [Flags] public enum LINEDEVSTATUSFLAGS : uint { CONNECTED = 1, INSERVICE = 4 }
    [Flags] public enum LINEDISCONNECTMODE : uint { NORMAL = 1, BUSY = 4, BLOCKED = 0x1000 }
    [Flags] public enum LINEFEATURE : uint { FORWARD = 0x2, MAKECALL = 0x8, FORWARDDND = 0x4000 }
    public enum LINEFORWARDMODE : uint { UNCOND = 1 }
    [Flags] public enum LINEMEDIAMODE : uint { INTERACTIVEVOICE = 4 }
    [Flags] public enum LINESTRINGFORMAT : uint { ASCII = 1, UNICODE = 4 }

    public static class LINECALLDEVSPECIFIC
    {
        public const int ONHOOKPRIV = 1;
    }

    // The callbacks TAPI hands the provider: request completions and line/call events.
    public delegate void AsyncCompletion_Delegate(uint dwRequestID, uint lResult);
    public delegate void LineEvent_Delegate(nint htLine, nint htCall, uint dwMsg, nint dwParam1, nint dwParam2, nint dwParam3);
}
