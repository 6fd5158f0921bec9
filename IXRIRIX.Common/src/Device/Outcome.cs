/*
 * Immutable record of an outcome's id and description together with the call center it belongs to.
 */
namespace IXRIRIX.Common.Device
{
    public class Outcome
    {
        public Outcome(CallCenter callCenter, string id, string description)
        {
            CallCenter = callCenter;
            Id = id;
            Description = description;
        }

        public CallCenter CallCenter { get; }
        public string Id { get; }
        public string Description { get; }
    }
}
