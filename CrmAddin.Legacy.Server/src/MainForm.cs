/*
 * Hosts one legacy contact add-in inside a hidden form and answers requests that arrive on a named
 * pipe. A background thread reads one serialized request per line and runs Do on the UI thread
 * through Invoke. It then writes back the serialized result, or the exception, as one line.
 * CreateRequest loads the add-in, attaches a Branding over the second pipe and a telephony object
 * built from UCCA.exe, and stores the add-in in _device, which most later requests use. Entries
 * that the add-in inserts into its log XML are forwarded to the logger, and the application exits
 * when the pipe disconnects or a QuitRequest arrives.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;
using UCClient;
using UCClient.Interfaces;
using XmlHelper = UCClient.XmlHelper;

namespace CrmAddin.Legacy.Server;

public partial class MainForm : Form
{
    [DllImport("user32.dll")]
    private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);
    
    /// <summary>
    /// Null until a CreateRequest arrives. Handlers that dereference it with ! throw before that,
    /// and the pump sends that exception back to the client.
    /// </summary>
    private IDeviceContacts? _device;
    /// <summary>
    /// The telephony object and its type are kept together so RaiseEvent can call OnDeviceEvent on
    /// it by reflection.
    /// </summary>
    private IDeviceTelephony? _devCommon;
    private Type? _fakeCommonType;
    /// <summary>
    /// Set while handling LoadRequest from the add-in's CAPABILITIES packet. GetActions reads it to
    /// decide whether to add an extra action.
    /// </summary>
    private bool _deviceSupportsAddPhoneActivity;
    
    private readonly NamedPipeClientStream _pipe;
    private readonly StreamWriter _txRes;
    private readonly StreamReader _rxReq;

    private Thread? _pipePump;
    
    private readonly NamedPipeClientStream _brandingPipe;
    
    /// <summary>
    /// Becomes non-null once the log hook is attached, which stops InitLog from attaching it a
    /// second time.
    /// </summary>
    private XmlElement? _addinLog;
    public MainForm(NamedPipeClientStream pipe, NamedPipeClientStream brandingPipe)
    {
        _pipe = pipe;
        _txRes = new StreamWriter(_pipe)
        {
            AutoFlush = true
        };
        _rxReq = new StreamReader(_pipe);
        _brandingPipe = brandingPipe;
        InitializeComponent();
    }

    /// <summary>
    /// Handles requests one at a time: it reads a line, runs it, and replies before reading the
    /// next. A failing request gets an exception reply and the loop carries on until the pipe
    /// reports it is disconnected, after which the application exits.
    /// </summary>
    private void PipePump()
    {
        try
        {
            while (_pipe.IsConnected)
            {
                try
                {
                    var requestLine = _rxReq.ReadLine();
                    // ReadLine returns null at the end of the stream. A null reply is still
                    // written, so every line read gets exactly one answer.
                    if (requestLine is not null)
                    {
                        var request = requestLine.DeserializeFully<object>();
                        // Invoke runs Do on the form's thread, which the modal configuration
                        // dialog needs, and this thread blocks until Do returns.
                        var result = Invoke(() => Do(request));
                        SendResponse(result);
                    }
                    else
                    {
                        Logger.Error("Cannot handle null request.");
                        SendResponse(null);
                    }
                }
                catch (Exception e)
                {
                    e.Exception();
                    SendException(e);
                }
            }
        }
        catch (IOException e)
        {
            e.Exception();
        }
        Application.Exit();
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
        _pipePump = new Thread(PipePump);
        _pipePump.SetApartmentState(ApartmentState.STA);
        // As a background thread, the pump does not keep the process alive once the message loop
        // has ended.
        _pipePump.IsBackground = true;
        _pipePump.Start();
    }

    private void SendResponse(object? response)
    {
        var text = response.SerializeFully();
        _txRes.WriteLine(text);
        if (Environment.OSVersion.Platform == PlatformID.Win32NT) _pipe.WaitForPipeDrain(); // Windows only: elsewhere the flushed write is enough
    }

    /// <summary>
    /// Builds a dialog page for each control named in the add-in's ConfigurationControls and loads
    /// the existing configuration into each control. It returns SUCCESS with the dialog's Config
    /// when the user clicks OK, and FAILURE/ABORTED otherwise.
    /// </summary>
    private dbResult Configure(dbPacket existingConfig)
    {
        using (var cfgPages = new FormConfigPages())
        {
            cfgPages.Shown += (sender, args) =>
            {
                // Setting TopMost and then clearing it brings the dialog to the front without
                // leaving it pinned above other windows.
                cfgPages.TopMost = true;
                cfgPages.TopMost = false;
                cfgPages.Activate();
            };
            if (_device?.GetProperty("ConfigurationControls") is dbPacket configurationControls)
            {
                foreach (var configControlDesc in configurationControls.SubPackets)
                {
                    if (_device.GetProperty(configControlDesc["Id"].ToString()) is Control configControl)
                    {
                        configControl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
                        configControl.Visible = true;
                        cfgPages.AddPage(configControl,
                            configControlDesc["Name"].ToString());
                        // SetValues is looked up by name, so every listed control needs a public
                        // SetValues method that accepts the configuration packet, or InvokeMember
                        // throws.
                        configControl.GetType().InvokeMember("SetValues",
                            BindingFlags.InvokeMethod, null, configControl,
                            [ existingConfig ], CultureInfo.CurrentCulture);
                    }
                }
                cfgPages.FinishAddingPages();
            }

            cfgPages.RightToLeft = RightToLeft.No;
            cfgPages.RightToLeftLayout = false;

            // The handle stays zero when the add-in has no icon. Icon.FromHandle does not take
            // ownership of the handle, so the finally block destroys the handle that GetHicon
            // created.
            var iconHandle = IntPtr.Zero;
            try
            {
                if (_device?.GetPicture("ICON32") is { } icon)
                {
                    using var iconImage = new Bitmap(icon);
                    {
                        iconHandle = iconImage.GetHicon();
                        cfgPages.Icon = Icon.FromHandle(iconHandle);
                    }
                }

                if (_device?.GetProperty("NAME") is string deviceName)
                {
                    cfgPages.Text = @"Configure: " + deviceName;
                }
                var result = cfgPages.ShowDialog();
                return (DialogResult.OK == result) ? new dbResult("SUCCESS", cfgPages.Config) :
                    new dbResult("FAILURE", "ABORTED", "Cancelled");
            }
            finally
            {
                NativeMethods.DestroyIcon(iconHandle);
            }
        }
    }

    /// <summary>
    /// Called after Create, Initialize and Load, and it tries again each time until the add-in's
    /// LOG property yields an element.
    /// </summary>
    private void InitLog()
    {
        if (_addinLog != null) return;
        _addinLog = (_device?.GetProperty("LOG") as dbPacket)?.XmlElement;
        if (_addinLog == null) return;

        // The log element's content at the moment of attaching is logged once as information.
        var devName = _addinLog.InnerXml;
        if (!string.IsNullOrEmpty(devName))
        {
            devName.Info();
        }
        // NodeInserted fires for every insertion anywhere in the owner document, so
        // LogFromLegacyAddin has to filter the events.
        _addinLog.OwnerDocument!.NodeInserted += LogFromLegacyAddin;
    }

    /// <summary>
    /// Maps each request type to a call on the add-in. XML results are returned as their OuterXml
    /// string, and the caller serializes whatever this returns.
    /// </summary>
    private object? Do(object request)
    {
        switch (request)
        {
            case QuitRequest:
                // Closing the pipe makes PipePump's loop condition fail, while Application.Exit
                // ends the message loop.
                _pipe.Close();
                Application.Exit();
                return "OK";
            case ConfigureRequest configureRequest:
            {
                var existingConfig = new dbPacket(XmlHelper.StringToElement(configureRequest.Config));
                existingConfig.set_Value("ShowAppointments", null, "0"); // always request the 'Hide' option
                return Configure(existingConfig).OuterXml;
            }
            // A CreateRequest that lacks an assembly or type name falls through to the default
            // case and throws NotSupportedException.
            case CreateRequest createRequest when createRequest.AssemblyName is not null && createRequest.TypeName is not null:
            {
                var deviceAssembly = Assembly.LoadFile(createRequest.AssemblyName);
                _device = (IDeviceContacts)deviceAssembly.CreateInstance(createRequest.TypeName)!;
                Text = @"Legacy Addin Server: " + _device.GetType().AssemblyQualifiedName;
                
                // The add-in's branding lookups travel back to the client over the separate
                // branding pipe.
                var branding = new Branding(_brandingPipe);
                _device.SetProperty("Branding", branding);
                
                var fakeCommon = Assembly.LoadFile(Path.Combine(Program.AddinsPath, "UCCA.exe"));
                _fakeCommonType = fakeCommon.GetType("UCCA.FakeCommon");
                // The first public constructor of UCCA.FakeCommon is called with no arguments, and
                // the type is kept for RaiseEvent.
                _devCommon = (IDeviceTelephony)_fakeCommonType!.GetConstructors(BindingFlags.Instance|BindingFlags.Public)[0].Invoke([]);
                _device.SetProperty("devCommon", _devCommon);
                InitLog();
                return "OK";
            }
            case GetPropertyRequest getPropertyRequest:
                return _device!.GetProperty(getPropertyRequest.Property);
            case GetPictureRequest getPictureRequest:
            {
                // The picture is returned as PNG bytes so it can be serialized like any other
                // reply.
                using var pictureImage = _device!.GetPicture(getPictureRequest.Picture, getPictureRequest.State);
                using var output = new MemoryStream();
                pictureImage.Save(output, ImageFormat.Png);
                return output.ToArray();
            }
            case GetActionsRequest getActionsRequest:
            {
                var actions = _device!.GetActions(new dbPacket("Contact", "Id=" + getActionsRequest.RecordId), "CONTACT");
                // The extra action is added only when the LoadRequest handler found ActivityCreate
                // enabled.
                if (_deviceSupportsAddPhoneActivity)
                {
                    var addPhoneActivityAction = new dbPacket("Action1");
                    addPhoneActivityAction.set_Value("Action", null, "AddPhoneActivity");
                    addPhoneActivityAction.set_Value("Text", null, "Add phone call activity");
                    actions.Append(addPhoneActivityAction);
                }
                return actions.OuterXml;
            }
            case InitializeRequest initializeRequest:
            {
                var result = _device!.Initialize(new dbPacket(XmlHelper.StringToElement(initializeRequest.Config)));
                InitLog();
                return result.OuterXml;
            }
            case LoadRequest:
            {
                var result = _device!.Load();
                InitLog();
                if (_device.GetProperty("CAPABILITIES") is dbPacket capabilities)
                {
                    // get_Value can return either a number or text. For example, 1.0 gives true
                    // and 0.0 gives false. Text "yes" is upper-cased to "YES" and gives true,
                    // while text "2" gives false because it is not in the list.
                    var deviceCreateActivity = capabilities.get_Value("ActivityCreate", "0");
                    if (deviceCreateActivity is double deviceCreateActivityASNumber)
                    {
                        _deviceSupportsAddPhoneActivity = 0d != deviceCreateActivityASNumber;
                    }
                    else
                    {
                        _deviceSupportsAddPhoneActivity = new[] { "1", "YES", "TRUE", "ON", "Y" }.Contains(Convert.ToString(deviceCreateActivity, CultureInfo.InvariantCulture).ToUpperInvariant());
                    }
                }
                return result.OuterXml;
            }
            case SearchRequest searchRequest:
                return _device!.Search("CONTACT",
                    new dbFilter(new dbPacket(XmlHelper.StringToElement(searchRequest.Filter)))).OuterXml;
            case GetContactDataRequest getContactDataRequest:
                return _device!.GetContactData("CONTACT", getContactDataRequest.Id).OuterXml;
            case CacheStartRequest:
                return _device!.CacheStart("CONTACT").OuterXml;
            case CacheRecordRequest:
                return _device!.CacheRecord().OuterXml;
            case CacheStopRequest:
                return _device!.CacheStop().OuterXml;
            case DoActionRequest doActionRequest:
                keybd_event(0, 0, 0, 0);
                return _device!.DoAction(doActionRequest.Action, doActionRequest.RecordId,
                    new dbPacket(XmlHelper.StringToElement(doActionRequest.VarsXml))).OuterXml;
            case UnloadRequest:
                return _device!.Unload().OuterXml;
            case DeviceEvent deviceEvent:
                // The packet is handed to the telephony object's OnDeviceEvent, and "OK" is
                // returned.
                return RaiseEvent(new dbPacket(XmlHelper.StringToElement(deviceEvent.Packet)));
            default:
                // PipePump catches this exception and sends it back to the client.
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Sends the exception object itself as the reply. Errors raised while sending are only logged,
    /// so the pump keeps running.
    /// </summary>
    private void SendException(Exception ex)
    {
        try
        {
            if (_pipe.IsConnected)
            {
                SendResponse(ex);
            }
            else
            {
                Logger.Error("Cannot send, pipe is disconnected");
            }
        }
        catch (Exception e)
        {
            e.Exception();
        }
    }

    private string RaiseEvent(dbPacket packet)
    {
        _fakeCommonType!.InvokeMember("OnDeviceEvent", BindingFlags.Instance|BindingFlags.Public|BindingFlags.InvokeMethod, null, _devCommon, [packet], CultureInfo.CurrentCulture);
        return "OK";
    }

    /// <summary>
    /// Logs only nodes inserted directly under an element named Log (case-insensitive) that have
    /// non-empty text and a non-empty Data child. When Time is missing, "unknown" is shown instead.
    /// </summary>
    private void LogFromLegacyAddin(object? sender, XmlNodeChangedEventArgs e)
    {
        if (!"Log".Equals(e.NewParent?.Name, StringComparison.OrdinalIgnoreCase)) return;
        if (string.IsNullOrEmpty(e.Node?.InnerText)) return;
        
        var msg = e.Node.SelectSingleNode("Data")?.InnerText;
        var time = e.Node.SelectSingleNode("Time")?.InnerText ?? "unknown";
        
        if (string.IsNullOrEmpty(msg)) return;
        
        (msg + " (original log time: " + time + ")").Info();
    }
    
    // prevent showing the form on screen by default
    private void MainForm_Shown(object sender, EventArgs e)
    {
        // Together with zero opacity and a zero client size, this keeps the host form off screen.
        Visible = false;
    }
}
