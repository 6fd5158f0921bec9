// BER (X.690) encoding and reading of the LDAP messages (RFC 4511) that the stand-in LdapConnection sends and receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Novell.Directory.Ldap
{
    internal static class Ber
    {
        public static byte[] Element(int tag, byte[] contents)
        {
            var length = new List<byte>();
            if (contents.Length < 0x80)
                length.Add((byte)contents.Length);
            else
            {
                for (var n = contents.Length; n > 0; n >>= 8)
                    length.Insert(0, (byte)n);
                length.Insert(0, (byte)(0x80 | length.Count));
            }
            return new[] { (byte)tag }.Concat(length).Concat(contents).ToArray();
        }

        public static byte[] Element(int tag, params byte[][] items) => Element(tag, items.SelectMany(i => i).ToArray());

        public static byte[] Int(int value, int tag = 0x02)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().SkipWhile((b, i) => i < 3 && b == 0).ToList();
            if ((bytes[0] & 0x80) != 0 && value >= 0)
                bytes.Insert(0, 0);
            return Element(tag, bytes.ToArray());
        }

        public static byte[] Str(string value, int tag = 0x04) => Element(tag, Encoding.UTF8.GetBytes(value ?? ""));

        public static int ToInt(byte[] contents) => contents.Aggregate(contents.Length > 0 && (contents[0] & 0x80) != 0 ? -1 : 0, (v, b) => (v << 8) | b);

        public static string ToStr(byte[] contents) => Encoding.UTF8.GetString(contents);

        // The elements inside a constructed element's contents, as (tag, contents).
        public static List<(int Tag, byte[] Contents)> Items(byte[] contents)
        {
            var items = new List<(int, byte[])>();
            for (var pos = 0; pos < contents.Length;)
            {
                var tag = contents[pos++];
                int length = contents[pos++];
                if (length >= 0x80)
                {
                    var count = length & 0x7f;
                    length = 0;
                    for (var i = 0; i < count; i++)
                        length = (length << 8) | contents[pos++];
                }
                items.Add((tag, contents.Skip(pos).Take(length).ToArray()));
                pos += length;
            }
            return items;
        }

        // Reads one whole element (an LDAPMessage) from the stream; returns its contents.
        public static async Task<byte[]> Read(Stream stream)
        {
            var head = await ReadExactly(stream, 2).ConfigureAwait(false);
            int length = head[1];
            if (length >= 0x80)
                length = (await ReadExactly(stream, length & 0x7f).ConfigureAwait(false)).Aggregate(0, (v, b) => (v << 8) | b);
            return await ReadExactly(stream, length).ConfigureAwait(false);
        }

        private static async Task<byte[]> ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var read = 0; read < count;)
            {
                var n = await stream.ReadAsync(buffer, read, count - read).ConfigureAwait(false);
                if (n == 0)
                    throw new LdapException("The LDAP server closed the connection.", 81, null, null);
                read += n;
            }
            return buffer;
        }

        // An RFC 4515 filter string, e.g. (&(|(cn=*ab*)(mail=*ab*))(objectClass=*)), as a BER Filter.
        public static byte[] Filter(string filter)
        {
            var pos = 0;
            var encoded = Filter(filter.Trim(), ref pos);
            if (pos != filter.Trim().Length)
                throw new LdapException("Bad search filter: " + filter, 87, null, null);
            return encoded;
        }

        private static byte[] Filter(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '(')
                throw new LdapException("Bad search filter: " + s, 87, null, null);
            pos++;
            byte[] result;
            var op = s[pos];
            if (op == '&' || op == '|' || op == '!')
            {
                pos++;
                var parts = new List<byte[]>();
                while (pos < s.Length && s[pos] == '(')
                    parts.Add(Filter(s, ref pos));
                result = Element(op == '&' ? 0xA0 : op == '|' ? 0xA1 : 0xA2, parts.ToArray());
            }
            else
            {
                var end = s.IndexOf(')', pos);
                if (end < 0)
                    throw new LdapException("Bad search filter: " + s, 87, null, null);
                var item = s.Substring(pos, end - pos);
                var eq = item.IndexOf('=');
                var attr = item.Substring(0, eq).TrimEnd('~', '>', '<');
                var value = item.Substring(eq + 1);
                var kind = eq > 0 ? item[eq - 1] : '=';
                if (kind == '~' || kind == '>' || kind == '<')
                    result = Element(kind == '~' ? 0xA8 : kind == '>' ? 0xA5 : 0xA6, Str(attr), Element(0x04, Unescape(value)));
                else if (value == "*")
                    result = Str(attr, 0x87);
                else if (value.Contains('*'))
                {
                    var pieces = value.Split('*');
                    var subs = new List<byte[]>();
                    for (var i = 0; i < pieces.Length; i++)
                    {
                        if (pieces[i].Length > 0)
                            subs.Add(Element(i == 0 ? 0x80 : i == pieces.Length - 1 ? 0x82 : 0x81, Unescape(pieces[i])));
                    }
                    result = Element(0xA4, Str(attr), Element(0x30, subs.ToArray()));
                }
                else
                    result = Element(0xA3, Str(attr), Element(0x04, Unescape(value)));
                pos = end;
            }
            if (pos >= s.Length || s[pos] != ')')
                throw new LdapException("Bad search filter: " + s, 87, null, null);
            pos++;
            return result;
        }

        // Filter values escape special characters as \XX (hex).
        private static byte[] Unescape(string value)
        {
            var bytes = new List<byte>();
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 2 < value.Length && Uri.IsHexDigit(value[i + 1]) && Uri.IsHexDigit(value[i + 2]))
                {
                    bytes.Add(Convert.ToByte(value.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    bytes.AddRange(Encoding.UTF8.GetBytes(value[i].ToString()));
            }
            return bytes.ToArray();
        }
    }
}
