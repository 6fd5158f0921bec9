/*
 * Builds an immutable outgoing-number entry tied to a call center by copying the id, description
 * and prepared phone number out of an OutgoingNumber.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Models
{
    public class OutgoingNumberModel
    {
        private OutgoingNumberModel(CallCenterModel callCenterModel, OutgoingNumber number)
        {
            CallCenter = callCenterModel;
            Id = number.Id;
            Description = number.Description;
            PhoneNumber = number.Number;
        }

        public CallCenterModel CallCenter { get; }

        public PreparedNumber PhoneNumber { get; }

        public string Description { get; }

        public string Id { get; }

        /// <summary>
        /// The constructor is private, so this factory is the only way to create an instance; the
        /// source number's fields are read once, at creation.
        /// </summary>
        public static OutgoingNumberModel FromOutgoingNumber(CallCenterModel callCenter, OutgoingNumber number)
        {
            return new OutgoingNumberModel(callCenter, number);
        }
    }
}
