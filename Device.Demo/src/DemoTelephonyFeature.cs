/*
 * Simulates telephony for the demo device by pushing CallUpdateInfo records into CallHub instead
 * of talking to real hardware. Outgoing calls are created at once in Dialtone, and a background
 * task then moves them on to Dialing and then to a ringing state. Incoming calls, meetings and
 * pickups are built from a few updates in a row. Hangup, deflect and transfer remove calls, while
 * hold, unhold and answer change their state. Call ids come from DemoDevice.NewId, except
 * meetings, which use their own prefix and timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;

namespace Device.Demo
{
    internal class DemoTelephonyFeature : TelephonyFeature<DemoDevice>
    {
        private readonly DemoDevice _parent;

        public DemoTelephonyFeature(DemoDevice parent) : base(parent)
        {
            _parent = parent;
        }

        protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint,
            string origin = null)
        {
            // Calls is copied with ToList before the loop, so updating the hub does not change the
            // set being walked. Each connected call is put on hold before the new call is dialed.
            Calls.Where(f => f.CallState == CallState.Connected).ToList().ForEach(f =>
            {
                CallHub.UpdateCall(new CallUpdateInfo(f.HostId, CallState.Held));
            });

            var id = DemoDevice.NewId();
            // The call is returned to the caller in Dialtone, before Proc runs. Later states
            // arrive only through hub updates.
            var call = CallHub.UpdateCall(new CallUpdateInfo(id, CallState.Dialtone)
            {
                Direction = CallDirection.Outgoing,
                IsCallerOwner = true
            });

            // After 1 s the call moves to Dialing with the dialed contact. After 2 s more it moves
            // to a ringing state. IgnoreIfNotExists is passed on both updates, so the flag applies
            // if the call has been removed meanwhile.
            async Task Proc()
            {
                await Task.Delay(1000);
                
                CallHub.UpdateCall(new CallUpdateInfo(id, CallState.Dialing)
                {
                    Called = _parent.CreateContact(new ContactInfo(destination.DialString))
                }, UpdateCallAction.IgnoreIfNotExists);
                
                
                await Task.Delay(2000);
                
                // Dialing the owner's own internal number is handled separately. For example, with
                // the default "2222", dialing "2222" gives Ringback with no sound, and any other
                // number gives Ringing with the Ringback sound.
                var intSimCall = destination.DialString == Device.OwnerContactInt?.DialString;
                var cs = intSimCall ? CallState.Ringback : CallState.Ringing;
                
                CallHub.UpdateCall(new CallUpdateInfo(id, cs)
                {
                    Sound = intSimCall ? Sounds.None : Sounds.Ringback
                }, UpdateCallAction.IgnoreIfNotExists);
            }

            // The task is not awaited, so a failure in Proc does not reach the caller.
            _ = Task.Run(Proc);

            return Task.FromResult(call);
        }

        public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            var id = DemoDevice.NewId();
            
            // The call is created straight in Dialing, then connected and removed at once, with no
            // delay between the steps.
            var call = CallHub.UpdateCall(new CallUpdateInfo(id, CallState.Dialing)
            {
                Direction = CallDirection.Outgoing,
                IsCallerOwner = true,
                Called = _parent.CreateContact(new ContactInfo(destination.DialString)),
            });

            CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected));
            CallHub.RemoveCallByHostId(call.HostId, true);
            
            // Returns the call that was created and removed.
            return Task.FromResult(call);
        }

        public Call SimulateMeeting(string fromTel)
        {
            // The id uses DateTime.Now.ToString(), so its text follows the current culture's date
            // format.
            var callId = "Meeting" + DateTime.Now.ToString(); 
            
            var called = _parent.CreateContact(new ContactInfo(fromTel, "Hello, demo"));

            var participants = new List<Contact>
            {
                _parent.CreateContact(new ContactInfo("sip:mary.stone@company.example", "Mary Stone", "abcd2134")),
                _parent.CreateContact(new ContactInfo("+447700900123", "Tom Hill")),
                _parent.CreateContact(new ContactInfo("01632960000", "Office")),
                _parent.CreateContact(new ContactInfo("08081570005", "Free!")),
            };
            
            // Two updates are sent with the same participants and Called contact. The first is
            // Dialing and the second is Conferenced. The call returned is the one from the
            // Conferenced update.
            CallHub.UpdateCall(new CallUpdateInfo(callId, CallState.Dialing)
            {
                Participants = participants.ToArray(),
                Called = called,
                Direction = CallDirection.Meeting,
            });

            return CallHub.UpdateCall(new CallUpdateInfo(callId, CallState.Conferenced)
            {
                Participants = participants.ToArray(),
                Called = called,
                Direction = CallDirection.Meeting,
            });
        }

        public Call SimulateIncomingCall(string fromTel)
        {
            // The check is made before the new call exists. If any call is already connected, the
            // new call plays Waiting; otherwise it plays Ringing.
            var withInComingCalls = Calls.Any(f => f.CallState == CallState.Connected);
            
            var id = DemoDevice.NewId();
            var caller = _parent.CreateContact(new ContactInfo(fromTel));
            var called = _parent.CreateContact(new ContactInfo(Device.OwnerContactExt?.Tel, "Free phone"));
            
            // The three Ringing updates share one id and differ only in EndpointAdd. InnerAnswer
            // later walks call.Aors and removes every entry except the line that answers.
            CallHub.UpdateCall(new CallUpdateInfo(id, CallState.Ringing)
            {
                Direction = CallDirection.Incoming,
                Caller = caller,
                Called = called,
                EndpointAdd = $"sip:1007@galnotec",
                Sound = withInComingCalls ? Sounds.Waiting : Sounds.Ringing
            });
            
            CallHub.UpdateCall(new CallUpdateInfo(id, CallState.Ringing)
            {
                Direction = CallDirection.Incoming,
                Caller = caller,
                Called = called,
                EndpointAdd = $"sip:1023n@galnotec",
                Sound = withInComingCalls ? Sounds.Waiting : Sounds.Ringing
            });
            
            return CallHub.UpdateCall(new CallUpdateInfo(id, CallState.Ringing)
            {
                Direction = CallDirection.Incoming,
                Caller = caller,
                Called = called,
                EndpointAdd = $"sip:1007n@galnotec",
                Sound = withInComingCalls ? Sounds.Waiting : Sounds.Ringing
            });
        }

     

        public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            // The destination's dial string is used as the incoming caller, and the call is
            // connected right away. The Call returned is the object from SimulateIncomingCall.
            var call = SimulateIncomingCall(destination.DialString);
            
            CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected));
            
            return Task.FromResult(call);
        }

        protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
        {
            // With no endpoint or an empty LineId, the call is simply connected and no endpoints
            // are removed.
            if (dialingEndpoint == null || dialingEndpoint.LineId.IsNullOrEmpty())
            {
                CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected));
            }
            else
            {
                var lineId = dialingEndpoint?.LineId ?? "";
                
                // This walks a snapshot of the call's Aors plus the ids of the parent's dialing
                // endpoints. For example, with Aors {"a","b"} and LineId "b", "a" is removed with
                // its current state kept, and "b" connects and is added as an endpoint. If LineId
                // matches no entry, every entry gets EndpointRemove and no Connected update is
                // sent.
                foreach (var aor in call.Aors.Concat(call.Parent?.DialingEndpoints?.Select(de=>de.Id) ?? Enumerable.Empty<string>()).ToArray())
                {
                    if (aor == lineId)
                    {
                        CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected)
                        {
                            EndpointAdd = lineId
                        });   
                    }
                    else
                    {
                        CallHub.UpdateCall(new CallUpdateInfo(call.HostId, call.CallState)
                        {
                           EndpointRemove = aor
                        });   
                    }
                }
            }

            return Task.CompletedTask;
        }

        public override Task Hangup(Call call)
        {
            // Removes the call from the hub, passing true, as Deflect and both transfer calls do.
            CallHub.RemoveCallByHostId(call.HostId, true);
            
            return Task.CompletedTask;
        }

        public override Task Hold(Call call)
        {
            // Hold and InnerUnhold only switch the state between Held and Connected. No other call
            // is touched.
            CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Held));
            
            return Task.CompletedTask;
        }

        protected override Task InnerUnhold(Call call)
        {
            CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.Connected));
            
            return Task.CompletedTask;
        }

        public override Task Deflect(Call call, PreparedNumber destination)
        {
            CallHub.RemoveCallByHostId(call.HostId, true);
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Digits are accepted and discarded.
        /// </summary>
        public override Task SendDigits(Call call, string digits)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completing a transfer removes both legs. The demo keeps neither call.
        /// </summary>
        public override Task TransferComplete(Call heldcall, Call call)
        {
            CallHub.RemoveCallByHostId(heldcall.HostId, true);
            CallHub.RemoveCallByHostId(call.HostId, true);
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// The active leg is removed, and the held leg stays as the single call, now marked
        /// Conferenced.
        /// </summary>
        public override Task Conference(Call heldcall, Call call)
        {
            CallHub.RemoveCallByHostId(call.HostId, true);
            CallHub.UpdateCall(new CallUpdateInfo(heldcall.HostId, CallState.Conferenced));
            
            return Task.CompletedTask;
        }

        public override Task<Call> TransferConsult(Call call, PreparedNumber destination,
            DialingEndpoint dialingEndpoint)
        {
            // The original call is marked HeldXfer first. A new outgoing call is then started
            // through InnerMakeCallAsync with no dialing endpoint, and the new call is returned.
            CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.HeldXfer));
            
            return InnerMakeCallAsync(destination, null);
        }
    }
}
