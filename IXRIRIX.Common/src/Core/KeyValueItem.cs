/*
 * An observable key/value setting that remembers its last committed value. Edits can be kept with
 * Commit or rolled back with Discard.
 */
using System.ComponentModel;

namespace IXRIRIX.Common.Core
{
    public class KeyValueItem : INotifyPropertyChanged
    {
        private string _value;

        public KeyValueItem()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Value and PreviousValue start equal, so a new item has no pending change. The
        /// parameterless constructor leaves all three null.
        /// </summary>
        public KeyValueItem(string key, string value)
        {
            this.Key = key;
            this.Value = value;
            this.PreviousValue = value;
        }

        public string Key { get; set; }
        public string PreviousValue { get; set; }

        public void Commit()
        {
            this.PreviousValue = this.Value;
        }

        public void Discard()
        {
            // Goes through the Value setter, so PropertyChanged fires only when the value differed
            // from the committed one.
            this.Value = this.PreviousValue;
        }

        public string Value
        {
            get => _value;
            set
            {
                // Uses ordinal comparison, so assigning the same string raises no event.
                if (value != _value)
                {
                    _value = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Value)));
                }
            }
        }

        public override string ToString()
        {
            return $"{this.Key}: {this.Value} (prev: {this.PreviousValue})";
        }
    }
}
