/*
 * Adapts an ACD disposition code DTO into an Outcome using its code and description, and keeps the
 * DTO itself.
 */
using IXRIRIX.Common.Device;

namespace Device.Xsi
{
    public class XsiOutcome : Outcome
    {
        public Client.ACDCallDispositionCodeDetail Dto { get; }

        public XsiOutcome(XsiCallCenter xsiCallCenter, Client.ACDCallDispositionCodeDetail dto) : base(xsiCallCenter,
            dto.code, dto.description)
        {
            Dto = dto;
        }
    }
}
