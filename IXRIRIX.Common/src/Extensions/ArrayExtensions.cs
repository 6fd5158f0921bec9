using System.IO;
using System.IO.Compression;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Extensions
{
    public static class ArrayExtensions
    {
        public static byte[] Encrypt(this byte[] data, string key) => EncryptionUtils.Encrypt(data, key);

        public static byte[] Decrypt(this byte[] data, string key, byte[] iv = null) => EncryptionUtils.Decrypt(data, key, iv);

        public static T DeserializeBuffer<T>(this byte[] data) => SerializationUtils.Deserialize<T>(data);

        public static byte[] Compress(this byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gz = new GZipStream(output, CompressionMode.Compress))
                    gz.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }

        public static byte[] Decompress(this byte[] data)
        {
            using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gz.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
