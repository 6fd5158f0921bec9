using System;
using System.ComponentModel;
using System.Linq;

namespace IXRIRIX.Common.Extensions
{
    public static class EnumExtensions
    {
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute =>
            value.GetType().GetMember(value.ToString()).FirstOrDefault()?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();

        // The [Description] text of the value, else its name.
        public static string GetDescription(this Enum value) =>
            value.GetAttributeOfType<DescriptionAttribute>()?.Description ?? value.ToString();
    }
}
