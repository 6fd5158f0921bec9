/*
 * Client side of two local named pipes. While anyone subscribes to MessageReceived, a background
 * loop keeps one notify pipe connection open. It sends heartbeat requests and raises the event for
 * each reply that is not a heartbeat. After a disconnect or error it reconnects a second later.
 * The event accessors count subscriptions: the first handler starts the loop and the last one
 * leaving cancels it through the shared m_listenTokenSource. SendRequestAsync is independent: each
 * call opens its own command pipe connection, sends one JSON request and reads one JSON response.
 */
using System.Buffers;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Pipe;

public static class PipeClient
{
    /// <summary>
    /// Owned by the running listen loop; created when the loop starts, then cancelled, disposed and
    /// cleared by StopListen.
    /// </summary>
    private static CancellationTokenSource? m_listenTokenSource;
    /// <summary>
    /// Number of current MessageReceived subscriptions, changed atomically so only the 0 to 1 and 1
    /// to 0 transitions start or stop the listener.
    /// </summary>
    private static int m_eventToken;

    public static event EventHandler<PipeMessageEventArgs>? MessageReceived
    {
        add
        {
            if (Interlocked.Increment(ref m_eventToken) == 1)
            {
                // Not awaited: the loop keeps running until StopListen cancels its token.
                StartListenAsync().NoWarning();
            }

            m_messageReceived += value;
        }
        remove
        {
            m_messageReceived -= value;
            if (Interlocked.Decrement(ref m_eventToken) == 0)
            {
                StopListen();
            }
        }
    }

    /// <summary>
    /// Backing delegate invoked by the listen loop; the public event wraps it only to add the
    /// start/stop counting.
    /// </summary>
    private static event EventHandler<PipeMessageEventArgs>? m_messageReceived;

    private static void StopListen()
    {
        if (m_listenTokenSource != null)
        {
            m_listenTokenSource.Cancel();
            m_listenTokenSource.Dispose();
            m_listenTokenSource = null;
        }
    }

