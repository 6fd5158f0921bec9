/*
 * Signals a rate-limited request and carries how long to wait in RetryIn. Constructors that take a
 * DateTimeOffset turn it into a wait relative to the current UTC clock. The serialization
 * constructor and GetObjectData store RetryIn as a millisecond count, so it survives a
 * serialization round trip.
 */
#nullable enable

using System;
using System.Runtime.Serialization;

namespace CrmAddin.Zendesk.Api
{
  /// <summary>Exception thrown when request has been rate-limited.</summary>
  [Serializable]
  public class RetryAfterException : Exception
  {
    /// <summary>
    /// Wait before retrying; the parameterless and message-only constructors set it to
    /// TimeSpan.Zero.
    /// </summary>
    public TimeSpan RetryIn { get; private set; }


    #region boilerplate

    public RetryAfterException() : this(TimeSpan.Zero)
    { }

    public RetryAfterException(string message) : this(TimeSpan.Zero, message)
    { }

    public RetryAfterException(string message, Exception innerException) : this(TimeSpan.Zero, message, innerException)
    { }

    /// <summary>
    /// The default message embeds the wait, e.g. 30 seconds gives "Too many requests. Retry in
    /// 00:00:30".
    /// </summary>
    public RetryAfterException(TimeSpan retryIn) : base($"Too many requests. Retry in {retryIn}")
    {
      this.RetryIn = retryIn;
    }

    /// <summary>
    /// A retryAt that is already past yields a negative RetryIn.
    /// </summary>
    public RetryAfterException(DateTimeOffset retryAt) : this(retryAt - DateTimeOffset.UtcNow)
    { }

    public RetryAfterException(TimeSpan retryIn, string message) : base(message)
    {
      this.RetryIn = retryIn;
    }

    public RetryAfterException(DateTimeOffset retryAt, string message) : this(retryAt - DateTimeOffset.UtcNow, message)
    { }

    public RetryAfterException(TimeSpan retryIn, string message, Exception innerException) : base(message, innerException)
    {
      this.RetryIn = retryIn;
    }

    public RetryAfterException(DateTimeOffset retryAt, string message, Exception innerException) : this(retryAt - DateTimeOffset.UtcNow, message, innerException)
    { }

    protected RetryAfterException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
      // Reads back the millisecond value that GetObjectData writes, so the two key strings must
      // stay identical.
      RetryIn = TimeSpan.FromMilliseconds(serializationInfo.GetDouble("RetryAfter_RetryIn"));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("RetryAfter_RetryIn", RetryIn.TotalMilliseconds);
    }
    #endregion
  }
}
