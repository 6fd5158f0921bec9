using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Device.Features
{
    // Call control of a device; TelephonyFeature<T> is the base implementation.
    public interface ITelephonyFeature : IFeature
    {
        Call[] Calls { get; }
        DialingEndpoint[] DialingEndpoints { get; }
        CallHub CallHub { get; }
        HookState HookState { get; set; }
        CallDirection DirectionState { get; }
        Contact OtherParty { get; }
        bool IsDnd { get; set; }

        event EventHandler<DataEventArgs> Data;
        event EventHandler<DndChangedEventArgs> DndChanged;
        event EventHandler<HookStateChangedEventArgs> HookStateChanged;
        event EventHandler<CallEventArgs> CallCreated;
        event EventHandler<CallEventArgs> CallRemoved;

        Call CreateCall(CallUpdateInfo info);
        Call GetCallById(string id);
        Task<Call> MakeCall(PreparedNumber destination, DialingEndpoint dialingEndpoint = null, string origin = null);
        Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint);
        Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint);
        Task Answer(Call call, DialingEndpoint dialingEndpoint);
        Task Hangup(Call call);
        Task SetPreferredEndpoint(DialingEndpoint e = null);
        Task Mute(Call call);
        Task Unmute(Call call);
        Task Hold(Call call);
        Task Unhold(Call call);
        Task SendDigits(Call call, string digits);
        Task Deflect(Call call, PreparedNumber destination);
        Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint);
        Task<Call> TransferConsult(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint);
        Task<Call> ConferenceStart(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint);
        Task TransferComplete(Call heldcall, Call call);
        Task TransferCancel(Call heldcall, Call call);
        Task Conference(Call heldcall, Call call);
        Task StartVideo();
        Task StopVideo();
        Task RecordSuspend(Call call);
        Task RecordResume(Call call);
        Task SetOutcome(string outcome, Call call = null);
    }
}
