/*
 * Wraps one address book field model for editing. The editor works on EditValue, while
 * DisplayValue holds what is shown, optionally transformed by a callback given at construction.
 * Edits stay in the view model until Commit copies EditValue back onto the field model. Name is
 * translated into TranslatedName through the base class.
 */
using System;
using JetBrains.Annotations;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AddressBookFieldViewModel : TranslatableViewModel
    {
        /// <summary>
        /// Optional transform from the edit value to what is shown. When it is null, the edit value
        /// is shown as is.
        /// </summary>
        private readonly Func<object, object> _displayValueCallback;
        private object _editValue;
        private object _displayValue;
        private string _translatedName;

        public AddressBookFieldViewModel([NotNull] CrmAddressBookFieldModel field, Func<object, object> displayValueCallback = null)
        {
            // Set before EditValue is assigned, because the EditValue setter already calls
            // UpdateDisplayValue, which reads this callback.
            _displayValueCallback = displayValueCallback;
            Field = field;
            Name = field.Name;
            EditValue = field.Value;
            EditorType = field.Type;
            WellKnownType = field.WellKnownName;
            // Name followed by 32 hex digits (the "N" format has no dashes), so two fields with
            // the same name still get distinct ids.
            DummyId = Name + "_" + Guid.NewGuid().ToString("N");
            // Needed when field.Value is null: SetField then reports no change and the setter does
            // not refresh DisplayValue.
            UpdateDisplayValue();
            Translate();
        }

        public FieldWellKnownName WellKnownType { get; }

        [NotNull]
        public CrmAddressBookFieldModel Field { get; }

        public object DisplayValue
        {
            get => _displayValue;
            private set => SetField(ref _displayValue, value, nameof(DisplayValue));
        }

        public FieldType EditorType { get; }

        public object EditValue
        {
            get => _editValue;
            set
            {
                // The display value is recomputed only when SetField reports an actual change.
                if (SetField(ref _editValue, value, nameof(EditValue)))
                {
                    UpdateDisplayValue();
                }
            }
        }

        public string TranslatedName
        {
            get => _translatedName;
            set => SetField(ref _translatedName, value, nameof(TranslatedName));
        }

        [NotNull]
        [Translatable(nameof(TranslatedName))]
        public string Name { get; }

        public string DummyId { get; set; }

        private void UpdateDisplayValue()
        {
            // If the callback returns null, the raw edit value is shown instead.
            DisplayValue = _displayValueCallback?.Invoke(EditValue) ?? EditValue;
        }

        public void Commit()
        {
            Field.Value = EditValue;
        }
    }
}
