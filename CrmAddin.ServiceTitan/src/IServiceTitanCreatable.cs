/*
 * Lets a record type create a record remotely and return it.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ServiceTitan.Api
{
    internal interface IServiceTitanCreatable
    {
        Task<AddressBookRecord> CreateAsync(AddressBookRecord abr);
    }
}
