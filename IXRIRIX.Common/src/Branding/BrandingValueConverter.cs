/*
 * Turns raw branding values into typed values for a requested target type. ImageSet targets are
 * built from the branding directly; every other type first fetches the raw value and then maps it
 * through a chain of type checks, with string parsing as the fallback.
 */
using System;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;

namespace IXRIRIX.Common.Branding
{
    public class BrandingValueConverter : IBrandingValueConverter
    {
        /// <summary>
        /// Shared default used by BrandingHelper when no converter is passed; it can be replaced
        /// globally.
        /// </summary>
        public static BrandingValueConverter Current { get; set; } = new BrandingValueConverter();

        public object ConvertValue(IBranding branding, string resName, Type propertyType)
        {
            if (propertyType == typeof(ImageSet))
                return ImageSet.FromBranding(branding, resName);

            var value = branding.Get(resName);

            return ConvertValue(propertyType, value);
        }

        protected virtual object ConvertValue(Type propertyType, object brandingValue)
        {
            // A null raw value yields null for every target type, including value types.
            if (brandingValue == null)
                return null;

            if (propertyType == typeof(RawImage))
                return new RawImage((byte[])brandingValue);

            // These types are parsed from strings, so the raw value must already be a string or
            // the cast throws InvalidCastException.
            if (propertyType == typeof(UcColor))
                return UcColor.Parse((string)brandingValue);
            if (propertyType == typeof(UcSizeF))
                return UcSizeF.Parse((string)brandingValue);
            if (propertyType == typeof(UcPointF))
                return UcPointF.Parse((string)brandingValue);
            if (propertyType == typeof(bool))
                return Convert.ToBoolean(brandingValue);

            var strValue = Convert.ToString(brandingValue);

            if (propertyType == typeof(string[]))
                return strValue.ToStringArray();

            if (propertyType.IsEnum)
                return Enum.Parse(propertyType, strValue, true);

            // Entries that don't name a member of the enum (ignoring case) are dropped, so three
            // entries with one unknown give an array of two; the object[] is then copied into a
            // real array of the enum type so it can be assigned to the target.
            if (propertyType.IsArray
                && propertyType.GetElementType().IsEnum)
            {
                var enumType = propertyType.GetElementType();

                var arr = strValue.ToStringArray().Select(s =>
                {
                    if (s.TryToEnum(enumType, true, out object enumValue))
                        return enumValue;

                    return null;
                }).Where(w => w != null).ToArray();

                var arrInstance = Array.CreateInstance(enumType, arr.Length);
                Array.Copy(arr, arrInstance, arr.Length);
                return arrInstance;
            }

            // Anything else goes through Convert.ChangeType from the string, which uses the
            // current culture.
            return Convert.ChangeType(strValue, propertyType);
        }
    }
}
