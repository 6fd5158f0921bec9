using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CrmAddin.BusinessCentral
{
    /// <summary>
    /// The bookmark of a record link in the Business Central web client: the record's table and
    /// its key (the record's number), as "{table};{base64}" escaped for the URL. The base64 holds
    /// the table number (4 bytes, little-endian), a code-key marker (2, '{'), the key's length in
    /// characters (one byte) and the key in UTF-16LE. Customer 10000 gives
    /// "18%3BEgAAAAJ7BTEAMAAwADAAMAA%3D"; an entity without a table gives null.
    /// </summary>
    internal static class BookmarkEncoder
    {
        private static readonly Dictionary<string, int> Tables = new Dictionary<string, int>
        {
            { "customers", 18 },
            { "vendors", 23 },
            { "contacts", 5050 },
        };

        internal static string EncodeBookmark(string key, string entity)
        {
            if (!Tables.TryGetValue(entity, out var table))
                return null;
            using (var bytes = new MemoryStream())
            {
                bytes.Write(BitConverter.GetBytes(table), 0, 4);
                bytes.WriteByte(2);
                bytes.WriteByte((byte)'{');
                bytes.WriteByte((byte)key.Length);
                var text = Encoding.Unicode.GetBytes(key);
                bytes.Write(text, 0, text.Length);
                return Uri.EscapeDataString(table + ";" + Convert.ToBase64String(bytes.ToArray()));
            }
        }
    }
}
