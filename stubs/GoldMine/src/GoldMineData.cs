// Stand-in for the GoldMine COM interfaces (GoldMine.GoldMineData, GoldMine.UI): one GMAPI XML command in, the reply
// XML out. Under Mono the add-in cannot activate them (no COM activation by CLSID), so they only declare the calls.
using System.Runtime.InteropServices;

namespace GoldMine
{
    [ComImport, Guid("8980A128-BC8E-4D38-AE5F-920B91A91372"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface GoldMineData
    {
        string ExecuteCommand(string command);
    }

    [ComImport, Guid("8B37F4D1-634A-4447-BD37-C5B6A3D05AFC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface UI
    {
        string ExecuteCommand(string command);
    }
}
