using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Presentation
{
    // One enum value for a picker: StringValue is stored, TranslatedDescription is shown.
    public class EnumViewModel : ViewModel
    {
        public EnumViewModel(Enum value)
        {
            Value = value;
            var field = value.GetType().GetField(value.ToString());
            Description = (field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)))?.Description ?? value.ToString();
            var text = Description;
            Translator.Default.Translate(ref text);
            TranslatedDescription = text;
        }

        public Enum Value { get; }

        public string StringValue => Value.ToString();

        public string Description { get; }

        public string TranslatedDescription { get; }

        public static IEnumerable<EnumViewModel> FromEnum<T>(Func<T, bool> filter = null) where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct().Where(w => filter == null || filter(w)).Select(s => new EnumViewModel(s));
        }
    }
}
