using System;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static TResult IfNull<T, TResult>(this T obj, Func<TResult> ifNull, Func<T, TResult> ifNotNull) =>
            obj == null ? ifNull() : ifNotNull(obj);

        public static void IfNull<T>(this T obj, Action ifNull, Action<T> ifNotNull)
        {
            if (obj == null) ifNull();
            else ifNotNull(obj);
        }

        public static void IfNotNull<T>(this T obj, Action<T> action)
        {
            if (obj != null) action(obj);
        }

        public static TResult IfNotNullOrDefault<T, TResult>(this T obj, Func<T, TResult> selector) =>
            obj == null ? default : selector(obj);

        public static TResult If<T, TResult>(this T obj, Func<T, bool> condition, Func<T, TResult> whenTrue, Func<T, TResult> whenFalse) =>
            condition(obj) ? whenTrue(obj) : whenFalse(obj);

        public static void If<T>(this T obj, Func<T, bool> condition, Action<T> whenTrue, Action<T> whenFalse)
        {
            if (condition(obj)) whenTrue(obj);
            else whenFalse(obj);
        }

        public static T ThrowIfNull<T>(this T obj, string message) where T : class =>
            obj ?? throw new InvalidOperationException(message);

        public static T ThrowIfNull<T>(this T obj, Func<Exception> exception) where T : class =>
            obj ?? throw exception();

        public static T Cast<T>(this object obj) => (T)obj;

        // The pair (item1, obj): the result and the kept object of AsyncLocked.UpdateObjectForResult.
        public static Tuple<T1, T2> CreateTuple2<T2, T1>(this T2 obj, T1 item1) => Tuple.Create(item1, obj);

        public static string SerializeToJson(this object obj, Formatting formatting = Formatting.Indented) =>
            JsonConvert.SerializeObject(obj, formatting);

        public static string SerializeToJson(this object obj, JsonSerializerSettings settings) =>
            JsonConvert.SerializeObject(obj, settings);

        public static byte[] SerializeToBuffer(this object obj) => Utils.SerializationUtils.Serialize(obj);

        // The text of the type's [VerboseDescription] method, else ToString().
        public static string VerboseDescription(this object obj)
        {
            if (obj == null) return "null";
            var method = obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetParameters().Length == 0 && m.ReturnType == typeof(string) && m.IsDefined(typeof(VerboseDescriptionAttribute), true));
            return method != null ? (string)method.Invoke(obj, null) : obj.ToString();
        }

        // Calls the action for each public instance property, with its index.
        public static void WalkProperties(this object obj, Action<object, int, PropertyInfo> action)
        {
            var props = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            for (var i = 0; i < props.Length; i++) action(obj, i, props[i]);
        }

        public static T GetPropertyValueAs<T>(this object obj, string propertyName)
        {
            var prop = obj?.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            var value = prop?.GetValue(obj);
            return value is T t ? t : default;
        }
    
        // Copies the public properties of src onto the same-named writable properties of dst; without
        // overwrite, only where dst holds null.
        public static T MergeWith<T>(this T dst, object src, bool overwrite)
        {
            if (dst == null || src == null) return dst;
            foreach (var from in src.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var to = dst.GetType().GetProperty(from.Name, BindingFlags.Instance | BindingFlags.Public);
                if (to == null || !to.CanWrite || !to.PropertyType.IsAssignableFrom(from.PropertyType)) continue;
                if (overwrite || to.GetValue(dst) == null) to.SetValue(dst, from.GetValue(src));
            }
            return dst;
        }

        // Drops every handler of the named field-like event.
        public static void ClearEvents(this object obj, string eventName) =>
            obj.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(obj, null);
}
}
