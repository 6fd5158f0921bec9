using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CrmAddins.Telleren
{
    // The bench's remembered choices: the last add-in class and, per class, its instances; kept in a JSON file.
    internal class TellerenSettings
    {
        [JsonIgnore]
        public string FileName { get; set; }

        public string LastAddinId { get; set; }

        public Dictionary<string, AddinInfo> Addins { get; set; } = new Dictionary<string, AddinInfo>();

        public AddinInfo this[string addinType]
        {
            get
            {
                if (!Addins.TryGetValue(addinType, out var info))
                {
                    Addins[addinType] = info = new AddinInfo();
                }

                return info;
            }
        }

        public static TellerenSettings Load(string fileName)
        {
            var settings = File.Exists(fileName) ? JsonConvert.DeserializeObject<TellerenSettings>(File.ReadAllText(fileName)) : null;
            settings = settings ?? new TellerenSettings();
            settings.FileName = fileName;
            return settings;
        }

        public Task Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllText(FileName, JsonConvert.SerializeObject(this, Formatting.Indented));
            return Task.CompletedTask;
        }

        public Task DeleteInstance(string instanceId)
        {
            foreach (var addin in Addins.Values)
            {
                addin.Instances.RemoveAll(i => i.Id == instanceId);
            }

            return Save();
        }
    }
}
