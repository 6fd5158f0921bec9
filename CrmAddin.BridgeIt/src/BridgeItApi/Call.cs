/*
 * Call is the JSON body that SendEventAsync posts or patches. Its public properties are serialized
 * in camelCase, so CallId is sent as "callId". CallDirection and CallDisconnectReason hold the
 * string values used for Direction and DisconnectReason.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using System;

    using Newtonsoft.Json;

    using IXRIRIX.Common;
    using IXRIRIX.Domain.Models;

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Call
    {
        public string CallId { get; set; }

        public string Provider { get; set; }

        public string ClientId { get; set; }

        public DateTime OccurredAt { get; set; }

        public string Status { get; set; }

        public string DisconnectReason { get; set; }

        public string Direction { get; set; }

        public bool External { get; set; }

        public string CallOrigin { get; set; }

        public string CallDestination { get; set; }

        /// <summary>
        /// Being internal, Json.NET leaves it out of the serialized body by default; in the code
        /// here it appears only in ToString.
        /// </summary>
        internal bool Answered { get; set; }

        /// <summary>
        /// Log-friendly summary, traced by SendEventAsync before each send.
        /// </summary>
        public override string ToString() =>
            $"Call {CallId} [{Direction}; {(External ? "External" : "Not External")}; From {CallOrigin}; To {CallDestination}; At {OccurredAt}; {Status} ({DisconnectReason ?? "no disconnect reason"}); {(Answered ? "Answered" : "Unanswered")}]";
    }

    internal static class CallDirection
    {
        internal const string Inbound = "INBOUND";
        internal const string Outbound = "OUTBOUND";
    }

    internal static class CallDisconnectReason
    {
        internal const string None = "NONE";
        internal const string NoAnswer = "NO_ANSWER";
        internal const string Busy = "BUSY";
        internal const string Rejected = "REJECTED";
        internal const string InvalidNumber = "INVALID_NUMBER";

        /// <summary>
        /// Only Disconnected ("NONE") and Busy ("BUSY") map; every other state gives null, so the
        /// remaining reasons are never produced here.
        /// </summary>
        internal static string GetDisconnectReason(MergedCallModel call)
        {
            switch (call.CallState)
            {
                case CallState.Disconnected:
                    return None;
                case CallState.Busy:
                    return Busy;
                default:
                    return null;
            }
        }
    }
}
