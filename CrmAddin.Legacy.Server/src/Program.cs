/*
 * Entry point of the add-in host, which runs in one of two modes. When args[0] is --enumerate, it
 * scans the add-ins folder for code-signed add-in assemblies and instantiates each qualifying type
 * to read its name, icon and capabilities. It then prints the list as indented JSON to standard
 * output and exits. Otherwise args[0] is a base pipe name: the host connects its log, request and
 * branding pipes and runs the hidden MainForm until the application exits. An AssemblyResolve
 * handler, cached by upper-cased simple name, lets add-ins find their dependencies in the add-ins
 * folder or next to the host.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;
using UCClient;
using UCClient.Interfaces;

namespace CrmAddin.Legacy.Server;

internal static class Program
{
    private static NamedPipeClientStream? _pipe;
    private static NamedPipeClientStream? _brandingPipe;

    /// <summary>
    /// The "Legacy Addins" folder next to the entry assembly.
    /// </summary>
    internal static string AddinsPath => Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!, "Legacy Addins");
    
    [STAThread]
    private static async Task Main(string[] args)
    {
        // The handler is registered before any add-in is loaded, so the add-ins' dependencies can
        // resolve.
        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        Application.EnableVisualStyles();

        // The mode switch is case-insensitive. In this mode no pipe is opened.
        if (args.Length > 0 && args[0].Equals("--enumerate", StringComparison.OrdinalIgnoreCase))
        {
            // args[1] is an aprioi list of authorized thumbprints separated by comma
            await EnumerateToStdOutAndQuit((args.Length > 1 ? args[1] : "").Split(',')).ConfigureAwait(false);
            return;
        }
        
        // Pipes are connected in a fixed order: base+"_log", then base, then base+"_branding".
        // Connect without a timeout waits until the other side offers each pipe. The log pipe
        // comes first so that later steps are logged.
        using var logPipe = new NamedPipeClientStream(args[0] + "_log");
        logPipe.Connect();
        Logger.AddTarget(new StreamLoggerTarget(logPipe, e => new LegacyLogEntry(e)));

        using var pipe = new NamedPipeClientStream(args[0]);
        _pipe = pipe;
        _pipe.Connect();
        using var brandingPipe = new NamedPipeClientStream(args[0] + "_branding");
        _brandingPipe = brandingPipe;
        _brandingPipe.Connect();

        // Zero opacity keeps the form invisible until its Shown handler hides it.
        using (var form = new MainForm(_pipe, _brandingPipe) {Opacity = 0d})
        {
            Application.Run(form);
        }
    }
    
    /// <summary>
    /// The exit code is 0 on success, or the exception's HResult on failure.
    /// </summary>
    private static async Task EnumerateToStdOutAndQuit(string[] authorizedThumbprints)
    {
        try
        {
            await Console.Out.WriteLineAsync(JsonConvert.SerializeObject(GetLegacyAddins(authorizedThumbprints: authorizedThumbprints), Formatting.Indented)).ConfigureAwait(false);
            Environment.Exit(0);
        }
        catch (Exception ex)
        {
            await Console.Error.WriteLineAsync(ex.ToString()).ConfigureAwait(false);
            Environment.Exit(ex.HResult);
        }
    }

    /// <summary>
    /// Failed lookups are cached as null too, so a name that failed once is not searched for again.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Assembly> _resolvedAssemblies = new();

    private static Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs e)
    {
        try
        {
            var name = new AssemblyName(e.Name).Name!.ToUpperInvariant();
            return _resolvedAssemblies.GetOrAdd(name, CurrentDomain_AssemblyResolve);
        
            // ReSharper disable once VariableHidesOuterVariable
            static Assembly? CurrentDomain_AssemblyResolve(string name)
            {
                // prefer addins location (except 'UCClient'), then default host location
                var path = Path.Combine(AddinsPath, name + ".dll");
                // For "FOO" the search tries Legacy Addins\FOO.dll, then FOO.dll beside the host,
                // then Legacy Addins\FOO.exe. UCClient always skips the first location.
                if (!File.Exists(path) || "UCCLIENT".Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!, name + ".dll");
                }
                if (!File.Exists(path))
                {
                    path = Path.Combine(AddinsPath, name + ".exe");
                }

                return File.Exists(path) ? Assembly.LoadFile(path) : null;
            }
        }
        catch
        {
            // Any failure returns null, so the resolution simply fails.
            return null;
        }
    }

    /// <summary>
    /// Returns an empty array when the folder does not exist. Candidate files are the Addins.*.dll
    /// files plus devOutlook.dll.
    /// </summary>
    internal static AddinInfo[] GetLegacyAddins(string? path = null, string[]? authorizedThumbprints = null)
    {
        var addins = new List<AddinInfo>();
        var p = path ?? AddinsPath;
        if (!Directory.Exists(p)) return addins.ToArray();

        var dlls = Directory.EnumerateFiles(p, "Addins.*.dll").Concat(Directory.EnumerateFiles(p, "devOutlook.dll"));

        // The allowed list is the given thumbprints plus the host's own signing thumbprint. If the
        // list ends up empty, any signed file passes, and unsigned files are always skipped.
        var listOfAllowedThumbprints = new List<string>(authorizedThumbprints ?? []); 
        if (CertificateUtils.TryGetCertificateThumbrintFromFile(Assembly.GetExecutingAssembly().Location, out var thisThumbprint, out _))
        {
            listOfAllowedThumbprints.Add(thisThumbprint);
        }

        // Files are processed in parallel, so the order of the results is not fixed, and writes to
        // the shared list are locked.
        Parallel.ForEach(dlls, file =>
        {
            try
            {
                if (!CertificateUtils.TryGetCertificateThumbrintFromFile(file, out var thumbprint, out _))
                {
                    Console.Error.WriteLine("[" + file + "] Cannot consider legacy addin file as it is not code signed. " + Environment.NewLine);
                    return;
                }

                if (listOfAllowedThumbprints.Count > 0 && !listOfAllowedThumbprints.Contains(thumbprint, StringComparer.OrdinalIgnoreCase))
                {
                    Console.Error.WriteLine("[" + file + "] Cannot consider legacy addin file as it is code signed by a certificate that does not match any authorized certificates. " + Environment.NewLine);
                    return;
                }

                // A type qualifies if it implements IDeviceContacts, is not abstract, and its name
                // does not start with an underscore.
                var addinInfos = Assembly.LoadFile(file).ExportedTypes
                    .Where(t => typeof(IDeviceContacts).IsAssignableFrom(t) && !t.IsAbstract &&
                                !t.Name.StartsWith("_", StringComparison.Ordinal)).Select(t =>
                    {
                        try
                        {
                            var device = Activator.CreateInstance(t) as IDeviceContacts;
                            var shortname = (string)device!.GetProperty("NAME")!;
                            // Defaults that the CAPABILITIES packet can override. For example,
                            // <Cache>off</Cache> sets CACHE to false, while a value such as
                            // "maybe" leaves the default as it is.
                            var capabilities = new Dictionary<string, bool>
                            {
                                { "LIVE", true }, { "CACHE", true }, { "SHOWCONTACT", false },
                                { "ACTIVITYCREATE", false }, { "ACTIVITYSHOW", false }, { "CREATECONTACT", false },
                                { "BETA", false }, { "EVENTS", false },
                                { "IDEVICECALENDAR", typeof(IDeviceCalendar).IsAssignableFrom(t) },
                                { "IDEVICEMESSAGING", typeof(IDeviceMessaging).IsAssignableFrom(t) }
                            };

                            if (device.GetProperty("CAPABILITIES") is dbPacket capabilitiesPacket)
                            {
                                foreach (var subPacket in capabilitiesPacket.SubPackets)
                                {
                                    switch (subPacket.InnerText.ToUpperInvariant())
                                    {
                                        case "NO":
                                        case "FALSE":
                                        case "OFF":
                                        case "0":
                                            // Keys are upper-cased so that packet names match the
                                            // default keys.
                                            capabilities[subPacket.Name.ToUpperInvariant()] = false;
                                            break;
                                        case "ON":
                                        case "YES":
                                        case "TRUE":
                                        case "1":
                                            capabilities[subPacket.Name.ToUpperInvariant()] = true;
                                            break;
                                        default: continue;
                                    }
                                }
                            }

                            // Types with an empty NAME produce null, and the Where clause drops
                            // them.
                            if (!string.IsNullOrEmpty(shortname))
                            {
                                return new AddinInfo(capabilities)
                                {
                                    AssemblyName = file, TypeName = t.FullName!,
                                    DisplayName = (string)device!.GetProperty("NAME")!,
                                    Icon = device.GetPicture("ICON16", "")?.ToRawImage()
                                };
                            }

                            return null;
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine($"Exception parsing type {t.FullName}: {ex}");
                            return null;
                        }
                    }).Where(t => t is not null);
                // The Select is lazy, so the types are instantiated and queried here, during
                // AddRange, while the lock is held.
                lock (addins)
                {
                    addins.AddRange(addinInfos!);
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be loaded is reported on standard error and skipped.
                Console.Error.WriteLine($"Exception getting exported types from file {file}: {ex}");
            }
        });
        return addins.ToArray();
    }
}
