using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A control of an add-in's settings page. The host renders it and follows the "Value",
    /// "Enabled" and "Visible" property changes the add-in makes.
    /// </summary>
    public abstract class BaseControl : INotifyPropertyChanged
    {
        private string _value;
        private bool _enabled = true;
        private bool _visible = true;

        public string Label { get; set; }

        // Whether the host shows Label beside the control (controls that draw their own label say no).
        public virtual bool NeedsLabel => !string.IsNullOrEmpty(Label);

        public string Value { get => _value; set => SetField(ref _value, value); }
        public bool Enabled { get => _enabled; set => SetField(ref _enabled, value); }
        public bool Visible { get => _visible; set => SetField(ref _visible, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public override string ToString() => $"{GetType().Name} {Label}: {Value}";
    }
}
