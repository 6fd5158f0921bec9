namespace IXRIRIX.Common.Logging
{
    public interface IDataLoggerTarget
    {
        void ProcessDataLogEntry(DataLogEntry e);
    }
}
