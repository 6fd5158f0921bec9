using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ReallySimpleSystems.Api
{
  internal class AccountsEntityType : ReallySimpleSystemsEntityType<AccountsEntity>
  {
    public override string SingularName => "Account";
    public override string ApiResource => "accounts";

    /// <summary>
    /// A call with an account is logged on the account itself.
    /// </summary>
    protected override string AccountIdOf(JObject record) => (string)record["id"];

    public override CrmEntity CreateEmptyEntity() => new AccountsEntity();
    public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => AccountsEntity.FromAbr(abr);
  }
}
