/*
 * Builds user-facing text for calls: a translated subject and body for a callback email from a
 * merged call, and a status string chosen from the hook state, with availability as the fallback.
 */
using System.Text;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Utils
{	
	public static class TextUtils
	{
		public static string GetCallbackEmailSubject(MergedCallViewModel call)
		{
			return (TranslatedString)"Callback request";
		}
		public static string GetCallbackEmailBody(MergedCallViewModel call)
		{
			var sb = new StringBuilder();
			// Time and date both come from the call start, using the short formats of the current
			// culture.
			sb.AppendLine($"{(TranslatedString)"Time"}: " + call.Start.ToShortTimeString());
			sb.AppendLine($"{(TranslatedString)"Date"}: " + call.Start.ToShortDateString());
			var caller = call.Caller;
			if (caller != null)
			{
				// Of the computed aka outputs, only name and company are written; the phone line
				// reads caller.Number directly.
				caller.CalcAkaString(Branding.General.ShowAka.Value, out string name, out string firstName, out string company, out string number, out string assistant);
				sb.AppendLine();
				sb.AppendLine((TranslatedString)"Caller's details:");
				sb.AppendLine();
				sb.AppendLine($"{(TranslatedString)"Name"}: {name}");
				sb.AppendLine($"{(TranslatedString)"Company"}: {company}");					
				sb.AppendLine($"{(TranslatedString)"Phone number"}: {caller.Number}");					
			}

			return sb.ToString();
		}
		public static string GetTextForHookStateAndAvailability(HookState hs, AvailabilityPair? ap, bool canUseAvailability = true, string fallbackValue = null)
		{
			// Active call states take precedence over availability and return fixed English
			// literals.
			switch (hs)
			{
				case HookState.InCall:
					return "In a call";
				case HookState.Held:
					return "Call on hold";
				case HookState.Ringing:
					return "Ringing call";
				default:
					// For idle states, absence text wins, then the availability description.
					// Availability.None yields fallbackValue, so an empty absence text with None
					// returns fallbackValue.
					if (canUseAvailability && ap != null)
					{
						return ap.Value.AbsenceText.IsNullOrEmpty() ? (ap.Value.Availability == Availability.None ? fallbackValue : ap.Value.Availability.GetDescription()) : ap.Value.AbsenceText;
					}
					else
						return fallbackValue;
			}
		}
	}
}
