using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A list of items to choose from: a drop-down (one choice), an editable combo box, or a grid
    /// of check boxes (several choices).
    /// </summary>
    public class OptionList : BaseControl
    {
        public enum OptionListType
        {
            SelectionBox,
            ComboBox,
            Grid
        }

        public class ListItemChangedEventArgs : System.EventArgs
        {
            public ListItemChangedEventArgs(ListItem item)
            {
                Item = item;
            }

            public ListItem Item { get; }
        }

        public class ListItem
        {
            private bool _selected;

            public ListItem(object value, string label, bool selected = false, OptionList owner = null)
            {
                Value = value;
                Label = label;
                _selected = selected;
                Owner = owner;
            }

            // Key the host uses for this item.
            public string Id { get; } = Guid.NewGuid().ToString("N");
            public object Value { get; }
            public string Label { get; set; }
            public OptionList Owner { get; internal set; }

            public bool Selected
            {
                get => _selected;
                set
                {
                    if (_selected == value)
                        return;
                    _selected = value;
                    Owner?.OnItemSelectedChanged(this);
                }
            }

            public override string ToString() => Label;
        }

        private ListItem _highlightedItem;

        public OptionList(IEnumerable<object> objects)
        {
            Items.ListChanged += (s, e) =>
            {
                if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemChanged)
                    Items[e.NewIndex].Owner = this;
            };
            foreach (var o in objects ?? Enumerable.Empty<object>())
                Items.Add(o as ListItem ?? new ListItem(o, o?.ToString(), false, this));
        }

        public OptionListType ListType { get; set; }

        public BindingList<ListItem> Items { get; } = new BindingList<ListItem>();

        public event EventHandler<ListItemChangedEventArgs> ItemSelectedChanged;

        private bool IsMultiSelect => ListType == OptionListType.Grid;

        public object[] SelectedValues
        {
            get => Items.Where(i => i.Selected).Select(i => i.Value).ToArray();
            set
            {
                var values = value ?? new object[0];
                foreach (var i in Items.ToArray())
                    i.Selected = values.Any(v => Equals(v, i.Value));
            }
        }

        public int[] SelectedIndices
        {
            get => Enumerable.Range(0, Items.Count).Where(i => Items[i].Selected).ToArray();
            set
            {
                var indices = value ?? new int[0];
                for (var i = 0; i < Items.Count; i++)
                    Items[i].Selected = indices.Contains(i);
            }
        }

        // The value of the (first) selected item; setting it selects the item with that value.
        public new object Value
        {
            get => Items.FirstOrDefault(i => i.Selected)?.Value;
            set => SelectedValues = new[] { value };
        }

        // The label of the (first) selected item; setting it selects the item with that label. A text that no item has
        // (a message such as "N/A") is added as an item with no value, selected as it is added so that the page shows it;
        // an empty text adds none.
        public string Text
        {
            get => Items.FirstOrDefault(i => i.Selected)?.Label;
            set
            {
                if (!string.IsNullOrEmpty(value) && Items.All(i => i.Label != value))
                {
                    var item = new ListItem(null, value, true);
                    Items.Add(item);
                    OnItemSelectedChanged(item);
                }
                else
                    Items.Where(i => i.Label == value).ToList().ForEach(i => i.Selected = true);
            }
        }

        // The item the user last clicked in a grid.
        public ListItem HighlightedItem
        {
            get => _highlightedItem;
            set => SetField(ref _highlightedItem, value);
        }

        private void OnItemSelectedChanged(ListItem item)
        {
            if (item.Selected && !IsMultiSelect)
            {
                foreach (var other in Items.Where(i => i != item && i.Selected).ToArray())
                    other.Selected = false;
            }
            base.Value = Items.FirstOrDefault(i => i.Selected)?.Id;
            ItemSelectedChanged?.Invoke(this, new ListItemChangedEventArgs(item));
        }
    }
}
