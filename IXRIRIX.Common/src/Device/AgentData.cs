/*
 * Abstract agent settings tied to the owning agent feature, which is fixed at construction;
 * derived classes supply the outgoing-call values and the break reasons.
 */
using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
    public abstract class AgentData
    {
        public IAgentFeature Parent { get; }

        public AgentData(IAgentFeature parent)
        {
            Parent = parent;
        }

        public abstract bool MakeOutgoingCallsAsCallCenter
        {
            get;
        }

        public abstract string CurrentOutgoingDnisName
        {
            get;
        }

        public abstract string CurrentOutgoingDnisServiceUserId
        {
            get;
        }

        /// <summary>
        /// Each entry pairs a break reason ID with its description.
        /// </summary>
        public abstract BreakReasonInfo[] BreakReasons
        {
            get;
        }
    }
}
