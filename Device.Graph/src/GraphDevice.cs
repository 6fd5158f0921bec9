/*
 * Connects a device to Microsoft Graph through one shared connection object, which the keep-alive
 * loop builds on demand and drops on any failure so that the next iteration rebuilds it. The
 * connection object holds a Graph client, a token service and, when the load info carries an
 * access token, a websocket client whose call events feed the telephony feature. The telephony
 * feature turns those events into call hub updates and resolves the remote party through Graph
 * with a five-minute cache. Outgoing calls go to the platform, and every other call control
 * throws. The peer feature maps Graph presence activities to availability values and is polled
 * from the keep-alive loop, while UpdateHookState posts the user's presence with an application
 * token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Device.Graph.Client;
using Microsoft.Graph;
using Nito.AsyncEx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;

namespace Device.Graph;

[DeviceDescription("Microsoft Teams", DeviceType = DeviceType.Teams)]
public class GraphDevice : DeviceBase, IDisposable
{
    /// <summary>
    /// Holds everything that belongs to one live connection. CreateConnectionIfNeeded creates it,
    /// and DropConnection disposes it. Disposing releases only the websocket client.
    /// </summary>
    private class GraphConnectionObject : IDisposable
    {
        public GraphServiceClient Client { get; }
        public TokenService TokenService { get; }
        public GraphWsClient WsClient { get; }
        /// <summary>
        /// True when reading the user's own presence failed while connecting. In that case the
        /// keep-alive loop only requests the user object, and MonitorPeers returns at once.
        /// </summary>
        public bool InvalidPresence { get; }

        public GraphConnectionObject(GraphServiceClient client, TokenService tokenService, GraphWsClient wsClient, bool invalidPresence)
        {
            Client = client;
            TokenService = tokenService;
            WsClient = wsClient;
            InvalidPresence = invalidPresence;
        }

        /// <summary>
        /// Last own availability that was reported. MonitorPeers compares each new reading with it,
        /// so OnMyAvailabilityChanged fires only when the value changes. It starts at None, so a
        /// first reading that differs from None is reported.
        /// </summary>
        public AvailabilityPair MyAvailability { get; set; } = AvailabilityPair.None;

        public void Dispose()
        {
            WsClient?.Dispose();
        }
    }

    private class GraphTelephonyFeature : TelephonyFeature<GraphDevice>
    {
        public override Call CreateCall(CallUpdateInfo info)
        {
            return new GraphCall(this, info);
        }

        /// <summary>
        /// Branding flag, read once on first use, with false as the fallback. When it is true,
        /// updates for meetings and call-center calls are dropped without touching the call hub.
        /// </summary>
        private static readonly Lazy<bool> SuppressMeeting = new(() => Branding.Current.TryGetStringOrDefault("TeamsSuppressMeetingBoolean").ToSafe(false));
        /// <summary>
        /// Lets only one OnCallUpdated run at a time. Each event is started with Task.Run, so
        /// without this lock, updates and removals for the same call could interleave.
        /// </summary>
        private readonly AsyncLock _callUpdateOverlappingLock = new();

        /// <summary>
        /// Case-insensitive map from Graph call states. Any state not listed yields the default
        /// CallState value, and that value falls through to the update logic below.
        /// </summary>
        private static readonly Dictionary<string, CallState> CallStateMap = new(StringComparer.OrdinalIgnoreCase)
        {
            { "incoming", CallState.Ringing },
            { "establishing", CallState.Dialing },
            { "established", CallState.Connected },
            { "terminated", CallState.Disconnected },
        };

        public GraphTelephonyFeature(GraphDevice device) : base(device)
        {
        }

        /// <summary>
        /// Per-user-id lock. A second lookup for the same user waits until the first one finishes,
        /// and it can then find the cached entry.
        /// </summary>
        private readonly AsyncDuplicateLock _userLock = new();
        /// <summary>
        /// Maps a user id to the Graph result, which is a user, tenant information or null,
        /// together with the UTC time it was stored. GetContact purges entries older than
        /// CacheMinutes on every call.
        /// </summary>
        private ConcurrentDictionary<string, Tuple<object, DateTime>> _userCache = new();
        private const int CacheMinutes = 5;

        /// <summary>
        /// Called by the websocket message handler. Only CallUpdated events are handled, and they
        /// run on the thread pool so the websocket handler is not blocked. OnCallUpdated catches
        /// and logs its own errors.
        /// </summary>
        internal void ProcessCall(EventDto eventDto)
        {
            switch (eventDto.EventName)
            {
                case "CallUpdated":
                    Task.Run(() => OnCallUpdated(eventDto.Call));
                    break;
            }
        }

        /// <summary>
        /// Turns one call DTO into a call hub update. The event is classified as meeting, outgoing
        /// or one-to-one incoming, a contact is built for each side and for each participant, and
        /// the remote side is resolved through GetContact.
        /// </summary>
        private async Task OnCallUpdated(CallDto callDto)
        {
            using (await _callUpdateOverlappingLock.LockAsync())
            {
                try
                {
                    var callId = callDto.Id;

                    // Events whose source endpoint type is skypeForBusinessVoipPhone are ignored
                    // completely.
                    if (callDto.Resource.Source.EndpointType == "skypeForBusinessVoipPhone")
                    {
                        return;
                    }

                    // Ringing events are skipped, and a terminated call is removed by its host id
                    // without any further lookups.
                    var rgCallState = CallStateMap.GetValueOrDefault(callDto.Resource.State);
                    if (rgCallState == CallState.Ringing)
                    {
                        return;
                    }

                    if (rgCallState == CallState.Disconnected)
                    {
                        CallHub.RemoveCallByHostId(callId);
                        return;
                    }

                    // The call is null when the hub does not know this id yet. When the hub has
                    // the call, its stored bot data fills in for events that arrive without bot
                    // data.
                    var call = (GraphCall)CallHub.GetCallById(callId);

                    var botData = callDto.BotData ?? call?.BotDataDto;

                    // The local side is the phone id of the first call route's original target.
                    // When that is empty, the owner's contact is used instead.
                    var localIp = callDto.Resource.CallRoutes?.FirstOrDefault()?.Original?.Phone?.Id ?? "";
                    var participationMethod = botData?.User.ParticipationMethod ?? "";
                    var other = botData?.OtherSideUser?.Id ?? "";
                    var threadId = callDto.Resource.ChatInfo?.ThreadId;
                    // With no bot data from either the event or the existing call, the call counts
                    // as outgoing, and only its state is updated.
                    var isOutgoing = botData == null;
                    // Dialing in, or having a chat thread, marks the call as a meeting. Having
                    // more than two participants also marks it as a meeting further down.
                    var isCallCenter = participationMethod == "DialIn" || threadId != null;

                    if (isCallCenter && SuppressMeeting.Value)
                    {
                        return;
                    }

                    var isAnswered = participationMethod is "Callee" or "DialOut";
                    // The other side's id is split on ':'. For example, "4:+4930123" gives the
                    // parts ["4","+4930123"], so otherTel is "+4930123" and otherId stays empty
                    // because there are only two parts. A three-part id such as "8:x:abc" gives
                    // otherId "abc" and no phone number.
                    var isOther = other.StartsWith("4:");

                    var localParticipant = localIp.IsNullOrEmpty() ? Device.OwnerContactExt : Device.CreateContact(new ContactInfo(localIp));
                    var otherContact = other.Split(':');
                    var otherTel = isOther ? otherContact[1] : "";
                    var displayName = "";
                    var otherId = otherContact.Length == 3 ? otherContact[2] : "";
                    IdentityDto otherUserDto = null;

                    var participants = new List<Contact>();

                    if (threadId != null)
                    {
                        // For chat-based calls, the thread members are read from Graph. Each
                        // member becomes a participant with a sip: address built from its Email.
                        var members = await Device.Connection.ReaderLockForResult(async d => await d.Client.Chats[threadId].Members.GetAsync());

                        foreach (var member in members.Value)
                        {
                            // Reads Email through dynamic because the member is typed as the base
                            // conversation member; this binds only when the runtime type has an
                            // Email property and throws otherwise, which the catch below logs.
                            var participant = Device.CreateContact(new ContactInfo($"sip:{((dynamic)member).Email}", member.DisplayName, member.Id));
                            // Each name is added with a leading " / ", and the leading separator
                            // is cut later. For example, members A and B give " / A / B", which
                            // becomes "Meeting: A / B".
                            displayName += " / " + member.DisplayName;
                            participants.Add(participant);
                        }
                    }

                    // Phone participants are always added, and the first one supplies otherTel if
                    // none was found yet. User participants are added only when there is no chat
                    // thread, because thread members were already added above. The user whose id
                    // matches otherId keeps its DTO for the tenant fallback in GetContact.
                    foreach (var participant in callDto.Participants)
                    {
                        if (participant.Phone != null)
                        {
                            if (otherTel.IsNullOrEmpty())
                                otherTel = participant.Phone.Id;

                            var contact = Device.CreateContact(new ContactInfo(participant.Phone.Id));
                            displayName += " / " + participant.Phone.DisplayName;
                            participants.Add(contact);
                        }
                        else if (participant.User != null && threadId == null)
                        {
                            if (otherId == participant.User.Id)
                            {
                                otherUserDto = participant;
                            }

                            var contact = Device.CreateContact(new ContactInfo("", participant.User.DisplayName, participant.User.Id) { InternalInfo = new ContactInfo.InternalContactInfo { Email = "" } });
                            displayName += " / " + participant.User.DisplayName;
                            participants.Add(contact);
                        }
                    }

                    // A call with more than two participants is treated as a meeting, even without
                    // dial-in or a chat thread.
                    if (participants.Count > 2)
                        isCallCenter = true;

                    var otherParticipant = await GetContact(otherTel, otherId, otherUserDto?.User);

                    displayName = "Meeting: " + displayName.SafeSubstring(3, 999);

                    // A call the local user answered or dialed out is shown as Connected, even
                    // while Graph still reports it as establishing.
                    if (isAnswered && rgCallState == CallState.Dialing)
                    {
                        rgCallState = CallState.Connected;
                    }

                    // Meetings are always reported as Conferenced, with the full participant list.
                    // The called party is a synthetic contact whose name is the joined participant
                    // names.
                    if (isCallCenter)
                    {
                        rgCallState = CallState.Conferenced;
                        CallHub.UpdateCall(new CallUpdateInfo(callId, rgCallState)
                        {
                            Participants = participants.ToArray(),
                            Called = Device.CreateContact(new ContactInfo("", displayName) { InternalInfo = new ContactInfo.InternalContactInfo { Email = "" } }),
                            Direction = CallDirection.Meeting,
                            Data = botData
                        });
                    }
                    else if (isOutgoing)
                    {
                        CallHub.UpdateCall(new CallUpdateInfo(callId, rgCallState));
                    }
                    else
                    {
                        // When the call is answered, the other side is the caller and the local
                        // side is the called party. Otherwise the roles are swapped.
                        CallHub.UpdateCall(new CallUpdateInfo(callId, rgCallState)
                        {
                            Caller = isAnswered ? otherParticipant : localParticipant,
                            Called = isAnswered ? localParticipant : otherParticipant,
                            Data = botData
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed so that one bad event does not stop later
                    // ones. The using block still releases the lock.
                    Logger.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Resolves the remote side in this order. A phone number is used directly, and an empty
        /// user id gives an empty contact. Otherwise the code tries a cached or fetched Graph user,
        /// then tenant information, then the participant DTO, and finally an empty contact.
        /// </summary>
        private async Task<Contact> GetContact(string tel, string userId, UserDto userDto)
        {
            // Removes expired entries. For example, an entry stored six minutes ago gives 6 > 5,
            // so it is removed, while one stored four minutes ago stays.
            _userCache.RemoveWhere(w => (DateTime.UtcNow - w.Value.Item2).TotalMinutes > CacheMinutes);

            if (!tel.IsNullOrEmpty())
            {
                return Device.CreateContact(new ContactInfo(tel));
            }

            if (userId.IsNullOrEmpty())
            {
                return Device.CreateContact(new ContactInfo(string.Empty));
            }

            using (await _userLock.LockAsync(userId))
            {
                object data;

                if (_userCache.TryGetValue(userId, out var info))
                {
                    data = info.Item1;
                }
                else
                {
                    // The lambda returns null when no connection exists. A failed user lookup
                    // falls back to tenant information, but only if the DTO carries a tenant id.
                    // Any failure ends in null.
                    data = await Device.Connection.ReaderLockForResult<object>(async d =>
                    {
                        if (d == null) return null;

                        try
                        {
                            // get user info first
                            return await d.Client.Users[userId].GetAsync();
                        }
                        catch
                        {
                            // then try the tenant info
                            if (userDto != null && !userDto.TenantId.IsNullOrEmpty())
                            {
                                try
                                {
                                    return await d.Client.TenantRelationships.FindTenantInformationByTenantIdWithTenantId(userDto.TenantId).GetAsync();
                                }
                                catch
                                {
                                    return null;
                                }
                            }

                            return null;
                        }
                    }, false);

                    // The cache is written only when a DTO was supplied, and a null result is
                    // cached too. Lookups without a DTO therefore query Graph every time.
                    if (userDto != null)
                        _userCache[userId] = new Tuple<object, DateTime>(data, DateTime.UtcNow);
                }

                // The runtime type of the result decides the contact kind. A Graph user becomes an
                // internal contact with its mail as both email and IM address.
                if (data is Microsoft.Graph.Models.User user)
                {
                    return Device.CreateContact(new ContactInfo("", user.DisplayName, user.Id) { InternalInfo = new ContactInfo.InternalContactInfo { Email = user.Mail, ImAddress = user.Mail } });
                }

                if (data is Microsoft.Graph.Models.TenantInformation tenant)
                {
                    // Tenant information becomes an external contact named after the tenant.
                    return Device.CreateContact(new ContactInfo("", tenant.DisplayName, tenant.TenantId) { ExternalInfo = new ContactInfo.ExternalContactInfo() });
                }

                if (userDto != null)
                {
                    return Device.CreateContact(new ContactInfo("", userDto.DisplayName, userDto.Id) { InternalInfo = new ContactInfo.InternalContactInfo() });
                }

                return Device.CreateContact(new ContactInfo("", null));
            }
        }

        /// <summary>
        /// Places the call through the platform and returns a null call instead of a Call object.
        /// </summary>
        protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
        {
            var dial = destination.DialString;
            var exRp = (Device.OwnerContactExt as ExternalContact)?.Number;
            if (exRp != null)
            {
                // When the owner has an external number, the destination is parsed using the
                // owner's area. For example, if the parsed number is valid and its Tel is 4930123,
                // the dial string becomes "+4930123". An invalid parse keeps the raw dial string.
                var exEu = AreaProvider.Default.CreateNumber(destination.DialString, exRp.Area);
                if (exEu.IsValid)
                {
                    dial = $"+{exEu.Tel}";
                }
            }

            Platform.Current.MakeCallToTeams(dial);

            return Task.FromResult<Call>(null);
        }

        /// <summary>
        /// Feature calls, pickup, answer, hangup, hold, unhold, deflect, transfer and conference
        /// all throw NotSupportedException.
        /// </summary>
        public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            throw new NotSupportedException();
        }

        public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            throw new NotSupportedException();
        }

        protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
        {
            throw new NotSupportedException();
        }

        public override Task Hangup(Call call)
        {
            throw new NotSupportedException();
        }

        public override Task Hold(Call call)
        {
            throw new NotSupportedException();
        }

        protected override Task InnerUnhold(Call call)
        {
            throw new NotSupportedException();
        }

        public override Task Deflect(Call call, PreparedNumber destination)
        {
            throw new NotSupportedException();
        }

        public override Task TransferComplete(Call heldcall, Call call)
        {
            throw new NotSupportedException();
        }

        public override Task Conference(Call heldcall, Call call)
        {
            throw new NotSupportedException();
        }
    }

    private class GraphPeerFeature : PeerFeature<GraphDevice>
    {
        /// <summary>
        /// Branding flag, read once on first use, with false as the fallback. It decides whether a
        /// peer's IM address or its email address is used as the Graph user key.
        /// </summary>
        private static readonly Lazy<bool> UseImAddress = new(() => Branding.Current.TryGetStringOrDefault("TeamsUseImAddressBoolean").ToSafe(false));

        /// <summary>
        /// Case-insensitive map from a peer address to its Graph user id. InnerMonitorPeer and
        /// FetchPeerProfile fill it. MonitorPeers skips peers that have no entry, so a peer is
        /// polled only after it has been resolved once.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _addrToIdMap = new(StringComparer.OrdinalIgnoreCase);

        public GraphPeerFeature(GraphDevice parent) : base(parent) { }

        /// <summary>
        /// Lists the map's values as they are, so availabilities that several activities map to,
        /// such as Away and OffWork, appear more than once.
        /// </summary>
        public override Availability[] SupportedAvailabilities => ActivityToUcAvailabilityMap.Values.ToArray();
        public override PeerFeatureCap[] Caps => [PeerFeatureCap.ReadMyAvailability, PeerFeatureCap.ReadMyProfile];

        /// <summary>
        /// Reads the user's own presence with the same mapping rules as MonitorPeers. It neither
        /// updates MyAvailability nor raises a change event.
        /// </summary>
        public override Task<AvailabilityPair> FetchMyAvailability()
        {
            return Device.Connection.ReaderLockForResult<AvailabilityPair>(async d =>
            {
                var me = await d.Client.Me.Presence.GetAsync();
                var availability = ActivityToUcAvailabilityMap.GetValueOrDefault(me.Activity);
                var extNote = ActivityToStringMap.GetValueOrDefault(me.Activity);

                // Out-of-office rule. An absent-like availability is replaced, so "Away" becomes
                // OutOfOffice with the text "Out of office". Any other availability is kept and
                // gets a suffix, so "Busy" becomes "Busy, Out of office".
                if (me.OutOfOfficeSettings?.IsOutOfOffice == true)
                {
                    if (availability is Availability.Inactive or Availability.OffWork or Availability.Away or Availability.BeRightBack or Availability.OutOfOffice)
                    {
                        availability = Availability.OutOfOffice;
                        extNote = ActivityToStringMap.GetValueOrDefault(Availability.OutOfOffice.ToString());
                    }
                    else
                    {
                        extNote += ", " + ActivityToStringMap.GetValueOrDefault(Availability.OutOfOffice.ToString());
                    }
                }

                var availabilityPair = new AvailabilityPair(availability, extNote);

                return availabilityPair;
            });
        }

        /// <summary>
        /// Builds peers from a single users request and drops those whose EmailAddress is empty.
        /// </summary>
        private async Task<Peer[]> GetPeers(GraphConnectionObject d)
        {
            var builder = await d.Client.Users.GetAsync();
            var peers = builder.Value.Select(ConvPeer).Where(w=> !w.EmailAddress.IsNullOrEmpty()).ToArray();
            return peers;
        }

        /// <summary>
        /// Maps a Graph user to a contact and a peer. The mobile phone becomes Tel, and the first
        /// IM address, if any, becomes both the contact's IM address and the peer's address.
        /// </summary>
        private Peer ConvPeer(Microsoft.Graph.Models.User s)
        {
            var contact = Device.CreateContact(new ContactInfo
            {
                Tel = s.MobilePhone,
                DisplayName = s.DisplayName,
                FirstName = s.GivenName,
                LastName = s.Surname,
                InternalInfo = new ContactInfo.InternalContactInfo
                {
                    Department = s.Department,
                    Email = s.Mail,
                    Location = s.OfficeLocation,
                    ImAddress = s.ImAddresses.ToEnumerableWithNullCheck().FirstOrDefault()
                }
            });

            var peer = new Peer(this, s.Id, contact, s.ImAddresses.ToEnumerableWithNullCheck().FirstOrDefault(), s.Mail, false);
            return peer;
        }

        /// <summary>
        /// A failed profile request is logged and returns null. A missing or failing photo is
        /// ignored, and the profile is returned without a photo.
        /// </summary>
        public override Task<PeerProfile> FetchMyProfile()
        {
            return Device.Connection.ReaderLockForResult(async d =>
            {
                Microsoft.Graph.Models.User me;
                try
                {
                    me = await d.Client.Me.GetAsync();

                    if (me == null) return null;
                }
                catch (Exception ex)
                {
                    Logger.Warning("Couldn't get the user profile: " + ex.Message);
                    return null;
                }

                byte[] photo = null;

                try
                {
                    using var photoStream = await d.Client.Me.Photo.Content.GetAsync();
                    var bytes = await photoStream.ReadFullyAsync();
                    photo = bytes;
                }
                catch
                {
                }

                return new PeerProfile
                {
                    Fullname = me.DisplayName,
                    Description = me.JobTitle,
                    Photo = photo.IfNull(() => null, bytes => new RawImage(photo)),
                };
            });
        }

        /// <summary>
        /// Returns false when the peer lacks the address kind chosen by UseImAddress, and callers
        /// then skip or reject that peer.
        /// </summary>
        private static bool TryGetAddress(Peer peer, out string addr)
        {
            if (UseImAddress.Value)
            {
                if (!peer.TryGetImAddress(out addr)) return false;
            }
            else
            {
                if (!peer.TryGetEmailAddress(out addr)) return false;
            }

            return true;
        }

        /// <summary>
        /// Returns Detached when no connection exists and Invalid when the peer has no usable
        /// address. Otherwise it looks up the Graph user and records the user's id for polling. A
        /// Graph service error gives an Invalid result.
        /// </summary>
        protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
        {
            return Device.Connection.ReaderLockForResult(async d =>
            {
                if (d == null)
                {
                    return MonitorResult.Detached;
                }

                if (!TryGetAddress(peer, out var addr))
                {
                    return MonitorResult.Invalid;
                }

                try
                {
                    var u = await d.Client.Users[addr].GetAsync();
                    _addrToIdMap[addr] = u.Id;
                    return MonitorResult.Valid;
                }
                catch (Microsoft.Graph.ServiceException ex)
                {
                    return new MonitorResult(MonitorResultReason.Invalid, "TODO");
                }
            }, false);
        }

        /// <summary>
        /// Does nothing, so the address-to-id entry stays in place after a peer is unmonitored.
        /// </summary>
        protected override Task InnerUnmonitorPeer(Peer peer)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike the photo step, a failed user lookup here is not caught, and the error reaches
        /// the caller.
        /// </summary>
        public override Task<PeerProfile> FetchPeerProfile(Peer peer)
        {
            return Device.Connection.ReaderLockForResult(async d =>
            {
                if (!TryGetAddress(peer, out var addr))
                {
                    return null;
                }

                var user = await d.Client.Users[addr].GetAsync();

                _addrToIdMap[addr] = user.Id;

                byte[] photo = null;

                try
                {
                    using var photoStream = await d.Client.Users[user.Id].Photo.Content.GetAsync();
                    var bytes = await photoStream.ReadFullyAsync();
                    photo = bytes;
                }
                catch
                {
                }

                return new PeerProfile
                {
                    Fullname = user.DisplayName,
                    Description = user.JobTitle,
                    Photo = photo.IfNull(() => null, bytes => new RawImage(photo)),
                };
            });
        }

        /// <summary>
        /// Called from the keep-alive loop while the connection is held. It updates the user's own
        /// availability first, then reads each monitored peer's presence in parallel.
        /// </summary>
        internal async Task MonitorPeers(GraphConnectionObject d)
        {
            if (d.InvalidPresence)
            {
                return;
            }

            var client = d.Client;
            var presence = await client.Me.Presence.GetAsync();

            if (presence != null)
            {
                var availability = ActivityToUcAvailabilityMap.GetValueOrDefault(presence.Activity);
                var extNote = ActivityToStringMap.GetValueOrDefault(presence.Activity);

                if (presence.OutOfOfficeSettings?.IsOutOfOffice == true)
                {
                    if (availability is Availability.Inactive or Availability.OffWork or Availability.Away or Availability.BeRightBack or Availability.OutOfOffice)
                    {
                        availability = Availability.OutOfOffice;
                        extNote = ActivityToStringMap.GetValueOrDefault(Availability.OutOfOffice.ToString());
                    }
                    else
                    {
                        extNote += ", " + ActivityToStringMap.GetValueOrDefault(Availability.OutOfOffice.ToString());
                    }
                }

                var availabilityPair = new AvailabilityPair(availability, extNote);

                // The change event fires only when the new pair differs from the stored one.
                if (!availabilityPair.Equals(d.MyAvailability))
                {
                    d.MyAvailability = availabilityPair;
                    OnMyAvailabilityChanged(availabilityPair);
                }
            }

            // Each peer runs inside TaskUtils.WaitSilent, and a failing presence request is logged
            // and returns early. One peer's failure therefore does not stop the others.
            await Task.WhenAll(GetMonitoredPeers(true).Select(s => TaskUtils.WaitSilent(async () =>
            {
                if (!TryGetAddress(s.ToPeer(this), out var addr))
                {
                    return;
                }

                if (!_addrToIdMap.TryGetValue(addr, out var id))
                {
                    return;
                }

                Microsoft.Graph.Models.Presence u;

                try
                {
                    u = await client.Users[id].Presence.GetAsync();
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex, nameof(MonitorPeers));
                    return;
                }

                var availability = ActivityToUcAvailabilityMap.GetValueOrDefault(u.Activity);
                var extNote = ActivityToStringMap.GetValueOrDefault(u.Activity);

                if (u.OutOfOfficeSettings?.IsOutOfOffice == true)
                {
                    if (availability is Availability.Inactive or Availability.OffWork or Availability.Away or Availability.BeRightBack or Availability.OutOfOffice)
                    {
                        availability = Availability.OutOfOffice;
                        extNote = ActivityToStringMap.GetValueOrDefault(Availability.OutOfOffice.ToString());
                    }
                    else
                    {
                        extNote += ", " + ActivityToStringMap.GetValueOrDefault(Availability.OutOfOffice.ToString());
                    }
                }

                if (extNote == string.Empty)
                {
                    extNote = u.Activity;
                }

                var availabilityPair = new AvailabilityPair(availability, extNote);
                // IsOnline is false only when the mapped availability equals Availability.Offline.
                var items = new Dictionary<string, object>()
                {
                    { MonitoredPeer.BundleValues.Availability, availabilityPair },
                    { MonitoredPeer.BundleValues.IsOnline, !(availability == Availability.Offline) },
                };

                s.Info.UpdateFrom(items);
            })));
        }

        public override Task<Peer[]> FetchPeers()
        {
            return Device.Connection.ReaderLockForResult(GetPeers);
        }

        /// <summary>
        /// Looking up a peer by id is not supported.
        /// </summary>
        public override Task<Peer> FetchPeerById(string id)
        {
            throw new NotSupportedException();
        }
    }

    private readonly TokenCacheProvider _tokenCacheProvider;
    private readonly IKeyValueStorageFactory _storageFactory;
    /// <summary>
    /// When true, a user cancelling sign-in stops the keep-alive loop instead of letting it keep
    /// retrying.
    /// </summary>
    private readonly bool _dieOnAuthCancel;
    private readonly GraphPeerFeature _peerFeature;
    private readonly GraphTelephonyFeature _telephonyFeature;
    /// <summary>
    /// When false, CreateConnectionIfNeeded never builds a connection, and Connection stays null.
    /// </summary>
    private readonly bool _connectGraph;

    private static readonly Dictionary<string, Availability> GraphToUcAvailabilityMap = new(StringComparer.OrdinalIgnoreCase)
    {
        { "Available", Availability.Available },
        { "AvailableIdle", Availability.AvailableIdle },
        { "Away", Availability.Away },
        { "BeRightBack", Availability.BeRightBack },
        { "Busy", Availability.Busy },
        { "BusyIdle", Availability.BusyIdle },
        { "DoNotDisturb", Availability.Invisible },
        { "Offline", Availability.OffWork },
    };

    /// <summary>
    /// Case-insensitive map from Graph presence activities to availability values. Unknown
    /// activities yield the default value. Inactive maps to Away, and both Offline and OffWork map
    /// to OffWork.
    /// </summary>
    private static readonly Dictionary<string, Availability> ActivityToUcAvailabilityMap = new(StringComparer.OrdinalIgnoreCase)
    {
        { "Available", Availability.Available },
        { "AvailableIdle", Availability.AvailableIdle },
        { "Away", Availability.Away },
        { "BeRightBack", Availability.BeRightBack },
        { "Busy", Availability.Busy },
        { "BusyIdle", Availability.BusyIdle },
        { "DoNotDisturb", Availability.Invisible },
        { "InACall", Availability.OnThePhone },
        { "InAConferenceCall", Availability.InAConferenceCall },
        { "Inactive", Availability.Away },
        { "InAMeeting", Availability.InAMeeting },
        { "NotWorkTime", Availability.NotWorkTime },
        { "Offline", Availability.OffWork },
        { "OffWork", Availability.OffWork },
        { "OutOfOffice", Availability.OutOfOffice },
        { "Presenting", Availability.Presenting },
        { "Traveling", Availability.Traveling },
        { "UrgentInterruptionsOnly", Availability.UrgentInterruptionsOnly }
    };
    /// <summary>
    /// Display text for each activity. An unknown activity yields null text.
    /// </summary>
    private static readonly Dictionary<string, string> ActivityToStringMap = new(StringComparer.OrdinalIgnoreCase)
    {
        { "Available", "Available" },
        { "AvailableIdle", "Available" },
        { "Away", "Away" },
        { "BeRightBack", "Be right back" },
        { "Busy", "Busy" },
        { "BusyIdle", "Busy" },
        { "DoNotDisturb", "Do not disturb" },
        { "InACall", "In a call" },
        { "InAConferenceCall", "In a conference" },
        { "Inactive", "Away" },
        { "InAMeeting", "In a meeting" },
        { "NotWorkTime", "Not worktime" },
        { "Offline", "Offline" },
        { "OffWork", "Off work" },
        { "OutOfOffice", "Out of office" },
        { "Presenting", "Presenting" },
        { "Traveling", "Traveling" },
        { "UrgentInterruptionsOnly", "Urgent interruptions only" }
    };

    /// <summary>
    /// Holds the current connection object, or null when there is none. Readers reach it through
    /// ReaderLock and ReaderLockForResult, and it is replaced through UpdateObject.
    /// </summary>
    private AsyncLocked<GraphConnectionObject> Connection { get; } = new();

    /// <summary>
    /// Websocket server address taken from branding, read once on first use.
    /// </summary>
    private static Lazy<string> WebsocketUrl { get; } = new(() => Branding.Current.GetString("WebsocketServerString"));

    /// <summary>
    /// Each feature is created only when its flag is set. A missing feature makes GetFeature return
    /// null for that type.
    /// </summary>
    public GraphDevice(IKeyValueStorageFactory storageFactory, string storageKey = null, bool fetchAvailability = true, bool allowCalls = true, bool dieOnAuthCancel = true, bool connectGraph = true) : base(DeviceType.Teams)
    {
        _tokenCacheProvider = new TokenCacheProvider(storageFactory.GetCommonStorage(), storageKey);
        _storageFactory = storageFactory;
        _dieOnAuthCancel = dieOnAuthCancel;
        _peerFeature = fetchAvailability ? new GraphPeerFeature(this) : null;
        _telephonyFeature = allowCalls ? new GraphTelephonyFeature(this) : null;
        _connectGraph = connectGraph;
    }

    /// <summary>
    /// A branding flag chooses between the beta and v1.0 Graph endpoints. The Graph client and the
    /// setPresence request both use this choice.
    /// </summary>
    internal string BaseUrl => Branding.Graph.UseBeta.Value ? "https://graph.microsoft.com/beta" : "https://graph.microsoft.com/v1.0";

    /// <summary>
    /// Sets the signed-in user's presence from the hook state. OffHook or Busy means Busy/InACall,
    /// and any other state means Available. An application token is requested with client
    /// credentials for the user's tenant, then setPresence is posted with an expiration of one hour
    /// ("PT1H"). Failures are logged, not thrown.
    /// </summary>
    public Task UpdateHookState(HookState hookState)
    {
        var inCall = hookState is HookState.OffHook or HookState.Busy;

        return Connection.ReaderLock(async d =>
        {
            // The user and tenant ids come from the token service's stored authentication result.
            var userId = d.TokenService._auth.UniqueId;
            var tenantId = d.TokenService._auth.TenantId;

            using var httpClient = new HttpClient();

            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("client_id", Branding.Graph.ClientId.Value),
                new KeyValuePair<string, string>("scope", Branding.Graph.Scope.Value),
                new KeyValuePair<string, string>("client_secret", Branding.Graph.ClientSecret.Value),
                new KeyValuePair<string, string>("grant_type", "client_credentials")
            });

            try
            {
                // The token response is parsed as JSON, and its access_token field becomes the
                // bearer token for setPresence.
                var contentText = await httpClient.PostContentForResultAsString($"https://login.microsoftonline.com/{tenantId}/oauth2/v2.0/token", formContent);

                var o = JObject.Parse(contentText);

                var headers = new Dictionary<string, string>() { { "Authorization", $"Bearer {o["access_token"]}" } };

                var dto = new
                {
                    sessionId = Branding.Graph.SessionId.Value,
                    availability = inCall ? "Busy" : "Available",
                    activity = inCall ? "InACall" : "Available",
                    expirationDuration = "PT1H",
                };
                
                await httpClient.PostJsonForResultAsString($"{BaseUrl}/users/{userId}/presence/setPresence", dto, headers);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        });
    }

    public override IFeature GetFeature(FeatureType type)
    {
        return type switch
        {
            FeatureType.Telephony => _telephonyFeature,
            FeatureType.Peer => _peerFeature,
            _ => null
        };
    }

    /// <summary>
    /// Runs every 5000 ms. Each run creates the connection if needed, checks its health and then
    /// polls presence. Any failure drops the connection and rethrows, and the next run builds a
    /// fresh connection.
    /// </summary>
    protected override async Task KeepAliveProc(KeepAliveState arg)
    {
        arg.NextIterationDelay = 5000;

        try
        {
            await CreateConnectionIfNeeded(InitialState.Cast<GraphStartupInfo>(), arg.CancellationToken);

            if (await Connection.ReaderLockForResult(async graph =>
                {
                    // A missing websocket client does not count as unhealthy. Only a client that
                    // exists and is disconnected counts.
                    if (graph.WsClient?.IsConnected == false)
                    {
                        return true;
                    }

                    // A missing token, or one whose expiry time has passed, marks the connection
                    // as unhealthy.
                    var token = await graph.TokenService.PeekAuth();

                    if (token == null)
                    {
                        return true;
                    }

                    var tokenExpiry = token.ExpiresOn.UtcDateTime;
                    var tokenExpired = DateTime.UtcNow > tokenExpiry;
                    return tokenExpired;
                }))
            {
                throw new Exception("Graph token is expired or websocket is not connected!");
            }

            // Without presence access, requesting the user object serves as the liveness check.
            // Otherwise presence polling also serves as that check.
            await Connection.ReaderLock(async graph =>
            {
                if (graph.InvalidPresence)
                {
                    await graph.Client.Me.GetAsync();
                }
                else
                {
                    await (_peerFeature?.MonitorPeers(graph) ?? Task.CompletedTask);
                }
            });
        }
        catch
        {
            await DropConnection();
            throw;
        }
    }

    /// <summary>
    /// Disposes the current connection, clears the ready flag and stores null, so the next
    /// CreateConnectionIfNeeded starts over.
    /// </summary>
    private Task DropConnection()
    {
        return Connection.UpdateObject(o =>
        {
            o?.Dispose();
            IsReady = false;
            return Task.FromResult<GraphConnectionObject>(null);
        });
    }

    /// <summary>
    /// Returns the existing connection unchanged. Otherwise it builds a logging Graph client
    /// authenticated by a new token service, identifies the user, optionally opens the websocket,
    /// and marks the device ready.
    /// </summary>
    private Task CreateConnectionIfNeeded(GraphStartupInfo i, CancellationToken ct)
    {
        return Connection.UpdateObject(async old =>
        {
            if (old != null)
            {
                return old;
            }

            if (!_connectGraph)
            {
                return null;
            }

            var tokenService = new TokenService(_tokenCacheProvider);

            var client = new GraphServiceClient(HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler, rq => DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, rq), s => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s))), tokenService, BaseUrl);

            Microsoft.Identity.Client.AuthenticationResult authenticationResult = null;

            try
            {
                authenticationResult = await tokenService.GetAuth(ct);
            }
            catch (Microsoft.Identity.Client.MsalClientException ex)
            {
                // A cancelled sign-in ends the keep-alive loop only when _dieOnAuthCancel is set.
                // Every other MsalClientException, and a cancellation without the flag, continue
                // with a null authentication result. In that case no websocket is opened.
                if (ex.ErrorCode == "authentication_canceled" && _dieOnAuthCancel)
                {
                    throw new TerminateKeepAliveException("Stopping Teams device because user's canceled the authentication", ex);
                }
            }

            GraphWsClient wsClient = null;
            var invalidPresence = false;
            string userId;

            try
            {
                // The presence response supplies the user id. If presence cannot be read, the id
                // comes from the user object instead, and the connection is flagged as having
                // invalid presence.
                userId = (await client.Me.Presence.GetAsync()).Id;
            }
            catch (Exception ex)
            {
                Logger.Warning("Invalid presence: " + ex.Message);

                userId = (await client.Me.GetAsync()).Id;
                invalidPresence = true;
            }

            // The websocket is opened only when the load info carries an access token and sign-in
            // produced a result. The signed-in user must match the configured username, or the
            // keep-alive loop ends.
            if (LoadInfo.AccessToken != null && authenticationResult != null)
            {
                if (userId != LoadInfo.Username)
                {
                    throw new TerminateKeepAliveException("Teams account has been changed. Terminating");
                }

                wsClient = new GraphWsClient($"bearer {authenticationResult.AccessToken}", WebsocketUrl.Value, s => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s))
                {
                    // Routes every websocket message to the telephony feature. If calls are
                    // disabled, the message is dropped.
                    MessageHandler = dto =>
                    {
                        _telephonyFeature?.ProcessCall(dto);
                    }
                };

                try
                {
                    await wsClient.Connect();
                }
                catch (Exception ex)
                {
                    // A failed websocket connect disposes the client and rethrows. The connection
                    // is then not stored, and KeepAliveProc drops it.
                    Logger.Exception(ex);
                    wsClient.Dispose();
                    throw;
                }
            }

            ReadyState(true, HookState.OnHook);

            return new GraphConnectionObject(client, tokenService, wsClient, invalidPresence);
        });
    }

    /// <summary>
    /// Builds the owner contact from the external number and owner name, and requires a username.
    /// It returns the startup info that KeepAliveProc later casts InitialState to.
    /// </summary>
    protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
    {
        OwnerContactExt = CreateContact(new ContactInfo(cfg.ExternalTel, cfg.OwnerName));

        if (cfg.Username.IsNullOrEmpty())
        {
            throw new InvalidOperationException("Not a valid username!");
        }

        return Task.FromResult<object>(new GraphStartupInfo
        {
            Domain = cfg.Domain,
            Password = cfg.Password,
            Login = cfg.Username,
            BaseRestUrl = cfg.Host
        });
    }

    /// <summary>
    /// The connection is dropped first. On reset, the token cache is erased even if dropping the
    /// connection failed, so the next sign-in starts without cached tokens.
    /// </summary>
    protected override async Task InnerUnload(bool reset)
    {
        try
        {
            await DropConnection();
        }
        finally
        {
            if (reset)
            {
                await _tokenCacheProvider.Erase();
            }
        }
    }

    /// <summary>
    /// Settings copied from the load info. InnerLoad always assigns BaseRestUrl from the configured
    /// host, which replaces the default here.
    /// </summary>
    private class GraphStartupInfo
    {
        public string Password { get; set; }
        public string Login { get; set; }
        public string Domain { get; set; }
        public string BaseRestUrl { get; set; } = "ws://recordingbot.example:18765";
    }

    /// <summary>
    /// Disposes only the peer feature. The connection object is released through InnerUnload and
    /// DropConnection.
    /// </summary>
    public void Dispose()
    {
        _peerFeature?.Dispose();
    }
}
