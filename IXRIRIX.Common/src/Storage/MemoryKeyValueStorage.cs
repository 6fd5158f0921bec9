/*
 * Keeps key-value data in an in-process dictionary guarded by an async reader-writer lock, so
 * nothing outlives the instance. Getters and HasKey/GetAllKeys take the shared reader lock, and
 * setters and RemoveKey take the exclusive writer lock, so reads can overlap but never run
 * alongside a write. Strings and byte arrays share one dictionary and one key space.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Nito.AsyncEx;

namespace IXRIRIX.Common.Storage
{
    public class MemoryKeyValueStorage : IKeyValueStorage
    {
        #region Fields

        AsyncReaderWriterLock _locker = new AsyncReaderWriterLock();

        /// <summary>
        /// A value keeps the type it was stored with, so a key set with SetString must be read with
        /// GetString; the cast in the other getter throws InvalidCastException. A missing key
        /// returns null, and storing under an existing key replaces the old value.
        /// </summary>
        Dictionary<String, Object> _storage = new Dictionary<String, Object>();

        #endregion

        #region IKeyValueStorage

        public async Task<Byte[]> GetBytes(String key)
        {
            // ConfigureAwait(true) resumes on the captured context after the lock is acquired.
            using (await _locker.ReaderLockAsync().ConfigureAwait(true))
            {
                return _storage.TryGetValue(key, out var value) ? (Byte[])value : null;
            }
        }

        public async Task SetBytes(String key, Byte[] bytes)
        {
            using (await _locker.WriterLockAsync().ConfigureAwait(true))
            {
                _storage[key] = bytes;
            }
        }

        public async Task<String> GetString(String key)
        {
            using (await _locker.ReaderLockAsync().ConfigureAwait(true))
            {
                return _storage.TryGetValue(key, out var value) ? (String)value : null;
            }
        }

        public async Task SetString(String key, String value)
        {
            using (await _locker.WriterLockAsync().ConfigureAwait(true))
            {
                _storage[key] = value;
            }
        }

        public async Task<String[]> GetAllKeys()
        {
            using (await _locker.ReaderLockAsync().ConfigureAwait(true))
            {
                // Copying the keys while the lock is held gives callers a snapshot they can
                // iterate after it is released, even while writes continue.
                return _storage.Keys.ToArray();
            }
        }

        public async Task<Boolean> HasKey(String key)
        {
            using (await _locker.ReaderLockAsync().ConfigureAwait(true))
            {
                return _storage.ContainsKey(key);
            }
        }

        public async Task RemoveKey(String key)
        {
            using (await _locker.WriterLockAsync().ConfigureAwait(true))
            {
                if (_storage.ContainsKey(key))
                {
                    _storage.Remove(key);
                }
            }
        }

        /// <summary>
        /// Takes no lock and clears nothing, so stored entries remain after this call.
        /// </summary>
        public Task Destroy()
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
