// Namespaces that the files import and that 238 declares empty (empty namespaces don't cross assemblies).
namespace IXRIRIX.Common.Telephony { }
