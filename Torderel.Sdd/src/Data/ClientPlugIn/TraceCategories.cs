/*
 * Defines two string constants used as trace category names.
 */
namespace Torderel.Sdd.Data.ClientPlugIn
{
    public static class TraceCategories
    {
        /// <summary>
        /// Equals the name of this namespace.
        /// </summary>
        public const string Namespace = "Torderel.Sdd.Data.ClientPlugIn";

        public const string Benchmark = "Torderel.Sdd.Benchmark";
    }
}
