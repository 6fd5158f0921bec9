// Namespaces that files import without using any type from them.
namespace IXRIRIX.Domain.Interfaces { }
namespace CrmAddin.ZohoPhoneBridge.CRMDataContracts { }
