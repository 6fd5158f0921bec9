using System.Threading.Tasks;

namespace IXRIRIX.Common.Storage
{
    public interface IKeyValueStorage
    {
        Task<byte[]> GetBytes(string key);
        Task SetBytes(string key, byte[] bytes);
        Task<string> GetString(string key);
        Task SetString(string key, string value);
        Task<string[]> GetAllKeys();
        Task<bool> HasKey(string key);
        Task RemoveKey(string key);
        Task Destroy();
    }
}
