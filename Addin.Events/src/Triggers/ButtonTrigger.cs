/*
 * Trigger fired from a user button. Its Id carries a fixed prefix, so button-originated ids can be
 * recognised by their text alone.
 */
using IXRIRIX.Common.Utils;

namespace Addin.Events.Triggers
{
    [System.Serializable]
    public class ButtonTrigger : Trigger
    {
        private const string ButtonTriggerTag = "ButtonTrigger:";

        public ButtonTrigger()
            : base(TriggerType.Button)
        {
            // Replaces the GUID id from the base class with the prefix plus the current Unix time
            // in milliseconds.
            Id = ButtonTriggerTag + DateTimeUtils.GetCurrentUnixTimestampMillis();
        }

        public static bool IsButtonTriggerAction(string id)
        {
            return id.StartsWith(ButtonTriggerTag);
        }

        public string Label { get; set; }
    }
}
