/*
 * Loads a .resources stream into the inherited Items dictionary, storing each entry as raw bytes
 * or as text. The stream comes from a delegate given at construction, so it is opened afresh on
 * each Load call and disposed afterwards. Bitmap entries are not rebuilt as images: a binder maps
 * every type to a small surrogate that keeps only the "Data" byte array.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Branding
{

    public class ResourceBranding : DictionaryBranding
    {

        [Serializable]
        public class BitmapSurrogate : System.Runtime.Serialization.ISerializable
        {
            public byte[] Buffer;
            
            /// <summary>
            /// This deserialization constructor takes the "Data" value from the serialized bitmap
            /// and keeps it as the image's encoded bytes.
            /// </summary>
            public BitmapSurrogate(System.Runtime.Serialization.SerializationInfo information,
                System.Runtime.Serialization.StreamingContext context)
            {
                Buffer = (byte[]) information.GetValue("Data", typeof(byte[]));
            }

            public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                throw new NotSupportedException();
            }
        }

        public class BitmapSurrogateBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// The assembly and type names are ignored, so whatever type the payload names is bound
            /// to the surrogate.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                return typeof (BitmapSurrogate);
            }
        }

        private static readonly BinaryFormatter BitmapBinaryFormatter = new BinaryFormatter {Binder = new BitmapSurrogateBinder()};

        private readonly Func<Stream> _streamOpener;

        /// <summary>
        /// The file is opened only when Load runs, not at construction.
        /// </summary>
        public ResourceBranding(string fileName) : this(() => FileUtils.OpenRead(fileName))
        {
        }

        public ResourceBranding(Func<System.IO.Stream> streamOpener)
        {
            _streamOpener = streamOpener;
        }
        
        public override void Load()
        {
            Logger.Trace("[BENCHMARK]"); //for benchmark
            using (var stream = _streamOpener())
            using (var reader = new ResourceReader(stream))
            {
                var enumerator = reader.GetEnumerator();
                // Items is cleared before reading, so a Load that throws midway leaves only the
                // entries read so far.
                Items.Clear();
                while (enumerator.MoveNext())
                {
                    var name = enumerator.Key.ToString();
                    // The type is the resource's type name: a full type name for bitmaps, or a
                    // ResourceTypeCode form for primitive and stream entries.
                    reader.GetResourceData(name, out var type, out var data);
                    if (type.StartsWith("System.Drawing.Bitmap", StringComparison.OrdinalIgnoreCase))
                    {
                        using (var rawData = new MemoryStream(data))
                        {
                            var bitmapData = (BitmapSurrogate)BitmapBinaryFormatter.Deserialize(rawData);
                            Items[name] = bitmapData.Buffer;    
                        }
                    }
                    else if(type == "ResourceTypeCode.Stream")
                    {
                        var valueStream = (Stream)enumerator.Value;
                        using (var bytesStream = new MemoryStream())
                        {
                            // Stream values are copied into a byte array, so stream and byte-array
                            // resources end up in the same form.
                            valueStream.CopyTo(bytesStream);
                            Items[name] = bytesStream.ToArray();
                        }
                    }
                    else if (type == "ResourceTypeCode.ByteArray")
                    {
                        Items[name] = enumerator.Value;
                    }
                    else
                    {
                        // Any other type, such as a string or a number, is stored as its ToString
                        // text; for example, an int 5 becomes "5".
                        Items[name] = enumerator.Value.ToString();                    
                    }
                }
            }
            Logger.Trace("[BENCHMARK]"); //for benchmark
        }
    }
}
