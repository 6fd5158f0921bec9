/*
 * Delegate receiving a Microsoft.Extensions.Logging level, message text and optional exception.
 */
namespace IXRIRIX.Common.Logging;

public delegate void LogHandler(Microsoft.Extensions.Logging.LogLevel logLevel, string message, Exception? exception);
