using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Storage
{
    // Keeps values encrypted with the platform's key in the given storage; a value that doesn't decrypt (stored
    // before encryption) is read as it is.
    public class EncryptedStorageWithFallback : IKeyValueStorage
    {
        private readonly IKeyValueStorage _storage;

        public EncryptedStorageWithFallback(IKeyValueStorage storage)
        {
            _storage = storage;
        }

        private static string Key => Platform.Platform.Current.EncryptionKey;

        public async Task<byte[]> GetBytes(string key)
        {
            var raw = await _storage.GetBytes(key).ConfigureAwait(false);
            if (raw == null)
                return null;
            try
            {
                return raw.Decrypt(Key);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return raw;
            }
        }

        public Task SetBytes(string key, byte[] bytes) => _storage.SetBytes(key, bytes?.Encrypt(Key));

        public async Task<string> GetString(string key)
        {
            var bytes = await GetBytes(key).ConfigureAwait(false);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public Task SetString(string key, string value) => SetBytes(key, value == null ? null : Encoding.UTF8.GetBytes(value));

        public Task<string[]> GetAllKeys() => _storage.GetAllKeys();

        public Task<bool> HasKey(string key) => _storage.HasKey(key);

        public Task RemoveKey(string key) => _storage.RemoveKey(key);

        public Task Destroy() => _storage.Destroy();
    }
}
