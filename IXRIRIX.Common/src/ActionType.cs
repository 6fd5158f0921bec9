using System.ComponentModel;

namespace IXRIRIX.Common
{
    public enum ActionType
    {
        [Description("Run program")]
        RunProgram,
        [Description("Play sound")]
        PlaySound,
        [Description("Show message box")]
        ShowMessageBox,
        [Description("Open web page")]
        OpenWebPage,
        [Description("Run web service")]
        RunWebService,
    }
}
