namespace Addin.Bluetooth.Engine.Windows.Device.HFP.Common
{
    // The <stat> of a +CLCC line (HFP 1.7, 4.32.1).
    public enum CallStatus
    {
        Active = 0,
        Held = 1,
        Dialing = 2,
        Alerting = 3,
        Incoming = 4,
        Waiting = 5,
        CallHeld = 6
    }
}
