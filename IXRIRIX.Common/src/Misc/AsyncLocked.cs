using System;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace IXRIRIX.Common.Misc
{
    // Holds an object (a connection, a token...) behind an async reader/writer lock: readers use it concurrently,
    // updaters replace it one at a time.
    public class AsyncLocked<T> where T : class
    {
        private readonly AsyncReaderWriterLock _lock = new AsyncReaderWriterLock();
        private T _value;

        public AsyncLocked(T value = null)
        {
            _value = value;
        }

        // With throwIfNull a missing object throws; otherwise the action is skipped.
        public async Task ReaderLock(Func<T, Task> action, bool throwIfNull = false)
        {
            using (await _lock.ReaderLockAsync())
            {
                if (!CheckValue(throwIfNull)) return;
                await action(_value);
            }
        }

        // With throwIfNull a missing object throws; otherwise the result is default.
        public async Task<TResult> ReaderLockForResult<TResult>(Func<T, Task<TResult>> func, bool throwIfNull = false)
        {
            using (await _lock.ReaderLockAsync())
            {
                if (!CheckValue(throwIfNull)) return default;
                return await func(_value);
            }
        }

        // The function receives the current object (maybe null) and returns the one to keep.
        public async Task UpdateObject(Func<T, Task<T>> update)
        {
            using (await _lock.WriterLockAsync())
                _value = await update(_value);
        }

        // The function returns the result and the object to keep; on failure onException (when given) gets the object
        // and the error and returns the object to keep, and the error is rethrown.
        public async Task<TResult> UpdateObjectForResult<TResult>(Func<T, Task<Tuple<TResult, T>>> update, Func<T, Exception, Task<T>> onException = null)
        {
            using (await _lock.WriterLockAsync())
            {
                try
                {
                    var r = await update(_value);
                    _value = r.Item2;
                    return r.Item1;
                }
                catch (Exception ex) when (onException != null)
                {
                    _value = await onException(_value, ex);
                    throw;
                }
            }
        }

        // Like ReaderLockForResult, under the writer lock (for changing the object in place).
        public async Task<TResult> WriterLockForResult<TResult>(Func<T, Task<TResult>> func, bool throwIfNull = false)
        {
            using (await _lock.WriterLockAsync())
            {
                if (!CheckValue(throwIfNull)) return default;
                return await func(_value);
            }
        }

        // Runs the action under the writer lock; on failure onException gets the object and the error and returns the
        // object to keep (null drops it). The error is then rethrown unless rethrow is false.
        public async Task UpdateObjectOnException(Func<T, Task> action, Func<T, Exception, Task<T>> onException, bool rethrow = true)
        {
            using (await _lock.WriterLockAsync())
            {
                try
                {
                    await action(_value);
                }
                catch (Exception ex)
                {
                    _value = await onException(_value, ex);
                    if (rethrow) throw;
                }
            }
        }

        public async Task<TResult> UpdateObjectForResultOnException<TResult>(Func<T, Task<TResult>> func, Func<T, Exception, Task<T>> onException, bool rethrow = true)
        {
            using (await _lock.WriterLockAsync())
            {
                try
                {
                    return await func(_value);
                }
                catch (Exception ex)
                {
                    _value = await onException(_value, ex);
                    if (rethrow) throw;
                    return default;
                }
            }
        }

        private bool CheckValue(bool throwIfNull)
        {
            if (_value != null) return true;
            if (throwIfNull) throw new InvalidOperationException($"{typeof(T).Name} is not available");
            return false;
        }
    }
}
