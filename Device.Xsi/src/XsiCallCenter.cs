/*
 * Builds a call center from XSI details, disposition codes and DNIS data, keeping the raw DTOs.
 * When disposition codes or DNIS data are null, outcomes and outgoing numbers become empty arrays.
 * Level is read from the unmodified name, while Name has the special words removed.
 */
namespace Device.Xsi
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Client;
	using IXRIRIX.Common;
	using IXRIRIX.Common.Contacts;
	using IXRIRIX.Common.Device;
	using IXRIRIX.Common.Device.Features;
	using IXRIRIX.Common.Extensions;
	using CallCenter = IXRIRIX.Common.Device.CallCenter;

	public class XsiCallCenter : CallCenter
	{
		private static readonly HashSet<string> SpecialNames = new HashSet<string>(new[] { "Auto Attendant", "Hunt Group", "Call Center" }, StringComparer.OrdinalIgnoreCase);

		public CallCenterDetails CallCenterDetailsDto { get; }
		public Client.ACDCallDispostionCodes DispostionCodesDto { get; }
		public Client.ACDDNIS DnisDto { get; }

		public XsiCallCenter(IAgentFeature parent, string fixedUserId, string name, CallCenterDetails callCenterDetailsDto, UserDetailInfo[] filteredSupervisors, ACDCallDispostionCodes dispostionCodesDto = null, ACDDNIS dnisDto = null) : base(parent, fixedUserId)
		{
			// Level below tests the original name, so stripping words here doesn't affect it.
			Name = name.ReplaceAll(SpecialNames, "").Trim();
			// Basic is checked first, so a name containing both words gets Basic. A name with
			// neither leaves Level unset here.
			if (name.Contains(BasicText, StringComparison.OrdinalIgnoreCase))
			{
				Level = CallCenterLevel.Basic;
			}
			else if (name.Contains(PremiumText, StringComparison.OrdinalIgnoreCase))
			{
				Level = CallCenterLevel.Premium;
			}
			Extension = callCenterDetailsDto.@extension;
			IsLogOffAllowed = callCenterDetailsDto.isLogOffAllowed;
			var outcomes = dispostionCodesDto?.ToOutcomes(this) ?? new Outcome[0];
			Outcomes = outcomes;
			// A default outcome is picked only when the codes are forced. It is the first code
			// flagged isDefault, or null if none is. The cast requires ToOutcomes to return
			// XsiOutcome items.
			if (dispostionCodesDto?.forceUseOfCallDispositionCodes ?? false) DefaultOutcome = outcomes.Cast<XsiOutcome>().FirstOrDefault(f => f.Dto.isDefault);
			OutgoingNumbers = dnisDto?.ToDnisInfos(this).Cast<OutgoingNumber>().ToArray() ?? new OutgoingNumber[0];
			PhoneNumber = callCenterDetailsDto.phoneNumber;
			// filteredSupervisors must not be null.
			Supervisors = filteredSupervisors.Select(s => s.CreateContact(parent.Device)).ToArray();

			CallCenterDetailsDto = callCenterDetailsDto;
			DispostionCodesDto = dispostionCodesDto;
			DnisDto = dnisDto;
		}

		private const string BasicText = "Basic";
		private const string PremiumText = "Premium";
	}
}
