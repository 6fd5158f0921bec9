/*
 * Connects a named pipe to the add-in host in both directions. Load registers this object as the
 * pipe's message handler. Incoming bytes go to ProcessBytes, which passes them to a JSON reader;
 * each object the reader returns is unpacked into a command and sent to the matching host call.
 * Host events that have no recipient are turned into response objects, serialized to compact UTF-8
 * JSON and raised through Event for the pipe layer. Unload removes the handler under the same pipe
 * name, and Reset replaces the reader.
 */
namespace Addin.Rpc
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Timers;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Addin;
    using IXRIRIX.Common.Analytics;
    using IXRIRIX.Common.Exceptions;
    using IXRIRIX.Common.Extensibility.Pipes;
    using IXRIRIX.Common.Extensibility.Pipes.DTO;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.AddinHost;
    using IXRIRIX.AddinHost.Models;

    [AddinDescription(AddinId, Description = AddinDescription)]
    public class RpcAddin : AddinBase, IPipesMessageHandler, IDisposable
    {
        private readonly IAddinHost _addinHost;
        private readonly INamedPipesExtensibility _namedPipesExtensibility;
        private const string AddinId = "RpcAddin";
        private const string AddinDescription = "Named pipes";

        public RpcAddin(IAddinHost addinHost, INamedPipesExtensibility namedPipesExtensibility)
            : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
            // Host events reach AddinHostOnEvent from construction on, so they do not wait for
            // Load.
            _addinHost.Event += AddinHostOnEvent;
            _namedPipesExtensibility = namedPipesExtensibility;
        }

        private void TestTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            var r = new TestResponseDto
            {
                Payload = new TestResponseDto.PayloadDto()
            };
            OnEvent(r);
        }

        public override Task Load(string cfg)
        {
            Analyst.Current.TrackEvent("Addin.Rpc");
            // Load and Unload both use UcEnvironment.PipeNameOrOverride, so RemoveHandler targets
            // the same registration.
            return _namedPipesExtensibility.AddHandler(UcEnvironment.PipeNameOrOverride, this);
        }

        private async Task ProcessCommand(JObject cmd)
        {
            var cmdDto = CommandDto.Unpack(cmd);
            // Input that cannot be unpacked into a command is ignored without error, but a
            // recognised command type that no case handles reaches the default branch and throws.
            if (cmdDto == null)
                return;
            switch (cmdDto)
            {
                case RegisterApiAddressRequestDto _:
                    await _addinHost.RegisterApiAddress(((RegisterApiAddressRequestDto)cmdDto).Payload.ApiAddress);
                    break;
                case ShowViewRequestDto _:
                    await _addinHost.ShowView(new ShowViewParams(((ShowViewRequestDto)cmdDto).Payload.View));
                    break;
                case MakeCallRequestDto _:
                    var tel = ((MakeCallRequestDto)cmdDto).Payload.Tel;
                    // Only values containing a colon are trimmed with SplitRight and SplitLeft.
                    // Slashes are removed in every case, so "030/1234" is dialled as "0301234".
                    if (tel.Contains(":"))
                        tel = tel.SplitRight(":").SplitLeft("?");
                    tel = tel.Replace("/", "");
                    try
                    {
                        // When the host throws MakeCallThroughUiException, the command does not
                        // fail: the exception's URL is sent back over the pipe as an event. Other
                        // exceptions propagate to ProcessBytes.
                        await (_addinHost.MakeCall(tel));
                    }
                    catch (MakeCallThroughUiException e)
                    {
                        var resp = new MakeCallThroughUiDto
                        {
                            Payload = new MakeCallThroughUiDto.PayloadDto
                            {
                                Url = e.UrlToDial
                            }
                        };
                        OnEvent(resp);
                    }
                    break;
                case CallActionRequestDto _:
                    await (_addinHost.DoCallAction(((CallActionRequestDto)cmdDto).Payload.CallAction,
                        ((CallActionRequestDto)cmdDto).Payload.CallId, ((CallActionRequestDto)cmdDto).Payload.Destination));
                    break;
                default:
                    // The command's Id becomes the exception message.
                    throw new NotSupportedException(cmdDto.Id);
            }
        }

        private void OnEvent(object data)
        {
            // The data is serialized without indentation and encoded as UTF-8. With no subscriber
            // to Event, the message is not sent anywhere.
            Event?.Invoke(this, new PipesEventEventArgs(Encoding.UTF8.GetBytes(data.SerializeToJson(Formatting.None))));
        }

        public override Task Unload()
        {
            return _namedPipesExtensibility.RemoveHandler(UcEnvironment.PipeNameOrOverride);
        }

        /// <summary>
        /// The reader persists across ProcessBytes calls, so its state carries from one read to the
        /// next until Reset replaces it.
        /// </summary>
        private ContinuousJsonReader _jsonReader = new ContinuousJsonReader();

        public async Task ProcessBytes(byte[] received, int read)
        {
            // Only the first 'read' bytes of the buffer are passed on. Commands are awaited one at
            // a time in the order returned, so an exception from one command skips the rest of
            // that batch.
            var jsonObjects = _jsonReader.Append(received, read);
            foreach (var o in jsonObjects)
                await ProcessCommand(o);
        }

        public event EventHandler<PipesEventEventArgs> Event;

        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            // Events addressed to a specific recipient are not forwarded over the pipe; only
            // events without a RecipientId are sent.
            if (e.RecipientId != null)
                return;

            object response = null;

            // Each call becomes a flat DTO. A missing caller or called contact leaves its tel and
            // name fields null.
            if (e.Event is CallsChangedEventModel c)
            {
                response = new CallsResponseDto
                {
                    Payload = new CallsResponseDto.PayloadDto
                    {
#pragma warning disable 618
                        Calls = c.Payload.Calls.ToEnumerableWithNullCheck().Select(i => new CallsResponseDto.CallDto
#pragma warning restore 618
                        {
                            Id                = i.UniqueId,
                            CallState         = i.CallState,
                            Direction         = i.Direction,
                            CallerTel         = i.CallerContact?.DialString,
                            CallerName        = i.CallerContact?.DisplayName,
                            CalledTel         = i.CalledContact?.DialString,
                            CalledName        = i.CalledContact?.DisplayName,
#pragma warning disable 618
                            CallActions       = i.CallActions,
#pragma warning restore 618
                        }).ToArray()
                    }
                };
            }
            else if (e.Event is HookStateChangedEventModel hook)
                response = new HookStateChangedResponseDto
                {
                    Payload = new HookStateChangedResponseDto.PayloadDto
                    {
                        HookState = hook.HookState
                    }
                };
            else if (e.Event is DndChangedEventModel dnd)
                response = new DndChangedResponseDto
                {
                    Payload = new DndChangedResponseDto.PayloadDto
                    {
                        IsDnd = dnd.IsDnd
                    }
                };

            // Event types other than the three matched above leave response null, and nothing is
            // sent.
            if (response != null)
                OnEvent(response);
        }

        public void Reset()
        {
            // A fresh reader drops whatever the previous reader held, so later bytes are parsed
            // from a clean start.
            _jsonReader = new ContinuousJsonReader();
        }

        public void Dispose()
        {
        }
    }
}
