/*
 * Gives per-key mutual exclusion to both sync and async callers. Every instance shares one static
 * table that maps each key to a reference-counted SemaphoreSlim of capacity one. Lock or LockAsync
 * first raises the count, creating the entry on first use. It then waits on the semaphore and
 * returns a Releaser. That Releaser's Dispose lowers the count, drops the entry at zero and
 * releases the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Misc
{
    public sealed class AsyncDuplicateLock
    {
        private static readonly Dictionary<object, RefCounted<SemaphoreSlim>>
            SemaphoreSlims = new Dictionary<object, RefCounted<SemaphoreSlim>>();

        private sealed class RefCounted<T>
        {
            public RefCounted(T value)
            {
                RefCount = 1;
                Value = value;
            }

            public int RefCount { get; set; }
            public T Value { get; private set; }
        }

        private SemaphoreSlim GetOrCreate(object key)
        {
            RefCounted<SemaphoreSlim> item;
            lock (SemaphoreSlims)
            {
                if (SemaphoreSlims.TryGetValue(key, out item))
                {
                    // The count is raised before waiting, so a queued caller keeps the entry alive
                    // while the current holder disposes.
                    ++item.RefCount;
                }
                else
                {
                    item = new RefCounted<SemaphoreSlim>(new SemaphoreSlim(1, 1));
                    SemaphoreSlims[key] = item;
                }
            }
            return item.Value;
        }

        private sealed class Releaser : IDisposable
        {
            public object Key { get; set; }

            public void Dispose()
            {
                RefCounted<SemaphoreSlim> item;
                lock (SemaphoreSlims)
                {
                    item = SemaphoreSlims[Key];
                    --item.RefCount;
                    if (item.RefCount == 0)
                    {
                        SemaphoreSlims.Remove(Key);
                    }
                }
                // Released outside the table lock. When the count reached zero no other caller
                // holds this semaphore, so removing the entry first loses no waiter.
                item.Value.Release();
            }
        }

        public IDisposable Lock(object key)
        {
            GetOrCreate(key).Wait();
            return new Releaser { Key = key };
        }

        public async Task<IDisposable> LockAsync(object key)
        {
            await GetOrCreate(key).WaitAsync().ConfigureAwait(false);
            return new Releaser { Key = key };
        }
    }
}
