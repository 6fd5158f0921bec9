using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace IXRIRIX.Common.Logging;

/// <summary>
/// ILoggingBuilder の拡張メソッドを提供します。
/// </summary>
public static class CallbackLoggerExtensions
{
    /// <summary>
    /// カスタムロガーをビルダーへ登録します。
    /// </summary>
    /// <param name="builder">ロギングビルダー</param>
    /// <param name="logHandler">ログを受け取るコールバック</param>
    /// <returns>メソッドチェーン用の builder</returns>
    public static ILoggingBuilder AddCallbackLogger(
        this ILoggingBuilder builder,
        LogHandler logHandler)
    {
        // A single provider instance is registered, so every logger created from this builder
        // shares the same callback.
        builder.Services.AddSingleton<ILoggerProvider>(new CallbackLoggerProvider(logHandler));
        return builder;
    }
}
