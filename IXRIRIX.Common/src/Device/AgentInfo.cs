/*
 * Immutable record pairing an agent ID with its call center and an IsSelf flag, all fixed by the
 * constructor.
 */
namespace IXRIRIX.Common.Device
{
    public class AgentInfo
    {
        public AgentInfo(CallCenter callCenter, string agentId, bool isSelf)
        {
            CallCenter = callCenter;
            AgentId = agentId;
            IsSelf = isSelf;
        }

        public CallCenter CallCenter { get; }

        public string AgentId { get; }

        public bool IsSelf { get; }
    }
}
