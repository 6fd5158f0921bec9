/*
 * Builds an immutable outcome entry for a call center, copying the outcome's id and description
 * and recording whether it is the default choice.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Models
{
    public class OutcomeModel
    {
        private OutcomeModel(CallCenterModel callCenter, Outcome outcome, bool isDefault)
        {
            IsDefault = isDefault;
            OutcomeId = outcome.Id;
            CallCenter = callCenter;
            Description = outcome.Description;
        }

        public string Description { get; }

        public string OutcomeId { get; }

        public CallCenterModel CallCenter { get; }

        public bool IsDefault { get; }


        /// <summary>
        /// The constructor is private, so every instance comes from here; isDefault is false unless
        /// passed.
        /// </summary>
        public static OutcomeModel FromOutcome(CallCenterModel callCenter, Outcome outcome, bool isDefault = false)
        {
            return new OutcomeModel(callCenter, outcome, isDefault);
        }
    }
}
