/*
 * Wraps one Daldevan call, keeping the CallDto it was created from and, once an update brings one,
 * the call-queue partition item it belongs to. That first DTO is what later contact DTOs are
 * matched against to tell caller from callee.
 */
using Device.Daldevan.Client;
using Device.Daldevan.Client.DTO;
using Device.Daldevan.Client.WsDto;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using Features = IXRIRIX.Common.Device.Features;

namespace Device.Daldevan
{
    public class DaldevanCall : Call
    {
        protected internal DaldevanCall(Features.ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
            // The constructor requires info.Data to be a CallDto: any other type makes this cast
            // throw.
            InitialDto = (CallDto)info.Data;
        }

        // Returns: 0 if this DTO isn't for a caller/callee; -1 if it's for the caller; 1 if it's for the callee
        public int CheckContactDtoIsCallerOrCalled(CallDto.ContactDto dto)
        {
            // The callee is checked before the caller, so a DTO matching both gives 1. A match is
            // an equal non-null UserId, or else equal DisplayName and PhoneNumber, so a differing
            // UserId can still match on name and phone.
            if (InitialDto.Callee is not null && ((dto.UserId is not null && dto.UserId == InitialDto.Callee.UserId) || (dto.DisplayName == InitialDto.Callee.DisplayName && dto.PhoneNumber == InitialDto.Callee.PhoneNumber))) return 1;
            if (InitialDto.Caller is not null && ((dto.UserId is not null && dto.UserId == InitialDto.Caller.UserId) || (dto.DisplayName == InitialDto.Caller.DisplayName && dto.PhoneNumber == InitialDto.Caller.PhoneNumber))) return -1;
            return 0;
        }

        public DevicePartitionDto.Item? CallQueue { get; private set; }
        public CallDto InitialDto { get; }

        /// <summary>
        /// No call actions are offered for this call type.
        /// </summary>
        public override CallAction Actions => CallAction.None;

        public override UpdateResult Update(CallUpdateInfo info)
        {
            switch (info.Data)
            {
                // Only a partition item is kept here, and it replaces any earlier one. Every
                // update, whatever its data, still goes on to the base class.
                case DevicePartitionDto.Item i: CallQueue = i; break;
            }
            return base.Update(info);
        }
    }
}
