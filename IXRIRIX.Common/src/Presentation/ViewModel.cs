using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Presentation
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }

        // Short numeric key of Id, used where views address items by number.
        public uint QuickId => (Id ?? string.Empty).ToQuickId();

        public object Tag { get; set; }

        // Set by any property change (SetField) or SetDirty, cleared by ResetDirty.
        public bool IsDirty { get; private set; }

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
            SetDirty();
            return true;
        }

        public void SetDirty()
        {
            if (!IsDirty)
            {
                IsDirty = true;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        public void ResetDirty()
        {
            if (IsDirty)
            {
                IsDirty = false;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        // Sets each [FromBundle] property from its bundle key; with updated given, only the keys it names.
        public void LoadFromBundle(Bundle bundle, UpdateResult updated)
        {
            if (bundle == null)
            {
                return;
            }

            var items = bundle.Items;
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var key = property.GetCustomAttribute<FromBundleAttribute>()?.BundleKey;
                if (key == null || !items.TryGetValue(key, out var value) || (updated != null && !updated.Contains(key)))
                {
                    continue;
                }

                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(this, value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type));
            }
        }
    }
}
