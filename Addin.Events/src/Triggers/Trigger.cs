/*
 * Base for all triggers, with a type fixed at construction and a GUID id in N format that
 * subclasses may overwrite.
 */
namespace Addin.Events.Triggers
{
    public abstract class Trigger
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString("N");
        public TriggerType TriggerType { get; }

        protected Trigger(TriggerType triggerType)
        {
            TriggerType = triggerType;
        }
    }
}
