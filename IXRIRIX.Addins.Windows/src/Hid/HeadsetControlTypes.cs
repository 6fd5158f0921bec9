namespace IXRIRIX.Addins.Windows.Hid
{
    // What a headset button asks of the phone.
    public enum HeadsetControlTypes
    {
        AnswerCall,
        HangupCall,
        RejectCall,
        MakeCall,
        Mute,
        UnMute
    }
}
