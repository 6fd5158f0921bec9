/*
 * Call-control contract over a MergedCallHub: placing and picking up calls, per-call hold, mute,
 * recording, transfer, conference, deflect and DTMF, plus call outcomes and custom call actions.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface IMergedCallHubManager
    {
        MergedCallHub MergedCallHub { get; }
        bool CanMakeCall { get; }
        /// <summary>
        /// Resolves to a MergedCallModel; origin is optional, and CanMakeCall is exposed beside it
        /// as a plain flag.
        /// </summary>
        Task<MergedCallModel> MakeCall(PreparedNumber tel, string origin = null);
        Task HoldAllCalls();
        Task UnholdAllCalls();
        Task Answer(MergedCallModel call);
        Task Hangup(MergedCallModel call);
        Task Unhold(MergedCallModel call);
        Task Hold(MergedCallModel call);
        Task Mute(MergedCallModel call);
        Task Unmute(MergedCallModel call);
        Task RecordSuspend(MergedCallModel call);
        Task RecordResume(MergedCallModel call);
        Task TransferBlind(MergedCallModel call, string tel);
        Task TransferVm(MergedCallModel call, string tel);
        Task SendDigits(MergedCallModel call, string dtmf);
        /// <summary>
        /// TransferConsult takes a target number, while TransferComplete and TransferCancel take
        /// only the call.
        /// </summary>
        Task TransferConsult(MergedCallModel call, string tel);
        Task TransferComplete(MergedCallModel call);
        Task Conference(MergedCallModel call);
        Task ConferenceStart(MergedCallModel mergedCall, string tel);
        Task TransferCancel(MergedCallModel call);
        Task Deflect(MergedCallModel call, string tel);

        /// <summary>
        /// The call is optional here and in GetCustomCallActions, both defaulting to null.
        /// </summary>
        Task SetOutcome(string outcome, MergedCallModel call = null);

        Task PickupCall(string tel);

        CustomCallActionModel[] GetCustomCallActions(MergedCallModel mergedCall = null);

        /// <summary>
        /// Custom actions are updated as whole models but removed by id only.
        /// </summary>
        void UpdateCustomCallAction(CustomCallActionModel action);

        void RemoveCustomCallAction(string actionId);

        event EventHandler CustomCallActionsChanged;
    }
}
