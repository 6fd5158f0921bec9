/*
 * Stores a discovery result as compact UTF-8 JSON encrypted with a key, and reads it back.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Core
{
    [Serializable]
    public sealed class DiscoveryResult
    {
        public string BrandingUrl { get; set; }

        public byte[] SaveToBytes(string encryptionKey = null)
        {
            return Encoding.UTF8.GetBytes(this.SerializeToJson(Formatting.None))
                .Encrypt(encryptionKey ?? Platform.Platform.Current.EncryptionKey);
        }

        /// <summary>
        /// Always decrypts with the platform key. Only bytes saved with no key argument, or with
        /// that same key, load back.
        /// </summary>
        public static DiscoveryResult LoadFromBytes(byte[] bytes)
        {
            var js = Encoding.UTF8.GetString(bytes.Decrypt(Platform.Platform.Current.EncryptionKey));
            return js.DeserializeFromJson<DiscoveryResult>();
        }
    }
}
