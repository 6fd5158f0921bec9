/*
 * Turns account and extension DTOs into display data, contacts and peers for a VeldeDor device.
 * GetNameAndNumberAndId takes the number from the account's CLI service feature, then from Phone1,
 * and uses the branded default country code as a last resort. Each CreateContact builds a contact
 * through the device and outputs an id made of the account id, @ and the proxy. Each ToPeer calls
 * the matching CreateContact and wraps the contact with the device's peer feature and an email.
 */
using Device.VeldeDor.Client.RestDTO;
using Device.VeldeDor.Client.SupplementaryDTO;
using System;
using System.Linq;

using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;

namespace Device.VeldeDor.Client.Extensions
{
    public static class DtoExtensions
    {
        public static (string fullname, string number, string id) GetNameAndNumberAndId(this AccountInfoResponseDto dto)
        {
            // The feature name match ignores case. With no CLI feature the loop below runs over an
            // empty array, so num stays null.
            var feature = dto.Info.ServiceFeatures.FirstOrDefault(f =>
                f.Name.Equals("CLI", StringComparison.OrdinalIgnoreCase));

            var cc = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "+1");

            string num = null;
            // A later display_number attribute overwrites an earlier one, and only the first
            // effective value of each is read.
            foreach (var attr in feature?.Attributes ?? new AccountInfoResponseDto.AttributeDto[] { })
                if (attr.Name == "display_number")
                    num = attr.EffectiveValues[0];

            // Falls back to Phone1, and a number without a leading + gets one, e.g. 15551234
            // becomes +15551234.
            num = (num ?? dto.Info.Phone1).ToSafeString();
            if (!num.StartsWith("+"))
                num = "+" + num;

            // A number that still fails to parse is replaced by the country code string, e.g. +1
            // when branding has none.
            if (!PreparedNumber.TryParseSimpleText(num, out _))
                num = cc;

            // Trim drops the separator space at either end when the first or last name is empty.
            return ((dto.Info.Firstname + " " + dto.Info.Lastname).Trim(), num, dto.Info.Id);
        }

        public static Contact CreateContact(this ExtensionListExtendedItemDto s, VeldeDorDevice device, string proxy, out string id)
        {
            // For account id A and proxy P the id is A@P.
            id = s.Extension.AccountId + "@" + proxy;
            return device.CreateContact(new ContactInfo(
                    s.Extension.Id,
                    string.Join(" ", new[] { s.Extension.Name, s.Extension.LastName }),
                    null)
            { LastName = s.Extension.LastName, InternalInfo = new ContactInfo.InternalContactInfo { Email = s.AccountEmail, GroupId = s.Extension?.PrimaryGroupName } });
        }

        public static Peer ToPeer(this ExtensionListExtendedItemDto s, VeldeDorDevice device, string proxy)
        {
            var c = s.CreateContact(device, proxy, out var id);
            return new Peer(device.PeerFeature(), id, c, 
                null, s.AccountEmail);
        }

        public static Contact CreateContact(this PeerDto s, VeldeDorDevice device, string proxy, out string id)
        {
            id = s.AccountId + "@" + proxy;
            return device.CreateContact(new ContactInfo(
                    s.ExtensionId, s.ExtensionName, null)
            { FirstName = s.Firstname, LastName = s.Lastname, InternalInfo = new ContactInfo.InternalContactInfo { Email = s.Email, GroupId = s.PrimaryGroupName } });
        }

        public static Peer ToPeer(this PeerDto s, VeldeDorDevice device, string proxy)
        {
            var c = s.CreateContact(device, proxy, out var id);
            return new Peer(device.PeerFeature(), id, c, 
                null, s.Email);
        }
    }
}
