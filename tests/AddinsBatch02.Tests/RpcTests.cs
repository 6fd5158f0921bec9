using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Addin.Rpc;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensibility.Pipes;
using IXRIRIX.Common.Extensibility.Pipes.DTO;
using Xunit;

namespace AddinsBatch02.Tests
{
    // The RPC add-in on the program's named-pipes server, driven by the client library that other programs use.
    [Collection("App")]
    public class RpcTests
    {
        private readonly App _app;

        public RpcTests(App app)
        {
            _app = app;
        }

        // A pipe of this run's own, as the program's --pipename start option sets it; the client adopts the running program (this process).
        private SimplePipesClient Connect(ConcurrentQueue<CommandDto> events)
        {
            if (string.IsNullOrEmpty(UcEnvironment.PipeNameOverride))
                UcEnvironment.PipeNameOverride = "Integrator-" + Guid.NewGuid().ToString("N");
            Addins.Enable(_app, Addins.Get<RpcAddin>(_app, "RpcAddin"));
            var client = new SimplePipesClient
            {
                PipeName = UcEnvironment.PipeNameOrOverride,
                IntegratorExe = Environment.GetCommandLineArgs()[0],
                ConnectRetryInterval = TimeSpan.FromMilliseconds(200),
            };
            client.Event += (s, e) => events.Enqueue(e.Command);
            client.Connect();
            return client;
        }

        // Mono's pipes on Unix can't wait for the reader to drain (the bytes are written before): only that is passed over.
        private static void Send(Action send)
        {
            try
            {
                send();
            }
            catch (PlatformNotSupportedException)
            {
            }
        }

        private static CallsResponseDto.CallDto Listed(ConcurrentQueue<CommandDto> events, string tel) =>
            events.OfType<CallsResponseDto>().SelectMany(c => c.Payload.Calls).LastOrDefault(c => c.CalledTel == tel);

        [Fact]
        public void MakeCallDialsOnTheDemoDeviceAndTheClientGetsTheCallEvents()
        {
            var events = new ConcurrentQueue<CommandDto>();
            using (var client = Connect(events))
            {
                Send(() => client.MakeCall("tel:0800500031?src=rpc"));

                App.Until(() => _app.Call("0800500031") != null);
                App.Until(() => Listed(events, "0800500031") != null);
                var call = Listed(events, "0800500031");
                Assert.Equal(CallDirection.Outgoing, call.Direction);
                App.Until(() => events.Any(e => e is HookStateChangedResponseDto));

                Send(() => client.Hangup(call.Id));
                App.Until(() => _app.Call("0800500031") == null);
                App.Until(() => events.OfType<CallsResponseDto>().Last().Payload.Calls.All(c => c.CalledTel != "0800500031"));
            }
        }

        [Fact]
        public void AnUnknownCommandIsDroppedAndThePipeStaysUsable()
        {
            var events = new ConcurrentQueue<CommandDto>();
            using (var client = Connect(events))
            {
                Send(() => client.SendData(Encoding.UTF8.GetBytes("{\"id\":\"Dial\",\"payload\":{\"tel\":\"0800500032\"}}")));
                Send(() => client.MakeCall("0800/500033"));

                App.Until(() => _app.Call("0800500033") != null);
                Assert.Null(_app.Call("0800500032"));
                _app.Session.MergedCallHub.Hangup(_app.Call("0800500033")).Wait();
                App.Until(() => _app.Call("0800500033") == null);
            }
        }
    }
}
