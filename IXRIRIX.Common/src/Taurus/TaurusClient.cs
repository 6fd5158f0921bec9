/*
 * Wraps a native Taurus engine as one process-wide instance that finds devices on the network and
 * sends them requests, files and upgrade commands. Start initializes the engine in the background,
 * registers the add, remove and log callbacks, and creates the controller handle that every later
 * device call passes to native code. Until Start succeeds that handle is IntPtr.Zero. Device
 * callbacks are queued one after another on the thread pool, raise OnDeviceAdd or OnDeviceRemove,
 * and keep m_devices, keyed by uuid, in step with what the engine reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Taurus.NET;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Taurus;

public class TaurusClient
{
    /// <summary>
    /// The Global\ prefix makes the mutex machine-wide across sessions. Start holds it from
    /// choosing a free port through Taurus_Initialize, so two processes cannot both pick the same
    /// free port before either has bound it.
    /// </summary>
    private const string TaurusPortAllocationMutexName = @"Global\UC.Common.Taurus.PortAllocation";

    /// <summary>
    /// Built from the arguments of a native add or remove callback and used both as the event
    /// payload and as the entry stored in the device list. State is the pointer that the callback
    /// passes through.
    /// </summary>
    public class TaurusDevice : EventArgs
    {
        public IntPtr State { get; set; }
        public string Uuid { get; set; }
        public string Address { get; set; }
        public string SecureAddress { get; set; }
        public string Version { get; set; }
        public TaurusDeviceAbilityType AbilityType { get; set; }
        public string Name { get; set; }
        public string Os { get; set; }
        public string Cpu { get; set; }
        public string Describe { get; set; }

        public TaurusDevice(
            IntPtr state,
            string uuid, string address, string secureAddress, string version,
            TaurusDeviceAbilityType abilityType,
            string name, string os, string cpu, string describe)
        {
            State = state;
            Uuid = uuid;
            Address = address;
            SecureAddress = secureAddress;
            Version = version;
            AbilityType = abilityType;
            Name = name;
            Os = os;
            Cpu = cpu;
            Describe = describe;
        }

        public override string ToString()
        {
            return $"TaurusDeviceEventArgs: Uuid={Uuid}, Address={Address}, SecureAddress={SecureAddress}, Version={Version}, AbilityType={AbilityType}, Name={Name}, Os={Os}, Cpu={Cpu}, Describe={Describe}";
        }
    }

    public EventHandler<TaurusDevice>? OnDeviceAdd;
    public EventHandler<TaurusDevice>? OnDeviceRemove;

    /// <summary>
    /// These are kept in fields so the delegates handed to native code by Taurus_SetEngineCallbacks
    /// stay reachable for as long as the instance lives, which is the whole process because
    /// Instance is static.
    /// </summary>
    TaurusOnDeviceEvent? m_onDeviceAddCallback;
    TaurusOnDeviceEvent? m_onDeviceRemoveCallback;
    TaurusOnLog? m_onLogCallback;

    /// <summary>
    /// Shared retry count for Start and GetDeviceExtensionInfoAsync.
    /// </summary>
    readonly int MaxAttempts = 3;
    public static readonly TaurusClient Instance = new TaurusClient();

    /// <summary>
    /// Written by Taurus_Controller_Create in Start. It stays IntPtr.Zero if every attempt fails.
    /// </summary>
    IntPtr m_pTaurusController = IntPtr.Zero;
    /// <summary>
    /// TryAdd keeps the first entry when a uuid is added again, and removing an unknown uuid does
    /// nothing.
    /// </summary>
    System.Collections.Concurrent.ConcurrentDictionary<string, TaurusDevice> m_devices = new();
    // Chains the add and remove handlers, so a quick remove cannot run before the add it follows.
    readonly object m_deviceEventLock = new();
    /// <summary>
    /// The tail of the handler chain. Each callback appends a continuation to it and stores the
    /// result here.
    /// </summary>
    Task m_deviceEvents = Task.CompletedTask;

    TaurusClient()
    {
        m_onDeviceAddCallback = OnTaurusDeviceAdd;
        m_onDeviceRemoveCallback = OnTaurusDeviceRemove;
        m_onLogCallback = OnTaurusLog;
    }

    /// <summary>
    /// Returns at once and reports no result. After a 3 s delay it tries up to MaxAttempts times,
    /// waiting 2 s after each failed attempt, and failures are only logged.
    /// </summary>
    public void Start()
    {
        Task.Run(async () =>
        {
            // Ensure that we wait a few seconds before starting the client
            await Task.Delay(3000);

            for (int i = 0; i < MaxAttempts; i++)
            {
                try
                {
                    TaurusEngineConfiguration config = new TaurusEngineConfiguration();
                    config.LogConf.Out = true;
                    config.LogConf.Level = TaurusLogLevel.TaurusLogLevelInfo;
                    config.Info.Describe = "UC.NET";
                    config.Info.Name = GenerateTaurusName();
                    config.SearchConf.EnableSearchSubnetFilter = false;

                    // Every path that skips Taurus_Initialize throws first, so this value is only
                    // here to give ret a definite assignment.
                    TaurusResult ret = (TaurusResult)(-1);
                    using System.Threading.Mutex portAllocationMutex = new System.Threading.Mutex(false, TaurusPortAllocationMutexName);
                    bool portAllocationLockTaken = false;
                    try
                    {
                        try
                        {
                            // Gives up after 10 s and then throws TimeoutException, which makes
                            // this attempt fail and retry.
                            portAllocationLockTaken = portAllocationMutex.WaitOne(TimeSpan.FromSeconds(10));
                        }
                        catch (System.Threading.AbandonedMutexException)
                        {
                            // The previous holder exited without releasing the mutex. Ownership
                            // still passes to this thread, so it counts as taken and is released
                            // in finally.
                            portAllocationLockTaken = true;
                        }

                        if (!portAllocationLockTaken)
                        {
                            throw new TimeoutException("Timed out while waiting for Taurus port allocation lock.");
                        }

                        config.ControlPort = GetAvailablePort();
                        if (config.ControlPort < 0)
                        {
                            throw new InvalidOperationException("No available Taurus control port was found.");
                        }
                        Logger.Info($"TaurusClient initializing, name: {config.Info.Name}, port: {config.ControlPort}");
                        ret = global::Taurus.NET.PInvoke.Taurus_Initialize(ref config);
                        Logger.Info($"TaurusClient initialized, result: {ret}");
                    }
                    finally
                    {
                        // ReleaseMutex throws when called by a thread that does not own the mutex,
                        // hence the flag.
                        if (portAllocationLockTaken)
                        {
                            portAllocationMutex.ReleaseMutex();
                        }
                    }

                    // Any other result falls through to the 2 s delay, and the next attempt scans
                    // for a port again.
                    if (ret == TaurusResult.TaurusResultSuccess)
                    {
                        TaurusEngineCallbacks callbacks = new TaurusEngineCallbacks
                        {
                            State = IntPtr.Zero,
                            OnDeviceAdd = m_onDeviceAddCallback,
                            OnDeviceRemove = m_onDeviceRemoveCallback,
                            OnLog = m_onLogCallback,
                            OnGetCurrentTimeInUs = null,
                        };
                        global::Taurus.NET.PInvoke.Taurus_SetEngineCallbacks(ref callbacks);

                        global::Taurus.NET.PInvoke.Taurus_Controller_Create(ref m_pTaurusController);

                        Logger.Info($"TaurusClient initialized at {i + 1} attempt");
                        break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"TaurusClient initialize error: {e}");
                }

                // waiting for exit the event thread
                await Task.Delay(2000);
            }
        });
    }

    /// <summary>
    /// Returns a snapshot copy, so devices added or removed afterwards do not change the returned
    /// list.
    /// </summary>
    public List<TaurusDevice> GetDeviceList()
    {
        return m_devices.Values.ToList();
    }

    public class TaurusNetworkDevice
    {
        public string SerialNumber { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public string OtaKey { get; set; } = string.Empty;
        public string Cpu { get; set; } = string.Empty;
    }
    /// <summary>
    /// Sends "ExtensionDeviceStatus=?" and maps the comma-separated fields by position. For
    /// example, "a,b,c,d,e" gives Cpu "c", SerialNumber "d", FirmwareVersion "e" and OtaKey "",
    /// because field 7 is absent. It tries up to MaxAttempts times 1 s apart, then throws.
    /// </summary>
    public Task<TaurusNetworkDevice> GetDeviceExtensionInfoAsync(string address)
    {
        return Task.Run(async () =>
        {
            for (var i = 0; i < MaxAttempts; i++)
            {
                TaurusNetworkDevice device = new TaurusNetworkDevice();
                try
                {
                    string response = SendCustomerString(address, "ExtensionDeviceStatus=?",false);
                    Logger.Info($"Taurus device extension: {response}, address: {address}");
                    string[] parts = response.Split(',');
                    device.Cpu = parts.ElementAtOrDefault(2) ?? string.Empty;
                    device.SerialNumber = parts.ElementAtOrDefault(3) ?? string.Empty;
                    device.FirmwareVersion = parts.ElementAtOrDefault(4) ?? string.Empty;
                    device.OtaKey = parts.ElementAtOrDefault(7) ?? string.Empty;
                    return device;
                }
                catch(Exception ex)
                {
                    Logger.Error($"Failed to get device extension info from device `{address}`, error: {ex.Message}");
                }
                await Task.Delay(1000);
            }
            throw new Exception($"Failed to get device extension info from device `{address}` after {MaxAttempts} attempts");
        });
    }

    /// <summary>
    /// Asks native code to copy the device's log into logPath's directory and return the file's
    /// name. That file is then moved onto logPath, replacing any existing file. Progress goes 0.1,
    /// 0.5, 1.
    /// </summary>
    public Task ExportDeviceLogAsync(string address, string logPath,IProgress<double>? progress, System.Threading.CancellationToken cancellationToken = default)
    {
        return Task.Run(() =>
        {
            progress?.Report(0.1);
            var logDirectory = Path.GetDirectoryName(logPath);
            if (string.IsNullOrWhiteSpace(logDirectory))
            {
                throw new ArgumentException($"The log path `{logPath}` is invalid");
            }
            Directory.CreateDirectory(logDirectory);

            IntPtr pFilename = IntPtr.Zero;
            TaurusResult ret = global::Taurus.NET.PInvoke.Taurus_Controller_GetDeviceFile(m_pTaurusController, address, "log", "/customer/oem/log/", logDirectory, ref pFilename);
            progress?.Report(0.5);
            if (ret != TaurusResult.TaurusResultSuccess)
            {
                throw new Exception($"Failed to get log file name from device address `{address}`, error code: {ret}");
            }
            // The pointer is copied into a managed string before it is freed on the next line.
            string? logFileName = Marshal.PtrToStringAnsi(pFilename) ?? string.Empty;
            global::Taurus.NET.PInvoke.Taurus_FreeString(pFilename);
            Logger.Info($"Taurus device log file name: {logFileName}, address: {address}, log path: {logPath}");
            File.Move(Path.Combine(logDirectory ?? string.Empty, logFileName), logPath, true);
            progress?.Report(1);
        });
    }

    /// <summary>
    /// Logs at Trace or Info level depending on useTraceLog and throws on any non-success result.
    /// The native response string is freed in finally, even if marshalling it fails.
    /// </summary>
    public string SendCustomerString(string address, string request,bool useTraceLog = false)
    {
        var log = useTraceLog ? (string message) => Logger.Trace(message) : (string message) => Logger.Info(message);
        log("event=customer-string-request target=" + address + " request=" + request);
        
        var ret = global::Taurus.NET.PInvoke.Taurus_Controller_SendCustomerString(m_pTaurusController, address, request, out var pResponse);
        if (ret != TaurusResult.TaurusResultSuccess)
        {
            Logger.Error($"event=customer-string-error target={address} request={request} result={ret}");
            throw new Exception($"Failed to send request `{request}` to device address `{address}`, error: {ret}");
        }
        try
        {
            string response = Marshal.PtrToStringAnsi(pResponse) ?? string.Empty;
            log($"event=customer-string-response target={address} request={request} result={ret} response={response}");
            return response;
        }
        finally
        {
            if (pResponse != IntPtr.Zero)
                global::Taurus.NET.PInvoke.Taurus_FreeString(pResponse);
        }
    }

    /// <summary>
    /// Blocks until the native call returns and throws on any non-success result. fileType is
    /// passed to native code as its int value.
    /// </summary>
    public void SendDeviceFile(string address, string domain, string md5, string filePath, TaurusFileType fileType = TaurusFileType.TaurusFileTypeGeneral)
    {
        Logger.Info($"event=send-device-file-request target={address} domain={domain} md5={md5} path={filePath} fileType={fileType}");
        
        var ret = global::Taurus.NET.PInvoke.Taurus_Controller_SendDeviceFile(m_pTaurusController, address, domain, md5, filePath, (int)fileType);
        if (ret != TaurusResult.TaurusResultSuccess)
        {
            Logger.Error($"event=send-device-file-error target={address} domain={domain} path={filePath} result={ret}");
            throw new Exception($"Failed to send file `{filePath}` to device address `{address}`, error: {ret}");
        }
        
        Logger.Info($"event=send-device-file-complete target={address} domain={domain} path={filePath}");
    }

    public void SetDeviceUpgrade(string address, bool upgrade)
    {
        Logger.Info($"event=set-device-upgrade target={address} upgrade={upgrade}");
        
        // Throws on failure, and then nothing more is logged besides the error line.
        var ret = global::Taurus.NET.PInvoke.Taurus_Controller_SetDeviceUpgrade(m_pTaurusController, address, upgrade);
        if (ret != TaurusResult.TaurusResultSuccess)
        {
            Logger.Error($"event=set-device-upgrade-error target={address} upgrade={upgrade} result={ret}");
            throw new Exception($"Failed to set device upgrade state for device address `{address}`, error: {ret}");
        }
    }

    /// <summary>
    /// Builds a per-process name from the process name and its id. For example, a process named
    /// "My.App" with id 1234 becomes "UCNET-My_App-1234".
    /// </summary>
    string GenerateTaurusName()
    {
        using var process = Process.GetCurrentProcess();
        return $"UCNET-{process.ProcessName.Replace('.', '_').Replace(' ', '_')}-{process.Id}";
    }

    /// <summary>
    /// Gathers the ports used by active TCP connections, TCP listeners and UDP listeners at the
    /// moment of the call. It returns the lowest port from 10001 to 60000 that is not among them,
    /// or -1 if all 50000 are in use.
    /// </summary>
    int GetAvailablePort()
    {
        HashSet<int> usedPorts = new HashSet<int>();
        IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
        foreach (var connection in properties.GetActiveTcpConnections())
        {
            usedPorts.Add(connection.LocalEndPoint.Port);
        }
        foreach (var listener in properties.GetActiveTcpListeners())
        {
            usedPorts.Add(listener.Port);
        }
        foreach (var listener in properties.GetActiveUdpListeners())
        {
            usedPorts.Add(listener.Port);
        }
        for (int port = 10001; port <= 60000; port++)
        {
            if (!usedPorts.Contains(port))
            {
                return port;
            }
        }
        // No available port found
        return -1;
    }

    /// <summary>
    /// The lock makes reading the tail and storing the new continuation one step, so two concurrent
    /// callbacks cannot both chain onto the same tail. ContinueWith with default options runs even
    /// when the previous handler faulted, so one throwing handler does not block later events.
    /// </summary>
    void OnTaurusDeviceAdd(IntPtr state, string uuid, string address, string secureAddress, string version, TaurusDeviceAbilityType abilityType,
        string name, string os, string cpu, string describe)
    {
        // Handlers run on the thread pool so the native callback thread returns at once, one after
        // another in the order the callbacks came; the device is stored after OnDeviceAdd runs, so a
        // handler calling GetDeviceList may not see it yet.
        lock (m_deviceEventLock) m_deviceEvents = m_deviceEvents.ContinueWith(_ =>
        {
            var deviceEventArgs = new TaurusDevice(state, uuid, address, secureAddress, version, abilityType, name, os, cpu, describe);
            OnDeviceAdd?.Invoke(this, deviceEventArgs);
            // This runs after the handler, and a repeated uuid leaves the earlier stored device in
            // place.
            m_devices.TryAdd(uuid, deviceEventArgs);
        });
    }

    void OnTaurusDeviceRemove(IntPtr state, string uuid, string address, string secureAddress, string version, TaurusDeviceAbilityType abilityType,
        string name, string os, string cpu, string describe)
    {
        lock (m_deviceEventLock) m_deviceEvents = m_deviceEvents.ContinueWith(_ =>
        {
            // The handler gets a new TaurusDevice built from the remove callback's arguments, not
            // the instance stored in m_devices.
            OnDeviceRemove?.Invoke(this, new TaurusDevice(state, uuid, address, secureAddress, version, abilityType, name, os, cpu, describe));
            m_devices.TryRemove(uuid, out var _);
        });
    }

    /// <summary>
    /// Each message is posted to the thread pool separately, so the native thread does not wait on
    /// logging. Unlike device events these are not chained, so messages may be written out of
    /// order.
    /// </summary>
    void OnTaurusLog(IntPtr state, string msg)
    {
        Task.Run(() =>
        {
            Logging.Logger.Info("[Taurus]" + msg);
        });
    }
}
