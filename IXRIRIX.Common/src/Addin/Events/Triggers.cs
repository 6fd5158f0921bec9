/*
 * Describes events an add-in can react to. The abstract Trigger carries an Id and a TriggerType
 * fixed by each subclass constructor, and the subclasses add match criteria for buttons, calls,
 * contacts and devices. Every instance first gets a random 32-hex-digit id, which ButtonTrigger
 * then overwrites with a tagged counter, so a button trigger can be recognised from its id alone.
 */
using System;
using System.Threading;
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Addin.Events
{
    /// <summary>
    /// Trigger of an event to react to.
    /// </summary>
    public abstract class Trigger
    {
        /// <summary>
        /// A unique identifier for the trigger.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// The trigger type.
        /// </summary>
        public TriggerType TriggerType { get; }

        protected Trigger(TriggerType triggerType)
        {
            TriggerType = triggerType;
        }
    }

    [Serializable]
    public class ButtonTrigger : Trigger
    {
        private const string ButtonTriggerTag = "ButtonTrigger:";

        public ButtonTrigger() : base(TriggerType.Button)
        {
            // This runs after the base initializer's GUID, replacing it. Interlocked keeps ids
            // distinct across threads; if FirstId is 1000, the next two ids are ButtonTrigger:1001
            // and ButtonTrigger:1002.
            Id = ButtonTriggerTag + Interlocked.Increment(ref FirstId);
        }

        public static bool IsButtonTriggerAction(string id)
        {
            // The prefix test is case-sensitive and culture-sensitive, and a null id throws.
            return id.StartsWith(ButtonTriggerTag);
        }

        /// <summary>
        /// The counter is seeded with the current Unix time in milliseconds, so each process counts
        /// from the clock rather than from zero.
        /// </summary>
        private static long FirstId = DateTimeUtils.GetCurrentUnixTimestampMillis();

        /// <summary>
        /// Label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Icon.
        /// </summary>
        public RawImage Icon { get; set; }
    }

    [Serializable]
    public class CallTrigger : Trigger
    {
        public CallTrigger() : base(TriggerType.Call)
        {
        }

        public CallStateMatch CallState { get; set; }
        public CallDirectionMatch CallDirection { get; set; }
        public CallScopeMatch CallScope { get; set; }
        public string RemoteTel { get; set; }
        public string LocalTel { get; set; }
    }

    [Serializable]
    public class ContactTrigger : Trigger
    {
        public ContactTrigger() : base(TriggerType.Contact)
        {
        }

        public CallDirectionMatch CallDirection { get; set; }
        public ContactEntriesFoundMatch EntriesFound { get; set; }
        public string CrmAddinId { get; set; }
    }

    [Serializable]
    public class DeviceTrigger : Trigger
    {
        public DeviceTrigger() : base(TriggerType.Device)
        {
        }

        public HookStateMatch HookState { get; set; }
        public ForwardingMatch Forwarding { get; set; }
        public DndMatch Dnd { get; set; }
    }
}
