using System.Collections.Concurrent;

namespace IXRIRIX.Common.Extensions
{
    public static class BlockingCollectionExtensions
    {
        // Takes out every item still queued.
        public static void Clear<T>(this BlockingCollection<T> collection)
        {
            while (collection.TryTake(out _))
            {
            }
        }
    }
}
