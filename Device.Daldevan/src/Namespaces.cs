// Namespaces that the files import and that IXRIRIX.Common declares empty (empty namespaces don't cross assemblies).
namespace IXRIRIX.Common.Telephony { }
