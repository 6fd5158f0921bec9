/*
 * Works out one hook state, call direction and remote party from a device's current calls.
 * CalculateHookState picks one call by priority. When no call applies, it keeps the previous state
 * for certain states that calls cannot produce. It returns the three values in the immutable
 * Result struct.
 */
using System.Linq;

namespace IXRIRIX.Common.Device
{
    public static class TelephonyDeviceUtils
    {
        public struct Result
        {
            public HookState HookState { get; }
            public CallDirection DirectionState { get; }
            public Contacts.Contact OtherParty { get; }

            public Result(HookState hookState, CallDirection callDirection, Contacts.Contact otherParty)
            {
                this.HookState = hookState;
                this.DirectionState = callDirection;
                this.OtherParty = otherParty;
            }
        }

        /// <summary>
        /// Helper routine to calculate the hook state from calls.
        /// </summary>
        public static Result CalculateHookState(HookState currentState, Call[] calls)
        {
            var hookState = HookState.OnHook;
            var state = CallDirection.None;
            Contacts.Contact otherParty = default;

            // calls must not be null. A ringing call takes priority over all others and is
            // returned at once with its direction and remote party.
            var ringCall = calls.FirstOrDefault(f => f.CallState == CallState.Ringing);
            if (ringCall != null)
            {
                return new Result(HookState.Ringing, ringCall.Direction, ringCall.RemoteParty);
            }

            // Active means any state other than Held or HeldXfer; ringing calls have already
            // returned, so this is the first non-held call in array order.
            var activeCall = calls
                .FirstOrDefault(f =>
                    f.CallState != CallState.Held &&
                    f.CallState != CallState.HeldXfer);
            var heldCall = calls
                .FirstOrDefault(f =>
                    f.CallState == CallState.Held ||
                    f.CallState == CallState.HeldXfer);

            // An active call beats a held one: for [held call A, other call B] the result is
            // OffHook with B's direction and party.
            if (activeCall != null)
            {
                hookState = HookState.OffHook;
                state = activeCall.Direction;
                otherParty = activeCall.RemoteParty;
            }
            else if (heldCall != null)
            {
                hookState = HookState.Held;
                state = heldCall.Direction;
                otherParty = heldCall.RemoteParty;
            }

            // When no call applied, the result would be OnHook. If the current state is Busy,
            // Conference, FailedCall, InCall or VoiceMail, that state is kept instead, with
            // direction None and no party. Example: empty calls with currentState Busy gives Busy,
            // while currentState Held gives OnHook.
            if (HookState.OnHook == hookState &&
                (HookState.Busy == currentState ||
                HookState.Conference == currentState ||
                HookState.FailedCall == currentState ||
                HookState.InCall == currentState ||
                HookState.VoiceMail == currentState))
            {
                hookState = currentState;
            }

            return new Result(hookState, state, otherParty);
        }
    }
}
