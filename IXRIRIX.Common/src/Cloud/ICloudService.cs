/*
 * Contract that uploads a stream under a bucket and key, returning a string asynchronously.
 */
using System.IO;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Cloud;
public interface ICloudService
{
    public Task<string> UploadForDirectLink(string bucket, string key, Stream stream);
}
