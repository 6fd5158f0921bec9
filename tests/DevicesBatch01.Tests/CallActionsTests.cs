using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using Xunit;

namespace DevicesBatch01.Tests
{
    // A call offers no action that its device's telephony feature throws on (NotImplemented/NotSupported): each action a
    // ringing, connected or held call of the device offers is carried out on it.
    [Collection("App")]
    public class CallActionsTests
    {
        private static readonly Dictionary<CallAction, Func<Call, Task>> Do = new Dictionary<CallAction, Func<Call, Task>>
        {
            [CallAction.Answer] = c => c.Answer(), [CallAction.Hangup] = c => c.Hangup(), [CallAction.Hold] = c => c.Hold(), [CallAction.Unhold] = c => c.Unhold(),
            [CallAction.Deflect] = c => c.Deflect("203"), [CallAction.SendDigits] = c => c.SendDigits("1"), [CallAction.TransferBlind] = c => c.TransferBlind("203"),
            [CallAction.TransferConsult] = c => c.TransferConsult("203"), [CallAction.TransferCancel] = c => c.TransferCancel(c),
            [CallAction.TransferComplete] = c => c.TransferComplete(c), [CallAction.Conference] = c => c.Conference(c)
        };
        private readonly App _app;

        public CallActionsTests(App app)
        {
            _app = app;
        }

        [Theory]
        [InlineData(DeviceType.Telepo)]
        [InlineData(DeviceType.Zoom)]
        [InlineData(DeviceType.Goto)]
        [InlineData(DeviceType.Caltetix)]
        [InlineData(DeviceType.T2600Hz)]
        public void CallsOfferOnlyWhatTheirDeviceDoes(DeviceType type)
        {
            var phone = _app.Scope.Resolve<IDeviceFactory>().CreateDeviceByType(type).TelephonyFeature();
            var thrown = new List<string>();
            foreach (var state in new[] { CallState.Ringing, CallState.Connected, CallState.Held })
            {
                var call = phone.CreateCall(new CallUpdateInfo("c-" + state, state) { Direction = CallDirection.Incoming });
                foreach (var action in Do.Keys.Where(a => call.Actions.HasFlag(a)))
                {
                    try
                    {
                        Task.Run(() => Do[action](call)).Wait(2000);
                    }
                    catch (Exception e) when ((e as AggregateException)?.InnerException is NotImplementedException or NotSupportedException)
                    {
                        thrown.Add(state + ": " + action);
                    }
                    catch (Exception)
                    {
                        // Not signed in: the device tried it.
                    }
                }
            }
            Assert.Empty(thrown);
        }
    }
}
