using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace IXRIRIX.Common.Storage
{
    /// <summary>
    /// One folder per store, one file per key; the file name is the escaped key.
    /// </summary>
    public class FileKeyValueStorage : IKeyValueStorage
    {
        private readonly AsyncReaderWriterLock _locker = new AsyncReaderWriterLock();

        public FileKeyValueStorage(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; }

        private string PathOf(string key) => Path.Combine(Folder, Uri.EscapeDataString(key));

        public async Task<byte[]> GetBytes(string key)
        {
            using (await _locker.ReaderLockAsync().ConfigureAwait(false))
            {
                var path = PathOf(key);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public async Task SetBytes(string key, byte[] bytes)
        {
            using (await _locker.WriterLockAsync().ConfigureAwait(false))
            {
                if (bytes == null)
                {
                    File.Delete(PathOf(key));
                    return;
                }
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(PathOf(key), bytes);
            }
        }

        public async Task<string> GetString(string key)
        {
            var bytes = await GetBytes(key).ConfigureAwait(false);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public Task SetString(string key, string value) => SetBytes(key, value == null ? null : Encoding.UTF8.GetBytes(value));

        public async Task<string[]> GetAllKeys()
        {
            using (await _locker.ReaderLockAsync().ConfigureAwait(false))
            {
                if (!Directory.Exists(Folder))
                    return new string[0];
                return Directory.GetFiles(Folder).Select(f => Uri.UnescapeDataString(Path.GetFileName(f))).ToArray();
            }
        }

        public async Task<bool> HasKey(string key)
        {
            using (await _locker.ReaderLockAsync().ConfigureAwait(false))
                return File.Exists(PathOf(key));
        }

        public async Task RemoveKey(string key)
        {
            using (await _locker.WriterLockAsync().ConfigureAwait(false))
                File.Delete(PathOf(key));
        }

        public async Task Destroy()
        {
            using (await _locker.WriterLockAsync().ConfigureAwait(false))
            {
                if (Directory.Exists(Folder))
                    Directory.Delete(Folder, true);
            }
        }
    }
}
