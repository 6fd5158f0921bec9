using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIX.Common.Misc
{
    // An ObservableCollection that can add in bulk and hold its notifications between BeginUpdate and EndUpdate.
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        private int _updateLevel;
        private bool _changedDuringUpdate;

        // Raised with the item as sender when an item's property changes.
        public event PropertyChangedEventHandler ItemPropertyChanged;

        // BindingList-style notice of adds, removes, moves, resets and item property changes.
        public event ListChangedEventHandler ListChanged;

        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> items) : base(items)
        {
        }

        public void BeginUpdate()
        {
            _updateLevel++;
        }

        public void EndUpdate()
        {
            if (_updateLevel == 0 || --_updateLevel > 0 || !_changedDuringUpdate)
            {
                return;
            }

            _changedDuringUpdate = false;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items)
        {
            BeginUpdate();
            try
            {
                foreach (var item in items.ToArray())
                {
                    Add(item);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public void RemoveWhere(Func<T, bool> predicate)
        {
            BeginUpdate();
            try
            {
                for (var i = Count - 1; i >= 0; i--)
                {
                    if (predicate(this[i]))
                    {
                        RemoveAt(i);
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        public int FindIndex(Predicate<T> match)
        {
            for (var i = 0; i < Count; i++)
            {
                if (match(this[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        // Merges items by key: new keys are added (onAdd); when asked, existing ones are replaced and keys not in items removed (onRemove).
        public void Synchronize<TKey>(IEnumerable<T> items, Func<T, TKey> key, bool removeMissing, bool replaceExisting, Action<T> onAdd, Action<T> onRemove)
        {
            var incoming = items.ToArray();
            var keys = new HashSet<TKey>(incoming.Select(key));
            if (removeMissing)
            {
                RemoveWhere(i =>
                {
                    if (keys.Contains(key(i)))
                    {
                        return false;
                    }

                    onRemove?.Invoke(i);
                    return true;
                });
            }

            foreach (var item in incoming)
            {
                var index = FindIndex(i => Equals(key(i), key(item)));
                if (index < 0)
                {
                    Add(item);
                    onAdd?.Invoke(item);
                }
                else if (replaceExisting)
                {
                    onRemove?.Invoke(this[index]);
                    this[index] = item;
                    onAdd?.Invoke(item);
                }
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Hook(item, true);
        }

        protected override void SetItem(int index, T item)
        {
            Hook(this[index], false);
            base.SetItem(index, item);
            Hook(item, true);
        }

        protected override void RemoveItem(int index)
        {
            Hook(this[index], false);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Hook(item, false);
            }

            base.ClearItems();
        }

        private void Hook(T item, bool attach)
        {
            if (item is INotifyPropertyChanged npc)
            {
                npc.PropertyChanged -= OnItemPropertyChanged;
                if (attach)
                {
                    npc.PropertyChanged += OnItemPropertyChanged;
                }
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemChanged, IndexOf((T)sender)));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_updateLevel > 0)
            {
                _changedDuringUpdate = true;
                return;
            }

            base.OnCollectionChanged(e);
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemAdded, e.NewStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, e.OldStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemChanged, e.NewStartingIndex));
                    break;
                case NotifyCollectionChangedAction.Move:
                    ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemMoved, e.NewStartingIndex, e.OldStartingIndex));
                    break;
                default:
                    ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
                    break;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_updateLevel > 0)
            {
                return;
            }

            base.OnPropertyChanged(e);
        }
    }
}
