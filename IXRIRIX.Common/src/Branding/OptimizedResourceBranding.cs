/*
 * Stores the dictionary's items in a gzip-compressed binary file and reads them back. Save writes
 * each item as a record: the key string, a flag that is true for a string value, then either the
 * string or a four-byte length and the raw bytes. Load decompresses the whole source into memory
 * and reads records until the end, storing each in Items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Branding
{
    public class OptimizedResourceBranding : DictionaryBranding
    {
        /// <summary>
        /// Called on each Load to open the compressed source; the dictionary constructor leaves it
        /// unset.
        /// </summary>
        private readonly Func<Stream> _streamOpener;

        public OptimizedResourceBranding(IDictionary<string, object> items)
            : base(items)
        {
        }

        public OptimizedResourceBranding(string fileName)
            : this(() => FileUtils.OpenRead(fileName))
        {
        }

        public OptimizedResourceBranding(Func<Stream> streamOpener)
        {
            this._streamOpener = streamOpener;
        }

        public override void Load()
        {
            using (var stream = _streamOpener.Invoke())
            using (var gZipStream = new GZipStream(stream, CompressionMode.Decompress))
            using (var memory = new MemoryStream())
            {
                // GZipStream cannot report its Length, so the data is buffered to give the read
                // loop a stream with a known length.
                gZipStream.CopyTo(memory);
                memory.Position = 0;
                using (var r = new BinaryReader(memory))
                {
                    // Each pass reads one full record, so the loop ends at the end of the data.
                    while (r.BaseStream.Position < r.BaseStream.Length)
                    {
                        var key = r.ReadString();
                        object value;
                        if (r.ReadBoolean())
                        {
                            value = r.ReadString();
                        }
                        else
                        {
                            // The length prefix tells how many bytes follow, so the next record
                            // starts right after them.
                            var length = r.ReadInt32();
                            var bytes = new byte[length];
                            r.Read(bytes, 0, length);
                            value = bytes;
                        }
                        // If a key appears twice, the later value replaces the earlier one, and
                        // keys already in Items stay unless the file overwrites them.
                        Items[key] = value;
                    }
                }
            }
        }

        public void Save(Stream stream)
        {
            // Disposing the GZipStream writes the gzip footer and also closes the caller's stream.
            using (var gZipStream = new GZipStream(stream, CompressionMode.Compress))
            using (var w = new BinaryWriter(gZipStream))
            {
                foreach (var item in Items)
                {
                    var key = item.Key;
                    var value = item.Value;
                    var stringValue = value as string;

                    w.Write(key); // Key

                    if (stringValue != null)
                    {
                        w.Write(true);
                        w.Write(stringValue); // Value 1
                    }
                    else
                    {
                        // A value that is neither a string nor a byte array makes this cast throw
                        // InvalidCastException.
                        var bytes = (byte[])value;
                        w.Write(false);
                        w.Write(bytes.Length);
                        w.Write(bytes); // Value 2
                    }
                }
            }
        }
    }
}
