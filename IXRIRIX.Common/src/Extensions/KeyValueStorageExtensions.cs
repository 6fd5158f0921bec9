using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using IXRIRIX.Common.Storage;

namespace IXRIRIX.Common.Extensions
{
    public static class KeyValueStorageExtensions
    {
        /// <summary>
        /// Hashes the storage's values by fetching all keys concurrently and skipping null values.
        /// The values are joined as Base64 in sorted key order and passed through Sha1; only the
        /// values are hashed, not the keys.
        /// </summary>
        public static async Task<string> CalcHash(this IKeyValueStorage storage)
        {
            var keys = await storage.GetAllKeys();
            // The lambdas write concurrently, so a ConcurrentDictionary is used, and sorting the
            // keys makes the result independent of the order in which the reads finish.
            var data = new ConcurrentDictionary<string, string>();
            await Task.WhenAll(keys.Select(async s =>
            {
                var bb = await storage.GetBytes(s);
                if (bb != null)
                {
                    data[s] = Convert.ToBase64String(bb);
                }
            }));
            var sb = new StringBuilder();
            foreach (var k in data.Keys.OrderBy(o => o))
            {
                sb.Append(data[k]);
            }
            return sb.ToString().Sha1();
        }
    }
}
