/*
 * Starts an external program with parameters built from placeholders. Nothing runs when Program is
 * null or empty.
 */
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace Addin.Events.Actions
{
    public class RunExternalProgramActionInfo : ActionInfo
    {
        public RunExternalProgramActionInfo()
            : base(ActionType.RunProgram)
        {

        }

        public string Parameters { get; set; }
        public string Program { get; set; }

        public override void Execute(BaseEventsAddin addin, CalculatedActionObject actionObject)
        {
            Logger.Trace("");
            if (!Program.IsNullOrEmpty())
            {
                // Only Parameters is parsed, so each inserted value arrives quoted; the Program
                // path is passed as entered.
                Platform.Current.RunApp(Program, ParseParameters(Parameters, addin.AddinHost, actionObject));
            }
        }
    }
}
