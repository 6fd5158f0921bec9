using IXRIRIX.Common.Device;

namespace Device.Xsi
{
    // Outgoing number of a call centre backed by a DNIS entry, keeping its source detail in Dto.
    public class XsiOutgoingNumber : OutgoingNumber
    {
        public Client.ACDDNISInfo Dto { get; }

        private XsiOutgoingNumber(XsiCallCenter callCenter, string name, Client.ACDDNISInfo dto, string number) : base(callCenter, dto.name, name, number)
        {
            Dto = dto;
        }

        // A DNIS entry without a phone number or extension can't be dialled out from.
        public static bool TryParse(XsiCallCenter callCenter, string name, Client.ACDDNISInfo dto, out XsiOutgoingNumber result)
        {
            var number = string.IsNullOrEmpty(dto?.phoneNumber) ? dto?.extension : dto.phoneNumber;
            result = string.IsNullOrEmpty(number) ? null : new XsiOutgoingNumber(callCenter, name, dto, number);
            return result != null;
        }
    }
}
