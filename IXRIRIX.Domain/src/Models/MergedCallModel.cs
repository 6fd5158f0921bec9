using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Domain.Models
{
    // A snapshot of one or more device calls to the same other party, shown and driven as one call.
    [Serializable]
    public class MergedCallModel : ICallSourceModel
    {
        private readonly DeviceType[] _hideAnswer;

        [JsonConstructor]
        private MergedCallModel()
        {
        }

        // A call to the number that is asked for but not placed on a device.
        public MergedCallModel(PreparedNumber number)
        {
            Id = Guid.NewGuid().ToString("N");
            Direction = CallDirection.Outgoing;
            CalledContact = RemoteParty = new ContactModel(number.DialString) { DialString = number.DialString, DisplayTel = number.Text };
            StartTimeUtc = DateTime.UtcNow;
        }

        public MergedCallModel(IEnumerable<Call> calls, UcSession session, DeviceType[] hideAnswer = null, string oldId = null)
        {
            var all = calls.ToArray();
            _hideAnswer = hideAnswer ?? new DeviceType[0];
            Id = oldId ?? Guid.NewGuid().ToString("N");
            Calls = all.Select(CallModel.FromCall).ToArray();
            var main = all.OrderByDescending(o => StatePriority(o.CallState)).FirstOrDefault();
            if (main == null) return;

            CallState = main.CallState;
            Direction = main.Direction;
            CallerContact = ContactModel.FromContact(main.CallerContact);
            CalledContact = ContactModel.FromContact(main.CalledContact);
            LocalParty = ContactModel.FromContact(main.LocalParty);
            RemoteParty = ContactModel.FromContact(main.RemoteParty);
            AcdGroup = ContactModel.FromContact(all.Select(s => s.AcdGroup).FirstOrDefault(f => f != null));
            AcdGroupId = all.Select(s => s.AcdGroupId).FirstOrDefault(f => !string.IsNullOrEmpty(f));
            Outcome = all.Select(s => s.Outcome).FirstOrDefault(f => !string.IsNullOrEmpty(f));
            Participants = all.Where(w => w.Participants != null).SelectMany(s => s.Participants).Select(ContactModel.FromContact).ToArray();
            StartTimeUtc = all.Min(m => m.StartTimeUtc);
            CustomData = all.Where(w => w.CustomData != null).SelectMany(s => s.CustomData)
                .GroupBy(g => g.Key).ToDictionary(d => d.Key, d => d.First().Value);
            Endpoints = all.SelectMany(c => (c.Parent.DialingEndpoints ?? new DialingEndpoint[0]).Where(e => c.AorsOrDefault.Contains(e.Id)))
                .Select(e => new DialingEndpointModel(e)).ToArray();
            CustomCallActionsNames = all.Select(s => s.GetCustomCallActionsNames()).Where(w => w != null).SelectMany(s => s)
                .GroupBy(g => g.Key).ToDictionary(d => d.Key, d => d.Select(s => s.Value).Distinct().ToArray());

            var actions = CallAction.None;
            foreach (var c in all)
            {
                var a = c.Actions;
                if (_hideAnswer.Contains(c.Parent.Device.DeviceType)) a &= ~CallAction.Answer;
                actions |= a;
            }
            if (session != null)
            {
                if (!session.CheckFeature(ControlledFeature.ConsultTransfer)) actions &= ~(CallAction.TransferConsult | CallAction.TransferComplete);
                if (!session.CheckFeature(ControlledFeature.DirectTransfer)) actions &= ~CallAction.TransferBlind;
                if (!session.CheckFeature(ControlledFeature.CallConference)) actions &= ~(CallAction.Conference | CallAction.ConferenceStart);
            }
            CallActions = actions;
        }

        // Higher is more relevant: the state the user is most likely acting on wins.
        private static int StatePriority(CallState s)
        {
            switch (s)
            {
                case CallState.Connected:
                case CallState.Conferenced:
                    return 6;
                case CallState.Ringing:
                    return 5;
                case CallState.Dialtone:
                case CallState.Dialing:
                case CallState.Dialback:
                case CallState.Network:
                case CallState.Ringback:
                    return 4;
                case CallState.Held:
                case CallState.HeldXfer:
                case CallState.Park:
                    return 3;
                case CallState.Busy:
                case CallState.Transfering:
                    return 2;
                case CallState.Disconnected:
                    return 1;
                default:
                    return 0;
            }
        }

        // The same call after it has left every device: its state is final.
        public MergedCallModel ToCompleted()
        {
            var c = (MergedCallModel)MemberwiseClone();
            c.Completed = true;
            c.CallState = CallState.Disconnected;
            c.CallActions = CallAction.None;
            c.EndTimeUtc = DateTime.UtcNow;
            return c;
        }

        public string Id { get; private set; }
        public string UniqueId => Id;
        public CallModel[] Calls { get; private set; } = new CallModel[0];
        public CallState CallState { get; private set; }
        public CallAction CallActions { get; private set; }
        public CallDirection Direction { get; private set; }
        public ContactModel CallerContact { get; private set; }
        public ContactModel CalledContact { get; private set; }
        public ContactModel LocalParty { get; private set; }
        public ContactModel RemoteParty { get; private set; }
        public ContactModel[] Participants { get; private set; } = new ContactModel[0];
        public ContactModel AcdGroup { get; private set; }
        public string AcdGroupId { get; private set; }
        public string Outcome { get; private set; }
        public DateTime StartTimeUtc { get; private set; }
        public DateTime? EndTimeUtc { get; private set; }
        public DialingEndpointModel[] Endpoints { get; private set; } = new DialingEndpointModel[0];
        public Dictionary<string, string> CustomData { get; private set; } = new Dictionary<string, string>();
        [JsonIgnore]
        public Dictionary<CallAction, string[]> CustomCallActionsNames { get; private set; }
        public bool Completed { get; private set; }
        public TimeSpan Duration => (EndTimeUtc ?? DateTime.UtcNow) - StartTimeUtc;
        public bool HasCallDetails => AcdGroup != null || !string.IsNullOrEmpty(AcdGroupId) || CustomData.Count > 0;
        public bool CanRaiseCallActivties => Completed;

        // True when the party with this number or address is an internal one (an extension, not an outside line).
        public bool IsLocal(string number, string email)
        {
            if (Direction == CallDirection.Internal) return true;
            var party = new[] { CallerContact, CalledContact }.Concat(Participants).FirstOrDefault(f => f != null &&
                (!string.IsNullOrEmpty(number) && (f.DialString == number || f.DisplayTel == number) ||
                 !string.IsNullOrEmpty(email) && string.Equals(f.Email, email, StringComparison.OrdinalIgnoreCase)));
            return party?.IsInternal ?? false;
        }

        // True when the call is in one of the given states (the states combine as bits).
        public bool CanAutoPopup(CallState states)
        {
            if (Completed || CallState == CallState.None) return false;
            return CallState == states || ((int)states & (int)CallState) == (int)CallState;
        }

        [VerboseDescription]
        public override string ToString()
        {
            return $"{Id}: {Direction} {CallState} {CallerContact?.DialString} -> {CalledContact?.DialString} ({Calls.Length} calls)";
        }
    }
}
