using Microsoft.Extensions.Logging;

namespace IXRIRIX.Common.Logging;

/// <summary>
/// ILoggerProvider 実装です。CallbackLogger を生成します。
/// </summary>
public class CallbackLoggerProvider : ILoggerProvider
{
    private readonly LogHandler m_logHandler;

    /// <summary>
    /// logHandler を指定して CallbackLoggerProvider を初期化します。
    /// </summary>
    public CallbackLoggerProvider(LogHandler logHandler)
    {
        // The handler is stored as given, and every logger that this provider creates uses it.
        m_logHandler = logHandler;
    }

    /// <summary>
    /// カテゴリ名ごとにロガーインスタンスを作成します。
    /// </summary>
    public ILogger CreateLogger(string categoryName)
    {
        // Each call returns a new logger that keeps the category name and passes log output to the
        // shared handler.
        return new CallbackLogger(categoryName, m_logHandler);
    }

    /// <summary>
    /// 解放するリソースはありません。
    /// </summary>
    public void Dispose() { }
}
