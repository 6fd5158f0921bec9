/*
 * Turns a configuration item into short display strings, one for its trigger and one for its
 * action's main parameter. Each method switches on the runtime type and falls back to ToString for
 * other types.
 */
using System;
using IXRIRIX.Common.Addin.Events;
using static IXRIRIX.Common.Addin.Events.Configuration;

namespace Addin.Events
{
    public class Utils
    {
        public static string GetTriggerName(Item item)
        {
            switch (item.Trigger)
            {
                case CallTrigger ct:
                    // Only the call state is shown; the direction, scope and number filters of a
                    // call trigger are omitted.
                    return String.Format("Call -> {0}", ct.CallState);

                case DeviceTrigger dt:
                    return String.Format("Device -> Hook state: {0}, Do not disturb: {1}", dt.HookState, dt.Dnd);

                case ContactTrigger cotact:
                    return String.Format("Contact -> Call direction: {0}", cotact.CallDirection);

                default:
                    // A null Trigger matches no type pattern and lands here, where ToString
                    // throws.
                    return item.Trigger.ToString();
            }
        }

        public static string GetParametersName(Item item)
        {
            switch (item.Action)
            {
                case RunExternalProgramActionInfo re:
                    // Joined by one space, so empty Parameters leaves the program name followed by
                    // a space.
                    return re.Program + " " + re.Parameters;

                case PlaySoundActionInfo ps:
                    return "Sound: " + ps.FileName;

                case RunWebServiceActionInfo rw:
                    return rw.Endpoint;

                case ShowMessageBoxActionInfo sm:
                    return sm.Parameters;

                case OpenWebPageActionInfo ow:
                    return ow.Url;

                default:
                    return item.Action.ToString();
            }
        }
    }
}
