using System;
using System.Net.Security;
using IXRIRIX.Common.Device;

namespace Device.XmppSimple
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Contacts;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.Device.Features;
    using IXRIRIX.Common.Device.Features.PeerData;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Graphics;
    using IXRIRIX.Common.Graphics.Primitives;
    using IXRIRIX.Common.Logging;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Platform;
    using IXRIRIX.Common.Utils;
    using IXRIRIX.Common.Device;
    using XMPPEngineer;
    using XMPPEngineer.Client;
    using XMPPEngineer.Core;
    using XMPPEngineer.Extensions;
    using XMPPEngineer.Im;
    using Availability = XMPPEngineer.Im.Availability;

    [DeviceDescription("XMPP", DeviceType = DeviceType.Xmpp)]
    public class XmppSimpleDevice : DeviceBase, IDisposable
    {
        private class XmppLoadInfo
        {
            #region Public and internal Members

            public string Password { get; set; }

            public string Domain { get; set; }

            public string Username { get; set; }

            #endregion
        }

        private class XmppSimplePeerFeature: PeerFeature<XmppSimpleDevice>
        {
            #region Static members

            public const int AvatarSize = 96;

            #endregion

            #region Instance Members

            private IXRIRIX.Common.Device.PeerProfile _myProfile;

            private AvailabilityPair _currentAvailability;

            private readonly RawImage _unknownAvatar;

            private readonly ConcurrentDictionary<string, string> _imAddressToIdMap = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            private readonly ConcurrentDictionary<string, Bundle> _infos = new ConcurrentDictionary<string, Bundle>(StringComparer.OrdinalIgnoreCase);

            #endregion

            #region Constructors and Destructors

            public XmppSimplePeerFeature(XmppSimpleDevice p)
                : base(p)
            {
                _unknownAvatar = ImageSet.FromResourcesOfCallingAssembly("UnknownAvatar").Images.First().Image;
            }

            #endregion

            #region Public and internal Properties

            public override PeerFeatureCap[] Caps => new[] { PeerFeatureCap.WriteMyAvailability, PeerFeatureCap.WriteMyProfile };

            #endregion

            #region Private methods and operators

            private static Availability AvailabilityToXmpp(IXRIRIX.Common.Availability a)
            {
                switch (a)
                {
                    case IXRIRIX.Common.Availability.Away:
                    case IXRIRIX.Common.Availability.NotAvailable:
                        return Availability.Away;

                    case IXRIRIX.Common.Availability.Busy:
                    case IXRIRIX.Common.Availability.MeetingBusy:
                    case IXRIRIX.Common.Availability.OutOfOffice:
                    case IXRIRIX.Common.Availability.OnThePhone:
                        return Availability.Dnd;

                    default:
                        return Availability.Online;
                }
            }

            #endregion

            #region Public and internal methods

            public override Task UpdateMyAvailability(AvailabilityPair availability)
            {
                return UpdateMyAvailability(availability, true, true);
            }

            private Task UpdateMyAvailability(AvailabilityPair availability, bool resendAvatar, bool sendHacked)
            {
                return Device.Xmpp.ReaderLock(
                    async d =>
                        {
                            var actualAvailability = AvailabilityToXmpp(availability.Availability);
                            if (resendAvatar)
                            {
                                var photo = (_myProfile.Photo ?? _unknownAvatar);

                                var isFake = _myProfile.Photo == null;

                                var raw = Hack.EncodeImage(photo.Buffer, availability.Availability, availability.AbsenceText, isFake);

                                await d.SetvCardAvatarAsync(new MemoryStream(raw), photo.MimeType);
                            }

                            var actualStatus = sendHacked ? Hack.EncodeString(availability.AbsenceText, (int)availability.Availability) : availability.AbsenceText;

                            await d.SetStatusAsync(actualAvailability, actualStatus);
                        });
            }

            public override async Task UpdateMyProfile(PeerProfile info)
            {
                await Device.Xmpp.ReaderLock(
                    async d =>
                        {
                            var photo = info.Photo ?? _unknownAvatar;
                            var isFake = info.Photo == null;

                            if (!isFake)
                            {
                                try
                                {
                                    using (var img = GraphicsEngine.Default.CreateImage(info.Photo))
                                    {
                                        using (var resized = img.ResizeToFit(AvatarSize, AvatarSize, UcColor.White))
                                        {
                                            photo = resized.ToRawImage();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Exception(ex);
                                    isFake = true;
                                }
                            }

                            var raw = Hack.EncodeImage(photo.Buffer, _currentAvailability.Availability, _currentAvailability.AbsenceText, isFake);

                            await d.SetvCardAvatarAsync(new MemoryStream(raw), photo.MimeType);

                            _myProfile = (PeerProfile)info.Clone();
                            _myProfile.Photo = isFake ? null : _myProfile.Photo;

                            var actualStatus = Hack.EncodeString(_currentAvailability.AbsenceText, 20);

                            await d.SetStatusAsync(AvailabilityToXmpp(_currentAvailability.Availability), actualStatus);
                        });

                OnMyProfileChanged();
            }

            public override Task<PeerProfile> FetchMyProfile()
            {
                return Task.FromResult(_myProfile);
            }

            public override Task<AvailabilityPair> FetchMyAvailability()
            {
                return Task.FromResult(_currentAvailability);
            }

            protected override async Task<MonitorResult> InnerMonitorPeer(IXRIRIX.Common.Device.Peer peer)
            {
                string im;
                var result = await Device.Xmpp.ReaderLockForResult(async d =>
                {
                    if (d == null)
                    {
                        return MonitorResult.Detached;
                    }

                    im = d.Me;

                    if (peer.Id.Equals(im, StringComparison.OrdinalIgnoreCase))
                    {
                        return MonitorResult.Invalid;
                    }

                    await d.AddContactAsync(new Jid(peer.Id));
                    _imAddressToIdMap[peer.Id] = peer.Id;

                    return MonitorResult.Valid;
                });

                return result;
            }

            protected override Task InnerUnmonitorPeer(IXRIRIX.Common.Device.Peer peer)
            {
                _imAddressToIdMap.TryRemove(peer.Id, out string _);

                return Task.CompletedTask;
            }

            public override Task<IXRIRIX.Common.Device.Peer[]> FetchPeers()
            {
                return Device.Xmpp.ReaderLockForResult(async (d) =>
                    {
                        var roster = await d.GetRosterAsync();

                        return roster
                            .Select(
                                s =>
                                    {
                                        var contact = Device.CreateContact(new ContactInfo(null, s.Name, null));

                                        return new IXRIRIX.Common.Device.Peer(this, s.Jid.ToString(), contact, s.Jid.ToString());
                                    })
                            .ToArray();
                    });
            }

            public override async Task<IXRIRIX.Common.Device.Peer> FetchPeerById(string id)
            {
                var peers = await FetchPeers();

                return peers.FirstOrDefault(f => f.Id == id);
            }

            public override async Task<IXRIRIX.Common.Device.PeerProfile> FetchPeerProfile(IXRIRIX.Common.Device.Peer peer)
            {
                if (!peer.TryGetImAddress(out var imAddress)) return null;

                var profile = await FetchPeerProfile(imAddress);

                if (profile?.Photo != null)
                {
                    if (Hack.DecodeImage(profile.Photo.Buffer, out var av, out var absText, out var wasFake))
                    {
                        UpdatePeerAvailability(imAddress, new AvailabilityPair(av, absText));

                        if (wasFake)
                        {
                            profile.Photo = null;
                        }
                    }
                }

                return profile;
            }

            protected override MonitoredPeer CreateMonitoredPeer(IXRIRIX.Common.Device.Peer peer)
            {
                var mon = new XmppMonitoredPeer(peer);

                var im = peer.ImAddress;

                if (!string.IsNullOrEmpty(im) && _infos.TryGetValue(im, out var info))
                {
                    mon.Info.UpdateFrom(info);
                }

                return mon;
            }

            private Task<PeerProfile> FetchPeerProfile(string imAddress = null)
            {
                return Device.Xmpp.ReaderLockForResult(async d =>
                {
                    if (d == null)
                    {
                        return null;
                    }

                    imAddress = imAddress ?? d.Me;

                    var vCard = await d.GetvCardAsync(imAddress);

                    XNamespace ns = "vcard-temp";

                    var data = vCard.Descendants(ns + "BINVAL").Select(s => (string)s).FirstOrDefault();
                    var type = vCard.Descendants(ns + "TYPE").Select(s => (string)s).FirstOrDefault();

                    var profile = new PeerProfile();

                    if (data == null)
                    {
                        return profile;
                    }

                    profile.Photo = new RawImage(Convert.FromBase64String(data), type ?? "image/png");

                    return profile;
                }, false);
            }

            private void UpdatePeerAvailability(string from, AvailabilityPair availability)
            {
                var info = new Bundle(new Dictionary<string, object> { { nameof(IAvailabilityProvider.Availability), availability } });

                if (_imAddressToIdMap.TryGetValue(from, out var id))
                {
                    GetMonitoredPeerById(id)?.Info.UpdateFrom(info);
                }

                _infos[from] = info;
            }

            public Task HandleAvatarChanged(XmppSimpleDevice d, AvatarChangedEventArgs e)
            {
                return Task.CompletedTask;
            }

            public async Task HandleStatusChanged(XmppClient d, StatusEventArgs e)
            {
                Logger.Debug($"Availability changed: {e.Jid.Node} -> {e.Status.Availability}; {e.Status.Message}");

                var me = d.Me;

                var myId = (e.Jid.Node + "@" + e.Jid.Domain).ToLower();

                var come = myId.Equals(me, StringComparison.OrdinalIgnoreCase);

                if (Hack.DecodeString(e.Status.Message, out var code, out var absenceText))
                {
                    if (code == 20)
                    {
                        try
                        {
                            if (come)
                            {
                                var profile = await FetchPeerProfile(myId);

                                if (profile.Photo != null)
                                {
                                    if (Hack.DecodeImage(profile.Photo.Buffer, out var av, out var absText, out var wasFake))
                                    {
                                        if (wasFake)
                                        {
                                            profile.Photo = null;
                                        }
                                    }
                                }

                                _myProfile = profile;

                                OnMyProfileChanged();
                            }

                            if (_imAddressToIdMap.TryGetValue(myId, out var id))
                            {
                                GetMonitoredPeerById(id)?.RaiseProfileChanged();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }

                        return;
                    }

                    var availability = (IXRIRIX.Common.Availability)code;

                    var pair = new AvailabilityPair(availability, absenceText);

                    if (come && (_currentAvailability.Availability != availability || _currentAvailability.AbsenceText != absenceText))
                    {
                        OnMyAvailabilityChanged(pair);

                        if (e.Jid.Resource != Device.Resource)
                        {
                            await UpdateMyAvailability(pair, false, false);
                        }
                    }

                    UpdatePeerAvailability(myId, pair);
                }
            }

            #endregion

            public async Task Initialize()
            {
                var av = IXRIRIX.Common.Availability.Free;
                string absText = null;

                _myProfile = await FetchPeerProfile();

                if (_myProfile?.Photo != null)
                {
                    if (Hack.DecodeImage(_myProfile.Photo.Buffer, out av, out absText, out var wasFake))
                    {
                        if (wasFake)
                        {
                            _myProfile.Photo = null;
                        }
                    }
                    else
                    {
                        av = IXRIRIX.Common.Availability.Free;
                    }
                }

                var pair = new AvailabilityPair(av, absText);

                await UpdateMyAvailability(pair, false, false);

                OnMyAvailabilityChanged(pair);

                OnMyProfileChanged();
            }

            protected override void  OnMyAvailabilityChanged(AvailabilityPair availability)
            {
                 base.OnMyAvailabilityChanged(availability);

                 _currentAvailability = availability;
            }
        }

        private readonly XmppSimplePeerFeature _peerFeature;

        #region Instance members

        private AsyncLocked<XmppClient> Xmpp { get; } = new AsyncLocked<XmppClient>();

        private readonly string Resource = $"Integrator_{Platform.Current.Kind}_{DateTimeUtils.GetCurrentUnixTimestampSeconds()}";

        #endregion

        #region Constructors and Destructors

        public XmppSimpleDevice()
            : base(DeviceType.Xmpp)
        {
            _peerFeature = new XmppSimplePeerFeature(this);
        }

        #endregion

        #region Methods

        public override IFeature GetFeature(FeatureType type)
        {
            if (type == FeatureType.Peer)
            {
                return _peerFeature;
            }

            return null;
        }

        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            var dic = (XmppLoadInfo)InitialState;
            try
            {
                if (await ConnectIfNeeded(dic))
                {
                    await _peerFeature.Initialize();

                    IsReady = true;
                }

                await SendPing();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);

                await DropConnection();

                throw;
            }
        }

        private Task SendPing()
        {
            return Xmpp.ReaderLock(d => d.PingAsync(d.Jid.Domain));
        }

        protected override Task<object> InnerLoad(IXRIRIX.Common.Device.DeviceLoadInfo cfg)
        {
            var x = new XmppLoadInfo
            {
                Password = cfg.Password,
            };

            if (cfg.Username.SplitEmailString(out var u, out var domain))
            {
                x.Username = u;
                x.Domain = domain;
            }
            else
            {
                x.Username = cfg.Username;
                x.Domain = cfg.Domain;
            }

            return Task.FromResult<object>(x);
        }

        protected override Task InnerUnload(bool reset)
        {
            return DropConnection();
        }

        private async Task DropConnection()
        {
            try
            {
                await Xmpp.UpdateObject(
                    o =>
                    {
                        try
                        {
                            o?.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }

                        return Task.FromResult<XmppClient>(null);
                    });
            }
            finally
            {
                IsReady = false;
            }
        }

        private Task<bool> ConnectIfNeeded(XmppLoadInfo cfg)
        {
            return Xmpp.UpdateObjectForResult(
                o =>
                {
                    // If we still connected, we'll just assume it's still ok.
                    if (o != null && o.Connected)
                    {
                        return Task.FromResult(new Tuple<bool, XmppClient>(false, o));
                    }

                    var av = new XmppClient(
                        cfg.Domain,
                        cfg.Username,
                        cfg.Password,
                        (XmppClient.AvailableExtensions)0x7FFFFFF, 
                        5222, 
                        true, 
                        null);

                    av.Im.Core.Sent += XmppOnSent;
                    av.Im.Core.Received += XmppOnReceived;

                    av.ActivityChanged += XmppClientOnActivityChanged;
                    av.MoodChanged += XmppClientOnMoodChanged;
                    av.StatusChanged += XmppClientOnStatusChanged;
                    av.AvatarChanged += XmppOnAvatarChanged;

                    av.SubscriptionRequest = OnSubscriptionRequest;

                    av.Connect(Resource);

                    return Task.FromResult(new Tuple<bool, XmppClient>(true, av));
                });
        }

        private void XmppOnReceived(object sender, XmppCore.TraceEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e.Xml);
        }

        private void XmppOnSent(object sender, XmppCore.TraceEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, e.Xml);
        }

        private async void XmppOnAvatarChanged(object sender, AvatarChangedEventArgs e)
        {
            try
            {
                await _peerFeature.HandleAvatarChanged(this, e);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private bool OnSubscriptionRequest(Jid from)
        {
            return true;
        }

        private async void XmppClientOnStatusChanged(object sender, StatusEventArgs e)
        {
            try
            {
                await Xmpp.ReaderLock(d => _peerFeature.HandleStatusChanged(d, e));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private void XmppClientOnMoodChanged(object sender, MoodChangedEventArgs e)
        {

        }

        private void XmppClientOnActivityChanged(object sender, ActivityChangedEventArgs e)
        {

        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            _peerFeature?.Dispose();
        }

        #endregion
    }
}
