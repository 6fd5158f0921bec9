using System.Collections;
using System.Collections.Generic;

namespace IXRIRIX.Common.Misc
{
    // A HashSet guarded by a lock; enumeration works on a snapshot.
    public class ConcurrentHashSet<T> : IEnumerable<T>
    {
        private readonly HashSet<T> _set = new HashSet<T>();

        public int Count
        {
            get { lock (_set) return _set.Count; }
        }

        public bool Add(T item)
        {
            lock (_set) return _set.Add(item);
        }

        public bool Remove(T item)
        {
            lock (_set) return _set.Remove(item);
        }

        public bool Contains(T item)
        {
            lock (_set) return _set.Contains(item);
        }

        public void Clear()
        {
            lock (_set) _set.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> copy;
            lock (_set) copy = new List<T>(_set);
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
