/*
 * Server side of the command and notify pipes, run as one shared instance. Start launches two
 * accept loops on one cancellation token; each creates pipe instances, waits for a client and
 * hands each connection to its own handler. Command connections read a JSON request, raise
 * MessageReceived and wait up to 30 seconds for the answer given through the event args. Each
 * notify connection owns a queue in m_notifyQueue that Notify fills. Every client message is
 * answered with one queued item or an echo. Stop cancels everything and makes later Notify calls
 * return at once.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using IXRIRIX.Common.Logging;
using UC.Model;

namespace IXRIRIX.Common.Pipe;

public class PipeServer
{
    public static readonly PipeServer Instance = new();

    /// <summary>
    /// Set only by Stop; Notify checks it and does nothing once stopped.
    /// </summary>
    private bool m_isDisposed;

    /// <summary>
    /// Shared by both accept loops and every client handler; cancelled and disposed by Stop.
    /// </summary>
    private readonly CancellationTokenSource m_cancellationTokenSource = new();
    /// <summary>
    /// One pending-notification queue per connected notify client, keyed by its pipe stream; added
    /// when the handler starts and removed when it ends.
    /// </summary>
    private readonly ConcurrentDictionary<NamedPipeServerStream, ConcurrentQueue<PipeRequest>> m_notifyQueue = new();

    public event EventHandler<PipeRequestEventArgs>? MessageReceived;

    private PipeServer() { }

    public void Start()
    {
        var token = m_cancellationTokenSource.Token;
        // Both loops run without being awaited and log their own errors.
        StartCommandServerAsync(token).NoWarning();
        StartNotifyServerAsync(token).NoWarning();
        Logger.Info("Pipe server started");
    }

    /// <summary>
    /// Grants the account running the server full control, and every account (WorldSid) read/write
    /// plus synchronize, so clients under other accounts can connect.
    /// </summary>
    private static PipeSecurity CreatePipeSecurity()
    {
        var pipeSecurity = new PipeSecurity();
        using (var identity = WindowsIdentity.GetCurrent())
        {
            if (identity.User != null)
            {
                pipeSecurity.AddAccessRule(new PipeAccessRule(
                    identity.User,
                    PipeAccessRights.FullControl,
                    AccessControlType.Allow));
            }
        }
        pipeSecurity.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.WorldSid, null),
            PipeAccessRights.ReadWrite | PipeAccessRights.Synchronize,
            AccessControlType.Allow));
        return pipeSecurity;
    }

    private async Task StartNotifyServerAsync(
        CancellationToken token)
    {
        var pipeSecurity = CreatePipeSecurity();

        while (!token.IsCancellationRequested)
        {
            try
            {
                // Allowing the maximum number of instances lets each client have its own instance
                // while earlier ones are still being served.
                var pipeServer = NamedPipeServerStreamAcl.Create(
                    PipeConstants.NotifyPipeName,
                    PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous, 0, 0, pipeSecurity);

                Logger.Info($"Notify pipe server created, waiting for connection");
                // Awaiting the continuation means the next instance is created only after this one
                // has a client or has failed; the client handler itself runs in the background.
                await pipeServer.WaitForConnectionAsync(token)
                    .ContinueWith(task =>
                    {
                        if (task.IsCompletedSuccessfully)
                        {
                            HandleNotifyClientAsync(pipeServer, token).NoWarning();
                        }
                        else
                        {
                            pipeServer.Dispose();
                            // Cancellation during shutdown is expected and not logged.
                            if (task.Exception != null && task.Exception.InnerException is not OperationCanceledException)
                            {
                                Logger.Error($"Notify pipe connection error: {task.Exception.InnerException}");
                            }
                        }
                    }, token);
            }
            catch (Exception e)
            {
                Logger.Error($"Notify pipe error: {e}");
            }
        }
    }

    private async Task HandleNotifyClientAsync(NamedPipeServerStream pipeServer, CancellationToken token)
    {
        var traceId = TraceToken.Newest;
        try
        {
            var notifyQueue = new ConcurrentQueue<PipeRequest>();
            // Registering the queue lets Notify reach this client from now on; notifications sent
            // before it connected are never delivered to it.
            var ret = m_notifyQueue.TryAdd(pipeServer, notifyQueue);
            Logger.Info($"[{traceId}]Notify pipe client begin receive, {pipeServer.GetImpersonationUserName()}, ret: {ret}");
            // The stream is disposed when the loop ends, before finally removes its queue by the
            // same reference.
            using (pipeServer)
            {
                var readBuffer = new byte[PipeConstants.BufferSize];
                while (pipeServer.IsConnected && !token.IsCancellationRequested)
                {
                    var readWriter = new ArrayBufferWriter<byte>(PipeConstants.BufferSize);
                    var length = 0;
                    // Reads one complete client message in chunks; 0 bytes means the client closed
                    // the pipe.
                    do
                    {
                        Array.Clear(readBuffer, 0, readBuffer.Length);
                        length = await pipeServer.ReadAsync(readBuffer, token);
                        if (length > 0)
                        {
                            readWriter.Write(readBuffer.AsMemory(0, length).Span);
                        }
                    } while (!pipeServer.IsMessageComplete && length > 0);

                    if (length == 0)
                    {
                        Logger.Info($"[{traceId}]Notify pipe client disconnected");
                        break;
                    }

                    var exist = false;
                    // At most one notification goes out per client message, so a client receives
                    // queued items one poll at a time, in enqueue order.
                    if (notifyQueue.TryDequeue(out var requestInfo))
                    {
                        var mesgId = TraceToken.Newest;
                        var jsonStr = JsonSerializer.Serialize(requestInfo);
                        var writer = new ArrayBufferWriter<byte>();
                        Logger.Info($"[{traceId}:{mesgId}]Notify pipe message: {jsonStr}");
                        using (var jsonWriter = new Utf8JsonWriter(writer))
                        {
                            jsonWriter.WriteRawValue(jsonStr, false);
                            jsonWriter.Flush();
                            await pipeServer.WriteAsync(writer.WrittenMemory, token);
                            await pipeServer.FlushAsync(token);
                            Logger.Info($"[{traceId}:{mesgId}]Notify pipe message sent");
                            exist = true;
                        }
                    }

                    if (!exist)
                    {
                        // Nothing queued: the client's own bytes go back unchanged, which for a
                        // heartbeat poll tells it there is nothing new.
                        await pipeServer.WriteAsync(readWriter.WrittenMemory, token);
                        await pipeServer.FlushAsync(token);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error($"[{traceId}]Notify pipe client error {e}");
        }
        finally
        {
            // Runs on every exit path, so Notify stops enqueuing for a client that has gone.
            var ret = m_notifyQueue.TryRemove(pipeServer, out _);
            Logger.Info($"[{traceId}]Notify pipe client removed, result: {ret}");
        }
    }

    private async Task StartCommandServerAsync(CancellationToken token)
    {
        var pipeSecurity = CreatePipeSecurity();

        while (!token.IsCancellationRequested)
        {
            try
            {
                var pipeServer = NamedPipeServerStreamAcl.Create(
                    PipeConstants.CommandPipeName,
                    PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous, 0, 0, pipeSecurity);
                await pipeServer.WaitForConnectionAsync(token)
                    .ContinueWith(task =>
                    {
                        if (task.IsCompletedSuccessfully)
                        {
                            // The handler runs on the thread pool so this loop can go straight
                            // back to accepting.
                            Task.Run(async () =>
                            {
                                await HandleCommandClientAsync(pipeServer, token);
                            });
                        }
                        else
                        {
                            pipeServer.Dispose();
                            if (task.Exception != null && task.Exception.InnerException is not OperationCanceledException)
                            {
                                Logger.Error($"Notify pipe connection error: {task.Exception.InnerException}");
                            }
                        }
                    }, token);
            }
            catch (Exception e)
            {
                Logger.Error($"Cmd pipe client error {e}");
            }
        }
    }

    private async Task HandleCommandClientAsync(
        NamedPipeServerStream pipeServer,
        CancellationToken token)
    {
        var traceId = TraceToken.Newest;
        try
        {
            using (pipeServer)
            {
                Logger.Info($"[{traceId}]Cmd pipe client connected, {pipeServer.GetImpersonationUserName()}");
                // Only the first length bytes of each read are copied, so leftover bytes from
                // earlier reads in this buffer are never used.
                using var readBuffer = MemoryPool<byte>.Shared.Rent(PipeConstants.BufferSize);
                while (pipeServer.IsConnected && !token.IsCancellationRequested)
                {
                    var readWriter = new ArrayBufferWriter<byte>();
                    var length = 0;

                    do
                    {
                        length = await pipeServer.ReadAsync(readBuffer.Memory, token);
                        if (length > 0)
                        {
                            readWriter.Write(readBuffer.Memory.Span.Slice(0, length));
                        }
                    } while (!pipeServer.IsMessageComplete && length > 0);

                    if (length == 0)
                    {
                        Logger.Info($"[{traceId}]Cmd pipe client disconnected");
                        break;
                    }

                    var jsonStr = Encoding.UTF8.GetString(readWriter.WrittenSpan);
                    Logger.Info($"[{traceId}]Cmd pipe message: {jsonStr}");
                    var jsonInfo = JsonSerializer.Deserialize<PipeRequest>(jsonStr)!;

                    // Completed by the response callback after the reply is written, which
                    // releases the wait below.
                    var tcs = new TaskCompletionSource();
                    // The callback writes on this same connection, so a subscriber must answer
                    // through these args for the client to get its reply.
                    var eventArgs = new PipeRequestEventArgs(jsonInfo, async response =>
                    {
                        var resJson = JsonSerializer.Serialize(response);
                        Logger.Info($"[{traceId}]Cmd pipe response: {resJson}");
                        var writer = new ArrayBufferWriter<byte>();
                        using (var jsonWriter = new Utf8JsonWriter(writer))
                        {
                            jsonWriter.WriteRawValue(resJson, false);
                            jsonWriter.Flush();

                            await pipeServer.WriteAsync(writer.WrittenMemory, token);
                            await pipeServer.FlushAsync(token);
                            Logger.Info($"[{traceId}]Cmd pipe response sent");
                            tcs.SetResult();
                        }
                    });

                    // Subscribers are invoked synchronously; an async handler may call
                    // ResponseAsync later.
                    MessageReceived?.Invoke(this, eventArgs);
                    // Waits for the response or 30 seconds, whichever comes first, before reading
                    // the next request; with no subscriber nothing completes tcs, so the wait
                    // lasts the full 30 seconds.
                    await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(30), token));
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error($"[{traceId}]Cmd pipe client error {e}");
        }
    }

    /// <summary>
    /// Queues one notification for every currently connected notify client, delivered when each
    /// client next polls; all of them get the same PipeRequest and so the same TraceId.
    /// </summary>
    public void Notify(string topic, JsonNode? data, CancellationToken token = default)
    {
        if (m_isDisposed)
        {
            return;
        }

        try
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(m_cancellationTokenSource.Token, token);
            var requestInfo = new PipeRequest(topic, data);
            foreach (var queue in m_notifyQueue.Values)
            {
                queue.Enqueue(requestInfo);
            }
            Logger.Info($"Notify prepare topic: {topic}, data: {data}, clients: {m_notifyQueue.Count}");
        }
        catch (Exception e)
        {
            Logger.Error($"Notify prepare topic: {topic}, data: {data}, error: {e}");
        }
    }

    public void Stop()
    {
        if (!m_isDisposed)
        {
            // Ends both accept loops and every handler sharing the token; since the source is then
            // disposed, Start cannot be used again.
            m_cancellationTokenSource.Cancel();
            m_cancellationTokenSource.Dispose();
            m_isDisposed = true;
            Logger.Info("Pipe server stopped");
        }
    }
}
