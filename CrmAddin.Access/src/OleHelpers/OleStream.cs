using System.IO;
using System.Text;

namespace CrmAddin.Access.OleHelpers
{
    struct OleStream
    {
        // https://msdn.microsoft.com/en-us/library/dd942336.aspx
        
        internal short MagicValue;          // 0x0000L
        internal short Size;                // 0x0000L
        internal uint OleType;              // 1 for linked, 2 for embedded, 3 for presentation
        internal short ObjectNameSize;      // 0L for no name
        internal short ClassNameSize;       // 0L for no name
        internal short ObjectNameOffset;    // in bytes starting from bof of OleStream
        internal short ClassNameOffset;     // in bytes starting from bof of OleSream
        internal int Version;               // 0x501L

        internal string ObjectName;         // will be set by initialization to bytes at ObjectNameOffset
        internal string ClassName;          // will be set by initialization to bytes at ClassNameOffset
        internal OleObject Data;            // will be set be initialization to add bytes at the end of object for data

        /// <summary>
        /// Header fields are read in fixed order before seeking, since the name offsets are counted
        /// from the start of this buffer.
        /// </summary>
        internal OleStream(byte[] bytes)
        {
            using (var m = new MemoryStream(bytes))
            using (var r = new BinaryReader(m, Encoding.ASCII))
            {
                MagicValue = r.ReadInt16();
                Size = r.ReadInt16();
                OleType = r.ReadUInt32();
                ObjectNameSize = r.ReadInt16();
                ClassNameSize = r.ReadInt16();
                ObjectNameOffset = r.ReadInt16();
                ClassNameOffset = r.ReadInt16();
                Version = r.ReadInt32();

                m.Seek(ObjectNameOffset, SeekOrigin.Begin);
                // Trailing NULs are dropped from the fixed-size name fields.
                ObjectName = Encoding.ASCII.GetString(r.ReadBytes(ObjectNameSize))
                    .TrimEnd(new char[] { '\0' });

                m.Seek(ClassNameOffset, SeekOrigin.Begin);
                ClassName = Encoding.ASCII.GetString(r.ReadBytes(ClassNameSize))
                    .TrimEnd(new char[] { '\0' });

                // The data reader starts wherever the class name ends, so any bytes after it
                // belong to the embedded object.
                Data = new OleObject(r.ReadBytes((int)m.Length - (int)m.Position));
            }
        }
    }
}
