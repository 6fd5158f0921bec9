/*
 * Serves a loaded legacy add-in's branding lookups for colours, images, integers and text by
 * forwarding each one over its own named pipe. Each lookup writes one serialized "Kind:name"
 * request line and then blocks until it reads one reply line. Because the shared reader and writer
 * have no locking, each lookup relies on the next line read being the reply to the line it just
 * wrote. The lifecycle methods only report success, and Unload closes the pipe if it is still
 * connected.
 */
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Legacy.Server;

public class Branding : UCClient.Interfaces.IBranding
{
    /// <summary>
    /// One shared success result, returned by every lifecycle method that reports success.
    /// </summary>
    private readonly UCClient.dbResult _success = new UCClient.dbResult("SUCCESS");

    private readonly NamedPipeClientStream _pipe;
    private readonly StreamWriter _tx;
    private readonly StreamReader _rx;
    public string Id { get; set; } = "Venus.LegacyBranding";

    public Branding(NamedPipeClientStream pipe)
    {
        _pipe = pipe;
        // AutoFlush pushes each request line onto the pipe as soon as it is written.
        _tx = new StreamWriter(_pipe)
        {
            AutoFlush = true
        };
        _rx = new StreamReader(_pipe);
    }

    public UCClient.dbResult Initialize(UCClient.dbPacket Config)
    {
        return _success;
    }

    public UCClient.dbResult Load()
    {
        return _success;
    }

    public void SetProperty(string sProperty, object sValue)
    {
        throw new System.NotSupportedException();
    }

    public System.Drawing.Image? GetPicture(string sPicture)
    {
        return null;
    }

    public System.Drawing.Image GetPicture(string sPicture, string sState)
    {
        throw new System.NotSupportedException();
    }

    public UCClient.dbResult Configure(UCClient.dbPacket Config)
    {
        return _success;
    }

    public object? GetProperty(string sProperty)
    {
        return null;
    }

    public bool Disabled { get; set; }

    public UCClient.dbResult Unload()
    {
        try
        {
            // If closing fails, the error is swallowed, so Unload reports success in every case.
            if (_pipe?.IsConnected == true)
            {
                _pipe.Close();
            }
        }
        catch
        {
            // ignored
        }
        return _success;
    }

    private T GetValue<T>(string name, T defaultValue)
    {
        object? response;
        try
        {
            // The name already carries its kind prefix. For example, GetColor("Header", …)
            // serializes "Color:Header".
            var request = name.SerializeFully();
            _tx.WriteLine(request); _tx.Flush();
            if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT) _pipe.WaitForPipeDrain(); // Windows only: elsewhere the flushed write is enough
            var responseLine= _rx.ReadLine();
            response = responseLine.DeserializeFully<object>();
        }
        catch (System.Exception e)
        {
            e.Exception();
            response = null;
        }
        // A non-null reply is cast straight to T. A null reply, whether the server sent it or a
        // failed exchange produced it, falls back to defaultValue.
        return response is not null ? (T)response : defaultValue;
    }

    public Color GetColor(string sName, Color cDefault)
    {
        return GetValue("Color:" + sName, cDefault);
    }

    public Image? GetImage(string sName, Image? iDefault)
    {
        return GetValue("Image:" + sName, iDefault);
    }

    public int GetInteger(string sName, int iDefault)
    {
        return GetValue("Integer:" + sName, iDefault);
    }

    public string? GetText(string sName, string sDefault)
    {
        return GetValue("Text:" + sName, sDefault);
    }
}
