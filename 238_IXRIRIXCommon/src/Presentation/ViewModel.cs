using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Presentation
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }

        // Short numeric key of Id, used where views address items by number.
        public uint QuickId => (Id ?? string.Empty).ToQuickId();

        public object Tag { get; set; }

        // While false, changes are stored without raising PropertyChanged.
        public bool RaisePropertyChanged { get; set; } = true;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (!RaisePropertyChanged)
            {
                return;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Stores the value and raises PropertyChanged; returns false when the value was unchanged.
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
