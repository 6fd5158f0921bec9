namespace IXRIRIX.Common
{
    // Lower values are more severe: a target set to a level passes that level and everything below it.
    public enum LogLevel
    {
        Error = 1,
        Warning = 2,
        Info = 3,
        Debug = 4,
        Trace = 5
    }
}
