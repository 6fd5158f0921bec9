/*
 * Wraps a configured module as an address book record type, taking its name, singular label and
 * creatable flag from the module and keeping the module itself.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
   internal class VtigerRecordType : AddressBookRecordType
   {
      public VtigerRecordType(ICrmAddin addin, ConfiguredModule module, IXRIRIX.Common.CrmAddin.RelatedDataRecordType[] relatedDataRecordTypes) : base(addin, module.Name,
         module.Labels.Singular,
         module.Description.Creatable,
         false, relatedDataRecordTypes, false)
      {
         Module = module;
      }

      internal ConfiguredModule Module { get; }
   }
}
