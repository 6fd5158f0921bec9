// Stand-in for UCClient's IDeviceContacts: the contacts side of an old CRM add-in, as CrmAddin.Legacy.Server drives it.
using System.Drawing;

namespace UCClient.Interfaces
{
    public interface IDeviceContacts
    {
        object GetProperty(string property);
        void SetProperty(string property, object value);
        Image GetPicture(string picture);
        Image GetPicture(string picture, string state);
        dbResult Initialize(dbPacket config);
        dbResult Load();
        dbResult Unload();
        dbPacket GetActions(dbPacket record, string type);
        dbResult DoAction(string action, string recordId, dbPacket vars);
        dbResult Search(string type, dbFilter filter);
        dbResult GetContactData(string type, string id);
        dbResult CacheStart(string type);
        dbResult CacheRecord();
        dbResult CacheStop();
    }
}
