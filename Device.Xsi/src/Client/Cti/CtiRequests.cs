/*
 * Builds request objects for call control, directories, services, profile settings, channels and
 * event subscriptions, with one static method per operation. Each method sets a relative uri, an
 * HTTP method string and an empty @params; the ones that send a body also add an XML payload, made
 * by calling ToXmlElement on a model object. Nothing is sent here; XsiCtiChannel, for one, passes
 * the results to the client's ExecuteAsync and ExecuteForResultAsync. Channel and subscription
 * builders take the events root, and all others take the actions root. The methods share no state
 * and may be called in any order.
 */
using System.Collections.Generic;
using System.Web;
using IXRIRIX.Common.Extensions;

namespace Device.Xsi.Client.Cti
{
    /// <summary>
    /// Builds request descriptions for the call-control interface. Each path is the actions or
    /// events root, then "v2.0", then the resource. Arguments are placed into the path and query
    /// unescaped, except the dial, transfer and origin addresses and the DTMF digits.
    /// </summary>
    internal static class CtiRequests
    {
        public const string Version = "v2.0";

        /// <summary>
        /// Ends the call named by callId with a bodyless DELETE on the call resource; for actions
        /// root "xsi-actions", user "u1" and call "c9" the uri is
        /// "/xsi-actions/v2.0/user/u1/calls/c9".
        /// </summary>
        internal static ReleaseRequest ReleaseRequest(string actions, string userId, string callId)
        {
            return new ReleaseRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}",
                method = "DELETE",
                @params = ""
            };
        }

        /// <summary>
        /// Unlike its siblings, this returns an EscalateToSupervisorRequest typed as the base
        /// RequestPayload. The path names only the user, with no call id, and the POST carries no
        /// body.
        /// </summary>
        public static RequestPayload RequestAssistanceRequest(string actions, string userId)
        {
            return new EscalateToSupervisorRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/escalate",
                method = "POST",
                @params = ""
            };
        }

        /// <summary>
        /// Sends a bodyless PUT to the call's talk resource; the call is chosen only by callId in
        /// the path.
        /// </summary>
        internal static TalkRequest TalkRequest(string actions, string userId, string callId)
        {
            return new TalkRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}/talk",
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// Builds a POST whose XML body names both calls, with the held call listed first and the
        /// consult call second.
        /// </summary>
        internal static RequestPayload ConferenceRequest(string actions, string userId, string heldCallId, string consultCallId)
        {
            var conference = new Conference
            {
                conferenceParticipantList = new[]
                {
                    new ConferenceParticipant{
                        callId = heldCallId,
                    },
                    new ConferenceParticipant{
                        callId = consultCallId,
                    }
                }
            };

            // Only the consult call id appears in the path, under a capitalised Conference
            // segment; the held call reaches the request through the body alone.
            return new RequestPayload
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/Conference/{consultCallId}",
                method = "POST",
                payload = conference.ToXmlElement(),
                @params = ""
            };
        }

        /// <summary>
        /// The held call id comes before ConsultTransfer in the path and the consult call id after
        /// it, so swapping the two arguments swaps their places in the request.
        /// </summary>
        internal static ConsultativeTransferRequest ConsultTransferRequest(string actions, string userId, string heldCallId, string consultCallId)
        {
            return new ConsultativeTransferRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{heldCallId}/ConsultTransfer/{consultCallId}",
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// Puts the call named by callId on hold with a bodyless PUT to its hold resource.
        /// </summary>
        internal static HoldRequest HoldRequest(string actions, string userId, string callId)
        {
            return new HoldRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}/hold",
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// Sends a bodyless PUT to the call's pauseRecording resource; ResumeRecordingRequest below
        /// differs only in the last path segment.
        /// </summary>
        internal static PauseRecordingRequest PauseRecordingRequest(string actions, string userId, string callId)
        {
            return new PauseRecordingRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}/pauseRecording",
                method = "PUT",
                @params = ""
            };
        }

        internal static ResumeRecordingRequest ResumeRecordingRequest(string actions, string userId, string callId)
        {
            return new ResumeRecordingRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}/resumeRecording",
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// The address is URL-encoded before it is put into the query.
        /// </summary>
        internal static BlindTransferRequest BlindTransferRequest(string actions, string userId, string callId, string address)
        {
            // Example: HttpUtility.UrlEncode turns the address "+1 555" into "%2b1+555", so the
            // query reads "BlindTransfer?address=%2b1+555" and the plus sign survives as a literal
            // character instead of being read as a space.
            return new BlindTransferRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}/BlindTransfer?address={HttpUtility.UrlEncode(address)}",
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// The digits are sent as the URL-encoded PlayDTMF query value.
        /// </summary>
        internal static TransmitDTMFRequest TransmitDtmfRequest(string actions, string userId, string callId, string digits)
        {
            // Example: the digits "*12#" become "*12%23", because UrlEncode leaves '*' as it is
            // but escapes '#'. An unescaped '#' would start a URL fragment and cut the digits off.
            return new TransmitDTMFRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/{callId}/TransmitDTMF?PlayDTMF={HttpUtility.UrlEncode(digits)}",
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// When location is given, it goes in as given and locationAddress URL-encoded. Only when location is
        /// empty does a non-empty origin make the dial use the BroadworksAnywhere location. Only
        /// that origin, the locationAddress and the address are URL-encoded. When both are empty, only the address is sent.
        /// </summary>
        internal static DialRequest DialRequest(string actions, string userId, string address, string location, string locationAddress, string origin)
        {
            // The address is always sent. For address "100", an empty location and origin "200",
            // the uri ends
            // "calls/new?address=100&location=BroadworksAnywhere&locationAddress=200". With
            // location "L1" it carries "&location=L1" and the encoded locationAddress instead, and
            // origin is ignored.
            string uri = $"/{actions}/v2.0/user/{userId}/calls/new?address={HttpUtility.UrlEncode(address)}";
            // When location is set, locationAddress is appended even if it is null or empty, and
            // the query then ends with an empty "locationAddress=" value.
            if (!location.IsNullOrEmpty()) uri += $"&location={location}&locationAddress={HttpUtility.UrlEncode(locationAddress)}";
            else if (!string.IsNullOrEmpty(origin))
                uri += $"&location=BroadworksAnywhere&locationAddress={HttpUtility.UrlEncode(origin)}";
          
            return new DialRequest
            {
                uri = uri,
                method = "POST",
                @params = ""
            };
        }

        /// <summary>
        /// Sends a POST to DirectedCallPickup with the address as the only query value and no body.
        /// </summary>
        internal static DirectedCallPickupRequest DirectedCallPickupRequest(string actions, string userId, string address)
        {
            return new DirectedCallPickupRequest
            {
                uri = $"/{actions}/v2.0/user/{userId}/calls/DirectedCallPickup?address={address}",
                method = "POST",
                @params = ""
            };
        }

        internal static UpdateSubscriptionRequest UpdateSubscriptionRequest(string events, EventPackage eventPackage, string userId,
            string subscriptionId, string channelSetId, string appId, int expires = 660)
        {
            // Posts a Subscription body naming the package, the subscription id, the application
            // id, the channel set (in Item) and expires, which defaults to 660. Each value-type
            // field goes out with its Specified flag set to true.
            return new UpdateSubscriptionRequest
            {
                uri = $"/{events}/v2.0/user/{userId}",
                method = "POST",
                @params = "",
                payload = new Subscription
                {
                    @event = eventPackage,
                    eventSpecified = true,
                    subscriptionId = subscriptionId,
                    applicationId = appId,
                    Item = channelSetId,
                    expires = expires,
                    expiresSpecified = true
                }.ToXmlElement()
            };
        }
        /// <summary>
        /// Removes the personal directory entry named by id with a bodyless DELETE.
        /// </summary>
        public static RequestPayload DeletePersonalRecord(string actions, string username, string id)
        {
            var uri =
                $"/{actions}/v2.0/user/{username}/directories/personal/{id}";
            return new RequestPayload
            {
                uri = uri,
                method = "DELETE",
                @params = ""
            };
        }
        /// <summary>
        /// Adds a personal directory entry by POSTing the Personal model as XML to the personal
        /// directory root, the collection whose entries DeletePersonalRecord removes by id.
        /// </summary>
        public static RequestPayload SavePersonalRecordRequest(string actions, string username, Personal personal)
        {
            return new RequestPayload
            {
                uri =
                    $"/{actions}/v2.0/user/{username}/directories/personal",
                method = "POST",
                @params = "",
                payload = personal.ToXmlElement()
            };
        }
        /// <summary>
        /// Uses the same method, uri and body fields as UpdateSubscriptionRequest, except that
        /// expires and expiresSpecified keep their default values. The subscription is therefore
        /// named only by its subscription id, application and channel set.
        /// </summary>
        internal static DeleteSubscriptionRequest DeleteSubscriptionRequest(string events, EventPackage eventPackage, string userId,
            string subscriptionId, string channelSetId, string appId)
        {
            return new DeleteSubscriptionRequest
            {
                uri = $"/{events}/v2.0/user/{userId}",
                method = "POST",
                @params = "",
                payload = new Subscription
                {
                    @event = eventPackage,
                    eventSpecified = true,
                    subscriptionId = subscriptionId,
                    applicationId = appId,
                    Item = channelSetId
                }.ToXmlElement()
            };
        }

        /// <summary>
        /// Takes userId before eventPackage, the reverse of the update and delete builders, so
        /// positional callers must follow this order. The body has no subscriptionId, marks the
        /// target as a user through targetIdType, and sets expires, which defaults to 660.
        /// </summary>
        internal static AddUserSubscriptionRequest AddUserSubscriptionRequest(string events, string userId, EventPackage eventPackage, string channelSetId,
            string appId, int expires = 660)
        {
            return new AddUserSubscriptionRequest
            {
                uri = $"/{events}/v2.0/user/{userId}",
                method = "POST",
                @params = "",
                payload = new Subscription
                {
                    @event = eventPackage,
                    eventSpecified = true,
                    expires = expires,
                    expiresSpecified = true,
                    applicationId = appId,
                    Item = channelSetId,
                    targetIdType = EntityType.User,
                    targetIdTypeSpecified = true
                }.ToXmlElement()
            };
        }

        /// <summary>
        /// Writes the busy lamp field list with a PUT to the same services/busylampfield path that
        /// GetBusyLampFieldRequest reads.
        /// </summary>
        public static RequestPayload PostBusyLampFieldRequest(string actions, string username, BusyLampField blf)
        {
            return new RequestPayload
            {
                uri = $"/{actions}/v2.0/user/{username}/services/busylampfield",
                method = "PUT",
                @params = "",
                payload = blf.ToXmlElement()
            };
        }

        /// <summary>
        /// Bodyless GET of the busy lamp field settings written by PostBusyLampFieldRequest.
        /// </summary>
        internal static RequestPayload GetBusyLampFieldRequest(string actions, string username)
        {
            var uri =
                $"/{actions}/v2.0/user/{username}/services/busylampfield";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }

        /// <summary>
        /// Bodyless GET of the user's calls collection, the parent of the per-call paths built
        /// above.
        /// </summary>
        public static RequestPayload GetCallsRequest(string actions, string userId)
        {
            var uri =
                $"/{actions}/v2.0/user/{userId}/calls";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }
        /// <summary>
        /// Goes under the callcenter segment instead of user, with userId placed where other paths
        /// hold the user; GetAcdDnisRequest uses the same form.
        /// </summary>
        public static RequestPayload GetDispositionCodesRequest(string actions, string userId)
        {
            var uri = $"/{actions}/v2.0/callcenter/{userId}/profile/dispositioncodes";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }
        /// <summary>
        /// Bodyless GET of the supervisors directory for username.
        /// </summary>
        public static RequestPayload GetSupervisorsRequest(string actions, string username)
        {
            var uri =
                $"/{actions}/v2.0/user/{username}/directories/supervisors";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }

        /// <summary>
        /// The path is keyed by groupId, and the enterprise is passed as the enterpriseId query
        /// value. GetServiceProviderUnavailableCodesRequest uses the same path with
        /// serviceProviderId instead.
        /// </summary>
        public static RequestPayload GetEnterpriseUnavailableCodesRequest(string actions, string groupId, string entId)
        {
            var uri =
                $"/{actions}/v2.0/group/{groupId}/services/callcenter/unavailablecodes?enterpriseId={entId}"; 
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }

        public static RequestPayload GetServiceProviderUnavailableCodesRequest(string actions, string groupId, string serviceProviderId)
        {
            var uri =
                $"/{actions}/v2.0/group/{groupId}/services/callcenter/unavailablecodes?serviceProviderId={serviceProviderId}";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }
        /// <summary>
        /// Bodyless GET of the call center dnis profile, with the id in the callcenter segment.
        /// </summary>
        public static RequestPayload GetAcdDnisRequest(string actions, string userId)
        {
            var uri = $"/{actions}/v2.0/callcenter/{userId}/profile/dnis";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }


        /// <summary>
        /// AddServiceRequest, DeleteServiceRequest and UpdateServiceRequest share the path
        /// services/{name} and differ only by method: POST with an XML body, DELETE with none, and
        /// PUT with an XML body. The payload object is passed through ToXmlElement while the
        /// request is built.
        /// </summary>
        public static RequestPayload AddServiceRequest(string actions, string username, string name, object payload)
        {
            var uri = $"/{actions}/v2.0/user/{username}/services/{name}";
            return new RequestPayload
            {
                uri = uri,
                method = "POST",
                @params = "",
                payload = payload.ToXmlElement()
            };
        }

        /// <summary>
        /// Has no body, so the service name in the path is all that selects what is removed.
        /// </summary>
        public static RequestPayload DeleteServiceRequest(string actions, string username, string name)
        {
            var uri =
                $"/{actions}/v2.0/user/{username}/services/{name}";
            return new RequestPayload
            {
                uri = uri,
                method = "DELETE",
                @params = ""
            };
        }

        public static RequestPayload UpdateServiceRequest(string actions, string username, string name, object payload)
        {
            var uri = $"/{actions}/v2.0/user/{username}/services/{name}";
            return new RequestPayload
            {
                uri = uri,
                method = "PUT",
                @params = "",
                payload = payload.ToXmlElement()
            };
        }
        /// <summary>
        /// With serviceName null or empty, the uri is the services collection itself. With
        /// "callcenter" it becomes ".../services/callcenter", the same path that CallCenterRequest
        /// writes.
        /// </summary>
        internal static RequestPayload GetServicesRequest(string actions, string username, string serviceName = null)
        {
            var uri = $"/{actions}/v2.0/user/{username}/services";
            if (!serviceName.IsNullOrEmpty()) uri += $"/{serviceName}";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }

        /// <summary>
        /// The path has no user segment and is "/{actions}/v2.0/versions" for every username.
        /// </summary>
        internal static RequestPayload GetVersionsRequest(string actions, string username)
        {
            var uri = $"/{actions}/v2.0/versions";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }


        /// <summary>
        /// Bodyless GET of the device entry beneath the user's profile path.
        /// </summary>
        public static RequestPayload GetDeviceProfileRequest(string actions, string username)
        {
            var uri =
                $"/{actions}/v2.0/user/{username}/profile/device";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }
        /// <summary>
        /// Bodyless GET of the user's call logs directory, with no paging or filter in the query.
        /// </summary>
        internal static RequestPayload GetCallLogsRequest(string actions, string username)
        {
            var uri =
                $"/{actions}/v2.0/user/{username}/directories/calllogs";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }

        /// <summary>
        /// mode becomes the directory segment of the path, and paging and filter values go into the
        /// query.
        /// </summary>
        internal static RequestPayload GetGroupDirectoriesRequest(string actions, string username, string mode, int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            var nvc = new System.Collections.Specialized.NameValueCollection();
            // The query's start is one more than startZeroBased, so 0 gives "1" and 20 gives "21".
            // count goes in unchanged, defaulting to 1000.
            nvc["start"] = (startZeroBased+1).ToString();
            nvc["results"] = count.ToString();
            // Filter entries are added after start and results through the NameValueCollection
            // indexer, which replaces an existing key. A filter key named "start" or "results"
            // therefore overrides the paging value, and a null filter adds nothing.
            if (filter is null) {}
            else filter.ForEach(f => nvc[f.Key] = f.Value);
            var uri =
                $"/{actions}/v2.0/user/{username}/directories/{mode}?{nvc.ToKeyValueString("=", "&", false).UnfixBrokenChars()}";
            return new RequestPayload
            {
                uri = uri,
                method = "GET",
                @params = ""
            };
        }
        /// <summary>
        /// Bodyless GET of the whole user profile; GetDeviceProfileRequest reads the device entry
        /// beneath it.
        /// </summary>
        internal static RequestPayload GetProfileRequest(string actions, string userId)
        {
            return new RequestPayload
            {
                uri = $"/{actions}/v2.0/user/{userId}/profile",
                method = "GET",
                @params = ""
            };
        }

        /// <summary>
        /// Registers a channel under the events root with no user in the path. The body carries the
        /// channel set id with priority 1, weight 100 and expires 660 unless other values are
        /// given, and each of the three is flagged as Specified.
        /// </summary>
        internal static AddChannelRequest AddChannelRequest(string events, string channelSetId, int expires = 660, int weight = 100,
            int priority = 1)
        {
            return new AddChannelRequest
            {
                uri = $"/{events}/v2.0/channel",
                method = "POST",
                @params = "",
                payload = new Channel
                {
                    channelSetId = channelSetId,
                    priority = priority,
                    prioritySpecified = true,
                    weight = weight,
                    weightSpecified = true,
                    expires = expires,
                    expiresSpecified = true
                }.ToXmlElement()
            };
        }

        /// <summary>
        /// Writes the call center settings with a PUT to services/callcenter; the CallCenter model
        /// is the whole XML body.
        /// </summary>
        public static RequestPayload CallCenterRequest(string actions, string username, CallCenter cc)
        {
            return new RequestPayload
            {
                uri = $"/{actions}/v2.0/user/{username}/services/callcenter",
                method = "PUT",
                @params = "",
                payload = cc.ToXmlElement()
            };
        }

        public static RequestPayload SetDispositionCodeRequest(string actions, string username, string outcome, string callId = null)
        {
            // With callId null or empty, the path is "calls/dispositioncode/{outcome}"; with
            // callId "c9" it becomes "calls/c9/dispositioncode/{outcome}". The outcome goes into
            // the path as given.
            string uri = callId.IsNullOrEmpty() ?
                $"/{actions}/v2.0/user/{username}/calls/dispositioncode/{outcome}"
            : $"/{actions}/v2.0/user/{username}/calls/{callId}/dispositioncode/{outcome}";
            return new RequestPayload
            {
                uri = uri,
                method = "PUT",
                @params = ""
            };
        }

        /// <summary>
        /// With a non-empty lineId, the body holds an endpoint whose deviceLinePort is that id;
        /// otherwise the PreferredAnswerEndpoint is sent with a null endpoint.
        /// </summary>
        public static RequestPayload SetPreferredEndpoint(string actions, string username, /* optional */string lineId = null)
        {
            return new RequestPayload
            {
                uri = $"/{actions}/v2.0/user/{username}/profile/endpointsettings/preferredanswerendpoint",
                method = "PUT",
                @params = "",
                payload = new PreferredAnswerEndpoint
                {
                    endpoint = (lineId.IsNotNullOrEmpty()) ? new PreferredEndpoint
                    {
                        deviceLinePort = lineId
                    } : null
                }.ToXmlElement(),
            };
        }

        /// <summary>
        /// Sends the old and new passwords together in a Portal body with a PUT; neither value is
        /// placed in the uri.
        /// </summary>
        public static RequestPayload ChangePasswordRequest(string actions, string username, string oldPassword, string newPassword)
        {
            var payload = new Portal
            {
                newPassword = newPassword,
                oldPassword = oldPassword
            };
            return new RequestPayload
            {
                uri = $"/{actions}/v2.0/user/{username}/profile/password/portal",
                method = "PUT",
                @params = "",
                payload = payload.ToXmlElement()
            };
        }

        
    }
}
