using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.Xsi.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using CallCenter = IXRIRIX.Common.Device.CallCenter;
using XsiAgentState = Device.Xsi.Client.AgentState;

namespace Device.Xsi
{
    // The call-centre agent: the centres of the user's call center service, joining/leaving them, the ACD state with
    // its unavailable codes, and the outgoing number (DNIS) calls are made as.
    public abstract class XsiAgentFeature<T> : AgentFeature<T> where T : XsiDevice
    {
        private static readonly XsiAgentStateInfo[] States =
        {
            new XsiAgentStateInfo(XsiAgentState.SignIn, IXRIRIX.Common.AgentState.SigningIn),
            new XsiAgentStateInfo(XsiAgentState.Available, IXRIRIX.Common.AgentState.Available),
            new XsiAgentStateInfo(XsiAgentState.Unavailable, IXRIRIX.Common.AgentState.Unavailable),
            new XsiAgentStateInfo(XsiAgentState.SignOut, IXRIRIX.Common.AgentState.SigningOut)
        };

        private Client.CallCenter _dto;
        private XsiStartupInfo _info;
        private Supervisors _supervisors;
        private XsiCallCenter[] _callCenters;

        protected XsiAgentFeature(T device) : base(device)
        {
        }

        public override AgentStateInfo[] SupportedAgentStates => _dto == null ? new AgentStateInfo[0] : States;

        protected abstract Task<UserAdditionalEnterpriseGroupDetails> GetUser(string userId);
        protected abstract Task<ACDDNIS> GetAcdDnis(string userId);
        protected abstract Task<ACDCallDispostionCodes> GetDispositionCodes(string userId);

        public void Initialize(Client.CallCenter cc, XsiStartupInfo info, ACDAgentUnavailableCodes codes, Supervisors supervisors)
        {
            _dto = cc;
            _info = info;
            _supervisors = supervisors;
            _callCenters = null;
            BreakReasons = codes?.ToBreakReasons() ?? new XsiBreakReasonInfo[0];
            AgentState = new AgentStatePair(ToAgentState(cc.agentACDState), cc.agentUnavailableCode);
        }

        private static IXRIRIX.Common.AgentState ToAgentState(XsiAgentState s) =>
            s == XsiAgentState.WrapUp ? IXRIRIX.Common.AgentState.Unavailable : States.First(i => i.XsiState == s).State;

        public override async Task<CallCenter[]> FetchCallCenters()
        {
            if (_dto == null) return new CallCenter[0];
            if (_callCenters != null) return _callCenters;
            var list = new List<XsiCallCenter>();
            foreach (var d in _dto.callCenters ?? new CallCenterDetails[0])
            {
                var codes = await GetOrDefault(() => GetDispositionCodes(d.serviceUserId));
                var dnis = await GetOrDefault(() => GetAcdDnis(d.serviceUserId));
                var name = d.serviceUserId.Contains("@") ? d.serviceUserId.Substring(0, d.serviceUserId.IndexOf('@')) : d.serviceUserId;
                list.Add(new XsiCallCenter(this, _info.FixUserId(d.serviceUserId), name, d, _supervisors?.supervisorDetails ?? new UserDetailInfo[0], codes, dnis));
            }
            return _callCenters = list.ToArray();
        }

        private static async Task<TR> GetOrDefault<TR>(Func<Task<TR>> f) where TR : class
        {
            try { return await f(); }
            catch { return null; }
        }

        public override async Task ChangeState(AgentStatePair agentState)
        {
            var state = States.First(s => s.State == agentState.AgentState).XsiState;
            await Request(new Client.CallCenter { agentACDState = state, agentACDStateSpecified = true, agentUnavailableCode = agentState.BreakReasonId });
            _dto.agentACDState = state;
            AgentState = agentState;
        }

        public override Task Join(CallCenter callCenter) => SetAvailable(callCenter, true);

        public override Task Unjoin(CallCenter callCenter) => SetAvailable(callCenter, false);

        private async Task SetAvailable(CallCenter callCenter, bool available)
        {
            var dto = ((XsiCallCenter)callCenter).CallCenterDetailsDto;
            await Request(new Client.CallCenter { callCenters = new[] { new CallCenterDetails { serviceUserId = dto.serviceUserId, available = available, availableSpecified = true } } });
            dto.available = available;
        }

        public override async Task SetOutgoingNumber(OutgoingNumber outgoingNumber)
        {
            var dnis = ((XsiOutgoingNumber)outgoingNumber).Dto;
            await Request(new Client.CallCenter { outgoingCallDNIS = new OutgoingCallDNIS { serviceUserId = ((XsiCallCenter)outgoingNumber.CallCenter).CallCenterDetailsDto.serviceUserId, name = dnis.name } });
            OutgoingNumberId = outgoingNumber.Id;
        }

        // Calls go out as the agent's own number again.
        public override async Task SetDefaultOutgoingNumber()
        {
            await Request(new Client.CallCenter { outgoingCallDNIS = new OutgoingCallDNIS() });
            OutgoingNumberId = null;
        }

        protected override async Task InnerMonitor(CallCenter callCenter)
        {
            if (!await Device.Subscribe(callCenter.Id, EventPackage.CallCenterQueue, false)) throw new InvalidOperationException("Not connected");
        }

        protected override Task InnerUnmonitor(CallCenter callCenter) => Device.Unsubscribe(callCenter.Id);

        // The server tells an agent only about itself: the agent is listed while joined.
        public override Task<AgentInfo[]> FetchAgents(CallCenter callCenter) =>
            Task.FromResult(((XsiCallCenter)callCenter).CallCenterDetailsDto.available ? new[] { new AgentInfo(callCenter, Device.OwnerUserId, true) } : new AgentInfo[0]);

        private async Task Request(Client.CallCenter cc)
        {
            if (!await Device.CallCenterRequestInternal(cc)) throw new InvalidOperationException("Not connected");
        }
    }
}
