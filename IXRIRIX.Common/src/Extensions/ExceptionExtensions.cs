using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IXRIRIX.Common.Extensions
{
    public static class ExceptionExtensions
    {
        // The exception itself, then every inner exception (aggregates included), depth first.
        public static IEnumerable<Exception> EnumerateInnerExceptions(this Exception ex)
        {
            if (ex == null) yield break;
            yield return ex;
            var inners = ex is AggregateException ae ? ae.InnerExceptions : (IEnumerable<Exception>)new[] { ex.InnerException };
            foreach (var inner in inners.Where(i => i != null))
                foreach (var e in inner.EnumerateInnerExceptions())
                    yield return e;
        }

        public static T FindException<T>(this Exception ex) where T : Exception =>
            ex.EnumerateInnerExceptions().OfType<T>().FirstOrDefault();

        // Logs the exception under the caller's name.
        public static void Exception(this Exception ex, [CallerMemberName] string memberName = "") =>
            Logging.Logger.Exception(ex, memberName);
    }
}
