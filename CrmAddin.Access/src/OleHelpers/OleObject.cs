/*
 * Parses an OLE object header from a byte array: version, format id, three length-prefixed strings
 * for class, topic and item, then a length-prefixed block of native data. BStr reads one such
 * string and converts implicitly to its text.
 */
using System.IO;

namespace CrmAddin.Access.OleHelpers
{
    struct BStr
    {
        internal int Length;
        internal string Data;

        public override string ToString()
        {
            return Data;
        }

        public static implicit operator string(BStr o) => o.ToString();

        internal static BStr Read(BinaryReader reader)
        {
            var o = new BStr
            {
                Length = reader.ReadInt32()
            };

            // Length counts the characters read, including trailing NULs, which are trimmed from
            // the text but still consumed, so the reader stays aligned for the next field.
            o.Data = new string(reader.ReadChars(o.Length))
                .TrimEnd(new char[] { '\0' });

            return o;
        }
    }

    struct OleObject
    {
        internal int OleVersion;
        internal uint FormatId;
        internal BStr Class;
        internal BStr Topic;
        internal BStr Item;
        internal int NativeDataLength;
        internal byte[] NativeData;

        internal OleObject(byte[] bytes)
        {
            using (var m = new MemoryStream(bytes))
            using (var r = new BinaryReader(m))
            {
                OleVersion = r.ReadInt32();
                FormatId = r.ReadUInt32();
                Class = BStr.Read(r);
                Topic = BStr.Read(r);
                Item = BStr.Read(r);
                NativeDataLength = r.ReadInt32();
                // ReadBytes returns fewer bytes than asked for if the array ends first, rather
                // than throwing.
                NativeData = r.ReadBytes(NativeDataLength);
            }
        }
    }
}
