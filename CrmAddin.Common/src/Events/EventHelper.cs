using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Common.Events
{
	/// <summary>
	/// Filters calls against the pop-up settings. The string values must match those offered in
	/// EventsConfigHelper.
	/// </summary>
	public static class EventHelper
	{
		/// <summary>
		/// Check whether the call is in one of the reported call states.
		/// </summary>
		/// <returns>True if the call is approved for processing.</returns>
		public static bool StateWanted(MergedCallModel call, IEnumerable<string> wantedStates)
		{
			switch (call.CallState)
			{
				// These statuses all imply the call is still ringing, whether actively or not.
				case CallState.Ringing:
				case CallState.Network:
				case CallState.Ringback:
				case CallState.Dialback:
					{
						return wantedStates.Contains("Ringing");
					}
				case CallState.Connected:
					{
						return wantedStates.Contains("Connected");
					}
				// Hanged-up can be either completed or missed -- if any individual call model has
				// reported an 'answered' status, we assume the call was completed.
				case CallState.Disconnected:
				case CallState.Busy:
					{
						return wantedStates.Contains(
							call.Calls.Any(c => c.IsAnswered) ? "Completed" : "Missed");
					}
				// Any other state never passes, whatever is selected.
				default:
					{
						return false;
					}
			}
		}

		/// <summary>
		/// Check whether the call's direction matches the wanted direction setting.
		/// </summary>
		/// <returns>True if the call is approved for processing.</returns>
		public static bool DirectionWanted(CallDirection callDirection, string wantedDirection)
		{
			switch (wantedDirection)
			{
				case "None":
					{
						return false;
					}
				case "Inbound":
					{
						return callDirection == CallDirection.Incoming;
					}
				case "Outbound":
					{
						return callDirection == CallDirection.Outgoing;
					}
				case "All":
					{
						return true;
					}
				default:
					{
						return false;
					}
			}
		}

		/// <summary>
		/// Check whether the call's reported scope (Internal or External) fits the addin's scope settings.
		/// </summary>
		/// <returns>True if the call is approved for processing.</returns>
		public static bool ScopeWanted(CallDirection callDirection, string wantedScope)
		{
			switch (wantedScope)
			{
				case "All":
					{
						return true;
					}
				case "Internal":
					{
						return callDirection == CallDirection.Internal;
					}
				case "External":
					{
						return callDirection != CallDirection.Internal;
					}
				default:
					{
						return false;
					}
			}
		}

		/// <summary>
		/// Check whether the incoming call is of an approved state to be processed by the addin.
		/// </summary>
		/// <returns>True if the call matches the addin's event settings, false if not.</returns>
		public static bool PassesEventConfig(EventSettings settings, MergedCallModel call)
		{
			// A null CallTypes throws here.
			if (!EventHelper.StateWanted(call, settings.CallTypes)) { return false; }

			if (!EventHelper.DirectionWanted(call.Direction, settings.Direction)) { return false; }

			if (!EventHelper.ScopeWanted(call.Direction, settings.Scope)) { return false; }

			return true;
		}

		/// <summary>
		/// Check whether the given call direction is matched in our allowed directions.
		/// </summary>
		public static bool DirectionWantedEx(this IEnumerable<string> allowedDirections, CallDirection direction)
		{
			string target = "";
			switch (direction)
			{
				case CallDirection.None:
					{
						target = "No direction";
						break;
					}
				case CallDirection.Internal:
					{
						target = "Internal (any direction)";
						break;
					}
				case CallDirection.Incoming:
					{
						target = "External inbound";
						break;
					}
				case CallDirection.Outgoing:
					{
						target = "External outbound";
						break;
					}
				case CallDirection.Meeting:
					{
						target = "Meeting";
						break;
					}
				case CallDirection.Unknown:
					{
						target = "Unknown";
						break;
					}
			}

			return allowedDirections.Contains(target);
		}
	}
}
