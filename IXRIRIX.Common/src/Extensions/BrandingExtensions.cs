using System;
using System.Collections.Generic;
using System.Text;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Common.Extensions
{
    // Typed reads of branding values; Get* throw for a missing key, TryGet* fall back.
    public static class BrandingExtensions
    {
        public static object Get(this IBranding branding, string name)
        {
            if (!branding.TryGet(name, out var value))
                throw new KeyNotFoundException("Branding value not found: " + name);
            return value;
        }

        // The value converted to T the way brandable properties are (ImageSet, colours, sizes, enums...).
        public static T Get<T>(this IBranding branding, string name) =>
            (T)BrandingValueConverter.Current.ConvertValue(branding, name, typeof(T));

        public static string GetString(this IBranding branding, string name) => AsString(branding.Get(name));

        public static bool TryGetString(this IBranding branding, string name, out string value)
        {
            value = branding.TryGet(name, out var o) ? AsString(o) : null;
            return value != null;
        }

        public static string TryGetStringOrDefault(this IBranding branding, string name, string defaultValue = null) =>
            branding.TryGetString(name, out var value) ? value : defaultValue;

        public static string[] GetStringArray(this IBranding branding, string name) => branding.GetString(name).ToStringArray();

        public static string[] TryGetStringArray(this IBranding branding, string name) =>
            branding.TryGetStringOrDefault(name).ToStringArray();

        public static byte[] GetByteArray(this IBranding branding, string name) => AsBytes(branding.Get(name));

        public static bool TryGetByteArray(this IBranding branding, string name, out byte[] value)
        {
            value = branding.TryGet(name, out var o) ? AsBytes(o) : null;
            return value != null;
        }

        // Fills a presenter's [Brandable] members from the current branding.
        public static void ApplyBranding(this IFragmentPresenter presenter) =>
            BrandingHelper.ApplyBranding(presenter, Branding.Branding.Current);

        private static string AsString(object value) =>
            value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : value == null ? null : Convert.ToString(value);

        private static byte[] AsBytes(object value) =>
            value is string s ? Convert.FromBase64String(s) : (byte[])value;
    }
}
