using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Storage
{
    /// <summary>
    /// Stores live under the root folder: crm/&lt;addinId&gt;, users/&lt;user&gt; and common (or the given
    /// common folder).
    /// </summary>
    public class FileKeyValueStorageFactory : IKeyValueStorageFactory
    {
        private readonly string _root;
        private readonly string _commonFolder;
        // One instance per folder, so its lock covers every user of that store.
        private readonly ConcurrentDictionary<string, FileKeyValueStorage> _stores = new ConcurrentDictionary<string, FileKeyValueStorage>(StringComparer.Ordinal);

        public FileKeyValueStorageFactory(string rootFolder, string commonFolder = null)
        {
            _root = rootFolder;
            _commonFolder = commonFolder ?? Path.Combine(rootFolder, "common");
        }

        private string CrmFolder(string addinId) => Path.Combine(_root, "crm", Uri.EscapeDataString(addinId ?? "default"));

        private string UserFolder(string user) => Path.Combine(_root, "users", Uri.EscapeDataString(user ?? "default"));

        private IKeyValueStorage Get(string folder) => _stores.GetOrAdd(folder, f => new FileKeyValueStorage(f));

        public IKeyValueStorage GetCrmAddinStorage(string addinId) => Get(CrmFolder(addinId));

        public Task DeleteCrmAddinStorage(string addinId) => GetCrmAddinStorage(addinId).Destroy();

        public IKeyValueStorage GetCommonStorage() => Get(_commonFolder);

        public IKeyValueStorage GetUserStorage(string user) => Get(UserFolder(user));

        public void MoveUserStorage(string fromUser, string toUser)
        {
            var from = UserFolder(fromUser);
            var to = UserFolder(toUser);
            if (!Directory.Exists(from) || Directory.Exists(to))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            Directory.Move(from, to);
        }
    }
}
