using System.Collections;
using System.Collections.Generic;

namespace IXRIRIX.Common.Misc
{
    // A list kept sorted by the given comparer; equal items keep their insertion order.
    public class OrderedList<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IComparer<T> _comparer;

        public OrderedList(IComparer<T> comparer = null)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public int Count => _items.Count;

        public void Add(T item)
        {
            var i = _items.Count;
            while (i > 0 && _comparer.Compare(_items[i - 1], item) > 0) i--;
            _items.Insert(i, item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items) Add(item);
        }

        public void Clear() => _items.Clear();

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
