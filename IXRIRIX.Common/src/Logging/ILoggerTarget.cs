namespace IXRIRIX.Common.Logging
{
    public interface ILoggerTarget
    {
        void ProcessLogEntry(LogEntry e);
        void Flush();
    }
}
