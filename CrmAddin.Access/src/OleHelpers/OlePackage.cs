/*
 * Reads the parts of an OLE package from raw bytes. PackageHeader holds a signature, two
 * NUL-terminated strings and a format id. EmbeddedPackage and LinkedPackage each parse their
 * fields from a slice of a byte array given by index and count, so a caller can start them past
 * the header. ReadSz handles NUL-terminated text for both the header and linked packages.
 */
using System.IO;
using System.Text;

namespace CrmAddin.Access.OleHelpers
{
    struct PackageHeader
    {
        internal short Signature;
        internal string Name;
        internal string OriginalPath;
        internal int FormatId;

        internal static string ReadSz(BinaryReader data)
        {
            var b = new StringBuilder();
            // PeekChar gives -1 at the end of the stream, so a string with no terminator ends with
            // ReadChar throwing.
            while (data.PeekChar() != '\0')
            {
                b.Append(data.ReadChar());
            }
            // Consumes the terminator itself, so the next field starts right after it.
            data.ReadChar();
            return b.ToString();
        }

        internal PackageHeader(byte[] bytes)
        {
            using (var m = new MemoryStream(bytes))
            using (var r = new BinaryReader(m))
            {
                Signature = r.ReadInt16();
                Name = ReadSz(r);
                OriginalPath = ReadSz(r);
                FormatId = r.ReadInt32();
            }
        }

        /// <summary>
        /// Counts the signature, format id, both terminators and one byte per character; e.g. a
        /// 5-character name and a 10-character path give 2 + 4 + 2 + 5 + 10 = 23.
        /// </summary>
        internal int SizeOf => 2 + sizeof(int) + 2 + Name.Length + OriginalPath.Length;
    }

    struct EmbeddedPackage
    {
        internal BStr DataPath;
        internal int DataSize;
        internal byte[] Data;

        internal EmbeddedPackage(byte[] bytes, int index, int count)
        {
            using (var m = new MemoryStream(bytes, index, count))
            using (var r = new BinaryReader(m, Encoding.ASCII))
            {
                DataPath = BStr.Read(r);
                DataSize = r.ReadInt32();
                // The data length is read from the stream itself; a short array yields fewer bytes
                // rather than an error.
                Data = r.ReadBytes(DataSize);
            }
        }
    }

    struct LinkedPackage
    {
        internal short NumberOfFiles;
        internal string Path;

        internal LinkedPackage(byte[] bytes, int index, int count)
        {
            using (var m = new MemoryStream(bytes, index, count))
            using (var r = new BinaryReader(m, Encoding.ASCII))
            {
                NumberOfFiles = r.ReadInt16();
                Path = PackageHeader.ReadSz(r);
            }
        }
    }
}
