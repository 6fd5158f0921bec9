/*
 * Reads one JSON object from standard input within a time limit, maps its properties onto an
 * Options instance by reflection, and writes status lines to standard output. StartHandlerAsync
 * drives the flow. It reads StdoutWriter, which sets the static flag that PrintToStdOut checks,
 * then waits on a background reader thread, parses the text and maps it. Until StdoutWriter has
 * been read once, PrintToStdOut drops its messages. Failures come back as an "ERR - ..." line and
 * a null result rather than as exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CommandLine;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Helpers;

/// <summary>
/// Common IPC helper for apps that accept JSON input over STDIN and report their status over STDOUT.
/// </summary>
public abstract class BaseIpcHelper
{
    /// <summary>
    /// Static, so one lock and one flag are shared by every subclass; it serializes flag changes
    /// with PrintToStdOut writes so their lines do not interleave.
    /// </summary>
    private static readonly object _stdoutLock = new();
    /// <summary>
    /// Starts false and is only ever set to true, by the StdoutWriter getter.
    /// </summary>
    private static bool _stdoutEnabled;

    /// <summary>
    /// Enables IPC output and returns the <see cref="Console.Out"/> writer.
    /// </summary>
    protected static TextWriter StdoutWriter
    {
        get
        {
            lock (_stdoutLock)
            {
                // Reading this property has a side effect: from now on PrintToStdOut writes
                // instead of discarding.
                _stdoutEnabled = true;
                return Console.Out;
            }
        }
    }

    /// <summary>
    /// Prints to <see cref="Console.Out"/> when IPC output is enabled.
    /// </summary>
    public static void PrintToStdOut(string message)
    {
        lock (_stdoutLock)
        {
            // Messages sent before any StdoutWriter read are lost, not queued.
            if (!_stdoutEnabled)
            {
                return;
            }

            try
            {
                Console.Out.WriteLine(message);
                // Flushing right away lets a process reading the other end of the pipe see each
                // line without waiting for a buffer to fill.
                Console.Out.Flush();
            }
            catch
            {
                // Do not let logging/diagnostics break IPC flow.
            }
        }
    }

    /// <summary>
    /// Only string, bool, int and int? properties that carry an OptionAttribute are filled, looked
    /// up by the attribute's LongName. The element must be a JSON object, since TryGetProperty
    /// throws InvalidOperationException on other kinds.
    /// </summary>
    public static Options MapJsonElementToOptions(JsonElement element)
    {
        // Non-string JSON values fall back to their raw text with quotes trimmed, e.g. 42 becomes
        // "42"; a missing key or a null yields the attribute default, which may be null.
        string TryString(OptionAttribute attribute) =>
            element.TryGetProperty(attribute.LongName, out JsonElement v)
                ? v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? attribute.Default as string : v.GetRawText().Trim('"')
                : attribute.Default as string;

        // Accepts JSON booleans, "true"/"false" text and numbers; for example 1 or "2" give true,
        // 0 gives false, and "yes" falls back to the attribute default.
        bool TryBool(OptionAttribute attribute)
        {
            if (!element.TryGetProperty(attribute.LongName, out JsonElement v)) return attribute.Default?.Equals(true) == true;
            if (v.ValueKind == JsonValueKind.True) return true;
            if (v.ValueKind == JsonValueKind.False) return false;
            string raw = v.GetRawText().Trim('"');
            if (bool.TryParse(raw, out bool b)) return b;
            if (int.TryParse(raw, out int n)) return n != 0;
            return attribute.Default?.Equals(true) == true;
        }

        int? TryNullableInt(OptionAttribute attribute)
        {
            if (!element.TryGetProperty(attribute.LongName, out JsonElement v)) return null;
            // TryGetInt32 fails for values such as 3.5 or ones beyond the int range; int.TryParse
            // on the raw text then fails too, so the result is null.
            if (v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int n)) return n;
            if (v.ValueKind == JsonValueKind.Null) return null;
            return int.TryParse(v.GetRawText().Trim('"'), out int parsed) ? parsed : null;
        }

        // A missing or unparseable value gives the attribute default when that is an int,
        // otherwise 0.
        int TryInt(OptionAttribute attribute) => TryNullableInt(attribute) ?? (attribute.Default as int? ?? 0);

        Options options = new();
        foreach (PropertyInfo p in typeof(Options).GetProperties())
        {
            if (p.PropertyType != typeof(string) && p.PropertyType != typeof(bool) && p.PropertyType != typeof(int) && p.PropertyType != typeof(int?)) continue;
            OptionAttribute optionAttribute = p.GetCustomAttribute<OptionAttribute>();
            if (optionAttribute == null) continue;
            if (p.PropertyType == typeof(string))
            {
                string value = TryString(optionAttribute);
                // A null result leaves the property at whatever value the Options constructor gave
                // it.
                if (value != null) p.SetValue(options, value);
            }
            else if (p.PropertyType == typeof(bool))
            {
                // Bool, int and int? properties are always assigned. An int? property with a
                // missing key becomes null and ignores the attribute default.
                p.SetValue(options, TryBool(optionAttribute));
            }
            else if (p.PropertyType == typeof(int))
            {
                p.SetValue(options, TryInt(optionAttribute));
            }
            else if (p.PropertyType == typeof(int?))
            {
                p.SetValue(options, TryNullableInt(optionAttribute));
            }
        }

        return options;
    }

    protected async Task<Options> StartHandlerAsync(int timeoutSeconds = 60)
    {
        try
        {
            Logger.Info($"IpcHelper: Waiting for JSON on STDIN for {timeoutSeconds} seconds");
            // Reading StdoutWriter here is what enables PrintToStdOut for the rest of the process.
            await StdoutWriter.WriteLineAsync("Waiting for JSON...").ConfigureAwait(false);

            string JsonString = await ReadStdinWithTimeoutAsync(TimeSpan.FromSeconds(timeoutSeconds)).ConfigureAwait(false);
            // Empty or whitespace-only input, for example a sender that closes STDIN at once, ends
            // here.
            if (string.IsNullOrWhiteSpace(JsonString))
            {
                Logger.Info("IpcHelper: no STDIN input received");
                await StdoutWriter.WriteLineAsync("ERR - No Input").ConfigureAwait(false);
                return null;
            }

            // Malformed text throws JsonException. Valid JSON whose root is not an object passes
            // here, then fails in the mapping and is reported by the general catch below.
            JsonElement element = JsonSerializer.Deserialize<JsonElement>(JsonString);
            Options options = MapJsonElementToOptions(element);
            Logger.Info("IpcHelper: received JSON and parsed Options");
            await StdoutWriter.WriteLineAsync("OK - JSON received").ConfigureAwait(false);
            return options;
        }
        catch (TimeoutException)
        {
            Logger.Info("IpcHelper: timed out waiting for STDIN input");
            await StdoutWriter.WriteLineAsync("ERR - Input Timeout").ConfigureAwait(false);
            return null;
        }
        catch (JsonException je)
        {
            Logger.Info($"IpcHelper: invalid JSON: {je.Message}");
            await StdoutWriter.WriteLineAsync("ERR - Invalid JSON").ConfigureAwait(false);
            return null;
        }
        catch (Exception ex)
        {
            Logger.Info($"IpcHelper: error while reading STDIN: {ex.Message}");
            await StdoutWriter.WriteLineAsync("ERR - Error reading stream").ConfigureAwait(false);
            return null;
        }
    }

    private static async Task<string> ReadStdinWithTimeoutAsync(TimeSpan timeout)
    {
        // RunContinuationsAsynchronously keeps the awaiting code from continuing on the reader
        // thread when the result is set.
        TaskCompletionSource<string> tcs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        // A dedicated thread is used because Console.In.ReadLine blocks and has no cancellation,
        // so only the waiting side can give up.
        Thread thread = new(() =>
        {
            try
            {
                StringBuilder builder = new();
                while (true)
                {
                    string line = Console.In.ReadLine();
                    // ReadLine returns null only at end of stream, so the sender must close STDIN
                    // within the timeout; a lone trailing newline is not enough.
                    if (line == null)
                    {
                        break;
                    }

                    builder.AppendLine(line);
                }

                tcs.TrySetResult(builder.ToString());
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        })
        {
            // A background thread lets the process exit even if this reader is still blocked after
            // a timeout.
            IsBackground = true,
            Name = "IpcHelper STDIN reader"
        };

        thread.Start();

        // On timeout the reader keeps running. Its later TrySetResult just completes a task nobody
        // awaits.
        Task completed = await Task.WhenAny(tcs.Task, Task.Delay(timeout)).ConfigureAwait(false);
        if (completed != tcs.Task)
        {
            throw new TimeoutException("Timed out waiting for STDIN");
        }

        // Rethrows any exception captured on the reader thread, which StartHandlerAsync reports as
        // a stream error.
        return await tcs.Task.ConfigureAwait(false);
    }

}
