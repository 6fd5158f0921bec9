/*
 * Break reason built from an XSI unavailable-code detail, keeping that detail.
 */
namespace Device.Xsi
{
	using IXRIRIX.Common.Device;
	using Client;

	public class XsiBreakReasonInfo : BreakReasonInfo
	{
		public Client.ACDAgentUnavailableCodeDetail Dto { get; }

		public XsiBreakReasonInfo(ACDAgentUnavailableCodeDetail dto) : base(dto.code, dto.description) {
			Dto = dto;
		}
	}
}
