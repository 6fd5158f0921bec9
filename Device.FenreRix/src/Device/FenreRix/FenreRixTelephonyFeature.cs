/*
 * Places outgoing calls, ends them, and polls the server to keep the shared CallHub in step; the
 * other call operations throw NotSupportedException. The device's keep-alive loop calls
 * ProcessPhoneCalls on each pass, and ParseViews turns each server call into a CallUpdateInfo.
 * Dialing and hangup both rely on FenreRixId, which the first keep-alive pass sets.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Logging;

namespace Device.FenreRix
{
	public partial class FenreRixDevice
	{
		class FenreRixTelephonyFeature : TelephonyFeature<FenreRixDevice>
		{
			public FenreRixTelephonyFeature(FenreRixDevice device) : base(device)
			{
			}

			public override Call CreateCall(CallUpdateInfo info)
			{
				return new FenreRixCall(this, info);
			}

			protected override async Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
			{
				// A call placed before the first keep-alive pass has finished sends whatever
				// FenreRixId holds at that moment as the owner.
				var calls = await Device.Client.MakeSimplePhoneCall(Device.FenreRixId, destination.DialString);

				// The first call returned by the server is registered as an outgoing call in
				// setup, with the owner's internal contact as caller.
				return CallHub.UpdateCall(new CallUpdateInfo(calls.First().Id, CallState.Dialing)
				{
					Direction = CallDirection.Outgoing,
					Called = Device.CreateContact(new ContactInfo(destination.DialString, null, null)),
					Caller = Device.OwnerContactInt
				});
			}

			public override async Task Hangup(Call call)
			{
				try
				{
					await Device.Client.DeletePhoneCall(Device.FenreRixId, call.HostId);
				}
				catch (Exception ex)
				{
					Logger.Exception(ex);
					// The error is rethrown so the caller still sees it, and the finally block
					// drops the call locally whether or not the server delete worked.
					throw;
				}
				finally
				{					
					CallHub.RemoveCallByHostId(call.HostId);
				}
			}

			/// <summary>
			/// Syncs the call hub with the server: calls that yield a view on the owner's extension
			/// are updated, and every other known call is removed.
			/// </summary>
			// The phone-call API places and ends calls only.
			public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();
			public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();
			protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();
			public override Task Hold(Call call) => throw new NotSupportedException();
			protected override Task InnerUnhold(Call call) => throw new NotSupportedException();
			public override Task Deflect(Call call, PreparedNumber destination) => throw new NotSupportedException();
			public override Task TransferComplete(Call heldcall, Call call) => throw new NotSupportedException();
			public override Task Conference(Call heldcall, Call call) => throw new NotSupportedException();

			public async Task ProcessPhoneCalls()
			{
				var phoneCallList = await Device.Client.GetSelfPhoneCalls();
				// Collects the ids confirmed in this poll; a call whose views hold no leg on the
				// owner's extension is left out.
				var actualCalls = new System.Collections.Generic.HashSet<string>();

				foreach (var phoneCallInfo in phoneCallList.Entry)
				{
					var data = Device.ParseViews(phoneCallInfo.Id, phoneCallInfo.PhoneCallView);
					
					if (data == null) continue;
					
					CallHub.UpdateCall(data);
					actualCalls.Add(phoneCallInfo.Id);
				}
				
				// Every other known call is dropped, e.g. if the hub holds A and B and the server
				// returns only A, B is removed; an empty Entry list clears them all.
				CallHub.RemoveCallsExcept(actualCalls);
			}
		}
	}
}
