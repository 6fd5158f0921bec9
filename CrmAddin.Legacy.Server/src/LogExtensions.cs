using System.Runtime.CompilerServices;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Legacy.Server;

internal static class LogExtensions
{
    internal static void Info(this string message, [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0) =>
        Logger.Info(message, memberName, source, lineNumber);
}
