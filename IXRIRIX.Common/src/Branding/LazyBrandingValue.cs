/*
 * Reads one branding key from Branding.Current on demand, converts it to a fixed type and caches
 * the result. The cache is tied to the branding checksum: while Branding.Current.Checksum is
 * unchanged the stored value is returned, and any change forces a fresh read. Required values are
 * read through the Get methods, optional ones through the Try methods, falling back to a default
 * where the branch supports one. The generic subclass only adds a typed cast over the same cached
 * value.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Branding
{
    public class LazyBrandingValue<T> : LazyBrandingValue
    {
        public LazyBrandingValue(string brandingKey, bool required, Type valueType, object defaultValue = null)
            : base(brandingKey, required, valueType, defaultValue)
        {
        }
        public new T Value
        {
            get { return (T)base.Value; }
        }
    }

    public class LazyBrandingValue
    {
        object _oldValue;
        string _oldChecksum;

        readonly string _brandingKey;
        readonly bool _required;
        readonly Type _valueType;
        readonly object _defaultValue;
        readonly bool _isNullable;

        /// <summary>
        /// Optional values fall back to defaultValue when the key is missing or its text is empty;
        /// Required values take no default.
        /// </summary>
        public static LazyBrandingValue<T> Optional<T>(string brandingKey, T defaultValue = default)
        {
            return new LazyBrandingValue<T>(brandingKey, false, typeof(T), defaultValue);
        }

        public static LazyBrandingValue<T> Required<T>(string brandingKey)
        {
            return new LazyBrandingValue<T>(brandingKey, true, typeof(T));
        }

        protected LazyBrandingValue(string brandingKey, bool required, Type valueType, object defaultValue)
        {
            _brandingKey = brandingKey;
            _required = required;

            // A nullable type is unwrapped, so int? is read and converted as int.
            var nullableUnderlyingType = Nullable.GetUnderlyingType(valueType);
            if (nullableUnderlyingType != null)
            {
                _valueType = nullableUnderlyingType;
                _isNullable = true;
            }
            else
                _valueType = valueType;

            _defaultValue = defaultValue;
        }

        public object Value
        {
            get
            {
                // _oldChecksum starts null, so the first read computes the value unless
                // Branding.Current.Checksum is also null.
                if (_oldChecksum == Branding.Current.Checksum)
                {
                    return _oldValue;
                }

                object value;

                if (_valueType == typeof(byte[]))
                {
                    // For optional byte arrays a missing key yields the default value.
                    if (_required)
                        value = Branding.Current.GetByteArray(_brandingKey);
                    else
                    {
                        if (Branding.Current.TryGetByteArray(_brandingKey, out var tmp))
                            value = tmp;
                        else
                            value = _defaultValue;
                    }
                }
                else if (_valueType == typeof(string[]))
                {
                    // String arrays ignore the default value in both modes.
                    value = _required ? Branding.Current.GetStringArray(_brandingKey) : Branding.Current.TryGetStringArray(_brandingKey);
                }
                else if (_valueType == typeof(NameValueCollection))
                {
                    // Each entry is split with = as the separator, and an entry that can't be
                    // split throws; keys ignore case, and a repeated key gathers several values
                    // under one name because NameValueCollection.Add appends.
                    var arr = _required ? Branding.Current.GetStringArray(_brandingKey) : Branding.Current.TryGetStringArray(_brandingKey);
                    var res = new NameValueCollection(arr.Length, StringComparer.OrdinalIgnoreCase);
                    foreach (var item in arr)
                    {
                        if (!item.ExtractKeyValue(out var key, out var itemValue, "="))
                            throw new InvalidOperationException("Invalid map from branding: " + item);

                        res.Add(key, itemValue);
                    }
                    value = res;
                }
                else if (_valueType.IsArray)
                {
                    // Only enum element types are supported; entries that don't match the enum
                    // ignoring case are logged as a warning and left out of the array.
                    if (!_valueType.GetElementType().IsEnum)
                    {
                        throw new NotSupportedException($"This type of array ({_valueType}) is not supported!");
                    }
                    var enumType = _valueType.GetElementType();

                    var arr = (_required ? Branding.Current.GetStringArray(_brandingKey) : Branding.Current.TryGetStringArray(_brandingKey))
                        .Select(s =>
                        {
                            if (s.TryToEnum(enumType, true, out var enumValue))
                                return enumValue;

                            Logger.Warning("Please check the configuration: " + _brandingKey);
                            return null;
                        }).Where(w => w != null).ToArray();

                    var arrInstance = Array.CreateInstance(enumType, arr.Length);
                    Array.Copy(arr, arrInstance, arr.Length);

                    value = arrInstance;
                }
                else
                {
                    // A missing or empty string gives the default; otherwise enums are parsed with
                    // ToEnum and other types are converted with ToSafe, which also receives the
                    // default.
                    var strValue = _required ? Branding.Current.GetString(_brandingKey) : Branding.Current.TryGetStringOrDefault(_brandingKey, null);

                    if (strValue.IsNullOrEmpty())
                    {
                        value = _defaultValue;
                    }
                    else
                    {
                        value = _valueType.IsEnum ? strValue.ToEnum(_valueType) : strValue.ToSafe(_valueType, defaultValue: _defaultValue);
                    }
                }

                // The checksum is read again after conversion and stored with the value, so the
                // next read can detect a branding change.
                _oldValue = value;
                _oldChecksum = Branding.Current.Checksum;

                return _oldValue;
            }
        }
    }
}
