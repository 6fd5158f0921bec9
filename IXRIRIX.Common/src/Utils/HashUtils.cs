using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IXRIRIX.Common.Utils
{
    // Hashes as lower-case hex strings; Sha256 gives the raw 32 bytes (used as an AES key).
    public static class HashUtils
    {
        public static string Md5(string text) => Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));

        public static string Sha1(string text) => Sha1(Encoding.UTF8.GetBytes(text ?? ""));

        public static string Sha1(byte[] data) => Hex(SHA1.Create().ComputeHash(data ?? new byte[0]));

        public static byte[] Sha256(string text) => SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));

        public static string Sha256String(string text) => Hex(Sha256(text));

        public static string HmacSha256(string key, string text)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                return Hex(hmac.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
        }

        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));
    }
}
