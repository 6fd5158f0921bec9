using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace Device.Graph
{
    // Keeps the MSAL token cache of the Teams sign-in, encrypted, under one key of the given storage.
    public class TokenCacheProvider
    {
        private readonly IKeyValueStorage _storage;
        private readonly string _storageKey;

        public TokenCacheProvider(IKeyValueStorage storage, string storageKey)
        {
            _storage = new EncryptedStorageWithFallback(storage);
            _storageKey = storageKey ?? "graph.bin";
        }

        public Task<byte[]> Read() => _storage.GetBytes(_storageKey);

        public Task Write(byte[] bytes) => _storage.SetBytes(_storageKey, bytes);

        public Task Erase() => _storage.RemoveKey(_storageKey);
    }
}
