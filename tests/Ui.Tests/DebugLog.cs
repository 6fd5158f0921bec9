namespace Ui.Tests
{
    // TEMP (w3ui debugging, to be removed)
    public class DebugLog : IXRIRIX.Common.Logging.ILoggerTarget
    {
        public void ProcessLogEntry(IXRIRIX.Common.Logging.LogEntry e)
        {
            
                lock (this) System.IO.File.AppendAllText("/tmp/w3ui/ui.log", $"{e.Level} {System.IO.Path.GetFileNameWithoutExtension(e.FilePath)}::{e.MemberName} {e.Message}\n");
        }

        public void Flush() { }
    }
}
