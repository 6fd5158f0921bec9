/*
 * Stores the serialized MSAL token cache under one key of a key-value store, wrapped for
 * encryption, so that MsalApp can reload it.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Storage;

namespace Device.Daldevan.Msal
{
    internal class MsalTokenProvider : MsalApp.ITokenProvider
    {
        public MsalTokenProvider(IKeyValueStorage storage, string storageKey)
        {
            // All reads and writes go through this wrapper rather than the storage passed in.
            Storage = new EncryptedStorageWithFallback(storage);
            StorageKey = storageKey;
        }

        public IKeyValueStorage Storage { get; }
        public string StorageKey { get; }
        public Task WriteToken(byte[] bytes) => Storage.SetBytes(StorageKey, bytes);
        public Task Erase() => Storage.RemoveKey(StorageKey);


        public Task<byte[]> ReadToken() => Storage.GetBytes(StorageKey);
    }
}
