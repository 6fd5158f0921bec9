// Namespaces imported by files of this add-in whose types live elsewhere; empty namespaces don't cross assemblies.
namespace IXRIRIX.Common.SDK.Util { }
