// Stand-in for UC.Cloud.Azure's AzureCloudService (Azure blob storage upload): keeps each object in a local
// folder and links to that file.
using System;
using System.IO;
using System.Threading.Tasks;
using IXRIRIX.Common.Cloud;

namespace UC.Cloud.Azure
{
    public class AzureCloudService : ICloudService
    {
        public async Task<string> UploadForDirectLink(string bucket, string key, Stream stream)
        {
            var path = Path.Combine(Path.GetTempPath(), "UC.Cloud.Azure", bucket, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }

            return new Uri(path).AbsoluteUri;
        }
    }
}
