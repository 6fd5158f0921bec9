using System.Threading.Tasks;

namespace IXRIRIX.Common.Storage
{
    public interface IKeyValueStorageFactory
    {
        IKeyValueStorage GetCrmAddinStorage(string addinId);
        Task DeleteCrmAddinStorage(string addinId);
        IKeyValueStorage GetCommonStorage();
        IKeyValueStorage GetUserStorage(string user);
        void MoveUserStorage(string fromUser, string toUser);
    }
}
