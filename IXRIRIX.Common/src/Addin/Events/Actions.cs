/*
 * Defines serializable action descriptions, each a subclass of ActionInfo. Each parameterless
 * constructor passes its matching ActionType to the base, so the type tag is fixed by the class
 * chosen. They carry only data, such as a URL, program and arguments, endpoint, message text or
 * sound file; nothing here carries out an action.
 */
using System;
using IXRIRIX.Common;

namespace IXRIRIX.Common.Addin.Events
{
    /// <summary>
    /// Visit a webpage.
    /// </summary>
    [Serializable]
    public class OpenWebPageActionInfo : ActionInfo
    {
        /// <summary>
        /// The url of the webpage to visit.
        /// </summary>
        public string Url { get; set; }

        public OpenWebPageActionInfo() : base(ActionType.OpenWebPage) { }
    }

    [Serializable]
    public class RunExternalProgramActionInfo : ActionInfo
    {
        public string Parameters { get; set; }
        public string Program { get; set; }

        public RunExternalProgramActionInfo() : base(ActionType.RunProgram) { }
    }

    [Serializable]
    public class RunWebServiceActionInfo : ActionInfo
    {
        /// <summary>
        /// Address of the web service to call.
        /// </summary>
        public string Endpoint { get; set; }

        public RunWebServiceActionInfo() : base(ActionType.RunWebService) { }
    }

    [Serializable]
    public class ShowMessageBoxActionInfo : ActionInfo
    {
        /// <summary>
        /// Holds the message box content as a single string, and the shown code gives it no
        /// structure or checks.
        /// </summary>
        public string Parameters { get; set; }

        public ShowMessageBoxActionInfo() : base(ActionType.ShowMessageBox) { }
    }

    [Serializable]
    public class PlaySoundActionInfo : ActionInfo
    {
        public string FileName { get; set; }

        public PlaySoundActionInfo() : base(ActionType.PlaySound) { }
    }
}
