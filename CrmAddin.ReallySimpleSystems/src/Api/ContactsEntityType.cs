using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ReallySimpleSystems.Api
{
  internal class ContactsEntityType : ReallySimpleSystemsEntityType<ContactsEntity>
  {
    public override string SingularName => "Contact";
    public override string ApiResource => "contacts";

    protected override string AccountIdOf(JObject record) => (string)record["accountid"];

    public override CrmEntity CreateEmptyEntity() => new ContactsEntity();
    public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => ContactsEntity.FromAbr(abr);
  }
}
