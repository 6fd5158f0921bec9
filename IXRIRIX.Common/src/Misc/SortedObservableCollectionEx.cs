using System.Collections;
using System.ComponentModel;

namespace IXRIRIX.Common.Misc
{
    // Keeps its items ordered by one property; new items are inserted at their sorted place.
    public class SortedObservableCollectionEx<T> : ObservableCollectionEx<T>
    {
        private PropertyDescriptor _property;
        private ListSortDirection _direction;

        public SortedObservableCollectionEx(string propertyName, ListSortDirection direction)
        {
            _property = TypeDescriptor.GetProperties(typeof(T))[propertyName];
            _direction = direction;
        }

        public void ApplySort(string propertyName, ListSortDirection direction)
        {
            _property = TypeDescriptor.GetProperties(typeof(T))[propertyName];
            _direction = direction;
            SortAll();
        }

        // Re-sorts every item, e.g. after the sort property of items changed.
        public void SortAll()
        {
            var items = new T[Count];
            CopyTo(items, 0);
            BeginUpdate();
            try
            {
                ClearItems();
                foreach (var item in items)
                {
                    Add(item);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (_property != null)
            {
                index = 0;
                while (index < Count && Compare(this[index], item) <= 0)
                {
                    index++;
                }
            }

            base.InsertItem(index, item);
        }

        private int Compare(T x, T y)
        {
            var result = Comparer.Default.Compare(_property.GetValue(x), _property.GetValue(y));
            return _direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
