/*
 * Turns service DTOs into the device layer's types. It classifies call events and maps device
 * entries and call contacts to Contact objects, reusing the device owner's contact when the
 * identifiers match.
 */
using Device.Daldevan.Client;
using Device.Daldevan.Client.DTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;

namespace Device.Daldevan.Extensions
{
    internal static class DtoExtensions
    {
        public static bool IsNormalCall(this Client.WsDto.CallDto dto)
        {
            return dto.Callee != null && dto.Caller != null;
        }

        public static Contact CreateContact(this DevicePartitionDto.Item dto, IDevice device)
        {
            // When IdOnTelSys equals the owner's ForeignId, the existing owner contact is
            // returned; otherwise a new contact is built from the number, description and that ID.
            return device.OwnerContactExt.ForeignId == dto.IdOnTelSys
                ? device.OwnerContactExt
                : device.CreateContact(new ContactInfo(dto.DeviceNumber, dto.Description, dto.IdOnTelSys));
        }

        /// <summary>
        /// This is mainly to differentiate between silent intercepts and normal calls
        /// </summary>
        public static CallDirection GetCallDirection(this Client.WsDto.CallDto dto, string currentUserId)
        {
            if (dto.IsNormalCall())
            {
                // Outgoing when the caller is the current user, e.g. Caller.UserId "u1" with
                // currentUserId "u1"; any other normal call counts as incoming.
                return dto.Caller.UserId == currentUserId ? CallDirection.Outgoing : CallDirection.Incoming;
            }

            return CallDirection.Unknown;
        }

        public static Contact CreateContact(this Client.WsDto.CallDto.ContactDto dto, IDevice device)
        {
            return device.OwnerContactExt.ForeignId == dto.UserId
                ? device.OwnerContactExt
                : device.CreateContact(new ContactInfo(dto.PhoneNumber, dto.DisplayName, dto.UserId));
        }
    }
}
