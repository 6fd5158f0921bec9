/*
 * Shows a message box titled with the translated word "Event", using the parsed Parameters text as
 * its body.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace Addin.Events.Actions
{
    public class ShowMessageBoxActionInfo : ActionInfo
    {
        public ShowMessageBoxActionInfo()
            : base(ActionType.ShowMessageBox)
        {
        }

        public string Parameters { get; set; }

        public override void Execute(BaseEventsAddin addin, CalculatedActionObject actionObject)
        {
            // The message is built before Task.Run, so the action object is read on the calling
            // thread.
            var message = ParseParameters(Parameters, addin.AddinHost, actionObject);
            Task.Run(() => Platform.Current.ShowMessageBox("Event".Translate(), message));
        }
    }
}
