/*
 * Holds the JSON payload sent for one call event, built from a merged call model, together with a
 * flag that limits each call to a single connected event.
 */
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace CrmAddin.MobileServiceCloud
{
	[JsonObject]
	internal class MobileServiceCloudCall
	{
		internal const string OutboundDirection			= "outbound";
		internal const string InboundDirection			= "Inbound";
		internal const string ConnectedEventType		= "Answered";
		internal const string DisconnectedEventType	= "Disconnected";

		/// <summary>
		/// Used only to log the source model, so its enums appear as names.
		/// </summary>
		private static JsonConverter _converter		= new Newtonsoft.Json.Converters.StringEnumConverter();

		public string Id				{ get; }
		public string EventType		{ get; set; }
		public string PhoneNumber	{ get; set; }
		public string PhoneReferrer	{ get; set; }
		public string PhoneExtension	{ get; set; }
		public string Direction		{ get; set; }

		/// <summary>
		/// Json.NET serializes public properties by default, so this internal flag stays out of the
		/// payload.
		/// </summary>
		internal bool SentConnectedEvent	{ get; set; }

		internal MobileServiceCloudCall(MergedCallModel call)
		{
			Id						= call.Id;

			PhoneNumber			= call.RemoteParty?.DialString;
			PhoneReferrer		= call.LocalParty?.Ddi ?? call.LocalParty?.DialString ?? "";
			// Any direction other than outgoing, including internal calls, is labelled inbound.
			Direction			= call.Direction == CallDirection.Outgoing ? OutboundDirection : InboundDirection;

			Logger.Debug($"Created Mobile Service Cloud call:\r\n{JsonConvert.SerializeObject(this, Formatting.Indented)}\r\n\tfrom Merged Call Model:\r\n{JsonConvert.SerializeObject(call, Formatting.Indented, _converter)}");
		}
	}
}