    private static async Task StartListenAsync()
    {
        m_listenTokenSource = new();
        var token = m_listenTokenSource.Token;
        // Reused for every read; each message is assembled in a fresh buffer writer, so longer
        // messages are read in chunks of this size.
        var readBuffer = new byte[PipeConstants.BufferSize];
        // Outer loop reconnects after any disconnect or error until cancelled.
        while (!token.IsCancellationRequested)
        {
            try
            {
                Logger.Info("Notify pipe begin create");
                // The impersonation level lets the server identify the client account, which
                // PipeServer logs through GetImpersonationUserName.
                using var pipeClient = new NamedPipeClientStream(".", PipeConstants.NotifyPipeName, PipeDirection.InOut, PipeOptions.None, System.Security.Principal.TokenImpersonationLevel.Impersonation);

                Logger.Info("Notify pipe begin connecting");
                // Waits for the server with no timeout; only cancellation ends the wait.
                await pipeClient.ConnectAsync(token);
                Logger.Info("Notify pipe connected");
                // Message mode is needed so IsMessageComplete marks where each server reply ends.
                pipeClient.ReadMode = PipeTransmissionMode.Message;

                Logger.Info("Notify pipe begin receive");
                while (pipeClient.IsConnected && !token.IsCancellationRequested)
                {
                    // Each round starts with a heartbeat. The server answers every incoming
                    // message with one queued notification or an echo of that message, so the
                    // heartbeat is also the poll for pending notifications.
                    var requestInfo = new PipeRequest(PipeConstants.HeartbeatTopic);
                    var writer = new ArrayBufferWriter<byte>();
                    using (var jsonWriter = new Utf8JsonWriter(writer))
                    {
                        JsonSerializer.Serialize(jsonWriter, requestInfo);
                    }
                    await pipeClient.WriteAsync(writer.WrittenMemory, CancellationToken.None);

                    var readWriter = new ArrayBufferWriter<byte>();
                    var length = 0;
                    // Reads until the server's message is complete; a 10000-byte reply arrives as
                    // 4096, 4096 and 1808 bytes. A read of 0 bytes means the server closed the
                    // pipe.
                    do
                    {
                        readBuffer.AsSpan().Clear();
                        length = await pipeClient.ReadAsync(readBuffer, token);
                        if (length > 0)
                        {
                            readWriter.Write(readBuffer.AsMemory(0, length).Span);
                        }
                    } while (!pipeClient.IsMessageComplete && length != 0);

                    if (length == 0)
                    {
                        Logger.Info("Notify pipe disconnected");
                        break;
                    }

                    var jsonStr = Encoding.UTF8.GetString(readWriter.WrittenSpan);
                    var jsonIns = JsonSerializer.Deserialize<PipeRequest>(jsonStr)!;
                    // A non-heartbeat reply is a pushed notification; handler exceptions are
                    // logged so one failing subscriber does not drop the connection.
                    if (jsonIns.Topic != PipeConstants.HeartbeatTopic)
                    {
                        Logger.Info($"Notify pipe receive: {jsonStr}");
                        try
                        {
                            m_messageReceived?.Invoke(null, new(jsonIns));
                        }
                        catch (Exception e)
                        {
                            Logger.Error($"Process pipe notify message error: {e}");
                        }

                        // Polls again at once, skipping the delay, so several queued notifications
                        // drain quickly.
                        continue;
                    }

                    // Only idle rounds, where the heartbeat came back, wait 200 ms before the next
                    // poll.
                    await Task.Delay(200, token);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.Error($"Listen and receive notify pipe error: {e}");
            }

            try
            {
                if (!token.IsCancellationRequested)
                {
                    // Waits one second before reconnecting, whether the inner loop ended by
                    // disconnect or by error.
                    await Task.Delay(1000, token);
                }
            }
            catch (OperationCanceledException)
            {
                // 取消时不记录日志
            }
            catch (Exception e)
            {
                Logger.Info($"Listen notify pipe align timeout: {e}");
            }
        }
    }

    /// <summary>
    /// timeout is in milliseconds and covers writing the request and reading the response, not
    /// connecting.
    /// </summary>
    public static async Task<PipeResponse> SendRequestAsync(
        PipeRequest request,
        int timeout = 30000)
    {
        var stopwatch = Stopwatch.StartNew();
        var traceId = TraceToken.Newest;
        try
        {
            using var pipeClient = new NamedPipeClientStream(".", PipeConstants.CommandPipeName, PipeDirection.InOut, PipeOptions.None, System.Security.Principal.TokenImpersonationLevel.Impersonation);
            Logger.Info($"[{traceId}]Connecting to cmd pipe server");
            // Connecting has its own one-second limit; when it passes, ConnectAsync throws
            // TimeoutException directly rather than the OperationCanceledException handled below.
            await pipeClient.ConnectAsync(1000);
            pipeClient.ReadMode = PipeTransmissionMode.Message;

            var jsonStr = JsonSerializer.Serialize(request);
            var writer = new ArrayBufferWriter<byte>();
            using var jsonWriter = new Utf8JsonWriter(writer);
            {
                // The already serialized text is written raw with validation on, so the bytes sent
                // are the UTF-8 form of jsonStr.
                jsonWriter.WriteRawValue(jsonStr, false);
                jsonWriter.Flush();
            }

            using var cts = new CancellationTokenSource(timeout);
            var token = cts.Token;
            await pipeClient.WriteAsync(writer.WrittenMemory, token);
            await pipeClient.FlushAsync(token);
            Logger.Info($"[{traceId}]Send req: {jsonStr}");

            using var readBuffer = MemoryPool<byte>.Shared.Rent(PipeConstants.BufferSize);
            var readWriter = new ArrayBufferWriter<byte>();
            var length = 0;
            // Same chunked read as the listener, collecting one whole response message.
            do
            {
                readBuffer.Memory.Span.Clear();
                length = await pipeClient.ReadAsync(readBuffer.Memory, token);
                if (length > 0)
                {
                    readWriter.Write(readBuffer.Memory.Span.Slice(0, length));
                }
            } while (!pipeClient.IsMessageComplete && length > 0);
            var resStr = Encoding.UTF8.GetString(readWriter.WrittenSpan);
            Logger.Info($"[{traceId}]Recv res: {resStr}");

            return JsonSerializer.Deserialize<PipeResponse>(resStr)!;
        }
        catch (OperationCanceledException e)
        {
            // Cancellation here can only come from the timeout source, so it is reported as
            // TimeoutException with the cancellation as the inner exception.
            throw new TimeoutException("Pipe cmd timeout", e);
        }
        finally
        {
            Logger.Info($"[{traceId}]Pipe elapsed: {stopwatch.ElapsedMilliseconds}");
            stopwatch.Stop();
        }
    }
}
