/*
 * Reads and writes a branding as a JSON map from key to item, where each item stores its value as
 * text plus an optional type tag. Saving serialises to JSON, encodes as UTF-8, encrypts and then
 * compresses. Loading reverses those steps in the opposite order, or parses plain JSON directly,
 * and then rebuilds typed values from the tags.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Branding
{
    public class DiscoveryJsonBranding : DictionaryBranding
    {
        public byte[] SaveToBytes(string encryptionKey = null)
        {
            var dto = new BrandingFileDto();
            foreach (var kvp in Items)
            {
                string value;

                int? type = null;
                // Integers are tagged 1, and byte arrays are tagged 4 and stored as Base64;
                // anything else is stored via ToString with no tag, so a bool true comes back as
                // the string True after loading.
                switch (kvp.Value)
                {
                    case int i:
                        value = i.ToString();
                        type = BrandingFileItemDto.IntegerType;
                        break;
                    case byte[] b:
                        value = System.Convert.ToBase64String(b);
                        type = BrandingFileItemDto.ImageType;
                        break;
                    default:
                        value = kvp.Value?.ToString();
                        break;
                }

                dto[kvp.Key] = new BrandingFileItemDto { Type = type, StringValue = value };
            }

            var jsonString = dto.SerializeToJson();
            var jsonBytes = Encoding.UTF8.GetBytes(jsonString);
            // Encryption happens before compression, which LoadFromBytes mirrors by decompressing
            // first; without a key argument the platform's key is used.
            var encryptedBytes = jsonBytes.Encrypt(encryptionKey ?? Platform.Platform.Current.EncryptionKey);
            var compressedBytes = encryptedBytes.Compress();

            return compressedBytes;
        }

        public static DiscoveryJsonBranding LoadFromBytes(byte[] bytes)
        {
            var uncompressedBytes = bytes.Decompress();
            // There is no key parameter here, so only the platform key is ever used for reading.
            var decryptedBytes = uncompressedBytes.Decrypt(Platform.Platform.Current.EncryptionKey);
            var jsonString = Encoding.UTF8.GetString(decryptedBytes);

            var instance = new DiscoveryJsonBranding(jsonString.DeserializeFromJson<BrandingFileDto>());
            instance.Load();

            return instance;
        }

        public static DiscoveryJsonBranding LoadFromPlainString(string json)
        {
            var instance = new DiscoveryJsonBranding(json.DeserializeFromJson<BrandingFileDto>());
            instance.Load();

            return instance;
        }

        private class BrandingFileDto : Dictionary<string, BrandingFileItemDto>
        {

        }

        /// <summary>
        /// These two numbers are the only tags the reader recognises; any other or missing tag
        /// keeps the value as a string.
        /// </summary>
        private class BrandingFileItemDto
        {
            public const int IntegerType = 1;

            public const int ImageType = 4;

            [JsonProperty("type")]
            public int? Type { get; set; }

            [JsonProperty("value")]
            public string StringValue { get; set; }
        }

        private DiscoveryJsonBranding(BrandingFileDto brandingFile)
        {
            foreach (var kvp in brandingFile)
            {
                object value;
                switch (kvp.Value.Type)
                {
                    case BrandingFileItemDto.IntegerType:
                        // Convert.ToInt32 and FromBase64String throw on malformed text, so one bad
                        // item fails the whole load.
                        value = System.Convert.ToInt32(kvp.Value.StringValue);
                        break;
                    case BrandingFileItemDto.ImageType:
                        value = System.Convert.FromBase64String(kvp.Value.StringValue);
                        break;
                    default:
                        value = kvp.Value.StringValue;
                        break;
                }
                Items[kvp.Key] = value;
            }
        }
    }
}
