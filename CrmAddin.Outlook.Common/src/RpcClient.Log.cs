using System;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Outlook
{
    public partial class RpcClient
    {
        // Writes the server's log entries (one serialized LogEntry a line, from its StreamLoggerTarget) into this process's log.
        private void OutlookLogReader()
        {
            try
            {
                string line;
                while ((line = _rxLog.ReadLine()) != null)
                {
                    if (SerializationUtils.DeserializeFully<object>(line) is LogEntry e)
                        Logger.Write(e.Message, e.Level, e.MemberName, e.FilePath, e.LineNumber);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Outlook server log pipe closed: {ex.Message}");
            }
        }
    }
}
