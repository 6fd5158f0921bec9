namespace IXRIRIX.Common.Presentation
{
    public enum CommonAction
    {
        Navigate,
        Browser,
        Website,
        Email,
        SendMail,
        Help,
        ResetProductCode,
        ReleaseLicense,
        ChangePassword,
        MakeCall,
        TransferCall,
        ConferenceStart,
        PickupCall,
        Restore,
        Relogin,
        Logout,
        Quit
    }
}
