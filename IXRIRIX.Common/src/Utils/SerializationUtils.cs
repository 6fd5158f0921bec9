/*
 * Converts object graphs to bytes and back with a single shared Hyperion serializer, and wraps
 * that in Base64 text for string storage. Serialize and Deserialize each work through a
 * MemoryStream, and the extension methods add only the Base64 step. A string produced by
 * SerializeFully is read back with DeserializeFully of the matching type.
 */
using System;
using System.IO;
using Hyperion;

namespace IXRIRIX.Common.Utils
{
    public static class SerializationUtils
    {
        #region Fields

        /// <summary>
        /// One static instance, built once with fixed options, serves every call in the process.
        /// </summary>
        private static readonly Serializer _serializer 
            = new Serializer(new SerializerOptions(false, true));

        #endregion

        public static Byte[] Serialize(Object graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException(nameof(graph));
            }
            using (var m = new MemoryStream())
            {
                _serializer.Serialize(graph, m);
                // ToArray copies the written bytes out before the stream is disposed.
                return m.ToArray();
            }
        }

        public static T Deserialize<T>(Byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            using (var m = new MemoryStream(data))
            {
                return _serializer.Deserialize<T>(m);
            }
        }

        /// <summary>
        /// Despite the parameter name, the input must be Base64 text; invalid Base64 makes
        /// Convert.FromBase64String throw FormatException.
        /// </summary>
        public static T DeserializeFully<T>(this String json)
        {
            return Deserialize<T>(Convert.FromBase64String(json));
        }

        public static String SerializeFully(this Object value)
        {
            return Convert.ToBase64String(Serialize(value));
        }
    }
}
