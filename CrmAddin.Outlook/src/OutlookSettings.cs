using System.Threading.Tasks;
using CrmAddin.Common.Settings;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Outlook
{
    /// <summary>
    /// The profile, store and contacts folder the add-in opens, and the folders whose items are its related data.
    /// </summary>
    public class OutlookSettings : SettingsBase
    {
        protected override int CurrentVersion => 4;

        public string Profile { get; set; } = "";
        public string StoreId { get; set; } = "";
        public string ContactsFolderId { get; set; } = "";
        public Common.Folder[] RelatedDataFolders { get; set; } = new Common.Folder[0];

        public static Task<OutlookSettings> LoadAsync(IKeyValueStorage storage) => LoadAsync<OutlookSettings>(storage);
    }
}
