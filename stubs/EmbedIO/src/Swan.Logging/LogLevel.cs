// Stand-in for Swan.Logging.LogLevel (EmbedIO's logging levels), from least to most severe.
namespace Swan.Logging
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
